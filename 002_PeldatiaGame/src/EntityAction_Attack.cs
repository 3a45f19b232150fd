/*
 * Attack step for an NPC, run as a three-phase loop inside OnUpdate. Wait searches for a target,
 * Move chases it, and Interact deals damage on a timer; losing the target sends the action back to
 * Wait. Targets come either from a nearest-NPC search over the whole map or from a scan of the
 * actor's bedroom and nearby bedrooms. Target locks are optional, and the wait and attack effects
 * load asynchronously, guarded by show flags so a late load is freed after a hide.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;

namespace Peldatia.Game
{
    public class EntityAction_Attack : EntityAction
    {
        /// <summary>
        /// Current target. It is null in Wait after ReleaseAttackTarget when locking is on.
        /// </summary>
        private EntityNPC _attackTarget = null;
        /// <summary>
        /// Time since the last failed search. OnEnter sets it to float.MaxValue so the first Wait
        /// tick searches at once.
        /// </summary>
        private float _searchTimer = 0;
        
        private Vector3 _movePos;
        private float _demageTimer = 0;
        private float _attackSpeed;
        /// <summary>
        /// Progress of the bedroom scan. It starts at -1 and is kept between searches, so each
        /// NearBedroom search carries on from the last room tried.
        /// </summary>
        private int _findBedRoomTimes;
        /// <summary>
        /// Searches done since the last reset. Without reSearch, only one search runs until a lost
        /// or killed target sets this back to 0.
        /// </summary>
        private int _searchTimes = 0;
        /// <summary>
        /// Time spent walking to the room while no target is found. The walk stops once it passes
        /// queueCd[0].
        /// </summary>
        private float _waitMoveTimer = 0;
        private bool _isWaitMove = false;
        
        /// <summary>
        /// True until the first search finishes, so the fallback walk to the step's room is tried
        /// only once per Enter.
        /// </summary>
        private bool _firstEnter = true;
        private Effect _effectWait;
        /// <summary>
        /// Wanted state of the wait effect. The load callback attaches the effect only if this is
        /// still true when loading ends.
        /// </summary>
        private bool _showEffectWait = false;
        
        private Effect _effectAttack;
        /// <summary>
        /// Same role as _showEffectWait, for the attack effect.
        /// </summary>
        private bool _showEffectAttack = false;

        /// <summary>
        /// Resets all per-run state, because instances are reused from the pool. PlayAttack then
        /// ChangeToWait leaves the actor unable to move, on the wait animation, and marks any
        /// attack effect still loading to be freed.
        /// </summary>
        protected override void OnEnter(int param)
        {
            EActionCode = eActionCode.Running;
            _searchTimer = float.MaxValue;
            _attackSpeed = tGlobal.GetAttackSpeed();
            _findBedRoomTimes = -1;
            _searchTimes = 0;
            _firstEnter = true;
            _waitMoveTimer = 0;
            PlayAttack();
            ChangeToWait();
        }

        /// <summary>
        /// Drops the target lock and frees both effects before the base cleanup.
        /// </summary>
        protected override void OnExit()
        {
            ReleaseAttackTarget();
            HideWaitEffect();
            HideAttackEffect();
            base.OnExit();
        }

        /// <summary>
        /// Runs the Wait, Move or Interact phase. Nothing here sets EActionCode, so the step keeps
        /// the Running value from OnEnter until something outside ends it.
        /// </summary>
        public override eActionCode OnUpdate(float dt)
        {
            switch (EAction)
            {
                case eAction.Wait:
                {
                    if (_attackTarget != null) ReleaseAttackTarget();
                    // With reSearch, this searches at most about once per second. Without it, one
                    // search runs and later ones wait until _searchTimes is reset to 0.
                    if (_searchTimer > 1 && (EventStepConfig.reSearch || (!EventStepConfig.reSearch && _searchTimes < 1)))
                    {
                        _attackTarget = FindTarget();
                        if (_attackTarget == null)
                        {
                            if (EventStepConfig.reSearch)
                            {
                                _searchTimer = 0;
                            }

                            // If the first search finds nothing, the actor walks to the step's
                            // target point while it keeps waiting.
                            if (_firstEnter && Room != null)
                            {
                                Vector3 moveTarget = GetTargetPos(out var suc, out _);
                                if (suc)
                                {
                                    _isWaitMove = true;
                                    Actor.MoveTo(moveTarget, EventStepConfig.go_way, EventStepConfig.moveAct, true);
                                }
                            }
                        }
                        else
                        {
                            //选中目标，锁定目标
                            if(EventStepConfig.lockTarget) _attackTarget.LockTarget(true);
                            // A found target cancels the fallback walk, starts the chase with the
                            // move animation and hides the wait effect.
                            _isWaitMove = false;
                            MoveToTarget(true);
                            EAction = eAction.Move;
                            
                            HideWaitEffect();
                        }

                        _firstEnter = false;
                    }
                    else
                    {
                        _searchTimer += dt;
                    }

                    // The fallback walk ends after queueCd[0] seconds, even if the point is not
                    // reached, and the actor switches to the wait animation.
                    if (_isWaitMove)
                    {
                        _waitMoveTimer += Time.deltaTime;
                        // This adds Time.deltaTime, not dt, so it follows frame time, not the dt
                        // this update was given.
                        if (_waitMoveTimer >= EventStepConfig.queueCd[0])
                        {
                            Actor.SetMoveEnable(false);
                            Actor.PlayAniSelecter(EventStepConfig.wait_act);
                            _isWaitMove = false;
                        }
                        
                    }
                    
                    break;
                }
                case eAction.Move:
                {
                    // The chase goes on while the target is alive and either locking is off or the
                    // target still holds its AttackLock. Otherwise the action goes back to Wait
                    // with a fresh search allowed.
                    if (_attackTarget.IsAlive() && ((EventStepConfig.lockTarget && _attackTarget.AttackLock) || !EventStepConfig.lockTarget))
                    {
                        MoveToTarget(false);
                        if (!InAttackRange()) break;

                        // A non-zero step code is sent as a message to a prison target once, when
                        // it first comes into range, before the attack starts.
                        if (EventStepConfig.code != 0)
                        {
                            if (_attackTarget is EntityPrison prison)
                            {
                                prison.HandlleMsg(EventStepConfig.code);
                            }
                        }
                            
                        PlayAttack();
                        EAction = eAction.Interact;
                    }
                    else
                    {
                        _searchTimes = 0;
                        ChangeToWait();
                    }

                    break;
                }
                case eAction.Interact:
                {
                    // A dead target or one out of range returns to Wait, and a new search is
                    // allowed.
                    if (!_attackTarget.IsAlive() || !InAttackRange())
                    {
                        _searchTimes = 0;
                        ChangeToWait();
                    }
                    else if(EventStepConfig.lockTarget && !_attackTarget.AttackLock)
                    {
                        //丢失目标，仇恨目标离开范围
                        _searchTimes = 0;
                        // Setting the timer to 0.8 makes the next search run about 0.2 seconds
                        // later, not at once.
                        _searchTimer = 0.8f;
                        ChangeToWait();
                    }
                    else
                    {
                        // Deals one hit every _attackSpeed seconds. For a speed of 1.5, hits land
                        // 1.5, 3 and 4.5 seconds after PlayAttack reset the timer.
                        _demageTimer += dt;
                        if (_demageTimer >= _attackSpeed)
                        {
                            _demageTimer = 0;
                            _attackTarget.BeAttack(Actor.GetDemage());
                            if (!_attackTarget.IsAlive())
                            {
                                _searchTimes = 0;
                            }
                        }
                        
                        
                    }
                    break;
                }
            }

            return EActionCode;
        }
        
        /// <summary>
        /// Switches to Wait, hides the attack effect and plays the step's wait animation, if there
        /// is one. The wait effect is loaded only when the step has one and none is attached
        /// already.
        /// </summary>
        private void ChangeToWait()
        {
            HideAttackEffect();
            
            EAction = eAction.Wait;
            if (EventStepConfig.wait_act != null && EventStepConfig.wait_act.Length > 0)
            {
                Actor.PlayAniSelecter(EventStepConfig.wait_act);
                if (EventStepConfig.wait_effect != 0 && _effectWait == null)
                {
                    _showEffectWait = true;
                    // The effect loads asynchronously. The callback keeps it only if the actor
                    // still has a GameObject, no wait effect is attached yet and the effect is
                    // still wanted; otherwise it frees the loaded effect at once.
                    EffectT.CreateEffect(EventStepConfig.wait_effect, 0, LoaderMgr.Priority.EFFECT, false, false, false, false, delegate(Effect x)
                    {
                        if (x)
                        {
                            if (Actor != null && Actor.GameObject && _effectWait == null && _showEffectWait)
                            {
                                x.transform.Attach(Actor.GameObject.transform);
                                _effectWait = x;
                            }
                            else
                                x.Free();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Counts the search, then finds a target by the step's search mode. Other modes return
        /// null.
        /// </summary>
        private EntityNPC FindTarget()
        {
            _searchTimes++;
            EntityNPC findEnt = null;
            switch (EventStepConfig.search)
            {
                case eSearch.FullMap:
                    findEnt =
                        EntityManager
                            .FindClosestAliveNPC(Actor.GameObject.transform.position, EventStepConfig.attackTarget,
                                EventStepConfig.enemyState);
                    break;
                case eSearch.NearBedroom:
                    var prison = Actor as EntityPrison;
                    var regionTFuncion = Table<tRegion>.FindItemByID(prison.PatientMinRegion);
                    var roomIndex = regionTFuncion.GetRoomIndex(prison.PatientBedRoom);
                    uint bedRoomId = prison.PatientBedRoom;
                    // Scans at most 12 rooms per Enter: step 0 is the actor's own bedroom, steps 1
                    // to 5 go 1 to 5 rooms back in the region's room list, and steps 6 to 11 go 1
                    // to 6 rooms forward. With roomIndex 4, step 7 looks at index 6. Indices
                    // outside the list, and rooms that are not bedrooms, are skipped.
                    while (_findBedRoomTimes < 11)
                    {
                        _findBedRoomTimes++;
                        if (_findBedRoomTimes == 0)
                            bedRoomId = prison.PatientBedRoom;
                        else
                        {
                            int newIndex = 0;
                            if(_findBedRoomTimes<6)
                                newIndex = roomIndex - _findBedRoomTimes;
                            else
                                newIndex = roomIndex + (_findBedRoomTimes-5);
                            if(newIndex<0 || newIndex>=regionTFuncion.room_list.Length) continue;
                            bedRoomId = regionTFuncion.room_list[newIndex];
                            if (Table<tRoom>.FindItemByID(bedRoomId).roomtype != eRoomType.BedRoom) continue;
                        }

                        var entitys = EntityManager.FindPrisionInBedRoom(bedRoomId);
                        if (entitys != null)
                        {
                            foreach (var entity in entitys)
                            {
                                var findPri = entity as EntityPrison;
                                // A candidate must be another prison that is not locked, is alive,
                                // is on its normal timetable and is in the jailing state.
                                if (findPri.PrisonData.uid != prison.PrisonData.uid && !findPri.AttackLock && findPri.IsAlive() && findPri.InNormalTimeTable && findPri.GetCurState() == eState.PrisonJailing)
                                {
                                    findEnt = findPri;
                                    break;
                                }
                            }

                            if (findEnt != null) break;
                        }
                    }

                    break;
            }

            return findEnt;
        }

        /// <summary>
        /// Moves only when the target is more than about 0.71 units away (squared distance above
        /// 0.5). With playAni, it starts a new move with the animation; otherwise it only updates
        /// the current destination.
        /// </summary>
        private void MoveToTarget(bool playAni)
        {
            Vector3 pos = _attackTarget.GameObject.transform.position;
            if ((pos - Actor.GameObject.transform.position).sqrMagnitude > 0.5f)
            {
                _movePos = pos;
                if (playAni)
                {
                    Actor.MoveTo(_movePos, EventStepConfig.go_way, EventStepConfig.moveAct,true);
                }
                else
                {
                    Actor.ChangeMovePos(_movePos);
                }
            }
        }

        /// <summary>
        /// Uses straight-line distance, which must be strictly less than the actor's attack range.
        /// </summary>
        private bool InAttackRange()
        {
            Vector3 attackTargetPos = _attackTarget.GameObject.transform.position;
            if ((Actor.GameObject.transform.position - attackTargetPos).magnitude < Actor.GetAttackRange()) return true;
            return false;
        }

        /// <summary>
        /// Stops movement, plays the attack animation group and restarts the damage timer, so the
        /// first hit comes a full _attackSpeed after this call.
        /// </summary>
        private void PlayAttack()
        {
            Actor.SetMoveEnable(false);
            Actor.PlayAniGroup(EventStepConfig.interactMove);
            _demageTimer = 0;

            // Loaded the same way as the wait effect, with _showEffectAttack deciding in the
            // callback whether to keep it.
            if (EventStepConfig.effect != 0 && _effectAttack == null)
            {
                _showEffectAttack = true;
                EffectT.CreateEffect(EventStepConfig.effect, 0, LoaderMgr.Priority.EFFECT, false, false, false, false, delegate(Effect x)
                {
                    if (x)
                    {
                        if (Actor != null && Actor.GameObject && _effectAttack == null && _showEffectAttack)
                        {
                            x.transform.Attach(Actor.GameObject.transform);
                            _effectAttack = x;
                        }
                        else
                            x.Free();
                    }
                });
            }
        }
        
        /// <summary>
        /// Clearing the flag first means a wait effect still loading is freed when it arrives.
        /// </summary>
        private void HideWaitEffect()
        {
            _showEffectWait = false;
            if (_effectWait != null)
            {
                _effectWait.Free();
                _effectWait = null;
            }
        }

        private void HideAttackEffect()
        {
            _showEffectAttack = false;
            if (_effectAttack != null)
            {
                _effectAttack.Free();
                _effectAttack = null;
            }
        }

        /// <summary>
        /// Releases only when locking is on. Without locking the target reference is kept, and the
        /// next search replaces it.
        /// </summary>
        private void ReleaseAttackTarget()
        {
            if (EventStepConfig.lockTarget && _attackTarget != null)
            {
                // Skips the unlock for an inactive target and clears the reference anyway.
                if (_attackTarget.IsActive)
                {
                    _attackTarget.LockTarget(false);
                }
                _attackTarget = null;
            }
        }
    }
}
