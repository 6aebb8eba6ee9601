// Stand-in for the Unity engine (UnityEngine): a plain engine that lets the project's scripts run
// outside Unity. Objects, components, scenes and the player loop only; it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other && this == other; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object o)
        {
            // Only GameObjects are handled: a Component argument fails the cast with
            // InvalidCastException, while Unity removes just that component. The object also tests
            // as null at once, while in Unity it lives until the end of the frame; here only its
            // removal from the hierarchy waits for the end of RunFrame.
            if (!o) return;
            ((GameObject)o).MarkDestroyed();
            PlayerLoop.pendingDestroy.Add((GameObject)o);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be cloned: for a Component the as cast gives null and the call
            // throws, while Unity clones it with its object. Unlike Unity, the copy keeps the
            // original name with no (Clone) suffix, gets no Awake call and is active even when the
            // original is not.
            return (original as GameObject).Copy(null) as T;
        }

        public static void DontDestroyOnLoad(Object o)
        {
            ((GameObject)o).transform.root.gameObject.kept = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform as component 0, where Unity gives a plain
            // Transform outside UI; the transform property depends on that index.
            AddComponent<RectTransform>();
            PlayerLoop.roots.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        /// <summary>
        /// No OnEnable or OnDisable is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour)
            {
                for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(c) == null)
                        {
                            if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                            else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
                        }
                // Sent even when the object is inactive, while Unity delays Awake until the object
                // is activated.
                PlayerLoop.Send(c, "Awake");
            }
            return c;
        }

        public T GetComponent<T>() { return GetComponents<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>(components.Where(c => !c.destroyed).OfType<T>());
            // Inactive children are searched too, unlike Unity's overload without includeInactive,
            // which skips them.
            foreach (Transform child in transform.children) found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        /// <summary>
        /// Compares the whole name only, so Unity's path form with '/' finds nothing here.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in PlayerLoop.AllObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        internal void MarkDestroyed()
        {
            destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            foreach (Transform child in transform.children) child.gameObject.MarkDestroyed();
        }

        // Deep copy of this object and its children, each component copied field by field; a field
        // that points into the copied tree points into the copy.
        internal GameObject Copy(Transform parent)
        {
            var map = new Dictionary<object, object>();
            GameObject copy = CopyTree(parent, map);
            foreach (Component c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(c);
                        if (v != null && map.ContainsKey(v)) f.SetValue(c, map[v]);
                        else if (v is Events.UnityEvent) f.SetValue(c, new Events.UnityEvent());
                        else if (v is IList && v.GetType().IsGenericType) f.SetValue(c, Activator.CreateInstance(v.GetType(), v));
                    }
            return copy;
        }

        GameObject CopyTree(Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(name);
            copy.active = parent == null || active;
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            ((RectTransform)copy.transform).sizeDelta = ((RectTransform)transform).sizeDelta;
            foreach (Component c in components.Skip(1))
            {
                var cc = (Component)c.MemberwiseCopy();
                cc.gameObject = copy;
                if (cc is MonoBehaviour mb) mb.started = false;
                copy.components.Add(cc);
                map[c] = cc;
            }
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (Transform child in transform.children) child.gameObject.CopyTree(copy.transform, map);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        internal object MemberwiseCopy() { return MemberwiseClone(); }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get { return parentTransform; } }
        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
        public Vector3 position
        {
            // Adds the parent's position and ignores its rotation and scale, unlike Unity.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else PlayerLoop.roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else PlayerLoop.roots.Add(gameObject);
            if (worldPositionStays) position = world;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void Invoke(string methodName, float time) { PlayerLoop.invokes.Add(new PlayerLoop.Invocation(this, methodName, Time.time + time, -1)); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.invokes.Add(new PlayerLoop.Invocation(this, methodName, Time.time + time, repeatRate)); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            PlayerLoop.coroutines.Add(c);
            c.Step();
            return c;
        }
    }

    public sealed class Coroutine
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int steppedFrame = -1;
        float waitUntil;
        Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        // Runs until the next yield that waits: null waits a frame, WaitForSeconds waits on
        // Time.time, and a nested IEnumerator or Coroutine runs to its end first.
        internal void Step()
        {
            steppedFrame = PlayerLoop.frameCount;
            while (!done)
            {
                // Only destroying the owner ends the coroutine; disabling or deactivating it does
                // not, while Unity stops coroutines when the object is deactivated.
                if (!owner) { done = true; return; }
                if (Time.time < waitUntil || (waitFor != null && !waitFor.done)) return;
                waitFor = null;
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                object current = top.Current;
                if (current is WaitForSeconds w) { waitUntil = Time.time + w.seconds; return; }
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                if (current is Coroutine co) { waitFor = co; continue; }
                return;
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    /// <summary>
    /// Ignored here: AddComponent does not add the required component as Unity does.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    /// <summary>
    /// The player loop, for the host and the tests only: frames, key presses, the mouse, and the
    /// scenes the host builds.
    /// </summary>
    public static class PlayerLoop
    {
        internal sealed class Invocation
        {
            internal readonly MonoBehaviour target; internal readonly string method; internal float due; internal readonly float repeat;
            internal Invocation(MonoBehaviour target, string method, float due, float repeat) { this.target = target; this.method = method; this.due = due; this.repeat = repeat; }
        }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> pendingDestroy = new List<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
        internal static int frameCount;
        internal static string activeScene = "";
        internal static string pendingScene;
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string[] buildScenes = new string[0];

        /// <summary>The host's builder for a scene, and the build index list.</summary>
        public static void RegisterScene(string name, Action builder) { builders[name] = builder; }
        public static void SetBuildScenes(params string[] names) { buildScenes = names; }
        public static void PressKey(KeyCode key) { keysNext.Add(key); }
        public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }

        /// <summary>Forgets every object, scene and pending call, as a new player would start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in roots.ToList()) go.MarkDestroyed();
            roots.Clear(); pendingDestroy.Clear(); invokes.Clear(); coroutines.Clear(); keysDown.Clear(); keysNext.Clear();
            activeScene = ""; pendingScene = null; Time.time = 0; frameCount = 0;
        }

        public static void RunFrame()
        {
            frameCount++;
            // Time moves by a fixed step per frame, 1/60 s unless targetFrameRate is set (30 gives
            // 1/30 s), not by real elapsed time as in Unity.
            Time.time += 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            keysDown.Clear();
            keysDown.UnionWith(keysNext);
            keysNext.Clear();

            List<MonoBehaviour> live = Behaviours();
            foreach (MonoBehaviour b in live.Where(b => !b.started))
                if (Running(b)) { b.started = true; Send(b, "Start"); }
            foreach (MonoBehaviour b in live.Where(b => b.started))
                if (Running(b)) Send(b, "Update");

            foreach (Invocation inv in invokes.ToList())
            {
                if (inv.due > Time.time) continue;
                if (inv.repeat > 0) inv.due += inv.repeat; else invokes.Remove(inv);
                if (inv.target) Send(inv.target, inv.method);
                else invokes.Remove(inv);
            }

            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && c.steppedFrame != frameCount) c.Step();
            coroutines.RemoveAll(c => c.done);

            foreach (GameObject go in pendingDestroy) Remove(go);
            pendingDestroy.Clear();

            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                foreach (GameObject go in roots.Where(g => !g.kept).ToList()) { go.MarkDestroyed(); roots.Remove(go); }
                activeScene = scene;
                if (builders.ContainsKey(scene)) builders[scene]();
            }
        }

        /// <summary>The top-level objects alive now.</summary>
        public static IEnumerable<GameObject> Roots() { return roots.Where(go => go).ToList(); }

        static bool Running(MonoBehaviour b) { return b && b.enabled && b.gameObject.activeInHierarchy; }

        static void Remove(GameObject go)
        {
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            roots.Remove(go);
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            var stack = new Stack<GameObject>(roots.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                if (!go) continue;
                yield return go;
                foreach (Transform child in go.transform.children.AsEnumerable().Reverse()) stack.Push(child.gameObject);
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            return AllObjects().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
        }

        internal static void Send(Component target, string message)
        {
            MethodInfo m = null;
            for (Type t = target.GetType(); m == null && t != null; t = t.BaseType)
                m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m == null) return;
            try { m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { PlayerLoop.pendingScene = sceneName; }
        public static void LoadScene(int sceneBuildIndex) { PlayerLoop.pendingScene = PlayerLoop.buildScenes[sceneBuildIndex]; }
        public static Scene GetActiveScene() { return new Scene { name = PlayerLoop.activeScene }; }
    }
}
