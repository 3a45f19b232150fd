// Stands in for UnityEngine.ParticleSystem (and its modules, Particle, ParticleSystemTriggerEventType):
// a plain holder; play state and settings are kept, no particle is ever emitted.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemTriggerEventType { Inside, Outside, Enter, Exit }

    public sealed class ParticleSystemRenderer : Renderer { }

    public sealed class ParticleSystem : Component
    {
        bool m_Playing;
        float m_StartTime;
        internal MainModuleData m_Main = new MainModuleData();
        internal readonly List<Component> m_TriggerColliders = new List<Component>();

        internal sealed class MainModuleData
        {
            public float duration = 5f;
            public bool loop = true;
        }

        public struct MainModule
        {
            internal MainModuleData d;
            public float duration { get => d.duration; set => d.duration = value; }
        }
        public struct TriggerModule
        {
            internal ParticleSystem ps;
            public void SetCollider(int index, Component collider)
            {
                var l = ps.m_TriggerColliders; while (l.Count <= index) l.Add(null); l[index] = collider;
            }
        }
        public struct TextureSheetAnimationModule
        {
            internal ParticleSystem ps;
            /// <summary>
            /// Ignores its arguments here; Unity stores the sprite at that index.
            /// </summary>
            public void SetSprite(int index, Sprite sprite) { }
        }

        public struct Particle { }

        public MainModule main => new MainModule { d = m_Main };
        public TriggerModule trigger => new TriggerModule { ps = this };
        public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule { ps = this };
        public bool isPlaying => m_Playing && (m_Main.loop || Time.time - m_StartTime < m_Main.duration);
        public float time { get => m_Playing ? Time.time - m_StartTime : 0f; set { m_StartTime = Time.time - value; } }

        IEnumerable<ParticleSystem> Tree(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Tree(withChildren)) { if (!p.m_Playing) p.m_StartTime = Time.time; p.m_Playing = true; } }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { foreach (var p in Tree(withChildren)) p.m_Playing = false; }
        /// <summary>
        /// Clears the list and returns 0 in this stub; Unity fills it with the particles in that
        /// trigger state and returns their count.
        /// </summary>
        public int GetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> particles) { particles.Clear(); return 0; }
    }
}
