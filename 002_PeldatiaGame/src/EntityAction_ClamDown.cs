/*
 * Drives a staff member through calming the prisoner bound to it. The staff walks to that prisoner
 * while an alarm is running, and once in range it stands still and lowers the prisoner's Press
 * attribute once per second until Press reaches zero. OnEnter picks the target and copies the
 * alarm's recovery attributes into a pooled list. OnUpdate runs a Move then Interact state
 * machine, ClamDown applies the success effects, and OnExit winds down whatever is still pending.
 * _entityPrison doubles as the "still in progress" marker: success and alarm end both null it, so
 * OnExit calls EndCure(false) only when the action was cut short.
 */
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;

namespace Peldatia.Game
{
    /// <summary>
    /// NPC 去静默
    /// </summary>
    public class EntityAction_ClamDown : EntityAction
    {
        /// <summary>
        /// Last position the staff was sent to; MoveToTarget compares the prisoner's live position
        /// against it to decide when to re-path.
        /// </summary>
        Vector3 _movePos;
        EntityPrison _entityPrison;
        /// <summary>
        /// Seconds accumulated in the current state. In Move it gates the range check, and in
        /// Interact it feeds the progress bubble. It is reset to zero when Interact starts.
        /// </summary>
        float _timer;
        /// <summary>
        /// Recovery attributes taken from the alarm config, borrowed from CapacitiblePool in
        /// OnEnter and returned in OnExit.
        /// </summary>
        CapList<Attributes> _addAttributes;
        /// <summary>
        /// Expected calming duration in seconds, Press divided by recoverSpeed; used only to size
        /// the progress bubble.
        /// </summary>
        float _treatTime;
        /// <summary>
        /// Accumulator for the one-second Press ticks, kept separate from _timer so the bubble time
        /// keeps running smoothly while Press drops in whole steps.
        /// </summary>
        float _treatTimer;
        long _recoverSpeed;
        protected override void OnEnter(int param)
        {
            EActionCode = eActionCode.Running;
            EAction = eAction.Move;
            // A cast to EntityStaff is assumed here and again in OnUpdate and OnExit, so this
            // action is meant only for staff actors.
            _entityPrison = (Actor as EntityStaff).BingdingPrison;
         
            // The walk, the attribute list and the bubble are set up only while the prison has a
            // live alarm. Otherwise _addAttributes stays null, which ClamDown and OnExit both
            // check for.
            if (_entityPrison != null && _entityPrison.AlarmID != 0)
            {
                _movePos = _entityPrison.GameObject.transform.position;  
                Actor.MoveTo(_movePos, EventStepConfig.go_way, EventStepConfig.moveAct, true);
                _addAttributes = CapacitiblePool<CapList<Attributes>>.Alloc(2);
                foreach (var v in Table<tAlarm>.FindItemByID(_entityPrison.AlarmConfigID).recoverAtt)
                {
                    _addAttributes.Add(v);
                }
                Actor.ShowAlarmBubble(true);
            }
        }
        /// <summary>
        /// Returns Finish once the target is gone, otherwise the current EActionCode, which stays
        /// Running until Press is drained.
        /// </summary>
        public override eActionCode OnUpdate(float dt)
        {
            if (_entityPrison == null)
            {//结束-主目标已死亡
                return eActionCode.Finish;
            }

            switch (EAction)
            {
                case eAction.Move:  //实时检测地点
                    // The alarm ended before the staff arrived; clearing the target first keeps
                    // OnExit from calling EndCure(false) on a prisoner that was never treated.
                    if (_entityPrison.CurAlarmEvent == null)
                    {
                        _entityPrison = null;
                        return eActionCode.Finish;
                    }
                    MoveToTarget(false);
                    _timer += dt;
                    // The range test only passes after 0.3 s in Move, so an actor that starts next
                    // to the prisoner still waits briefly before interacting.
                    if (InAttackRange() && _timer >= 0.3f)
                    {  //攻击目标                     
                        _timer = 0;
                        if (EventStepConfig.faceTo == 1)
                        {
                            var p = _entityPrison.GameObject.transform.position;
                            Actor.GameObject.transform.LookAt(new Vector3(p.x, Actor.GameObject.transform.position.y, p.z), Vector3.up);
                        }

                        //尝试打断镇定过程
                        EventCollection.GuideSceneEndEvent.sceneEventType = SceneEventEndType.NurseStartClamdown;
                        EventEmitter.Emit(EventCollection.GuideSceneEndEvent);
                        // Marks the prisoner as being cured before the duration is taken, so later
                        // Press reads come from the treated state.
                        _entityPrison.ChangeToBeCure();
                        _treatTime = 0;
                        _recoverSpeed = (Actor as EntityStaff).StaffConfig.recoverSpeed;
                        var res = _entityPrison.GetProperty(Attributes.Press);
                        // Example: Press 50 with recoverSpeed 10 gives a 5 s bar, which matches
                        // five one-second ticks below.
                        _treatTime = res.current / (float)_recoverSpeed;
                        Actor.SetMoveEnable(false);
                        Actor.PlayAniGroup(EventStepConfig.interactMove);
                        EAction = eAction.Interact;
                        //头顶镇定气泡
                        Actor.ShowAlarmBubble(false);
                    }
                    break;
                case eAction.Interact:
                    // _timer was reset on entering Interact, so here it measures time spent
                    // treating.
                    _timer += dt;
                    if (EventStepConfig.bar_on == 1)
                    {
                        Actor.RefreshBubbleProgress(_treatTime, _timer);
                    }
                    _treatTimer += dt;
                    // Subtracting 1 instead of zeroing keeps leftover time, so a long frame does
                    // not lose part of a tick; at most one tick is applied per frame.
                    if (_treatTimer >= 1f)
                    {
                        _treatTimer -= 1;
                        // SetProperty is given a negative amount here and a positive top-up in
                        // ClamDown, so it is used as a change in value, not an absolute value.
                        _entityPrison.SetProperty(Attributes.Press, -_recoverSpeed);
                        var res = _entityPrison.GetProperty(Attributes.Press);
                        if (res.current <= 0)
                        {
                            Actor.ShowBubbleProgress(false);
                            EActionCode = eActionCode.Finish;
                            EventCollection.GuideSceneEndEvent.sceneEventType = SceneEventEndType.NurseEndClamdown;
                            EventEmitter.Emit(EventCollection.GuideSceneEndEvent);
                            // ClamDown clears _entityPrison, so the next OnUpdate takes the early
                            // Finish and OnExit skips EndCure(false).
                            ClamDown();
                            //取消患者 无论结果如何
                            (Actor as EntityStaff).ReleasePatient();
                        }
                    }
                    break;
                default:
                    break;
            }
            return EActionCode;
        }

