// A plain stand-in for the Unity engine, which can't be had here: the loop that sends the scripts
// their messages, input, time, the window and PlayerPrefs. Engine is the host's side of it: it loads
// scene 0, runs a frame, presses a key or the mouse on an object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>The loaded scene's root objects, in the scene's order.</summary>
        public static List<GameObject> scene = new List<GameObject>();

        /// <summary>The host's scene 0: adds its root objects to scene.</summary>
        public static Action buildScene;

        internal static bool loadPending;
        static int frame;
        static double time => frame * (double)Time.deltaTime;
        static List<(IEnumerator routine, double at)> routines = new List<(IEnumerator, double)>();

        public static void Load()
        {
            loadPending = false;
            scene.Clear();
            routines.Clear();
            buildScene();
            foreach (var g in All().ToList())
                Message(g, "OnEnable");
        }

        /// <summary>Start before a behaviour's first Update, Update for each enabled behaviour, then the
        /// routines whose wait is over; a scene load asked for takes effect at the end.</summary>
        public static void Frame()
        {
            foreach (var b in All().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
            {
                if (!b.enabled)
                    continue;
                if (!b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
                Send(b, "Update");
            }
            foreach (var r in routines.Where(r => r.at <= time).ToList())
            {
                routines.Remove(r);
                Run(r.routine);
            }
            frame++;
            Input.key = null;
            Input.mouse = false;
            if (loadPending)
                Load();
        }

        public static void Key(string name)
        {
            Input.key = name;
            Frame();
        }

        /// <summary>A frame with the mouse down on target (null: empty space), which only an enabled
        /// collider takes; a button enabled at the press fires on the release that follows.</summary>
        public static void Press(GameObject target)
        {
            Input.mouse = true;
            var button = target?.GetComponent<Button>();
            bool fire = button != null && button.enabled;
            if (target?.GetComponent<BoxCollider2D>()?.enabled == true)
                Message(target, "OnMouseDown");
            Frame();
            if (fire && All().Contains(target))
                button.onClick();
        }

        internal static IEnumerable<GameObject> All() => scene.ToList().SelectMany(Tree);

        internal static IEnumerable<GameObject> Tree(GameObject g) =>
            g.transform.children.SelectMany(c => Tree(c.gameObject)).Prepend(g);

        internal static void Message(GameObject g, string method)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                Send(b, method);
        }

        internal static object Send(MonoBehaviour b, string method) =>
            b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);

        internal static void Run(IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((routine, time + ((WaitForSeconds)routine.Current).seconds));
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float deltaTime => 1f / 60;
    }

    public static class Input
    {
        internal static string key;
        internal static bool mouse;

        /// <summary>True only in the frame of the press.</summary>
        public static bool GetKeyDown(string name) => key == name;
        public static bool GetMouseButtonDown(int button) => mouse && button == 0;
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        /// <summary>The display, set by the host.</summary>
        public static Resolution currentResolution;

        /// <summary>The window's size.</summary>
        public static int width, height;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    /// <summary>Kept as key=value lines in a file in the working directory, read and written on each call.</summary>
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";

        static Dictionary<string, int> Read() => !File.Exists(file) ? new Dictionary<string, int>() :
            File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]));

        public static int GetInt(string key, int defaultValue = 0) => Read().TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            var prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Only scene 0 exists; it is loaded afresh at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.loadPending = true;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public Action onClick;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
        public UnityEngine.Color color = UnityEngine.Color.white;
    }
}
