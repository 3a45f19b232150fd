/*
 * Manages in-game advertising for one player: which ads exist, a random display timer per ad,
 * daily view limits, reward amounts and queues of ads waiting to be shown. Persistent counters
 * live in AdData and are saved after each change, while timers, computed rewards, push cooldowns
 * and the queues are in-memory dictionaries. Each tAdPush config registers a shared handler for
 * its trigger event; when an event matches a config and its in-game-day limit allows it, a
 * PushAdWaitToShowEvent is emitted, which this model handles itself by enqueuing the push id
 * subject to cooldown and queue capacity. Showing an ad either spawns a path-driven car entity or
 * starts a timeline cutscene with a bubble, and clicking either one opens the ad view with the ad
 * id. Init assigns the scene, income and prison models and the AdData before Start, because the
 * timer setup reads the current scene.
 */
using System;
using System.Collections.Generic;
using Peldatia.Framework;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using Peldatia.Game;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Entity = Peldatia.Game.Entity;

namespace Peldatia.Game
{
    public class AdModel : Model
    {
        private SceneModel _sceneModel;
        private InComeModel _inComeModel;
        private PrisonModel _prisonModel;
        /// <summary>
        /// Persistent per-player ad state: showAdTimes counts views for the multiplier cycle,
        /// showAdTimesLeft counts successes against eventLimit, lastTimeShowAd holds the day of the
        /// last success, and lastTimeFinishAdDay holds per-scene, per-push counts for the current
        /// game day.
        /// </summary>
        private AdData _adData;

        //广告车
        private Dictionary<uint, EntityCar> _adCarItems = new();

        /// <summary>
        /// Bubbles attached to timeline cutscene NPCs, keyed by ad id; NotifyCreateBubble creates
        /// them, and TimelineCarLeft or DestroyAdEntity frees them.
        /// </summary>
        private Dictionary<uint, BubbleMsg> _adBubbles = new();

        //一个场景内广告随机倒计时
        public Dictionary<uint, float> adTimer = new();
        /// <summary>
        /// Random interval drawn from each ad's eventCD range; adTimer holds the matching elapsed
        /// counter, which SetAdTick resets to 0.
        /// </summary>
        public Dictionary<uint, float> adInterval = new();
        /// <summary>
        /// Filled by GetCurSceneAd with the id of each row in the tAD table.
        /// </summary>
        public List<uint> adInCurScene = new();

        //广告奖励
        public Dictionary<uint, Dictionary<uint, (uint rewardId, long reward)>> adReward = new();

        //待展示广告
        public Dictionary<uint, Queue<uint>> adWait2Show = new();

        //广告推送cd
        public Dictionary<uint, long> adPushCd = new();

        //广告推送每日限制
        public Dictionary<uint, HashSet<uint>> hasGameTimePush = new();

        /// <summary>
        /// Push config ids whose trigger event types currently have OnAdPushEvent registered; it
        /// prevents re-registering an id, drives the unregister loop and is the list scanned on
        /// every trigger event.
        /// </summary>
        private List<uint> _adPushRegister = new();

        public AdModel(GamePlayer player) : base(player)
        {
        }

        /// <summary>
        /// Only the bubble handler is registered here; the push-related handlers are registered in
        /// InitAdPush.
        /// </summary>
        private void RegisterEvent()
        {
            EventEmitter.Register(typeof(ShowAdItemEvent), NotifyCreateBubble);
        }

        public override void Init()
        {
            base.Init();
            _sceneModel = player.GetModel(typeof(SceneModel)) as SceneModel;
            _inComeModel = player.GetModel(typeof(InComeModel)) as InComeModel;
            _prisonModel = player.GetModel(typeof(PrisonModel)) as PrisonModel;
            _adData = player.playerID.GetData<AdData>();
            // Start has to follow the assignments above, since InitAdTick reads
            // _sceneModel.CurSceneData.
            Start();

            RegisterEvent();
        }

        /// <summary>
        /// Push setup runs first and unregisters any earlier push handlers, then the per-ad timers
        /// are rebuilt; calling Start again therefore resets every push cooldown and every timer.
        /// </summary>
        public void Start()
        {
            InitAdPush();
            InitAdTick();
        }

        /// <summary>
        /// Rebuilds the timers from scratch. Example: eventCD {30, 90} gives an elapsed counter of
        /// 0 and an interval drawn as a float between 30 and 90.
        /// </summary>
        public void InitAdTick()
        {
            GetCurSceneAd(_sceneModel.CurSceneData.sceneId);
            adTimer.Clear();
            adInterval.Clear();
            foreach (var id in adInCurScene)
            {
                var ad = Table<tAD>.FindItemByID(id);
                // Ads whose eventCD is missing or has fewer than two entries get no timer entry at
                // all until SetAdTick creates one.
                if (ad.eventCD != null && ad.eventCD.Length >= 2)
                {
                    adTimer.Add(id, 0);
                    adInterval.Add(id, UnityEngine.Random.Range((float) ad.eventCD[0], (float) ad.eventCD[1]));
                }
            }
        }

        /// <summary>
        /// Clears adInCurScene and refills it with the id of each row in the tAD table.
        /// </summary>
        private void GetCurSceneAd(uint sceneId)
        {
            adInCurScene.Clear();
            foreach (var adData in Table<tAD>.TableValues)
            {
                adInCurScene.Add(adData.id);
            }
        }

