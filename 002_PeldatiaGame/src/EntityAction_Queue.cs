using Peldatia.Game.Tables;
using UnityEngine;

namespace Peldatia.Game
{
    /// <summary>
    /// 排队: joins the queue of the step's room (line_way 1 the bezier line, otherwise the idle
    /// points), walks to its spot queuingInterval apart and moves up as the queue changes. At the
    /// front it leaves the queue and finishes once the furniture of the next step (or of this one,
    /// if last) has a free point for it; a wait_way above 0 gives up after that many seconds.
    /// </summary>
    public class EntityAction_Queue : EntityAction
    {
        private EntityQueue _queue;
        private int _index;
        private Vector3 _targetPos;
        private float _waitTime;

        protected override void OnEnter(int param)
        {
            _waitTime = 0;
            _queue = Room?.GetQueue(EventStepConfig.line_way);
            if (_queue == null)
            {
                EAction = eAction.End;
                EActionCode = eActionCode.Failure;
                return;
            }
            _index = _queue.Enqueue(Actor);
            EventEmitter.Register(typeof(QueueIndexChangeEvent), OnQueueIndexChange);
            MoveToSpot();
        }

        private void MoveToSpot()
        {
            _targetPos = _queue.GetPosition(_index, EventStepConfig.queuingInterval);
            EAction = eAction.Move;
            Actor.MoveTo(_targetPos, EventStepConfig.go_way, EventStepConfig.moveAct);
        }

        private void OnQueueIndexChange(Event @event)
        {
            if (((QueueIndexChangeEvent)@event).entityQueue != _queue)
            {
                return;
            }
            var index = _queue.GetIndex(Actor);
            if (index >= 0 && index != _index)
            {
                _index = index;
                MoveToSpot();
            }
        }

        public override eActionCode OnUpdate(float dt)
        {
            if (_queue == null)
            {
                return EActionCode;
            }
            if (EAction == eAction.Move && Actor.CheckReach(EventStepConfig.go_way, _targetPos))
            {
                EAction = eAction.Wait;
                Actor.SetMoveEnable(false);
                Actor.PlayAniSelecter(EventStepConfig.wait_act);
            }
            if (_index == 0 && CheckFurInteractCondition(NextStepConfig()))
            {
                LeaveQueue();
                EAction = eAction.End;
                EActionCode = eActionCode.Finish;
                return EActionCode;
            }
            _waitTime += dt;
            if (EventStepConfig.wait_way > 0 && _waitTime > EventStepConfig.wait_way)
            {
                LeaveQueue();
                EAction = eAction.End;
                EActionCode = eActionCode.Failure;
            }
            return EActionCode;
        }

        private tEventStep NextStepConfig()
        {
            var steps = EventConfig.step;
            return State.StepIndex + 1 < steps.Length ? Table<tEventStep>.FindItemByID(steps[State.StepIndex + 1]) : EventStepConfig;
        }

        private void LeaveQueue()
        {
            if (_queue != null)
            {
                EventEmitter.Unregister(typeof(QueueIndexChangeEvent), OnQueueIndexChange);
                _queue.Dequeue(Actor);
                _queue = null;
            }
        }

        protected override void OnExit()
        {
            LeaveQueue();
            base.OnExit();
        }
    }
}
