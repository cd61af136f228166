// Stand-in for the Unity engine, which no registry serves and which is not on these machines.
// It holds only what the game's scripts, the example and the tests call, and runs the scripts as
// the engine would: Awake, OnEnable, OnDisable, Start, Update and InvokeRepeating, and the fields a
// scene file sets. Engine is the host's side of it, which only this stand-in has.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Only the constructors of GameObject and Sprite set this, so a Component's own name stays
        /// null here, whereas Unity's Component.name is its game object's name.
        /// </summary>
        public string name;

        public static Object FindObjectOfType(Type type)
        {
            return Engine.Active<Component>().FirstOrDefault(type.IsInstanceOfType);
        }

        // The stand-in loads no second scene, so every object stays.
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.Objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Adds a component as a scene file would: its serialized fields, given by name, are set
        /// before its Awake, which runs at once when the object is active and else on activation.
        /// </summary>
        public T AddComponent<T>(params (string field, object value)[] serialized) where T : Component, new()
        {
            return (T)AddComponent(typeof(T), serialized);
        }

        private Component AddComponent(Type type, (string field, object value)[] serialized)
        {
            foreach (RequireComponent required in type.GetCustomAttributes<RequireComponent>(true))
                if (GetComponent(required.type) == null)
                    AddComponent(required.type, Array.Empty<(string, object)>());
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            foreach ((string field, object value) in serialized)
                type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
            components.Add(component);
            if (activeInHierarchy)
                Enable(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        private Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (wasActive != activeInHierarchy)
                Propagate(this, value);
        }

        private static void Propagate(GameObject gameObject, bool active)
        {
            foreach (Component component in gameObject.components.ToArray())
            {
                // There is no enabled flag here, so every behaviour on the object gets OnDisable,
                // and through Enable it gets OnEnable; Unity sends these only to enabled
                // behaviours.
                if (active)
                    Enable(component);
                else if (component is MonoBehaviour behaviour)
                    behaviour.Send("OnDisable");
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    Propagate(child.gameObject, active);
        }

        private static void Enable(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    behaviour.Send("Awake");
                }
                behaviour.Send("OnEnable");
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.Invokes.Add(new Engine.Repeating { behaviour = this, method = methodName, next = Time.time + time, rate = repeatRate });
        }

        internal void Send(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    /// <summary>
    /// The host's side: the scene's objects and the player loop. Only the stand-in has it.
    /// </summary>
    public static class Engine
    {
        // A power of two, so that frame times add up exactly.
        public const float FrameTime = 1f / 32;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Repeating> Invokes = new List<Repeating>();

        internal class Repeating
        {
            public MonoBehaviour behaviour;
            public string method;
            public float next;
            public float rate;
        }

        /// <summary>The components of the active objects, in the order the objects were made.</summary>
        public static IEnumerable<T> Active<T>()
        {
            return Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();
        }

        /// <summary>Runs the player loop for the given time, a frame of FrameTime at a time.</summary>
        public static void Run(float seconds)
        {
            for (int frame = 0; frame < Math.Round(seconds / FrameTime); frame++)
            {
                Time.deltaTime = FrameTime;
                foreach (MonoBehaviour behaviour in Active<MonoBehaviour>())
                {
                    if (!behaviour.gameObject.activeInHierarchy)
                        continue;
                    if (!behaviour.started)
                    {
                        behaviour.started = true;
                        behaviour.Send("Start");
                    }
                    behaviour.Send("Update");
                }
                foreach (Repeating call in Invokes.ToArray())
                {
                    if (call.next <= Time.time && call.behaviour.gameObject.activeInHierarchy)
                    {
                        call.next += call.rate;
                        call.behaviour.Send(call.method);
                    }
                }
                Time.time += FrameTime;
            }
        }

        /// <summary>Ends the scene: every object and pending call is dropped and time starts again.</summary>
        public static void Reset()
        {
            Objects.Clear();
            Invokes.Clear();
            Application.OpenedURLs.Clear();
            Time.time = 0;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }
    }

    public static class Application
    {
        public static readonly List<string> OpenedURLs = new List<string>();

        public static void OpenURL(string url)
        {
            // Records and prints the address instead of opening it as Unity does.
            OpenedURLs.Add(url);
            Console.WriteLine("open " + url);
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values are kept in memory only, so they last until DeleteAll or the end of the process,
        /// unlike Unity, which stores them persistently.
        /// </summary>
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue)
        {
            return values.TryGetValue(key, out object value) && value is int number ? number : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static string GetString(string key, string defaultValue)
        {
            return values.TryGetValue(key, out object value) && value is string text ? text : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }

    public static class Resources
    {
        /// <summary>Loads Resources/path.txt, which the game's build copies beside its assembly.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            // Only a TextAsset can come back, so asking for a Sprite or any other asset type gives
            // null here, while Unity loads such assets.
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) as T : null;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    /// <summary>A blank placeholder for the game's art: it has only a name.</summary>
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// Empty here, whereas Unity's Color32 has r, g, b and a bytes.
    /// </summary>
    public struct Color32
    {
    }

    public class WaitForSeconds
    {
        /// <summary>
        /// The seconds are ignored and nothing here runs coroutines, so it waits for nothing,
        /// unlike Unity.
        /// </summary>
        public WaitForSeconds(float seconds)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();

        public bool interactable = true;
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            // Logs the event to standard error and returns nothing, while Unity sends it to its
            // analytics service and returns a result.
            Debug.Log("analytics " + customEventName + ": " + string.Join(", ", eventData));
        }
    }
}

namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        // Crash reports have nowhere to go here.
        public static void Init(string cloudProjectId, string appVersion, string userMetadata)
        {
        }
    }
}
