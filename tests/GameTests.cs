using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Each test starts the example's scene on a 1080 pixel display from empty PlayerPrefs, and
/// plays it through the host's commands.</summary>
public class GameTests
{
    readonly StringWriter sounds = new StringWriter();

    public GameTests()
    {
        File.Delete("PlayerPrefs.txt");
        Console.SetOut(sounds);
        Host.Start(1080);
    }

    static Game Game => GameObject.Find("Controller").GetComponent<Game>();
    static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;
    static int Number(string name) => int.Parse(Text(name));
    static int Targets => Enumerable.Range(1, 3).Sum(i => Number("Target" + i));
    static string Cards => Host.Show().Split("Cards: ")[1].Trim();

    string Heard()
    {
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
}
