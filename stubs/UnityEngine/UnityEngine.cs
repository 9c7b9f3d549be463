// Stand-in for the Unity engine (not Unity itself): only the members that src/ calls, plus the few a host needs
// to build a scene in code and run its frames. It draws and sounds nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static GameObject Instantiate(GameObject original)
        {
            GameObject clone = new GameObject(original.name + "(Clone)");
            clone.SetActive(original.activeSelf);
            // Unlike Unity, this keeps a fresh Transform and no children, and other components are
            // shallow field copies.
            foreach (Component component in original.components.Skip(1))
            {
                Component copy = (Component)component.MemberwiseClone();
                copy.gameObject = clone;
                clone.components.Add(copy);
            }
            return clone;
        }

        public static void Destroy(Object obj)
        {
            GameObject gameObject = obj as GameObject;
            if (gameObject != null)
            {
                // Unity destroys the object after the current Update loop, along with its
                // children. Here it leaves the scene at once, and its children stay.
                gameObject.transform.SetParent(null, false);
                PlayerLoop.objects.Remove(gameObject);
                gameObject.components.ForEach(component => component.destroyed = true);
            }
            obj.destroyed = true;
        }

        public static T FindFirstObjectByType<T>() where T : Object
        {
            return PlayerLoop.objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            PlayerLoop.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;

        public void SetActive(bool value)
        {
            active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Unity calls Awake and OnEnable during AddComponent. This stub never calls either; a
            // script's first message is Start in the next frame.
            T component = new T { gameObject = this, name = name };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            PlayerLoop.coroutines.Add(coroutine);
            coroutine.Step(0, 0);
        }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parent;
        public Vector3 localScale = Vector3.one;

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 one => new Vector3 { x = 1, y = 1, z = 1 };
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
    }

    public class Camera : Behaviour
    {
        public static Camera main => FindFirstObjectByType<Camera>();
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;

        public void SetTrigger(string name)
        {
        }
    }

    public class AudioSource : Behaviour
    {
        public void Play()
        {
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        /// <summary>
        /// This advances only by the seconds passed to PlayerLoop.Frame, not by the wall clock as
        /// in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
    }

    public class YieldInstruction
    {
        internal virtual bool Waiting(float scaled, float realtime)
        {
            return false;
        }
    }

    public class WaitForSeconds : YieldInstruction
    {
        private float left;

        public WaitForSeconds(float seconds)
        {
            left = seconds;
        }

        internal override bool Waiting(float scaled, float realtime)
        {
            return (left -= scaled) > 0.0001f;
        }
    }

    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float seconds) : base(seconds)
        {
        }

        internal override bool Waiting(float scaled, float realtime)
        {
            return base.Waiting(realtime, realtime);
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return random.Next(minInclusive, maxExclusive);
        }
    }

    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static bool hasQuit { get; internal set; }

        public static void Quit()
        {
            // Quit only sets hasQuit, which the host's loop checks, whereas Unity ends the player.
            hasQuit = true;
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("Open URL: " + url);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class PropertyAttribute : Attribute
    {
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            // Unlike Unity's JsonUtility, System.Text.Json here also writes public properties.
            return JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true });
        }
    }

    public class Coroutine
    {
        private readonly MonoBehaviour owner;
        private readonly IEnumerator routine;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Step(float scaled, float realtime)
        {
            // Unity stops a coroutine when its GameObject is deactivated. Here only destroying the
            // owner stops it.
            if (owner.destroyed || (routine.Current as YieldInstruction)?.Waiting(scaled, realtime) == true)
            {
                return;
            }
            if (!PlayerLoop.Run(() => routine.MoveNext()))
            {
                PlayerLoop.coroutines.Remove(this);
            }
        }
    }

    // The engine's player loop, which a host drives: one Frame call runs one frame of the given length.
    public static class PlayerLoop
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static Action<int> buildScene;
        internal static int? sceneToLoad;

        public static void Start(Action<int> buildScene)
        {
            PlayerLoop.buildScene = buildScene;
            objects.Clear();
            coroutines.Clear();
            Time.timeScale = 1f;
            Time.realtimeSinceStartup = 0f;
            Application.hasQuit = false;
            buildScene(0);
        }

        public static void Frame(float seconds, params KeyCode[] keysDown)
        {
            Input.down.UnionWith(keysDown);
            Time.realtimeSinceStartup += seconds;
            List<Coroutine> running = coroutines.ToList();
            foreach (MonoBehaviour behaviour in Live().Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in Live().Where(b => b.started))
            {
                Call(behaviour, "Update");
            }
            running.Where(coroutines.Contains).ToList().ForEach(c => c.Step(seconds * Time.timeScale, seconds));
            Input.down.Clear();
            if (sceneToLoad is int scene)
            {
                sceneToLoad = null;
                objects.ToList().ForEach(Object.Destroy);
                coroutines.Clear();
                buildScene(scene);
            }
        }

        // Calls a script's message (Start, Update or a button's method) as the engine does; an exception is logged and ends only that call.
        public static void Call(MonoBehaviour behaviour, string method)
        {
            MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (info != null)
            {
                Run(() => info.Invoke(behaviour, null));
            }
        }

        internal static bool Run(Func<object> body)
        {
            try
            {
                return body() is true;
            }
            catch (Exception e)
            {
                Exception cause = (e as TargetInvocationException)?.InnerException ?? e;
                Debug.LogError($"{cause.GetType().Name}: {cause.Message}");
                return false;
            }
        }

        private static List<MonoBehaviour> Live()
        {
            // Only activeSelf is checked, so a script under an inactive parent still runs, unlike
            // Unity's activeInHierarchy rule.
            return objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b.enabled && !b.destroyed).ToList();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            PlayerLoop.sceneToLoad = sceneBuildIndex;
        }
    }
}
