// Stand-in for the Unity engine (UnityEngine): Object, GameObject. Objects and their hierarchy are kept for real (no scene files).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Object treats a destroyed instance as equal to null and as false, and its hash is a
    /// per-instance counter value. GameObject keeps the registry of live objects, each object's
    /// component list and its activation, and Find, FindWithTag and FindObjectsOfType scan that
    /// registry for active objects. Instantiate rebuilds a GameObject tree through a map from
    /// source objects to their copies, then copies serialised fields with references remapped into
    /// the copy. It then registers the tree and activates the components in its active part, while
    /// a plain asset is cloned member by member. Destroy hands the object to FrameLoop, while
    /// DestroyImmediate tears it down at once.
    /// </summary>
    public class Object
    {
        static int nextId;
        readonly int instanceId = ++nextId;
        string m_name = "";
        internal bool destroyed;

        public string name
        {
            get { var c = this as Component; return c != null && c.m_gameObject != null ? c.m_gameObject.name : m_name; }
            set { var c = this as Component; if (c != null && c.m_gameObject != null) c.m_gameObject.name = value; else m_name = value ?? ""; }
        }


        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            if (!la || !lb) return la == lb;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // ---- Instantiate ----
        public static Object Instantiate(Object original) => Copy(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Copy(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Copy(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Copy(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Copy(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Copy(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Copy(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Copy(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Copy(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Copy(original, parent, true, position, rotation);

        static Object Copy(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_gameObject;
            if (srcGo == null)
            {
                // a plain asset (material, sprite, ...): shallow copy with its fields
                var copy = (Object)CloneShallow(original);
                // Arrays, lists and other referenced objects of such a copy stay shared with the
                // original, whereas Unity's copy of an asset gets its own serialised arrays and
                // lists.
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject go = CloneTree(srcGo, map);
            go.name = srcGo.name + "(Clone)";
            Transform t = go.transform;
            Transform src = srcGo.transform;
            if (position.HasValue)
            {
                t.SetParent(parent, false);
                t.position = position.Value; t.rotation = rotation.Value;
            }
            else if (parent != null)
            {
                if (worldStays) { t.SetParent(parent, false); t.position = src.position; t.rotation = src.rotation; }
                else t.SetParent(parent, false);
            }
            // copy fields: references into the copied hierarchy point into the copy
            foreach (var kv in map)
                if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
            go.Register();
            go.AwakeTree();
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false);
            go.tag = src.tag; go.layer = src.layer; go.m_activeSelf = src.m_activeSelf;
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            t.CopyLocal(st);
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                FillEmpty(nc);
                nc.m_gameObject = go;
                if (c is Behaviour b) ((Behaviour)nc).m_enabled = b.m_enabled;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in st.children.ToArray())
            {
                var cgo = CloneTree(child.gameObject, map);
                cgo.transform.SetParent(t, false);
            }
            return go;
        }

        static object CloneShallow(object o)
        {
            var mw = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            var copy = mw.Invoke(o, null);
            if (copy is Object c)
            {
                c.destroyed = false;
                typeof(Object).GetField("instanceId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, ++nextId);
            }
            return copy;
        }

        // The engine copies what it serialises: a component's public and [SerializeField] fields of serialisable types
        // (references into the copied hierarchy point into the copy); other fields keep what the new instance's
        // initialisers gave them. The engine's own component types are copied whole.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engine ? f.IsInitOnly && f.FieldType.IsValueType : !IsSerialized(f)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map, 0));
                }
            }
        }

        // A new script's public and [SerializeField] strings, arrays and lists are empty, never null, as the engine gives them.
        internal static void FillEmpty(Component c)
        {
            for (Type t = c.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Inspected(f) || f.GetValue(c) != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                }
        }

        static bool IsSerialized(FieldInfo f) => Inspected(f) && IsSerializableType(f.FieldType);

        // public or [SerializeField], not [NonSerialized] nor readonly
        static bool Inspected(FieldInfo f) =>
            (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly;

        static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.Assembly == typeof(Object).Assembly) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType;
        }

        static object Remap(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v is Delegate) return v;
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            Type vt = v.GetType();
            if (vt.IsPrimitive || vt.IsEnum || depth > 8) return v;
            if (v is Array a)
            {
                var na = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (System.Collections.IList)Activator.CreateInstance(vt);
                foreach (var x in (System.Collections.IList)v) nl.Add(Remap(x, map, depth + 1));
                return nl;
            }
            if (vt.Assembly == typeof(Object).Assembly || vt.IsDefined(typeof(SerializableAttribute), false) && vt.Assembly != typeof(object).Assembly)
            {
                var copy = CloneShallow(v);
                for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(copy, Remap(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            FrameLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!Alive(obj)) return;
            DestroyNow(obj);
        }
        internal static void DestroyNow(Object obj)
        {
            if (!Alive(obj)) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Transform tr) { Debug.LogError("Destroying the transform component is not allowed."); }
            else if (obj is Component c) c.DestroyComponent();
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.dontDestroyOnLoad = true;
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (var go in GameObject.all.ToArray())
            {
                if (!Alive(go) || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.components)
                    if (Alive(c) && type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) list.Add(c);
            }
            return list.ToArray();
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        // every live GameObject of the world (assets loaded from Resources are not in it)
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool dontDestroyOnLoad;
        internal bool isAsset;
        internal bool registered;
        readonly Transform m_transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            // every object carries a RectTransform (a Transform with the UI's layout values), since prefabs are not
            // in the repo and the code asks UI objects for their RectTransform
            m_transform = new RectTransform();
            m_transform.m_gameObject = this;
            components.Add(m_transform);
            if (register) Register();
        }
        internal static GameObject CreateAsset(string name)
        {
            var go = new GameObject(name, false);
            go.isAsset = true;
            return go;
        }
        internal void Register()
        {
            if (registered) return;
            registered = true; isAsset = false;
            all.Add(this);
            foreach (Transform c in transform.children) c.gameObject.Register();
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (was == now || !registered) return;
            if (now) AwakeTree(); else DeactivateTree(true);
        }

        // the tree goes inactive in the hierarchy (children already inactive themselves are skipped)
        internal void DeactivateTree(bool top)
        {
            if (!top && !m_activeSelf) return;
            foreach (var c in components.ToArray()) c.OnDeactivated();
            foreach (var ch in transform.children.ToArray()) ch.gameObject.DeactivateTree(false);
        }
        internal void AwakeTree()
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToArray()) c.OnActivated();
            foreach (var ch in transform.children.ToArray()) ch.gameObject.AwakeTree();
        }

        internal void DestroyTree()
        {
            if (destroyed) return;
            foreach (var ch in transform.children.ToArray()) ch.gameObject.DestroyTree();
            if (activeInHierarchy) foreach (var c in components.ToArray()) c.OnDeactivated();
            foreach (var c in components.ToArray()) c.DestroyComponent(true);
            destroyed = true;
            transform.destroyed = true;
            if (transform.parent != null && !transform.parent.destroyed) transform.parent.children.Remove(transform);
            all.Remove(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform) || componentType == typeof(RectTransform)) return transform;
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in rc.types) if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(componentType, true);
            FillEmpty(c);
            c.m_gameObject = this;
            components.Add(c);
            if (registered && activeInHierarchy) c.OnActivated();
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => InChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type) => InChildren(type, false).ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => InChildren(type, includeInactive).ToArray();
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent(type); if (c != null) return c; }
            return null;
        }
        IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            foreach (var ch in transform.children.ToArray())
                foreach (var c in ch.gameObject.InChildren(type, includeInactive)) yield return c;
        }

        // ---- messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                var m = FindMessage(c.GetType(), methodName, value);
                if (m == null) continue;
                found = true;
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        internal static MethodInfo FindMessage(Type t, string name, object value)
        {
            for (; t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0 || ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
                }
            return null;
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (var go in all.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (slash < 0) { if (go.name == name) return go; continue; }
                if (go.transform.parent != null || go.name != first) continue;
                var t = go.transform.Find(path.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        /// <summary>
        /// A tag that is not defined simply matches no object here, giving null (or an empty array
        /// below), unlike Unity, which throws for an undefined tag.
        /// </summary>
        public static GameObject FindWithTag(string tag) => all.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }
}
