using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    /// <summary>
    /// An NPC's state machine. It runs one state at a time, made from the tEvent row of the state
    /// and the NPC's character type, and tells the NPC of each start, finish, kill and exit.
    /// </summary>
    public class StateMachine
    {
        private readonly EntityNPC _owner;
        /// <summary>
        /// The current state has ended and waits for the next ChangeState (or Destroy) to leave it.
        /// </summary>
        private bool _finished;
        private bool _pause;

        public BaseState CurrentState { get; private set; }

        public eState eCurrentState => CurrentState == null ? eState.None : CurrentState.CurState;

        public StateMachine(EntityNPC owner)
        {
            _owner = owner;
        }

        public void Start(eState state)
        {
            ChangeState(state, true);
        }

        /// <summary>
        /// Unless forced, a running state stays when it cannot be left now or the new state's
        /// priority is below its own; an interrupted state is killed before it exits. A finished
        /// state always gives way.
        /// </summary>
        public bool ChangeState(eState state, bool force = false)
        {
            var tEvent = _owner.GetEventByState(state);
            if (CurrentState != null)
            {
                if (!_finished)
                {
                    if (!force && (!CurrentState.CanExit(_owner) || tEvent.ePriority < CurrentState.TEvent.ePriority))
                    {
                        return false;
                    }
                    _owner.OnStateKill(CurrentState.CurState);
                }
                ExitCurrent();
            }

            _owner.PrepareToNewState(state);
            _finished = false;
            CurrentState = new StepState();
            CurrentState.Init(tEvent, _owner);
            CurrentState.Pause(_pause);
            CurrentState.OnEnter(_owner);
            _owner.OnStateStart(state);
            return true;
        }

        /// <summary>
        /// When the state ends, the NPC hears of it with the end code and picks the next state.
        /// </summary>
        public void Update(float dt)
        {
            if (CurrentState == null || _finished)
            {
                return;
            }
            var code = CurrentState.OnUpdate(_owner, dt);
            if (code == eStateCode.Running || code == eStateCode.Pause)
            {
                return;
            }
            _finished = true;
            _owner.OnStateFinish(CurrentState.CurState, code);
        }

        public void Pause(bool pause)
        {
            _pause = pause;
            CurrentState?.Pause(pause);
        }

        public void ExitCrazy()
        {
            CurrentState?.ExitCrazy();
        }

        public string GetActionString()
        {
            return CurrentState == null ? string.Empty : CurrentState.ToString();
        }

        /// <summary>
        /// Ends the current state quietly when the NPC is freed: its step is let go, but the NPC,
        /// which is going away, hears nothing.
        /// </summary>
        public void Destroy()
        {
            if (CurrentState == null)
            {
                return;
            }
            CurrentState.OnExit(_owner);
            CurrentState.Free();
            CurrentState = null;
        }

        private void ExitCurrent()
        {
            CurrentState.OnExit(_owner);
            _owner.OnStateExit(CurrentState.CurState);
            CurrentState.Free();
            CurrentState = null;
        }
    }

    /// <summary>
    /// A state that plays its tEvent's steps: one EntityAction per step id, in order. After the
    /// last step a Loop state starts over, a LoopAndFirst state starts over from the second step
    /// (the first runs once) and any other state finishes. A failed or interrupted step ends the
    /// state with that code; a state with no steps lasts until it is changed.
    /// </summary>
    public class StepState : BaseState
    {
        private EntityAction _action;

        public override void OnEnter(EntityNPC entity)
        {
            StepIndex = 0;
            StartStep();
        }

        private void StartStep()
        {
            if (TEvent.step == null || StepIndex >= TEvent.step.Length)
            {
                return;
            }
            _action = CreatAction(TEvent.step[StepIndex]);
            _action.Enter();
        }

        public override eStateCode OnUpdate(EntityNPC entity, float dt)
        {
            if (isPuase || _action == null)
            {
                return eStateCode.Running;
            }
            switch (_action.OnUpdate(dt))
            {
                case eActionCode.Finish:
                    break;
                case eActionCode.Failure:
                    return eStateCode.Failure;
                case eActionCode.Interrupt:
                    return eStateCode.Interrupt;
                default:
                    return eStateCode.Running;
            }

            // A later step with the StateContextRoom takeway goes to the first room a step used.
            if (ContextRoom == null && _action.EventStepConfig.room_type != eRoomType.None)
            {
                ContextRoom = _action.Room;
            }
            FreeAction();
            StepIndex++;
            if (StepIndex >= TEvent.step.Length)
            {
                if (TEvent.loop == eLoopType.Loop)
                {
                    StepIndex = 0;
                }
                else if (TEvent.loop == eLoopType.LoopAndFirst && TEvent.step.Length > 1)
                {
                    StepIndex = 1;
                }
                else
                {
                    return eStateCode.Finish;
                }
            }
            StartStep();
            return eStateCode.Running;
        }

        public override void OnExit(EntityNPC entity)
        {
            FreeAction();
        }

        private void FreeAction()
        {
            if (_action != null)
            {
                _action.Free();
                _action = null;
            }
        }

        /// <summary>
        /// A message ends the step that waits for one: an interaction waiting for its end
        /// condition, a looping animation, or a move that waits at its end.
        /// </summary>
        public override void HandleMsg(eMsgCode msgCode)
        {
            switch (_action)
            {
                case EntityAction_Interact interact when interact.EAction == eAction.CheckEndCondition:
                    interact.EndStep();
                    break;
                case EntityAction_PlayAni playAni:
                    playAni.EndStep();
                    break;
                case EntityAction_ToPos toPos when toPos.EAction == eAction.Wait:
                    toPos.EndStep();
                    break;
            }
        }

        public override void ExitCrazy()
        {
            _action?.OnExitCrazy();
        }

        public override string ToString()
        {
            return $"{CurState} {StepIndex} {_action?.GetType().Name}";
        }
    }
}
