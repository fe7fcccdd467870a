// Stand-in for the Unity engine (UnityEngine): game objects, components and the player loop that
// sends their messages and runs their coroutines, plus the engine services the game calls. It is
// not Unity's code: only the members the game uses, written from how the game uses them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        /// <summary>
        /// Destruction happens at once, inside this call, in this stub, so OnDisable and OnDestroy
        /// run before Destroy returns. Unity destroys the object after the current frame's update
        /// loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
        }

        /// <summary>
        /// This does nothing here. It needs to do nothing because scene loads in this stub destroy
        /// no objects, whereas Unity moves the object out of its scene so that a single-mode load
        /// leaves it alive.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            All.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// This returns the first object with that name even when it is inactive. Unity's
        /// GameObject.Find only returns active objects.
        /// </summary>
        public static GameObject Find(string name) => All.FirstOrDefault(g => g.name == name);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Adds what [RequireComponent] asks for first, then Awake and OnEnable run at once when the
        /// object is active; Start waits for the next frame of the player loop.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.m_Type0) == null) AddComponent(required.m_Type0);
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy) component.Wake();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public IEnumerable<Component> GetComponents() => components.ToArray();

        public void SetActive(bool value)
        {
            if (value == activeSelf) return;
            var before = activeInHierarchy;
            activeSelf = value;
            if (before != activeInHierarchy) ActiveChanged(activeInHierarchy);
        }

        void ActiveChanged(bool active)
        {
            foreach (var c in components.ToArray())
            {
                if (active) c.Wake();
                else if (c is Behaviour b && b.enabled) PlayerLoop.Send(c, "OnDisable");
            }
            foreach (var child in transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) child.gameObject.ActiveChanged(active);
            }
        }

        internal void RemoveComponent(Component c)
        {
            if (c.destroyed) return;
            if (activeInHierarchy && c is Behaviour b && b.enabled) PlayerLoop.Send(c, "OnDisable");
            if (c.awoken) PlayerLoop.Send(c, "OnDestroy");
            c.destroyed = true;
            components.Remove(c);
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (var c in components.ToArray()) RemoveComponent(c);
            destroyed = true;
            transform.SetParent(null);
            All.Remove(this);
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                PlayerLoop.Send(this, "Awake");
            }
            if (this is Behaviour b && b.enabled && !destroyed) PlayerLoop.Send(this, "OnEnable");
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);

        public void StopAllCoroutines() => PlayerLoop.StopCoroutines(this);
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone => true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal double resumeAt;
        internal long steppedFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    /// <summary>
    /// The Unity player's part: sends the lifecycle messages found by name on each component's type
    /// (private ones included) and runs coroutines. The start and the tests call Frame.
    /// </summary>
    public static class PlayerLoop
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static long frame;

        public static double Now => clock.Elapsed.TotalSeconds;

        public static object Send(Component target, string message, params object[] args)
        {
            var method = Find(target.GetType(), message);
            if (method == null) return null;
            try
            {
                var result = method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError($"{target.GetType().Name}.{message}: {e.InnerException}");
                return null;
            }
        }

        static MethodInfo Find(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out var found)) return found;
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract);
                    if (found != null) break;
                }
                return methods[(type, name)] = found;
            }
        }

        static IEnumerable<MonoBehaviour> Live() =>
            GameObject.All.ToArray().SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>().Where(b => b.isActiveAndEnabled);

        /// <summary>One frame: Start for new components, Update, coroutines, then the end of the frame.</summary>
        public static void Frame()
        {
            // No FixedUpdate or LateUpdate is ever sent in this stub, unlike the Unity player
            // loop, which sends both every frame.
            frame++;
            foreach (var b in Live().Where(b => !b.started).ToArray())
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in Live().Where(b => b.started).ToArray()) Send(b, "Update");
            foreach (var c in coroutines.ToArray()) if (!(c.waitingOn is WaitForEndOfFrame) && Ready(c)) Step(c);
            foreach (var c in coroutines.ToArray()) if (c.waitingOn is WaitForEndOfFrame) Step(c);
            coroutines.RemoveAll(c => c.done || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy);
        }

        /// <summary>Runs frames for the given real time, at Application.targetFrameRate.</summary>
        public static void Run(double seconds) => RunUntil(() => false, seconds);

        /// <summary>Runs frames until the condition holds or the time is up; tells which.</summary>
        public static bool RunUntil(Func<bool> condition, double seconds)
        {
            var end = Now + seconds;
            var frameTime = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            while (Now < end)
            {
                Frame();
                if (condition()) return true;
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(frameTime));
            }
            return condition();
        }

        /// <summary>Sends OnApplicationPause(pause) to every live component, as the player does.</summary>
        public static void Pause(bool pause)
        {
            foreach (var b in Live().ToArray()) Send(b, "OnApplicationPause", pause);
        }

        /// <summary>Destroys every object, so that a new scene can be built.</summary>
        public static void Clear()
        {
            foreach (var g in GameObject.All.ToArray()) g.DestroyNow();
            coroutines.Clear();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // The first step runs even when the owner's object is inactive. Unity refuses to start
            // a coroutine on an inactive game object and logs an error.
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner)) c.done = true;
        }

        static bool Ready(Coroutine c)
        {
            if (c.done || c.steppedFrame == frame) return false;
            switch (c.waitingOn)
            {
                case WaitForSeconds _: return Now >= c.resumeAt;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void Step(Coroutine c)
        {
            c.steppedFrame = frame;
            try
            {
                while (c.stack.Count > 0)
                {
                    var top = c.stack.Peek();
                    if (!top.MoveNext())
                    {
                        c.stack.Pop();
                        continue;
                    }
                    if (top.Current is IEnumerator nested)
                    {
                        c.stack.Push(nested);
                        continue;
                    }
                    c.waitingOn = top.Current;
                    // The wait is measured in real seconds from the stopwatch, so Time.timeScale
                    // has no effect. Unity's WaitForSeconds uses scaled time, and with timeScale 0
                    // it never ends.
                    if (top.Current is WaitForSeconds wait) c.resumeAt = Now + wait.seconds;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"coroutine of {c.owner.GetType().Name}: {e}");
            }
            c.done = true;
        }
    }

    public static class Debug
    {
        /// <summary>Where every log line goes; the console unless the start or a test says otherwise.</summary>
        public static Action<string> Output = Console.WriteLine;

        // The format is always parsed, as Unity's LogFormat does, even with no arguments.
        static string Format(string format, object[] args) => args == null ? format : string.Format(format, args);

        public static void Log(object message) => Output(message?.ToString());
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(Format(format, args));
        public static void LogError(object message) => Output("[error] " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(Format(format, args));
    }

    /// <summary>Saved in a JSON file whose path is a setting (FilePath); without one, in memory only.</summary>
    public static class PlayerPrefs
    {
        static string filePath;
        static Dictionary<string, object> data;

        public static string FilePath
        {
            get => filePath;
            set
            {
                filePath = value;
                data = null;
            }
        }

        static Dictionary<string, object> Data => data ??= Load();

        static Dictionary<string, object> Load()
        {
            var loaded = new Dictionary<string, object>();
            if (filePath == null || !File.Exists(filePath)) return loaded;
            foreach (var p in JsonDocument.Parse(File.ReadAllText(filePath)).RootElement.EnumerateObject())
            {
                loaded[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : p.Value.GetString();
            }
            return loaded;
        }

        static void Save()
        {
            if (filePath != null) File.WriteAllText(filePath, JsonSerializer.Serialize(Data));
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        /// <summary>
        /// Each Set writes the whole JSON file at once in this stub. Unity keeps changes in memory
        /// until PlayerPrefs.Save or quitting.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Data[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Data[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Data.Clear();
            Save();
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1f, 0f, 0f);
        public static Color white => new Color(1f, 1f, 1f);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public static class ColorUtility
    {
        /// <summary>Reads #RGB, #RRGGBB and #RRGGBBAA.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default;
            // Only strings starting with '#' in three, six or eight hex digits are read in this
            // stub. Unity also accepts #RGBA and color names such as "red" written without '#'.
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#') return false;
            var hex = htmlString.Substring(1);
            if (hex.Length == 3) hex = string.Concat(hex.Select(ch => new string(ch, 2)));
            if (hex.Length == 6) hex += "FF";
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, null, out var v)) return false;
            color = new Color((v >> 24) / 255f, ((v >> 16) & 255) / 255f, ((v >> 8) & 255) / 255f, (v & 255) / 255f);
            return true;
        }
    }

    public enum RuntimePlatform
    {
        Android = 11,
    }

    public enum DeviceOrientation
    {
        Unknown = 0,
        Portrait = 1,
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// This is fixed to Android in this stub. Unity reports the platform the player is actually
        /// running on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;

        /// <summary>The device opens the address; here it is printed.</summary>
        public static void OpenURL(string url) => Debug.Log("[url] " + url);
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The id is built from the machine name, so it is the same for every run on one computer.
        /// Unity returns an identifier that the device provides.
        /// </summary>
        public static string deviceUniqueIdentifier => "stand-in-" + Environment.MachineName;
        public static string deviceModel => "stand-in device";
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
    }

    /// <summary>The Android side is the device's: each call is printed and answers the default value.</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) => this.className = className;

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return default;
        }

        public void Call(string methodName, params object[] args) =>
            Debug.Log($"[device] {className}.{methodName}({string.Join(", ", args)})");

        public void Dispose()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (var l in listeners.ToArray()) l();
        }
    }
}

