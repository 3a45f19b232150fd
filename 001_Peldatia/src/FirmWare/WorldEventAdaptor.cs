using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.FirmWare
{
    public class WorldEventAdaptor : MonoAdaptor
    {
        public uint ObjectId;
        public uint SecondId;
        #region Event
        Action<WorldEventAdaptor, Collision> m_OnCollisionEnter;
        Action<WorldEventAdaptor, Collision> m_OnCollisionExit;
        Action<WorldEventAdaptor, Collision> m_OnCollisionStay;
        Action<WorldEventAdaptor, Collider> m_OnTriggerEnter;
        Action<WorldEventAdaptor, Collider> m_OnTriggerExit;
        Action<WorldEventAdaptor, Collider> m_OnTriggerStay;
        Action<WorldEventAdaptor> m_OnMouseDown;
        Action<WorldEventAdaptor> m_OnMouseDrag;
        Action<WorldEventAdaptor> m_OnMouseEnter;
        Action<WorldEventAdaptor> m_OnMouseUp;
        Action<WorldEventAdaptor> m_OnMouseOver;
        Action<WorldEventAdaptor> m_OnMouseExit;
        Action<WorldEventAdaptor, AnimationEvent> m_OnAnimationEvent;
        Action<WorldEventAdaptor, List<ParticleSystem.Particle>> m_OnParticleTriggerEnter;
        Action<WorldEventAdaptor, List<ParticleSystem.Particle>> m_OnParticleTriggerExit;
        Action<WorldEventAdaptor, string> m_OnSdkCall;
        #endregion
        ParticleSystem m_ParticleSystem;

        public event Action<WorldEventAdaptor, Collision> onCollisionEnter
        {
            add => m_OnCollisionEnter += value;
            remove => m_OnCollisionEnter -= value;
        }
        public event Action<WorldEventAdaptor, Collision> onCollisionExit
        {
            add => m_OnCollisionExit += value;
            remove => m_OnCollisionExit -= value;
        }
        public event Action<WorldEventAdaptor, Collision> onCollisionStay
        {
            add => m_OnCollisionStay += value;
            remove => m_OnCollisionStay -= value;
        }
        public event Action<WorldEventAdaptor, Collider> onTriggerEnter
        {
            add => m_OnTriggerEnter += value;
            remove => m_OnTriggerEnter -= value;
        }
        public event Action<WorldEventAdaptor, Collider> onTriggerExit
        {
            add => m_OnTriggerExit += value;
            remove => m_OnTriggerExit -= value;
        }
        public event Action<WorldEventAdaptor, Collider> onTriggerStay
        {
            add => m_OnTriggerStay += value;
            remove => m_OnTriggerStay -= value;
        }
        public event Action<WorldEventAdaptor> onMouseDown
        {
            add => m_OnMouseDown += value;
            remove => m_OnMouseDown -= value;
        }
        public event Action<WorldEventAdaptor> onMouseDrag
        {
            add => m_OnMouseDrag += value;
            remove => m_OnMouseDrag -= value;
        }
        public event Action<WorldEventAdaptor> onMouseEnter
        {
            add => m_OnMouseEnter += value;
            remove => m_OnMouseEnter -= value;
        }
        public event Action<WorldEventAdaptor> onMouseUp
        {
            add => m_OnMouseUp += value;
            remove => m_OnMouseUp -= value;
        }
        public event Action<WorldEventAdaptor> onMouseOver
        {
            add => m_OnMouseOver += value;
            remove => m_OnMouseOver -= value;
        }
        public event Action<WorldEventAdaptor> onMouseExit
        {
            add => m_OnMouseExit += value;
            remove => m_OnMouseExit -= value;
        }
        public event Action<WorldEventAdaptor, AnimationEvent> onAnimationEvent
        {
            add => m_OnAnimationEvent += value;
            remove => m_OnAnimationEvent -= value;
        }
        public event Action<WorldEventAdaptor, List<ParticleSystem.Particle>> onParticleTriggerEnter
        {
            add => m_OnParticleTriggerEnter += value;
            remove => m_OnParticleTriggerEnter -= value;
        }
        public event Action<WorldEventAdaptor, List<ParticleSystem.Particle>> onParticleTriggerExit
        {
            add => m_OnParticleTriggerExit += value;
            remove => m_OnParticleTriggerExit -= value;
        }
        public event Action<WorldEventAdaptor, string> onSdkCall
        {
            add => m_OnSdkCall += value;
            remove => m_OnSdkCall -= value;
        }
        #region SDKCall
        public void SDKCall(string json)
        {
            m_OnSdkCall?.Invoke(this, json);
        }
        #endregion
        #region EventReceiver
        public void OnCollisionEnter(Collision collision)
        {
            m_OnCollisionEnter?.Invoke(this, collision);
        }
        public void OnCollisionExit(Collision collision)
        {
            m_OnCollisionExit?.Invoke(this, collision);
        }
        public void OnCollisionStay(Collision collision)
        {
            m_OnCollisionStay?.Invoke(this, collision);
        }
        public void OnTriggerEnter(Collider other)
        {
            m_OnTriggerEnter?.Invoke(this, other);
        }
        public void OnTriggerExit(Collider other)
        {
            m_OnTriggerExit?.Invoke(this, other);
        }
        public void OnTriggerStay(Collider other)
        {
            m_OnTriggerStay?.Invoke(this, other);
        }
        public void OnMouseDown()
        {
            m_OnMouseDown?.Invoke(this);
        }
        public void OnMouseDrag()
        {
            m_OnMouseDrag?.Invoke(this);
        }
        public void OnMouseUp()
        {
            m_OnMouseUp?.Invoke(this);
        }
        public void OnMouseEnter()
        {
            m_OnMouseEnter?.Invoke(this);
        }
        public void OnMouseExit()
        {
            m_OnMouseExit?.Invoke(this);
        }
        public void OnMouseOver()
        {
            m_OnMouseOver?.Invoke(this);
        }
        public void OnAnimationEvent(AnimationEvent ev)
        {
            m_OnAnimationEvent?.Invoke(this, ev);
        }
        ParticleSystem ParticleSystem
        {
            get { return m_ParticleSystem ?? (m_ParticleSystem = GetComponent<ParticleSystem>()); }
            set { m_ParticleSystem = value; }
        }
        public void OnParticleTrigger()
        {
            List<ParticleSystem.Particle> particles = new List<ParticleSystem.Particle>();
            int enterCount = ParticleSystem.GetTriggerParticles(ParticleSystemTriggerEventType.Enter, particles);
            if (enterCount > 0)
            {
                m_OnParticleTriggerEnter?.Invoke(this, particles);
            }

            int exitCount = ParticleSystem.GetTriggerParticles(ParticleSystemTriggerEventType.Exit, particles);
            if (exitCount > 0)
            {
                m_OnParticleTriggerExit?.Invoke(this, particles);
            }
        }
        #endregion
        #region AutoClear
        public override void ClearEvent()
        {
            m_OnCollisionEnter = null;
            m_OnCollisionExit = null;
            m_OnCollisionStay = null;
            m_OnTriggerEnter = null;
            m_OnTriggerExit = null;
            m_OnTriggerStay = null;
            m_OnMouseDown = null;
            m_OnMouseDrag = null;
            m_OnMouseUp = null;
            m_OnMouseEnter = null;
            m_OnMouseExit = null;
            m_OnMouseOver = null;
            m_OnAnimationEvent = null;
            m_OnParticleTriggerEnter = null;
            m_OnParticleTriggerExit = null;
#if UNITY_EDITOR
            m_OnSdkCall = null;
#endif
        }
        #endregion
        public void SetParticleTriggerCollider(int index, Collider colliderObj)
        {
            ParticleSystem.trigger.SetCollider(index, colliderObj);
        }
    }
}
