// A plain stand-in for the Unity engine, which can't be had here: the objects and components that
// the game's scripts call, with only the members they use.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>Clones the original's object with its children and components.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Component
        {
            var source = original.gameObject;
            var copy = source.Clone();
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.scene.Add(copy);
            foreach (var g in Engine.Tree(copy).ToList())
                Engine.Message(g, "OnEnable");
            return (T)copy.components[source.components.IndexOf(original)];
        }

        public static void Destroy(Object obj) => Engine.scene.Remove((GameObject)obj);
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            if (c is Transform t)
            {
                components.Remove(transform);
                transform = t;
            }
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>The first object of the loaded scene with that name, children included.</summary>
        public static GameObject Find(string name) => Engine.All().FirstOrDefault(g => g.name == name);

        internal GameObject Clone()
        {
            var copy = new GameObject(name) { components = components.Select(c => c.Copy()).ToList() };
            copy.components.ForEach(c => c.gameObject = copy);
            copy.transform = copy.GetComponent<Transform>();
            copy.transform.children = new List<Transform>();
            foreach (var child in transform.children)
                child.gameObject.Clone().transform.parent = copy.transform;
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Engine.Send(this, methodName));

        /// <summary>Runs the routine to its first yield now; Engine.Frame goes on with it later.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Run(routine);
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform = value;
                value.children.Add(this);
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void Rotate(float x, float y, float z)
        {
            var e = rotation.eulerAngles;
            rotation = new Quaternion(new Vector3(Quaternion.Wrap(e.x + x), Quaternion.Wrap(e.y + y), Quaternion.Wrap(e.z + z)));
        }
    }

    public class RectTransform : Transform { }

    /// <summary>A blank placeholder for a picture; only its name tells it apart.</summary>
    public class Sprite : Object { }

    /// <summary>A blank placeholder for a sound; only its name tells it apart.</summary>
    public class AudioClip : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class BoxCollider2D : Behaviour { }

    public class AudioSource : Behaviour
    {
        /// <summary>Plays nothing: prints the clip's name and volume.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) =>
            System.Console.WriteLine("Sound: " + clip.name + " " + volumeScale.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
}
