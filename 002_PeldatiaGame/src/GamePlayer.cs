/*
 * Holds one player's game models and drives its timed saving. The constructor builds and
 * initialises every model, and GetModel and the static GetModel<T> then look them up by type.
 * CreatMainPlayer makes the main player, which MainPlayer returns. It registers UpdateInGameTime
 * as a timer tick only when the start-up model reports a normal account. Each tick adds online
 * time, starts an automatic upload once 240 units of online time have passed since the last one,
 * and logs analytics events. An upload collects every locally stored table for playerID and sends
 * it with a new remote version; on success that version is recorded in the start-up model.
 */
using System;
using System.Collections.Generic;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;

namespace Peldatia.Game
{
    public class GamePlayer
    {
        public SDKStartUpModel SDKStartUpModel { get; private set; }
        public uint playerID = 10001;
        /// <summary>
        /// Online time at the last upload, or at load; UploadLocalData measures its 240-unit gap
        /// from this value.
        /// </summary>
        private int _lastSaveDataTime;
        public bool isRobot;
        private static GamePlayer _mainPlayer;
        /// <summary>
        /// One instance per model type, keyed by its concrete type; GetModel returns null for a
        /// type not added in InitModle.
        /// </summary>
        private readonly Dictionary<Type, Model> _dictModel = new Dictionary<Type, Model>();

        public GamePlayer(bool isRobot = false, SDKStartUpModel sDKStartUpModel = null)
        {
            this.isRobot = isRobot;
            this.SDKStartUpModel = sDKStartUpModel;
            // The main player is known while its models load, so a save that fails to load
            // (LocalDataExtension.GetData) can mark its start-up model.
            if (!isRobot) _mainPlayer = this;
            InitModle();
        }

        private void InitModle()
        {
            // Add throws on a repeated key, so each model type can be registered only once.
            _dictModel.Add(typeof(CommonModel), new CommonModel(this));
            _dictModel.Add(typeof(GuideModel), new GuideModel(this));
            _dictModel.Add(typeof(BagModel), new BagModel(this));
            _dictModel.Add(typeof(SettingModel), new SettingModel(this));
            _dictModel.Add(typeof(SceneModel), new SceneModel(this));
            _dictModel.Add(typeof(GameTimerModel), new GameTimerModel(this));
            _dictModel.Add(typeof(PrisonModel), new PrisonModel(this));
            _dictModel.Add(typeof(StaffModel), new StaffModel(this));
            _dictModel.Add(typeof(HomePageModel), new HomePageModel(this));
            _dictModel.Add(typeof(RoomModel), new RoomModel(this));
            _dictModel.Add(typeof(TaskModel), new TaskModel(this));
            _dictModel.Add(typeof(InComeModel), new InComeModel(this));
            _dictModel.Add(typeof(AdModel), new AdModel(this));
            _dictModel.Add(typeof(OfflineModel), new OfflineModel(this));
            _dictModel.Add(typeof(ShopModel), new ShopModel(this));
            _dictModel.Add(typeof(DailyReportModel), new DailyReportModel(this));
            _dictModel.Add(typeof(ReputationModel), new ReputationModel(this));
        
            // Every model is constructed and registered before any Init runs, so a model's Init
            // can look up any other model of this player.
            foreach (var kv in _dictModel)
            {
                kv.Value.Init();
            }

            // Reads SDKStartUpModel, so the player must have been given a start-up model by this
            // point.
            if (SDKStartUpModel.NewUser)
            {
                GetCommonModel().SetUserInfo(Application.version, SDKStartUpModel.UserID);
            }

            // Setting the auto-save baseline to the loaded online time makes the first automatic
            // upload come 240 units after load, not at once.
            _lastSaveDataTime = GetCommonModel().BaseData.onlineTime;
        }
  
        public Model GetModel(Type type)
        {
            if (!_dictModel.TryGetValue(type, out var model))
            {
                ULogger.Error(0, "{0} 未实例化到GamePlayer中", type.Name);
            }

            return model;
        }

        /// <summary>
        /// Always resolves through MainPlayer, so a robot player's models are never returned here.
        /// </summary>
        public static T GetModel<T>() where T : Model
        {
            return MainPlayer.GetModel(typeof(T)) as T;
        }

        public CommonModel GetCommonModel()
        {
            return _dictModel[typeof(CommonModel)] as CommonModel;
        }

        public BagModel GetBagModel()
        {
            return _dictModel[typeof(BagModel)] as BagModel;
        }

        private void Cleanup()
        {
            // Walks a snapshot of the keys rather than enumerating the dictionary while each
            // model's Cleanup runs.
            var keys = new Type[_dictModel.Keys.Count];
            _dictModel.Keys.CopyTo(keys, 0);
            for (var i = 0; i < keys.Length; i++)
            {
                _dictModel[keys[i]].Cleanup();
            }
        }
        
        public void UpdateInGameTime(TickInfoBase tickInfoBase)
        {
            GetCommonModel().BaseData.AddOnlineTime((int)(tickInfoBase as TimeTickInfo).IntervalSecond);
            UploadLocalData();
            // AddAdTimes makes the same check, so event_1 fires on whichever of the two conditions
            // is met last, and the flag stops it from firing again.
            if (GetCommonModel().BaseData.onlineTime >= 360 && GetCommonModel().BaseData.rewardAdTimes>=3 && !GetCommonModel().BaseData.logEvent_1)
            {
                NativeMgr.Current.LogWxMailiangEvent("event_1");
                GetCommonModel().BaseData.SetLogEvent_1(true);
            }
            // Fires only on ticks where online time lands on a multiple of 30; for example, 120
            // sends {"onlineTimes":120} and 125 sends nothing.
            if (GetCommonModel().BaseData.onlineTime % 30 == 0)
            {
                GameAnalytics.NewBusinessEvent("onlinetimes", string.Format("{{\"onlineTimes\":{0}}}", GetCommonModel().BaseData.onlineTime));
            }
        }

