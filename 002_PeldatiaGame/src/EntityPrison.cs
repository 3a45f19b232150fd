/*
 * Drives one prisoner NPC through its life: check-in, the daily timetable, alarms, fights, riots,
 * black-house stays, treatment and release. Start loads the patient config, builds the attribute
 * table and starts the state machine, and Update then runs the state machine, buffs, black-house
 * healing and alarm pressure each frame. Attribute decay from SetPropertyInTick feeds
 * OnTickAttribute, which starts per-attribute timers that may roll a fight, while OnAddAttribute
 * cancels them again. State callbacks (OnStateStart, OnStateFinish, OnStateExit) pick the next
 * state and keep the PrisonModel and the event bus informed. An alarm runs from StartAlarm through
 * one or more chained alarm events until EndAlarmEvent clears AlarmID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using static Peldatia.Game.EnumDefine;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using Pathfinding;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

namespace Peldatia.Game
{
    public class EntityPrison : EntityNPC
    {
        /// <summary>
        /// Seconds gathered while a dampening buff is active; every 8 seconds it resets and
        /// triggers CheckToOperatingRoom.
        /// </summary>
        private float _checkTimer = 0;
        private tPatient _patient;
        private PrisonModel _model;
        /// <summary>
        /// Set at init when the model reports the special sanity case, and later cleared or set
        /// again through SetWaitingChargeSanity.
        /// </summary>
        private bool _waitingChargeSanity = false;
        public PrisonData PrisonData { get; private set; }
        public tPatient PatientConfig => _patient;
        public uint PatientRegion => PrisonData.regionId;
        public uint PatientMinRegion => PrisonData.minRegionId;

        public uint PatientBedRoom => PrisonData.roomId;
        public int PatientBedIndex => PrisonData.positionIndex;
        /// <summary>
        /// True only between check-in and check-out, that is, while the prisoner follows the normal
        /// timetable.
        /// </summary>
        public bool InNormalTimeTable => PrisonData.checkIn && !PrisonData.checkOut;
        public bool WaitingChargeSanity => _waitingChargeSanity;
        /// <summary>
        /// Id of the running alarm; zero means no alarm, and EndAlarmEvent uses this to skip its
        /// work when nothing is active.
        /// </summary>
        public uint AlarmID { get; private set; }
        /// <summary>
        /// Staff request sent to nurses when an alarm starts; it is kept so a timeout can mark it
        /// out of date.
        /// </summary>
        private PatientStaffEventEvent _patientStaffEvent;
        public tAlarmEvent CurAlarmEvent { get; private set; }
        public uint AlarmConfigID { get; private set; }

        /// <summary>
        /// Holds the leftover fraction of a second between alarm pressure ticks.
        /// </summary>
        private float _alarmTimer = 0;

        /// <summary>
        /// Seconds spent in the alarm black house since the last heal step.
        /// </summary>
        private float _blackRoomTimer = 0;

        private GameObject _eventModel;
        private GameObject _mainModel;

        /// <summary>
        /// Runs every attached buff for this frame and removes buffs that have ended. profitBuff is
        /// reset to 1 first, so it holds only what this frame's buffs set. After the loop it checks
        /// Faith, and while any dampening buff remains it may send the prisoner for treatment.
        /// </summary>
        private void UpdateBuff(float dt)
        {
            PrisonData.profitBuff = 1;
            if (AttachBuffs == null || AttachBuffs.Count <= 0)
                return;
            bool haveDampening = false;
            // Walks backwards so that RemoveBuff(i) does not shift buffs that have not been
            // visited yet.
            for (int i = AttachBuffs.Count - 1; i >= 0; i--)
            {
                var buff = AttachBuffs[i];
                buff.Excute(this, dt);
                if (buff.IsEnd)
                {
                    RemoveBuff(i);
                }
                else if (buff.BuffConfig.isDampening)
                {
                    haveDampening = true;
                }
            }

            // Runs even when no dampening buff exists, so buff damage that drops Faith to zero is
            // handled in the same frame.
            CheckHealthLessThanZero();

            if (!haveDampening)
                return;

            // Example: at 60 frames per second the check fires about every 480 frames. The timer
            // only advances while a dampening buff is present, and it keeps its value between
            // dampening periods.
            _checkTimer += dt;
            if (_checkTimer >= 8)
            {
                _checkTimer = 0;
                CheckToOperatingRoom();
            }
        }

        /// <summary>
        /// Switches to PrisonTreat, forced, only when the current state is listed in global entry
        /// 50001, the Church room is open and that room has a free interact point.
        /// </summary>
        private void CheckToOperatingRoom()
        {
            if (Table<tGlobal>.FindItemByID(50001).intArrValue.Contains((int)GetCurState()))
            {
                var room = EntityManager.GetEntityRoomByType(eRoomType.Church);
                if (room.RoomData.state == BuildStates.Open)
                {
                    if (room.HasIdleInteractPoint())
                    {
                        ChangeToState(eState.PrisonTreat, true);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the first character type row whose type matches the patient's character_type, and
        /// caches the PrisonModel used by most checks below.
        /// </summary>
        protected override void OnInit()
        {
            TCharacterType = Table<tCharacterType>.FinItemsByMatch("type", (int)Table<tPatient>.FindItemByID(ConfigId).character_type)[0];
            _model = GamePlayer.MainPlayer.GetModel(typeof(PrisonModel)) as PrisonModel;
        }

        /// <summary>
        /// Order matters here: PrisonData and _patient must be set before InitNPCProperties and
        /// StartStateMachine read them, and the state machine must exist before it starts. The
        /// bubble then shows the lowest attribute, plus a special marker for special patients.
        /// </summary>
        public void Start(PrisonData data, Vector3 startPostion)
        {
            GameObject.transform.position = startPostion;
            PrisonData = data;
            _patient = Table<tPatient>.FindItemByID(PrisonData.tPatientId);
            _stateMachine = new StateMachine(this);
            InitNPCProperties();
            StartStateMachine();

            _bubbleMsg.ShowPrison(true, GetLowestProperty());
            if (_patient.patient_type == EPatientType.Special)
            {
                _bubbleMsg.ShowSpecial();
            }
        }

        /// <summary>
        /// Builds the attribute table from the patient's status rows. Each row holds (attribute,
        /// total, per-tick decay, floor), and the current value is the total scaled by the restart
        /// percent. Example: total 100 with a restart value of 80 gives current floor(100 × 0.8) =
        /// 80.
        /// </summary>
        protected override void InitNPCProperties()
        {
            //遍历数组中的属性
            foreach (var tPatientStatus in _patient.GetStatus_change)
            {
                // The restart value is read as a percent of the row's total.
                var value = tGlobal.RestartPatientPropertyValue((Attributes)tPatientStatus[0]);
                var curV = Mathf.FloorToInt(tPatientStatus[1] * (value / 100f));
                // The tuple order is (current, total, add, param). Later code reads add as the
                // per-tick decay and param as the minimum that SetPropertyToMinValue restores.
                _properties.Add((Attributes)tPatientStatus[0], (curV, (long)tPatientStatus[1],
                    (long)tPatientStatus[2], tPatientStatus[3]));
                if (tPatientStatus[0] == (int)Attributes.Sanity)
                {
                    // In the special sanity case the current Sanity is replaced by global entry
                    // 30006, and the prisoner is flagged as waiting for a sanity charge.
                    if (GamePlayer.GetModel<PrisonModel>().IsSpecialSanSanity())
                    {
                        var curV1 = (long)Table<tGlobal>.FindItemByID(30006).intValue;
                        _properties[Attributes.Sanity] =
                            (curV1, (long)tPatientStatus[1], (long)tPatientStatus[2], tPatientStatus[3]);
                        _waitingChargeSanity = true;
                    }
                }
            }
            //总血量和血量耦合
            _properties.Add(Attributes.Health, (_patient.hp, _patient.hp, 0, _patient.hp));
            // Combat and movement stats start full, with no decay, and their param equals their
            // total.
            _properties.Add(Attributes.Damage, (_patient.damage, _patient.damage, 0, _patient.damage));
            _properties.Add(Attributes.AttackRange, (_patient.attack_range, _patient.attack_range, 0, _patient.attack_range));
            _properties.Add(Attributes.SpeedWalk, (_patient.speed, _patient.speed, 0, _patient.speed));
            _properties.Add(Attributes.SpeedRun, (_patient.runSpeed, _patient.runSpeed, 0, _patient.runSpeed));
            // Pressure starts at zero with the configured pressure value as its maximum, and alarm
            // events fill it.
            _properties.Add(Attributes.Press, (0, _patient.pressureValue, 0, 0));
        }

        /// <summary>
        /// For a low patient, overwrites the current value of the attribute chosen by the model's
        /// low index with its configured low value, and keeps total, add and param. It does nothing
        /// if the prisoner lacks that attribute.
        /// </summary>
        public void SetLowProperties()
        {
            Attributes attributes = tGlobal.GetLowPatientAttribute(GamePlayer.GetModel<PrisonModel>().GetLowIndex());
            long value = tGlobal.GetLowPatientAttributeValue(attributes);
            if (!HasProperty(attributes))
            {
                return;
            }
            _properties[attributes] = (value, _properties[attributes].nTotalValue, _properties[attributes].nAdd,
                _properties[attributes].nParam);
        }

        /// <summary>
        /// Returns the smallest current value among the patient's status attributes. If there are
        /// no status rows it returns Int64.MaxValue. It throws for a listed attribute missing from
        /// _properties, so call it only after InitNPCProperties.
        /// </summary>
        public long GetLowestPropertyValue()
        {
            long value = Int64.MaxValue;
            foreach (var tPatientStatus in _patient.GetStatus_change)
            {
                var cur = _properties[(Attributes)tPatientStatus[0]].current;
                if (cur < value)
                {
                    value = cur;
                }
            }

            return value;
        }

        /// <summary>
        /// Applies one decay step to an attribute. Example: current 50 with add 3 becomes 47;
        /// current 2 with add 3 is clamped to 0. The step is skipped during check-in, graduation by
        /// guard, either black house, and being cured.
        /// </summary>
        public void SetPropertyInTick(Attributes attribute)
        {
            if (GetCurState() == eState.PrisonCheckIn || GetCurState() == eState.GuardGraduate ||
                GetCurState() == eState.BlackHouse || GetCurState() == eState.PrisonBeCure ||
                GetCurState() == eState.PrisonAlarmBlackHouse)
                return;
            if (!HasProperty(attribute))
                return;
            var oldCur_tNum_add_param = GetProperty(attribute);
            long decay = oldCur_tNum_add_param.nAdd;
            // Safety decay is scaled by the model's factor, and it stops entirely once Safety is
            // below global entry 20230.
            if (attribute == Attributes.Safety)
            {
                decay = _model.GetSafityDecay() * oldCur_tNum_add_param.nAdd;

                if (oldCur_tNum_add_param.current < Table<tGlobal>.FindItemByID(20230).intValue)
                {
                    decay = 0;
                }
            }
            var curValue = oldCur_tNum_add_param.current - decay;
            if (curValue < 0)
            {
                curValue = 0;
            }

            _properties[attribute] = (curValue, oldCur_tNum_add_param.nTotalValue, oldCur_tNum_add_param.nAdd,
                oldCur_tNum_add_param.nParam);

            // Runs before the change event so fight timers are armed from the new value.
            OnTickAttribute(attribute, oldCur_tNum_add_param.current, curValue);

            // The event reports the configured add, not the decay actually applied, which can
            // differ for Safety or when clamped.
            EventCollection.NpcAttributeChanged.Add(ConfigId, TCharacterType.type, attribute, oldCur_tNum_add_param.nAdd);
            EventCollection.NpcAttributeChanged.Emit();

            // A decay step can empty Faith, so the zero check runs here as well as in UpdateBuff.
            CheckHealthLessThanZero();
        }


        /// <summary>
        /// Raises each status attribute to its floor (the row's fourth value) by adding the gap.
        /// Example: floor 10 and current 4 adds 6; values at or above the floor are left alone.
        /// </summary>
        public void SetPropertyToMinValue()
        {
            foreach (var tPatientStatus in PatientConfig.GetStatus_change)
            {
                //玩家不能打死，防止该数值为0
                var value = GetProperty((Attributes)tPatientStatus[0]);
                if (value.current < tPatientStatus[3])
                    SetProperty((Attributes)tPatientStatus[0], tPatientStatus[3] - value.current);
            }
        }

        /// <summary>
        /// 设置病人正在收费
        /// </summary>
        public void SetWaitingChargeSanity(bool value)
        {
            _waitingChargeSanity = value;
        }

        /// <summary>
        /// Order per frame: the base update, then the state machine, then buffs, then black-house
        /// healing. Animation and alarm pressure update only while not paused.
        /// </summary>
        public override void Update(float delta)
        {
            base.Update(delta);
            _stateMachine.Update(delta);
            UpdateBuff(delta);
            UpdatePropertyInAlarmBalckHouse(delta);
            if (!IsPause)
            {
                UpdateAniGroup();
                UpdateAlarmEvent(delta);
            }
        }

        public uint GetUid()
        {
            return PrisonData.uid;
        }


        /// <summary>
        /// Starts an alarm. It records ids, sends a high-priority nurse request that is not resent
        /// on break, clears the buffs flagged for alarm start, and enters one randomly chosen alarm
        /// event. Night red-light alarms also light the bed room.
        /// </summary>
        public void StartAlarm(tAlarm alarm, uint eventId)
        {
            AlarmID = eventId;
            AlarmConfigID = alarm.id;
            _patientStaffEvent = new PatientStaffEventEvent()
            {
                entityPrison = this,
                characterType = eCharacterType.Nurse,
                staffEventType = eStaffEventType.Alarm,
                reSendOnBreak = false,
                priority = eEventPriority.High,
            };
            ClearBuff(eBuffClear.startAlarm);
            EventEmitter.Emit(_patientStaffEvent);
            EnterAlarmEvent(alarm.stateId.GetRandomElement());
            if (alarm.warnningType == eAlarmType.NightRedLight)
            {
                ((EntityRoom)EntityManager.GetEntityByConfigId(PatientBedRoom)).AddRedLight();
            }

            EventEmitter.Emit(EventCollection.GuideSceneStartEvent);
        }

        /// <summary>
        /// Loads the alarm event row, adds its buffs, forces its state, and shows the pressure
        /// bubble empty. AlarmEventEnd calls this again for chained events.
        /// </summary>
        private void EnterAlarmEvent(uint eventId)
        {
            CurAlarmEvent = Table<tAlarmEvent>.FindItemByID(eventId);
            if (CurAlarmEvent.buffId != null)
            {
                foreach (var buffId in CurAlarmEvent.buffId)
                {
                    AddBuff(buffId);
                }
            }

            ChangeToState(CurAlarmEvent.state, true);
            _bubbleMsg.ShowPressBubble(true, 0);
        }

        /// <summary>
        /// Adds a share of the maximum pressure. Example: 0.25 with a maximum of 200 adds 50, and
        /// the bubble then shows current / maximum.
        /// </summary>
        public void AddPress(float addPercent)
        {
            SetProperty(Attributes.Press, (long)(addPercent * GetProperty(Attributes.Press).nTotalValue));
            var data = GetProperty(Attributes.Press);
            _bubbleMsg.ShowPressBubble(true, data.current / (float)data.nTotalValue);
        }

        /// <summary>
        /// Adds the event's speed to pressure once per whole second, and then checks its end
        /// condition every frame. Example: a frame of 1.3 seconds gives one tick and leaves 0.3 in
        /// the timer.
        /// </summary>
        private void UpdateAlarmEvent(float dt)
        {
            if (CurAlarmEvent == null)
                return;

            _alarmTimer += dt;
            if (_alarmTimer >= 1)
            {
                // Subtracting rather than zeroing keeps the leftover time, so the tick rate does
                // not drift with frame length.
                _alarmTimer -= 1;
                if (CurAlarmEvent.speed > 0)
                {
                    SetProperty(Attributes.Press, CurAlarmEvent.speed);
                    var value = GetProperty(Attributes.Press);
                    _bubbleMsg.ShowPressBubble(true, value.current / (float)value.nTotalValue);
                }
            }
            switch (CurAlarmEvent.endCondition)
            {
                case eAlarmEventEndCondition.pressFull:
                    var press = GetProperty(Attributes.Press);
                    if (press.current >= press.nTotalValue)
                    {
                        AlarmEventEnd(CurAlarmEvent);
                    }

                    break;
                // This condition is tested against Faith.
                case eAlarmEventEndCondition.healthToZero:
                    var health = GetProperty(Attributes.Faith);
                    if (health.current <= 0)
                    {
                        AlarmEventEnd(CurAlarmEvent);
                    }

                    break;
            }
        }

        /// <summary>
        /// Drops pressure to its minimum, hides the bubble, then applies the event's result (clear
        /// pressure or switch to the state given as resultParameter). If the row lists next events,
        /// one is picked at random and the alarm goes on. Otherwise the alarm ends as a failure.
        /// </summary>
        private void AlarmEventEnd(tAlarmEvent tAlarmEvent)
        {
            SetProperty(Attributes.Press, long.MinValue);
            _bubbleMsg.ShowPressBubble(false, 0);
            switch (tAlarmEvent.results)
            {
                case eAlarmEventResult.clearPress:
                    SetProperty(Attributes.Press, long.MinValue);
                    break;
                case eAlarmEventResult.switchTo:
                    ChangeToState((eState)tAlarmEvent.resultParameter, true);
                    break;
            }

            if (tAlarmEvent.next != null && tAlarmEvent.next.Count() > 0)
            {
                EnterAlarmEvent(tAlarmEvent.next.GetRandomElement());
                return;
            }

            EndAlarmEvent(false);
        }

        /// <summary>
        /// Nurse takeover: ends the alarm as a success, clears buffs removable by a nurse, hides
        /// progress and forces PrisonBeCure, then signals the guide that calming has started.
        /// </summary>
        public void ChangeToBeCure()
        {
            _pickAnimationPose = true;
            EndAlarmEvent(true);
            ClearBuff(eBuffClear.byNurse);
            _bubbleMsg.ShowPrisonProcess(false, 0, null);
            ChangeToState(eState.PrisonBeCure, true);
            EventCollection.GuideSceneStartEvent.target = this;
            EventCollection.GuideSceneStartEvent.sceneEventType = SceneEventType.PatientStartClamdown;
            EventEmitter.Emit(EventCollection.GuideSceneStartEvent);
        }

        /// <summary>
        /// On finish the prisoner goes to whatever the current timetable slot asks for. An
        /// unfinished cure only logs an error.
        /// </summary>
        public void EndCure(bool finish)
        {
            if (finish)
            {
                ChangeToState(Table<tEvent>.FindItemByID(TimeTable.GetBehavior(TCharacterType.type).events).eState, true);
            }
            else
                ULogger.Error(1, "处理期间护工不会被开除");
        }

        /// <summary>
        /// Tears down the active alarm once. The AlarmID check makes repeated calls harmless. With
        /// byTime, meaning the timetable moved on, the pending nurse request is marked out of date
        /// and the event's timetable buffs are added. Then it logs the result, hides the alarm UI,
        /// dims the room light, emits the end event, and clears the alarm id and event.
        /// </summary>
        public void EndAlarmEvent(bool suc, bool byTime = false)
        {
            if (AlarmID != 0)
            {
                if (byTime)
                {
                    if (_patientStaffEvent != null)
                        _patientStaffEvent.outofdate = true;

                    if (CurAlarmEvent != null && CurAlarmEvent.timetableBuff != null)
                    {
                        foreach (var buff in CurAlarmEvent.timetableBuff)
                        {
                            AddBuff(buff);
                        }
                    }
                }

                GameAnalytics.NewBusinessEvent("end_alarm",
                    $"{{\"result\":\"{suc}\",\"alarm_type\":{(int)Table<tAlarm>.FindItemByID(AlarmConfigID).warnningType}}}");

                //关掉警报事件UI
                _bubbleMsg.ShowPressBubble(false, 0);
                ((EntityRoom)EntityManager.GetEntityByConfigId(PatientBedRoom)).SubRedLight();
                // The shared event object is filled in just before emitting, so its fields reflect
                // this prisoner only at emit time.
                EventCollection.AlarmPrisonEndEvent.entity = this;
                EventCollection.AlarmPrisonEndEvent.indexId = AlarmID;
                EventEmitter.Emit(EventCollection.AlarmPrisonEndEvent);
                CurAlarmEvent = null;
                AlarmID = 0;
                _bubbleMsg.ShowPrisonProcess(false, 0, null);
            }
        }

        /// <summary>
        /// While in the alarm black house, every BlackHouseHeal[0] seconds this adds
        /// BlackHouseHeal[1] percent of each status attribute's total. Example: total 200 at 10
        /// percent adds 20.
        /// </summary>
        private void UpdatePropertyInAlarmBalckHouse(float dt)
        {
            if (GetCurState() == eState.PrisonAlarmBlackHouse)
            {
                _blackRoomTimer += dt;
                if (_blackRoomTimer >= tGlobal.BlackHouseHeal.intArrValue[0])
                {
                    foreach (var tPatientStatus in PatientConfig.GetStatus_change)
                    {
                        var value = Mathf.FloorToInt(
                            GetProperty((Attributes)tPatientStatus[0]).nTotalValue *
                            tGlobal.BlackHouseHeal.intArrValue[1] / 100f);
                        SetProperty((Attributes)tPatientStatus[0], value);
                    }

                    _blackRoomTimer = 0;
                }
            }
        }

        /// <summary>
        /// Attributes currently below the fight threshold, each mapped to the repeating timer that
        /// rolls for a fight; the dictionary keeps at most one timer per attribute.
        /// </summary>
        private Dictionary<Attributes, TimeTickInfo> _lowerAttributes = new(8);

        /// <summary>
        /// When a fight-capable attribute first drops below the global threshold, this starts an
        /// endless ticker. It calls CheckFight on the interval found in the patient's fight row at
        /// index 1. The warning icon is shown only while the prisoner is still checked in and not
        /// graduating or leaving.
        /// </summary>
        protected override void OnTickAttribute(Attributes attribute, long oldValue, long newValue)
        {
            if (!_lowerAttributes.ContainsKey(attribute) && _patient.GetFight.ContainsKey(attribute) &&
                newValue < tGlobal.GetPor20222().intValue)
            {
                _lowerAttributes.Add(attribute,
                    TimerMgr.StartTimeTick(0, null, x => { CheckFight(attribute); }, null, int.MaxValue,
                        _patient.GetFight[attribute][1]));
                if (!PrisonData.checkOut && GetCurState() != eState.PrisonGraduate &&
                GetCurState() != eState.PrisonLeave)
                {
                    _bubbleMsg.SetPoppingIconShow(true, _lowerAttributes.Keys.ToList());
                }
            }
        }

        /// <summary>
        /// Once the attribute rises above the fight row's index 0 value, its ticker is cancelled
        /// and removed. The icon then shows the remaining low attributes, or is hidden if none
        /// remain or the prisoner is leaving.
        /// </summary>
        protected override void OnAddAttribute(Attributes attributes, long curValue)
        {
            base.OnAddAttribute(attributes, curValue);
            if (_patient.GetFight.ContainsKey(attributes))
            {
                var values = _patient.GetFight[attributes];
                if (_lowerAttributes.ContainsKey(attributes) && curValue > values[0])
                {
                    TimerMgr.CancelTicker(_lowerAttributes[attributes].TickId);
                    _lowerAttributes.Remove(attributes);
                    if (_lowerAttributes.Count > 0 && !PrisonData.checkOut && GetCurState() != eState.PrisonGraduate &&
                        GetCurState() != eState.PrisonLeave)
                    {
                        _bubbleMsg.SetPoppingIconShow(true, _lowerAttributes.Keys.ToList());
                    }
                    else
                        _bubbleMsg.SetPoppingIconShow(false);
                }
            }
        }

        /// <summary>
        /// Rolls a percent chance from index 2 of the fight row. Example: a value of 15 enters a
        /// fight when Range(0, 100) returns 0 to 14. The analytics event is sent only if the state
        /// change succeeded.
        /// </summary>
        protected void CheckFight(Attributes attribute)
        {
            if (!CanEnterFight())
                return;
            var values = _patient.GetFight[attribute];
            if (UnityEngine.Random.Range(0, 100) < values[2])
            {
                if (EnterFightState())
                {
                    GameAnalytics.NewBusinessEvent("status_xiaobaoluan",
                        $"{{\"status_type\":{(int)attribute},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime},\"scene_id\":{GamePlayer.GetModel<SceneModel>().CurSceneCfg.id}}}");
                }
            }
        }

        /// <summary>
        /// Fights are blocked from 06:00 through 15:29 game time; before 06:00 or from 15:30 on
        /// they depend on state. Example: 15:29 returns false, 15:30 passes the time check. Beyond
        /// that the prisoner must be in PrisonJailing and the model must allow a fight in its min
        /// region.
        /// </summary>
        protected bool CanEnterFight()
        {
            var curHour = GameTimerManager.Instance.GetGameTime();
            if (curHour.hour >= 6)
            {
                if (curHour.hour < 15 || curHour.hour == 15 && curHour.minute < 30)
                {
                    return false;
                }
            }
            if (_stateMachine.eCurrentState == eState.PrisonJailing)
            {
                if (_model.CanEnterFight(PatientMinRegion))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// If the state machine accepts PrisonFight, this shows a progress bar for Faith and Safety
        /// and registers the fight with the model. Example: Faith at 60 of 100 gives a current
        /// share of 0.6, a target of 0 and a step of (0 − 0.6) × 0.02 = −0.012.
        /// </summary>
        protected bool EnterFightState()
        {
            if (_stateMachine.ChangeState(eState.PrisonFight))
            {
                var values = new List<(Attributes attributes, float addPer, float curValuePer, float totalValuePer)>();
                Attributes[] tPatientStatuses = new[] { Attributes.Faith, Attributes.Safety };
                foreach (var tPatientStatus in tPatientStatuses)
                {
                    if (!HasProperty(tPatientStatus))
                        continue;
                    var curValue = GetProperty(tPatientStatus);
                    var currCurValuePer = Math.Clamp(curValue.current / (float)curValue.nTotalValue, 0, 1);
                    var totalValuePer = Math.Clamp(0f / curValue.nTotalValue, 0, 1);
                    var addPer = (totalValuePer - currCurValuePer) * 0.02f;
                    values.Add((tPatientStatus, addPer, currCurValuePer, totalValuePer));
                }

                if (values.Count > 0)
                    ShowPrisonProgress(true, 1, values);
                _model.PatientEnterFight(PatientMinRegion);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies the same time and state checks as a real roll, with no random chance, and
        /// reports whether the fight was allowed.
        /// </summary>
        public bool ForceToFightInEditor()
        {
            var result = CanEnterFight();
            if (result)
            {
                EnterFightState();
            }

            return result;
        }

        /// <summary>
        /// The reaction to health running out depends on the state: a beaten fighter goes back into
        /// a fight, an alarm target falls into death sleep, and a rioter dies and reports a riot
        /// death.
        /// </summary>
        protected override void OnHpLessThanZero()
        {
            base.OnHpLessThanZero();
            switch (GetCurState())
            {
                case eState.FightBeAttack:
                    EnterFightState();
                    break;
                case eState.PriosnAlarmBeAttack:
                    ChangeToState(eState.PrisonDeathSleep, true);
                    break;
                case eState.PrisonRiot:
                    EventCollection.DeathInRiot.isPatient = true;
                    EventCollection.DeathInRiot.prison = this;
                    EventEmitter.Emit(EventCollection.DeathInRiot);
                    ChangeToState(eState.Death);
                    break;
            }
        }

        /// <summary>
        /// Despite its name, this looks at Faith. At zero or below it ends any alarm as a failure,
        /// and it forces death sleep only if the current state is listed in global entry 50002.
        /// </summary>
        protected void CheckHealthLessThanZero()
        {
            var currFaith = GetProperty(Attributes.Faith);
            if (currFaith.current <= 0)
            {
                EndAlarmEvent(false);
                int[] symptoms = Table<tGlobal>.FindItemByID(50002).intArrValue;
                if (symptoms.Contains((int)GetCurState()))
                {
                    ChangeToState(eState.PrisonDeathSleep, true);
                }
            }
        }

        /// <summary>
        /// Staff messages are forwarded to the current state. StartFightGraduate is handled here,
        /// and the model records the prisoner only when the state change is accepted. Other codes
        /// are logged as unhandled.
        /// </summary>
        public void HandlleMsg(eMsgCode code)
        {
            switch (code)
            {
                case eMsgCode.EndFurInteract:
                case eMsgCode.StartGraduate:
                case eMsgCode.BeAttack:
                case eMsgCode.ReveicePatient:
                case eMsgCode.SendToTarget:
                    _stateMachine.CurrentState.HandleMsg(code);
                    break;
                case eMsgCode.StartFightGraduate:
                    if (_stateMachine.ChangeState(eState.PrisonFightGraduate))
                    {
                        _model.AddFightReslovePatient(PatientMinRegion, PrisonData);
                    }

                    break;
                default:
                    ULogger.Error(1, "未处理的员工指令 " + code.ToString());
                    break;
            }
        }

        /// <summary>
        /// Reacts only to riot changes in this prisoner's region. Peace releases prisoners from the
        /// black house into the timetable state. When a riot ends either way, dead prisoners are
        /// restored to full health and sent to the black house, and active rioters go to riot
        /// graduation.
        /// </summary>
        protected override void RiotStateChange(Event @event)
        {
            base.RiotStateChange(@event);
            var riotTypeChangeEvent = @event as RiotTypeChangeEvent;
            if (riotTypeChangeEvent.regionId != PrisonData.regionId)
                return;
            var riotState = riotTypeChangeEvent.riotState;
            switch (riotState)
            {
                case RiotState.Peace:
                    if (GetCurState() == eState.BlackHouse)
                    {
                        ForceToTimetableState();
                    }

                    break;
                case RiotState.RiotSuccess:
                case RiotState.RiotFail:
                    if (GetCurState() == eState.Death)
                    {
                        _properties[Attributes.Health] = (_patient.hp, _patient.hp, 0, _patient.hp);
                        ChangeToState(eState.BlackHouse);
                    }
                    else if (GetCurState() == eState.PrisonRiot)
                    {
                        ChangeToState(eState.PrisonRiotGraduate);
                    }

                    break;
            }
        }

        /// <summary>
        /// Ends any alarm and cancels every fight ticker before the base release, so no timer fires
        /// CheckFight on a freed entity.
        /// </summary>
        public override void Free()
        {
            EndAlarmEvent(false);
            foreach (var tickInfo in _lowerAttributes.Values)
                TimerMgr.CancelTicker(tickInfo.TickId);
            _lowerAttributes.Clear();
            base.Free();
        }

        /// <summary>
        /// Checked-in prisoners start at a random idle point of their bed room, in the state the
        /// timetable asks for. A graduation slot falls back to the default act if the model says
        /// they cannot graduate yet. New arrivals start in PrisonCheckIn.
        /// </summary>
        protected void StartStateMachine()
        {
            if (PrisonData.checkIn)
            {
                var entity = EntityManager.GetEntityByConfigId(PatientBedRoom) as EntityRoom;
                GameObject.transform.position = entity.RoomIdlePoints.GetRandomPoint();
                var cur = Table<tEvent>.FindItemByID(TimeTable.GetBehavior(TCharacterType.type).events).eState;
                if (cur == eState.PrisonGraduate)
                {
                    if (!_model.CheckIsGraduate(PrisonData))
                    {
                        cur = Table<tEvent>.FindItemByID(TCharacterType.act_default).eState;
                    }
                }

                _stateMachine.Start(cur);
                ChangeAniModel(GetCurBaseState(),_patient.rank);
            }
            else
            {
                _stateMachine.Start(eState.PrisonCheckIn);
                ChangeAniModel(GetCurBaseState(),_patient.rank);
            }
        }

        /// <summary>
        /// Entry side effects per state. Both black-house states raise the room count, clear crazy
        /// buffs, darken materials and restore attributes to their floors. OnStateExit undoes the
        /// count.
        /// </summary>
        public override void OnStateStart(eState eState)
        {
            base.OnStateStart(eState);
            switch (eState)
            {
                case eState.BlackHouse:
                case eState.PrisonAlarmBlackHouse:
                    ClearBuff(eBuffType.crazy);
                    SendBlackHouseNumChangeEvent(1);
                    SetMaterialsNightValue(1);
                    SetPropertyToMinValue();
                    break;
                case eState.PrisonCheckIn:
                    SetMaterialsNightValue(1);
                    break;
                case eState.PrisonFight:
                case eState.PrisonRiot:
                case eState.FightBeAttack:
                case eState.Death:
                    if (IsCrazy)
                    {
                        SetLeaveCrazy();
                    }

                    break;
                // Fight graduation reports the min region to the police event, while riot
                // graduation below reports the full region.
                case eState.PrisonFightGraduate:
                    EventCollection.PatientPoliceEventEvent.entityPrison = this;
                    EventCollection.PatientPoliceEventEvent.regionId = PatientMinRegion;
                    EventEmitter.Emit(EventCollection.PatientPoliceEventEvent);
                    break;
                case eState.PrisonRiotGraduate:
                    SetMaterialsNightValue(0);
                    EventCollection.PatientPoliceEventEvent.entityPrison = this;
                    EventCollection.PatientPoliceEventEvent.regionId = PatientRegion;
                    EventEmitter.Emit(EventCollection.PatientPoliceEventEvent);
                    break;
                case eState.PrisonGraduate:
                    _bubbleMsg.SetPoppingIconShow(false);
                    break;
                case eState.GuardGraduate:
                    _model.WaitCheckOut(PrisonData);
                    break;
                case eState.PrisonTreat:
                    SetMaterialsNightValue(0);
                    break;
            }
        }

        /// <summary>
        /// Picks the next state, defaulting to the character's default act. Returning to bed
        /// follows the timetable unless it asks for graduation. Check-in sends the prisoner to bed,
        /// applying low-patient values and the buff once. Graduation pays out and leaves. Failed
        /// treatment goes to the alarm black house. Failed graduations and leaving mark the entity
        /// for destruction, which stops any further transition.
        /// </summary>
        public override void OnStateFinish(eState eState, eStateCode code)
        {
            var nextState = Table<tEvent>.FindItemByID(TCharacterType.act_default).eState;
            switch (eState)
            {
                case eState.ReturnBedroom:
                    EventCollection.GuideSceneStartEvent.target = this;
                    EventCollection.GuideSceneStartEvent.sceneEventType = SceneEventType.PatintEndReturnBedroom;
                    EventEmitter.Emit(EventCollection.GuideSceneStartEvent);
                    var next = Table<tEvent>.FindItemByID(TimeTable.GetBehavior(TCharacterType.type).events).eState;
                    if (next != eState.PrisonGraduate)
                    {
                        nextState = next;
                    }

                    break;
                case eState.PrisonCheckIn:
                    if (PrisonData.lowPatient)
                    {
                        SetLowProperties();
                        var buffId =
                            tGlobal.GetLowPatientBuffId(
                                tGlobal.GetLowPatientAttribute(GamePlayer.GetModel<PrisonModel>().GetLowIndex()));
                        if (!ContainsBuff(buffId))
                        {
                            AddBuff(buffId);
                        }
                    }

                    nextState = eState.ReturnBedroom;
                    break;
                case eState.PrisonGraduate:
                    // The model returns the payout, which is shown as money after an effect is
                    // spawned at the prisoner's position.
                    var value = _model.PrisonGraduate(PrisonData);
                    EffectT.CreateEffect(8, LayerDefine.Effect, LoaderMgr.Priority.EFFECT, false, true, false, true,
                        (effect) =>
                        {
                            if (effect != null)
                            {
                                effect.transform.position = GameObject.transform.position;
                            }
                        });
                    ShowNumMoney(value);
                    nextState = eState.PrisonLeave;
                    break;
                case eState.PrisonFightGraduate:
                case eState.PrisonRiotGraduate:
                case eState.PrisonRunout:
                case eState.PrisonJumpout:
                    _model.FailerGraduate(PrisonData);
                    WaitDestroy = true;
                    break;
                case eState.PrisonLeave:
                    WaitDestroy = true;
                    break;
                case eState.PrisonEat:
                    // Leaving the meal without finishing is reported as missing food.
                    if (code != eStateCode.Finish)
                    {
                        EventCollection.NoItemEvent.itemType = ItemType.Food;
                        EventEmitter.Emit(EventCollection.NoItemEvent);
                    }

                    break;
                case eState.PrisonDeathSleep:
                    nextState = eState.PrisonTreatDeath;
                    break;
                case eState.PrisonTreat:
                case eState.PrisonTreatDeath:
                    if (code == eStateCode.Failure)
                    {
                        nextState = eState.PrisonAlarmBlackHouse;
                    }

                    break;
            }

            if (!WaitDestroy)
                _stateMachine.ChangeState(nextState);
        }

        /// <summary>
        /// Pairs with OnStateStart: leaving either black house lowers the room count by one and
        /// clears all buffs.
        /// </summary>
        public override void OnStateExit(eState eState)
        {
            base.OnStateExit(eState);
            if (eState == eState.BlackHouse || eState == eState.PrisonAlarmBlackHouse)
            {
                SendBlackHouseNumChangeEvent(-1);
                ClearBuff();
            }
        }

        /// <summary>
        /// Sends the count change for the black-house room of this prisoner's region; +1 on entry
        /// and −1 on exit keep the count balanced.
        /// </summary>
        private void SendBlackHouseNumChangeEvent(int count)
        {
            var room = EntityManager.GetEntityRoomByType(eRoomType.BlackHouse, PatientRegion);
            EventCollection.EntryBlackRoom.roomId = room.ConfigId;
            EventCollection.EntryBlackRoom.changeNum = count;

            EventEmitter.Emit(EventCollection.EntryBlackRoom);
        }

        /// <summary>
        /// Follows timetable changes for this character type, and does nothing before start or once
        /// marked for destruction. A beaten fighter ignores a move back to jailing. Checked-in
        /// prisoners switch to the new slot's state, and a timed-out alarm is closed when that
        /// works. A graduation slot only forces the default act when graduation is not allowed.
        /// </summary>
        protected override void OnTimeTableChange(BehaviorChangeEvent behaviorChangeEvent)
        {
            if (_stateMachine == null || WaitDestroy)
                return;
            if (behaviorChangeEvent.npc == _tCharacterType.type)
            {
                var pre = Table<tEvent>.FindItemByID(behaviorChangeEvent.pre.events);
                var now = Table<tEvent>.FindItemByID(behaviorChangeEvent.now.events);
                var cur = GetCurState();
                if (cur == eState.FightBeAttack)
                {
                    if (now.eState == eState.PrisonJailing)
                    {
                        return;
                    }
                }

                var success = false;
                if (PrisonData.checkIn && GetCurState() != eState.PrisonCheckIn)
                {
                    if (now.eState == eState.PrisonGraduate)
                    {
                        if (!((PrisonModel)GamePlayer.MainPlayer.GetModel(typeof(PrisonModel))).CheckIsGraduate(PrisonData))
                        {
                            if (cur == eState.FightBeAttack)
                            {
                                return;
                            }

                            success = _stateMachine.ChangeState(Table<tEvent>
                                .FindItemByID(TCharacterType.act_default).eState);
                        }
                    }
                    else if (_stateMachine.eCurrentState != now.eState)
                    {
                        success = _stateMachine.ChangeState(now.eState);
                        if (success)
                        {
                            if (AlarmID != 0)
                            {
                                EndAlarmEvent(false, true);
                            }
                        }
                    }
                }

                // If a meal or shower slot ended while the prisoner was still in it and the switch
                // succeeded, the missing item is reported.
                if (pre.eState == eState.PrisonEat && cur == eState.PrisonEat)
                {
                    if (success)
                    {
                        EventCollection.NoItemEvent.itemType = ItemType.Food;
                        EventEmitter.Emit(EventCollection.NoItemEvent);
                    }
                }

                if (pre.eState == eState.PrisonTakeShower && cur == eState.PrisonTakeShower)
                {
                    if (success)
                    {
                        EventCollection.NoItemEvent.itemType = ItemType.Temp;
                        EventEmitter.Emit(EventCollection.NoItemEvent);
                    }
                }
            }
        }

        public void ChangeToState(eState state, bool force = false)
        {
            _stateMachine.ChangeState(state, force);
        }

        /// <summary>
        /// Forces the state the current timetable slot asks for, using the same graduation fallback
        /// as StartStateMachine.
        /// </summary>
        public void ForceToTimetableState()
        {
            var timetableState = Table<tEvent>.FindItemByID(TimeTable.GetBehavior(TCharacterType.type).events).eState;
            if (timetableState == eState.PrisonGraduate)
            {
                if (!_model.CheckIsGraduate(PrisonData))
                {
                    timetableState = Table<tEvent>.FindItemByID(TCharacterType.act_default).eState;
                }
            }

            ChangeToState(timetableState, true);
        }


    }
}
