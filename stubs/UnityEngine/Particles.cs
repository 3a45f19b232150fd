// Stands in for UnityEngine.ParticleSystem (and its modules, Particle, ParticleSystemTriggerEventType):
// a plain holder; play state and settings are kept, no particle is ever emitted.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemTriggerEventType { Inside, Outside, Enter, Exit }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }


    public sealed class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        bool m_Playing, m_Paused, m_Emitting;
        float m_StartTime;
        internal MainModuleData m_Main = new MainModuleData();
        internal readonly List<Component> m_TriggerColliders = new List<Component>();

        internal sealed class MainModuleData
        {
            public float duration = 5f, simulationSpeed = 1f, startDelayMultiplier, startLifetimeMultiplier = 5f, startSpeedMultiplier = 5f, startSizeMultiplier = 1f, startRotationMultiplier, gravityModifierMultiplier;
            public bool loop = true, playOnAwake = true, prewarm, useUnscaledTime;
        }

        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curve { get; set; }
            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; this.constant = constant; constantMin = constantMax = constant; curveMultiplier = 1; curve = null; }
            public MinMaxCurve(float min, float max) : this(min) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            public float Evaluate(float time) => mode == ParticleSystemCurveMode.Curve && curve != null ? curve.Evaluate(time) * curveMultiplier : constant;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Gradient gradient { get; set; }
            public MinMaxGradient(Color color) { this.color = colorMin = colorMax = color; gradient = null; }
            public MinMaxGradient(Color min, Color max) { color = max; colorMin = min; colorMax = max; gradient = null; }
            public Color Evaluate(float time) => gradient != null ? gradient.Evaluate(time) : color;
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            internal MainModuleData d;
            public float duration { get => d.duration; set => d.duration = value; }
            public bool loop { get => d.loop; set => d.loop = value; }
            public bool playOnAwake { get => d.playOnAwake; set => d.playOnAwake = value; }
            public bool prewarm { get => d.prewarm; set => d.prewarm = value; }
            public float simulationSpeed { get => d.simulationSpeed; set => d.simulationSpeed = value; }
            public bool useUnscaledTime { get => d.useUnscaledTime; set => d.useUnscaledTime = value; }
            public float startLifetimeMultiplier { get => d.startLifetimeMultiplier; set => d.startLifetimeMultiplier = value; }
            public float startSpeedMultiplier { get => d.startSpeedMultiplier; set => d.startSpeedMultiplier = value; }
            public float startSizeMultiplier { get => d.startSizeMultiplier; set => d.startSizeMultiplier = value; }
            public float startDelayMultiplier { get => d.startDelayMultiplier; set => d.startDelayMultiplier = value; }
        }
        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public bool enabled { get => ps.m_Emitting; set => ps.m_Emitting = value; }
        }
        public struct TriggerModule
        {
            internal ParticleSystem ps;
            public bool enabled { get; set; }
            public void SetCollider(int index, Component collider)
            {
                var l = ps.m_TriggerColliders; while (l.Count <= index) l.Add(null); l[index] = collider;
            }
        }
        public struct TextureSheetAnimationModule
        {
            internal ParticleSystem ps;
            public bool enabled { get; set; }
            public int spriteCount => 0;
            public void SetSprite(int index, Sprite sprite) { }
            public Sprite GetSprite(int index) => null;
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float rotation { get; set; }
        }

        public MainModule main => new MainModule { d = m_Main };
        public EmissionModule emission => new EmissionModule { ps = this };
        public TriggerModule trigger => new TriggerModule { ps = this };
        public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule { ps = this };
        public bool isPlaying => m_Playing && !m_Paused && (m_Main.loop || Time.time - m_StartTime < m_Main.duration);
        public float time { get => m_Playing ? Time.time - m_StartTime : 0f; set { m_StartTime = Time.time - value; } }
        public float totalTime => time;

        IEnumerable<ParticleSystem> Tree(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Tree(withChildren)) { if (!p.m_Playing || !p.m_Paused) p.m_StartTime = Time.time; p.m_Playing = true; p.m_Paused = false; p.m_Emitting = true; } }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { foreach (var p in Tree(withChildren)) { p.m_Playing = false; p.m_Paused = false; p.m_Emitting = false; } }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (var p in Tree(withChildren)) p.m_Paused = true; }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren) { foreach (var p in Tree(withChildren)) if (p.isPlaying) return true; return false; }
        public int GetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> particles) { particles.Clear(); return 0; }
    }
}
