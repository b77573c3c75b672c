// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): objects, components and the
// few engine services the game's scripts call, with no rendering. Engine.cs holds its frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int id = ++lastId;
        internal bool destroyed;

        public string name { get; set; }

        /// <summary>
        /// A destroyed component compares equal to null from this call on, while Unity delays the
        /// actual destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject) Engine.Destroy(gameObject);
            else if (obj is not null) obj.destroyed = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Components<T>().Where(c => (c as Component)?.gameObject.activeInHierarchy != false).ToArray();

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object x, Object y) =>
            x is null || x.destroyed ? y is null || y.destroyed : ReferenceEquals(x, y);

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => id;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.Objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        readonly List<Transform> children = new();
        Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        // Runs the routine to its first yield at once; the engine resumes it once a frame after Update.
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Step(this, routine);
        }

        public void StopCoroutine(IEnumerator routine) => Engine.Coroutines.RemoveAll(c => c.routine == routine);

        public void StopAllCoroutines() => Engine.Coroutines.RemoveAll(c => ReferenceEquals(c.owner, this));
    }

    public class Sprite : Object
    {
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new(1, 1, 1, 1);
        public static Color clear => new(0, 0, 0, 0);
        public static Color yellow => new(1, 0.92f, 0.016f, 1);
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log($"{message}");
        public static void LogWarning(object message) => Engine.Log($"Warning: {message}");
        public static void LogError(object message) => Engine.Log($"Error: {message}");
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Random
    {
        static System.Random random = new();

        public static void InitState(int seed) => random = new System.Random(seed);

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    /// <summary>
    /// Values are kept only in memory for the run, while Unity's PlayerPrefs keeps them between
    /// sessions.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new();

        public static void SetString(string key, string value) => values[key] = value;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new();

        // Finds Resources/<path>.png beside the game; the same path gives the same Sprite every time.
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(Resources).Assembly.Location), "Resources", path + ".png");
            if (!loaded.ContainsKey(path) && File.Exists(file))
            {
                loaded[path] = new Sprite { name = Path.GetFileName(path) };
            }
            // The cache holds only Sprites, so a T other than Sprite or Object gives null here,
            // where Unity returns the asset of type T found at that path.
            return loaded.GetValueOrDefault(path) as T;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new();

        public void AddListener(Action call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var listener in listeners.ToList()) listener();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public Events.UnityEvent onClick = new();
    }

    public class Outline : Behaviour
    {
        public Color effectColor;
    }

    public class GridLayoutGroup : Behaviour
    {
    }
}
