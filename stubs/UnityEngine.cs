// Stand-in for the Unity engine (UnityEngine and UnityEngine.SceneManagement): objects,
// components, the frame loop, Invoke, coroutines, trigger messages, scene loading, input, time,
// PlayerPrefs and Random, with only the members that the game's scripts call. Engine is not
// Unity's: it is how a host (the example, the tests) drives this stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;
        internal virtual bool alive => !destroyed;

        // A destroyed object tests false and equals null, as in the engine.
        public static implicit operator bool(Object o) => !(o is null) && o.alive;
        public static bool operator ==(Object a, Object b) => !a || !b ? !a && !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Unity destroys at the end of the current frame. Here the destroy is a timer, so a
        /// Destroy made after RunTimers in a frame (in LateUpdate or a trigger message) only takes
        /// effect in the next frame's RunTimers.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f) => Engine.After(t, null, () => Engine.Kill(obj));

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            // Unlike Unity's Instantiate, child objects are not copied and Awake does not run at
            // once: the clone's behaviours wake at the next Step. MemberwiseClone also leaves
            // lists and other reference fields shared with the original, where Unity copies
            // serialized lists.
            foreach (var c in original.components.Where(c => !(c is Transform)))
                copy.Attach(c.Copy());
            copy.SetActive(original.activeSelf);
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = Attach(new Transform());
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;

        internal T Attach<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        // Awake runs when a behaviour is added to an active object.
        public T AddComponent<T>() where T : Component, new()
        {
            var c = Attach(new T());
            if (c is MonoBehaviour b && activeInHierarchy) b.Wake();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SendMessage(string methodName, object value = null, bool requireReceiver = true)
        {
            bool received = false;
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
                received |= value == null ? b.Send(methodName) : b.Send(methodName, value);
            if (!received && requireReceiver) Debug.LogError($"SendMessage {methodName} has no receiver on {name}!");
        }

        // Only active objects are found.
        public static GameObject Find(string name) => Engine.Active().FirstOrDefault(o => o.name == name);
        /// <summary>
        /// Any tag string is accepted here and one that no object has gives null (or an empty array
        /// below), while Unity throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.Active().FirstOrDefault(o => o.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Active().Where(o => o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override bool alive => !destroyed && gameObject.alive;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        Transform parentT;
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;

        // Setting a parent keeps the world position and rotation, as SetParent does.
        public Transform parent
        {
            get => parentT;
            set { var p = position; var r = rotation; parentT = value; position = p; rotation = r; }
        }
        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 position
        {
            get => parentT is null ? localPos : parentT.position + parentT.rotation * localPos;
            set => localPos = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * (value - parentT.position);
        }
        public Quaternion rotation
        {
            get => parentT is null ? localRot : parentT.rotation * localRot;
            set => localRot = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 localEulerAngles => localRot.eulerAngles;
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken, started;

        internal override Component Copy()
        {
            var b = (MonoBehaviour)base.Copy();
            b.awoken = b.started = false;
            return b;
        }

        internal void Wake()
        {
            awoken = true;
            Send("Awake");
        }

        // This script's method of that name, public or not.
        MethodInfo Method(string name)
        {
            var key = (GetType(), name);
            if (!methods.TryGetValue(key, out var m))
                methods[key] = m = GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m;
        }

        // Calls the method of that name; false when the script has none.
        internal bool Send(string method, params object[] args)
        {
            var m = Method(method);
            if (m == null || m.GetParameters().Length != args.Length) return false;
            // As in the engine, an exception in a script is logged and the frame goes on.
            try { m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogError(e); }
            return true;
        }

        public void Invoke(string methodName, float time) => Engine.After(time, this, () => Send(methodName));

        public void StartCoroutine(string methodName)
        {
            Resume((IEnumerator)Method(methodName).Invoke(this, null));
        }

        void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
                Engine.After(routine.Current is WaitForSeconds w ? w.seconds : 0f, this, () => Resume(routine));
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    /// <summary>
    /// The host's side of this stand-in: it calls Step once a frame with the frame time.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static List<(float time, Component owner, Action action)> timers = new List<(float, Component, Action)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static IEnumerable<GameObject> Active() => objects.ToList().Where(o => o && o.activeInHierarchy);

        static IEnumerable<MonoBehaviour> Running() =>
            Active().SelectMany(o => o.components.OfType<MonoBehaviour>().ToList()).Where(b => b && b.enabled && b.gameObject.activeInHierarchy);

        /// <summary>Empties the scene, the timers, input, time and the logs; the registered scenes stay.</summary>
        public static void Reset()
        {
            Clear();
            Time.time = 0;
            Input.Set(new Dictionary<string, float>(), new KeyCode[0]);
            Input.EndFrame();
            AudioSource.playedAtPoint.Clear();
            Debug.errors.Clear();
            Application.hasQuit = false;
            SceneManager.Reset();
        }

        internal static void Clear()
        {
            foreach (var o in objects) o.destroyed = true;
            objects.Clear();
            timers.Clear();
            touching.Clear();
        }

        /// <summary>One frame: Start, Update, due Invokes, coroutines and delayed work, LateUpdate, trigger messages, then a pending scene load.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var b in Running())
            {
                if (!b.awoken) b.Wake();
                if (!b.started) { b.started = true; b.Send("Start"); }
            }
            foreach (var b in Running().Where(b => b.started)) b.Send("Update");
            RunTimers();
            foreach (var b in Running().Where(b => b.started)) b.Send("LateUpdate");
            // Unity sends OnTriggerEnter from its physics step, before Update, and only when a
            // trigger collider and a Rigidbody take part. Here it comes after LateUpdate, and any
            // two overlapping enabled colliders qualify.
            Triggers();
            Input.EndFrame();
            SceneManager.LoadPending();
        }

        internal static void After(float delay, Component owner, Action action) => timers.Add((Time.time + delay, owner, action));

        static void RunTimers()
        {
            while (true)
            {
                var due = timers.Where(t => t.time <= Time.time + 1e-4f).OrderBy(t => t.time).FirstOrDefault();
                if (due.action == null) return;
                timers.Remove(due);
                // Work of a destroyed object is dropped with it.
                if (due.owner is null || due.owner) due.action();
            }
        }

        // OnTriggerEnter goes to both objects when two active colliders begin to overlap.
        static void Triggers()
        {
            var colliders = Active().SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Unity's base Collider has no radius. Here every collider is a sphere around
                    // its transform's position, so two colliders touch when their distance is
                    // below the sum of their radii.
                    if (Vector3.Distance(a.transform.position, b.transform.position) >= a.radius + b.radius) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    if (a) a.gameObject.SendMessage("OnTriggerEnter", b, false);
                    if (b) b.gameObject.SendMessage("OnTriggerEnter", a, false);
                }
            touching = now;
        }

        internal static void Kill(Object obj)
        {
            if (!obj) return;
            obj.destroyed = true;
            if (obj is Component c) { c.gameObject.components.Remove(c); return; }
            objects.Remove((GameObject)obj);
            foreach (var child in objects.Where(o => o.transform.parent is Transform p && p.gameObject == obj).ToList())
                Kill(child);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3
    }

    public static class Input
    {
        static IDictionary<string, float> axes = new Dictionary<string, float>();
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();

        /// <summary>The host sets the axes and held keys for the coming frame.</summary>
        public static void Set(IDictionary<string, float> axisValues, IEnumerable<KeyCode> keys)
        {
            axes = axisValues;
            held = new HashSet<KeyCode>(keys);
        }

        internal static void EndFrame() => heldBefore = new HashSet<KeyCode>(held);
        /// <summary>
        /// Unity throws for an axis that is not set up and smooths GetAxis. Here an unknown axis
        /// gives 0, and GetAxis and GetAxisRaw both return the value the host set, unchanged.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        // True on the first frame of a press only.
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);
    }

    /// <summary>Integer preferences kept in a file, one "key=value" a line.</summary>
    public static class PlayerPrefs
    {
        static string file = "PlayerPrefs.txt";
        static Dictionary<string, int> prefs;

        public static string path { get => file; set { file = value; prefs = null; } }

        static Dictionary<string, int> Prefs => prefs ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>
        /// Unity writes PlayerPrefs to disk only on Save or on quitting. Here each SetInt rewrites
        /// the whole file at once.
        /// </summary>
        public static void SetInt(string key, int value) { Prefs[key] = value; Save(); }
        public static void DeleteAll() { prefs = new Dictionary<string, int>(); Save(); }
        public static void Save() => File.WriteAllLines(file, Prefs.Select(p => p.Key + "=" + p.Value));
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) => rng = new System.Random(seed);
        // The int form leaves out max; the float form may return it.
        public static int Range(int min, int max) => rng.Next(min, max);
        public static float Range(float min, float max) => min + (max - min) * value;
        public static float value => rng.Next(0x1000001) / (float)0x1000000;
        public static Vector2 insideUnitCircle
        {
            get { float a = value * 2 * MathF.PI, r = MathF.Sqrt(value); return new Vector2(MathF.Cos(a) * r, MathF.Sin(a) * r); }
        }
    }

    public static class Debug
    {
        /// <summary>Each error logged, once, as the console shows them collapsed.</summary>
        public static readonly List<string> errors = new List<string>();
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message)
        {
            if (errors.Contains(message.ToString())) return;
            errors.Add(message.ToString());
            Console.Error.WriteLine(message);
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Application
    {
        /// <summary>Set by Quit: the host ends its loop.</summary>
        public static bool hasQuit { get; internal set; }
        public static void Quit() => hasQuit = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>What the host gave to build each scene by name.</summary>
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        /// <summary>Told the name of each scene once it is built.</summary>
        public static Action<string> sceneLoaded;
        public static string activeScene { get; private set; }
        static string pending;

        // The load takes place at the end of the frame: the scene's objects go, static fields stay.
        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void Reset() => activeScene = pending = null;

        internal static void LoadPending()
        {
            if (pending == null) return;
            activeScene = pending;
            pending = null;
            Engine.Clear();
            builders[activeScene]();
            sceneLoaded?.Invoke(activeScene);
        }
    }
}
