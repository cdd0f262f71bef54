// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, transforms,
// the message lifecycle (Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy) and
// coroutines. Engine.Frame() plays the part of the engine's player loop. No rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId;
        private static readonly Dictionary<int, WeakReference<Object>> byId = new Dictionary<int, WeakReference<Object>>();
        private readonly int id = ++nextId;
        protected Object() => byId[id] = new WeakReference<Object>(this);
        /// <summary>The live object with the instance id, or null.</summary>
        internal static Object FindById(int id) => byId.TryGetValue(id, out var w) && w.TryGetTarget(out var o) && o ? o : null;
        internal bool destroyed;
        public string name { get; set; } = string.Empty;
        public int GetInstanceID() => id;
        private static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && !Alive(this);
        public override int GetHashCode() => id;
        /// <summary>
        /// Gives the bare name, while Unity's Object.ToString appends the type in parentheses, as
        /// in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        public static void Destroy(Object o, float t) { if (t <= 0f) Destroy(o); else Engine.Delay(t, () => Destroy(o)); }
        /// <summary>
        /// A Transform is queued here and later removed like any other component, while Unity
        /// refuses to destroy a Transform and logs an error.
        /// </summary>
        public static void Destroy(Object o) { if (Alive(o)) Engine.DestroyLater(o); }
        public static void DestroyImmediate(Object o) => Engine.DestroyNow(o);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var clone = (T)Instantiate((Object)original, null);
            var t = clone is Component c ? c.transform : (clone as GameObject)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return clone;
        }
        public static Object Instantiate(Object original) => Instantiate(original, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent);
        private static IEnumerable<T> SceneComponents<T>(bool includeInactive) where T : Object => Engine.SceneObjects().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<Component>()).OfType<T>();
        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object => SceneComponents<T>(includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object => SceneComponents<T>(includeInactive).ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf_ = true;
        internal bool isAsset;
        public int layer;
        public string tag = "Untagged";
        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            isAsset = Engine.CreatingAsset;
            var t = Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform(); t.gameObject_ = this; components.Add(t);
            if (!isAsset) Engine.Register(this);
            foreach (var type in types) if (type != typeof(RectTransform)) AddComponent(type);
        }
        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];
        public bool activeSelf => activeSelf_;
        public bool activeInHierarchy => activeSelf_ && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Always the default, empty Scene in this stub, while in Unity this is the scene the
        /// object belongs to.
        /// </summary>
        public SceneManagement.Scene scene => default;
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject_ = this;
            components.Add(c);
            if (!isAsset && activeInHierarchy) { if (c is MonoBehaviour mb) mb.awoken = true; Engine.Send(c, "Awake"); if (c is Behaviour b && b.enabled) Engine.Enable(b); }
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault(c => (c as Object) != null);
        public Component GetComponent(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c) && c != null);
        public T[] GetComponents<T>() => components.OfType<T>().Where(c => (c as Object) != null).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();
        public void SetActive(bool value)
        {
            if (activeSelf_ == value) return;
            bool was = activeInHierarchy;
            activeSelf_ = value;
            if (was != activeInHierarchy && !isAsset) Engine.HierarchyActiveChanged(this, !was);
        }
    }

    /// <summary>A data asset (no scene object).</summary>
    public class ScriptableObject : Object { }

    public class Component : Object
    {
        internal GameObject gameObject_;
        public GameObject gameObject => gameObject_;
        public Transform transform => gameObject_?.transform;
        public new string name { get => gameObject_.name; set => gameObject_.name = value; }
        public string tag { get => gameObject_.tag; set => gameObject_.tag = value; }
        public T GetComponent<T>() => gameObject_.GetComponent<T>();
        public Component GetComponent(Type t) => gameObject_.GetComponent(t);
        public T[] GetComponents<T>() => gameObject_.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject_.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject_.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject_.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        private bool enabled_ = true;
        public bool enabled
        {
            get => enabled_;
            set
            {
                if (enabled_ == value) return;
                enabled_ = value;
                if (gameObject_ == null || gameObject_.isAsset || !gameObject_.activeInHierarchy) return;
                if (value) Engine.Enable(this); else Engine.Send(this, "OnDisable");
            }
        }
        internal void SetEnabledSilently(bool v) => enabled_ = v;
        public bool isActiveAndEnabled => enabled_ && gameObject_ != null && gameObject_.activeInHierarchy;
    }

    public class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waitFor;
        internal float waitUntil;
        internal bool done;
    }

    public class YieldInstruction { }
    /// <summary>
    /// Step treats this like any other unrecognised yield, so the coroutine resumes in the next
    /// Frame's coroutine pass, not at the end of the current frame as in Unity.
    /// </summary>
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) => seconds = s; }
    /// <summary>
    /// As a WaitForSeconds, this is timed against scaled Time.time in Step, so timeScale slows or
    /// stops it, while Unity's WaitForSecondsRealtime counts unscaled real time.
    /// </summary>
    public class WaitForSecondsRealtime : WaitForSeconds { public WaitForSecondsRealtime(float s) : base(s) { } }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started, awoken;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            coroutines.Add(c);
            // The first step runs at once, as in Unity, but nothing checks that the object is
            // active, while Unity refuses to start a coroutine on an inactive GameObject and logs
            // an error.
            Engine.Step(c);
            return c;
        }
        public void StopCoroutine(Coroutine c) { if (c != null) { c.done = true; coroutines.Remove(c); } }
        public void StopCoroutine(IEnumerator e) { foreach (var c in coroutines.Where(c => c.stack.Contains(e)).ToList()) StopCoroutine(c); }
        public void StopAllCoroutines() { foreach (var c in coroutines.ToList()) StopCoroutine(c); }
        /// <summary>
        /// A name that Find cannot resolve to a parameterless method makes Send do nothing, while
        /// Unity logs an error that the method could not be called.
        /// </summary>
        public void Invoke(string method, float time) => Engine.Delay(time, () => Engine.Send(this, method));
        public static void print(object o) => Debug.Log(o);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parent_;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get => parent_; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation;
            parent_?.children.Remove(this);
            parent_ = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
        }
        public Transform root => parent_ == null ? this : parent_.root;
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parent_) if (t == p) return true; return false; }
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Vector3 position
        {
            get => parent_ == null ? localPosition : parent_.TransformPoint(localPosition);
            set => localPosition = parent_ == null ? value : parent_.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parent_ == null ? localRotation : parent_.rotation * localRotation;
            set => localRotation = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value;
        }
        public Vector3 lossyScale => parent_ == null ? localScale : Vector3.Scale(parent_.lossyScale, localScale);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale; var v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
        }
        public new T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public new T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        private static void Collect<T>(Transform t, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeSelf) return;
            list.AddRange(t.gameObject.GetComponents<T>());
            foreach (var c in t.children) Collect(c, list, includeInactive);
        }
        public new T GetComponentInParent<T>()
        {
            for (var t = this; t != null; t = t.parent_)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public static class Time
    {
        public static float deltaTime = 0.02f;
        public static float unscaledDeltaTime = 0.02f;
        public static float time;
        public static float unscaledTime;
        public static float realtimeSinceStartup => (float)Engine.Clock.Elapsed.TotalSeconds;
        public static float timeScale = 1f;
        public static int frameCount;
    }

    /// <summary>The engine's part: registers scene objects, sends lifecycle messages, steps frames and coroutines.</summary>
    public static class Engine
    {
        internal static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();
        private static readonly List<GameObject> scene = new List<GameObject>();
        private static readonly List<(float at, Action act)> delayed = new List<(float, Action)>();
        private static readonly HashSet<Object> toDestroy = new HashSet<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool CreatingAsset;
        /// <summary>Writes what the scene logs; the example points it at the console.</summary>
        public static Action<string> Log = _ => { };

        /// <summary>Creates a prefab-like asset: its components get no messages until it is instantiated.</summary>
        public static GameObject CreateAsset(string name, Action<GameObject> build = null)
        {
            CreatingAsset = true;
            try { var go = new GameObject(name); build?.Invoke(go); return go; } finally { CreatingAsset = false; }
        }
        internal static void Register(GameObject go) => scene.Add(go);
        public static IEnumerable<GameObject> SceneObjects() => scene.Where(g => g != null).ToList();
        /// <summary>Runs the game's [RuntimeInitializeOnLoadMethod] methods, as the engine does when the game loads.</summary>
        public static void Load()
        {
            foreach (var method in typeof(Engine).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)).Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))))
                method.Invoke(null, null);
        }

        /// <summary>Empties the scene (between tests).</summary>
        public static void Reset()
        {
            foreach (var g in scene.ToList()) DestroyNow(g);
            scene.Clear(); delayed.Clear(); toDestroy.Clear();
            Time.time = 0; Time.unscaledTime = 0; Time.frameCount = 0; Time.timeScale = 1f;
        }

        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }
        internal static void Send(Component c, string message)
        {
            var m = Find(c.GetType(), message);
            if (m == null) return;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
        internal static void Enable(Behaviour b) => Send(b, "OnEnable");
        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            foreach (var c in go.components.ToList())
            {
                if (c.destroyed) continue;
                if (nowActive)
                {
                    if (c is MonoBehaviour mb && !mb.awoken) { mb.awoken = true; Send(c, "Awake"); }
                    if (c is Behaviour b && b.enabled) Enable(b);
                }
                else if (c is Behaviour b && b.enabled)
                {
                    Send(b, "OnDisable");
                    if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) HierarchyActiveChanged(child.gameObject, nowActive);
        }
        internal static void DestroyLater(Object o) => toDestroy.Add(o);
        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy && !go.isAsset;
                foreach (var c in go.components.ToList()) DestroyComponent(c, active);
                go.transform.parent_?.children.Remove(go.transform);
                go.destroyed = true;
                scene.Remove(go);
            }
            else if (o is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy && !c.gameObject.isAsset);
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }
        private static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (active && c is Behaviour b && b.enabled) Send(b, "OnDisable");
            if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); if (mb.awoken) Send(c, "OnDestroy"); }
            c.destroyed = true;
        }
        internal static void Delay(float seconds, Action act) => delayed.Add((Time.time + seconds, act));

        /// <summary>Runs one frame: Start for new behaviours, Update, coroutines, LateUpdate, then destruction.</summary>
        public static void Frame(float dt = 0.02f)
        {
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += dt;
            Time.frameCount++;
            var live = Behaviours().ToList();
            foreach (var b in live) if (!b.started && b.isActiveAndEnabled && !b.destroyed) { b.started = true; Send(b, "Start"); }
            foreach (var b in live) if (b.started && b.isActiveAndEnabled && !b.destroyed) Send(b, "Update");
            // Coroutines of a behaviour whose enabled is false are skipped, so they pause until it
            // is re-enabled, while in Unity disabling a MonoBehaviour leaves its coroutines
            // running and only deactivating the GameObject or destroying the behaviour stops them.
            foreach (var b in live) foreach (var c in b.coroutines.ToList()) if (b.isActiveAndEnabled && !b.destroyed) Step(c);
            foreach (var b in live) if (b.started && b.isActiveAndEnabled && !b.destroyed) Send(b, "LateUpdate");
            foreach (var d in delayed.Where(d => d.at <= Time.time).ToList()) { delayed.Remove(d); d.act(); }
            foreach (var o in toDestroy.ToList()) DestroyNow(o);
            toDestroy.Clear();
        }
        public static void Frames(int n, float dt = 0.02f) { for (int i = 0; i < n; i++) Frame(dt); }
        private static IEnumerable<MonoBehaviour> Behaviours() => scene.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        internal static void Step(Coroutine c)
        {
            if (c.done) return;
            if (c.waitFor is Coroutine inner && !inner.done) return;
            if (c.waitUntil > Time.time) return;
            c.waitFor = null;
            while (c.stack.Count > 0)
            {
                var top = c.stack.Peek();
                if (!top.MoveNext()) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
                else if (y is Coroutine co) c.waitFor = co;
                return;
            }
            c.done = true;
            c.owner.coroutines.Remove(c);
        }
    }

    /// <summary>Instantiate: copies a hierarchy and its serialized fields the way the engine does.</summary>
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent)
        {
            var root = original is Component comp ? comp.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            // The root copy keeps the original name, while Unity appends "(Clone)" to the name of
            // the instantiated root and children keep theirs.
            var copy = CopyTree(root, map);
            copy.transform.SetParent(parent, false);
            if (parent == null) { copy.transform.localPosition = root.transform.position; copy.transform.localRotation = root.transform.rotation; }
            foreach (var pair in map.ToList())
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
            foreach (var g in map.Values.OfType<GameObject>()) Engine.Register(g);
            if (copy.activeInHierarchy) Engine.HierarchyActiveChanged(copy, true);
            return map[original];
        }
        private static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            Engine.CreatingAsset = true;
            GameObject g;
            try { g = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name); } finally { Engine.CreatingAsset = false; }
            g.isAsset = false; g.activeSelf_ = src.activeSelf_; g.layer = src.layer; g.tag = src.tag;
            map[src] = g; map[src.transform] = g.transform;
            g.transform.localPosition = src.transform.localPosition; g.transform.localRotation = src.transform.localRotation; g.transform.localScale = src.transform.localScale;
            foreach (var c in src.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject_ = g; g.components.Add(n); map[c] = n;
                if (c is Behaviour b && !b.enabled) ((Behaviour)n).SetEnabledSilently(false);
            }
            foreach (var child in src.transform.children) CopyTree(child.gameObject, map).transform.SetParent(g.transform, false);
            return g;
        }
        internal static IEnumerable<FieldInfo> Serialized(Type t)
        {
            for (; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }
        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in Serialized(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }
        private static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            var type = v.GetType();
            if (v is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var e in list) copy.Add(CopyValue(e, map));
                return copy;
            }
            if (type.IsSerializable && !type.IsValueType && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }

    /// <summary>
    /// JSON of the serialized fields (the ones Instantiate copies), written and read by .NET's
    /// System.Text.Json. As in the engine, a reference to an engine object is written as its
    /// {"instanceID"}, found again only while that object lives; FromJsonOverwrite sets only the
    /// fields the JSON holds.
    /// </summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => WriteFields(obj).ToJsonString();
        /// <summary>
        /// Any type is created here, including Object subclasses such as a MonoBehaviour with no
        /// GameObject, while Unity's FromJson rejects types derived from UnityEngine.Object and
        /// needs FromJsonOverwrite for them.
        /// </summary>
        public static T FromJson<T>(string json) { var o = (T)Activator.CreateInstance(typeof(T), true); FromJsonOverwrite(json, o); return o; }
        public static void FromJsonOverwrite(string json, object obj) => ReadFields(System.Text.Json.Nodes.JsonNode.Parse(json).AsObject(), obj);

        private static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>))?.GetGenericArguments()[0];
        private static bool IsData(Type t) => (t.IsSerializable || t.IsValueType) && !t.IsPrimitive && !t.IsEnum && t != typeof(string);

        private static System.Text.Json.Nodes.JsonNode Write(object v)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return new System.Text.Json.Nodes.JsonObject { ["instanceID"] = o ? o.GetInstanceID() : 0 };
                case string str: return str;
                case Enum e: return Convert.ToInt32(e);
                case IList list when ElementType(v.GetType()) != null: return new System.Text.Json.Nodes.JsonArray(list.Cast<object>().Select(Write).ToArray());
            }
            return IsData(v.GetType()) ? WriteFields(v) : System.Text.Json.Nodes.JsonValue.Create(Convert.ToDouble(v));
        }

        private static System.Text.Json.Nodes.JsonObject WriteFields(object v)
        {
            var json = new System.Text.Json.Nodes.JsonObject();
            foreach (var f in Cloner.Serialized(v.GetType()))
                if (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string) || typeof(Object).IsAssignableFrom(f.FieldType) || ElementType(f.FieldType) != null || IsData(f.FieldType))
                    json[f.Name] = Write(f.GetValue(v));
            return json;
        }

        private static void ReadFields(System.Text.Json.Nodes.JsonObject json, object obj)
        {
            foreach (var f in Cloner.Serialized(obj.GetType()))
                if (json.TryGetPropertyValue(f.Name, out var node)) f.SetValue(obj, Read(node, f.FieldType));
        }

        private static object Read(System.Text.Json.Nodes.JsonNode node, Type t)
        {
            if (node == null) return null;
            if (typeof(Object).IsAssignableFrom(t)) return Object.FindById((int)node["instanceID"]);
            if (t == typeof(string)) return (string)node;
            if (t.IsEnum) return Enum.ToObject(t, (int)node);
            if (t.IsPrimitive) return Convert.ChangeType(node.GetValue<double>(), t);
            var element = ElementType(t);
            if (element != null)
            {
                var items = node.AsArray().Select(n => Read(n, element)).ToArray();
                if (t.IsArray) { var a = Array.CreateInstance(element, items.Length); Array.Copy(items, a, items.Length); return a; }
                var list = (IList)Activator.CreateInstance(t, true);
                foreach (var item in items) list.Add(item);
                return list;
            }
            var o = Activator.CreateInstance(t, true);
            ReadFields(node.AsObject(), o);
            return o;
        }
    }
}
