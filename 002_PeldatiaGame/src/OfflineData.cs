/*
 * Works out a player's offline earnings and runs daily sign-in. OfflineData is a protobuf record
 * that holds sign-in progress and the total offline time claimed so far. OfflineModel loads that
 * record and the scene model in Init, then reads and changes them. The offline methods cap the
 * elapsed time at the scene's offline limit plus the staff bonus, then scale income or patient
 * counts by it. SignIn moves the counters forward, saves, and reports an analytics event. Init
 * must run first, because every other method uses the two cached references.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;
using ProtoBuf;

namespace Peldatia.Game
{
    /// <summary>
    /// ProtoMember numbers identify each field in the serialized data, so changing or reusing a
    /// number breaks reading of records that were already saved.
    /// </summary>
    [ProtoContract]
    public class OfflineData : DataTableBase
    {
        /// <summary>
        /// 上次签到时间
        /// </summary>
        [ProtoMember(1)] 
        public long lastSignInTime;
        
        /// <summary>
        /// 累计天数
        /// </summary>
        [ProtoMember(2)] 
        public int signInTimes;

        /// <summary>
        /// 当前签到组
        /// </summary>
        [ProtoMember(3)] 
        public int signGroupIndex;

        /// <summary>
        /// 此生签到次数
        /// </summary>
        [ProtoMember(4)] 
        public int singTimesInLife;

        /// <summary>
        /// 此次离线领取的时间
        /// </summary>
        [ProtoMember(5)] 
        public long getOfflineTime;
    }
    
    public class OfflineModel : Model
    {
        /// <summary>
        /// Both references are set in Init and stay null until it runs.
        /// </summary>
        private SceneModel _sceneModel;
        private OfflineData _offlineData;

        public OfflineModel(GamePlayer player) : base(player)
        {
        }

        public override void Init()
        {
            base.Init();
            _sceneModel = player.GetModel(typeof(SceneModel)) as SceneModel;
            // The player's OfflineData is loaded under key 0. The model changes this instance
            // directly and persists it with SaveData.
            _offlineData = player.playerID.GetData<OfflineData>(0);
        }

        #region 离线收益

        public long GetOfflineIncome(long offlineTime, long income)
        {
            // The cap is the scene's offline_time plus the manager bonus from StaffModel. realTime
            // is the smaller of the cap and the actual time: with a cap of 7200 and 10000 seconds
            // offline, it is 7200.
            var offlineCanTime = _sceneModel.CurSceneCfg.offline_time + GamePlayer.GetModel<StaffModel>().GetManagerOffline();
            var realTime = offlineTime < offlineCanTime ? offlineTime : offlineCanTime;
            var bedCount = _sceneModel.GetBedCount();
            var sceneId = _sceneModel.CurSceneData.sceneId;
            if (income > 0)
            {
                // Positive income is scaled by a percentage that tScene gives for this scene and
                // bed count. For example, income 300, realTime 60 and percentage 50 give
                // floor(300/30*60*0.5) = 300.
                var isMulti = tScene.GetOfflineProfit(sceneId, bedCount);
                return (long)System.Math.Floor(income / 30.0 * realTime * (isMulti / 100.0));
            }
            else if (income < 0)
            {
                // Negative income uses the scene's offlineDeficit percentage instead. Math.Floor
                // rounds a loss toward more negative, so -1.5 becomes -2.
                return (long)System.Math.Floor(income / 30.0 * realTime *
                                               (_sceneModel.CurSceneCfg.offlineDeficit / 100.0));
            }

            return 0;
        }
        
        /// <summary>
        /// Patients at one rank are the capped time divided (integer division) by that rank's value
        /// in global entry 20402, times the beds of that rank in the scene. For example, 100 / 30 =
        /// 3, and 3 * 4 beds = 12.
        /// </summary>
        public long GetOfflineRankPatients(long offlineTime, ERankLevel rank, bool force = false)
        {
            var offlineCanTime = _sceneModel.CurSceneCfg.offline_time + GamePlayer.GetModel<StaffModel>().GetManagerOffline();
            var realTime = offlineTime < offlineCanTime ? offlineTime : offlineCanTime;
            // force drops the cap, so the full offlineTime counts.
            if (force)
            {
                realTime = offlineTime;
            }
            var patientCount = 0L;
            switch (rank)
            {
                case ERankLevel.Low:
                    patientCount = Table<tGlobal>.FindItemByID(20402).intArrValue[0];
                    break;
                case ERankLevel.Medium:
                    patientCount = Table<tGlobal>.FindItemByID(20402).intArrValue[1];
                    break;
                case ERankLevel.High:
                    patientCount = Table<tGlobal>.FindItemByID(20402).intArrValue[2];
                    break;
            }

            var sceneId = _sceneModel.CurSceneData.sceneId;
            return realTime / patientCount * _sceneModel.GetBedCountByRegionRank(sceneId, rank);
        }

        /// <summary>
        /// Returns the low, medium and high counts and their sum, all computed with the same force
        /// flag.
        /// </summary>
        public (long, long, long, long) GetOfflineAllRankPatients(long offlineTime, bool force = false)
        {
            var lowRank = GetOfflineRankPatients(offlineTime, ERankLevel.Low, force);
            var medRank = GetOfflineRankPatients(offlineTime, ERankLevel.Medium, force);
            var highRank = GetOfflineRankPatients(offlineTime, ERankLevel.High, force);
            var all = lowRank + medRank + highRank;
            return (lowRank, medRank, highRank, all);
        }

        #endregion

        #region 签到功能

        public bool CanSignIn()
        {
            // Sign-in is refused when the current group has no awards or the task in global entry
            // 21000 is unfinished.
            if ((Table<tSign>.At(_offlineData.signGroupIndex).awards?.Length ?? 0) <= 0)
            {
                return false;
            }
            
            var needTask = Table<tGlobal>.FindItemByID(21000).intValue;
            if (!GamePlayer.GetModel<TaskModel>().IsFinishTask(needTask))
            {
                return false;
            }
            
            // A first sign-in, with lastSignInTime at zero or below, is allowed once those two
            // checks pass.
            if (_offlineData.lastSignInTime <= 0)
            {
                return true;
            }
            var lastDay = _offlineData.lastSignInTime.Day();
            var nowDay = DateTimeExtensions.NowSeconds().Day();
            // Otherwise sign-in is allowed only when the current Day() value is greater than that
            // of the last sign-in.
            if (nowDay > lastDay)
            {
                return true;
            }

            return false;
        }

        public int GetSignInTimes()
        {
            return _offlineData.signInTimes;
        }
        
        /// <summary>
        /// Does not call CanSignIn itself, so callers must check first.
        /// </summary>
        public void SignIn()
        {
            _offlineData.lastSignInTime = DateTimeExtensions.NowSeconds();
            _offlineData.signInTimes += 1;
            _offlineData.singTimesInLife += 1;
            var maxSignTimes = Table<tSign>.At(_offlineData.signGroupIndex).awards?.Length ?? 0;
            // When the count reaches the group's award count (the 7th sign-in of 7 awards), it
            // resets to 0 and the next group is chosen. singTimesInLife keeps counting.
            if (_offlineData.signInTimes >= maxSignTimes)
            {
                _offlineData.signInTimes = 0;
                SetNewSignGroup();
            }
            _offlineData.SaveData(false);
            // The doubled braces produce literal braces, which makes the payload a JSON object
            // holding the lifetime count as a string.
            GameAnalytics.NewBusinessEvent("sign", $"{{\"sign_success\":\"{_offlineData.singTimesInLife}\"}}");
        }

        private void SetNewSignGroup()
        {
            var index = tSign.GetNextGroupIndex(_offlineData.signGroupIndex);
            _offlineData.signGroupIndex = index;
        }

        public int GetSignGroupIndex()
        {
            return _offlineData.signGroupIndex;
        }

        public void SaveOfflineTime(long time)
        {
            var offlineCanTime = _sceneModel.CurSceneCfg.offline_time + GamePlayer.GetModel<StaffModel>().GetManagerOffline();
            var realTime = time < offlineCanTime ? time : offlineCanTime;
            // The capped amount is added to the running total. The event below carries only this
            // call's capped amount.
            _offlineData.getOfflineTime += realTime;
            _offlineData.SaveData(false);

            EventCollection.TakeOfflineEvent.offlineTime = realTime;
            EventEmitter.Emit(EventCollection.TakeOfflineEvent);
        }

        public long TakeSaveOfflineTime()
        {
            // This is the cumulative total, not the amount from the last call.
            return _offlineData.getOfflineTime;
        }
        #endregion
        
    }
}
