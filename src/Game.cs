/*
 * Runs the match as a series of days. Setup resets the swaps, refills a deck of values 2 to 10,
 * rolls three row targets and deals nine cards; cards then report each value change to
 * UpdatePower, which keeps a running power total per row and a live damage preview. Battle
 * subtracts CalculateDamage from HP, banks the power of rows that stayed within target, and starts
 * the next day through Cleanup and Setup, until HP falls below zero and UpdateHP records lifetime
 * stats and shows the game-over panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Game : MonoBehaviour
{
    public Card card;
    public List<Card> cards;
    public List<int> deck;
    /// <summary>
    /// Spawn positions of the nine CardSlots children, filled once in Start and reused for every
    /// deal.
    /// </summary>
    List<Vector2> positions;

    public int HP = 50;
    public int swaps = 2;

    public TextMeshProUGUI swapText;
    TextMeshProUGUI[] targetText;
    TextMeshProUGUI[] powerText;

    int[] target = new int[3];
    int[] power = new int[3];

    int round;
    TextMeshProUGUI roundText;
    int totalScore;

    bool gameOver;
    bool gameInfo;

    GameObject fists;
    bool mute;

    private void OnEnable ()
    {
        // Replays a saved mute: MuteSwitch flips from the unmuted default, which also stores 1
        // again.
        if (PlayerPrefs.GetInt("mute", 0) == 1)
        {
            MuteSwitch();
        }

        SetResolution();
    }

    private void Start()
    {
        totalScore = 0;

        gameOver = false;
        gameInfo = false;

        fists = GameObject.Find("Fists");

        swapText = GameObject.Find("SwapText").GetComponent<TextMeshProUGUI>();

        powerText = new TextMeshProUGUI[3];
        powerText[0] = GameObject.Find("Power1").GetComponent<TextMeshProUGUI>();
        powerText[1] = GameObject.Find("Power2").GetComponent<TextMeshProUGUI>();
        powerText[2] = GameObject.Find("Power3").GetComponent<TextMeshProUGUI>();

        targetText = new TextMeshProUGUI[3];
        targetText[0] = GameObject.Find("Target1").GetComponent<TextMeshProUGUI>();
        targetText[1] = GameObject.Find("Target2").GetComponent<TextMeshProUGUI>();
        targetText[2] = GameObject.Find("Target3").GetComponent<TextMeshProUGUI>();

        positions = new List<Vector2>();
        UpdateHP(0);

        cards = new List<Card>();
        // Must precede Setup, whose DealCards spawns one card per stored position.
        FindCardSlots();

        round = 1;
        roundText = GameObject.Find("RoundText").GetComponent<TextMeshProUGUI>();
        roundText.text = "Day " + round.ToString();

        Setup();
    }

    void Setup ()
    {
        swaps = 2;
        swapText.text = "Swaps: " + swaps.ToString();

        // Nine values, one per card; Card.Flip removes each value it draws, so no value repeats
        // within a day.
        deck = new List<int> { 2, 3, 4, 5, 6, 7, 8, 9, 10 };
        RollTargetValues();
        DealCards();
    }

    private void Update()
    {
        // Key R restarts by reloading scene 0; after game over any left click does the same.
        if (Input.GetKeyDown("r"))
            SceneManager.LoadScene(0);

        if (gameOver && Input.GetMouseButtonDown(0))
            SceneManager.LoadScene(0);

        if (gameInfo && Input.GetMouseButtonDown(0))
            ToggleInfo();

        if (Input.GetKeyDown("m"))
            MuteSwitch();
    }

    public void MuteSwitch()
    {
        if (!mute)
        {
            AudioPlayer.instance.volume = 0;
            mute = true;
            // Stored so OnEnable can restore the setting on the next load.
            PlayerPrefs.SetInt("mute", 1);

        }
        else
        {
            AudioPlayer.instance.volume = 0.25f;
            mute = false;
            PlayerPrefs.SetInt("mute", 0);

        }

        AudioPlayer.instance.UpdateMuteSprite();
    }

    void SetResolution ()
    {
        int h = Screen.currentResolution.height;
        // Chooses a windowed 9:16 portrait size from the monitor height; for example a 1080-pixel
        // monitor gets 540 by 960.
        if (h >= 1600)
        {
            Screen.SetResolution(810, 1440, false);
        }
        else if (h >= 1280)
        {
            Screen.SetResolution(675, 1200, false);
        }
        else if (h >= 1080)
        {
            Screen.SetResolution(540, 960, false);
        }
        else if (h >= 800)
        {
            Screen.SetResolution(432, 768, false);
        }
        else
        {
            Screen.SetResolution(360, 640, false);

        }
    }

    void FindCardSlots ()
    {
        for (int i = 0; i < 9; i ++)
        {
            // Child order here fixes the order of cards, which Card.FindMySlot and Swapper rely on
            // when indexing cards by slot - 1.
            positions.Add(GameObject.Find("CardSlots").transform.GetChild(i).position);
        }
    }

    void DealCards ()
    {

        foreach (Vector2 pos in positions)
        {
            cards.Add(Instantiate(card, pos, Quaternion.identity));
        }
        AudioPlayer.instance.DealSound();

    }

    void RollTargetValues ()
    {
        // Integer Range excludes the max, so total is 30 to 44. With total 40 and factors 0.4 and
        // 0.4, target 0 is 16, target 1 is round(9.6) = 10 and target 2 takes the remaining 14, so
        // the three always sum to total.
        int total = Random.Range(30, 45);
        target[0] = Mathf.RoundToInt(Random.Range(0.25f, 0.5f) * total);
        target[1] = Mathf.RoundToInt(Random.Range(0.33f, 0.5f) * (total - target[0]));
        target[2] = total - target[0] - target[1];

        // Shuffling keeps the roll order from fixing which row gets which share.
        ShuffleTargets();

        for (int i = 0; i < targetText.Length; i ++)
        {
            targetText[i].text = target[i].ToString();
        }

        // Powers are zero at this point, so the preview shows the full total as damage.
        CalculateDamage();
    }

    void ShuffleTargets ()
    {
        List<int> shuffledTargets = new List<int> { target[0], target[1], target[2] };

        for (int i = 0; i < target.Length; i ++)
        {
            // Draws without replacement, so the result is a permutation of the three rolled
            // values.
            int index = Random.Range(0, shuffledTargets.Count);
            target[i] = shuffledTargets[index];
            shuffledTargets.RemoveAt(index);
        }
    }

    public void Battle ()
    {
        for (int i = 0; i < fists.transform.childCount; i ++)
        {
            fists.transform.GetChild(i).GetComponent<AnimatedThing>().Bump();
        }

        GameObject.Find("Heart").GetComponent<AnimatedThing>().Pound();

        // Damage is computed from the current powers before Cleanup resets them.
        UpdateHP(-1 * CalculateDamage());

        // UpdateHP sets gameOver when HP drops below zero; the board is then left as it is under
        // the game-over panel.
        if (!gameOver)
        {
            Cleanup();
            Setup();
        }
    }

    void Cleanup ()
    {
        for (int i = 0; i < power.Length; i ++)
        {
            // Only rows at or under target add to the score; an overshooting row banks nothing.
            if (power[i] <= target[i])
                totalScore += power[i];

            power[i] = 0;
            powerText[i].text = power[i].ToString();
            powerText[i].color = Color.white;
        }

        foreach (Card c in cards)
        {
            Destroy(c.gameObject);
        }
        cards = new List<Card>();

        round ++;
        roundText.text = "Day " + round.ToString();
    }

    public void UpdatePower(Card card, int previousValue)
    {
        // Also covers a swap of two equal values, which changes nothing.
        if (card.value == previousValue)
            return;

        // Adjusts the card's row by the difference: a row at 9 whose card goes from 4 to 7 becomes
        // 12.
        if (card.slot < 4)
        {
            power[0] -= previousValue;
            power[0] += card.value;
            fists.transform.GetChild(0).GetComponent<AnimatedThing>().Pound();
        }
        else if (card.slot < 7)
        {
            power[1] -= previousValue;
            power[1] += card.value;
            fists.transform.GetChild(1).GetComponent<AnimatedThing>().Pound();

        }
        else
        {
            power[2] -= previousValue;
            power[2] += card.value;
            fists.transform.GetChild(2).GetComponent<AnimatedThing>().Pound();
        }

        for (int i = 0; i < target.Length; i++)
        {
            powerText[i].text = power[i].ToString();
            // Red marks a row over target, which will deal its full target as damage.
            if (power[i] > target[i])
            {
                powerText[i].color = Color.red;
            }
            else
            {
                powerText[i].color = Color.white;
            }
        }
        

        CalculateDamage();
    }

    int CalculateDamage ()
    {
        int damage = 0;
        for (int i = 0; i < target.Length; i++)
        {
            // Overshooting counts as no protection: with target 12, power 9 gives 3 damage, 12
            // gives 0 and 13 gives 12.
            if (power[i] > target[i])
            {
                damage += target[i];
            }
            else
            {
                damage += target[i] - power[i];
            }
        }
        
        GameObject.Find("DamagePreview").GetComponent<TextMeshProUGUI>().text = "-" + damage.ToString();
        return damage;
    }

    void UpdateHP (int change)
    {
        HP += change;
        // Reaching exactly 0 does not end the game; only dropping below it does.
        if (HP < 0)
        {
            AudioPlayer.instance.BellSound();
            HP = 0;

            // Totals include this match before the averages are computed; MatchesPlayed is already
            // at least 1 when divided by, so 10 days over 3 matches stores round(3.33) = 3.
            PlayerPrefs.SetInt("TotalDaysEver", PlayerPrefs.GetInt("TotalDaysEver", 0) + round);
            PlayerPrefs.SetInt("TotalFistsEver", PlayerPrefs.GetInt("TotalFistsEver", 0) + totalScore);
            PlayerPrefs.SetInt("MatchesPlayed", PlayerPrefs.GetInt("MatchesPlayed", 0) + 1);
            PlayerPrefs.SetInt("DaysAverage", Mathf.RoundToInt((float)PlayerPrefs.GetInt("TotalDaysEver", 0) / PlayerPrefs.GetInt("MatchesPlayed", 1)));
            PlayerPrefs.SetInt("FistsAverage", Mathf.RoundToInt((float)PlayerPrefs.GetInt("TotalFistsEver", 0) / PlayerPrefs.GetInt("MatchesPlayed", 1)));

            //display game over screen
            GameObject.Find("GameOverPanel").GetComponent<Image>().enabled = true;
            GameObject.Find("GameOverText").GetComponent<TextMeshProUGUI>().text = "You opposed them for " + round.ToString() + " days and assembled " + totalScore.ToString() + " insurgents.\n\nIn your lifetime you opposed them for " + PlayerPrefs.GetInt("TotalDaysEver", 0).ToString() + " days (" + PlayerPrefs.GetInt("DaysAverage").ToString() + " on average) and assembled a total of "
                + PlayerPrefs.GetInt("TotalFistsEver", 0).ToString() + " insurgents (" + PlayerPrefs.GetInt("FistsAverage", 0).ToString() + " on average).\n\n" + Credits.credits;
            gameOver = true;
            // Blocks further clicks on buttons and cards while the panel is shown.
            GameStop(true);
        }

        GameObject.Find("HP").GetComponent<TextMeshProUGUI>().text = HP.ToString();
    }

    void GameStop (bool stopIntended)
    {
        // true freezes all input for the info panel or game over; false restores each collider to
        // what the card's state allows.
        if (stopIntended)
        {
            GameObject.Find("BattleButton").GetComponent<Button>().enabled = false;
            GameObject.Find("InfoButton").GetComponent<Button>().enabled = false;
            foreach (Card c in cards)
            {
                c.GetComponent<BoxCollider2D>().enabled = false;
                c.transform.GetChild(0).GetComponent<BoxCollider2D>().enabled = false;
                c.transform.GetChild(1).GetComponent<BoxCollider2D>().enabled = false;
            }
        }
        else
        {
            GameObject.Find("BattleButton").GetComponent<Button>().enabled = true;
            GameObject.Find("InfoButton").GetComponent<Button>().enabled = true;
            foreach (Card c in cards)
            {
                // Only a face-down card at rest takes clicks itself; an arrow takes them while shown.
                c.GetComponent<BoxCollider2D>().enabled = c.value == 0 && !c.dealing && !c.flipping;
                c.transform.GetChild(0).GetComponent<BoxCollider2D>().enabled = c.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled;
                c.transform.GetChild(1).GetComponent<BoxCollider2D>().enabled = c.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled;
            }
        }
    }

    public void ToggleInfo ()
    {
        if (!gameInfo)
        {
            gameInfo = true;
            // While the panel is open, Update closes it on the next left click.
            GameStop(true);
            GameObject.Find("InfoPanel").GetComponent<Image>().enabled = true;
            GameObject.Find("InfoText").GetComponent<TextMeshProUGUI>().enabled = true;
        }
        else
        {
            gameInfo = false;
            GameObject.Find("InfoPanel").GetComponent<Image>().enabled = false;
            GameObject.Find("InfoText").GetComponent<TextMeshProUGUI>().enabled = false;
            GameStop(false);
        }
    }

    public void Swap (Card a, Card b)
    {
        AudioPlayer.instance.SwapSound();
        BumpTowardsEachOther(a, b);

        int previousA = a.value;
        int previousB = b.value;

        // Check true shows the arrows again on a card that receives a face-up value; a card given
        // 0 turns face down and can be flipped anew.
        a.AssignValue(b.value, true);
        b.AssignValue(previousA, true);

        // Each card is passed its own old value; for two cards in one row the two updates cancel
        // out.
        UpdatePower(a, previousA);
        UpdatePower(b, previousB);
    }

    void BumpTowardsEachOther (Card a, Card b)
    {
        Vector3 aDir = b.transform.position - a.transform.position;
        Vector3 bDir = a.transform.position - b.transform.position;

        // Each card moves 0.1 units toward the other; BumpBackDelay then snaps both to their dealt
        // positions rather than reversing the step.
        a.transform.position += aDir.normalized * 0.1f;
        b.transform.position += bDir.normalized * 0.1f;

        StartCoroutine(BumpBackDelay(a, b));
    }

    private IEnumerator BumpBackDelay (Card a, Card b)
    {
        yield return new WaitForSeconds(0.1f);
        // A battle within the delay has destroyed both cards.
        if (a != null)
            a.ReturnToOriginalPosition();
        if (b != null)
            b.ReturnToOriginalPosition();
    }

    public void ChangeSwaps (int change)
    {
        // Swap itself does not spend a swap; Swapper calls this with -1 after each swap.
        swaps += change;
        swapText.text = "Swaps: " + swaps.ToString();
        // At zero every arrow is hidden, and Card.CheckSwappable shows none on later flips.
        if (swaps <= 0)
        {
            foreach (Card c in cards)
            {
                c.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                c.transform.GetChild(0).GetComponent<BoxCollider2D>().enabled = false;
                c.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
                c.transform.GetChild(1).GetComponent<BoxCollider2D>().enabled = false;
            }
        }
    }
}
