// A plain stand-in for the Unity engine, not the engine: the members that the game's scripts call,
// with its UI, scenes, events and Social API, and a frame loop (Engine) for the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;

#pragma warning disable CS0660, CS0661

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => new(0, 0);
        public static Vector2 one => new(1, 1);

        public static float Distance(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    }

    public struct Quaternion
    {
        /// <summary>
        /// Here the identity is all zeros, while Unity's identity quaternion is (0, 0, 0, 1).
        /// </summary>
        public static Quaternion identity => default;
    }

    /// <summary>
    /// This Color has no alpha channel, unlike Unity's r, g, b, a.
    /// </summary>
    public record struct Color(float r, float g, float b)
    {
        public static Color white => new(1, 1, 1);
        public static Color black => new(0, 0, 0);
    }

    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// The rotation is ignored here. MemberwiseClone in Clone copies fields as they are, so a
        /// script field that points into the original's hierarchy still points there, whereas Unity
        /// remaps such references to the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector2 position, Quaternion rotation)
        {
            GameObject copy = original.Copy(null);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.Wake();
            return copy;
        }

        /// <summary>
        /// The object goes at once here, while Unity destroys it after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
            if (obj is GameObject gameObject)
            {
                (gameObject.transform.parent?.children ?? Transform.roots).Remove(gameObject.transform);
            }
            obj.Kill();
        }

        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).kept = true;

        public static T[] FindObjectsOfType<T>() => Transform.roots.ToList().SelectMany(root => root.gameObject.Live()).OfType<T>().ToArray();

        internal virtual void Kill() => destroyed = true;
    }

    public class GameObject : Object
    {
        internal static bool building;
        internal List<Component> components = new();
        internal bool kept;

        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Transform.roots.Add(transform);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public static GameObject Find(string name) => FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name)?.gameObject;
        /// <summary>
        /// A tag that no object has gives null here, whereas Unity throws when the tag is not
        /// defined.
        /// </summary>
        public static GameObject FindWithTag(string tag) => FindObjectsOfType<Transform>().FirstOrDefault(t => t.tag == tag)?.gameObject;

        public void SetActive(bool value)
        {
            activeSelf = value;
            Wake();
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (!building)
            {
                Wake();
            }
            return component;
        }

        /// <summary>
        /// A message that no script receives passes silently here, while Unity's default logs an
        /// error.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Send(methodName, value);
            }
        }

        internal IEnumerable<Component> Live() => activeSelf ? components.Concat(transform.children.SelectMany(child => child.gameObject.Live())) : Enumerable.Empty<Component>();

        // Awake, then OnEnable, once for each script of an object that is active in the scene.
        internal void Wake()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                behaviour.awoken = true;
                behaviour.Send("Awake");
                if (behaviour.enabled)
                {
                    behaviour.Send("OnEnable");
                }
            }
            transform.children.ToList().ForEach(child => child.gameObject.Wake());
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.components.AddRange(components.Skip(1).Select(component => component.Clone(copy)));
            transform.children.ForEach(child => child.gameObject.Copy(copy.transform));
            return copy;
        }

        internal override void Kill()
        {
            destroyed = true;
            components.ForEach(component => component.destroyed = true);
            transform.children.ForEach(child => child.gameObject.Kill());
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component Clone(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            if (copy is MonoBehaviour behaviour)
            {
                behaviour.awoken = behaviour.started = false;
                behaviour.routines = new();
            }
            return copy;
        }
    }

    public class Transform : Component
    {
        internal static List<Transform> roots = new();
        internal List<Transform> children = new();
        Transform parentTransform;

        public Vector2 localPosition;
        public Vector2 localScale = Vector2.one;

        public Vector2 position
        {
            // Only positions add up here; the parent's scale and rotation do not affect the world
            // position as they do in Unity.
            get => parentTransform is null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform is null ? value : value - parentTransform.position;
        }

        // Setting the parent keeps the world position.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector2 world = position;
                (parentTransform?.children ?? roots).Remove(this);
                parentTransform = value;
                (value?.children ?? roots).Add(this);
                position = world;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<IEnumerator> routines = new();

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                routines.Add(routine);
            }
        }

        // Engine messages reach private methods by name.
        internal void Send(string message, object value = null) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, value is null ? null : new[] { value });

        internal void StepRoutines(float deltaTime)
        {
            foreach (IEnumerator routine in routines.ToList())
            {
                if (routine.Current is WaitForSeconds wait && (wait.seconds -= deltaTime) > 0)
                {
                    continue;
                }
                if (!routine.MoveNext())
                {
                    routines.Remove(routine);
                }
            }
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public RigidbodyType2D bodyType;

        /// <summary>
        /// Bodies here only fall and move, with no collision detection, so contact messages come
        /// only from the host.
        /// </summary>
        internal void Step(float deltaTime)
        {
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                velocity.y -= 9.81f * gravityScale * deltaTime;
            }
            transform.position += velocity * deltaTime;
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset;
    }

    public class Collision2D
    {
        public Collider2D collider;
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public bool flipX;
    }

    public class Animator : Behaviour
    {
        public string state;

        public void Play(string stateName) => state = stateName;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;

        public void PlayOneShot(AudioClip clip)
        {
            if (!mute)
            {
                Console.WriteLine("Sound: " + clip.name);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Mathf
    {
        public static float MoveTowards(float current, float target, float maxDelta) =>
            Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
    }

    public static class Random
    {
        static System.Random random = new();

        public static void InitState(int seed) => random = new System.Random(seed);

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, int> values = new();
        static string file;

        // The host names the file; what it holds is read back.
        public static void Open(string path)
        {
            file = path;
            values = File.Exists(path) ? File.ReadAllLines(path).Select(line => line.Split(' ')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1])) : new();
        }

        public static int GetInt(string key) => values.GetValueOrDefault(key);

        public static void SetInt(string key, int value) => values[key] = value;

        public static void Save() => File.WriteAllLines(file, values.Select(pair => pair.Key + " " + pair.Value));
    }

    public static class Input
    {
        internal static bool tap;

        public static bool GetMouseButtonDown(int button) => button == 0 && tap;
    }

    public static class Application
    {
        public static string identifier { get; set; }

        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Social
    {
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser => Active.localUser;

        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);

        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }

    // The host's frame: Start before a script's first Update, then Update, coroutines and bodies.
    public static class Engine
    {
        public static void Frame(float deltaTime, bool tap = false, bool onButton = false)
        {
            Time.deltaTime = deltaTime;
            Input.tap = tap;
            EventSystem.current.onButton = onButton;
            List<MonoBehaviour> scripts = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToList();
            foreach (MonoBehaviour script in scripts.Where(b => !b.started))
            {
                script.started = true;
                script.Send("Start");
            }
            scripts.Where(b => !b.destroyed && b.enabled).ToList().ForEach(b => b.Send("Update"));
            scripts.Where(b => !b.destroyed).ToList().ForEach(b => b.StepRoutines(deltaTime));
            // Bodies move after Update here, whereas Unity steps physics before Update.
            Array.ForEach(Object.FindObjectsOfType<Rigidbody2D>(), body => body.Step(deltaTime));
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : Component
    {
        public string text = "";
    }

    public class Button : Component
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static Dictionary<string, Action> scenes = new();

        // Every root object not kept is destroyed, then the scene is built and woken.
        public static void LoadScene(string sceneName)
        {
            // The scene changes at once here; Unity finishes a LoadScene call in the next frame.
            Transform.roots.Where(root => !root.gameObject.kept).ToList().ForEach(root => Object.Destroy(root.gameObject));
            GameObject.building = true;
            scenes[sceneName]();
            GameObject.building = false;
            Transform.roots.ToList().ForEach(root => root.gameObject.Wake());
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        internal bool onButton;

        public static EventSystem current { get; } = new();

        public bool IsPointerOverGameObject() => onButton;
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }

        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ReportScore(long score, string board, Action<bool> callback);

        void ShowLeaderboardUI();
    }
}
