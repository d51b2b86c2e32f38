// Stand-in for the Unity engine's core (UnityEngine, UnityEngine.SceneManagement): objects, components,
// messages, the frame loop, input, time, saved preferences, assets and scenes. Not Unity: a plain
// replacement that lets the game's scripts run outside the editor. Engine, Input's public fields,
// Resources.Add and SceneManager.builders are the host program's handles on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName;
    }

    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => o != null && !o.destroyed;

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Copy(original, parent, null, Quaternion.identity, true);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Copy(original, null, position, rotation, true);

        // Carried out at the end of the frame in which the delay runs out.
        public static void Destroy(Object obj, float t = 0) => Engine.destroys.Add((Time.time + t, obj));

        /// <summary>
        /// A child's topmost parent is kept here; Unity keeps only root objects and warns when
        /// given a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            Transform t = (target as GameObject)?.transform ?? ((Component)target).transform;
            while (t.parent != null)
                t = t.parent;
            t.gameObject.kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class ScriptableObject : Object { }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, asset, kept;

        public string tag = "Untagged";

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !asset && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == active)
                return;
            if (!value && activeInHierarchy)
                Engine.Leave(this);
            active = value;
            if (value && activeInHierarchy)
                Engine.Enter(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (Engine.running && activeInHierarchy && component is Behaviour b)
                Engine.Awaken(b);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() =>
            components.OfType<T>().Concat(transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
                .Select(t => t.gameObject.GetComponentInChildren<T>()).Where(c => c != null)).FirstOrDefault();

        /// <summary>
        /// Compares the whole name only; Unity's Find also accepts a path of names joined by '/'.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        // Calls the method of that name on every script of this object.
        public void SendMessage(string methodName, object value = null)
        {
            // A script without the method is passed over in silence; Unity, by default, reports an
            // error when no script receives the message.
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
                Engine.Send(b, methodName, value == null ? new object[0] : new[] { value });
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public bool CompareTag(string tag) => gameObject.tag == tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.TryGetComponent(out T component))
                    return component;
            return default;
        }
    }

    public class Behaviour : Component
    {
        internal bool on = true, awoken, started;

        public bool enabled
        {
            get => on;
            set
            {
                if (on == value)
                    return;
                on = value;
                if (awoken && gameObject.activeInHierarchy)
                    Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs at once to its first yield, then one step a frame.
        public void StartCoroutine(IEnumerator routine)
        {
            // The value a routine yields is never read, so every yield waits exactly one frame,
            // whereas Unity honours yield instructions such as waiting a number of seconds.
            if (routine.MoveNext())
                Engine.coroutines.Add((this, routine));
        }

        /// <summary>
        /// Writes to standard error; Unity's print goes to the log as Debug.Log does.
        /// </summary>
        public static void print(object message) => Console.Error.WriteLine(message);
    }

    public class Transform : Component, IEnumerable
    {
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentTransform;

        // Keeps the local position, rotation and scale.
        public void SetParent(Transform newParent)
        {
            // Unity's one-argument SetParent keeps the world position instead and changes the
            // local values to match.
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.ToWorld(localPosition);
            set => localPosition = parent == null ? value : parent.ToLocal(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        internal Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        Vector3 ToWorld(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        Vector3 ToLocal(Vector3 point)
        {
            Vector3 p = Quaternion.Inverse(rotation) * (point - position), s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : p.x / s.x, s.y == 0 ? 0 : p.y / s.y, s.z == 0 ? 0 : p.z / s.z);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        Space,
        Mouse0
    }

    public static class Input
    {
        // Set by the host: the horizontal axis, the keys held down and the mouse position.
        public static float horizontal;
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        public static Vector3 mousePosition;
        internal static HashSet<KeyCode> before = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        /// <summary>
        /// There is no smoothing, so GetAxis and GetAxisRaw give the same value, and an unknown
        /// axis name gives 0; Unity eases GetAxis toward the input and throws for an axis that is
        /// not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Horizontal" ? horizontal : 0;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static bool GetKey(KeyCode key) => held.Contains(key);

        // True in the one frame in which the key went down.
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void NextFrame()
        {
            down = new HashSet<KeyCode>(held.Except(before));
            before = new HashSet<KeyCode>(held);
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        // Screen units are world units here.
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public static class Debug
    {
        /// <summary>
        /// Draws nothing; Unity shows the ray in the editor's scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }

    // Kept in a file, one "key<TAB>value" a line, so that a later launch finds them.
    public static class PlayerPrefs
    {
        static string file;
        static Dictionary<string, string> values = new Dictionary<string, string>();

        internal static void Open(string path)
        {
            file = path;
            values = File.Exists(path) ? File.ReadLines(path).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static string GetString(string key) => values.TryGetValue(key, out string value) ? value : "";

        public static void SetString(string key, string value)
        {
            values[key] = value;
            // The whole file is rewritten on every call; Unity holds the changes until Save is
            // called or the game quits.
            File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // Host: registers an asset by path; a GameObject becomes a prefab, outside the scene, that never wakes.
        public static void Add(string path, Object asset)
        {
            assets[path] = asset;
            if (asset is GameObject prefab)
                Engine.Forget(prefab);
        }

        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out Object a) ? As<T>(a) : null;

        public static T[] LoadAll<T>(string path) where T : Object =>
            assets.Where(p => p.Key.StartsWith(path)).Select(p => As<T>(p.Value)).Where(a => a != null).ToArray();

        static T As<T>(Object asset) where T : Object => asset as T ?? (asset as GameObject)?.GetComponent<T>();

        internal static void Clear() => assets.Clear();
    }

    // The host's handle on the engine: a fresh start, and one frame.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(float due, Object target)> destroys = new List<(float, Object)>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        internal static bool running;
        internal static int? sceneToLoad;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // Forgets every object, asset, scene, player and sound, and reads the saved preferences from prefsFile.
        public static void Reset(string prefsFile)
        {
            objects.ForEach(MarkDestroyed);
            objects.Clear();
            destroys.Clear();
            coroutines.Clear();
            Resources.Clear();
            running = false;
            sceneToLoad = null;
            Time.time = 0;
            Input.horizontal = 0;
            Input.mousePosition = Vector3.zero;
            Input.held.Clear();
            Input.before.Clear();
            Input.down.Clear();
            SceneManagement.SceneManager.Reset();
            AudioSource.played.Clear();
            Physics2D.touching.Clear();
            Photon.Pun.PhotonNetwork.Reset();
            PlayerPrefs.Open(prefsFile);
        }

        // Loads a requested scene, then delivers the network's callbacks posted before this frame and
        // runs Start, Update, physics, coroutines and the destroys that are due.
        public static void Tick(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            if (sceneToLoad is int index)
            {
                sceneToLoad = null;
                SceneManagement.SceneManager.Load(index);
            }
            Input.NextFrame();
            Photon.Pun.PhotonNetwork.Dispatch();
            foreach (Behaviour b in Live().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (Behaviour b in Live().Where(b => b.started))
                Send(b, "Update");
            // Physics runs after Update here, while Unity runs its fixed physics steps before
            // Update within a frame.
            Physics2D.Step();
            foreach (var c in coroutines.ToArray())
                if (!c.owner.gameObject.activeInHierarchy || !c.routine.MoveNext())
                    coroutines.Remove(c);
            foreach (var d in destroys.Where(d => d.due <= Time.time).ToArray())
            {
                destroys.Remove(d);
                Kill(d.target);
            }
        }

        static IEnumerable<Behaviour> Live() =>
            Object.FindObjectsOfType<Behaviour>().Where(b => b.awoken && b.on && !b.destroyed && b.gameObject.activeInHierarchy);

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
                methods[(type, name)] = m = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m;
        }

        // Calls a script's message by name, private ones included; an exception is logged and the frame goes on.
        internal static void Send(object target, string name, params object[] args)
        {
            try
            {
                Method(target.GetType(), name)?.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal static void Awaken(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.on && !b.destroyed && b.gameObject.activeInHierarchy)
                Send(b, "OnEnable");
        }

        // Awake (once) and OnEnable for an object that becomes active in the scene, then its children.
        internal static void Enter(GameObject g)
        {
            if (!running)
                return;
            foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray())
                Awaken(b);
            foreach (Transform t in g.transform)
                if (t.gameObject.activeInHierarchy)
                    Enter(t.gameObject);
        }

        internal static void Leave(GameObject g)
        {
            foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray())
                if (b.awoken && b.on)
                    Send(b, "OnDisable");
            foreach (Transform t in g.transform)
                if (t.gameObject.activeSelf)
                    Leave(t.gameObject);
        }

        internal static void Wake(GameObject g)
        {
            if (g.activeInHierarchy)
                Enter(g);
        }

        internal static void Kill(Object target)
        {
            if (!target)
                return;
            if (target is GameObject g)
            {
                if (g.activeInHierarchy)
                    Leave(g);
                g.transform.SetParent(null);
                Forget(g);
                MarkDestroyed(g);
            }
            else if (target is Component c)
            {
                if (c is Behaviour b && b.awoken && b.on && c.gameObject.activeInHierarchy)
                    Send(b, "OnDisable");
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
        }

        // Takes an object and its children out of the scene: for prefabs, and for destroyed objects.
        internal static void Forget(GameObject g)
        {
            g.asset = true;
            objects.Remove(g);
            foreach (Transform t in g.transform)
                Forget(t.gameObject);
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
            foreach (Transform t in g.transform)
                MarkDestroyed(t.gameObject);
        }

        // A deep copy of original's object and children; references inside the copy point at the
        // copy's own objects, those outside stay. Scripts wake at once when wake is set.
        internal static T Copy<T>(T original, Transform parent, Vector3? position, Quaternion rotation, bool wake) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>();
            GameObject copy = Clone(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);
            copy.transform.SetParent(parent);
            if (position != null)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation;
            }
            if (wake)
                Wake(copy);
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, active = source.active };
            Transform from = source.transform, to = copy.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            map[source] = copy;
            map[from] = to;
            foreach (Component c in source.components.Skip(1))
            {
                var made = (Component)Activator.CreateInstance(c.GetType());
                made.gameObject = copy;
                copy.components.Add(made);
                map[c] = made;
            }
            foreach (Transform child in from)
                Clone(child.gameObject, map).transform.SetParent(to);
            return copy;
        }

        // Copies what the engine keeps of a component: the stand-ins' own state, and a script's public
        // or [SerializeField] fields.
        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour b)
                ((Behaviour)to).on = b.on;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly)
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is Object && map.TryGetValue(value, out object mapped))
                return mapped;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            // Any other reference, such as an instance of a plain class held in a field, ends up
            // shared by the original and the copy; Unity's Instantiate gives a serialisable class
            // value its own copy.
            return value;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        static Scene active = new Scene { buildIndex = -1 };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // Host: what builds each scene, by build index.
        public static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();

        public static Scene GetActiveScene() => active;

        // The load happens at the start of the next frame.
        public static void LoadScene(int sceneBuildIndex) => Engine.sceneToLoad = sceneBuildIndex;

        // Destroys what was not kept, builds the scene, wakes it, then tells sceneLoaded.
        internal static void Load(int index)
        {
            foreach (GameObject g in Engine.objects.Where(g => g.transform.parent == null && !g.kept).ToArray())
                Engine.Kill(g);
            int first = Engine.objects.Count;
            Engine.running = false;
            builders[index]();
            Engine.running = true;
            active = new Scene { buildIndex = index };
            foreach (GameObject g in Engine.objects.Skip(first).Where(g => g.transform.parent == null).ToArray())
                Engine.Wake(g);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            sceneLoaded = null;
            builders.Clear();
            active = new Scene { buildIndex = -1 };
        }
    }
}
