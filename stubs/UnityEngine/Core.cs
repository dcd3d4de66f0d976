// Stand-in for the Unity engine (UnityEngine): objects, components, the MonoBehaviour lifecycle
// and Instantiate/Destroy, kept to what the game's scripts call. It runs the code; it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum HideFlags { None = 0, DontSave = 52, HideAndDontSave = 61 }

    public class Object {
        internal bool destroyed;
        string objectName;
        static int nextId;
        readonly int id = ++nextId;

        public virtual string name { get { return objectName ?? ""; } set { objectName = value; } }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() { return id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return id; }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) {
            return Cloner.Clone(original, parent, instantiateInWorldSpace);
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            return Cloner.Clone(original, null, false, position, rotation);
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object {
            return (T)Cloner.Clone(original, parent, worldPositionStays);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            return (T)Cloner.Clone(original, null, false, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
            return (T)Cloner.Clone(original, parent, false, position, rotation);
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        /// <summary>
        /// Destroying a Transform is silently ignored here, because Engine.DestroyNow skips
        /// Transforms; Unity refuses to destroy a Transform component and logs an error.
        /// </summary>
        public static void Destroy(Object obj, float t) {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return Engine.FindObjects(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindObjects(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type) { return Engine.FindObjects(type).ToArray(); }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformRef;
        internal bool activeSelfRef = true;
        internal bool isAsset;
        internal bool dontDestroy;
        internal bool registered;
        public int layer;
        string tagRef = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components) {
            this.name = name;
            isAsset = Engine.creatingAssets > 0;
            var t = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.gameObjectRef = this;
            transformRef = t;
            this.components.Add(t);
            if (!isAsset) Engine.Register(this);
            foreach (var c in components) if (c != typeof(RectTransform) && c != typeof(Transform)) AddComponent(c);
        }

        public Transform transform { get { return transformRef; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub; Unity throws when a tag is set that is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get { return tagRef; } set { tagRef = value; } }
        public bool CompareTag(string tag) { return tagRef == tag; }
        public bool activeSelf { get { return activeSelfRef; } }
        public bool activeInHierarchy {
            get {
                if (destroyed || !activeSelfRef) return false;
                var p = transformRef.parentRef;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value) {
            if (activeSelfRef == value || destroyed) return;
            bool before = activeInHierarchy;
            activeSelfRef = value;
            bool after = activeInHierarchy;
            if (before != after) Engine.HierarchyActiveChanged(this, after);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            if (type == typeof(RectTransform)) {
                if (transformRef is RectTransform) return transformRef;
                var rt = new RectTransform();
                rt.gameObjectRef = this;
                rt.CopyFrom(transformRef);
                var old = transformRef;
                rt.parentRef = old.parentRef;
                if (old.parentRef != null) old.parentRef.children[old.parentRef.children.IndexOf(old)] = rt;
                foreach (var ch in old.children) { ch.parentRef = rt; rt.children.Add(ch); }
                components[components.IndexOf(transformRef)] = rt;
                transformRef = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectRef = this;
            if (c is MonoBehaviour) Cloner.FillSerialized(c, 0);
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            var list = new List<T>();
            Collect(transformRef, includeInactive, list);
            return list.ToArray();
        }
        public void GetComponentsInChildren<T>(List<T> result) { result.Clear(); Collect(transformRef, false, result); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); Collect(transformRef, includeInactive, result); }
        static void Collect<T>(Transform t, bool includeInactive, List<T> list) {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (var c in t.gameObject.components) if (c is T tc && !c.destroyed) list.Add(tc);
            foreach (var ch in t.children.ToList()) Collect(ch, includeInactive, list);
        }
        public T GetComponentInParent<T>() {
            for (var t = transformRef; t != null; t = t.parentRef) {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            bool received = false;
            foreach (var c in components.ToList())
                if (c is MonoBehaviour mb && Messages.Call(mb, methodName, value, value != null)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name) {
            if (name.Contains("/")) {
                var parts = name.Trim('/').Split('/');
                foreach (var go in Engine.LiveObjects())
                    if (go.activeInHierarchy && go.transform.parentRef == null && go.name == parts[0]) {
                        var t = go.transform.Find(string.Join("/", parts.Skip(1)));
                        if (parts.Length == 1) return go;
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Engine.LiveObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);
        }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) {
            return Engine.LiveObjects().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }
    }

    public class Component : Object {
        internal GameObject gameObjectRef;
        public GameObject gameObject { get { return gameObjectRef; } }
        public Transform transform { get { return gameObjectRef.transformRef; } }
        public override string name { get { return gameObjectRef.name; } set { gameObjectRef.name = value; } }
        public string tag { get { return gameObjectRef.tag; } set { gameObjectRef.tag = value; } }
        public bool CompareTag(string tag) { return gameObjectRef.CompareTag(tag); }
        public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObjectRef.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObjectRef.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObjectRef.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObjectRef.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(List<T> result) { gameObjectRef.GetComponentsInChildren(result); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { gameObjectRef.GetComponentsInChildren(includeInactive, result); }
        public T GetComponentInParent<T>() { return gameObjectRef.GetComponentInParent<T>(); }
        public void SendMessage(string methodName) { gameObjectRef.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObjectRef.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObjectRef.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component {
        internal bool enabledRef = true;
        public bool enabled {
            get { return enabledRef; }
            set {
                if (enabledRef == value) return;
                enabledRef = value;
                Engine.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled { get { return enabledRef && !destroyed && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started, onEnableCalled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) { return StartRoutine(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value) {
            var m = Messages.Find(GetType(), methodName, value != null ? 1 : 0) ?? Messages.Find(GetType(), methodName, 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var args = m.GetParameters().Length == 1 ? new[] { value } : new object[0];
            return StartRoutine((IEnumerator)m.Invoke(this, args), methodName);
        }
        Coroutine StartRoutine(IEnumerator routine, string methodName) {
            if (destroyed || !gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, methodName);
            coroutines.Add(co);
            Engine.coroutines.Add(co);
            co.Resume();
            return co;
        }
        public void StopCoroutine(string methodName) {
            foreach (var co in coroutines.ToList()) if (co.methodName == methodName) co.Stop();
        }
        public void StopCoroutine(IEnumerator routine) {
            foreach (var co in coroutines.ToList()) if (co.Root == routine) co.Stop();
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopAllCoroutines() { foreach (var co in coroutines.ToList()) co.Stop(); }

        /// <summary>
        /// Invoke runs here as a coroutine named "Invoke:" plus the method name, so
        /// StopAllCoroutines and deactivating the object also cancel it; in Unity, invokes are kept
        /// apart from coroutines and only CancelInvoke stops them.
        /// </summary>
        public void Invoke(string methodName, float time) { StartRoutine(InvokeLater(methodName, time), "Invoke:" + methodName); }
        IEnumerator InvokeLater(string methodName, float time) {
            yield return new WaitForSeconds(time);
            Messages.Call(this, methodName, null, false);
        }
        public void CancelInvoke(string methodName) { StopCoroutine("Invoke:" + methodName); }
        public static void print(object message) { Debug.Log(message); }
    }

    /// <summary>Finds and calls engine messages (Awake, Update, OnTriggerEnter2D…) by name, any access, most-derived first.</summary>
    internal static class Messages {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        public static MethodInfo Find(Type type, string name, int argCount) {
            var key = (type, name, argCount);
            if (cache.TryGetValue(key, out var found)) return found;
            MethodInfo result = null;
            for (var t = type; t != null && result == null && t != typeof(MonoBehaviour); t = t.BaseType)
                result = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition);
            cache[key] = result;
            return result;
        }

        /// <summary>Calls the message if the behaviour has it; an exception is logged, as the engine does, and the frame goes on.</summary>
        public static bool Call(MonoBehaviour mb, string name, object arg, bool hasArg) {
            var m = hasArg ? (Find(mb.GetType(), name, 1) ?? Find(mb.GetType(), name, 0)) : (Find(mb.GetType(), name, 0) ?? Find(mb.GetType(), name, 1));
            if (m == null) return false;
            int n = m.GetParameters().Length;
            try {
                var r = m.Invoke(mb, n == 1 ? new[] { arg } : new object[0]);
                if (r is IEnumerator e && m.ReturnType == typeof(IEnumerator) && mb.gameObject.activeInHierarchy) {
                    var co = new Coroutine(mb, e, name);
                    mb.coroutines.Add(co);
                    Engine.coroutines.Add(co);
                    co.Resume();
                }
            } catch (TargetInvocationException ex) {
                Debug.LogException(ex.InnerException ?? ex);
            }
            return true;
        }
    }

    /// <summary>Copies a GameObject tree (or any other asset) the way Instantiate does: serialized fields are copied and
    /// references inside the copied tree point at the copies.</summary>
    internal static class Cloner {
        public static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? pos = null, Quaternion? rot = null) {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component) {
                var srcGo = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>();
                bool assets = Engine.creatingAssets > 0;
                var clone = CloneTree(srcGo.transform, map, assets);
                clone.name = srcGo.name + "(Clone)";
                foreach (var pair in map) if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
                var t = clone.transform;
                if (parent != null) {
                    if (worldPositionStays) {
                        t.SetParent(parent, true);
                    } else {
                        t.SetParent(parent, false);
                    }
                }
                if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
                if (!assets) Engine.Awaken(clone);
                return original is GameObject ? clone : map[original];
            }
            var copyCtor = original.GetType().GetConstructor(new[] { original.GetType() });
            var copy = copyCtor != null ? (Object)copyCtor.Invoke(new object[] { original }) : (Object)Activator.CreateInstance(original.GetType(), true);
            if (copyCtor == null) CopyFields(original, copy, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(Transform src, Dictionary<Object, Object> map, bool assets) {
            var go = new GameObject(src.gameObject.name, src is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.tag = src.gameObject.tag;
            go.layer = src.gameObject.layer;
            go.activeSelfRef = src.gameObject.activeSelfRef;
            go.transform.CopyFrom(src);
            map[src.gameObject] = go;
            map[src] = go.transform;
            foreach (var c in src.gameObject.components) {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObjectRef = go;
                go.components.Add(cc);
                if (c is Behaviour b) ((Behaviour)cc).enabledRef = b.enabledRef;
                map[c] = cc;
            }
            foreach (var ch in src.children) {
                var cgo = CloneTree(ch, map, assets);
                cgo.transform.parentRef = go.transform;
                go.transform.children.Add(cgo.transform);
            }
            return go;
        }

        static bool Serialized(FieldInfo f) {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static IEnumerable<FieldInfo> Fields(Type t) {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        /// <summary>As a scene or prefab gives them: serialized strings, arrays, lists and [Serializable] class fields are never null.</summary>
        internal static void FillSerialized(object obj, int depth) {
            if (depth > 7 || obj.GetType().Namespace?.StartsWith("UnityEngine") == true) return;
            foreach (var f in Fields(obj.GetType())) {
                if (!Serialized(f) || f.GetValue(obj) != null) continue;
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(t));
                else if (t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                    && t.GetConstructor(Type.EmptyTypes) != null) {
                    var v = Activator.CreateInstance(t);
                    FillSerialized(v, depth + 1);
                    f.SetValue(obj, v);
                }
            }
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map) {
            bool engineType = src.GetType().Namespace != null && src.GetType().Namespace.StartsWith("UnityEngine");
            foreach (var f in Fields(src.GetType()))
                if (engineType || Serialized(f)) f.SetValue(dst, CloneValue(f.GetValue(src), map, engineType));
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, bool engineType) {
            if (v == null) return null;
            if (v is Object o) return map != null && map.TryGetValue(o, out var c) ? c : o;
            var t = v.GetType();
            if (v is Delegate d) {
                if (map == null) return d;
                Delegate result = null;
                foreach (var one in d.GetInvocationList())
                    result = Delegate.Combine(result, one.Target is Object to && map.TryGetValue(to, out var ct) ? Delegate.CreateDelegate(d.GetType(), ct, one.Method) : one);
                return result;
            }
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a) {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, engineType), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CloneValue(e, map, engineType));
                return nl;
            }
            if (t.IsValueType) return v;
            if (t.IsSerializable || t.IsDefined(typeof(SerializableAttribute), false) || v is Events.UnityEventBase) {
                var n = RuntimeHelpers.GetUninitializedObject(t);
                foreach (var f in Fields(t)) if (!f.IsStatic) f.SetValue(n, CloneValue(f.GetValue(v), map, engineType));
                return n;
            }
            // A serialized field whose user type is not serializable comes out null in the copy,
            // which overwrites what the copy's field initializer set; Unity does not serialize
            // such a field, so its copy keeps the initializer value.
            return engineType ? v : null;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
}
