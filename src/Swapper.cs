using UnityEngine;

/// <summary>
/// Arrow child of a card; left chooses up for middle row cards. Index slot ± 3 - 1 turns the
/// 1-based slot of the card above or below into an index into cards.
/// </summary>
public class Swapper : MonoBehaviour
{
    public bool left;
    Card card;
    Game game;

    private void Start()
    {
        card = transform.parent.GetComponent<Card>();
        game = GameObject.Find("Controller").GetComponent<Game>();
    }

    private void OnMouseDown()
    {
        if (game.swaps > 0)
        {
            if (card.slot < 4)
            {
                //can only go down, possibility of 'left' is ignored, using bottom child
                game.Swap(card, game.cards[card.slot + 3 - 1]);
            }
            else if (card.slot < 7)
            {
                //middle of 'hand', can go two ways, pick the correct child for up / down and swap
                if (left)
                {
                    game.Swap(card, game.cards[card.slot - 3 - 1]);
                }
                else
                {
                    game.Swap(card, game.cards[card.slot + 3 - 1]);
                }
            }
            else
            {
                //can only go up, possibility of 'left' is ignored, using the top child
                game.Swap(card, game.cards[card.slot - 3 - 1]);
            }
            // One swap is used per click, after the swap happens.
            game.ChangeSwaps(-1);
        }
    }
}