        /// <summary>
        /// Restarts one ad's countdown: elapsed time goes back to 0 and a fresh interval is drawn.
        /// Unlike InitAdTick, it also creates entries for ads without a valid eventCD range and
        /// gives them a fixed interval of 1.
        /// </summary>
        public void SetAdTick(uint adId)
        {
            adTimer[adId] = 0;
            var ad = Table<tAD>.FindItemByID(adId);
            if (ad.eventCD != null && ad.eventCD.Length >= 2)
            {
                adInterval[adId] = UnityEngine.Random.Range((float) ad.eventCD[0], (float) ad.eventCD[1]);
            }
            else
            {
                adInterval[adId] = 1;
            }
        }

        /// <summary>
        /// Counts views per ad for the big-reward cycle in GetAdMultiple and GetNextAdMultiple;
        /// TryAdd seeds 0, so the first call stores 1.
        /// </summary>
        public void AddShowAdTimes(uint adId)
        {
            _adData.showAdTimes.TryAdd(adId, 0);
            _adData.showAdTimes[adId]++;
            _adData.SaveData(false);
        }

        /// <summary>
        /// Increments the success count that IsShowAdMax compares with eventLimit and stamps the
        /// current DateTimeExtensions.Day value, which CanShowAd and CheckAdTimesReset compare with
        /// today to reset the count.
        /// </summary>
        public void GetAdSuccess(uint adId)
        {
            if (!_adData.showAdTimesLeft.ContainsKey(adId))
            {
                var ad = Table<tAD>.FindItemByID(adId);
                _adData.showAdTimesLeft.Add(adId, 0);
            }

            _adData.showAdTimesLeft[adId]++;
            _adData.lastTimeShowAd.TryAdd(adId, 0);
            _adData.lastTimeShowAd[adId] = DateTimeExtensions.Day(DateTimeExtensions.NowSeconds());
            _adData.SaveData(false);
        }

        /// <summary>
        /// An ad with no recorded success has no entry and is never at its limit. Example:
        /// eventLimit 3 with three recorded successes returns true; with two it returns false.
        /// </summary>
        public bool IsShowAdMax(uint adId)
        {
            if (!_adData.showAdTimesLeft.ContainsKey(adId))
            {
                return false;
            }

            var tAd = Table<tAD>.FindItemByID(adId);
            if (tAd.eventLimit == -1)
            //广告别名没有次数限制
            {
                return false;
            }

            return _adData.showAdTimesLeft[adId] >= tAd.eventLimit;
        }

        /// <summary>
        /// Leaves the success count at 0 whether or not an entry existed, then saves.
        /// </summary>
        public void ResetAd(uint adId)
        {
            if (_adData.showAdTimesLeft.ContainsKey(adId))
            {
                _adData.showAdTimesLeft.Remove(adId);
            }

            _adData.showAdTimesLeft.Add(adId, 0);
            _adData.SaveData(false);
        }

        public long GetAdSuccessTimes(uint adId)
        {
            if (!_adData.showAdTimesLeft.ContainsKey(adId))
            {
                return 0;
            }

            return _adData.showAdTimesLeft[adId];
        }

