// The host's part, which the Unity engine would do: builds scene 0 with the objects the scripts look
// up by name, runs the frames, takes typed presses and keys, and prints the screen as text.
using System;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Printed instead of the screen when Do rejects a line; N is a card slot counted 1-9 in
    /// reading order, three to a row.
    /// </summary>
    const string usage = "usage: click N | up N | down N | battle | info | mute | tap | key X (N: slot 1-9)";

    /// <summary>
    /// Names of the text objects BuildScene creates, and the order in which Show prints them.
    /// </summary>
    static readonly string[] texts = { "RoundText", "HP", "DamagePreview", "SwapText", "Target1", "Power1",
        "Target2", "Power2", "Target3", "Power3", "GameOverText", "InfoText" };

    /// <summary>Optional argument: the display's height in pixels.</summary>
    public static void Main(string[] args)
    {
        // Without an argument the display is 1080 pixels high; a non-numeric argument makes
        // int.Parse throw.
        Start(args.Length > 0 ? int.Parse(args[0]) : 1080);
        Console.Write(Show());
        // Reads until end of input, printing the screen after each known command and the usage
        // line otherwise.
        for (string line; (line = Console.ReadLine()) != null;)
            Console.Write(Do(line) ? Show() : usage + "\n");
    }

    /// <summary>Loads scene 0 on a display of that height and lets the first deal settle.</summary>
    public static void Start(int displayHeight)
    {
        // Set before Load so the scene sees the display height as it loads; the tests expect 1080
        // to give a 540x960 window and 700 a 360x640 one.
        UnityEngine.Screen.currentResolution.height = displayHeight;
        // Load calls buildScene, and so does each reload that SceneManager.LoadScene asks for at
        // the end of a frame, so the hook must be in place first.
        Engine.buildScene = BuildScene;
        Engine.Load();
        Wait();
    }

    static void Wait()
    {
        // Sixty frames of 1/60 s move the engine clock on by one second, so waits started before
        // them that are shorter come due.
        for (int i = 0; i < 60; i++)
            Engine.Frame();
    }

    /// <summary>Runs one command and a second of frames; false, and nothing done, for one it doesn't know.</summary>
    public static bool Do(string line)
    {
        // Empty entries are dropped, so "click  4" still splits into two words.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var game = GameObject.Find("Controller").GetComponent<Game>();
        // Slot stays 0 unless there are exactly two words and the second is 1 to 9; "click 10"
        // gets slot 0, no card, so the guarded case fails and the default rejects it.
        int slot = words.Length == 2 && int.TryParse(words[1], out var n) && n >= 1 && n <= 9 ? n : 0;
        // Slot N maps to cards[N - 1], which relies on cards being in slot order (the first test
        // checks slots 1-9 in order).
        var card = slot > 0 ? game.cards[slot - 1].transform : null;
        // Matching the word count together with the first word makes "battle 3" or a bare "click"
        // fall to the default; an empty line gives a null first word.
        switch ((words.Length, words.FirstOrDefault()))
        {
            case (2, "click") when card != null: Engine.Press(card.gameObject); break;
            // Child 0 is the Up arrow and child 1 the Down arrow, in the order CardPrefab adds
            // them.
            case (2, "up") when card != null: Engine.Press(card.GetChild(0).gameObject); break;
            case (2, "down") when card != null: Engine.Press(card.GetChild(1).gameObject); break;
            case (1, "battle"): Engine.Press(GameObject.Find("BattleButton")); break;
            case (1, "info"): Engine.Press(GameObject.Find("InfoButton")); break;
            case (1, "mute"): Engine.Press(GameObject.Find("MuteIcon")); break;
            // Presses empty space: the mouse is down but no object gets OnMouseDown or a click.
            case (1, "tap"): Engine.Press(null); break;
            // Any second word is passed on as the key name, as in "key m" or "key r".
            case (2, "key"): Engine.Key(words[1]); break;
            // Returns before Wait, so a rejected line runs no frames.
            default: return false;
        }
        // A second of frames lets the command's moves and timed steps finish before Show reads the
        // scene.
        Wait();
        return true;
    }

    public static string Show()
    {
        var screen = new StringBuilder($"Window: {UnityEngine.Screen.width}x{UnityEngine.Screen.height}\n");
        foreach (var name in texts)
        {
            var t = GameObject.Find(name).GetComponent<TextMeshProUGUI>();
            // Disabled or empty texts are left out, and red text is marked so a row over its
            // target shows on the screen.
            if (t.enabled && t.text != "")
                screen.Append($"{name}: {t.text}{(t.color == Color.red ? " (red)" : "")}\n");
        }
        foreach (var name in new[] { "GameOverPanel", "InfoPanel" })
            if (GameObject.Find(name).GetComponent<Image>().enabled)
                screen.Append(name + " shown\n");
        screen.Append("MuteIcon: " + GameObject.Find("MuteIcon").GetComponent<Image>().sprite.name + "\n");
        // A value of 0 prints as "?" (face down); "^" and "v" follow when that arrow's renderer is
        // on, so "5^v" is a face-up 5 with both arrows.
        var cards = GameObject.Find("Controller").GetComponent<Game>().cards.Select(c =>
            (c.value == 0 ? "?" : c.value.ToString())
            + (c.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled ? "^" : "")
            + (c.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled ? "v" : ""));
        // Chunk(3) groups the nine cards into rows, for example "? ? ? | ? ? ? | ? ? ?".
        return screen.Append("Cards: " + string.Join(" | ", cards.Chunk(3).Select(row => string.Join(" ", row))) + "\n").ToString();
    }

    /// <summary>
    /// Root objects are appended to Engine.scene in creation order, which is the order OnEnable
    /// reaches them; children are reachable only through their parent's transform.
    /// </summary>
    static GameObject Add(string name, GameObject parent = null)
    {
        var g = new GameObject(name);
        if (parent != null)
            g.transform.parent = parent.transform;
        else
            Engine.scene.Add(g);
        return g;
    }

    static T Add<T>(string name, GameObject parent = null) where T : Component, new() => Add(name, parent).AddComponent<T>();

    /// <summary>
    /// Sprites are told apart by name alone, which is what Show prints for the mute icon.
    /// </summary>
    static Sprite Sprite(string name) => new Sprite { name = name };

    /// <summary>Scene 0, in the order the scripts' OnEnable needs: MuteIcon, then the audio player, then
    /// the Controller.</summary>
    static void BuildScene()
    {
        Game game = null;
        var muteIcon = Add<Image>("MuteIcon");
        muteIcon.sprite = Sprite("unmute");
        muteIcon.gameObject.AddComponent<Button>().onClick = () => game.MuteSwitch();

        var audio = Add<AudioSource>("Audio").gameObject.AddComponent<AudioPlayer>();
        (audio.dealSound, audio.flipSound, audio.swapSound, audio.bellSound) =
            (new AudioClip { name = "deal" }, new AudioClip { name = "flip" }, new AudioClip { name = "swap" }, new AudioClip { name = "bell" });
        (audio.muteSprite, audio.unmuteSprite) = (Sprite("mute"), Sprite("unmute"));

        game = Add<Game>("Controller");
        game.card = CardPrefab();

        var slots = Add("CardSlots");
        // Column is i % 3 - 1 times 1.5 and row is 1 - i / 3 times 2, so Slot1 sits at (-1.5, 2),
        // Slot5 at (0, 0) and Slot9 at (1.5, -2).
        for (int i = 0; i < 9; i++)
            Add("Slot" + (i + 1), slots).transform.position = new Vector3((i % 3 - 1) * 1.5f, (1 - i / 3) * 2f, 0);

        var fists = Add("Fists");
        for (int i = 1; i <= 3; i++)
            Add<RectTransform>("Fist" + i, fists).gameObject.AddComponent<AnimatedThing>();
        Add<RectTransform>("Heart").gameObject.AddComponent<AnimatedThing>();

        foreach (var name in texts)
            Add<TextMeshProUGUI>(name).text = name.StartsWith("Power") ? "0" : "";
        var info = GameObject.Find("InfoText").GetComponent<TextMeshProUGUI>();
        (info.text, info.enabled) = ("Flip the cards, swap them between rows and press Battle.", false);

        Add<Image>("GameOverPanel").enabled = false;
        Add<Image>("InfoPanel").enabled = false;
        // Engine.Press calls these after the press's frame, and only when the button was enabled
        // at the press.
        Add<Button>("BattleButton").onClick = game.Battle;
        Add<Button>("InfoButton").onClick = game.ToggleInfo;
    }

    /// <summary>Not part of the scene: face down, with an up and a down arrow, both hidden.</summary>
    static Card CardPrefab()
    {
        var prefab = new GameObject("Card");
        var card = prefab.AddComponent<Card>();
        // Eleven sprites: index 0 is "back" and 1-10 are "face1" to "face10"; the renderer starts
        // on index 0.
        card.front = Enumerable.Range(0, 11).Select(i => Sprite(i == 0 ? "back" : "face" + i)).ToArray();
        prefab.AddComponent<SpriteRenderer>().sprite = card.front[0];
        // Without an enabled collider, Press would not send OnMouseDown to the card.
        prefab.AddComponent<BoxCollider2D>();
        foreach (var up in new[] { true, false })
        {
            // Up is added before Down, which fixes the child indexes that Do and Show use.
            var arrow = Add<Swapper>(up ? "Up" : "Down", prefab);
            arrow.left = up;
            arrow.gameObject.AddComponent<SpriteRenderer>().enabled = false;
            // Hidden arrows with disabled colliders can't be pressed, since Press needs an enabled
            // collider to send OnMouseDown.
            arrow.gameObject.AddComponent<BoxCollider2D>().enabled = false;
        }
        return card;
    }
}
