/*
 * Sends a staff actor to the trash container bound to it, plays an interaction animation there for
 * a timed duration, then cleans the container and unbinds it. OnEnter ends the step at once with
 * an error when no container is bound. Otherwise OnUpdate moves from Move to Interact on arrival
 * and reports Finish once the timer passes the duration.
 */
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using UnityEngine;

namespace Peldatia.Game
{
    public class EntityAction_InteractCleanTrash : EntityAction
    {
        private Vector3 _movePos;
        float _timer = 0f;
        float _interactTime = 0f;
        
        protected override void OnEnter(int param)
        {
            _timer = 0;
            TrashContainer trashContainer = (Actor as EntityStaff).trashContainer;
            // With no container the step ends before any move is issued, and EActionCode is left
            // unchanged.
            if (trashContainer == null)
            {
                EAction = eAction.End;
                ULogger.Error(1, "员工身上没有绑定垃圾");
                return;
            }

            EAction = eAction.Move;
            _movePos = trashContainer.pos;
            // The container position is captured once, so arrival is judged against where the
            // container was at entry.
            Actor.MoveTo(_movePos, MoveType.Walk, EventStepConfig.moveAct);
        }

        public override eActionCode OnUpdate(float dt)
        {
            switch (EAction)
            {
                case eAction.Move:
                    // On arrival movement is locked, the duration is fixed and the interaction
                    // animation group starts.
                    if (Actor.CheckReach(EventStepConfig.go_way, _movePos))
                    {
                        Actor.SetMoveEnable(false);
                        EAction = eAction.Interact;
                        _interactTime = GetInteractTime();
                        Actor.PlayAniGroup(EventStepConfig.interactMove);
                    }

                    break;
                case eAction.Interact:
                    _timer += dt;
                    if (EventStepConfig.bar_on == 1)
                    {
                        Actor.RefreshBubbleProgress(_interactTime, _timer);
                    }

                    // Finish is reported whatever the product is. Only a CleanTrash product cleans
                    // the container and clears the staff's binding; any other product just logs an
                    // error.
                    if (_timer > _interactTime)
                    {
                        Actor.ShowBubbleProgress(false);
                        EActionCode = eActionCode.Finish;
                        if (EventStepConfig.product == eProduct.CleanTrash)
                        {
                            EntityStaff entityStaff = (Actor as EntityStaff);
                            entityStaff.trashContainer.CleanTrash();
                            entityStaff.trashContainer = null;
                        }
                        else
                        {
                            ULogger.Error(1, $"不支持的交互结果类型 ,步骤id {EventStepConfig.id}");
                        }
                    }

                    break;
            }

            return base.OnUpdate(dt);
        }

        protected override void OnExit()
        {
            base.OnExit();
        }
    }
}
