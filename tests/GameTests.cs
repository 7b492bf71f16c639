/*
 * Plays the example through Host.Start, Host.Do and Host.Show, then reads the scene's objects by
 * name to check texts, panels, buttons, card faces and the printed sounds. The constructor deletes
 * the PlayerPrefs file, sends console output to a writer that Heard reads and clears, and loads a
 * fresh scene. Several tests set Game.deck or Game.HP directly before a command to force a card
 * value or a match outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Each test starts the example's scene on a 1080 pixel display from empty PlayerPrefs, and
/// plays it through the host's commands.</summary>
public class GameTests
{
    /// <summary>
    /// Console output lands here; AudioSource.PlayOneShot writes its "Sound:" lines to it.
    /// </summary>
    readonly StringWriter sounds = new StringWriter();

    public GameTests()
    {
        // File.Delete doesn't throw when the file is absent, so every test starts from default
        // prefs, such as not muted.
        File.Delete("PlayerPrefs.txt");
        Console.SetOut(sounds);
        Host.Start(1080);
    }

    static Game Game => GameObject.Find("Controller").GetComponent<Game>();
    static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;
    static int Number(string name) => int.Parse(Text(name));
    /// <summary>
    /// The sum of the three row targets, which the damage preview starts from when no card is face
    /// up.
    /// </summary>
    static int Targets => Enumerable.Range(1, 3).Sum(i => Number("Target" + i));
    static bool Shown(string name) => GameObject.Find(name).GetComponent<Image>().enabled;
    static bool Enabled(string button) => GameObject.Find(button).GetComponent<Button>().enabled;
    /// <summary>
    /// Only the cards' rows, the text after "Cards: " in Show.
    /// </summary>
    static string Cards => Host.Show().Split("Cards: ")[1].Trim();
    static string Icon => GameObject.Find("MuteIcon").GetComponent<Image>().sprite.name;
    static int Value(int slot) => Game.cards[slot - 1].value;
    /// <summary>
    /// Fails the test if Host.Do rejects the line.
    /// </summary>
    static void Do(string line) => Assert.True(Host.Do(line));

    /// <summary>The next card flipped shows this value.</summary>
    static void Flip(int slot, int value)
    {
        // The next card flipped draws this one value, which lets a test choose what it shows.
        Game.deck = new List<int> { value };
        Do("click " + slot);
    }

    string Heard()
    {
        // Returns what was printed since the last call and clears it, so each check sees only new
        // sounds.
        var heard = sounds.ToString();
        sounds.GetStringBuilder().Clear();
        return heard;
    }

    [Fact]
    public void StartDealsNineFaceDownCardsIntoTheirSlots()
    {
        var slots = GameObject.Find("CardSlots").transform;
        Assert.Equal(Enumerable.Range(1, 9), Game.cards.Select(c => c.slot));
        Assert.All(Game.cards, c => Assert.Equal(slots.GetChild(c.slot - 1).position, c.transform.position));
        Assert.Equal("? ? ? | ? ? ? | ? ? ?", Cards);
        Assert.InRange(Targets, 30, 44);
        Assert.Equal(("50", "Day 1", "Swaps: 2", "-" + Targets), (Text("HP"), Text("RoundText"), Text("SwapText"), Text("DamagePreview")));
        Assert.Equal("Sound: deal 0.25", Heard().Trim());
    }

    [Fact]
    public void FlipTurnsUpACardFromTheDeckOnce()
    {
        var deck = Game.deck.ToList();
        Heard();
        Do("click 4");
        int value = Value(4), target = Number("Target2");
        // Flipping removes the drawn value from the deck; Except is set-based, so this also
        // expects the deck's values to be distinct.
        Assert.Equal(deck.Except(new[] { value }), Game.deck);
        Assert.Equal(value, Number("Power2"));
        // A value counts against its row's target only when it doesn't exceed it: with target 12,
        // a 7 gives -(Targets - 7), while a 14 leaves -Targets and turns Power2 red.
        Assert.Equal("-" + (Targets - (value > target ? 0 : value)), Text("DamagePreview"));
        Assert.Equal(value > target ? Color.red : Color.white, GameObject.Find("Power2").GetComponent<TextMeshProUGUI>().color);
        Assert.Equal($"? ? ? | {value}^v ? ? | ? ? ?", Cards);
        Assert.Equal("Sound: flip 0.25", Heard().Trim());

        Do("click 4");
        // A second click on a face-up card changes nothing: nine dealt minus one drawn leaves 8,
        // and no sound plays.
        Assert.Equal((value, 8, ""), (Value(4), Game.deck.Count, Heard()));
    }

    [Fact]
    public void SwapsMoveValuesBetweenRowsTwiceADay()
    {
        Do("click 1");
        Do("click 4");
        var (a, b) = (Value(1), Value(4));
        Do("down 1");
        // Down on slot 1 swaps it with slot 4; the top-row card then shows only "v" and the middle
        // one "^v".
        Assert.Equal($"{b}v ? ? | {a}^v ? ? | ? ? ?", Cards);
        Assert.Equal((b, a, "Swaps: 1"), (Number("Power1"), Number("Power2"), Text("SwapText")));

        Do("up 4");
        // The second swap uses up the day's two, and every arrow is hidden.
        Assert.Equal($"{a} ? ? | {b} ? ? | ? ? ?", Cards);
        Assert.Equal((a, b, "Swaps: 0"), (Number("Power1"), Number("Power2"), Text("SwapText")));

        // A third swap is refused, and the rows and counter stay as they were.
        Do("down 1");
        Assert.Equal($"{a} ? ? | {b} ? ? | ? ? ?", Cards);
        Assert.Equal("Swaps: 0", Text("SwapText"));
    }

    [Fact]
    public void BattleTakesTheDamageAndDealsTheNextDay()
    {
        Do("click 1");
        Do("click 4");
        Do("down 1");
        int damage = -Number("DamagePreview");
        Do("battle");
        Assert.Equal((50 - damage, "Day 2", "Swaps: 2"), (Number("HP"), Text("RoundText"), Text("SwapText")));
        Assert.Equal("? ? ? | ? ? ? | ? ? ?", Cards);
        // The next day deals a fresh deck of nine again.
        Assert.Equal(9, Game.deck.Count);
    }

    [Fact]
    public void GameOverShowsTheMatchAndLifetimeFiguresAndStopsUntilTheNextPress()
    {
        // Seeded lifetime figures: after a one-day match with no fists, days go 3 + 1 = 4 over 2
        // matches (2 on average) and fists stay 10 (5 on average).
        PlayerPrefs.SetInt("TotalDaysEver", 3);
        PlayerPrefs.SetInt("TotalFistsEver", 10);
        PlayerPrefs.SetInt("MatchesPlayed", 1);
        Game.HP = 1;
        Heard();
        Do("battle");
        Assert.Equal("0", Text("HP"));
        Assert.Equal("Sound: bell 0.75", Heard().Trim());
        Assert.True(Shown("GameOverPanel"));
        Assert.Equal("You opposed them for 1 days and assembled 0 insurgents.\n\nIn your lifetime you opposed them for 4 days"
            + " (2 on average) and assembled a total of 10 insurgents (5 on average).\n\n" + Credits.credits, Text("GameOverText"));
        Assert.Equal((4, 10, 2), (PlayerPrefs.GetInt("TotalDaysEver"), PlayerPrefs.GetInt("TotalFistsEver"), PlayerPrefs.GetInt("MatchesPlayed")));
        Assert.False(Enabled("BattleButton") || Enabled("InfoButton"));
        // While the game is over, no card can be clicked.
        Assert.DoesNotContain(Game.cards, c => c.GetComponent<BoxCollider2D>().enabled);

        // Any press then starts a new match.
        Do("tap");
        Assert.Equal(("50", "Day 1"), (Text("HP"), Text("RoundText")));
        Assert.False(Shown("GameOverPanel"));
    }

    [Fact]
    public void InfoBlocksThePressThatClosesIt()
    {
        Do("info");
        Assert.True(Shown("InfoPanel") && GameObject.Find("InfoText").GetComponent<TextMeshProUGUI>().enabled);
        Assert.False(Enabled("BattleButton") || Enabled("InfoButton"));

        // The press that closes the info panel does nothing else, so the day stays 1 until the
        // next press.
        Do("battle");
        Assert.False(Shown("InfoPanel"));
        Assert.Equal("Day 1", Text("RoundText"));
        Do("battle");
        Assert.Equal("Day 2", Text("RoundText"));
    }

    [Fact]
    public void MuteSilencesAndIsKeptForTheNextRun()
    {
        Heard();
        Do("key m");
        Do("click 1");
        // Muting makes sounds play at volume 0 and saves "mute" = 1.
        Assert.Equal(("Sound: flip 0", "mute", 1), (Heard().Trim(), Icon, PlayerPrefs.GetInt("mute")));

        // A fresh load reads the saved pref, so the deal sound is already silent.
        Host.Start(1080);
        Assert.Equal(("Sound: deal 0", "mute"), (Heard().Trim(), Icon));

        Do("key m");
        Do("click 1");
        Assert.Equal(("Sound: flip 0.25", "unmute", 0), (Heard().Trim(), Icon, PlayerPrefs.GetInt("mute")));
    }

    [Fact]
    public void RestartKeyStartsANewGame()
    {
        Do("battle");
        Do("key r");
        Assert.Equal(("50", "Day 1", "? ? ? | ? ? ? | ? ? ?"), (Text("HP"), Text("RoundText"), Cards));
    }

    [Fact]
    public void WindowIsPickedFromTheDisplayHeight()
    {
        // The window is 960 high and 540 wide for a 1080 display, and 640 by 360 for a 700 one.
        Assert.Equal((540, 960), (UnityEngine.Screen.width, UnityEngine.Screen.height));
        Host.Start(700);
        Assert.Equal((360, 640), (UnityEngine.Screen.width, UnityEngine.Screen.height));
    }

    [Fact]
    public void EachRowDealsItsShortfallOrAllOfAnOverTargetAndScoresOnlyAtOrUnder()
    {
        // Three 10s put the top row over its target; the middle row is then filled exactly to its
        // target with 10s and a remainder, for example 10, 10 and 3 for 23.
        for (int slot = 1; slot <= 3; slot++)
            Flip(slot, 10);
        int rest = Number("Target2");
        for (int slot = 4; rest > 0; slot++, rest -= 10)
            Flip(slot, Math.Min(rest, 10));
        Flip(7, 2);
        var power = Enumerable.Range(1, 3).Select(i => GameObject.Find("Power" + i).GetComponent<TextMeshProUGUI>().color);
        Assert.Equal(new[] { Color.red, Color.white, Color.white }, power);
        // The over-target top row deals its whole target, and the bottom row deals its target
        // minus the 2 shown.
        int damage = Number("Target1") + Number("Target3") - 2;
        Assert.Equal("-" + damage, Text("DamagePreview"));

        // Only the rows at or under their target score: the middle row's full target plus the
        // bottom row's 2.
        int score = Number("Target2") + 2;
        Do("battle");
        Assert.Equal(50 - damage, Number("HP"));
        // With HP at 0, any damage ends the match, so the game over counts 2 days.
        Game.HP = 0;
        Do("battle");
        Assert.StartsWith($"You opposed them for 2 days and assembled {score} insurgents.", Text("GameOverText"));
    }

    [Fact]
    public void OnlyHpBelowZeroEndsTheMatch()
    {
        // HP equal to the damage leaves exactly 0 and play goes on; one less ends the match.
        Game.HP = -Number("DamagePreview");
        Do("battle");
        Assert.Equal(("0", "Day 2"), (Text("HP"), Text("RoundText")));
        Assert.False(Shown("GameOverPanel"));

        Game.HP = -Number("DamagePreview") - 1;
        Do("battle");
        Assert.True(Shown("GameOverPanel"));
    }

    [Fact]
    public void OuterRowsSwapOneWayAndAFaceDownCardMovesToo()
    {
        // Top-row cards show only a down arrow and bottom-row cards only an up arrow.
        Flip(1, 5);
        Flip(7, 8);
        Assert.Equal("5v ? ? | ? ? ? | 8^ ? ?", Cards);

        Do("down 1");
        // The face-down card from slot 4 moves to slot 1, so Power1 drops to 0.
        Assert.Equal("? ? ? | 5^v ? ? | 8^ ? ?", Cards);
        Assert.Equal((0, 5), (Number("Power1"), Number("Power2")));
        Flip(1, 3);
        Assert.Equal("3v ? ? | 5^v ? ? | 8^ ? ?", Cards);
    }

    [Fact]
    public void BumpAndPoundUndoThemselvesAlsoWhenTheyOverlap()
    {
        var fist = GameObject.Find("Fist1").GetComponent<AnimatedThing>();
        void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }
        void Expect(float y, float scale) => Assert.Equal((new Vector3(0, y, 0), new Vector3(scale, scale, scale)), (fist.transform.position, fist.transform.localScale));

        // A second Bump and Pound started six frames into the first pair stack on top of it; the
        // checks trace both undoing, back to (0, 0, 0) and scale 1 after 30 frames.
        fist.Bump();
        fist.Pound();
        Frames(6);
        fist.Bump();
        fist.Pound();
        Expect(20, 1.5f);
        Frames(12);
        Expect(10, 1.25f);
        Frames(12);
        Expect(0, 1);
    }
}
