/*
 * A staff NPC whose numbers come from its tStaff config row. OnInit loads that row and the
 * matching character type, and Start then binds a room, builds the property tuples, creates the
 * state machine and picks the first state; Update depends on that machine, so Start must run
 * first. Patient events and the patrol scans bind a prisoner to BingdingPrison, mark it Selected
 * so other staff skip it, and switch to a handling state. When a state ends, OnStateFinish picks
 * the next one from the default act, the timetable and the state that just finished.
 */
using System;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Peldatia.Game
{
    public class EntityStaff : EntityNPC
    {
        /// <summary>
        /// While this is non-null, a Doctor sitting in StaffIdle is switched to CleanTrash on every
        /// Update.
        /// </summary>
        public TrashContainer trashContainer = null;  // 处理垃圾
        public EntityFurniture furniture;             //护士、医生使用绑定家具
        public Tables.tStaff StaffConfig { get; private set; }
        public uint BindingRoomId { get; private set; }  //员工绑定的房间
        
        public uint CheckRoomRegion { get; set; }   //记录正在巡查的区域
        public uint PoliceRegionId { get; set; }  // 记录警察逻辑号,用来计算转移犯人的时候的区域
        /// <summary>
        /// The event that caused the current job. It is kept so BreakPrisonEvent can emit it again
        /// when the staff is freed, and it is cleared once a message has been sent to the prisoner.
        /// </summary>
        private PatientStaffEventEvent _dealingPatientEvent;
        
        public int index;
        /// <summary>
        /// 已经绑定了的犯人
        /// </summary>
        public EntityPrison BingdingPrison { get; protected set; }
        
        private GameObject _eventModel;
        private GameObject _mainModel;
        protected override void OnInit()
        {
            StaffConfig = Table<Tables.tStaff>.FindItemByID(ConfigId);
            // Takes the first tCharacterType row whose type equals the staff type, so at least one
            // row must match.
            TCharacterType = Table<Tables.tCharacterType>.FinItemsByMatch("type", (long)StaffConfig.type)[0];
            BindingRoomId = 0;
            CheckRoomRegion = 0;
            PoliceRegionId = 0;
        }

        protected override void InitNPCProperties()
        {
            // Each tuple holds the config value in its first, second and fourth slots and 0 in its
            // third. For example, a speed of 100 gives (100,100,0,100).
            _properties.Add(Attributes.SpeedWalk, new ValueTuple<long, long, long, long>(StaffConfig.speed, StaffConfig.speed, 0, StaffConfig.speed));
            _properties.Add(Attributes.SpeedRun, new ValueTuple<long, long, long, long>(StaffConfig.runSpeed, StaffConfig.runSpeed, 0, StaffConfig.runSpeed));
            _properties.Add(Attributes.Health, new ValueTuple<long, long, long, long>(StaffConfig.hp, StaffConfig.hp, 0, StaffConfig.hp));
            _properties.Add(Attributes.Damage, new ValueTuple<long, long, long, long>(StaffConfig.attack, StaffConfig.attack, 0, StaffConfig.attack));
            _properties.Add(Attributes.GuardRange, new ValueTuple<long, long, long, long>(StaffConfig.range, StaffConfig.range, 0, StaffConfig.range));
            _properties.Add(Attributes.AttackRange, new ValueTuple<long, long, long, long>(StaffConfig.attack_range, StaffConfig.attack_range, 0, StaffConfig.attack_range));
            _properties.Add(Attributes.CleanTime, new ValueTuple<long, long, long, long>(StaffConfig.clean_speed, StaffConfig.clean_speed, 0, StaffConfig.clean_speed));
            // Nurses add the scene's nurse bonuses on top of their config. A bonus of 20 on
            // (100,100,0,100) gives (120,120,0,120); zero bonuses are skipped.
            if (TCharacterType.type == eCharacterType.Nurse)
            {
                var nurseAttr = GamePlayer.GetModel<SceneModel>().GetNurseAttributeInScene();
                foreach (var item in nurseAttr)
                {
                    if (item.Value != 0)
                    {
                        var pro = GetProperty(item.Key);
                        _properties[item.Key] = new ValueTuple<long, long, long, long>(pro.Item1 + item.Value, pro.Item2 + item.Value, 0, pro.Item2 + item.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing for an attribute this NPC lacks. Otherwise it adds value to the first slot,
        /// sets the second and fourth slots to the old second plus value, and resets the third to
        /// 0, so (80,100,0,100) plus 10 becomes (90,110,0,110).
        /// </summary>
        public void UpgradeNpcProperties(Attributes attribute, long value)
        {
            if (!HasProperty(attribute))
            {
                return;
            }
            var pro = GetProperty(attribute);
            _properties[attribute] = new ValueTuple<long, long, long, long>(pro.Item1 + value, pro.Item2 + value, 0, pro.Item2 + value);
        }

        public void Start(uint bindingRoomId)
        {
            BindingRoomId = bindingRoomId;
            InitNPCProperties();
            _stateMachine = new StateMachine(this);
            StartStateMachine();
        }

        /// <summary>
        /// Only a Doctor that is idling moves straight to DoctorWorkIdle. For every other staff the
        /// new id takes effect later, through OnStateFinish's doctor branch and the next
        /// StartStateMachine.
        /// </summary>
        public void RebindWorkingRoom(uint bindingRoomId)
        {
            BindingRoomId = bindingRoomId;
            if (TCharacterType.type == eCharacterType.Doctor && GetCurState() == eState.StaffIdle)
            {
                ChangeToState(eState.DoctorWorkIdle);
            }
        }

        public override void Update(float delta)
        {
            base.Update(delta);
            UpdateAniGroup();
            // The machine ticks before CheckTrash, so the trash check sees the state as it stands
            // after this frame's transitions.
            _stateMachine.Update(delta);
            CheckTrash();
        }

        protected override void OnHpLessThanZero()
        {
            base.OnHpLessThanZero();
            // A riot death is reported only if the staff was in GuardRiot at that moment. The
            // shared DeathInRiot event object is refilled with this staff before it is emitted.
            if (GetCurState() == eState.GuardRiot)
            {
                EventCollection.DeathInRiot.isPatient = false;
                EventCollection.DeathInRiot.staff = this;
                EventEmitter.Emit(EventCollection.DeathInRiot);
                ChangeToState(eState.Death);
            }
        }

        public override void OnFree()
        {
            base.OnFree();
            // Frees the current job; if its event is flagged reSendOnBreak, it is emitted again
            // for other staff.
            BreakPrisonEvent();        //如果是执行事件，释放事件源头犯人
        }

        public void GetterPatientEvent(PatientStaffEventEvent @event)  //护工处理犯人事件
        {
            // An Alarm event whose prisoner no longer has an alarm is dropped before anything is
            // bound.
            if (@event.staffEventType == eStaffEventType.Alarm && @event.entityPrison.AlarmID == 0)
            {
                return;
            }
            _dealingPatientEvent = @event;
            BingdingPrison = @event.entityPrison;
            var state = BingdingPrison.GetCurState();
            //优先处理警报犯人 不管什么类型犯人什么事件都要处理犯警报的
            if (BingdingPrison.AlarmID != 0)
            {
                // The forced change overrides whatever the current state's exit rules would allow.
                ChangeToState(eState.NurseAlarm, true);
                EventEmitter.Emit(new GuideSceneStartEvent() { target = this, sceneEventType = Tables.SceneEventType.NurseEnterAlarm });
                return;
            }
            switch (state)  //如果是警卫去处理
            {
                case eState.PrisonCheckIn:
                    // This branch tests StaffConfig.type, while the other type checks use
                    // TCharacterType.type.
                    if (StaffConfig.type == eCharacterType.Nurse)
                        ChangeToState(eState.GuardCheckPrison);
                    else if (StaffConfig.type == eCharacterType.FakeNurse)
                        ChangeToState(eState.FakeNurseWork);
                    else
                        ULogger.Error(1, $"不支处理的病人事件状态 {state}");
                    break;
                case eState.PrisonGraduate:
                    ChangeToState(eState.GuardGraduate);
                    break;
                case eState.PrisonFight:
                    // Selected stops the patrol scans of other staff from taking the same fight.
                    BingdingPrison.Selected = true;
                    ChangeToState(eState.GuardFight);
                    break;
                case eState.PrisonFightGraduate:
                case eState.PrisonRiotGraduate:
                    ChangeToState(eState.PoliceTakePatient);
                    break;
                case eState.PrisonTreat:
                    ChangeToState(eState.NunCure);
                    break;
                case eState.PrisonTreatDeath:
                    if (TCharacterType.type == eCharacterType.Surgeon)
                        ChangeToState(eState.NunCure);
                    else
                        ChangeToState(eState.NurseSendTo);
                    break;
                default:
                    // For an unsupported state the event and prisoner stay bound even though the
                    // state does not change.
                    ULogger.Error(1, $"不支处理的病人事件状态 {state}");
                    break;
            }
        }

        /// <summary>
        /// With enterNow false, the prisoner is bound and marked without any change of state.
        /// </summary>
        public void FindCrazyPrison(EntityPrison entityPrison, bool enterNow = true)
        {
            BingdingPrison = entityPrison;
            BingdingPrison.Selected = true;
            if (enterNow)
            {
                ChangeToState(eState.ClamDown, true);
            }
        }

        public void ChangeBindingPatient(EntityPrison entityPrison)
        {
            BingdingPrison = entityPrison;
            BingdingPrison.Selected = true;
        }

        /// <summary>
        /// Clears Selected so patrols can pick the prisoner again.
        /// </summary>
        public void ReleasePatient()
        {
            if (BingdingPrison != null)
            {
                BingdingPrison.Selected = false;
                BingdingPrison = null;
            }
        }

        public void SendMsgToAttachPrison(Tables.eMsgCode msgCode)
        {
            if (BingdingPrison == null)
            {
                ULogger.Error(1, $"员工身上没有绑定的犯人 {GameObject.name}");
                return;
            }
            BingdingPrison.HandlleMsg(msgCode);
            // Clearing the event here means a later BreakPrisonEvent will not emit it again.
            _dealingPatientEvent = null;
        }

        /// <summary>
        /// These three accessors assume a prisoner is bound; with none bound they would dereference
        /// null.
        /// </summary>
        public override Vector3 GetAttachNpcPos()
        {
            return BingdingPrison.GameObject.transform.position;
        }

        public Vector3 GetAttachNpcTargetPos()
        {
            return BingdingPrison.TargetMovePos;
        }

        public float GetAttachNpcSpeed()
        {
            return BingdingPrison.MoveSpeed;
        }

        protected void BreakPrisonEvent()
        {
            if (_dealingPatientEvent != null)
            {
                if (_dealingPatientEvent.reSendOnBreak)
                {
                    EventEmitter.Emit(_dealingPatientEvent);
                }
                _dealingPatientEvent = null;
            }

            // Unlike ReleasePatient, this leaves the prisoner's Selected flag as it was.
            if (BingdingPrison != null)
            {
                BingdingPrison = null;
            }
        }

        public void GetterBuildEvent(uint id, int posIndex)
        {
            // An id of 0 ends building work: the staff goes back to its default act state with
            // night value 0.
            if (id == 0)
            {
                _stateMachine.ChangeState(Table<Tables.tEvent>.FindItemByID(TCharacterType.act_default).eState);
                SetMaterialsNightValue(0);
                return;
            }
            _stateMachine.ChangeState(eState.BuilderWork);
            Entity entity = EntityManager.GetEntityByConfigId(id);
            Vector3 pos = Vector3.zero;
            if (entity is EntityRegion entityRegion)
            {
                // posIndex must be a valid index into the region's idle points.
                pos = entityRegion.RegionIdlePoints[posIndex].position;
                SetMaterialsNightValue(1);
            }
            else if (entity is EntityRoom entityRoom)
            {
                pos = entityRoom.RoomIdlePoints.GetNextPoint(out _);
                // In a room, the night value is 1 only when the room's region type is
                // ActivityArea.
                if (Table<Tables.tRegion>.FindItemByID(entityRoom.RoomData.regionId).type == SubRegionFunc.ActivityArea)
                {
                    SetMaterialsNightValue(1);
                }
                else
                {
                    SetMaterialsNightValue(0);
                }
            }
            else
            {
                // For any other entity, pos stays Vector3.zero and the builder is placed at the
                // world origin.
                ULogger.Error(1, $"建筑工只能在房间或者工地干活 {id}");
            }
            GameObject.transform.position = pos;
        }

        protected void GuardPatrol()
        {
            // && binds tighter than ||, so the step-0 test applies only to StaffIdle; CheckRoom
            // and NurseFollow scan at any step.
            if (GetCurState() == eState.CheckRoom || GetCurState() == eState.NurseFollow || GetCurState() == eState.StaffIdle && GetCurStateStepIndex() == 0)
            {
                // The search radius is the first slot of GuardRange, converted through the
                // tAttribute table.
                var entities = EntityManager.FindInViewPatient(GameObject.transform.position, Tables.tAttribute.GetAttributeCovertedValue(Attributes.GuardRange, GetProperty(Attributes.GuardRange).Item1));
                if (entities == null || entities.Count == 0)
                    return;
                foreach (var entity in entities)
                {
                    // The cast assumes every result is an EntityPrison.
                    var entityPrison = entity as EntityPrison;
                    
                    if (entityPrison.GetCurState() == eState.PrisonFight && !entityPrison.Selected)
                    {
                        // Only the first free fight is taken. The event is built with
                        // reSendOnBreak false, so breaking it off will not emit it again.
                        GetterPatientEvent(new PatientStaffEventEvent()
                        {
                            entityPrison = entityPrison,
                            characterType = eCharacterType.Nurse,
                            reSendOnBreak = false
                        });
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only staff in NurseFollow scan. The first crazy prisoner not yet Selected is bound, and
        /// FindCrazyPrison then forces ClamDown.
        /// </summary>
        protected void DoctorePatrol()
        {
            if (GetCurState() != eState.NurseFollow)
                return;
            var entities = EntityManager.FindInViewPatient(GameObject.transform.position, Tables.tAttribute.GetAttributeCovertedValue(Attributes.GuardRange, GetProperty(Attributes.GuardRange).Item1));
            if (entities == null || entities.Count == 0)
                return;
            foreach (var entity in entities)
            {
                var entityPrison = entity as EntityPrison;

                if (entityPrison.IsCrazy && !entityPrison.Selected)
                {
                    FindCrazyPrison(entityPrison);
                    break;
                }
            }
        }

        public void LeaveRiot()
        {
            // Sets health's first, second and fourth slots to its second slot, restoring full
            // health, and then forces the default act state.
            _properties[Attributes.Health] = new ValueTuple<long, long, long, long>(_properties[Attributes.Health].Item2, _properties[Attributes.Health].Item2, 0, _properties[Attributes.Health].Item2);
            ChangeToState(Table<Tables.tEvent>.FindItemByID(TCharacterType.act_default).eState, true);
        }

        protected void StartStateMachine()
        {
            // The position comes from the bound room if there is one, otherwise from the config
            // room; with neither, it stays where it is.
            if (BindingRoomId != 0)
            {
                var room = EntityManager.GetEntityByConfigId(BindingRoomId) as EntityRoom;
                GameObject.transform.position = room.RoomIdlePoints.GetRandomPoint();
            }
            else if (StaffConfig.room != 0)
            {
                var room = EntityManager.GetEntityByConfigId(StaffConfig.room) as EntityRoom;
                GameObject.transform.position = room.RoomIdlePoints.GetRandomPoint();
            }

            // The starting state depends on the config room, not on BindingRoomId. Staff with a
            // config room follow the timetable, and the rest use the default act.
            if (StaffConfig.room != 0)
            {
                var behvai = TimeTable.GetBehavior(TCharacterType.type);
                _stateMachine.Start(Table<Tables.tEvent>.FindItemByID(behvai.events).eState);
            }
            else
            {
                _stateMachine.Start(Table<Tables.tEvent>.FindItemByID(TCharacterType.act_default).eState);
            }
        }


        protected override void OnTimeTableChange(BehaviorChangeEvent behaviorChangeEvent)
        {
            // Timetable changes that arrive before Start created the machine are ignored.
            if (_stateMachine == null)
            {
                return;
            }
            if (behaviorChangeEvent.npc == _tCharacterType.type)
            {
                var newEvent = Table<Tables.tEvent>.FindItemByID(behaviorChangeEvent.now.events);
                if (newEvent.eState == eState.CheckRoom)
                {
                    // Starting a new CheckRoom shift clears the region that was being patrolled.
                    CheckRoomRegion = 0;
                }
                // The state is changed only when it differs, so a running state is not restarted.
                if (_stateMachine.eCurrentState != newEvent.eState)
                    _stateMachine.ChangeState(Table<Tables.tEvent>.FindItemByID(behaviorChangeEvent.now.events).eState);
            }
        }

        public override void OnStateStart(eState eState)
        {
            base.OnStateStart(eState);
            if (eState == eState.PoliceTakePatient || eState == eState.FollowCheckIn)
            {
                SetMaterialsNightValue(1);
            }
        }

        public override void OnStateFinish(eState eState, eStateCode code)
        {
            // The follow-up state starts as the default act and may be overridden by the type
            // checks and then by the switch below.
            var behaviorEvent = Table<Tables.tEvent>.FindItemByID(TCharacterType.act_default).eState;
            if (TCharacterType.type == eCharacterType.Nurse)
            {
                // A nurse that calms a prisoner in the middle of a patrol goes back to CheckRoom
                // instead of the default act.
                if (eState == eState.ClamDown && CheckRoomRegion != 0)
                {
                    behaviorEvent = eState.CheckRoom;
                }
            }
            else if (TCharacterType.type == eCharacterType.Doctor && BindingRoomId != 0)
            {
                var behaviorTimeTable = Table<Tables.tEvent>.FindItemByID(TimeTable.GetBehavior(eCharacterType.Doctor).events);
                // A doctor bound to a room goes to DoctorWork only after StaffSendClothes while
                // the timetable says DoctorWork; in every other case it goes to DoctorWorkIdle.
                if (eState == eState.StaffSendClothes && behaviorTimeTable.eState == eState.DoctorWork)
                {
                    behaviorEvent = eState.DoctorWork;
                }
                else
                {
                    behaviorEvent = eState.DoctorWorkIdle;
                }
            }

            switch (eState)
            {
                case eState.StaffSendFood:
                    behaviorEvent = eState.StaffDispatchFood;
                    break;
                case eState.CleanTrash:
                    // This reads the Doctor timetable whatever the staff's own type is.
                    if (Table<Tables.tEvent>.FindItemByID(TimeTable.GetBehavior(eCharacterType.Doctor).events).eState == eState.StaffWashClothes)
                    {
                        behaviorEvent = eState.StaffWashClothes;
                    }
                    break;
                case eState.PoliceTakePatient:
                    {
                        // The staff is marked for removal, and the early return skips the state
                        // change.
                        WaitDestroy = true;
                        return;
                    }
                case eState.FollowCheckInReturn:
                    {
                        // FollowCheckInReturn also marks the staff for removal, but it still falls
                        // through to the state change.
                        WaitDestroy = true;
                        break;
                    }
                case eState.NunCure:
                    {
                        GamePlayer.GetModel<RoomModel>().AddCureCount();
                        break;
                    }
            }
            _stateMachine.ChangeState(behaviorEvent);
        }

        public override void OnStateKill(eState eState)
        {
            // When a fight state is killed, the prisoner is released so other staff can take the
            // fight.
            if (eState == eState.GuardFight)
            {
                ReleasePatient();
            }
        }

        private void CheckTrash()
        {
            if (TCharacterType.type == eCharacterType.Doctor && _stateMachine.eCurrentState == eState.StaffIdle && trashContainer != null)
            {
                _stateMachine.ChangeState(eState.CleanTrash);
            }
        }

        public void ChangeToState(eState state, bool force = false)
        {
            _stateMachine.ChangeState(state, force);
        }

        public bool CurrentStateCanExit()
        {
            // Asks the current state whether this staff may leave it now.
            return _stateMachine.CurrentState.CanExit(this);
        }
    }
}