        public void AddAdTimes()
        {

            GetCommonModel().BaseData.AddRewardTimes();
            if (GetCommonModel().BaseData.onlineTime >= 360 && GetCommonModel().BaseData.rewardAdTimes>=3 && !GetCommonModel().BaseData.logEvent_1)
            {
                NativeMgr.Current.LogWxMailiangEvent("event_1");
                GetCommonModel().BaseData.SetLogEvent_1(true);
            }
        }
        public bool UploadLocalData()
        {
            // For example, with the last upload at 100 and online time now 340, the gap is 240, so
            // the baseline moves to 340 and an upload starts; at 339 nothing happens. Returns true
            // when an upload was started, not when it succeeded.
            if (GetCommonModel().BaseData.onlineTime - _lastSaveDataTime >= 240)
            {
                _lastSaveDataTime = GetCommonModel().BaseData.onlineTime;
                SaveToRemote(null);
                return true;
            }

            return false;
        }

        //上传数据，带限制的
        public void PlayerUploadData(Action<LocalCode> cb)
        {
            //如果是没上传过，  或者是（时隔 > 6分钟， 无论上传时间多少）
            if (GetCommonModel().BaseData.saveDataTimeHand == 0 || DateTimeExtensions.NowSeconds() - GetCommonModel().BaseData.saveDataTimeHand > 360)
            {
                // On success the time reported by the upload is stored as the manual-upload time,
                // and the auto-save baseline moves to the current online time, so no automatic
                // upload follows straight after; cb gets the result code either way.
                ForceUploadLocalData((x, y) => {
                    if (x == LocalCode.SUCCESS)
                    {
                        GetCommonModel().BaseData.UploadDataByHand(y);
                        _lastSaveDataTime = GetCommonModel().BaseData.onlineTime;
                    }
                    cb?.Invoke(x);
                });
            }
            else
            {
                // The throttled case reports SKIP without contacting the remote.
                cb?.Invoke(LocalCode.SKIP);
            }
        }

        public void ForceUploadLocalData(Action<LocalCode, long> cb = null)
        {
            SaveToRemote(cb);
        }
        
        /// <summary>
        /// Uploads every saved table under the next data version; a successful upload is recorded
        /// as the local data's version, so the next start keeps the local data.
        /// </summary>
        private void SaveToRemote(Action<LocalCode,long> cb)
        {
            // Snapshot of all locally stored tables for this player's keys, read when the upload
            // starts.
            var data = DBLiteMgr.LoadAllData(LocalDataExtension.GetAllGameDataKeys(playerID));
            // Derived from the package version code; the same ver is passed to ReadRemoteData on
            // success, so the recorded version matches the one uploaded.
            var ver = SDKStartUpModel.GetNewRemoteVersion((int)Peldatia.Base.PackageSetting.Instance.PkgVersionCode);
            RemoteDataMgr.SaveToRemote(data, ver, Rotate(), (code, time) =>
            {
                if (code == LocalCode.SUCCESS)
                {
                    SDKStartUpModel.ReadRemoteData(ver, time, true);
                }
                cb?.Invoke(code, time);
            });
        }
        
        public long Rotate()
        {
            var curAll = 0L;
            foreach (var kv in GetBagModel().BagData.currencys)
            {
                // Adds each currency amount modulo 7; for example, amounts 10 and 15 give 3 + 1 =
                // 4, and this sum goes with each upload.
                curAll += kv.Value.Value % 7;
            }

            return curAll;
        }
        
        public void ClearAllData(Action onFinish)
        {
            // The clear result is ignored: local data is wiped and the game frozen with timeScale
            // 0 whenever the remote call reports back.
            RemoteDataMgr.ClearAll(_ => {
                Debug.Log("删档回调");
                Time.timeScale = 0;
                DBLiteMgr.ClearAll();
                onFinish?.Invoke();
            });
        }
        
        public static GamePlayer MainPlayer
        {
            get
            {
                // Only logs when no main player exists yet; callers still receive null.
                if (_mainPlayer == null)
                {
                    ULogger.Error(1, "玩家还没创建，不可以调用");
                }
                return _mainPlayer;
            }
        }
        
        public static bool CreatMainPlayer(SDKStartUpModel sDKStartUpModel)
        {
            // The constructor has already stored a non-robot player as _mainPlayer, so this
            // assignment points at the same instance.
            _mainPlayer = new GamePlayer(isRobot: false, sDKStartUpModel: sDKStartUpModel);
            // The tick is registered only for a normal account; otherwise no online time accrues
            // and no automatic uploads run, and the return value reports which case happened.
            if (_mainPlayer.SDKStartUpModel.AccountNormal)
            {
                TimerMgr.StartTimeTick(0f, null, _mainPlayer.UpdateInGameTime, null, int.MaxValue, 10f, true, false);
                return true;
            }

            return false;
        }
        
    
        
        public static long rotateK = -11;

        public static void ResetMainPlayer(bool disconnect)
        {
            // Runs every model's Cleanup on the main player and leaves the models registered.
            MainPlayer.Cleanup();
        }
    }
    
    
}
