// Stands in for Unity's animation types: AnimationCurve and Keyframe (real curve evaluation), WrapMode.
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
        public Keyframe(float time, float value) : this(time, value, 0, 0) { }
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
        public int length => m_Keys.Count;
        public Keyframe this[int index] => m_Keys[index];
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
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            var s = timeEnd == timeStart ? 0 : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, s), new Keyframe(timeEnd, valueEnd, s, 0));
        }
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart, 0, 0), new Keyframe(timeEnd, valueEnd, 0, 0));
    }
}

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class AnimationEvent
    {
        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public string functionName { get; set; } = "";
        public float time { get; set; }
    }

    public class Motion : Object { }
    public sealed class AnimationClip : Motion
    {
        AnimationEvent[] m_Events = new AnimationEvent[0];
        public AnimationClip() { }
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public bool legacy { get; set; }
        public AnimationEvent[] events { get => (AnimationEvent[])m_Events.Clone(); set => m_Events = value ?? new AnimationEvent[0]; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }


    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal float m_Normalized, m_Length;
        internal bool m_Loop;
        public bool IsName(string name) => Animator.StringToHash(name) == m_Hash;
        public float normalizedTime => m_Normalized;
        public float length => m_Length;
        public float speed => 1f;
        public bool loop => m_Loop;
    }

    /// <summary>Animator holder: parameters are kept; a played state counts its normalized time up by the
    /// frame time over its clip length (1 s without a clip), and nothing moves.</summary>
    public sealed class Animator : Behaviour
    {
        readonly System.Collections.Generic.Dictionary<int, object> m_Params = new System.Collections.Generic.Dictionary<int, object>();
        int m_State;
        float m_StateStart;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public float speed { get; set; } = 1f;
        public static int StringToHash(string name)
        {
            unchecked { int h = (int)2166136261; foreach (var c in name ?? "") h = (h ^ c) * 16777619; return h; }
        }
        public void SetFloat(string name, float v) => m_Params[StringToHash(name)] = v;
        public void SetFloat(int id, float v) => m_Params[id] = v;
        public void SetFloat(string name, float v, float dampTime, float deltaTime) => SetFloat(name, v);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_Params.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public void Play(string stateName) => Play(StringToHash(stateName), -1, 0f);
        public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_State = stateNameHash;
            m_StateStart = Time.time - (float.IsInfinity(normalizedTime) ? 0f : normalizedTime * ClipLength(stateNameHash));
        }
        public void CrossFade(string stateName, float duration) => Play(stateName);
        public void CrossFade(string stateName, float duration, int layer) => Play(stateName, layer);
        public void CrossFade(string stateName, float duration, int layer, float normalizedTime) => Play(stateName, layer, normalizedTime);
        public void CrossFade(string stateName, float duration, int layer, float normalizedTimeOffset, float normalizedTransitionTime) => Play(stateName, layer, normalizedTimeOffset);
        public void CrossFade(int hash, float duration, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(hash, layer, normalizedTime);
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
        public bool HasState(int layerIndex, int stateID) => true;
        public void Rebind() { m_Params.Clear(); m_State = 0; }
        public void Update(float deltaTime) { }
    }
    public sealed class Avatar : Object { }

    public sealed class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float speed { get; set; } = 1f;
        public float length => clip != null ? clip.length : 0f;
        public bool enabled { get; set; }
        public float weight { get; set; } = 1f;
    }

    /// <summary>Legacy Animation holder: clips by name; playing finishes at once (nothing moves).</summary>
    public sealed class Animation : Behaviour, System.Collections.IEnumerable
    {
        readonly System.Collections.Generic.Dictionary<string, AnimationState> m_States = new System.Collections.Generic.Dictionary<string, AnimationState>();
        public AnimationClip clip { get; set; }
        public bool isPlaying => false;
        public AnimationState this[string name] => m_States.TryGetValue(name, out var s) ? s : null;
        public bool Play() => clip != null;
        public bool Play(PlayMode mode) => Play();
        public bool Play(string animation) => m_States.ContainsKey(animation);
        public bool Play(string animation, PlayMode mode) => Play(animation);
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) { }
        public void Stop() { }
        public void Stop(string name) { }
        public bool IsPlaying(string name) => false;
        public void Rewind() { }
        public void Rewind(string name) { }
        public System.Collections.IEnumerator GetEnumerator() => m_States.Values.GetEnumerator();
    }
}