        /// <summary>
        /// Decides whether an ad may be offered now. Whenever it returns true, it also stores the
        /// computed reward for the current scene as a side effect. The reward is previewed with the
        /// next view's multiplier and a floor of 0. Patient-reward ads are refused while the prison
        /// bus is active or its tips are showing.
        /// </summary>
        public bool CanShowAd(uint adId)
        {
            var tAd = Table<tAD>.FindItemByID(adId);

            var (itemId, rewardCount) = CheckAdReward(adId, GetNextAdMultiple(adId), 0);

            if (tAd.rewardType == eAdRewardType.Patients)
            {
                if (_prisonModel.BusActive() || _prisonModel.showingBusTips)
                {
                    return false;
                }

                // Patient ads also need more than five patients in the preview: 5 is refused, 6
                // passes.
                if (rewardCount <= 5)
                {
                    return false;
                }
            }

            // An ad at its limit becomes available again only once the current day is later than
            // its last successful view; the count is reset before the reward is stored, so the
            // first check of a new day passes.
            if (IsShowAdMax(adId))
            {
                if (DateTimeExtensions.Day(DateTimeExtensions.NowSeconds()) > GetAdLastTimeShowAd(adId))
                {
                    ResetAd(adId);
                    SetAdReward(adId, itemId, rewardCount);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                SetAdReward(adId, itemId, rewardCount);
                return true;
            }
        }

        /// <summary>
        /// Same day rollover as in CanShowAd, without computing or storing a reward.
        /// </summary>
        public void CheckAdTimesReset(uint adId)
        {
            if (DateTimeExtensions.Day(DateTimeExtensions.NowSeconds()) > GetAdLastTimeShowAd(adId))
            {
                ResetAd(adId);
            }
        }

        //广告是否看过
        public long GetAdLastTimeShowAd(uint adId)
        {
            // Returns 0 for an ad with no recorded successful view.
            if (_adData.lastTimeShowAd.ContainsKey(adId))
            {
                return _adData.lastTimeShowAd[adId];
            }

            return 0;
        }

        //获取广告奖励倍数，病患没有倍数
        public long GetAdMultiple(uint adId)
        {
            var ad = Table<tAD>.FindItemByID(adId);

            // The multiplier uses the views already recorded: when showAdTimes is a multiple of
            // bigRewardTimes, the eventReward2 range is used, otherwise eventReward1. Example:
            // with bigRewardTimes 3, a count of 6 picks the big range and 7 the middle range. An
            // ad never counted always draws from eventReward1.
            if (ad.rewardType != eAdRewardType.Patients)
            {
                if (_adData.showAdTimes.ContainsKey(adId))
                {
                    var randomMiddle = SRandom.Range(ad.eventReward1[0], ad.eventReward1[1]);
                    var randomBig = SRandom.Range(ad.eventReward2[0], ad.eventReward2[1]);
                    if (_adData.showAdTimes[adId] % ad.bigRewardTimes != 0)
                    {
                        return randomMiddle;
                    }
                    else
                    {
                        return randomBig;
                    }
                }
                else
                {
                    return SRandom.Range(ad.eventReward1[0], ad.eventReward1[1]);
                }
            }
            else
            {
                return 1;
            }
        }
        /// <summary>
        /// 下次看广告倍率
        /// </summary>
        public long GetNextAdMultiple(uint adId)
        {
            var ad = Table<tAD>.FindItemByID(adId);
            if (!_adData.showAdTimes.TryGetValue(adId, out var showAdTime))
                showAdTime = 0;
            // Looks one view ahead. Example: with bigRewardTimes 3 and two recorded views, the
            // next view is the third, 3 % 3 == 0, so eventReward2 is sampled; an ad never counted
            // starts at 1.
            showAdTime += 1;
            if (ad.rewardType != eAdRewardType.Patients)
            {
                if (showAdTime % ad.bigRewardTimes == 0)
                {
                    return SRandom.Range(ad.eventReward2[0], ad.eventReward2[1]);
                }
                else
                {
                    return SRandom.Range(ad.eventReward1[0], ad.eventReward1[1]);
                }
            }
            else
            {
                return 1;
            }
        }

        //根据奖励倍数设置广告奖励
        public (uint, long) CheckAdReward(uint adId, long multiple, long diamondMin, bool limit= true)
        {
            // Returns the reward item and amount for one view. Patient ads ask PrisonModel for the
            // next patient count, passing true as the third argument only when ad.store is 0.
            // Other ads branch on the reward item's type. The amount is then clamped to the
            // current scene's limits when both limit dictionaries have that scene and limit is
            // true, and finally raised to diamondMin.
            var ad = Table<tAD>.FindItemByID(adId);
            var rewardId = ad.rewardId;
            var reward = 0L;
            if (ad.rewardType == eAdRewardType.Patients)
            {
                if (ad.store == 0)
                    reward = _prisonModel.GetNextPatientCount(ad, false, true);
                else
                    reward = _prisonModel.GetNextPatientCount(ad,false, false);
            }
            else
            {
                var tItem = Table<tItem>.FindItemByID(rewardId);
                // Currency items other than the cash source fall through to the plain multiple, as
                // props do; any other item type leaves the reward at 0.
                switch (tItem.itemType)
                {
                    case EnumDefine.ItemType.Currency:
                    {
                        //钞票奖励根据钞票收益计算
                        if (tItem.id == BagController.GetCashSourceId())
                        {
                            var curSceneId = _sceneModel.CurSceneData.sceneId;
                            var editPercent = GamePlayer.GetModel<RoomModel>().RoomAndRegionUnlockProgressInScene(curSceneId);
                            // Cash scales with income. Example: unmultiplied income 100, multiple
                            // 4 and a scene parameter of 1.5 give 600 after the cast to long,
                            // which truncates toward zero; GetParameterD for the scene and its
                            // unlock progress is then added.
                            reward = (long)(_inComeModel.UnMultipleTotalInCome * multiple * ad.GetParameterScene(curSceneId)) + ad.GetParameterD(curSceneId, editPercent);
                            break;
                        }
                    
                    }
                        
                        reward = multiple;
                        break;
                    case EnumDefine.ItemType.Prop:
                        reward = multiple;
                        break;
                }
            }
            if (ad.LimitMinDic != null && ad.LimitMaxDic != null && limit)
            {
                if (ad.LimitMinDic.TryGetValue(_sceneModel.CurSceneData.sceneId, out var min)
                    && ad.LimitMaxDic.TryGetValue(_sceneModel.CurSceneData.sceneId, out var max))
                {
                    // Example: reward 50 with min 100 and max 500 becomes 100. Math.Clamp throws
                    // ArgumentException if the table gives a min greater than the max.
                    reward = Math.Clamp(reward, min,max);
                }
            }

            // diamondMin is applied after the clamp, so it takes precedence over the scene
            // maximum; CanShowAd passes 0, which leaves any non-negative reward unchanged.
            if (reward < diamondMin)
            {
                reward = diamondMin;
            }

            return (rewardId, reward);
        }

        //设置广告奖励
        public void SetAdReward(uint adId, uint rewardId, long reward)
        {
            // Rewards are keyed by the scene that is current at call time, so GetAdReward called
            // in another scene does not see them. Missing entries are created with a (0, 0)
            // placeholder first.
            var sceneId = _sceneModel.CurSceneData.sceneId;
            if (!adReward.ContainsKey(sceneId))
            {
                adReward.Add(sceneId, new Dictionary<uint, (uint rewardId, long reward)>());
            }

            if (!adReward[sceneId].ContainsKey(adId))
            {
                adReward[sceneId].Add(adId, (0, 0));
            }

            var ad = Table<tAD>.FindItemByID(adId);
            //展示多次时，同一个广告奖励为较大的
            if (ad.rewardType == eAdRewardType.Currency && adReward[sceneId][adId].reward <= reward)
            {
                adReward[sceneId][adId] = (rewardId, reward);
                return;
            }

            // Only non-Currency ads reach this unconditional overwrite; a Currency ad with a
            // smaller new amount falls through and keeps both its stored id and amount.
            if (ad.rewardType != eAdRewardType.Currency)
            {
                adReward[sceneId][adId] = (rewardId, reward);
            }
        }

        public (uint rewardId, long reward) GetAdReward(uint adId)
        {
            var sceneId = _sceneModel.CurSceneData.sceneId;
            // (0, 0) means nothing has been stored for this ad in the current scene.
            if (adReward.ContainsKey(sceneId) && adReward[sceneId].ContainsKey(adId))
            {
                return adReward[sceneId][adId];
            }

            return (0, 0);
        }

        public long GetAdLastTimeAdd(uint adId)
        {
            // Returns the push cooldown stamp: 0 for a push never enqueued or unknown, -1 while
            // LockAdPush holds it, otherwise the NowSeconds value of the last enqueue or unlock.
            if (adPushCd == null)
            {
                return 0;
            }

            if (adPushCd.ContainsKey(adId))
            {
                return adPushCd[adId];
            }

            return 0;
        }

        public void LockAdPush(uint adPushId)
        {
            adPushCd.TryAdd(adPushId, 0);
            // -1 acts as a sentinel that AddAdWait2ShowByPush treats as blocked until UnLockAdPush
            // overwrites it.
            adPushCd[adPushId] = -1;
        }

        public void UnLockAdPush(uint adPushId)
        {
            // Unlocking stamps the current time, so the full ADCd cooldown counts from the unlock
            // rather than allowing an immediate enqueue.
            SetAdLastTimeAdd(adPushId);
        }

        public void SetAdLastTimeAdd(uint adPushId)
        {
            adPushCd.TryAdd(adPushId, 0);
            adPushCd[adPushId] = DateTimeExtensions.NowSeconds();
        }

        public void AddAdWait2ShowByPush(uint adPushId)
        {
            // Enqueues the push id for its ad only when the push is not locked, its ADCd cooldown
            // in seconds has passed and the ad's queue holds fewer than store entries; the
            // cooldown restarts only when something is actually enqueued. Example: ADCd 600, stamp
            // 1000 and now 1500 give 500 < 600, so nothing happens.
            var adPush = Table<tAdPush>.FindItemByID(adPushId);
            var ad = Table<tAD>.FindItemByID(adPush.ADId);
            adWait2Show.TryAdd(adPush.ADId, new Queue<uint>((int) ad.store));

            if (GetAdLastTimeAdd(adPushId) == -1)
            {
                return;
            }

            if (DateTimeExtensions.NowSeconds() - GetAdLastTimeAdd(adPushId) < adPush.ADCd)
            {
                return;
            }

            if (adWait2Show[adPush.ADId].Count < ad.store)
            {
                adWait2Show[adPush.ADId].Enqueue(adPush.id);
                SetAdLastTimeAdd(adPushId);
            }
        }

        //直接放入待展示队列
        public void AddAdWaite2ShowByAdId(uint adId)
        {
            // Enqueues 0 as the push id; the store capacity still applies, and CanShowByPushId
            // accepts 0 without a table lookup.
            var ad = Table<tAD>.FindItemByID(adId);
            adWait2Show.TryAdd(adId, new Queue<uint>((int) ad.store));
            if (adWait2Show[adId].Count < ad.store)
            {
                adWait2Show[adId].Enqueue(0);
            }
        }

        public uint RemoveAdWait2Show(uint adId)
        {
            // Returns the oldest queued push id, or 0 when the queue is missing or empty; 0 is
            // also the value AddAdWaite2ShowByAdId enqueues.
            uint adPushId = 0;
            if (adWait2Show.ContainsKey(adId) && adWait2Show[adId].Count > 0)
            {
                adPushId = adWait2Show[adId].Dequeue();
            }

            return adPushId;
        }

        //广告是否待展示
        public bool AdIsWait2Show(uint adId)
        {
            return adWait2Show.ContainsKey(adId) && adWait2Show[adId].Count > 0;
        }

        private void NotifyPushAdWait2Show(Event @event)
        {
            // Handles the event emitted by OnAdPushEvent; any other event type is ignored.
            if (@event is not PushAdWaitToShowEvent pushAdEvent)
            {
                return;
            }

            AddAdWait2ShowByPush(pushAdEvent.pushAdId);
        }

        //获取永久金钱广告奖励
        public void GetPermanentMoneyAd()
        {
            // Does nothing while the ad view is already open. Otherwise it computes the reward for
            // ad 4 with GetAdMultiple and the scene's diamond minimum as floor, stores it, opens
            // the ad view with that id and sends a show_button analytics event naming the ad id.
            if (!ControllerManager.SystemIsOpened(SystemEntry.AdViewController))
            {
                var sceneModel = GamePlayer.GetModel<SceneModel>();
                var tAd = Table<tAD>.FindItemByID(4u);
                var (itemId, rewardCount) =
                    CheckAdReward(4u, GetAdMultiple(4u),  tAd.GetDiamondLimitMin(sceneModel.CurSceneData.sceneId));
                SetAdReward(4u, itemId, rewardCount);
                ControllerManager.OpenSystem(SystemEntry.AdViewController, 4);
                GameAnalytics.NewBusinessEvent("show_button",
                    string.Format("{{\"view_reason\":\"广告id：{0}\"}}", 4));
            }
        }

        //获取病房病人数量广告奖励
        public void GetPatientStationAd()
        {
            // Same flow as GetPermanentMoneyAd, applied to ad 5.
            if (!ControllerManager.SystemIsOpened(SystemEntry.AdViewController))
            {
                var sceneModel = GamePlayer.GetModel<SceneModel>();
                var tAd = Table<tAD>.FindItemByID(5u);
                var (itemId, rewardCount) =
                    CheckAdReward(5u, GetAdMultiple(5u),  tAd.GetDiamondLimitMin(sceneModel.CurSceneData.sceneId));
                SetAdReward(5u, itemId, rewardCount);
                ControllerManager.OpenSystem(SystemEntry.AdViewController, 5);
                GameAnalytics.NewBusinessEvent("show_button",
                    string.Format("{{\"view_reason\":\"广告id：{0}\"}}", 5));
            }
        }

        private void InitAdPush()
        {
            // Previous push handlers are unregistered before new ones are added, so a second Start
            // does not stack the two fixed handlers.
            RemoveAllAdPushEvents();

            adPushCd.Clear();
            foreach (var tAdPush in Table<tAdPush>.TableValues)
            {
                AddAdPushEvent(tAdPush.id);
                // Every cooldown starts at 0, so the first push of each id passes the ADCd check
                // as long as NowSeconds is at least ADCd.
                adPushCd.Add(tAdPush.id, 0);
            }

            EventEmitter.Register(typeof(PushAdWaitToShowEvent), NotifyPushAdWait2Show);
            EventEmitter.Register(typeof(GameTimeNewDayEvent), NotifyClearAdPushInGameDay);
        }

        private void AddAdPushEvent(uint adPushId)
        {
            // Ids already in the register are skipped; the HashSet drops duplicate types within
            // one config before registering OnAdPushEvent.
            _adPushRegister ??= new List<uint>();
            if (_adPushRegister.Contains(adPushId))
                return;

            Table<tAdPush>.FindItemByID(adPushId);
            var eventTypes = GetAdPushEventTypes(adPushId);
            _adPushRegister.Add(adPushId);
            foreach (var t in new HashSet<Type>(eventTypes))
            {
                EventEmitter.Register(t, OnAdPushEvent);
            }
        }

        private void RemoveAllAdPushEvents()
        {
            // Recomputes each registered config's event types to unregister OnAdPushEvent, then
            // clears the register and removes the two fixed handlers added by InitAdPush.
            foreach (var adPushId in _adPushRegister)
            {
                var eventTypes = GetAdPushEventTypes(adPushId);
                for (int i = 0, iMax = eventTypes.Length; i < iMax; i++)
                {
                    EventEmitter.Unregister(eventTypes[i], OnAdPushEvent);
                }
            }

            _adPushRegister.Clear();

            EventEmitter.Unregister(typeof(PushAdWaitToShowEvent), NotifyPushAdWait2Show);
            EventEmitter.Unregister(typeof(GameTimeNewDayEvent), NotifyClearAdPushInGameDay);
        }

        private void OnAdPushEvent(Event @event)
        {
            // One handler serves every trigger type: each registered config is first checked
            // against its in-game-day push limit, then against its own condition for this event,
            // and each config that passes emits its own PushAdWaitToShowEvent.
            var count = _adPushRegister.Count;
            if (count == 0)
            {
                return;
            }

            for (int i = 0; i < count; i++)
            {
                var adPushId = _adPushRegister[i];
                var adPushCfg = Table<tAdPush>.FindItemByID(adPushId);

                //判断是否满足游戏内一天推送一次的条件
                if (!CanEmitAddAdPushInGameDay(adPushCfg))
                    continue;

                if (CanEmitAddAdPushEvent(adPushCfg, @event))
                {
                    EventEmitter.Emit(new PushAdWaitToShowEvent()
                    {
                        pushAdId = adPushId
                    });
                }
            }
        }

        private bool CanEmitAddAdPushEvent(tAdPush adPushCfg, Event @event)
        {
            // Rejects configs that are no longer registered and events whose type does not belong
            // to this config's push type; an event type without a case below leaves the result
            // false.
            if (_adPushRegister == null || !_adPushRegister.Contains(adPushCfg.id))
            {
                return false;
            }

            bool result = false;

            // 事件类型合法性验证
            var eventTypes = new HashSet<Type>(GetAdPushEventTypes(adPushCfg.id));

            if (eventTypes.Count == 0)
                return false;

            if (!eventTypes.Contains(@event.GetType()))
            {
                return false;
            }

            switch (@event)
            {
                case OpenBuildViewAndNeedMoneyEvent:
                case FurZoomAndNeedMoneyEvent:
                    result = true;
                    break;
                // A bus-left push needs a nonzero bed count of at least parameter[0] and no
                // visible ad bus already present. Example: parameter[0] 4 with bedCount 3 returns
                // false.
                case PatientBusLeftEvent e:
                {
                    if (e.bedCount == 0)
                    {
                        return false;
                    }

                    var entityAdBus = GetAdCarByType<EntityAdBus>();
                    if (entityAdBus != null && entityAdBus.IsVisible)
                    {
                        return false;
                    }


                    if (e.bedCount >= adPushCfg.parameter[0])
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    
                    break;
                }
                // A game-time push fires while the hour is in [parameter[0], parameter[1]). The
                // first hour outside the window removes the mark set by FinishAdInGameDay, so the
                // next window can fire again. Example: with a window of 8 to 12, hour 12 clears
                // the mark.
                case GameTimeHourChangeEvent e:
                {
                    if (e.hour >= adPushCfg.parameter[0] && e.hour < adPushCfg.parameter[1])
                    {
                        //情况1：满足条件，但游戏内一天推动限制为0，
                        if (!hasGameTimePush.ContainsKey(_sceneModel.CurSceneData.sceneId))
                            return true;
                        
                        //情况2：满足条件，且游戏内一天内已经推送过一次
                        if (hasGameTimePush[_sceneModel.CurSceneData.sceneId].Contains(adPushCfg.id))
                        {
                            return false;
                        }
                        return true;
                    }
                    else
                    {
                        if(hasGameTimePush.ContainsKey(_sceneModel.CurSceneData.sceneId)
                           && hasGameTimePush[_sceneModel.CurSceneData.sceneId].Contains(adPushCfg.id))
                            hasGameTimePush[_sceneModel.CurSceneData.sceneId].Remove(adPushCfg.id);
                   
                        result = false;
                    }

                    break;
                }
                case TaskFinishEvent e:
                {
                    // A task push matches only when the finished task id equals parameter[0].
                    if ((long) e.taskId == adPushCfg.parameter[0])
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }

                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// 满足游戏内一天只能推送count次
        /// </summary>
        private bool CanEmitAddAdPushInGameDay(tAdPush adPushCfg)
        {
            // -1 means no limit; otherwise the count FinishAdInGameDay recorded for the current
            // scene must stay below it. Example: a limit of 2 with two recorded pushes blocks the
            // third.
            if (adPushCfg.pushLimitInGameDay == -1)
                return true;

            return GetAdFinishInGameDay(adPushCfg.id) < adPushCfg.pushLimitInGameDay;
        }

        private Type[] GetAdPushEventTypes(uint adPushId)
        {
            // Maps a push config's type to the single event class that triggers it; an unlisted
            // type yields an empty array and a missing config yields null. ToArray copies the list
            // inside the using block, before the pooled list is disposed.
            var adPush = Table<tAdPush>.FindItemByID(adPushId);
            if (adPush == null)
            {
                return null;
            }

            using (var types = CapacitiblePool<CapList<Type>>.Alloc(2))
            {
                switch (adPush.type)
                {
                    case eAdPushType.OpenBuildViewAndNeedMoney:
                    {
                        types.Add(typeof(OpenBuildViewAndNeedMoneyEvent));
                        break;
                    }
                    case eAdPushType.ChangeFurnitureAndNeedMoney:
                    {
                        types.Add(typeof(FurZoomAndNeedMoneyEvent));
                        break;
                    }
                    case eAdPushType.PatientBusLeft:
                    {
                        types.Add(typeof(PatientBusLeftEvent));
                        break;
                    }
                    case eAdPushType.GameTime:
                    {
                        types.Add(typeof(GameTimeHourChangeEvent));
                        break;
                    }
                    case eAdPushType.TaskFinish:
                    {
                        types.Add(typeof(TaskFinishEvent));
                        break;
                    }
                }

                return types.ToArray();
            }
        }

        private long GetAdFinishInGameDay(uint adPushId)
        {
            // Reads the stored count without checking lastDayInGame, so a count from an earlier
            // game day remains until CheckFinishAdInGameDay zeroes it on GameTimeNewDayEvent.
            var sceneId = _sceneModel.CurSceneData.sceneId;
            if (this._adData.lastTimeFinishAdDay.ContainsKey(sceneId) &&
                _adData.lastTimeFinishAdDay[sceneId].ContainsKey(adPushId))
            {
                return _adData.lastTimeFinishAdDay[sceneId][adPushId].time;
            }

            return 0;
        }

        private void NotifyClearAdPushInGameDay(Event @event)
        {
            // Runs on each GameTimeNewDayEvent registered in InitAdPush.
            CheckFinishAdInGameDay();
        }

        public bool CanShowByPushId(uint adPushId)
        {
            // 0 is the push id enqueued by AddAdWaite2ShowByAdId and has no tAdPush row.
            if (adPushId == 0)
            {
                return true;
            }
            var adPushCfg = Table<tAdPush>.FindItemByID((uint) adPushId);
            if (adPushCfg.type != eAdPushType.GameTime)
            {
                return true;
            }
            var gameDate = GameTimerManager.Instance.GetGameTime();
            if (gameDate.hour >= adPushCfg.parameter[0]) 
            {
                return true;
            }
            else
            {
                return true;
            }
        }

        
        
        //记录游戏日内推送次数
        public void FinishAdInGameDay(uint adPushId)
        {
            // Records that a push was used in the current scene: the id is marked in
            // hasGameTimePush, which blocks further game-time triggers until the hour leaves the
            // window, and the persisted per-day count read by CanEmitAddAdPushInGameDay is
            // incremented. New entries start at a count of 1 for today's game day.
            var sceneId = _sceneModel.CurSceneData.sceneId;
            var timeInGame = GameTimerManager.Instance.GetGameTime().day;
            if (!hasGameTimePush.ContainsKey(_sceneModel.CurSceneData.sceneId))
            {
                hasGameTimePush.Add(sceneId,new HashSet<uint>());
                hasGameTimePush[sceneId].Add(adPushId);
            }
            else if(!hasGameTimePush[sceneId].Contains(adPushId))
            {
                hasGameTimePush[sceneId].Add(adPushId);
            }

            if (_adData.lastTimeFinishAdDay.ContainsKey(sceneId))
            {
                if (_adData.lastTimeFinishAdDay[sceneId].ContainsKey(adPushId))
                {
                    if (_adData.lastTimeFinishAdDay[sceneId][adPushId].lastDayInGame == timeInGame)
                    {
                        _adData.lastTimeFinishAdDay[sceneId][adPushId].time++;
                    }
                }
                else
                {
                    var adInfo = new AdInfo()
                    {
                        lastDayInGame = timeInGame,
                        time = 1
                    };
                    _adData.lastTimeFinishAdDay[sceneId].Add(adPushId, adInfo);
                }
            }
            else
            {
                _adData.lastTimeFinishAdDay.Add(sceneId, new Dictionary<uint, AdInfo>());
                var adInfo = new AdInfo()
                {
                    lastDayInGame = timeInGame,
                    time = 1
                };
                _adData.lastTimeFinishAdDay[sceneId].Add(adPushId, adInfo);
            }

            _adData.SaveData(false);
        }

        public void CheckFinishAdInGameDay()
        {
            // Resets only the current scene's entries: each whose lastDayInGame differs from today
            // gets today's day and a count of 0, while entries of other scenes are left untouched.
            // AdInfo values are changed in place, so the dictionaries being enumerated are not
            // altered.
            var sceneId = _sceneModel.CurSceneData.sceneId;
            var timeInGame = GameTimerManager.Instance.GetGameTime().day;
            foreach (var data in _adData.lastTimeFinishAdDay)
            {
                if (data.Key == sceneId)
                {
                    foreach (var adInfo in data.Value)
                    {
                        if (adInfo.Value.lastDayInGame != timeInGame)
                        {
                            _adData.lastTimeFinishAdDay[data.Key][adInfo.Key].lastDayInGame = timeInGame;
                            _adData.lastTimeFinishAdDay[data.Key][adInfo.Key].time = 0;
                        }
                    }
                }
            }

            _adData.SaveData(false);
        }

        //调用入口
        public bool CallAdEntity(uint adId, uint pushId, Action callBack)
        {
            // Dispatches on carAnimType; None and unlisted types return false without spawning
            // anything.
            var ad = Table<tAD>.FindItemByID(adId);
            var result = false;
            switch (ad.carAnimType)
            {
                case eAdCarAnimType.Path:
                    result = CallPathCar(adId, pushId, callBack);
                    break;
                case eAdCarAnimType.Timeline:
                    result = CallTimelineCar(adId, pushId, callBack);
                    break;
                case eAdCarAnimType.None:
                    break;
            }

            return result;
        }

        //路径汽车
        public bool CallPathCar(uint adId, uint adPushId, Action callBack)
        {
            // Returns false when the ad has no prefab, when a creation for it is still pending, or
            // when its car is visible. A hidden existing car is restarted without setting callBack
            // again. Otherwise creation is asynchronous and true is returned before the entity
            // exists.
            var adCfg = Table<tAD>.FindItemByID(adId);
            if (string.IsNullOrEmpty(adCfg.carPrefab))
            {
                return false;
            }

            var path = adCfg.carPrefab;
            if (_adCarItems.ContainsKey(adId))
            {
                if (_adCarItems[adId] == null || _adCarItems[adId].IsVisible)
                    return false;
                _adCarItems[adId].Start();
            }
            else
            {
                // A null placeholder marks the pending creation so that a second call returns
                // false at the check above; a failed creation removes the entry so a later call
                // can try again.
                _adCarItems.TryAdd(adId, null);
                // Patient-reward ads spawn the bus entity type; all others spawn the plain ad car.
                EntityManager.CreatEntity(
                    adCfg.rewardType == eAdRewardType.Patients ? Peldatia.Game.Entity.EntityType.AdBus : Peldatia.Game.Entity.EntityType.AdCar,
                    path, adCfg.id, (code, e) =>
                    {
                        if (e != null)
                        {
                            var adCar = e as EntityCar;
                            adCar.SetCallBack(callBack);
                            adCar.Start();
                            if (adCar.WorldEventAdaptor != null)
                            {
                                adCar.WorldEventAdaptor.ClearEvent();
                                adCar.WorldEventAdaptor.SecondId = adCfg.id;
                                adCar.WorldEventAdaptor.onMouseUp += (WorldEventAdaptor worldEventAdaptor) =>
                                {
                                    // A click is ignored over UI, while the car is exiting or
                                    // while a bus is still being created; otherwise the ad view
                                    // opens with the ad id stored in SecondId.
                                    if (EngineExtensions.IsPointerOverGameObjectSkipRayUIOnly())
                                        return;

                                    if (adCar.IsExiting)
                                        return;

                                    if (adCar is EntityAdBus {IsCreating: true})
                                        return;

                                    AudioT.PlayGeneralAudio(4, AudioChannel.Ui, 1);
                                    if (!ControllerManager.SystemIsOpened(SystemEntry.AdViewController))
                                    {
                                        ControllerManager.OpenSystem(SystemEntry.AdViewController,
                                            (int) worldEventAdaptor.SecondId);
                                    }
                                };
                            }

                            _adCarItems[adId] = adCar;
                        }
                        else
                        {
                            _adCarItems.Remove(adId);
                        }
                    });
            }

            return true;
        }

        //tml 汽车
        public bool CallTimelineCar(uint adId, uint adPushId, Action callBack)
        {
            // The cutscene path is carPrefab formatted with the part of the scene name before the
            // first underscore, so scene_name "city_02" supplies "city". Only notifications with
            // index 0 that are park signals get the ad and push ids. True is returned without
            // waiting for the cutscene.
            var adCfg = Table<tAD>.FindItemByID(adId);
            var arr = _sceneModel.CurSceneCfg.scene_name.Split("_");
            var path = string.Format(adCfg.carPrefab, arr[0]);
            Action<int, INotification> callback = (i, notify) =>
            {
                if (notify is Signal_AdCarPark signal && i == 0)//通知入库
                {
                    signal.tableAdId = adId;
                    signal.tableAdPushId = adPushId;
                    signal.isShow = true;
                }
            };
            CGManager.StartCG(path,Vector3.zero,false,null,null,callback);
            return true;
        }

        //广告离开
        public void AdEntityLeft(uint adId)
        {
            // Sends the spawned entity away, using the same carAnimType dispatch as CallAdEntity.
            var adCfg = Table<tAD>.FindItemByID(adId);
            switch (adCfg.carAnimType)
            {
                case eAdCarAnimType.Path:
                    PathCarLeft(adId);
                    break;
                case eAdCarAnimType.Timeline:
                    TimelineCarLeft(adId);
                    break;
                case eAdCarAnimType.None:
                    break;
            }
        }

        private void PathCarLeft(uint adId)
        {
            // An ad car first has its owner move back; a bus exits only once its creation has
            // finished. The entry stays in _adCarItems, so a later CallPathCar restarts this car
            // once it is no longer visible.
            if (_adCarItems.TryGetValue(adId, out var entityCar))
            {
                if (entityCar is EntityAdCar car)
                {
                    car.OwnerMoveToCar();
                }

                if (entityCar is EntityAdBus {IsCreating: false} bus)
                {
                    bus.ExitPath();
                }
            }
        }

        private void TimelineCarLeft(uint adId)
        {
            // Resumes the cutscene found through the same formatted path used to start it, then
            // frees and forgets the ad's bubble so that NotifyCreateBubble builds a new one next
            // time.
            var adCfg = Table<tAD>.FindItemByID(adId);
            var arr = _sceneModel.CurSceneCfg.scene_name.Split("_");
            var cgInfo = CGManager.GetCgInfo(string.Format(adCfg.carPrefab, arr[0]));
            if (cgInfo != null )
            {
                 cgInfo.cgController.Continue();
            }
            if (_adBubbles.TryGetValue(adId, out var msg))
            {
                BubbleManager.Free(msg);
            }

            _adBubbles.Remove(adId);
        }

        private void NotifyCreateBubble(Event @event)
        {
            // Only timeline ads get bubbles. An existing bubble is shown again. Otherwise, if the
            // cutscene is running, a bubble is attached to the object found at npcPrefab inside
            // it, and every WorldEventAdaptor in the cutscene is bound to open the ad view.
            if (@event is not ShowAdItemEvent itemEvent)
            {
                return;
            }

            var ad = Table<tAD>.FindItemByID(itemEvent.adId);
            if (ad.carAnimType != eAdCarAnimType.Timeline)
            {
                return;
            }

            if (_adBubbles.ContainsKey(itemEvent.adId))
            {
                _adBubbles[itemEvent.adId].ShowAd(true);
            }
            else
            {
                var arr =_sceneModel.CurSceneCfg.scene_name.Split("_");
                var path = string.Format(ad.carPrefab, arr[0]);
                var cgInfo = CGManager.GetCgInfo(path);
                if (cgInfo != null)
                {
                    var obj = cgInfo.cgController.gameObject.FindByPath(ad.npcPrefab);
                    if (obj != null)
                    {
                        var msg = BubbleManager.Alloc(obj.transform);
                        var aId = (int) itemEvent.adId;
                        msg.SetAdBtnAction(() =>
                        {
                            AudioT.PlayGeneralAudio(4, AudioChannel.Ui, 1);
                            if (!ControllerManager.SystemIsOpened(SystemEntry.AdViewController))
                            {
                                ControllerManager.OpenSystem(SystemEntry.AdViewController, aId);
                            }
                        });
                        msg.ShowAd(true);
                        _adBubbles.Add(itemEvent.adId, msg);
                    }
                    
                    var adapterArr = cgInfo.cgController.gameObject.GetComponentsInChildren<WorldEventAdaptor>();
                    foreach (var adapter in adapterArr)
                    {
                        // ClearEvent before adding keeps a single click handler per adaptor when
                        // this branch runs again, which happens whenever no bubble was stored.
                        adapter.ClearEvent();
                        adapter.SecondId = ad.id;
                        adapter.onMouseUp += (WorldEventAdaptor adaptor) =>
                        {
                            if (EngineExtensions.IsPointerOverGameObjectSkipRayUIOnly())
                                return;

                            // Clicks count only while the cutscene is paused.
                            if (!cgInfo.cgController.IsPause())
                                return;

                            AudioT.PlayGeneralAudio(4, AudioChannel.Ui, 1);
                            if (!ControllerManager.SystemIsOpened(SystemEntry.AdViewController))
                            {
                                ControllerManager.OpenSystem(SystemEntry.AdViewController,
                                    (int) adaptor.SecondId);
                            }
                        };
                    }
                }
            }
        }

        public void DestroyAdEntity()
        {
            foreach (var adCar in _adCarItems)
            {
                // Free is called on every created car; a null placeholder left by a creation still
                // in progress is skipped.
                if (adCar.Value != null)
                    adCar.Value.Free();
            }

            // Clearing also drops pending null placeholders, so the next CallPathCar for that ad
            // starts a new creation.
            _adCarItems.Clear();
            foreach (var msg in _adBubbles)
            {
                BubbleManager.Free(msg.Value);
            }
            _adBubbles.Clear();
        }

        public T GetAdCarByType<T>() where T : class
        {
            // Returns the first visible car of type T, or null when none is visible; null
            // placeholders never match because a null value fails the type test.
            foreach (var kv in _adCarItems)
            {
                if (kv.Value is T && kv.Value.IsVisible )
                {
                    return kv.Value as T;
                }
            }
            return null;
        }
    }
}
