// Stands in for Unity's Object.Instantiate: copies a GameObject hierarchy with its components (serialized
// fields copied, references into the copied hierarchy remapped to the copies), a ScriptableObject, or an asset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly s_StubAssembly = typeof(Object).Assembly;
        static readonly HashSet<Type> s_CoreTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(RectTransform), typeof(GameObject) };

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                var srcGo = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>();
                var root = CloneTree(srcGo, map);
                root.m_Name = srcGo.m_Name + "(Clone)";
                foreach (var kv in map.ToArray())
                    if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
                var rt = root.m_Transform;
                if (pos.HasValue) { rt.m_LocalPosition = pos.Value; rt.m_LocalRotation = rot ?? Quaternion.identity; }
                root.m_IsAsset = false;
                root.m_Scene = SceneManagement.SceneManager.GetActiveScene();
                if (parent != null)
                {
                    rt.m_Parent = parent; parent.m_Children.Add(rt); root.m_Scene = parent.m_GameObject.m_Scene;
                    if (pos.HasValue || worldStays)
                    {
                        // the copy keeps the world placement it would have as a root
                        var wp = pos ?? srcGo.m_Transform.position; var wr = rot ?? srcGo.m_Transform.rotation;
                        rt.position = wp; rt.rotation = wr;
                    }
                }
                else if (!pos.HasValue && srcGo.m_Transform.m_Parent != null)
                {
                    rt.m_LocalPosition = srcGo.m_Transform.position; rt.m_LocalRotation = srcGo.m_Transform.rotation; rt.m_LocalScale = srcGo.m_Transform.lossyScale;
                }
                if (root.IsLive) EngineLoop.HierarchyActiveChanged(root, true);
                return map[original];
            }
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)RuntimeHelpers.GetUninitializedObject(so.GetType());
                var ctor = so.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                ctor?.Invoke(copy, null);
                CopyFields(so, copy, new Dictionary<Object, Object> { { so, copy } });
                copy.m_Name = so.m_Name + "(Clone)";
                Messages.Send(copy, "Awake", null);
                Messages.Send(copy, "OnEnable", null);
                return copy;
            }
            // Any other Object gets a shallow memberwise copy in this stub, so its reference-type
            // fields stay shared with the original, unlike Unity, which gives the clone its own
            // copy of the object's data.
            var o = (Object)MemberwiseCloneOf(original);
            o.m_InstanceID = new Object().m_InstanceID;
            o.m_Name = original.m_Name + "(Clone)";
            return o;
        }

        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object MemberwiseCloneOf(object o) => s_MemberwiseClone.Invoke(o, null);

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.m_Name, true, src.m_Placeholder);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.layer = src.layer; dst.tag = src.tag; dst.isStatic = src.isStatic;
            map[src] = dst;
            if (src.m_Transform is RectTransform && !(dst.m_Transform is RectTransform)) EngineLoop.AddComponent(dst, typeof(RectTransform));
            dst.m_Transform.CopyFrom(src.m_Transform);
            map[src.m_Transform] = dst.m_Transform;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                // create without constructor side effects on the source, then copy fields later
                var nc = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
                nc.m_GameObject = dst;
                var ctor = c.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                try { ctor?.Invoke(nc, null); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                nc.m_GameObject = dst;
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                dst.m_Components.Add(nc);
                if (nc is MonoBehaviour mb) EngineLoop.s_Behaviours.Add(mb);
                map[c] = nc;
            }
            foreach (var ch in src.m_Transform.m_Children)
            {
                if (ch.m_Destroyed) continue;
                var cc = CloneTree(ch.m_GameObject, map);
                cc.m_IsAsset = false;
                cc.m_Transform.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return dst;
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && !s_CoreTypes.Contains(t) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static bool Serialized(FieldInfo f)
        {
            if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType || t.IsDefined(typeof(SerializableAttribute), false) && t.IsGenericType && t.GetGenericTypeDefinition() != typeof(Dictionary<,>);
        }

        /// <summary>Copies fields: every field of a stand-in type, the serialized fields of the project's types.</summary>
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(src.GetType()))
            {
                bool stub = f.DeclaringType.Assembly == s_StubAssembly;
                if (stub ? typeof(Delegate).IsAssignableFrom(f.FieldType) : !Serialized(f)) continue;
                var v = f.GetValue(src);
                var nv = CopyValue(v, map, stub, 0, out bool keep);
                if (!keep) f.SetValue(dst, nv);
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, bool stub, int depth, out bool keep)
        {
            keep = false;
            // A null value is copied as null, even for a field of a plain [Serializable] class
            // type, unlike Unity, whose serializer stores no null for such fields and gives the
            // clone a new default instance there.
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Delegate) return null;
            if (depth > 10) { keep = true; return null; }
            // A UnityEvent field is left as the copy's constructor made it, so listeners set up on
            // the original in the inspector are not carried into the clone, unlike Unity, which
            // copies an event's persistent listeners when it instantiates.
            if (v is Events.UnityEventBase) { keep = true; return null; }
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, stub, depth + 1, out _), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map, stub, depth + 1, out _));
                return nl;
            }
            if (stub && !t.IsDefined(typeof(SerializableAttribute), false)) { keep = true; return null; }
            if (!t.IsDefined(typeof(SerializableAttribute), false) || t.IsAbstract) { keep = true; return null; }
            object n;
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            n = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
            foreach (var f in AllFields(t))
            {
                if (!stub && !Serialized(f)) continue;
                if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                var nv = CopyValue(f.GetValue(v), map, stub, depth + 1, out bool k);
                if (!k) f.SetValue(n, nv);
            }
            return n;
        }

        static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }
    }
}
