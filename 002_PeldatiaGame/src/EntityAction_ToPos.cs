using UnityEngine;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    /// <summary>
    /// 移动到目标点: walks the actor to the step's target with the step's move type and move
    /// animation. A character target is followed while it moves. On arrival the actor turns to the
    /// point's facing when faceTo is 1, and the step ends as onReachEnd says; WaitMsg waits there
    /// until the state hands on a message (EndStep).
    /// </summary>
    public class EntityAction_ToPos : EntityAction
    {
        private Vector3 _targetPos;
        private Vector3 _targetForward;

        protected override void OnEnter(int param)
        {
            _targetPos = GetTargetPos(out bool suc, out _targetForward);
            if (!suc)
            {
                EAction = eAction.End;
                EActionCode = eActionCode.Failure;
                return;
            }
            EAction = eAction.Move;
            Actor.MoveTo(_targetPos, EventStepConfig.go_way, EventStepConfig.moveAct);
        }

        public override eActionCode OnUpdate(float dt)
        {
            if (EAction != eAction.Move)
            {
                return EActionCode;
            }
            if (EventStepConfig.target_type == eTargetType.Character || EventStepConfig.target_type == eTargetType.FollowPatient)
            {
                var pos = GetTargetPos(out _, out _);
                if (pos != _targetPos)
                {
                    _targetPos = pos;
                    Actor.ChangeMovePos(pos);
                }
            }
            if (Actor.CheckReach(EventStepConfig.go_way, _targetPos))
            {
                Actor.SetMoveEnable(false);
                if (EventStepConfig.faceTo == 1)
                {
                    Actor.GameObject.transform.LookAt(_targetPos + _targetForward, Vector3.up);
                }
                switch (EventStepConfig.onReachEnd)
                {
                    case eOnReachEnd.SendMsg:
                        ((EntityStaff)Actor).SendMsgToAttachPrison(EventStepConfig.code);
                        break;
                    case eOnReachEnd.WaitMsg:
                        EAction = eAction.Wait;
                        return EActionCode;
                }
                EndStep();
            }
            return EActionCode;
        }

        public void EndStep()
        {
            EAction = eAction.End;
            EActionCode = eActionCode.Finish;
        }
    }
}
