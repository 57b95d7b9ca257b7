// Stand-in for the Unity engine, so the scripts in src/ build and run outside it: only the members
// that src/ and the example call. It is no engine: the loaded scene is a list of objects that code
// registered by the host builds, and Engine runs the frames (Engine and SceneManager.AddToBuild are
// the host's side, not Unity's).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        /// <summary>
        /// A turn of angle degrees about axis.
        /// </summary>
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float half = angle * MathF.PI / 360f;
            float scale = MathF.Sin(half) / MathF.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            return new Quaternion(axis.x * scale, axis.y * scale, axis.z * scale, MathF.Cos(half));
        }

        /// <summary>
        /// b applied first, then a.
        /// </summary>
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F3}, {1:F3}, {2:F3}, {3:F3})", x, y, z, w);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);

        public static float Sin(float f) => MathF.Sin(f);

        public static int Clamp(int value, int min, int max) => Math.Max(min, Math.Min(max, value));

        public static bool Approximately(float a, float b) =>
            Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Time
    {
        /// <summary>
        /// Seconds at the start of this frame.
        /// </summary>
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message, Object context = null) => Console.WriteLine(message);

        public static void LogError(object message, Object context = null) => Console.WriteLine($"Error: {message}");
    }

    public static class Application
    {
        /// <summary>
        /// There is no browser here: each URL is kept and printed.
        /// </summary>
        public static readonly List<string> openedURLs = new List<string>();

        public static event Action quitting;

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Console.WriteLine($"OpenURL: {url}");
        }

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            quitting?.Invoke();
        }
    }

    public class Object
    {
        public virtual string name { get; set; }

        public override string ToString() => $"{name} ({GetType().FullName})";

        /// <summary>
        /// The first such component of an active object in the loaded scene, or null.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; }
        public bool activeInHierarchy { get; private set; } = true;

        /// <summary>
        /// The object joins the loaded scene, or the scene being built.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        /// <summary>
        /// Unlike Unity, calls no Awake or OnEnable: the scene's load does, once its fields are set.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (value != activeInHierarchy)
            {
                activeInHierarchy = value;
                Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = new Quaternion(0, 0, 0, 1);
    }

    public class MonoBehaviour : Component
    {
    }

    /// <summary>
    /// Host side, not Unity's: the loaded scene's objects and the frame loop. Like Unity it calls
    /// Awake, OnEnable, Update and OnDisable by name, private ones too.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static bool building;

        /// <summary>
        /// Runs one frame: a load asked for before it, Update on the active objects, then a load
        /// asked for during it.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            SceneManagement.SceneManager.LoadPending();
            Time.deltaTime = deltaTime;
            foreach (GameObject gameObject in objects.ToList())
            {
                if (gameObject.activeInHierarchy)
                {
                    Send(gameObject, "Update");
                }
            }
            Time.time += deltaTime;
            SceneManagement.SceneManager.LoadPending();
        }

        /// <summary>
        /// Disables and drops the loaded scene's objects, builds the new scene, then wakes and
        /// enables its active objects.
        /// </summary>
        public static void Load(string name, Action build)
        {
            foreach (GameObject gameObject in objects.ToList())
            {
                gameObject.SetActive(false);
            }
            objects.Clear();
            building = true;
            build();
            building = false;
            Console.WriteLine($"Scene loaded: {name}");
            foreach (GameObject gameObject in objects.Where(o => o.activeInHierarchy).ToList())
            {
                foreach (Component component in gameObject.components.ToList())
                {
                    Call(component, "Awake");
                    Call(component, "OnEnable");
                }
            }
        }

        internal static void Send(GameObject gameObject, string message)
        {
            if (!building && objects.Contains(gameObject))
            {
                gameObject.components.ToList().ForEach(component => Call(component, message));
            }
        }

        static void Call(Component component, string message)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = component.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, flags, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new List<(string name, Action build)>();
        static int pending = -1;

        /// <summary>
        /// Host side, not Unity's: adds a scene to the build; its build index is the order added.
        /// </summary>
        public static void AddToBuild(string name, Action build) => scenes.Add((name, build));

        /// <summary>
        /// Carried out at the end of the frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        public static void LoadScene(string sceneName)
        {
            pending = scenes.FindIndex(scene => scene.name == sceneName);
            if (pending < 0)
            {
                Debug.LogError($"Scene '{sceneName}' is not in the build");
            }
        }

        internal static void LoadPending()
        {
            if (pending >= 0)
            {
                var (name, build) = scenes[pending];
                pending = -1;
                Engine.Load(name, build);
            }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;

        public void RemoveListener(UnityAction call) => calls -= call;

        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        public void Select() => EventSystems.EventSystem.current?.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable
    {
        public Events.UnityEvent onClick { get; } = new Events.UnityEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        void OnEnable() => current = this;

        void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}