namespace UnityEngine.UI
{
    public class InputField : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition { get; set; } = 1f;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public static class SceneManager
    {
        static Scene active;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        /// <summary>No scene files here: the scene's name becomes the active one and sceneLoaded is raised.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Debug.Log("[scene] " + sceneName);
            // The name changes and sceneLoaded fires inside this call, no object is destroyed, and
            // the returned operation is already done. Unity loads the scene over later frames, and
            // a Single load destroys the objects of the old scene.
            active = new Scene { name = sceneName };
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
            return new AsyncOperation();
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    using UnityEngine.ResourceManagement.AsyncOperations;

    /// <summary>Text assets are files named by their key in Folder, a setting.</summary>
    public static class Addressables
    {
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Addressables");

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            var path = Path.Combine(Folder, key.ToString());
            // Only TextAsset files load in this stub, and they load at once; any other type or
            // missing file gives a Failed handle with a default result. Addressables loads any
            // asset type and usually finishes in a later frame.
            if (typeof(T) != typeof(TextAsset) || !File.Exists(path))
            {
                Debug.LogError("asset not found: " + key);
                return new AsyncOperationHandle<T>(AsyncOperationStatus.Failed, default);
            }
            return new AsyncOperationHandle<T>(AsyncOperationStatus.Succeeded, (T)(object)new TextAsset(File.ReadAllText(path)));
        }

        /// <summary>
        /// Release does nothing here, so the handle stays valid. After Addressables.Release,
        /// Unity's handle is no longer valid.
        /// </summary>
        public static void Release<T>(AsyncOperationHandle<T> handle)
        {
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed,
    }

    public struct AsyncOperationHandle<T>
    {
        internal AsyncOperationHandle(AsyncOperationStatus status, T result)
        {
            Status = status;
            Result = result;
        }

        public AsyncOperationStatus Status { get; }
        public T Result { get; }
        public bool IsValid() => Status != AsyncOperationStatus.None;
    }
}
