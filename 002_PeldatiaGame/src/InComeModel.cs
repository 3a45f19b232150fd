/*
 * Computes the player's net hourly cash income, pays or charges it on each game-hour event, and
 * manages reception payouts, a timed double-income window and a riot triple multiplier. Init
 * resolves SceneModel, PrisonModel and StaffModel and loads InComeData before anything else runs,
 * then subscribes to the hour event and to the per-frame update. TotalInCome is recomputed on
 * every read from room income, patient bonus and scene bonus minus staff cost. CheckIncomeChange
 * caches the last total and multiplier and emits InComeChangeEvent only when either differs.
 * OnUpdate counts down the riot timer and rechecks about every five seconds.
 */
using System;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    public class InComeModel : Model
    {
        /// <summary>
        /// Chosen at random from a global table array by SetReceptionTick; this class only writes
        /// it.
        /// </summary>
        public float nextIncomeInterval;
        /// <summary>
        /// Fraction of TotalInCome granted as reception income: a table value divided by 1000, so
        /// 150 gives 0.15.
        /// </summary>
        public double nextIncomeOffset;
        /// <summary>
        /// Reset to 0 when reception income is collected and not advanced in this class.
        /// </summary>
        public float incomeTimer;
        private SceneModel _sceneModel;
        private PrisonModel _prisonModel;
        private StaffModel _staffModel;
        private InComeData _inComeData;
        /// <summary>
        /// Snapshots compared by CheckIncomeChange. CurrentIncomeMultiple is at least 1 and
        /// _lastMultiple starts at 0, so the first check always emits.
        /// </summary>
        private long _lastTotalInCome;
        private long _lastMultiple;
        /// <summary>
        /// Every read walks all regions and rooms again. Building and scene parts are scaled by the
        /// manager factor, staff cost is subtracted unscaled, so the result can be negative.
        /// </summary>
        public long TotalInCome => BuildingIncome() + _prisonModel.GetPatientBonus() + SceneBonus() - _staffModel.GetStaffInCome();
        /// <summary>
        /// Same sum, but without manager scaling on the building and scene parts and with false
        /// passed for the patient bonus; staff cost is still subtracted.
        /// </summary>
        public long UnMultipleTotalInCome => BuildingIncome(false) + _prisonModel.GetPatientBonus(false) + SceneBonus(false) - _staffModel.GetStaffInCome();
        /// <summary>
        /// Pending reception payout. It is not stored in InComeData, so Start and a restart clear
        /// any uncollected amount.
        /// </summary>
        public long ReceptionInCome { get; private set; }
        /// <summary>
        /// Collection count for this session only; the per-scene count that persists lives in
        /// receptionInComeTimesDict.
        /// </summary>
        private long _receptionInComeTimes;
        private float _totalIncomeTimer;

        public InComeModel(GamePlayer player) : base(player) { }
        
        public override void Init()
        {
            base.Init();
            _sceneModel = player.GetModel(typeof(SceneModel)) as SceneModel;
            _prisonModel = player.GetModel(typeof(PrisonModel)) as PrisonModel;
            _staffModel = player.GetModel(typeof(StaffModel)) as StaffModel;
            _inComeData = LocalDataExtension.GetData<InComeData>(player.playerID);
            // Start must follow the lookups above because CheckIncomeChange reads TotalInCome.
            Start();
            RegisterEvent();
            // leftDoubleTime is refreshed only here and in AddDoubleIncomeTime, not every frame.
            leftDoubleTime = GetDoubleIncomeTime();
            GlobalAdaptor.Instance.monoAdaptor.update += OnUpdate;
        }
        
        public void Start()
        {
            ReceptionInCome = 0;
            CheckIncomeChange();
            SetReceptionTick();
        }

        private void RegisterEvent()
        {
            // Each in-game hour change pays out income once for each multiplier step.
            EventEmitter.Register(typeof(GameTimeHourChangeEvent), AddIncomeWithMultiple);
        }

        private void OnUpdate(MonoAdaptor mono)
        {
            // The riot timer counts down in real seconds. When it crosses zero it is clamped and
            // the income is rechecked, so listeners see the multiplier fall from 3.
            if (_riot3xTime > 0)
            {
                _riot3xTime -= Time.deltaTime;
                if (_riot3xTime < 0)
                {
                    _riot3xTime = 0;
                    CheckIncomeChange();
                }
            }

            // Periodic recheck about every 5 seconds of frame time, so changes in other models
            // show up even without an explicit call.
            if (_totalIncomeTimer > 5)
            {
                CheckIncomeChange();
                _totalIncomeTimer = 0;
            }
            else
            {
                _totalIncomeTimer += Time.deltaTime;
            }
        }

        /// <summary>
        /// 增幅收入
        /// </summary>
        private void AddIncomeWithMultiple(Event @event)
        {
            // With multiplier 3, AddIncome runs three times: the first call, with multiple false,
            // does the real charge, and the other two pass true. A positive total adds cash on
            // every call, so income is tripled. A negative total charges nothing and reports 0 on
            // the repeats, so costs are not multiplied.
            if (CurrentIncomeMultiple > 1)
            {
                for (var count = 0; count < CurrentIncomeMultiple; count++)
                {
                    AddIncome(count != 0);
                }
            }
            else
            {
                AddIncome();
            }
        }

        /// <summary>
        /// 增加收入并一次性通知
        /// </summary>
        private void AddIncome(bool multiple = false)
        {
            long addValue = 0;
            if (TotalInCome > 0)
            {
                addValue = TotalInCome;
                BagController.AddItem(ItemChangeWay.Earn10, BagController.GetCashSourceId(), TotalInCome);
                _inComeData.SaveData();
                AudioT.PlayGeneralAudio(2);//cashier
            }
            else if (TotalInCome < 0)
            {
                // When cash is short, only what is available is taken: cash 30 against a total of
                // -100 charges 30 and reports -30. With no cash, nothing is charged.
                long cashNum = BagController.GetCashNum();
                //支付不足扣除会变为0
                if (cashNum < -TotalInCome)
                {
                    addValue = -cashNum;
                    if (cashNum > 0 && !multiple)
                    {
                        BagController.TryPurchase(ItemChangeWay.Earn10, BagController.GetCashSourceId(), cashNum);
                    }
                }
                else
                {
                    addValue = TotalInCome;
                    if (!multiple)
                    {
                        BagController.TryPurchase(ItemChangeWay.Earn10, BagController.GetCashSourceId(), -TotalInCome);
                    }
                }

                // Repeat calls within a multiplied hour report 0 for costs.
                addValue = multiple ? 0 : addValue;
            }
            
            // The shared hoursIncomeEvent instance is overwritten before every emit, including
            // when the total is 0.
            EventCollection.hoursIncomeEvent.sourceId = BagController.GetCashSourceId();
            EventCollection.hoursIncomeEvent.value = addValue;
            EventCollection.hoursIncomeEvent.multiple = multiple;
            EventCollection.hoursIncomeEvent.incomeType = InComeType.Hour;
            EventEmitter.Emit(EventCollection.hoursIncomeEvent);
        }

        /// <summary>
        /// 通知收入变化
        /// </summary>
        private void NotifyInComeChange(Event @event)
        {
            CheckIncomeChange();
        }
        
        public void CheckIncomeChange()
        {
            var changeIncome = _lastTotalInCome != TotalInCome;
            var changeMultiple = _lastMultiple != CurrentIncomeMultiple;
            if (changeIncome || changeMultiple)
            {
                _lastTotalInCome = TotalInCome;
                _lastMultiple = CurrentIncomeMultiple;
                EventEmitter.Emit(EventCollection.InComeChangeEvent);
                // Runs only on a change, so a negative total sends one cost_over analytics event
                // with the main task id and online time, not one per recheck.
                if (TotalInCome < 0)
                {
                    TaskModel taskModel = player.GetModel(typeof(TaskModel)) as TaskModel;
                    CommonModel time = player.GetModel(typeof(CommonModel)) as CommonModel;
                    GameAnalytics.NewBusinessEvent("cost_over",$"{{\"task_id\":{taskModel.GetCurrentMainTaskId()},\"onlineTimes\":{time.BaseData.onlineTime}}}");
                }
            }
        }

        /// <summary>
        /// 计算当前获得收益
        /// </summary>
        /// <returns></returns>
        public long BuildingIncome(bool needMultiple = true)
        {
            long totalIncome = 0;
            // Only Open rooms inside Open regions of the current scene count; each adds its
            // AddCash attribute times its prisoner count.
            foreach (var region in _sceneModel.CurSceneData.regions)
            {
                if (region.Value.state == BuildStates.Open)
                {
                    foreach (var roomKV in region.Value.rooms)
                    {
                        if (roomKV.Value.state == BuildStates.Open)
                        {
                            var roomData = _sceneModel.GetRoomData(roomKV.Key);
                            var roomAddIncome = _sceneModel.GetAttributeInRoom(roomData, Attributes.AddCash);
                            var prisonCount = _prisonModel.GetPrisonCountInRoom(roomData.roomId);
                            totalIncome += roomAddIncome * prisonCount;
                        }
                    }
                }
            }

            if (needMultiple)
            {
                // Floored after manager scaling, e.g. 1000 × 1.25 = 1250. The hour multiplier is
                // not applied here, unlike in GetRegionIncome and GetRoomInCome.
                return (long)Math.Floor(totalIncome * _staffModel.GetManagerInCome());
            }
            else
            {
                return totalIncome;
            }
        }

        /// <summary>
        /// 其他区块收益
        /// </summary>
        public long GetRegionIncome(uint regionId, bool needMultiple = true)
        {
            long totalIncome = 0;
            RegionData region = _sceneModel.GetRegionData(regionId);
            // A missing or unopened region yields 0.
            if (region == null) return 0;
            if (region.state != BuildStates.Open) return 0;
            foreach (var roomKV in region.rooms)
            {
                if (roomKV.Value.state == BuildStates.Open)
                {
                    var roomData = _sceneModel.GetRoomData(roomKV.Key);
                    var roomAddIncome = _sceneModel.GetAttributeInRoom(roomData, Attributes.AddCash);
                    var prisonCount = _prisonModel.GetPrisonCountInRoom(roomData.roomId);
                    totalIncome += roomAddIncome * prisonCount;
                }
            }
            
            if (needMultiple)
            {
                // Scaled by CurrentIncomeMultiple (1, 2 or 3), not by the manager factor as in
                // BuildingIncome.
                return totalIncome * CurrentIncomeMultiple;
            }
            else
            {
                return totalIncome;
            }
        }
        
        /// <summary>
        /// 其他区块收益
        /// </summary>
        public long GetRoomInCome(uint roomId, bool needMultiple = true)
        {
            long totalIncome = 0;
            RoomData room = _sceneModel.GetRoomData(roomId);
            // Only the room's own state is checked, not its region's.
            if (room == null) return 0;
            if (room.state != BuildStates.Open) return 0;
            var roomAddIncome = _sceneModel.GetAttributeInRoom(room, Attributes.AddCash);
            var prisonCount = _prisonModel.GetPrisonCountInRoom(room.roomId);
            totalIncome += roomAddIncome * prisonCount;
            if (needMultiple)
            {
                return totalIncome * CurrentIncomeMultiple;
            }
            else
            {
                return totalIncome;
            }
        }

        /// <summary>
        /// 场景清洁阶段加成
        /// </summary>
        public long SceneBonus(bool needMultiple = true)
        {
            var sceneData = tScene.FindItemByID(_sceneModel.CurSceneData.sceneId);
            if (needMultiple)
            {
                // The current scene's table bonus, floored after manager scaling.
                return (long)Math.Floor(sceneData.bonus * _staffModel.GetManagerInCome());
            }
            else
            {
                return sceneData.bonus;
            }
        }

        public long GetHoursAndPatientsIncome(uint sourceId)
        {
            _inComeData.hoursAndPatientsIncome.TryGetValue(sourceId, out var income);
            return income;
        }

        public void AddHoursAndPatientsIncome(uint sourceId, long income)
        {
            // TryAdd seeds 0 only for a new id, so the indexer increment below always finds a key.
            // The event carries only this call's increment.
            _inComeData.hoursAndPatientsIncome.TryAdd(sourceId, 0);
            _inComeData.hoursAndPatientsIncome[sourceId] += income;
            EventCollection.addIncomeToTaskEvent.sourceId = sourceId;
            EventCollection.addIncomeToTaskEvent.value = income;
            EventEmitter.Emit(EventCollection.addIncomeToTaskEvent);
        }

        #region 接待处收益
        public void SetReceptionTick()
        {
            // Random.Range with int bounds excludes the upper bound, so any index of a non-empty
            // array can be chosen.
            var times = tGlobal.FindItemByID(20301).intArrValue;
            nextIncomeInterval = times[UnityEngine.Random.Range(0, times.Length)];
            var percent = tGlobal.FindItemByID(20302).intArrValue;
            nextIncomeOffset = percent[UnityEngine.Random.Range(0, percent.Length)] / 1000f;
        }

        public bool CheckAddReceptionInCome()
        {
            var guideId = tGlobal.FindItemByID(40005).intValue;
            var guideModel = GamePlayer.GetModel<GuideModel>();
            // No reception income accrues while the guide is enabled and the configured guide
            // group is unfinished.
            if (!guideModel.GuideData.finishedGuideGroupIds.Contains(guideId) && SystemSetting.Instance.UseGuide)
            {
                return false;
            }
            if (ReceptionInCome != 0)//当前有收益，直接返回
            {
                return false;
            }
            //叠加当前场景收益
            ReceptionInCome += (long)Math.Floor(TotalInCome * nextIncomeOffset);
            // A new interval and offset are rolled for the next accrual.
            SetReceptionTick();
            return true;
        }

        public long GetReceptionInCome()
        {
            // The payout is raised to the scene minimum, so a zero or negative pending amount
            // still pays that minimum.
            var minimumIncome = tGlobal.GetReceptionMinimum(_sceneModel.CurSceneData.sceneId);
            if (ReceptionInCome < minimumIncome)
            {
                ReceptionInCome = minimumIncome;
            }
            long value = ReceptionInCome;
            BagController.AddItem(ItemChangeWay.Earn10, BagController.GetCashSourceId(), ReceptionInCome, EShowType.FlyIcon);
            ReceptionInCome = 0;
            incomeTimer = 0;
            GameAnalytics.NewBusinessEvent("essay_click", $"{{\"essay_click\":{1}}}");
            // TryAdd records 1 for the first collection in this scene; later collections increment
            // the stored count.
            if (!_inComeData.receptionInComeTimesDict.TryAdd(_sceneModel.CurSceneData.sceneId, 1))
            {
                _inComeData.receptionInComeTimesDict[_sceneModel.CurSceneData.sceneId]++;
            }
            _receptionInComeTimes++;
            _inComeData.SaveData();
            EventEmitter.Emit(EventCollection.TakeReceptionIncomeEvent);
            return value;
        }

        public long GetSavedReceptionIncomeTimes()
        {
            if (_inComeData.receptionInComeTimesDict.TryGetValue(_sceneModel.CurSceneData.sceneId, out long times))
            {
                return times;
            }

            return 0;
        }
        #endregion

        #region 双倍时间收益
        /// <summary>
        /// 2 while the stored end time, in seconds, is in the future.
        /// </summary>
        public long InComeMultiple => IsDoubleIncome() ? 2 : 1;

        private bool IsDoubleIncome()
        {
            return _inComeData.doubleFinishTime > DateTimeExtensions.NowSeconds();
        }

        public void AddDoubleIncomeTime()
        {
            var leftTime = _inComeData.doubleFinishTime - DateTimeExtensions.NowSeconds();
            var addTime = tGlobal.FindItemByID(30001).intValue;
            // An expired window restarts from now; an active one is extended.
            if (leftTime <= 0)
            {
                _inComeData.doubleFinishTime = DateTimeExtensions.NowSeconds() + addTime;
            }
            else
            {
                _inComeData.doubleFinishTime += addTime;
            }
            var maxTime = tGlobal.FindItemByID(30002).intValue;
            // The remaining time is capped: 500 s left plus 1800 added, with a maximum of 2000,
            // leaves 2000.
            if (_inComeData.doubleFinishTime - DateTimeExtensions.NowSeconds() > maxTime)
            {
                _inComeData.doubleFinishTime = DateTimeExtensions.NowSeconds() + maxTime;
            }
            _inComeData.SaveData();
            // Recheck so listeners see the multiplier change to 2.
            CheckIncomeChange();
            leftDoubleTime = GetDoubleIncomeTime();
        }

        public long leftDoubleTime;

        public long GetDoubleIncomeTime()
        {
            // Clamped so an expired window reports 0, not a negative value.
            var time = _inComeData.doubleFinishTime - DateTimeExtensions.NowSeconds();
            if (time <= 0)
            {
                return 0;
            }
            return time;
        }
        #endregion

        #region 暴动时间收益
        public long RiotMultiple => IsRiotMultiple() ? 3 : 1;
        /// <summary>
        /// Remaining riot seconds, counted down in OnUpdate and not stored in InComeData.
        /// </summary>
        private float _riot3xTime;

        private bool IsRiotMultiple()
        {
            return _riot3xTime > 0;
        }

        public void ActiveRiot3x()
        {
            // Resets the timer to the full duration rather than adding to it.
            _riot3xTime = tGlobal.FindItemByID(20225).intValue;
            CheckIncomeChange();
        }

        public long GetRiot3xIncomeTime()
        {
            return Mathf.FloorToInt(_riot3xTime);
        }
        #endregion

        /// <summary>
        /// The riot value of 3 overrides double income instead of stacking, so the result is 1, 2
        /// or 3.
        /// </summary>
        public long CurrentIncomeMultiple
        {
            get
            {
                if (RiotMultiple > 1)
                {
                    return RiotMultiple;
                }
                return InComeMultiple;
            }
        }
    }
}
