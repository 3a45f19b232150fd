/*
 * Plays the step's interaction animation group on an actor that cannot move, replaying it each
 * time its returned length elapses, and can spawn an effect at the actor. A Once step reports
 * Finish after interactTime and runs the configured end handler. Other loop types keep returning
 * Running until EndStep sets Finish. OnExit frees the effect.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    /// <summary>
    /// 播动画动作
    /// </summary>
    public class EntityAction_PlayAni : EntityAction
    {
        private float _timer;
        private float _aniTime;
        private float _aniTimer;
        private Effect _effect;

        protected override void OnEnter(int param)
        {
            Actor.SetMoveEnable(false);
            EActionCode = eActionCode.Running;
            // PlayAniGroup returns the group's length, which OnUpdate uses as the replay interval.
            _aniTime = Actor.PlayAniGroup(EventStepConfig.interactMove);
            _timer = 0f;
            if (EventStepConfig.effect != 0)
            {
                // The effect may load after the actor is gone, in which case it is freed at once.
                // Otherwise it is stored for OnExit to free and placed at the actor's position and
                // rotation.
                EffectT.CreateEffect(EventStepConfig.effect, 0, LoaderMgr.Priority.EFFECT, true, false, false, false, (e) =>
                {
                    if (Actor != null)
                    {
                        _effect = e;
                        e.transform.position = Actor.GameObject.transform.position;
                        e.transform.rotation = Actor.GameObject.transform.rotation;
                    }
                    else
                    {
                        e.Free();
                    }
                });
            }
        }

        public override eActionCode OnUpdate(float dt)
        {
            // _aniTimer drives replays separately from _timer. For example, a group length of 1.5
            // and interactTime 4 replay at 1.5 and 3.0 and finish at 4.
            _aniTimer += dt;
            if (_aniTimer >= _aniTime)
            {
                _aniTimer = 0;
                _aniTime = Actor.PlayAniGroup(EventStepConfig.interactMove);
            }

            if (EventStepConfig.loop == eLoopType.Once)
            {
                _timer += dt;
                if (_timer >= EventStepConfig.interactTime)
                {
                    EActionCode = eActionCode.Finish;
                    switch (EventStepConfig.onReachEnd)
                    {
                        case eOnReachEnd.None:
                            break;
                        case eOnReachEnd.CheckPatient:
                            break;
                        // SendMsg treats the actor as an EntityStaff and passes the step code to
                        // the prison it is attached to.
                        case eOnReachEnd.SendMsg:
                            ((EntityStaff)Actor).SendMsgToAttachPrison(EventStepConfig.code);
                            break;
                        default:
                            ULogger.Error(1, "未实现的结束处理事件逻辑");
                            break;
                    }
                }
            }

            // The current EActionCode is returned directly, without base.OnUpdate.
            return EActionCode;
        }

        public void EndStep()
        {
            EAction = eAction.End;
            EActionCode = eActionCode.Finish;
        }

        protected override void OnExit()
        {
            if (_effect != null)
            {
                _effect.Free();
                _effect = null;
            }

            base.OnExit();
        }
    }
}
