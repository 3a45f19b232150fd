/*
 * Abstract base for one NPC state tied to a single event record. Init stores the event and NPC and
 * then calls the OnInit hook. Subclasses override OnEnter, OnUpdate, OnExit and HandleMsg. Free
 * runs OnFree before it drops the NPC, room and event references.
 */
using UnityEngine;
using Peldatia.Framework;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    public abstract class BaseState
    {
        protected EntityNPC entityNPC;
        protected bool isPuase;
        public int StepIndex
        {
            get;
            protected set;
        }
        public tEvent TEvent { get; private set; }
        public EntityRoom ContextRoom { get; set; }
        /// <summary>
        /// Call this before CurState or CreatAction is used, because both read TEvent, which is
        /// null until Init runs and null again after Free.
        /// </summary>
        public void Init(tEvent @event, EntityNPC entityNPC)
        {
            this.TEvent = @event;
            this.entityNPC = entityNPC;
            OnInit();
        }
        public eState CurState
        {
            get { return TEvent.eState; }
        }
        public virtual void OnInit()
        {
        }
        public virtual void OnEnter(EntityNPC entity)
        {
        }
        public virtual void OnExit(EntityNPC entity)
        {
        }
        public virtual bool CanExit(EntityNPC entity)
        {
            return true;
        }
        public virtual void Pause(bool pause)
        {
            isPuase = pause;
        }
        /// <summary>
        /// OnFree runs first, so a subclass can still reach the NPC, room and event while it cleans
        /// up.
        /// </summary>
        public void Free()
        {
            OnFree();
            entityNPC = null;
            ContextRoom = null;
            TEvent = null;
        }
        protected virtual void OnFree()
        {

        }
        /// <summary>
        /// The default reports Running forever, so a subclass that does not override this never
        /// finishes by itself.
        /// </summary>
        public virtual eStateCode OnUpdate(EntityNPC entity, float dt)
        {
            return eStateCode.Running;
        }
        /// <summary>
        /// Uses the NPC and event stored by Init, not the entity passed to OnEnter or OnUpdate.
        /// </summary>
        protected EntityAction CreatAction(uint actionStepId)
        {
            return EntityAction.Alloc(actionStepId,entityNPC,TEvent,this);
        }
        public virtual void HandleMsg(eMsgCode msgCode)
        {

        }

        /// <summary>
        /// 中途被切换的时候，结束当前站立动作下的所有表情的等待状态。等待动作表现的完成，会进入自定义的站立状态，从而影响下一个例行任务的执行。
        /// </summary>
        public virtual void ExitCrazy()
        {
        }
    }

}
