// Stands in for UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject:
// the object model (hierarchy, components, SetActive, destroyed-object == null, Instantiate, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int s_NextId;
        internal int m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextId);
        internal bool m_Destroyed;
        internal string m_Name = "";

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string v) { m_Name = v ?? ""; }
        public HideFlags hideFlags { get; set; }
        internal virtual bool IsAlive => !m_Destroyed;

        static bool Same(Object l, Object r)
        {
            bool ln = l is null, rn = r is null;
            if (ln && rn) return true;
            if (rn) return !l.IsAlive;
            if (ln) return !r.IsAlive;
            return ReferenceEquals(l, r);
        }
        public static bool operator ==(Object x, Object y) => Same(x, y);
        public static bool operator !=(Object x, Object y) => !Same(x, y);
        public static implicit operator bool(Object o) => !(o is null) && o.IsAlive;
        public override bool Equals(object other)
        {
            if (other is Object o) return Same(this, o);
            return other == null && !IsAlive;
        }
        public override int GetHashCode() => m_InstanceID;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // Instantiate
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, null, null);

        // Destroy (at the end of the frame, or after t seconds), DestroyImmediate (now)
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (obj) EngineLoop.QueueDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.m_DontDestroy = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;       // a loaded asset (prefab), not in the scene: no messages
        internal bool m_Placeholder;   // stands for an asset with no file: Find creates nodes, GetComponent adds
        internal bool m_DontDestroy;
        internal Scene m_Scene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { }
        internal GameObject(string name, bool asset, bool placeholder)
        {
            m_Name = name ?? "";
            m_IsAsset = asset;
            m_Placeholder = placeholder;
            m_Scene = SceneManager.GetActiveScene();
            var tr = placeholder ? new RectTransform() : new Transform();
            tr.m_GameObject = this;
            m_Transform = tr;
            m_Components.Add(tr);
            EngineLoop.RegisterGameObject(this);
        }
        /// <summary>Stand-in: a blank placeholder standing for an asset with no file.</summary>
        internal static GameObject CreatePlaceholderAsset(string name) => new GameObject(name, true, true);
        /// <summary>A scene object standing for a scene that has no file here (the host's boot scene).</summary>
        public static GameObject CreatePlaceholder(string name) => new GameObject(name, false, true);

        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        /// <summary>
        /// Any int is stored here; Unity only accepts layers 0 to 31 and logs an error for others.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here; in Unity, setting a tag that is not defined in the tag
        /// manager throws.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }
        public Scene scene => m_Scene;
        /// <summary>
        /// This stub only compares strings, so a tag that was never defined simply gives false;
        /// Unity logs an error for an undefined tag.
        /// </summary>
        public bool CompareTag(string t) => tag == t;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (var t = m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        /// <summary>In the scene (not part of a loaded asset) and not destroyed.</summary>
        internal bool InScene
        {
            get
            {
                if (m_Destroyed) return false;
                var t = m_Transform; while (t.m_Parent != null) t = t.m_Parent;
                return !t.m_GameObject.m_IsAsset;
            }
        }
        internal bool IsLive => activeInHierarchy && InScene;
        internal bool IsPlaceholder
        {
            get { for (var t = m_Transform; t != null; t = t.m_Parent) if (t.m_GameObject.m_Placeholder) return true; return false; }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = IsLive;
            m_ActiveSelf = value;
            bool now = IsLive;
            if (was != now) EngineLoop.HierarchyActiveChanged(this, now);
        }

        // Components
        public Component AddComponent(Type type) => EngineLoop.AddComponent(this, type);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component FindComponent(Type type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(Type type)
        {
            var c = FindComponent(type);
            // In a placeholder hierarchy, a missing concrete component type is added and returned
            // by this stub; Unity's GetComponent only looks and returns null when nothing matches.
            if (c is null && IsPlaceholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface) c = AddComponent(type);
            return c;
        }
        public T GetComponent<T>()
        {
            var c = GetComponent(typeof(T));
            return c is T t ? t : default;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null && !(component is Object o && !o); }
        public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var ch in m_Transform.m_Children.ToArray())
                foreach (var g in ch.m_GameObject.SelfAndDescendants(includeInactive)) yield return g;
        }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var g in SelfAndDescendants(includeInactive)) { var c = g.FindComponent(type); if (!(c is null)) return c; }
            // In a placeholder, a component looked for below is made on a child named after its type.
            if (!IsPlaceholder || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) return null;
            var child = new GameObject(type.Name);
            child.transform.SetParent(m_Transform, false);
            return child.AddComponent(type);
        }
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentInChildren(typeof(T), includeInactive) is T t ? t : default;
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

        internal IEnumerable<GameObject> SelfAndAncestors(bool includeInactive)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.m_GameObject.activeInHierarchy) yield return t.m_GameObject;
        }
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            foreach (var g in SelfAndAncestors(includeInactive)) { var c = g.FindComponent(type); if (!(c is null)) return c; }
            return null;
        }
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentInParent(typeof(T), includeInactive) is T t ? t : default;
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        // Messages

        // Find
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var parts = name.TrimStart('/').Split('/');
            foreach (var g in EngineLoop.SceneGameObjects())
            {
                if (!g.activeInHierarchy || g.m_Name != parts[parts.Length - 1]) continue;
                if (parts.Length == 1) return g;
                // path: match ancestors
                var t = g.m_Transform; bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.m_Parent; ok = t != null && t.m_GameObject.m_Name == parts[i]; }
                if (ok && (!name.StartsWith("/") || t.m_Parent == null)) return g;
            }
            return null;
        }
    }


    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        internal override string GetName() => m_GameObject != null ? m_GameObject.name : m_Name;
        internal override void SetName(string v) { if (m_GameObject != null) m_GameObject.name = v; else m_Name = v ?? ""; }
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => m_GameObject.GetComponentsInChildren(includeInactive, results);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) EngineLoop.EnabledChanged(mb);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy && !m_Destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_EnableCalled;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine, null);
        public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
        public void StopCoroutine(string methodName)
        {
            foreach (var c in m_Coroutines.ToArray()) if (c.MethodName == methodName) c.Stop();
        }
        public void StopAllCoroutines() { foreach (var c in m_Coroutines.ToArray()) c.Stop(); }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.m_Name = "";
            Messages.Send(so, "Awake", null);
            Messages.Send(so, "OnEnable", null);
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    /// <summary>Stand-in: finds and calls Unity messages (Awake, Update, ...) by name, private or public, as Unity does.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo Find(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out var mi)) return mi;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                {
                    mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc);
                    if (mi != null) break;
                }
                if (mi == null && argc == 0)
                    for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object) && mi == null; t = t.BaseType)
                        mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().All(p => p.IsOptional));
                s_Cache[key] = mi;
                return mi;
            }
        }
        /// <summary>Calls the message; an exception is logged as Unity does. Returns the method's result.</summary>
        internal static object Call(Object target, string name, object arg)
        {
            var mi = Find(target.GetType(), name, arg == null ? 0 : 1) ?? (arg == null ? Find(target.GetType(), name, 1) : Find(target.GetType(), name, 0));
            if (mi == null) return null;
            var ps = mi.GetParameters();
            object[] args = ps.Length == 0 ? null : ps.Select((p, i) => i == 0 && ps.Length >= 1 && arg != null ? arg : (p.HasDefaultValue ? p.DefaultValue : (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null))).ToArray();
            try { return mi.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (ArgumentException e) { Debug.LogException(e, target); }
            return null;
        }
        /// <summary>Sends a message; a message that returns IEnumerator runs as a coroutine (e.g. IEnumerator Start()).</summary>
        internal static void Send(Object target, string name, object arg)
        {
            var r = Call(target, name, arg);
            if (r is IEnumerator e && target is MonoBehaviour mb) Coroutine.Start(mb, e, name);
        }
    }
}