        /// <summary>
        /// 根据目标 变更移动位置
        /// </summary>
        /// <param name="playAni"></param>
        void MoveToTarget(bool playAni)
        {
            // Re-paths only when the prisoner has moved more than about 0.55 units (squared
            // distance above 0.3), which avoids reissuing moves every frame.
            var curTagetPos = _entityPrison.GameObject.transform.position;
            if ((curTagetPos - _movePos).sqrMagnitude > 0.3f)
            {
                _movePos = curTagetPos;
                // Only called with false in this action, so an ongoing move is redirected through
                // ChangeMovePos instead of restarting the move animation.
                if (playAni)
                {
                    Actor.MoveTo(_movePos, EventStepConfig.go_way, EventStepConfig.moveAct, true);
                }
                else
                {
                    Actor.ChangeMovePos(_movePos);
                }
            }
        }
        /// <summary>
        /// 是否处于攻击范围
        /// </summary>
        /// <returns></returns>
        bool InAttackRange()
        {
            var curPos = _entityPrison.GameObject.transform.position;
            // Either the straight-line distance is within the actor's attack range or the pathing
            // reports the last move target as reached; both count as in range.
            if ((Actor.GameObject.transform.position - curPos).magnitude < Actor.GetAttackRange())
            {
                return true;
            }
            if (Actor.CheckReach(EventStepConfig.go_way, _movePos))
            {
                return true;
            }

            return false;
        }
        #region 成功镇定/

        /// <summary>
        /// 成功镇定
        /// </summary>
        void ClamDown()
        {
            if (_addAttributes is not null)
            {
                foreach (var i in _addAttributes)
                {
                    var t1 = _entityPrison.GetProperty(i);
                    // Each recovery attribute is topped up by its missing amount, bringing it to
                    // nTotalValue. Attributes already at or above max are left alone.
                    var s = t1.nTotalValue - t1.current;
                    if (s > 0)
                    {
                        _entityPrison.SetProperty(i, s);
                    }
                }
            }
            // Reports a successful cure and then drops the target so OnExit treats this action as
            // completed.
            _entityPrison.EndCure(true);
  
            _entityPrison = null;
        }
        #endregion
        protected override void OnExit()
        {
            // Still set only when the action ends before ClamDown ran, so the prisoner's cure is
            // closed as failed.
            if (_entityPrison != null)
            {
                _entityPrison.EndCure(false);
            }
            //取消患者
            (Actor as EntityStaff).ReleasePatient();
            Actor.ShowAlarmBubble(false);
            _entityPrison = null;
            Actor.ShowBubbleProgress(false);
            _timer = 0;
            _treatTimer = 0;
            if (_addAttributes is not null)
            {
                // Returns the list to the pool and nulls the field so it cannot be freed twice if
                // OnExit runs again.
                CapacitiblePool<CapList<Attributes>>.Free(_addAttributes);
                _addAttributes = null;
            }
            base.OnExit();
        }

    }
}
