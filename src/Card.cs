/*
 * Drives one card of the nine-card grid. It finds its slot from its spawn position, flies in from
 * the origin, then waits face down (value 0) for a click; the click spins it edge-on, draws a
 * value from Game's deck, reports it to Game.UpdatePower, spins it back and, if swaps remain,
 * shows its swap arrows, which are its two children.
 */
using UnityEngine;


public class Card : MonoBehaviour
{
    public int value;
    public int slot;
    SpriteRenderer spriteRenderer;
    public Sprite[] front;
    Game game;
    Vector3 originalPosition;
    public bool dealing;
    float dealingSpeed;
    public bool flipping;
    public bool flippingBack;

    private void Start()
    {
        game = GameObject.Find("Controller").GetComponent<Game>();
        spriteRenderer = GetComponent<SpriteRenderer>();

        // FindMySlot matches against the spawn position, so it must run before GetDealt moves the
        // card to the origin.
        originalPosition = transform.position;

        FindMySlot();
        GetDealt();
    }

    private void Update()
    {
        if (dealing)
        {
            transform.position = Vector3.MoveTowards(transform.position, originalPosition,
                dealingSpeed * Time.deltaTime);
            if (transform.position == originalPosition)
            {
                dealing = false;
                GetComponent<BoxCollider2D>().enabled = true;
            }
        }

        if (flipping)
        {
            // Turns 10 degrees per frame; from 0 it reaches 90 after nine frames, the edge-on
            // point where the face is changed.
            if (transform.rotation.eulerAngles.y < 90)
            {
                transform.Rotate(0, 10, 0);
            }
            else
            {
                flipping = false;
                flippingBack = true;
                Flip();
            }
        }

        if (flippingBack)
        {
            if (transform.rotation.eulerAngles.y > 0)
            {
                transform.Rotate(0, -10, 0);
                // Stops once within 10 degrees of flat: from 90 it takes eight -10 steps to reach
                // 10, then snaps to identity.
                if (transform.rotation.eulerAngles.y <= 10)
                {
                    transform.rotation = Quaternion.identity;
                    flippingBack = false;
                    CheckSwappable();
                }
                
            }
            
        }
    }

    void GetDealt ()
    {
        // Each card flies in at a random 7 to 10 units per second, so cards land at different
        // times; its collider stays off until it lands.
        dealingSpeed = Random.Range(7f, 10f);
        GetComponent<BoxCollider2D>().enabled = false;
        transform.position = new Vector3(0, 0, 0);
        dealing = true;
    }

    void FindMySlot()
    {
        GameObject slots = GameObject.Find("CardSlots");
       for (int i = 0; i < slots.transform.childCount; i ++)
        {
            if (slots.transform.GetChild(i).position == transform.position)
            {
                // Slots are numbered 1 to 9 in CardSlots child order, the same order Game adds
                // cards in, so game.cards[slot - 1] is this card.
                slot = i + 1;
                break;
            }
        }
    }


    public void AssignValue(int v, bool check)
    {
        value = v;
        UpdateSprite();
        // Value 0 means face down: the card takes clicks again and both arrows are hidden.
        if (v == 0)
        {
            GetComponent<BoxCollider2D>().enabled = true;
            transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
            transform.GetChild(0).GetComponent<BoxCollider2D>().enabled = false;
            transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
            transform.GetChild(1).GetComponent<BoxCollider2D>().enabled = false;
        }
        else
        {
            GetComponent<BoxCollider2D>().enabled = false;
            if (check)
                CheckSwappable();
        }
    }

    void UpdateSprite ()
    {
        // front is indexed by value, so it needs an entry for 0 and for every deck value up to 10.
        spriteRenderer.sprite = front[value];
    }

    private void OnMouseDown ()
    {
        if (value == 0)
        {
            InitiateFlip();
        }
    }

    void InitiateFlip ()
    {
        flipping = true;
        GetComponent<BoxCollider2D>().enabled = false;

        AudioPlayer.instance.FlipSound();

    }

    void Flip ()
    {
        int index = Random.Range(0, game.deck.Count);
        AssignValue(game.deck[index], false);
        game.deck.RemoveAt(index);
        game.UpdatePower(this, 0);
    }

    void CheckSwappable ()
    {
        if (game.swaps > 0)
        {
            // Slots 1-3, 4-6 and 7-9 are the three rows; child 0 offers a swap with the row above
            // and child 1 with the row below.
            if (slot < 4)
            {
                //can't be swapped up
                transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = true;
                transform.GetChild(1).GetComponent<BoxCollider2D>().enabled = true;
            }
            else if (slot < 7)
            {
                //can be swapped either way
                transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
                transform.GetChild(0).GetComponent<BoxCollider2D>().enabled = true;
                transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = true;
                transform.GetChild(1).GetComponent<BoxCollider2D>().enabled = true;
            }
            else
            {
                //can't be swapped down
                transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
                transform.GetChild(0).GetComponent<BoxCollider2D>().enabled = true;
            }
        }
    }

    public void ReturnToOriginalPosition ()
    {
        transform.position = originalPosition;
    }
}
