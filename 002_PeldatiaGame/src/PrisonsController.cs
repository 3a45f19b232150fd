/*
 * Runs the patient side of a prison scene: it spawns saved and bus-delivered patient entities,
 * ticks them each frame, and drives alarm events, a peace, wait, riot and black-room riot cycle,
 * police cars, and the riot screen with its paid skills. OnStartup fetches the models, queues
 * patient creation, hooks Update onto the shared mono adaptor, registers event handlers and builds
 * the alarm triggers last. OnExited reverses this and frees the buses, patients, police cars and
 * police it holds. Update ticks patients, buses, attribute timers, the riot state machine, police
 * and random crazy picks, and runs alarms only once the saved patients have loaded. The _prisons
 * list and the riot state kept in PrisonModel are shared across these parts, and that riot state
 * decides which riot tick runs each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Framework.Common;
using Peldatia.Game.Tables;
using UnityEngine;

namespace Peldatia.Game
{
    public class PrisonsController : Controller
    {
        #region 警报系统
        /// <summary>
        /// Id handed to the next AlarmEvent. It starts at 1 and is incremented only when
        /// PickAlarmPatients builds an event, so ids stay unique for the controller's life, even
        /// across ClearAlarm.
        /// </summary>
        private uint _alarmEventIndex = 1;
        /// <summary>
        /// Active alarm events keyed by their id. StartNewAlarmEvent and PrisonEndAlarmEvent add to
        /// and remove from this map and _alarmKeys together, so the two always hold the same ids.
        /// </summary>
        private Dictionary<uint, AlarmEvent> _alarmEvents = new Dictionary<uint, AlarmEvent>(8);
        /// <summary>
        /// Same ids as _alarmEvents, kept in start order so OnClickAlarmUi can step through events
        /// in a stable sequence.
        /// </summary>
        private List<uint> _alarmKeys = new List<uint>(8);
        /// <summary>
        /// True only while the alarm guide runs: the guide is enabled, its group is not yet
        /// finished, and the current scene is the one StartAlarm checks for. It decides both which
        /// triggers exist and whether a fired trigger is consumed.
        /// </summary>
        private bool _inguide;
        /// <summary>
        /// Candidate triggers polled by UpdateAlarm. StartAlarm rebuilds the list and ClearAlarm
        /// empties it, so StartAlarm must run before the first UpdateAlarm or ClearAlarm.
        /// </summary>
        private List<AlarmTrigger> _triggers;
        /// <summary>
        /// Round-robin position into _alarmKeys for the alarm button. It is reset to 0 when
        /// triggers are rebuilt.
        /// </summary>
        private int _clickIndex;
        
        /// <summary>
        /// Builds the trigger list for this scene. In guide mode it holds only the single guide
        /// alarm read from the global table. Otherwise it holds every alarm configured for the
        /// scene except that guide alarm, so the guide alarm can fire only during the guide. It
        /// reads _guideModel and _sceneModel, which OnStartup assigns first.
        /// </summary>
        protected void StartAlarm()
        {
            _inguide = false;
            if (SystemSetting.Instance.UseGuide && 
                !_guideModel.GuideData.finishedGuideGroupIds.Contains(Table<tGlobal>.FindItemByID(40012).intValue))
            {
                _inguide = true;
            }

            // The guide path is limited to one scene. In any other scene the normal trigger set is
            // used even if the guide group is unfinished.
            if (_sceneModel.CurSceneCfg.id != 101101)
            {
                _inguide = false;
            }
            
            uint testPrisonAlarmId = Table<tGlobal>.FindItemByID(40013).intValue;
            if (_inguide)
            {
                _triggers = new List<AlarmTrigger>(1);
                _triggers.Add(new AlarmTrigger(Table<tAlarm>.FindItemByID(testPrisonAlarmId)));
            }
            else
            {
                tAlarm[] alarms = Table<tAlarm>.FinItemsByMatch("scene", _sceneModel.CurSceneCfg.id);
                _triggers = new List<AlarmTrigger>(alarms.Length);
                for (int i = 0; i < alarms.Length; i++)
                {
                    // The guide alarm is left out of the normal set, so it fires only through the
                    // single-trigger guide list.
                    if (alarms[i].id != testPrisonAlarmId)
                    {
                        _triggers.Add(new AlarmTrigger(alarms[i]));
                    }
                }
            }
            
            _clickIndex = 0;
        }

        /// <summary>
        /// Tears down all alarm state. Each event is cleared before the map is emptied, so events
        /// can release what they hold. _alarmEventIndex is kept, so events created after a rebuild
        /// never reuse an old id.
        /// </summary>
        protected void ClearAlarm()
        {
            _triggers.Clear();
            foreach (var alarmEvent in _alarmEvents)
            {
                alarmEvent.Value.Clear();
            }

            _alarmEvents.Clear();
            _alarmKeys.Clear();
        }
        
        /// <summary>
        /// Polls every trigger each frame, but only while the riot state is Peace or BlackRoom, so
        /// no alarm starts while a riot is pending or running. A trigger that hits must also pass
        /// its sub-conditions and find patients. Outside the guide a trigger stays in the list and
        /// may fire again whenever Hit returns true. In the guide it is removed once its event
        /// starts.
        /// </summary>
        protected void UpdateAlarm(float dt)
        {
            if (_prisonModel.GerRiotState() != RiotState.Peace &&
                _prisonModel.GerRiotState() != RiotState.BlackRoom)
            {
                return;
            }
            
            long nowInSecond = GameTimerManager.Instance.GetGameTimeInSeconds();
            // The loop walks backwards because the guide branch removes the current trigger by
            // index. That keeps the triggers not yet visited at their indices.
            for (int i = _triggers.Count - 1; i >= 0; i--)
            {
                AlarmTrigger trigger = _triggers[i];
                if (trigger.Hit(nowInSecond))
                {
                    ULogger.Log(ULogModule.None, $"警报命中 {trigger.config.warnningType} {trigger.config.id}");
                    if (CheckSubCondition(trigger.config))
                    {
                        // Returns null when no suitable patients, or not enough special patients,
                        // are found. In that case nothing happens this frame and the trigger is
                        // polled again next frame.
                        var alarmEvent = PickAlarmPatients(trigger.config);
                        if (alarmEvent != null)
                        {
                            if (_inguide)
                            {
                                // The guide alarm starts only when no full-screen UI is open, the
                                // patcher progress bar is nearly complete, and some nurse can
                                // leave her current state. If any of these fails, the picked event
                                // is cleared and the trigger is kept for a later frame.
                                if (UIManager.UILayerRoot[eUILayerType.FullScreen].childCount == 0 && 
                                    UIPatcherView.InitialProgressBar >= 0.98f && 
                                    HasIdleNurse())
                                {
                                    StartNewAlarmEvent(alarmEvent);
                                    _triggers.RemoveAt(i);    
                                }
                                else
                                {
                                    alarmEvent.Clear();
                                }
                            }
                            else
                            {
                                StartNewAlarmEvent(alarmEvent);    
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true at the first staff entity whose character type is Nurse and whose current
        /// state can be exited. It returns false when there are no staff entities or none
        /// qualifies.
        /// </summary>
        private bool HasIdleNurse()
        {
            var staffs = EntityManager.GetEntitiesByType(Entity.EntityType.Staff);
            if (staffs == null)
            {
                return false;
            }
            
            foreach (var entity in staffs)
            {
                EntityStaff staff = entity as EntityStaff;
                if (staff.TCharacterType.type == eCharacterType.Nurse)
                {
                    if (staff.CurrentStateCanExit())
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        
        /// <summary>
        /// The event is added to both collections before SendAlarmUIUpdateEvent, because that
        /// method counts patients across _alarmEvents; the new event's patients are then included
        /// in the badge count. Afterwards the event starts, analytics and AlarmStartEvent are sent,
        /// and the model records the game time of this alarm.
        /// </summary>
        private void StartNewAlarmEvent(AlarmEvent alarmEvent)
        {
            _alarmEvents.Add(alarmEvent.eventIndexId, alarmEvent);
            _alarmKeys.Add(alarmEvent.eventIndexId);
            SendAlarmUIUpdateEvent();
            alarmEvent.Start();
            // The doubled braces are literal braces in the interpolated string, so an alarm id of
            // 7 yields the payload {"alarm_type":"7"}.
            GameAnalytics.NewBusinessEvent("trigger_alarm", $"{{\"alarm_type\":\"{alarmEvent.alarm.id}\"}}");
            ULogger.Log(ULogModule.None, $"警报事件开始 {alarmEvent.alarm.warnningType} 选中病人数：{alarmEvent.entities.Count}");
            // AlarmStartEvent is a shared instance from EventCollection. Its field is overwritten
            // before each emit, so listeners must read it during the emit.
            EventCollection.AlarmStartEvent.alarmType = alarmEvent.alarm.warnningType;
            EventEmitter.Emit(EventCollection.AlarmStartEvent);
            _prisonModel.SetLastGameTimeAlarm(GameTimerManager.Instance.GetGameTimeInSeconds());
        }

        /// <summary>
        /// Chooses the patients an alarm affects. The target count comes from SelectNumbers by
        /// prison count. The scan then starts at a random prison and wraps once round _prisons.
        /// Special patient types fill their slots first; other patients must pass every select
        /// condition. It returns an event only if something was chosen and all special slots were
        /// filled, and consumes an id only in that case.
        /// </summary>
        private AlarmEvent PickAlarmPatients(tAlarm alarm)
        {
            int selectNumber = 0;
            int prisonCount = (int)_prisonModel.GetTotalPrisonCount();
            // Each row is [threshold, count]. The last row whose threshold is at most the prison
            // count wins, and the scan stops at the first threshold above it. With rows
            // [0,1],[10,2],[20,3] and 15 prisons the loop sets 1, then 2, then breaks, so 2
            // patients are wanted. A first threshold above the count leaves 0.
            foreach (int[] info in alarm.SelectNumbers)
            {
                if (prisonCount < info[0])
                {
                    break;
                }
                selectNumber = info[1];
            }

            // allCount becomes the wanted total minus the number of special types, and the result
            // stops growing once its size reaches allCount, special entries included. With 3
            // wanted and one special type, allCount is 2 and the scan stops at two picks.
            int allCount = selectNumber;
            int specialCount = alarm.patientType == null ? 0 : alarm.patientType.Length;
            CapList<EntityPrison> result = CapacitiblePool<CapList<EntityPrison>>.Alloc(allCount);
            int specialRecordCount = 0;
            allCount -= specialCount;
            // The start is random and the index wraps to 0 at the end, so each prison is visited
            // exactly once in a rotated order. That spreads alarms over different patients. With
            // an empty list the loop body never runs.
            int random = UnityEngine.Random.Range(0, _prisons.Count);
            for (int i = 0; i < _prisons.Count; i++, random++)
            {
                if (random >= _prisons.Count)
                {
                    random = 0;
                }
                
                {
                    EntityPrison prison = _prisons[random];
                    // Prisons that already belong to an alarm, are waiting to be destroyed, or are
                    // in a state not listed in patientStates are skipped before any further check.
                    if (prison.AlarmID != 0 ||
                        prison.WaitDestroy ||
                        !alarm.patientStates.Contains(prison.GetCurState()))
                    {
                        continue;
                    }
                }

                // A prison whose patient type is listed is taken at once, without checking
                // selectCondition, as long as special slots remain. Once the slots are full, later
                // special-type patients go through the normal conditions like anyone else.
                if (specialRecordCount < specialCount &&
                    alarm.patientType.Contains(_prisons[random].PrisonData.tPatientId))
                {
                    result.Add(_prisons[random]);
                    specialRecordCount++;
                    
                    if (result.Count >= allCount)
                    {
                        break;
                    }
                    continue;
                }

                // All select conditions must pass. A failing condition sets checkPrison to null,
                // and the guard at the top of the loop then skips the remaining conditions.
                EntityPrison checkPrison = _prisons[random];
                foreach (uint id in alarm.selectCondition)
                {
                    if (checkPrison == null)
                    {
                        break;
                    }
                    
                    tSelectCondition condition = Table<tSelectCondition>.FindItemByID(id);
                    switch (condition.selectType)
                    {
                        // Type 0 rejects the prison if its room holds furniture of type select1[0]
                        // whose level is above select1[1].
                        case 0: 
                        {
                            foreach (KeyValuePair<int,Furniture> furData in _sceneModel
                                .GetRoomData(checkPrison.PrisonData.roomId)
                                .listFurData)
                            {
                                if (furData.Value.typeId == condition.select1[0] &&
                                    furData.Value.level > condition.select1[1])
                                {
                                    checkPrison = null;
                                    break;
                                }
                            }
                            break;
                        }
                        // Type 1 is the mirror of type 0: it rejects when furniture of that type
                        // in the room has a level below select1[1].
                        case 1:
                        {
                            foreach (KeyValuePair<int,Furniture> furData in _sceneModel
                                .GetRoomData(checkPrison.PrisonData.roomId)
                                .listFurData)
                            {
                                if (furData.Value.typeId == condition.select1[0] &&
                                    furData.Value.level < condition.select1[1])
                                {
                                    checkPrison = null;
                                    break;
                                }
                            }
                            break;
                        }
                        // Type 3 rejects when the first value GetProperty returns for attribute
                        // select1[0] is above select1[1]. Type 4 below rejects when that value is
                        // below it.
                        case 3:
                        {
                            var property = checkPrison.GetProperty((Attributes)condition.select1[0]);
                            if (property.Item1 > condition.select1[1])
                            {
                                checkPrison = null;
                            }
                            break;
                        }
                        case 4:
                        {
                            var property = checkPrison.GetProperty((Attributes)condition.select1[0]);
                            if (property.Item1 < condition.select1[1])
                            {
                                checkPrison = null;
                            }
                            break;
                        }
                        // Type 5 keeps only prisons that carry the buff whose id is select1[0].
                        case 5:
                        {
                            if (!checkPrison.ContainsBuff(((uint)condition.select1[0])))
                            {
                                checkPrison = null;
                            }
                            break;
                        }
                        // Type 6 keeps the prison only if its lowest property value is at most
                        // select1[0]. The early break leaves the switch with checkPrison still
                        // set.
                        case 6:
                        {
                            var minValue = checkPrison.GetLowestPropertyValue();
                            if (minValue <= condition.select1[0])
                            {
                                break;    
                            }
                            checkPrison = null;
                            break;
                        }
                        // Any other selectType, including 2, is logged and rejects the prison, so
                        // an unsupported condition can never let a patient through.
                        default:
                            ULogger.Error(ULogModule.None, $"还不支持的查找条件类型 tSelectCondition {condition.selectType}");
                            checkPrison = null;
                            break;
                    }
                }

                if (checkPrison != null)
                {
                    result.Add(checkPrison);
                    if (result.Count >= allCount)
                    {
                        break;
                    }
                }
            }

            // A picked event needs at least one patient and every special slot filled. Otherwise
            // null is returned and _alarmEventIndex is left unchanged.
            if (result.Count > 0 && specialRecordCount == specialCount)
            {
                AlarmEvent alarmEvent = new AlarmEvent(_alarmEventIndex, result, alarm);
                _alarmEventIndex++;
                return alarmEvent;
            }
            return null;
        }

        /// <summary>
        /// Checks extra requirements stored as [type, id] pairs; every pair must pass. Type 1 needs
        /// the region open, type 2 needs the room open, and type 3 needs a patient with that config
        /// id present in _prisons. A null or empty list passes, and an unknown type is logged but
        /// does not fail the check.
        /// </summary>
        private bool CheckSubCondition(tAlarm alarm)
        {
            if (alarm.subCondition == null || alarm.subCondition.Length == 0)
            {
                return true;
            }
            
            uint[][] pair = alarm.GetSubCondition();
            for (int i = 0; i < pair.Length; i++)
            {
                uint[] type = pair[i];
                switch (type[0])
                {
                    // The break in each case leaves only the switch, so the loop goes on to the
                    // next pair. Falling through to return false happens when the region or room
                    // is missing or not open.
                    case 1: // 监管区
                        var region = _sceneModel.GetRegionData(type[1]);
                        if (region != null)
                        {
                            if (region.state == BuildStates.Open)
                            {
                                break;
                            }
                        }
                        return false;
                    case 2: // 房间
                        var room = _sceneModel.GetRoomData(type[1]);
                        if (room != null)
                        {
                            if (room.state == BuildStates.Open)
                            {
                                break;
                            }
                        }
                        return false;
                    case 3: //病人是否在未脱身
                        var checkPatient = _prisons.Find(x =>
                        {
                            if (x.PrisonData.tPatientId == type[1])
                            {
                                return true;
                            }
                            return false;
                        });
                        if (checkPatient != null)
                        {
                            break;
                        }
                        return false;
                    default:
                        ULogger.Error(ULogModule.None, $"还不支持的条件类型 {type[0]}");
                        break;
                }
            }
            
            return true;
        }
        
        /// <summary>
        /// Number of active alarm events. CanRiot uses it to block any riot while an alarm is
        /// running.
        /// </summary>
        protected int CurAlarmEventCount => _alarmEvents.Count;

        /// <summary>
        /// Handler given to the alarm UI. Each click zooms the camera onto a random patient of the
        /// next active event, cycling through events in start order. The wrap check runs before
        /// indexing, so after events are removed the index restarts at 0. With two events, clicks
        /// go to event 0, 1, 0, 1.
        /// </summary>
        private void OnClickAlarmUi()
        {
            if (_clickIndex >= _alarmKeys.Count)
            {
                _clickIndex = 0;
            }
            
            var key = _alarmKeys[_clickIndex];
            var target = _alarmEvents[key].entities[UnityEngine.Random.Range(0, _alarmEvents[key].entities.Count)];
            EventCollection.CameraZoomTargetEvent.targetPos = target.GameObject.transform.position;
            EventCollection.CameraZoomTargetEvent.zoomType = CameraZoomType.MidZoom;
            EventCollection.CameraZoomTargetEvent.keepOffset = false;
            EventEmitter.Emit(EventCollection.CameraZoomTargetEvent);
            _clickIndex++;
        }
        
        /// <summary>
        /// Called as each patient of an alarm finishes. The event is torn down only when
        /// PrisonFinish reports it complete: the model counts one alarm of its warning type, the
        /// event is cleared and removed from both collections, and the badge count is resent. Ids
        /// no longer in the map are ignored.
        /// </summary>
        protected void PrisonEndAlarmEvent(Event @event)
        {
            AlarmPrisonEndEvent target = @event as AlarmPrisonEndEvent;
            if (_alarmEvents.TryGetValue(target.indexId, out var alarm) && alarm.PrisonFinish(target.entity))
            {
                ULogger.Log(ULogModule.None, $"警报事件结束 {alarm.alarm.warnningType}");
                _prisonModel.AddAlarmTimes(alarm.alarm.warnningType);
                alarm.Clear();
                _alarmEvents.Remove(target.indexId);
                _alarmKeys.Remove(target.indexId);
                SendAlarmUIUpdateEvent();
            }
        }

        /// <summary>
        /// When the configured guide group finishes while the alarm guide is running, the triggers
        /// are rebuilt. StartAlarm re-evaluates _inguide, so the guide's single trigger is replaced
        /// by the scene's normal trigger set.
        /// </summary>
        private void GuideGroupFinishEventAlarm(Event @event)
        {
            var evt = @event as GuideGroupFinishEvent;
            if (evt.guideId == Table<tGlobal>.FindItemByID(40014).intValue && _inguide)
            {
                ClearAlarm();
                StartAlarm();
            }
        }
        
        /// <summary>
        /// Sends the total number of patients across all active events; with no events the count is
        /// 0. OnClickAlarmUi is attached as the click handler each time.
        /// </summary>
        private void SendAlarmUIUpdateEvent()
        {
            int count = 0;
            foreach (var item in _alarmEvents)
            {
                count += item.Value.entities.Count;
            }
            EventCollection.AlarmUpdateEvent.count = count;
            EventCollection.AlarmUpdateEvent.onClick = OnClickAlarmUi;
            EventEmitter.Emit(EventCollection.AlarmUpdateEvent);
        }
        #endregion
        
        #region 生命周期
        /// <summary>
        /// Live patient entities. They are added in the CreatPatient load callback and removed when
        /// marked WaitDestroy in Update, in OnDestroyPrison, and in ClearEntity, which also frees
        /// them.
        /// </summary>
        private List<EntityPrison> _prisons = new List<EntityPrison>(32);

        /// <summary>
        /// Tick period per attribute, taken from tAttribute.changeTime. Only attributes with a
        /// positive period are present.
        /// </summary>
        private Dictionary<Attributes, float> _attrUpdateTimer = new Dictionary<Attributes, float>();
        /// <summary>
        /// Time accumulated per attribute since its last tick. It has the same keys as
        /// _attrUpdateTimer.
        /// </summary>
        private Dictionary<Attributes, float> _updateTimer = new Dictionary<Attributes, float>();
        private PrisonModel _prisonModel;
        protected SceneModel _sceneModel;
        protected GuideModel _guideModel;
        protected bool _riotGuideFinish;
        /// <summary>
        /// Time since the last random crazy pick. NewPickTime resets it and draws _pickCrazyTime,
        /// the next wait.
        /// </summary>
        private float _pickCrazyTimer;
        private float _pickCrazyTime;
        /// <summary>
        /// One counter shared by all attributes in UpdateAttr. An attribute that is due still waits
        /// until this counter reaches 5 seconds.
        /// </summary>
        private float _lastTimeUpdate;
        private float _adBusTick;
        /// <summary>
        /// _totalLoad counts the saved patients created at startup, and _curLoad counts finished
        /// patient loads. Alarms run only once _curLoad has caught up. Bus patients also raise
        /// _curLoad, which keeps the condition true afterwards.
        /// </summary>
        private int _totalLoad;
        private int _curLoad;

        /// <summary>
        /// Order matters. Models are fetched before anything reads them, saved patients are queued
        /// before the alarm start, and Update is hooked before base startup and event registration.
        /// StartAlarm runs last because it reads both the guide model and the scene model.
        /// </summary>
        public override void OnStartup(int startupParam)
        {
            _prisonModel = GamePlayer.GetModel<PrisonModel>();
            _sceneModel = GamePlayer.GetModel<SceneModel>();
            _staffModel = GamePlayer.GetModel<StaffModel>();
            _guideModel = GamePlayer.GetModel<GuideModel>();

            // The riot guide counts as finished when the guide is disabled or its group is done.
            // Otherwise its config is loaded and the current game time is stored as the reference
            // that CheckByNewHand compares against.
            if (!SystemSetting.Instance.UseGuide || 
                _guideModel.GuideData.finishedGuideGroupIds.Any(x => x == Table<tGlobal>.FindItemByID(40009).intValue))
            {
                _riotGuideFinish = true;
            }
            else
            {
                _guideRiot = Table<tGlobal>.FindItemByID(40009);
                _guideRiotTime = Table<tGlobal>.FindItemByID(40010);
                _guideRiotLastTime = GameTimerManager.Instance.GetGameTimeInSeconds();
            }

            NewPickTime();
            
            _totalLoad = 0;
            _curLoad = 0;
            
            // Each saved prison is counted and created at the origin. Creation is asynchronous, so
            // _curLoad rises later in the load callbacks.
            foreach (var prisons in _prisonModel.CurPrisonsData.prisonDatas)
            {
                _totalLoad += prisons.Value.Count;
                for (int i = 0; i < prisons.Value.Count; i++)
                {
                    CreatPatient(prisons.Value[i], Vector3.zero);
                }
            }

            // Only attributes with a positive changeTime get a periodic tick. Their elapsed timers
            // start at 0.
            var values = Table<tAttribute>.TableValues;
            foreach (var value in values)
            {
                if (value.changeTime > 0)
                {
                    _attrUpdateTimer.Add((Attributes)value.type, value.changeTime);
                    _updateTimer.Add((Attributes)value.type, 0);
                }
            }
           
            GlobalAdaptor.Instance.monoAdaptor.update += Update;
            base.OnStartup(startupParam);
            
            RegisterEvent();
            
            _prisonModel.CheckLowPatient();
            
            StartAlarm();
        }

        /// <summary>
        /// Each registration here is paired with an Unregister in OnExited.
        /// </summary>
        private void RegisterEvent()
        {
            EventEmitter.Register(typeof(PrisonDestroyEvent), OnDestroyPrison);
            EventEmitter.Register(typeof(PrisonCreatEvent), OnCreatPrison);
            EventEmitter.Register(typeof(OpenPatientInfoEvent), OnUpdateAttribute);
            EventEmitter.Register(typeof(CallBusEvent), OnCreateBus);
            EventEmitter.Register(typeof(NpcAttributeChangedEvent), NotifyRiotWeightRefresh);
            EventEmitter.Register(typeof(RiotTypeChangeEvent), ShowRiotEndView);
            EventEmitter.Register(typeof(FightPoliceCarEvent), OnFightCleanStart);
            EventEmitter.Register(typeof(FightPoliceCarReachEvent), OnPoliceCarReachPoint);
            EventEmitter.Register(typeof(PatientPoliceEventEvent), OnPatientPoliceEvent);
            EventEmitter.Register(typeof(StartRiotEvent), NotifyRiotForce);
            EventEmitter.Register(typeof(AlarmPrisonEndEvent), PrisonEndAlarmEvent);
            EventEmitter.Register(typeof(ReleaseBlackHousePatient), OnReleasePatientEvent);
            EventEmitter.Register(typeof(GameTimeHourChangeEvent), NotifySetLowPatientTag);
            EventEmitter.Register(typeof(SkipGameTimeEvent), NotifySetLowPatientTag);
            EventEmitter.Register(typeof(GuideGroupFinishEvent), GuideGroupFinishEventAlarm);
        }
        
        /// <summary>
        /// Update is unhooked before ClearEntity, so no frame can tick entities while they are
        /// being freed.
        /// </summary>
        public override void OnExited()
        {
            base.OnExited();
            
            EventEmitter.Unregister(typeof(PrisonDestroyEvent), OnDestroyPrison);
            EventEmitter.Unregister(typeof(PrisonCreatEvent), OnCreatPrison);
            EventEmitter.Unregister(typeof(OpenPatientInfoEvent), OnUpdateAttribute);
            EventEmitter.Unregister(typeof(CallBusEvent), OnCreateBus);
            EventEmitter.Unregister(typeof(NpcAttributeChangedEvent), NotifyRiotWeightRefresh);
            EventEmitter.Unregister(typeof(RiotTypeChangeEvent), ShowRiotEndView);
            EventEmitter.Unregister(typeof(FightPoliceCarEvent), OnFightCleanStart);
            EventEmitter.Unregister(typeof(FightPoliceCarReachEvent), OnPoliceCarReachPoint);
            EventEmitter.Unregister(typeof(PatientPoliceEventEvent), OnPatientPoliceEvent);
            EventEmitter.Unregister(typeof(StartRiotEvent), NotifyRiotForce);
            
            GlobalAdaptor.Instance.monoAdaptor.update -= Update;
            
            ClearEntity();
            
            EventEmitter.Unregister(typeof(AlarmPrisonEndEvent), PrisonEndAlarmEvent);
            EventEmitter.Unregister(typeof(ReleaseBlackHousePatient), OnReleasePatientEvent);
            EventEmitter.Unregister(typeof(GameTimeHourChangeEvent), NotifySetLowPatientTag);
            EventEmitter.Unregister(typeof(SkipGameTimeEvent), NotifySetLowPatientTag);
            EventEmitter.Unregister(typeof(GuideGroupFinishEvent), GuideGroupFinishEventAlarm);
        }
        
        /// <summary>
        /// Frees everything the controller holds. Alarms are cleared first because their events
        /// reference patients. Buses, patients, police cars and police are then freed and their
        /// collections emptied.
        /// </summary>
        private void ClearEntity()
        {
            ClearAlarm();
            
            _attrUpdateTimer.Clear();
            _updateTimer.Clear();

            if (_prisonModel.buses != null)
            {
                foreach (var bus in _prisonModel.buses)
                {
                    // A bus entry can still be null here, because CreatBus stores a null
                    // placeholder until the bus loads.
                    bus.Value?.Free();
                }

                _prisonModel.buses.Clear();
            }

            // Walking backwards lets each prison be removed as it is freed without shifting the
            // indices still to visit.
            for (int i = _prisons.Count - 1; i >= 0; i--)
            {
                EntityPrison prison = _prisons[i];
                _prisons.Remove(prison);
                prison.Free();
            }
            _prisons.Clear();

            if (_fightPoliceCar != null)
            {
                foreach (var value in _fightPoliceCar)
                {
                    value.Value.Item1.Free();
                }
            }
            _fightPoliceCar.Clear();
            
            if (_polices != null)
            {
                foreach (EntityStaff police in _polices)
                {
                    police.Free();
                }
                _polices.Clear();
            }
        }

        /// <summary>
        /// Two passes over _prisons: the first updates live patients and counts those marked for
        /// destruction, and the second removes and frees them backwards. That way the list is never
        /// changed inside the foreach, and the second pass runs only if something is marked. Alarms
        /// wait until every saved patient has loaded.
        /// </summary>
        protected void Update(MonoAdaptor mono)
        {
            int count = 0;
            foreach (var prison in _prisons)
            {
                if (!prison.WaitDestroy)
                {
                    prison.Update(Time.deltaTime);
                }
                else
                {
                    count++;
                }
            }

            if (count > 0)
            {
                for (int i = _prisons.Count - 1; i >= 0; i--)
                {
                    EntityPrison prison = _prisons[i];
                    if (prison.WaitDestroy)
                    {
                        _prisons.Remove(prison);
                        prison.Free();
                    }
                }
            }

            UpdateBus(Time.deltaTime);
            UpdateAttr(Time.deltaTime);
            RiotTick(Time.deltaTime);
            UpdatePolices(Time.deltaTime);
            PickPatientCrazy(Time.deltaTime);
            if (_curLoad >= _totalLoad)
            {
                UpdateAlarm(Time.deltaTime);
            }
        }
        
        /// <summary>
        /// Unloads buses one patient per second. Each time a creating bus's timer passes 1 second,
        /// it either calls AllPatientDown when its queue is empty or spawns one queued patient at
        /// the bus position, then resets the timer. A queue of 3 therefore spawns on three
        /// successive ticks, and AllPatientDown runs on the fourth.
        /// </summary>
        private void UpdateBus(float deltaTime)
        {
            if (_prisonModel.buses != null)
            {
                foreach (var busValue in _prisonModel.buses)
                {
                    var bus = busValue.Value;
                    if (bus != null && bus.CreatingPatient)
                    {
                        if (bus.BusTimer > 1f)
                        {
                            if (bus.GetPrisonQueueCount() <= 0)
                            {
                                bus.AllPatientDown();
                            }
                            if (bus.GetPrisonQueueCount() > 0)
                            {
                                PrisonData prison = bus.DequeuePrison();
                                // bus停稳后生成一个病人
                                CreatPatient(prison, bus.GameObject.transform.position, AddPatientInstanceCountInBus);
                            }
                            bus.ResetBusTimer();
                        }
                        else
                        {
                            bus.AddBusTimer(deltaTime);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after each bus-delivered patient has loaded. It raises the instance count and saves
        /// the prisons data.
        /// </summary>
        private void AddPatientInstanceCountInBus()
        {
            _prisonModel.CurPrisonsData.instanceCount++;
            _prisonModel.CurPrisonsData.SaveData(false);
        }

        /// <summary>
        /// For each attribute, once its elapsed time reaches its period and the shared
        /// _lastTimeUpdate is at least 5 seconds, every patient applies its tick for that attribute
        /// and the model recomputes it. _lastTimeUpdate gains deltaTime once per attribute per
        /// frame and is reset after any attribute ticks. So when two attributes fall due together,
        /// the second waits until the shared counter passes 5 again.
        /// </summary>
        private void UpdateAttr(float deltaTime)
        {
            foreach (var attr in _attrUpdateTimer)
            {
                // 属性更新
                if (_updateTimer[attr.Key] >= attr.Value)
                {
                    // A due attribute keeps accumulating time instead of ticking until the shared
                    // counter allows it. Its timer is not reset here, so it ticks on the first
                    // frame the counter is high enough.
                    if (_lastTimeUpdate < 5.0f)
                    {
                        _updateTimer[attr.Key] += deltaTime;
                        _lastTimeUpdate += deltaTime;
                        continue;
                    }
                 
                    foreach (var prison in _prisons)
                    {
                        prison.SetPropertyInTick(attr.Key);
                    }
                    _prisonModel.CalculateAttribute(attr.Key,_prisons);
                    _updateTimer[attr.Key] = 0;
                    _lastTimeUpdate = 0;
                }
                else
                {
                    _updateTimer[attr.Key] += deltaTime;
                    _lastTimeUpdate += deltaTime;
                }
            }
        }

        /// <summary>
        /// Picks a riot patient. With selectSpecail set, the first patient of Special type in
        /// _riotPatients is returned. Otherwise a random one is picked, and null is returned when
        /// no riot patients remain.
        /// </summary>
        Entity AttackRandomPatientInRiot(bool selectSpecail = false)
        {
            Entity prison = null;
            if (selectSpecail)
            {
                foreach (var patient in _riotPatients)
                {
                    if (patient.PatientConfig.patient_type == EPatientType.Special)
                    {
                        return patient;
                    }
                }
            }
            
            if (_riotPatients.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, _riotPatients.Count);
                prison = _riotPatients[index];
            }
		
            return prison;
        }
        #endregion
        
        #region 创建 销毁
            
        /// <summary>
        /// Finds the patient by uid, drops it from _prisons and frees it.
        /// </summary>
        private void OnDestroyPrison(Event @event)
        {
            PrisonDestroyEvent destroyTarget = @event as PrisonDestroyEvent;

            EntityPrison target = _prisons.Find(x => x.GetUid() == destroyTarget.uid);

            _prisons.Remove(target);
            target.Free();
        }
        
        /// <summary>
        /// A normal bus's load goes to the ad bus when one is on the map; otherwise, as for other
        /// types, a cached bus is reused or one is created.
        /// </summary>
        private void OnCreateBus(Event @event)
        {
            CallBusEvent busEvent = @event as CallBusEvent;
            eBusType busType = busEvent.busType;
            if (busType == eBusType.Normal)
            {
                AdModel adModel = GamePlayer.GetModel<AdModel>();
                EntityAdBus bus = adModel.GetAdCarByType<EntityAdBus>();
                if (bus != null)
                {
                    bus.BusCreate(busEvent.prisonData);
                    return;
                }
            }
            
            // No entry means no bus of this type was ever requested, so one is created. An entry
            // holding null means creation is still loading, and the request is dropped.
            bool hasBus = _prisonModel.buses.TryGetValue(busType, out EntityBus targetBus);
            
            if (!hasBus)
            {
                CreatBus(busEvent.prisonData, busType);
            }
            else if (targetBus != null)
            {
                StartBus(targetBus, busEvent.prisonData);
            }
        }

        /// <summary>
        /// A bus that is visible or moving is restarted only if it is exiting: it is stopped and
        /// then started with the new data. Otherwise the request is ignored while the bus is busy.
        /// </summary>
        private void StartBus(EntityBus bus, List<PrisonData> dataList)
        {
            if (bus.IsVisible || bus.IsMoving)
            {
                if (!bus.IsExiting)
                {
                    return;
                }
                
                bus.BusStop();
            }

            bus.Start(dataList, bus.BusType);
        }
        
        /// <summary>
        /// A regular bus starts its own unloading queue, which UpdateBus spawns from later. Ad-bus
        /// patients appear at once at the ad bus position and raise the instance count. Patients
        /// with neither source appear at the origin.
        /// </summary>
        private void OnCreatPrison(Event @event)
        {
            PrisonCreatEvent target = @event as PrisonCreatEvent;
            if (target.byBus != null)
            {
                CreatPatients(target.byBus);
            }
            else if(target.byAdBus != null)
            {
                foreach (PrisonData prison in target.prisonData)
                {
                    CreatPatient(prison, target.byAdBus.GameObject.transform.position, AddPatientInstanceCountInBus);
                }
            }
            else
            {
                foreach (PrisonData prison in target.prisonData)
                {
                    CreatPatient(prison, Vector3.zero);
                }
            }
        }

        /// <summary>
        /// Any opening of patient info triggers a full recomputation of attributes over all live
        /// patients.
        /// </summary>
        private void OnUpdateAttribute(Event @event)
        {
            _prisonModel.CalculateAttribute(_prisons);
        }

        /// <summary>
        /// Loads one patient entity asynchronously. The callback counts the load, starts the entity
        /// at startPos, adds it to _prisons, emits the shared guide scene event for it, and then
        /// runs the optional callback.
        /// </summary>
        private void CreatPatient(PrisonData prisonData, Vector3 startPos, Action callback = null)
        {
            EntityManager.CreatEntity(Entity.EntityType.Prison,
                Table<tPatientPrefab>.FindItemByID(prisonData.tPrefabId).prefab,
                prisonData.tPatientId,
                (code, entity) =>
                {
                    // _curLoad rises even when the data is null, so a null entry still counts
                    // toward the startup total while its entity is freed.
                    PrisonData data = prisonData;
                    _curLoad++;
                    if (data == null)
                    {
                        entity.Free();
                        return;
                    }
                
                    ((EntityPrison)entity).Start(data, startPos);
                    _prisons.Add((EntityPrison)entity);
                    
                    EventCollection.GuideSceneStartEvent.target = entity;
                    EventCollection.GuideSceneStartEvent.sceneEventType = SceneEventType.PatientDownCar;
                    EventEmitter.Emit(EventCollection.GuideSceneStartEvent);
                    callback?.Invoke();
                });
        }

        /// <summary>
        /// Only starts the bus's patient queue; UpdateBus spawns the patients one per second
        /// afterwards.
        /// </summary>
        private void CreatPatients(EntityBus bus)
        {
            bus.StartCreatePatient();
        }
        
        /// <summary>
        /// The normal bus uses the scene's bus prefab, other types its ad bus prefab.
        /// </summary>
        private void CreatBus(List<PrisonData> dataList, eBusType busType=eBusType.Normal)
        {
            var sceneCfg = Table<tScene>.FindItemByID(_sceneModel.CurSceneData.sceneId);
            string busPrefab = busType == eBusType.Normal ? sceneCfg.bus : sceneCfg.adBus;
            // A null placeholder is stored before the load starts, so OnCreateBus sees an entry
            // and does not request a second bus of this type while this one is loading. The
            // callback replaces it with the real bus.
            _prisonModel.buses.Add(busType, null);
            EntityManager.CreatEntity(Entity.EntityType.Bus,
                busPrefab,
                0,
                (code, entity) =>
                {
                    var localDataList = dataList;
                    if (localDataList == null)
                    {
                        entity.Free();
                        return;
                    }
                    EntityBus bus = entity as EntityBus;
                    bus.Start(localDataList, busType);
                    _prisonModel.buses[busType] = bus;
                
                    EventCollection.GuideSceneStartEvent.target = bus;
                    EventCollection.GuideSceneStartEvent.sceneEventType = SceneEventType.BusEnter;
                    EventEmitter.Emit(EventCollection.GuideSceneStartEvent);
                });
        }

        #endregion

        #region 病人随机疯掉逻辑
        /// <summary>
        /// Resets the crazy timer and draws the next wait from the two configured bounds of the
        /// global entry.
        /// </summary>
        private void NewPickTime()
        {
            _pickCrazyTimer = 0;
            var time = Table<tGlobal>.FindItemByID(20601);
            _pickCrazyTime = UnityEngine.Random.Range(time.intArrValue[0], time.intArrValue[1]);
        }
        
        /// <summary>
        /// When the wait elapses, a new wait is drawn and some patients turn crazy. Candidates are
        /// patients that are neither crazy nor graduated. The cap is ceil(candidates × configured
        /// percent / 100), and randomCount is drawn from [0, cap) because Random.Range excludes the
        /// upper bound for ints. With 7 candidates and 30, the cap is ceil(2.1) = 3, so randomCount
        /// is 0, 1 or 2. The check comes after a success, so a randomCount of 0 still lets one
        /// patient turn.
        /// </summary>
        private void PickPatientCrazy(float dt)
        {
            _pickCrazyTimer += dt;
            if (_pickCrazyTimer < _pickCrazyTime)
            {
                return;
            }
            NewPickTime();
            
            var nurses = EntityManager.GetEntitiesByType(Entity.EntityType.Prison);
            if (nurses == null || nurses.Count == 0)
            {
                return;
            }

            nurses = nurses.Where(x =>
            {
                var prison = x as EntityPrison;
                return !prison.IsCrazy && !_prisonModel.CheckIsGraduate(prison.PrisonData);
            }).ToList();
            
            if (nurses == null || nurses.Count == 0)
            {
                return;
            }
            
            var duration = Table<tGlobal>.FindItemByID(20603);
            var globalCount = Table<tGlobal>.FindItemByID(20602);
            int min = 0;
            int max = Mathf.CeilToInt(nurses.Count * (globalCount.intValue / 100f));
            int randomCount = UnityEngine.Random.Range(min, max);
            int recordCount = 0;
            // Each pass takes a random remaining candidate and removes it, which draws the list in
            // random order without repeats. Patients in check-in, graduation, returning to bed,
            // fight or riot states are passed over.
            for (int i = nurses.Count - 1; i >= 0; i--)
            {
                int ran = UnityEngine.Random.Range(0, nurses.Count);
                EntityNPC nurse = nurses[ran] as EntityNPC;
                
                nurses.RemoveAt(ran);
                if (nurse.GetCurState() != eState.PrisonCheckIn && 
                    nurse.GetCurState() != eState.PrisonGraduate &&
                    nurse.GetCurState() != eState.ReturnBedroom &&
                    nurse.GetCurState() != eState.FightBeAttack &&
                    nurse.GetCurState() != eState.PrisonFight &&
                    nurse.GetCurState() != eState.PrisonRiot &&
                    nurse.GetCurState() != eState.PrisonRiotGraduate)
                {
                    nurse.SetIntoCrazy(UnityEngine.Random.Range(duration.intArrValue[0], duration.intArrValue[1]));
                    recordCount++;
                    if (recordCount >= randomCount)
                    {
                        break;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Pauses or resumes every entity of Prison type known to EntityManager, not only those
        /// listed in _prisons.
        /// </summary>
        public override void OnLogicPause(bool isPause)
        {
            base.OnLogicPause(isPause);
            var prisons = EntityManager.GetEntitiesByType(Entity.EntityType.Prison);
            if (prisons == null)
            {
                return;
            }

            foreach (Entity nurse in prisons)
            {
                ((EntityNPC)nurse).Pause(isPause, false);
            }
        }

        /// <summary>
        /// Every patient in either black-house state has its properties set to their minimum. Only
        /// those in the alarm black-house state are forced back to their timetable state. The black
        /// room is then ended early and attributes are recomputed.
        /// </summary>
        private void OnReleasePatientEvent(Event @event)
        {
            int i = 0;
            foreach (EntityPrison prison in _prisons)
            {
                if (prison.GetCurState() == eState.PrisonAlarmBlackHouse ||
                    prison.GetCurState() == eState.BlackHouse)
                {
                    prison.SetPropertyToMinValue();
                    if (prison.GetCurState() == eState.PrisonAlarmBlackHouse)
                    {
                        prison.ForceToTimetableState();
                        i++;
                    }
                }
            }

            EndRiotBlackHouse();
            _prisonModel.CalculateAttribute(_prisons);
        }
        
        /// <summary>
        /// Re-evaluates low patients on each game-hour change or time skip, but only after the
        /// configured guide group is finished.
        /// </summary>
        private void NotifySetLowPatientTag(Event @event)
        {
            var globalCount = Table<tGlobal>.FindItemByID(40014);
            if (!_guideModel.GuideData.finishedGuideGroupIds.Contains(globalCount.intValue))
            {
                return;
            }

            switch (@event)
            {
                case GameTimeHourChangeEvent _:
                case SkipGameTimeEvent _:
                    _prisonModel.CheckLowPatient();
                    break;
            }
        }

        #region 警车
        /// <summary>
        /// Police staff config, the first staff entry of Police type. It is looked up again each
        /// time a police car is requested and used by CreatPolice.
        /// </summary>
        private tStaff _tPolice;

        /// <summary>
        /// Loads a police car for a region. When it arrives, the car is stored as (car, police
        /// spawned, police finished) with both counts at 0. A region can hold only one car entry at
        /// a time, since Dictionary.Add rejects a second key.
        /// </summary>
        protected void OnFightCleanStart(Event @event)
        {
            FightPoliceCarEvent clean = @event as FightPoliceCarEvent;
            _tPolice = Table<tStaff>.FinItemsByMatch("type", (int)eCharacterType.Police)[0];

            uint id = clean.minRegionId;
            int count = clean.count;
            bool riot = clean.isRiot;
            EntityManager.CreatEntity(Entity.EntityType.PoliceCar, 
                Table<tScene>.FindItemByID(_sceneModel.CurSceneData.sceneId).policeCar,
                0,
                (code, entity) =>
                {
                    EntityPoliceCar car = entity as EntityPoliceCar;
                    car.Start(id, count, riot);
                    _fightPoliceCar.Add(id, (car, 0, 0));
                });
        }

        /// <summary>
        /// Police are spawned only for regions that still have a car entry; other arrivals are
        /// ignored.
        /// </summary>
        protected void OnPoliceCarReachPoint(Event @event)
        {
            FightPoliceCarReachEvent reach = @event as FightPoliceCarReachEvent;

            if (!_fightPoliceCar.ContainsKey(reach.minRegionId))
            {
                return;
            }
            
            CreatPolice(reach.minRegionId);
        }

        /// <summary>
        /// Queues patients per region for police to handle. CreatPolice takes them from the front,
        /// in arrival order.
        /// </summary>
        protected void OnPatientPoliceEvent(Event @event)
        {
            PatientPoliceEventEvent target = @event as PatientPoliceEventEvent;
            if (!_policeEventPrison.ContainsKey(target.regionId))
            {
                _policeEventPrison.Add(target.regionId, new List<EntityPrison>());
            }
            _policeEventPrison[target.regionId].Add(target.entityPrison);
        }

        /// <summary>
        /// Spawns one police officer every 0.3 seconds until the spawned count reaches the car's
        /// PatientCount. For a count of 3, requests go out at about 0.3, 0.6 and 0.9 seconds. The
        /// count rises when the timer fires, before the asynchronous staff load completes. Each
        /// loaded officer starts at the car and takes the first queued patient of the region.
        /// </summary>
        private void CreatPolice(uint regionId)
        {
            TimerMgr.StartTimeTick(0.3f, x =>
            {
                if (!_fightPoliceCar.ContainsKey(regionId))
                {
                    return;
                }

                var police = _fightPoliceCar[regionId];
                EntityManager.CreatEntity(Entity.EntityType.Staff,
                _tPolice.prefab,
                _tPolice.id,
                (code, entity) =>
                {
                    EntityStaff staff = (EntityStaff)entity;
                    staff.GameObject.transform.position = _fightPoliceCar[regionId].Item1.GameObject.transform.position;
                    staff.PoliceRegionId = regionId;
                    staff.Start(0);
                    
                    _polices.Add(staff);

                    EntityPrison prison = _policeEventPrison[regionId][0];
                    _policeEventPrison[regionId].RemoveAt(0);
                    
                    staff.GetterPatientEvent(new PatientStaffEventEvent()
                    {
                        entityPrison = prison,
                        characterType = eCharacterType.Police,
                        reSendOnBreak = false
                    });
                });
                
                // The tuple is a value type, so the incremented copy has to be written back into
                // the dictionary.
                police.Item2++;
                _fightPoliceCar[regionId] = police;

                if (police.Item2 < police.Item1.PatientCount)
                {
                    CreatPolice(regionId);
                }
            }, false);
        }

        /// <summary>
        /// Ticks police and removes those marked for destruction after the loop, since _polices
        /// cannot change inside the foreach. Each removal raises the car's finished count. When
        /// that count equals the car's PatientCount, the car drives off, its entry is dropped and
        /// the model is told the car left.
        /// </summary>
        protected void UpdatePolices(float dt)
        {
            List<EntityStaff> _removePolices = null;
            foreach (var police in _polices)
            {
                police.Update(dt);
                if (police.WaitDestroy)
                {
                    if (_removePolices == null)
                    {
                        _removePolices = new List<EntityStaff>(4);
                    }
                    _removePolices.Add(police);
                }
            }
            
            if (_removePolices != null)
            {
                for (int i = 0, count = _removePolices.Count; i < count; i++)
                {
                    // The loop runs a fixed number of times taken at its start, each time removing
                    // the first remaining entry.
                    var remove = _removePolices[0];
                    _removePolices.RemoveAt(0);
                    _polices.Remove(remove);
                    var policeCar = _fightPoliceCar[remove.PoliceRegionId];
                    policeCar.Item3++;
                    _fightPoliceCar[remove.PoliceRegionId] = policeCar;
                    remove.Free();

                    if (policeCar.Item3 == policeCar.Item1.PatientCount)
                    {
                        policeCar.Item1.ExitPath();
                        _fightPoliceCar.Remove(remove.PoliceRegionId);
                        _prisonModel.PoliceCarLeave(remove.PoliceRegionId);
                    }
                }
            }
        }

        /// <summary>
        /// Per region: the car, how many police it has spawned, and how many have finished. Entries
        /// leave only when every spawned officer has finished.
        /// </summary>
        private Dictionary<uint, (EntityPoliceCar, int, int)> _fightPoliceCar = new Dictionary<uint, (EntityPoliceCar, int, int)>(2);
        private Dictionary<uint, List<EntityPrison>> _policeEventPrison = new Dictionary<uint, List<EntityPrison>>(2);
        private List<EntityStaff> _polices = new List<EntityStaff>();
        #endregion

        #region 囚犯暴动

        /// <summary>
        /// Static flag, set in StartRiot and cleared by the riot view's close button.
        /// </summary>
        public static bool IsRiot =>
            _isRiot;
        
        /// <summary>
        /// Per-region time since the last riot roll. GetRiotTimer creates a region's entry at 0
        /// when it is first read.
        /// </summary>
        private Dictionary<uint, float> _riotTimer = new Dictionary<uint, float>();
        /// <summary>
        /// Patients fighting in the current riot. A patient death moves its entry to
        /// _blackRoomPatients, and the riot ends when this list is empty.
        /// </summary>
        private List<EntityPrison> _riotPatients = new List<EntityPrison>();
        private List<EntityPrison> _blackRoomPatients = new List<EntityPrison>();
        /// <summary>
        /// _blackRoomTimer counts toward the next heal and _cacheBlackRoomTimer toward the end of
        /// the black room. The defaults here are replaced from the global table in StartRiot.
        /// </summary>
        private float _blackRoomTimer;
        private float _cacheBlackRoomTimer;
        private float _blackRoomInterval = 30;
        private float _blackRoomDuration = 60;
        private float _blackRoomHealing = 10;
        /// <summary>
        /// Rows taken from the first patient config in StopRiot. Each row's first value is an
        /// attribute that black-room healing sets.
        /// </summary>
        private int[][] _baseAttributes;
        /// <summary>
        /// Nurses lost in this riot: deaths that are not patients. They are fired in StopRiot and
        /// subtracted from the shown nurse count.
        /// </summary>
        private int _fireStaffNum;
        private float _riotTime;
        /// <summary>
        /// Riot patient count at the start, used as the denominator of the outcome ratio and for
        /// the police car size.
        /// </summary>
        private int _startRiotPatientsNum;
        private static bool _isRiot;
        /// <summary>
        /// Riot guide config and the game time stored at startup. They are assigned only when the
        /// riot guide is unfinished, and CheckByNewHand reads them only in that case.
        /// </summary>
        private tGlobal _guideRiot;
        private tGlobal _guideRiotTime;
        private long _guideRiotLastTime;
        /// <summary>
        /// Consecutive qualifying frames seen while waiting to enter a riot.
        /// </summary>
        private int _checkTimes;
        protected void HitRiot(uint regionID)
        {
            _prisonModel.HitRiot(regionID);
        }
        
        /// <summary>
        /// Starts the model's riot first, then gathers riot patients from _prisonModel.inRiotRegion
        /// and loads durations from the global table. The starting patient count is recorded for
        /// the outcome ratio. The death and staff-created handlers stay registered only until
        /// StopRiot, and the home page hides its middle and bottom parts for the riot.
        /// </summary>
        protected void StartRiot()
        {
            _fireStaffNum = 0;
            _isRiot = true;
            _prisonModel.StartRiot();
            GetRiotPatients(_prisonModel.inRiotRegion);
            _riotTime = Table<tGlobal>.FindItemByID(20201).intValue;
            
            _blackRoomDuration = Table<tGlobal>.FindItemByID(20206).intValue;
            _blackRoomInterval = Table<tGlobal>.FindItemByID(20205).intArrValue[0];
            _blackRoomHealing = Table<tGlobal>.FindItemByID(20205).intArrValue[1];
            var nurseNum = GamePlayer.GetModel<StaffModel>().GetStaffNum(eCharacterType.Nurse);
            var patientNum = _riotPatients.Count;
            
            _startRiotPatientsNum = (int)patientNum;
            
            ShowRiotView();
            EventEmitter.Register(typeof(DeathInRiotEvent), CheckPatientDead);
            EventEmitter.Register(typeof(StaffCreateFinishEvent), NotifyUpdateStaffMaxHp);
            EventCollection.HomepageStateChangeEvent.state = HomePageState.HideMidAndBottom;
            EventEmitter.Emit(EventCollection.HomepageStateChangeEvent);
        }
        
        /// <summary>
        /// The outcome is taken from the share of starting patients that reached the black room: 4
        /// of 5 gives 0.8. The lost nurses are then fired, and the patient attribute rows used for
        /// black-room healing are loaded.
        /// </summary>
        protected void StopRiot()
        {
            _prisonModel.AddRiotTime();
            EndDoTPatientInRiot();
            RiotState result = _prisonModel.RiotFinished((float)_blackRoomPatients.Count / (float)_startRiotPatientsNum);
            GameAnalytics.NewBusinessEvent("suppress_dabaoluan", $"{{\"result\":{(int)result},\"caregiver_numbers\":{_fireStaffNum},\"staff_numbers\":{_staffModel.GetStaffNum(eCharacterType.Nurse)},\"patient_numbers\":{_startRiotPatientsNum},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime},\"scene_id\":{_sceneModel.CurSceneCfg.id}}}");
            EventEmitter.Unregister(typeof(DeathInRiotEvent), CheckPatientDead);
            EventEmitter.Unregister(typeof(StaffCreateFinishEvent), NotifyUpdateStaffMaxHp);
            _staffModel.FireStaffs(eCharacterType.Nurse, _fireStaffNum);
            _baseAttributes = Table<tPatient>.At(0).GetStatus_change;
            
            EventCollection.HomepageStateChangeEvent.state = HomePageState.ShowAll;
            EventEmitter.Emit(EventCollection.HomepageStateChangeEvent);
        }
        
        /// <summary>
        /// Starts a riot in the first eligible region, in the scene's region order: a container
        /// region that is not public, holds patients and can riot. It does nothing if CanRiot
        /// fails.
        /// </summary>
        private void NotifyRiotForce(Event @event)
        {
            if (!CanRiot())
            {
                return;
            }
            
            foreach (var region in _sceneModel.CurSceneData.regions)
            {
                var cfg = region.Value.RegionConfig();
                if (cfg.level != RegionType.RegionContainer)
                {
                    continue;
                }

                if (cfg.region == RegionFunc.Public)
                {
                    continue;
                }
                
                if (_prisonModel.GetPrisonCountInRegion(region.Key) <= 0)
                {
                    continue;
                }
                
                if (!_prisonModel.CanRegionStartRiot(region.Key))
                {
                    continue;
                }
                
                StartRiotForced(region.Key);
                return;
            }
        }

        private void StartRiotForced(uint regionID)
        {
            HitRiot(regionID);
        }

        /// <summary>
        /// Fails while any alarm is active, while the patient timetable says sleep, or when the
        /// riot state differs from checkState. Otherwise it succeeds only if at least one patient
        /// entity is in a state listed in global entry 50000. With no patient entities it fails.
        /// </summary>
        private bool CanRiot(RiotState checkState = RiotState.Peace)
        {
            if (CurAlarmEventCount > 0)
            {
                return false;
            }

            if (IsSleeping())
            {
                return false;
            }

            if (_prisonModel.GerRiotState() != checkState)
            {
                return false;
            }

            var prisons = EntityManager.GetEntitiesByType(Entity.EntityType.Prison);
            bool notInValidTime = false;
            if (prisons != null)
            {
                tGlobal configCfg = Table<tGlobal>.FindItemByID(50000);
                foreach (var nurse in prisons)
                {
                    var patient = nurse as EntityPrison;
                    if (configCfg.intArrValue.Contains((int)patient.GetCurState()))
                    {
                        notInValidTime = true;
                        break;
                    }
                }
            }

            return notInValidTime;
        }

        /// <summary>
        /// Looks up the patient timetable's current event and tests whether its state is
        /// PrisonSleep.
        /// </summary>
        private bool IsSleeping()
        {
            return Table<tEvent>.FindItemByID(TimeTable.GetBehavior(eCharacterType.Patient).events).eState == eState.PrisonSleep;
        }
        
        /// <summary>
        /// Dispatches on the model's riot state. Peace rolls for new riots, WaitEnter waits for a
        /// calm screen, Riot counts down and applies damage over time, and BlackRoom heals and ends
        /// the black room. Other states tick nothing.
        /// </summary>
        private void RiotTick(float deltaTime)
        {
            switch (_prisonModel.GerRiotState())
            {
                case RiotState.Peace:
                    RiotTriggerTick(deltaTime);
                    break;
                case RiotState.WaitEnter:
                    RiotWaittingTick();
                    break;
                case RiotState.Riot:
                    InRiot(deltaTime);
                    DoTPatientInRiot(deltaTime);
                    break;
                case RiotState.BlackRoom:
                    PatientsInBlackRoom(deltaTime);
                    break;
            }
        }
        
        /// <summary>
        /// Counts down the riot duration, skipped while paused. It stops the riot when time runs
        /// out or no riot patients remain.
        /// </summary>
        private void InRiot(float deltaTime)
        {
            if (_prisonModel.GerRiotState() != RiotState.Riot || IsPause)
            {
                return;
            }

            _riotTime -= deltaTime;
            if (_riotTime <= 0f || _riotPatients.Count <= 0)
            {
                StopRiot();
            }   
        }
        
        /// <summary>
        /// Damage-over-time state for the area skill: time since the last hit, hit interval,
        /// remaining duration and damage per hit.
        /// </summary>
        private float _dotTime = 0f;
        private float _dotInterval = 0f;
        private float _dotDuration = 0f;
        private long _dotDamage = 0;

        /// <summary>
        /// Duration is added, so casting again while active extends it. Interval and damage are
        /// replaced by the latest cast.
        /// </summary>
        private void StartDoTPatientInRiot(float interval, float duration, long damage)
        {
            _dotInterval = interval;
            _dotDuration += duration;
            _dotDamage = damage;
        }

        /// <summary>
        /// Zeroing the duration and refreshing the buttons re-enables the area skill. Its looping
        /// effect and audio are released here.
        /// </summary>
        private void EndDoTPatientInRiot()
        {
            _dotDuration = 0f;
            NotifyUpdateRiotSkill(null);

            if (_skill4Effect != null)
            {
                _skill4Effect.Free();
                _skill4Effect = null;
            }

            if (_skill4Audio != 0)
            {
                AudioManager.Stop(_skill4Audio);
                _skill4Audio = 0;
            }
        }

        /// <summary>
        /// With an interval of 1 and a duration of 5, a hit lands each time accumulated time passes
        /// 1 second. Subtracting the interval keeps the remainder, so frame jitter does not push
        /// later hits back. The last hit falls near the end of the 5 seconds, and the loop walks
        /// patients backwards.
        /// </summary>
        private void DoTPatientInRiot(float deltaTime)
        {
            if (_dotDuration <= 0f)
            {
                return;
            }

            _dotTime += deltaTime;
            _dotDuration -= deltaTime;
            if (_dotTime >= _dotInterval)
            {
                _dotTime = _dotTime - _dotInterval;
                for (int i = _riotPatients.Count - 1; i >= 0; i--)
                {
                    _riotPatients[i].BeAttack(_dotDamage);
                }
            }

            if (_dotDuration <= 0f)
            {
                EndDoTPatientInRiot();
            }
        }
        
        /// <summary>
        /// Rolls for riots in peace. The riot guide's scripted riot comes first. Regular rolls
        /// begin only once that guide is finished. For each region that can riot and has a nonzero
        /// check time, time accumulates until the check time, then a roll in 1 to 100 starts a riot
        /// if it is at most the happen value: a value of 30 gives 30 percent per check. The timer
        /// resets either way, and at most one riot starts per call.
        /// </summary>
        private void RiotTriggerTick(float deltaTime)
        {
            if (!CanRiot())
            {
                return;
            }

            if (CheckByNewHand())
            {
                HitRiot((uint)_guideRiot.intArrValue[1]);
                SetRiotTimer((uint)_guideRiot.intArrValue[1], 0);
            }
            
            if (!_riotGuideFinish)
            {
                return;
            }
            
            foreach (KeyValuePair<uint, (float, float)> pair in _prisonModel.riotDataInRegion)
            {
                uint regionID = pair.Key;
                float happenValue = pair.Value.Item1;
                float checktime = pair.Value.Item2;;
                float timer = GetRiotTimer(regionID);
                if (_prisonModel.CanRegionStartRiot(regionID) && checktime != 0)
                {
                    if (timer >= checktime)
                    {
                        var ran = UnityEngine.Random.Range(1, 101);
                        if (ran <= happenValue)
                        {
                            HitRiot(regionID);
                            SetRiotTimer(regionID, 0);
                            return;
                        }
                        SetRiotTimer(regionID, 0);
                    }
                    else
                    {
                        SetRiotTimer(regionID, timer + deltaTime);
                    }
                }
            }
        }

        /// <summary>
        /// Fires the scripted guide riot once, in the guide scene only. Because &amp;&amp; binds
        /// tighter than ||, it fires when game time has crossed the first threshold since startup
        /// and the first value of GetGameTime is nonzero, or when it has crossed the second
        /// threshold. Marking the guide finished stops both this check and any repeat.
        /// </summary>
        private bool CheckByNewHand()
        {
            if (!_riotGuideFinish && _sceneModel.CurSceneCfg.id == _guideRiot.intArrValue[0])
            {
                var res = GameTimerManager.Instance.GetGameTime();
                long curTime = GameTimerManager.Instance.GetGameTimeInSeconds();
                if (_guideRiotLastTime < _guideRiotTime.intArrValue[0] &&
                    curTime >= _guideRiotTime.intArrValue[0] &&
                    res.Item1 != 0 ||
                    _guideRiotLastTime < _guideRiotTime.intArrValue[1] &&
                    curTime >= _guideRiotTime.intArrValue[1])
                {
                    _riotGuideFinish = true;
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Enters the riot only after three consecutive frames with no full-screen UI and CanRiot
        /// passing for WaitEnter. Any frame that fails resets the count.
        /// </summary>
        private void RiotWaittingTick()
        {
            if (UIManager.UILayerRoot[eUILayerType.FullScreen].childCount == 0 && CanRiot(RiotState.WaitEnter))
            {
                _checkTimes++;
                if (_checkTimes > 2)
                {
                    _checkTimes = 0;
                    StartRiot();   
                }
            }
            else
            {
                _checkTimes = 0;
            }
        }
        
        /// <summary>
        /// On any attribute change during peace, each eligible region's riot weight is set to its
        /// attribute progress times 100, so a progress of 0.45 stores 45.
        /// </summary>
        private void NotifyRiotWeightRefresh(Event @event)
        {
            if (_prisonModel.GerRiotState() != RiotState.Peace)
            {
                return;
            }
            
            foreach (var region in _sceneModel.CurSceneData.regions)
            {
                var cfg = region.Value.RegionConfig();
                if (cfg.level != RegionType.RegionContainer)
                {
                    continue;
                }

                if (cfg.region == RegionFunc.Public)
                {
                    continue;
                }
                
                if (_prisonModel.GetPrisonCountInRegion(region.Key) <= 0)
                {
                    continue;
                }

                float value = _prisonModel.GetRegionAttributeProgress(region.Key);
                _prisonModel.SetRiotData(region.Key, value * 100);
            }
        }

        /// <summary>
        /// Riot patients are those in the region that are not checked out and are in a state listed
        /// in global entry 50000. Each is switched to PrisonRiot as it is added.
        /// </summary>
        private void GetRiotPatients(uint regionID)
        {
            _riotPatients.Clear();
            tGlobal configCfg = Table<tGlobal>.FindItemByID(50000);
            foreach (var prison in _prisons)
            {
                if (prison.PatientRegion == regionID &&
                    !prison.PrisonData.checkOut &&
                    configCfg.intArrValue.Contains((int)prison.GetCurState()))
                {
                    prison.ChangeToState(eState.PrisonRiot, false);
                    _riotPatients.Add(prison);
                }
            }
        }
        
        /// <summary>
        /// A patient death moves that patient to the black-room list, and any other death counts as
        /// a lost nurse. The riot view counters are then refreshed.
        /// </summary>
        private void CheckPatientDead(Event @event)
        {
            DeathInRiotEvent evt = @event as DeathInRiotEvent;
            if (evt != null)
            {
                if (evt.isPatient)
                {
                    _riotPatients.Remove(evt.prison);
                    _blackRoomPatients.Add(evt.prison);
                }
                else
                {
                    _fireStaffNum++;
                }

                UpdateRiotView();
            }
        }

        /// <summary>
        /// Setting the end timer to its maximum makes the next PatientsInBlackRoom tick end the
        /// black room.
        /// </summary>
        protected void EndRiotBlackHouse()
        {
            if (_prisonModel.GerRiotState() == RiotState.BlackRoom)
            {
                _cacheBlackRoomTimer = float.MaxValue;
            }
        }
        
        /// <summary>
        /// Ends the black room once its end timer reaches the configured duration: the list is
        /// cleared and the model is told. Otherwise, each time the heal timer reaches the interval,
        /// every listed attribute of each black-room patient is set to floor(second GetProperty
        /// value × healing / 100). A value of 200 with healing 10 sets 20.
        /// </summary>
        private void PatientsInBlackRoom(float deltaTime)
        {
            if (_cacheBlackRoomTimer >= _blackRoomDuration)
            {
                _cacheBlackRoomTimer = 0;
                _blackRoomPatients.Clear();
                _prisonModel.EndBlackRoom();
                return;
            }
            if (_blackRoomTimer >= _blackRoomInterval)
            {
                foreach (var prison in _blackRoomPatients)
                {
                    foreach (var attri in _baseAttributes)
                    {
                        var value = Mathf.FloorToInt(prison.GetProperty((Attributes)attri[0]).Item2 * _blackRoomHealing / 100f);
                        prison.SetProperty((Attributes)attri[0], value);
                    }
                }
                _blackRoomTimer = 0;
            }
            else
            {
                _blackRoomTimer += deltaTime;
                _cacheBlackRoomTimer += deltaTime;
            }
        }
        
        /// <summary>
        /// Returns the region's accumulated time, creating a zero entry the first time a region is
        /// asked for.
        /// </summary>
        private float GetRiotTimer(uint regionID)
        {
            if (!_riotTimer.ContainsKey(regionID))
            {
                _riotTimer.Add(regionID, 0f);
            }
            return _riotTimer[regionID];
        }
        
        private void SetRiotTimer(uint regionID, float time)
        {
            _riotTimer[regionID] = time;
        }
        #endregion

        #region 暴动流程
        // uiview
        private List<RiotSkillItem> _riotSkillItems = new List<RiotSkillItem>();
        /// <summary>
        /// The riot view is created on first use and then kept, so later riots reuse it with its
        /// handlers already bound.
        /// </summary>
        private UIRiotView _uiRiotView;
        private StaffModel _staffModel;
        private long _maxStaffNum;
        private long _maxPatientsNum;
        /// <summary>
        /// Summed health pools behind the two sliders. The maximums are set when the view opens,
        /// and the current values move with health change events.
        /// </summary>
        private float _maxStaffHp;
        private float _maxPatientHp;
        private float _curStaffHp;
        private float _curPatientHp;
        /// <summary>
        /// True while a single-target strike is playing. It keeps that skill's button disabled
        /// until the strike lands.
        /// </summary>
        private bool _skillAttackPlaying;
        /// <summary>
        /// Effect and looping audio of the area skill, held so EndDoTPatientInRiot can release
        /// them.
        /// </summary>
        private Effect _skill4Effect;
        private ulong _skill4Audio;
        
        /// <summary>
        /// Creates the view on first use, then opens it. The health and bag handlers registered
        /// here are unregistered by the close button.
        /// </summary>
        private void ShowRiotView()
        {
            if (_uiRiotView != null)
            {
                OpenRiotView();
            }
            else
            {
                UIManager.CreateView(eVIEW_ID.RIOT_VIEW, view =>
                {
                    _uiRiotView = view as UIRiotView;
                    InitRiotView();
                    OpenRiotView();
                });   
            }
            EventEmitter.Register(typeof(NpcAttributeChangedEvent), UpdateRiotHp);
            EventEmitter.Register(typeof(BagItemUpdateEvent), NotifyUpdateRiotSkill);
            EventEmitter.Register(typeof(BagItemNumChangeEvent), NotifyUpdateRiotSkill);
        }

        /// <summary>
        /// Runs once, when the view is created. On close, any starting riot patients not in the
        /// black room are handed to a police car (5 started and 3 in the black room sends a car for
        /// 2). The handlers are then unregistered, the model ends the riot, IsRiot is cleared, the
        /// view is hidden and the follow target is dropped.
        /// </summary>
        private void InitRiotView()
        {
            _uiRiotView.btn_close.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4);
                if (_startRiotPatientsNum > _blackRoomPatients.Count)
                {
                    EventCollection.FightPoliceCarEvent.minRegionId = _prisonModel.inRiotRegion;
                    EventCollection.FightPoliceCarEvent.count = _startRiotPatientsNum - _blackRoomPatients.Count;
                    EventCollection.FightPoliceCarEvent.isRiot = true;
                    EventEmitter.Emit(EventCollection.FightPoliceCarEvent);
                }
                
                EventEmitter.Unregister(typeof(NpcAttributeChangedEvent), UpdateRiotHp);
                EventEmitter.Unregister(typeof(BagItemUpdateEvent), NotifyUpdateRiotSkill);
                EventEmitter.Unregister(typeof(BagItemNumChangeEvent), NotifyUpdateRiotSkill);
                _prisonModel.EndRiot(_prisonModel.inRiotRegion);
                _isRiot = false;
                UIManager.HideView(_uiRiotView.Uuid);
                _viewPrison = null;
            };
            // The view button's old handlers are cleared before the new one is bound, so clicking
            // it starts following only once.
            _uiRiotView.btn_view.ClearEvent();
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiRiotView.btn_view);
            _uiRiotView.btn_view.onPointerClick += (x, y) => 
            {
                AudioT.PlayGeneralAudio(4);
                FollowPrison();
            };
        }
        
        /// <summary>
        /// 选中一个囚犯 设置为相机的跟随目标
        /// </summary>
        private EntityPrison _viewPrison;
        /// <summary>
        /// Keeps the current follow target while it is alive and otherwise picks a riot patient. It
        /// then points the camera at the target with a fixed offset and the closest zoom.
        /// </summary>
        private void FindPrison(bool selectSpecial = false)
        {
            if (_viewPrison == null || !_viewPrison.IsAlive())
            {
                _viewPrison = AttackRandomPatientInRiot(selectSpecial) as EntityPrison;    
            }

            if (_viewPrison != null)
            {
                EventCollection.CameraFollowTargetEvent.target = _viewPrison.GameObject.transform;
                EventCollection.CameraFollowTargetEvent.offset = new Vector2(6.5f, -7);
                EventCollection.CameraFollowTargetEvent.zoomType = CameraZoomType.MinZoom;
                EventCollection.CameraFollowTargetEvent.unResumeZoom = true;
                EventEmitter.Emit(EventCollection.CameraFollowTargetEvent);   
            }
        }

        private void FollowPrison(bool selectSpecial = false)
        {
            FindPrison(selectSpecial);
            GlobalAdaptor.Instance.monoAdaptor.update += UpdateFollow;
        }

        /// <summary>
        /// Any key press stops following. When the followed patient dies, another riot patient is
        /// chosen, and following stops if none remain.
        /// </summary>
        private void UpdateFollow(MonoAdaptor adaptor)
        {
            if (Input.anyKeyDown)
            {
                EventCollection.CameraFollowTargetEvent.target = null;
                EventEmitter.Emit(EventCollection.CameraFollowTargetEvent);
                GlobalAdaptor.Instance.monoAdaptor.update -= UpdateFollow;
                _viewPrison = null;
                return;
            }
            
            if (_viewPrison == null || !_viewPrison.IsAlive())
            {
                FindPrison();
                if (_viewPrison == null)
                {
                    EventCollection.CameraFollowTargetEvent.target = null;
                    EventEmitter.Emit(EventCollection.CameraFollowTargetEvent);
                    GlobalAdaptor.Instance.monoAdaptor.update -= UpdateFollow;
                    _viewPrison = null;
                }
            }
        }
        
        /// <summary>
        /// Rebuilds the skill buttons: old clones are destroyed, then the first child of the skill
        /// container is cloned once for each scene skill, in order. A non-diamond cost is shown
        /// converted through the AddCash attribute. During the unfinished guide, the area skill
        /// shows a price of 0, matching the free cast in SetSkillBtn.
        /// </summary>
        private void ShowRiotSKill()
        {
            for (int i = _riotSkillItems.Count - 1; i >= 0; i--)
            {
                LoaderMgr.DestorySync(_riotSkillItems[i].root);
                _riotSkillItems.RemoveAt(i);
            }

            tSkill[] skills = tSkill.GetSceneSkill(_sceneModel.CurSceneData.sceneId);
            for (int i = 0; i < skills.Length; i++)
            {
                var safeInfo = _uiRiotView.tran_skill.GetChild(0).gameObject.Clone();
                safeInfo.name = _uiRiotView.tran_skill.GetChild(0).gameObject.name + i;
                
                var safe = new RiotSkillItem(safeInfo);
                _riotSkillItems.Add(safe);
                tSkill skill = skills[i];

                safe.icon.SetSprite(AtlasMgr.GetSprite(_uiRiotView.ViewName, skill.icon));
                safe.name.text = LanguageUtility.ToWords(skill.name);
                safe.btnDes.text = LanguageUtility.ToWords(skill.desc);

                var item = Table<tItem>.FindItemByID(skill.costType);
                safe.btnIcon.SetSprite(AtlasMgr.GetSprite(_uiRiotView.ViewName, item.icon));
                if (skill.costType != BagController.GetDiamondSourceId())
                {
                    safe.btnText.text = ((int)tAttribute.GetAttributeCovertedValue(Attributes.AddCash, skill.costAmount)).ToString();
                }
                else
                {
                    var price = skill.costAmount;
                    if (skill.effectType == EffectType.AoeAttackPatients &&
                        SystemSetting.Instance.UseGuide && 
                        !_guideModel.GuideData.finishedGuideGroupIds.Contains(Table<tGlobal>.FindItemByID(40009).intValue))
                    {
                        price = 0;
                    }
                    safe.btnText.text = price.ToString();
                }

                SetSkillBtn(safe.btn, skill);
                safe.root.SetActive(true);
            }
        }

        /// <summary>
        /// 设置玩家总的护士血量
        /// </summary>
        private void SetStaffMaxHp()
        {
            // Sums the first health value of each nurse and resets the current pool to full. It is
            // recomputed after hiring during a riot.
            float maxHp = 0;
            foreach (Entity entity in EntityManager.GetEntitiesByType(Entity.EntityType.Staff))
            {
                var staff = entity as EntityStaff;
                if (staff != null && staff.StaffConfig.type == eCharacterType.Nurse)
                {
                    maxHp += staff.GetProperty(Attributes.Health).Item1;
                }
            }

            _maxStaffHp = maxHp;
            _curStaffHp = maxHp;
        }

        /// <summary>
        /// A nurse created during the riot adds her health to both pools: current 50 of 100 plus a
        /// nurse with 40 becomes 90 of 140. Other character types are ignored.
        /// </summary>
        private void NotifyUpdateStaffMaxHp(Event @event)
        {
            StaffCreateFinishEvent target = @event as StaffCreateFinishEvent;
            if (target == null)
            {
                return;
            }

            tCharacterType tCharacter = Table<tCharacterType>.FindItemByID(target.npcId);
            if (tCharacter.type != eCharacterType.Nurse)
            {
                return;
            }
            
            float value = target.entityStaff.GetProperty(Attributes.Health).Item2;
            _curStaffHp += value;
            _maxStaffHp += value;
            
            _curStaffHp = Mathf.Clamp(_curStaffHp, 0, _maxStaffHp);
            _uiRiotView.slider_left.value = GetProcessValue(_curStaffHp, _maxStaffHp);
        }

        /// <summary>
        /// Returns the fill ratio, from 0 to 1. A zero current or maximum returns 0, which avoids
        /// dividing by zero.
        /// </summary>
        private float GetProcessValue(float cur, float max)
        {
            if (cur == 0 || max == 0)
            {
                return 0;
            }

            return (float)cur / max;
        }
        /// <summary>
        /// 设置玩家总的囚犯血量
        /// </summary>
        private void SetPatientMaxHp()
        {
            // Sums the first health value of every riot patient into both the maximum and the
            // current pool.
            float patientMax = 0;
            foreach (var prison in _riotPatients)
            {
                if (prison != null)
                {
                    EntityPrison p = prison as EntityPrison;
                    patientMax += p.GetProperty(Attributes.Health).Item1;    
                }
            }
            _maxPatientHp = patientMax;
            _curPatientHp = patientMax;
        }

        /// <summary>
        /// Clears earlier handlers so reopening the view does not stack them, then binds one click
        /// behavior for each skill effect type. Each paid behavior acts only if TryPurchase
        /// succeeds.
        /// </summary>
        void SetSkillBtn(EventAdaptor adaptor, tSkill skillCfg)
        {
            adaptor.ClearEvent();
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(adaptor);
            switch (skillCfg.effectType)
            {
                case EffectType.HireStaff:
                    // Hiring is refused when the character type is at its staff limit or the cost
                    // cannot be paid. After a hire, the staff health pool is recomputed and reset
                    // to full.
                    adaptor.onPointerClick += (a, b) =>
                    {
                        AudioT.PlayGeneralAudio(4);
                        var characterTpye = Table<tCharacterType>.FindItemByID((uint)skillCfg.parameter[0]).type;
                        var maxStaffNumb = _staffModel.GetStaffLimit(characterTpye);
                        var curStaffNumb = _staffModel.GetStaffNum(characterTpye);
                        var isEnough = BagController.IsEnough(skillCfg.costType, skillCfg.costAmount);
                        if (curStaffNumb >= maxStaffNumb || !isEnough)
                        {
                            return;
                        }
                        
                        if (BagController.TryPurchase(ItemChangeWay.ShopPay, skillCfg.costType, skillCfg.costAmount))
                        {
                            GamePlayer.GetModel<StaffModel>().HireStaff((uint)skillCfg.parameter[0]);
                            SetStaffMaxHp();
                            UpdateRiotView();
                            NotifyUpdateRiotSkill(null);
                            GameAnalytics.NewBusinessEvent("skill_dabaoluan", $"{{\"types\":{skillCfg.id},\"scene_id\":{_sceneModel.CurSceneCfg.id}}}");
                        }
                    };
                    break;
                case EffectType.HealStaff:
                    // Heals the lowest-health nurse by parameter[0] percent, sent as a fraction of
                    // 1 through the shared heal event.
                    adaptor.onPointerClick += (a, b) =>
                    {
                        AudioT.PlayGeneralAudio(4);
                        if (BagController.TryPurchase(ItemChangeWay.ShopPay, skillCfg.costType, skillCfg.costAmount))
                        {
                            EventCollection.HealingLowestHpStaff.characterType = eCharacterType.Nurse;
                            EventCollection.HealingLowestHpStaff.healingPercent = skillCfg.parameter[0] / 100f;
                            EventCollection.HealingLowestHpStaff.effectId = skillCfg.effect;
                            EventCollection.HealingLowestHpStaff.soundId = skillCfg.sound;
                            EventEmitter.Emit(EventCollection.HealingLowestHpStaff);
                            GameAnalytics.NewBusinessEvent("skill_dabaoluan", $"{{\"types\":{skillCfg.id},\"scene_id\":{_sceneModel.CurSceneCfg.id}}}");
                        }
                    };
                    break;
                case EffectType.AttackPatient:
                    // Strikes one random riot patient. A UI effect plays and the camera follows
                    // the target while the button is locked. At 0.9 seconds the effect is freed,
                    // the sound plays and the camera shakes. At 1.2 seconds the camera is
                    // released, parameter[0] damage is dealt only if the patient is still in
                    // PrisonRiot, and the button unlocks.
                    adaptor.onPointerClick += (a, b) =>
                    {
                        AudioT.PlayGeneralAudio(4);
                        if (BagController.TryPurchase(ItemChangeWay.ShopPay, skillCfg.costType, skillCfg.costAmount))
                        {
                            GameAnalytics.NewBusinessEvent("skill_dabaoluan", $"{{\"types\":{skillCfg.id},\"scene_id\":{_sceneModel.CurSceneCfg.id}}}");
                            Entity target = AttackRandomPatientInRiot();
                            if (target != null)
                            {
                                Effect effect = null;
                                if (skillCfg.effect != 0)
                                {
                                    EffectT.CreateEffect(skillCfg.effect, LayerDefine.UI, LoaderMgr.Priority.HIGHT_PRIORITY, false, false, false, false, x =>
                                    {
                                        effect = x;
                                        x.transform.Attach(_uiRiotView.ViewRoot.transform);
                                    });    
                                }
                                EventCollection.CameraFollowTargetEvent.target = target.GameObject.transform;
                                EventCollection.CameraFollowTargetEvent.offset = new Vector2(6.5f, -7);
                                EventCollection.CameraFollowTargetEvent.zoomType = CameraZoomType.MinZoom;
                                EventCollection.CameraFollowTargetEvent.unResumeZoom = true;
                                EventEmitter.Emit(EventCollection.CameraFollowTargetEvent);
                                _skillAttackPlaying = true;
                                NotifyUpdateRiotSkill(null);

                                TimerMgr.StartTimeTick(0.9f, x =>
                                {
                                    if (effect != null)
                                    {
                                        effect.Free();
                                    }

                                    if (skillCfg.sound != 0)
                                    {
                                        AudioT.PlayGeneralAudio(skillCfg.sound);
                                    }
                                    
                                    EventCollection.CameraShakeEvent.shakeTime = 0.2f;
                                    EventEmitter.Emit(EventCollection.CameraShakeEvent);
                                }, false);

                                TimerMgr.StartTimeTick(1.2f, x =>
                                {
                                    EventCollection.CameraFollowTargetEvent.target = null;
                                    EventEmitter.Emit(EventCollection.CameraFollowTargetEvent);
                                    if (target != null)
                                    {
                                        var et = target as EntityPrison;
                                        if (et.GetCurState() == eState.PrisonRiot)
                                        {
                                            et.BeAttack(skillCfg.parameter[0]);
                                        }
                                    }

                                    _skillAttackPlaying = false;
                                    NotifyUpdateRiotSkill(null);
                                }, false);
                            }
                        }
                    };
                    break;
                case EffectType.AoeAttackPatients:
                    // The area skill is free while the riot guide group is unfinished, and is
                    // bought otherwise.
                    adaptor.onPointerClick += (a, b) =>
                    {
                        AudioT.PlayGeneralAudio(4);
                        if (SystemSetting.Instance.UseGuide && 
                            !_guideModel.GuideData.finishedGuideGroupIds.Contains(Table<tGlobal>.FindItemByID(40009).intValue))
                        {
                            _skill4();
                        }
                        else
                        {
                            if (BagController.TryPurchase(ItemChangeWay.ShopPay, skillCfg.costType, skillCfg.costAmount))
                            {
                                _skill4();
                            }
                        }

                        // Starts the area skill's visuals and its damage: the effect is attached
                        // first among the view's children, so it draws behind the rest, and the
                        // audio loops until EndDoTPatientInRiot stops it. Damage ticks once per
                        // second for parameter[0] seconds at parameter[1] each. The camera then
                        // follows a special patient if one exists.
                        void _skill4()
                        {
                            GameAnalytics.NewBusinessEvent("skill_dabaoluan", $"{{\"types\":{skillCfg.id},\"scene_id\":{_sceneModel.CurSceneCfg.id}}}");
                            if (skillCfg.effect != 0)
                            {
                                EffectT.CreateEffect(skillCfg.effect, LayerDefine.UI, LoaderMgr.Priority.HIGHT_PRIORITY, false, false, false, false, x =>
                                {
                                    _skill4Effect = x;
                                    x.transform.Attach(_uiRiotView.ViewRoot.transform);
                                    x.transform.SetAsFirstSibling();
                                });    
                            }
                            
                            if (skillCfg.sound != 0)
                            {
                                _skill4Audio = AudioT.PlayGeneralAudio(skillCfg.sound, loop: int.MaxValue);
                            }
                            StartDoTPatientInRiot(1, skillCfg.parameter[0], skillCfg.parameter[1]);
                            NotifyUpdateRiotSkill(null);
                            FollowPrison(true);
                        }
                    };
                    break;
            }
        }
        
        /// <summary>
        /// Shows the in-riot panel, hides the result panels and the close button. The skill buttons
        /// are built before UpdateRiotSkill, which indexes them. The health pools are set before
        /// UpdateRiotView reads them.
        /// </summary>
        private void OpenRiotView()
        {
            _uiRiotView.go_inRiot.SetActivate(true);
            _uiRiotView.go_success.SetActivate(false);
            _uiRiotView.go_fail.SetActivate(false);
            _uiRiotView.btn_close.gameObject.SetActivate(false);
            ShowRiotSKill();
            UpdateRiotSkill();
            SetStaffMaxHp();
            SetPatientMaxHp();
            UpdateRiotView();
            UIManager.ShowView(_uiRiotView.Uuid);
            FollowPrison();
        }
        
        private void NotifyUpdateRiotView(Event @event)
        {
            UpdateRiotView();
        }

        /// <summary>
        /// Shows the nurse count minus those lost, the riot patient count, and both health ratios.
        /// </summary>
        private void UpdateRiotView()
        {
            long staffNum = _staffModel.GetStaffNum(eCharacterType.Nurse);
            long patientNum = _riotPatients.Count;
            _uiRiotView.tx_left.text = string.Format("x{0}", staffNum - _fireStaffNum);
            _uiRiotView.tx_right.text = string.Format("x{0}", patientNum);
            _uiRiotView.slider_left.value = GetProcessValue(_curStaffHp, _maxStaffHp);
            _uiRiotView.slider_right.value = GetProcessValue(_curPatientHp, _maxPatientHp);
        }

        /// <summary>
        /// Ignored while the view is hidden. Health deltas are added to the matching pool and
        /// clamped to its maximum. The first entry that is not health ends processing of the whole
        /// event.
        /// </summary>
        private void UpdateRiotHp(Event @event)
        {
            NpcAttributeChangedEvent evt = @event as NpcAttributeChangedEvent;
            if (evt == null)
            {
                return;
            }

            if (_uiRiotView == null || !_uiRiotView.IsShowed)
            {
                return;
            }

            foreach (var attr in evt.PublishedAttributes)
            {
                if (attr.attribute != Attributes.Health)
                {
                    return;
                }
                if (attr.characterType == eCharacterType.Nurse)
                {
                    _curStaffHp += attr.value;
                    _curStaffHp = Mathf.Clamp(_curStaffHp, 0, _maxStaffHp);
                    _uiRiotView.slider_left.value = GetProcessValue(_curStaffHp, _maxStaffHp);
                    _uiRiotView.tx_left.text = string.Format("x{0}", _staffModel.GetStaffNum(eCharacterType.Nurse) - _fireStaffNum);
                }
                else if(attr.characterType == eCharacterType.Patient)
                {
                    _curPatientHp += attr.value;
                    _curPatientHp = Mathf.Clamp(_curPatientHp, 0, _maxPatientHp);
                    _uiRiotView.slider_right.value = GetProcessValue(_curPatientHp, _maxPatientHp);
                    _uiRiotView.tx_right.text = string.Format("x{0}", _riotPatients.Count);
                }
            }
        }

        private void NotifyUpdateRiotSkill(Event @event)
        {
            UpdateRiotSkill();
        }
        
        /// <summary>
        /// Button order must match the one built by ShowRiotSKill, since both index GetSceneSkill's
        /// result by position. Each button is enabled and drawn green or gray according to
        /// affordability, the staff limit, a strike in progress, or an active area skill.
        /// </summary>
        private void UpdateRiotSkill()
        {
            tSkill[] skills = tSkill.GetSceneSkill(_sceneModel.CurSceneData.sceneId);
            for (int i = 0; i < skills.Length; i++)
            {
                var skillCfg = skills[i];
                RiotSkillItem item = _riotSkillItems[i];
                bool isEnough = BagController.IsEnough(skillCfg.costType, skillCfg.costAmount);
                bool canPress = true;
                switch (skillCfg.effectType)
                {
                    case EffectType.HireStaff:
                        var characterTpye = Table<tCharacterType>.FindItemByID((uint)skillCfg.parameter[0]).type;
                        var maxStaffNumb = _staffModel.GetStaffLimit(characterTpye);
                        var curStaffNumb = _staffModel.GetStaffNum(characterTpye);
                        canPress = (curStaffNumb < maxStaffNumb) && isEnough;
                        break;
                    case EffectType.HealStaff:
                        canPress = isEnough;
                        break;
                    case EffectType.AttackPatient:
                        canPress = isEnough && !_skillAttackPlaying;
                        break;
                    case EffectType.AoeAttackPatients:
                        if (SystemSetting.Instance.UseGuide && 
                            !_guideModel.GuideData.finishedGuideGroupIds.Contains(Table<tGlobal>.FindItemByID(40009).intValue))
                        {
                            isEnough = true;
                        }
                        canPress = isEnough && _dotDuration <= 0;
                        break;
                }

                item.btn.enabled = canPress;
                item.btnImg.SetSprite(AtlasMgr.GetSprite(_uiRiotView.ViewName, canPress ? "ui_common_btn_green01" : "ui_common_btn_gray01"));
            }
        }

        /// <summary>
        /// While the view is shown, a success or failure swaps the in-riot panel for the matching
        /// result panel, reveals the close button and fills the localized text with the lost nurse
        /// count.
        /// </summary>
        private void ShowRiotEndView(Event @event)
        {
            RiotTypeChangeEvent evt = @event as RiotTypeChangeEvent;
            if (evt == null)
            {
                return;
            }

            if (_uiRiotView == null || !_uiRiotView.IsShowed)
            {
                return;
            }

            if (evt.riotState == RiotState.RiotSuccess)
            {
                _uiRiotView.go_inRiot.SetActivate(false);
                _uiRiotView.go_success.SetActivate(true);
                _uiRiotView.btn_close.gameObject.SetActivate(true);
                _uiRiotView.tx_successNum.text = string.Format(LanguageUtility.ToWords(50044), _fireStaffNum);
            }
            else if (evt.riotState == RiotState.RiotFail)
            {
                _uiRiotView.go_inRiot.SetActivate(false);
                _uiRiotView.go_fail.SetActivate(true);
                _uiRiotView.btn_close.gameObject.SetActivate(true);
                _uiRiotView.tx_failNum.text = string.Format(LanguageUtility.ToWords(50044), _fireStaffNum);
            }
        }
        #endregion
    }
}
