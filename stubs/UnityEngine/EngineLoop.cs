// Stand-in infrastructure (not a Unity name): the player loop that Unity runs and the host drives.
// One frame: Time, Start, FixedUpdate, BeforeUpdate, Update, coroutines, AfterUpdate,
// LateUpdate, end-of-frame coroutines, destruction of the objects Destroy queued. Once the game asks
// to quit, the frame ends and no other runs: every behaviour gets OnApplicationQuit, then every object
// is disabled and destroyed, as when the player quits.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>Length of one frame in seconds (unscaled).</summary>
        public static float FrameStep { get; set; } = 1f / 30f;
        /// <summary>Frames run so far.</summary>
        public static long FrameCount { get; private set; }
        /// <summary>Raised each frame after Start and FixedUpdate, before the behaviours' Update.</summary>
        public static event Action BeforeUpdate;
        /// <summary>Raised each frame after Update and the coroutines, before LateUpdate.</summary>
        public static event Action AfterUpdate;

        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<(AsyncOperation op, long frame)> s_PendingOps = new List<(AsyncOperation, long)>();
        static readonly List<(Object obj, float at)> s_DestroyQueue = new List<(Object, float)>();
        internal static bool s_InFixedUpdate;

        public static void RunFrames(int n) { for (int i = 0; i < n && !Application.QuitRequested; i++) RunFrame(); }
        /// <summary>Every root GameObject in the scene, DontDestroyOnLoad ones included, in creation order (for the host's tree/click).</summary>
        public static GameObject[] GetRootObjects() => SceneRoots().ToArray();

        public static void RunFrame()
        {
            if (Application.QuitRequested) { End(); return; }
            FrameCount++;
            // The clock moves by the set FrameStep each frame. In Unity, frame time follows the
            // real time that has passed.
            Time.Advance(FrameStep);

            foreach (var (op, frame) in s_PendingOps.ToArray())
                if (frame <= FrameCount && op.allowSceneActivation) { s_PendingOps.Remove((op, frame)); op.Finish(); }

            RunStarts();

            float now = Time.time;
            s_InFixedUpdate = true;
            try
            {
                while (Time.fixedTime + Time.fixedDeltaTime <= now)
                {
                    Time.fixedTime += Time.fixedDeltaTime;
                    CallAll("FixedUpdate");
                }
            }
            finally { s_InFixedUpdate = false; }

            Raise(BeforeUpdate);
            CallAll("Update");
            RunCoroutines(false);
            Raise(AfterUpdate);
            CallAll("LateUpdate");
            RunCoroutines(true);
            RunDestroyQueue();
            if (Application.QuitRequested) End();
        }

        static bool s_Ended;

        /// <summary>The player quits: OnApplicationQuit to every behaviour, then every object is disabled and destroyed.</summary>
        static void End()
        {
            if (s_Ended) return;
            s_Ended = true;
            CallAll("OnApplicationQuit");
            foreach (var go in SceneRoots().ToArray()) DestroyNow(go);
        }

        static void Raise(Action a)
        {
            if (a == null) return;
            foreach (Action h in a.GetInvocationList())
            {
                try { h(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (var mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Destroyed || mb.m_Started || !mb.m_Awoken || !mb.m_Enabled || !mb.m_GameObject.IsLive) continue;
                    mb.m_Started = true; any = true;
                    Messages.Send(mb, "Start", null);
                }
                if (!any) break;
            }
        }

        static void CallAll(string message)
        {
            foreach (var mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_Started || !mb.m_Enabled || !mb.m_GameObject.IsLive) continue;
                if (Messages.Find(mb.GetType(), message, 0) == null) continue;
                Messages.Call(mb, message, null);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToArray())
                if (c.Ready(endOfFrame)) c.Resume();
            s_Coroutines.RemoveAll(c => c.Done);
        }

        // Registry
        internal static void RegisterGameObject(GameObject go) => s_GameObjects.Add(go);
        internal static IEnumerable<GameObject> SceneGameObjects() => s_GameObjects.ToArray().Where(g => !g.m_Destroyed && g.InScene);
        internal static IEnumerable<GameObject> SceneRoots() => SceneGameObjects().Where(g => g.m_Transform.m_Parent == null);
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            var gos = SceneGameObjects().Where(g => includeInactive || g.activeInHierarchy);
            if (type == typeof(GameObject)) return gos;
            return gos.SelectMany(g => g.m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)
                && (includeInactive || !(c is Behaviour b) || b.m_Enabled)));
        }

        // Components and activation
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.m_Destroyed || type == null) return null;
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform)) ReplaceTransform(go);
                return type.IsInstanceOfType(go.m_Transform) ? go.m_Transform : null;
            }
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
            {
                Debug.LogError("AddComponent: '" + type + "' is not a component type");
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && go.FindComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0);

            var c = (Component)RuntimeHelpers.GetUninitializedObject(type);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            try
            {
                var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                ctor?.Invoke(c, null);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            c.m_GameObject = go;
            SerializedDefaults(c);
            if (c is MonoBehaviour mb)
            {
                s_Behaviours.Add(mb);
                if (go.IsLive) Activate(mb);
            }
            return c;
        }

        /// <summary>As Unity's serializer does, a serialized field of a [Serializable] class (a UnityEvent, say) is never null.</summary>
        static void SerializedDefaults(Component c)
        {
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && f.GetValue(c) == null && f.FieldType.IsClass
                        && f.FieldType.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(f.FieldType)
                        && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
                        f.SetValue(c, Activator.CreateInstance(f.FieldType));
        }

        static void ReplaceTransform(GameObject go)
        {
            var old = go.m_Transform;
            var rt = new RectTransform { m_GameObject = go };
            rt.CopyFrom(old);
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) { var l = old.m_Parent.m_Children; l[l.IndexOf(old)] = rt; }
            foreach (var ch in old.m_Children) { ch.m_Parent = rt; rt.m_Children.Add(ch); }
            old.m_Children.Clear(); old.m_Parent = null; old.m_Destroyed = true;
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            go.m_Transform = rt;
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Send(mb, "Awake", null);
                if (mb.m_Destroyed || !mb.m_GameObject.IsLive) return;
            }
            if (mb.m_Enabled && !mb.m_EnableCalled)
            {
                mb.m_EnableCalled = true;
                Messages.Send(mb, "OnEnable", null);
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.m_EnableCalled) return;
            mb.m_EnableCalled = false;
            Messages.Send(mb, "OnDisable", null);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || mb.m_GameObject == null || !mb.m_GameObject.IsLive) return;
            if (mb.m_Enabled) Activate(mb); else Deactivate(mb);
        }

        static void CollectBehaviours(GameObject go, List<MonoBehaviour> into, bool root)
        {
            if (!root && !go.m_ActiveSelf) return;
            foreach (var c in go.m_Components) if (c is MonoBehaviour mb && !mb.m_Destroyed) into.Add(mb);
            foreach (var ch in go.m_Transform.m_Children.ToArray()) CollectBehaviours(ch.m_GameObject, into, false);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool live)
        {
            var list = new List<MonoBehaviour>();
            CollectBehaviours(go, list, true);
            foreach (var mb in list)
            {
                if (live) { if (mb.m_GameObject.IsLive) Activate(mb); }
                else { Deactivate(mb); mb.StopAllCoroutines(); }
            }
        }

        // Destruction
        internal static void QueueDestroy(Object obj, float t)
        {
            if (s_DestroyQueue.Any(e => ReferenceEquals(e.obj, obj))) return;
            s_DestroyQueue.Add((obj, Time.time + Math.Max(0f, t)));
        }

        static void RunDestroyQueue()
        {
            foreach (var e in s_DestroyQueue.ToArray())
            {
                if (e.at > Time.time) continue;
                s_DestroyQueue.Remove(e);
                DestroyNow(e.obj);
            }
            s_GameObjects.RemoveAll(g => g.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform t: Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); break;
                case Component c:
                    if (c is MonoBehaviour mb) { Deactivate(mb); if (mb.m_Awoken) Messages.Send(mb, "OnDestroy", null); mb.StopAllCoroutines(); }
                    c.m_GameObject?.m_Components.Remove(c);
                    c.m_Destroyed = true;
                    break;
                case ScriptableObject so:
                    Messages.Send(so, "OnDisable", null); Messages.Send(so, "OnDestroy", null); so.m_Destroyed = true; break;
                default: obj.m_Destroyed = true; break;
            }
        }


        static void DestroyGameObject(GameObject go)
        {
            var all = go.SelfAndDescendants(true).ToList();
            var mbs = all.SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).Where(m => !m.m_Destroyed).ToList();
            foreach (var mb in mbs) Deactivate(mb);
            foreach (var mb in mbs) { if (mb.m_Awoken && !mb.m_Destroyed) Messages.Send(mb, "OnDestroy", null); mb.StopAllCoroutines(); }
            var p = go.m_Transform.m_Parent;
            if (p != null) { p.m_Children.Remove(go.m_Transform); go.m_Transform.m_Parent = null; }
            foreach (var g in all)
            {
                foreach (var c in g.m_Components) c.m_Destroyed = true;
                g.m_Destroyed = true;
            }
        }
    }
}
