// Stands in for Unity's animation types: AnimationCurve and Keyframe (real curve evaluation), WrapMode,
// AnimationEvent, AnimationClip, RuntimeAnimatorController, AnimatorStateInfo and Animator (a holder).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent, inWeight, outWeight;
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; inWeight = outWeight = 1f / 3f; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Keyframe> m_Keys = new List<Keyframe>();
        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { if (keys != null) m_Keys.AddRange(keys.OrderBy(k => k.time)); }
        public Keyframe[] keys { get => m_Keys.ToArray(); set { m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToList(); } }
        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0) return 0f;
            if (m_Keys.Count == 1) return m_Keys[0].value;
            float start = m_Keys[0].time, end = m_Keys[m_Keys.Count - 1].time, len = end - start;
            if (time < start) time = Wrap(time, start, len, preWrapMode);
            else if (time > end) time = Wrap(time, start, len, postWrapMode);
            for (int i = 0; i < m_Keys.Count - 1; i++)
            {
                var a = m_Keys[i]; var b = m_Keys[i + 1];
                if (time > b.time) continue;
                float dt = b.time - a.time; if (dt <= 0) return b.value;
                float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
                return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return m_Keys[m_Keys.Count - 1].value;
        }
        static float Wrap(float time, float start, float len, WrapMode mode)
        {
            if (len <= 0) return start;
            switch (mode)
            {
                case WrapMode.Loop: return start + Mathf.Repeat(time - start, len);
                case WrapMode.PingPong: return start + Mathf.PingPong(time - start, len);
                default: return Mathf.Clamp(time, start, start + len);
            }
        }
    }
}

namespace UnityEngine
{

    public sealed class AnimationEvent
    {
        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public string functionName { get; set; } = "";
        public float time { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }


    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal float m_Normalized, m_Length;
        public bool IsName(string name) => Animator.StringToHash(name) == m_Hash;
        public float normalizedTime => m_Normalized;
    }

    /// <summary>Animator holder: a played state counts its normalized time up by the
    /// frame time over its clip length (1 s without a clip), and nothing moves.</summary>
    public sealed class Animator : Behaviour
    {
        int m_State;
        float m_StateStart;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public static int StringToHash(string name)
        {
            unchecked { int h = (int)2166136261; foreach (var c in name ?? "") h = (h ^ c) * 16777619; return h; }
        }
        public void Play(string stateName) => Play(StringToHash(stateName), -1, 0f);
        public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        /// <summary>
        /// The layer is ignored here: one state is kept for all layers, unlike Unity, which plays
        /// the state on the given layer.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_State = stateNameHash;
            m_StateStart = Time.time - (float.IsInfinity(normalizedTime) ? 0f : normalizedTime * ClipLength(stateNameHash));
        }
        /// <summary>
        /// The duration and normalizedTransitionTime are ignored, so the new state starts at once
        /// with no blend, unlike Unity, which blends over the duration.
        /// </summary>
        public void CrossFade(string stateName, float duration, int layer, float normalizedTimeOffset, float normalizedTransitionTime) => Play(stateName, layer, normalizedTimeOffset);
        float ClipLength(int hash)
        {
            if (runtimeAnimatorController != null) foreach (var c in runtimeAnimatorController.animationClips) if (c != null && StringToHash(c.name) == hash) return Math.Max(0.0001f, c.length);
            return 1f;
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var len = ClipLength(m_State);
            return new AnimatorStateInfo { m_Hash = m_State, m_Length = len, m_Normalized = (Time.time - m_StateStart) * speed / len };
        }
        /// <summary>
        /// Only forgets the played state here, so the next state info reports hash 0; nothing bound
        /// by the animator is reset or rebuilt as in Unity.
        /// </summary>
        public void Rebind() { m_State = 0; }
        /// <summary>
        /// Does nothing in this stub; Unity's Animator.Update advances the animator by deltaTime,
        /// whereas here state time follows Time.time alone.
        /// </summary>
        public void Update(float deltaTime) { }
    }
}
