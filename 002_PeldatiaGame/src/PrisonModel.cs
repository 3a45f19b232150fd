/*
 * Keeps the per-scene patient roster. It loads the saved PrisonsData for the current scene, splits
 * admitted patients into normal and special lists by region, and tracks two more lists of patients
 * waiting to be admitted. A bus scheduler, driven by Update and game-hour events, picks arrival
 * hours, fills the waiting lists through GetPatientCount and announces them with CallBusEvent;
 * PrisonCheckIn then gives each arrival a room and bed, and PrisonGraduate or FailerGraduate
 * removes it again. Offline handling runs in a fixed order: Start removes a share of patients for
 * time away, the CloseOfflineSystemEvent handler works out how many replacements the next bus
 * brings, and SceneEnter schedules that bus and hooks Update. The class also averages patient
 * attributes per region into pressure values, runs a riot state machine and per-region fight
 * counters, and counts alarms, check-ins and low-attribute patient waves, saving PrisonsData after
 * most changes.
 */
using Peldatia.Framework;
using Peldatia.Framework.Common;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
namespace Peldatia.Game
{
    /// <summary>
    /// Model owned by a GamePlayer. Init must run before anything else, because every other method
    /// reads the sibling models it looks up and the PrisonsData that Start loads.
    /// </summary>
    public class PrisonModel : Model
    {
        /// <summary>
        /// Saved patient data for the current scene, with patient lists keyed by region id. In the
        /// shown code, patients enter prisonDatas only through PrisonCheckIn or the default-patient
        /// seed in Start; waiting bus passengers live only in the waiting dictionaries below.
        /// </summary>
        public PrisonsData CurPrisonsData { get; private set; }

        /// <summary>
        ///  下一次总统车时间
        /// </summary>
        private int _nextCarHour;

        /// <summary>
        /// 下一次总统车提示出现时间
        /// </summary>
        private int _nextCarTipsHour;

        /// <summary>
        /// 总统车总统间隔
        /// </summary>
        private int _callCarInterval;

        /// <summary>
        /// Game hour at which Update calls the next bus. Start sets it to -1, and it stays there
        /// until SceneEnter sets it.
        /// </summary>
        public int NextCarHour => _nextCarHour;

        /// <summary>
        /// Debug override: when set, CheckIsGraduate reports no patient as ready. It is checked
        /// before GMGraOn, so it wins when both are set.
        /// </summary>
        public bool GMGraOff { get; set; }

        /// <summary>
        /// Debug override: when set and GMGraOff is not, CheckIsGraduate reports every patient as
        /// ready, whatever its sleepDays.
        /// </summary>
        public bool GMGraOn { get; set; }

        /// <summary>
        /// One-shot flag read by GetPatientCount. The first region with free space that it
        /// processes gets its whole free capacity instead of the rolled count, and the flag is then
        /// cleared.
        /// </summary>
        public bool GMCalled;
        /// <summary>
        /// True while the bus tip is shown. SceneEnter and Update set it; Start and RealCallCar
        /// clear it.
        /// </summary>
        public bool showingBusTips;

        private AdModel _adModel;

        /// <summary>
        ///  一般病人
        /// </summary>
        private Dictionary<uint, List<PrisonData>> normalPrisons { get; set; } = new(4);

        /// <summary>
        ///  特殊病人
        /// </summary>
        private Dictionary<uint, List<PrisonData>> specialPrisons { get; set; } = new(4);

        /// <summary>
        ///  等待入院一般病人
        /// </summary>
        private Dictionary<uint, List<PrisonData>> waittingPrisons { get; set; } = new(4);

        /// <summary>
        ///  等待入院特殊病人
        /// </summary>
        private Dictionary<uint, List<PrisonData>> waittingSpPrisons { get; set; } = new(4);

        /// <summary>
        /// 各区域属性平均数据
        /// </summary>
        public Dictionary<uint, Dictionary<Attributes, (long, long)>> AverageAttributes { get; set; } = new(4);


        /// <summary>
        /// Ratio threshold used by HasLowAttribute and HasLowAttributeOrBuff. A status attribute
        /// under this fraction of its maximum counts as low: 15 of 100 gives 0.15, which is low at
        /// the default 0.2.
        /// </summary>
        public float lowAttrTips = 0.2f;

        /// <summary>
        /// 公交车
        /// </summary>
        public Dictionary<eBusType, EntityBus> buses = new ();

        private SceneModel _sceneModel;
        private StaffModel _staffModel;
        private RoomModel _roomModel;
        private InComeModel _inComeModel;
        private GuideModel _guideModel;
        /// <summary>
        /// Region id of the current big riot, or 0 when none is tracked; EndBlackRoom resets it to
        /// 0. SetRiotType sends it along with every state change.
        /// </summary>
        public uint inRiotRegion;
        /// <summary>
        /// Per-region (weight, interval) pair that SetRiotData picks from the region's Riot table.
        /// Start clears it, and EndBlackRoom zeroes the entry for the riot region.
        /// </summary>
        public Dictionary<uint, (float weight, float interval)> riotDataInRegion { get; set; } = new ();
        /// <summary>
        /// A single riot state shared by all regions. CanEnterFight blocks small fights whenever it
        /// is not Peace.
        /// </summary>
        public RiotState riotStateInRegion;
        /// <summary>
        /// Per-region small-fight record. It holds counters for patients that entered a fight and
        /// patients that were resolved, plus the Peace/Fight/Clean state.
        /// </summary>
        private Dictionary<uint, FightRecord> _regionFightState = new ();
        
        /// <summary>
        /// Set once CheckPrisonOfflineRestock has run. It stops PrisonOffline from removing
        /// patients again on a later Start, and it gates the once-a-second stamping of
        /// patientSavingTime in Update.
        /// </summary>
        private bool _offlineChecked;
        /// <summary>
        /// Seconds accumulated since Update last stamped patientSavingTime.
        /// </summary>
        private float _prison1sTick;
        /// <summary>
        /// Number of patients the first bus after coming back online should bring.
        /// CheckPrisonOfflineRestock sets it; RealCallCar uses it once and then zeroes it.
        /// </summary>
        private long _offlineCarCount;
        /// <summary>
        /// Region pressure captured by HitRiot and reported later in the analytics event sent by
        /// StartRiot.
        /// </summary>
        private float _pressureWhenHitRiot;


        /// <summary>
        /// Scratch total used by EmitPatientSpendNight; it is zero outside that method.
        /// </summary>
        private long _addDayCount;

        /// <summary>
        /// Time.time of the last GetSafityDecay recalculation. It starts at -10, so the first call
        /// is already more than 5 seconds past it and recomputes.
        /// </summary>
        private float _saftyDecayReCal; 
        /// <summary>
        /// Cached decay value that GetSafityDecay returns between recalculations.
        /// </summary>
        private long _saftyDecay;


        /// <summary>
        /// How many of the next waiting patients created will be marked low-attribute.
        /// CheckLowPatient sets it, and AddWaitingPatient counts it down.
        /// </summary>
        private long _nextLowPatientsAmount;

        /// <summary>
        /// Index into the low-patient buff list. It advances cyclically each time a low patient is
        /// created.
        /// </summary>
        private int _lowIndex;

        

        public PrisonModel(GamePlayer player) : base(player)
        {
        }


        /// <summary>
        /// Looks up the sibling models first, because Start and the event handlers use them, then
        /// loads data through Start and registers the handlers. SkipGameTimeEvent gets two
        /// handlers: GameTimeSkip for the overnight event, and NewNextCarHourBySkipTime to move the
        /// bus schedule.
        /// </summary>
        public override void Init()
        {
            base.Init();
            _sceneModel = player.GetModel(typeof(SceneModel)) as SceneModel;
            _staffModel = player.GetModel(typeof(StaffModel)) as StaffModel;
            _roomModel = player.GetModel(typeof(RoomModel)) as RoomModel;
            _inComeModel = player.GetModel(typeof(InComeModel)) as InComeModel;
            _guideModel = player.GetModel(typeof(GuideModel)) as GuideModel;
            _adModel = player.GetModel(typeof(AdModel)) as AdModel;

            _saftyDecayReCal = -10;

            // Start needs _sceneModel and _guideModel, which are assigned above.
            Start();
            EventEmitter.Register(typeof(GameTimeHourChangeEvent), GameTimeChange);
            EventEmitter.Register(typeof(SkipGameTimeEvent), GameTimeSkip);
            EventEmitter.Register(typeof(GuideGroupFinishEvent), OnGuideFinsh);
            EventEmitter.Register(typeof(SkipGameTimeEvent), NewNextCarHourBySkipTime);
            EventEmitter.Register(typeof(CloseOfflineSystemEvent),NotifyCheckOffline);
        }

        /// <summary>
        /// Resets the bus schedule and riot state, loads this scene's PrisonsData, and seeds the
        /// scene's default patient into an empty save. It then applies offline losses and rebuilds
        /// the normal and special lookup dictionaries from the saved patients. The lookup and
        /// waiting dictionaries are cleared before the rebuild, so a second call does not list any
        /// patient twice.
        /// </summary>
        public void Start()
        {
            _nextCarHour = -1;
            _nextCarTipsHour = -1;
            showingBusTips = false;
            SetRiotType(RiotState.Peace);
            riotDataInRegion.Clear();
            CurPrisonsData =
                LocalDataExtension.GetData<PrisonsData>(player.playerID, (int)_sceneModel.CurSceneData.sceneId);

            // Nothing below can run without saved data for the scene.
            if (CurPrisonsData == null)
            {
                return;
            }


            //防止创建本地文件时的默认病人无法存储节省时间，数据测试时要创建病人不需要处理，写表不需要默认病人
            if (CurPrisonsData.createdPrisonCount == 0 && _sceneModel.CurSceneCfg.defaultPatient != null && _sceneModel.CurSceneCfg.defaultPatient.Length>0)
            {
                // defaultPatient is read as [patient id, prefab id, region id, sub-region id, room
                // id]. The default patient gets uid 0 and is admitted directly with checkIn true
                // into a new region list, bypassing the bus and PrisonCheckIn. createdPrisonCount
                // is bumped so the next patient gets uid 1.
                PrisonData newData = new (0, _sceneModel.CurSceneCfg.defaultPatient[0], _sceneModel.CurSceneCfg.defaultPatient[1], _sceneModel.CurSceneCfg.defaultPatient[2]);

                var patientCfg = tPatient.FindItemByID(_sceneModel.CurSceneCfg.defaultPatient[0]);
                newData.SetNameId(patientCfg.name, patientCfg.desc);
                CurPrisonsData.createdPrisonCount++;

                newData.checkIn = true;
                newData.minRegionId = _sceneModel.CurSceneCfg.defaultPatient[3];
                newData.roomId = _sceneModel.CurSceneCfg.defaultPatient[4];
                CurPrisonsData.prisonDatas.Add(newData.regionId, new List<PrisonData>(32));
                CurPrisonsData.prisonDatas[newData.regionId].Add(newData);
                // A special default patient is counted in specialPatientCheckInTimes the same way
                // AddSpecialPatient does it, but without the first-time red-dot event.
                if (patientCfg.patient_type==EPatientType.Special)
                {
                    if (!CurPrisonsData.specialPatientCheckInTimes.TryAdd(patientCfg.id, 1))
                    {
                        CurPrisonsData.specialPatientCheckInTimes[patientCfg.id]++;
                    }
                }
                
            }

            normalPrisons.Clear();
            specialPrisons.Clear();
            waittingPrisons.Clear();
            waittingSpPrisons.Clear();


            // PrisonOffline runs after the clears and before the rebuild, so any patient it
            // removes never reaches the lookup dictionaries.
            PrisonOffline();
            bool changeData = false;
            // Every saved patient goes through AddPatient into the normal or special dictionary. A
            // patient still flagged checkOut from the last session has the flag cleared and its
            // sleepDays reset to 0, so it starts its stay again.
            foreach (var prisons in CurPrisonsData.prisonDatas)
            {
                foreach (var data in prisons.Value)
                {
                    AddPatient(data);
                    if (data.checkOut)
                    {
                        data.sleepDays = 0;
                        data.checkOut = false;
                        changeData=true;
                    }   
                }
            }

            // Saves only when a flag was cleared, avoiding a write on every load.
            if (changeData)
            {
                CurPrisonsData.SaveData();
            }
        }

        /// <summary>
        /// Picks the first bus hour and subscribes Update. There are three cases. While guide group
        /// 40004 is unfinished with guides on, the first bus comes at hour 8. With offline patients
        /// owed, the bus comes one hour after the current game hour and the tip is shown at once.
        /// Otherwise the bus hour is the current hour, so Update calls it on its next frame.
        /// _callCarInterval is read afterwards, because only later buses use it.
        /// </summary>
        public void SceneEnter()
        {
            if (SystemSetting.Instance.UseGuide &&
                !_guideModel.GuideData.finishedGuideGroupIds.Contains(tGlobal.FindItemByID(40004).intValue))
            {
                _nextCarHour = 8;
            }
            else if (_offlineCarCount > 0)
            {
                // NewCarHour adds to _nextCarHour, so the field is first set to the current hour:
                // at hour 22 this gives 23, which wraps to 0.
                _nextCarHour = (int)GameTimerManager.Instance.GetGameTime().Item2;
                _nextCarHour= NewCarHour(1);
                _nextCarTipsHour = NewCallCarHour();
                EventCollection.ShowBusTipsEvent.isShow = true;
                EventEmitter.Emit(EventCollection.ShowBusTipsEvent);
                showingBusTips = true;

            }
            else
            {
                _nextCarHour = (int)GameTimerManager.Instance.GetGameTime().Item2;
            }

            _callCarInterval = tScene.FindItemByID(_sceneModel.CurSceneData.sceneId).bus_come;
            // Update stays subscribed until EndCurScene removes it.
            GlobalAdaptor.Instance.monoAdaptor.update += Update;
        }

        /// <summary>
        /// Runs when the offline system closes. The restock has to be worked out before SceneEnter,
        /// because SceneEnter reads _offlineCarCount to pick the first bus hour.
        /// </summary>
        private void NotifyCheckOffline(Event @event)
        {
            if(@event is not CloseOfflineSystemEvent offlineEvent) return;
            CheckPrisonOfflineRestock(offlineEvent.offlineTime);
            SceneEnter();
        }

        /// <summary>
        /// 离线逻辑
        /// </summary>
        private void PrisonOffline()
        {
            // Removes patients for time spent away, at most once while _offlineChecked is unset.
            // Global 40009 gives a scene id in intArrValue[0] and a guide group in intValue. In
            // that scene, with guides on and that group unfinished, special patients get sleepDays
            // reset to 0 and are never removed.
            if(_offlineChecked) return;
            bool hasBefGuide = false;
            var oldScene = tGlobal.FindItemByID(40009);
            if (_sceneModel.CurSceneCfg.id == oldScene.intArrValue[0] && SystemSetting.Instance.UseGuide &&
                !_guideModel.GuideData.finishedGuideGroupIds.Contains(oldScene.intValue))
            {
                hasBefGuide = true;
                foreach (var values in CurPrisonsData.prisonDatas)
                {
                    foreach (var VARIABLE in values.Value)
                    {
                        if (tPatient.FindItemByID(VARIABLE.tPatientId).patient_type == EPatientType.Special)
                        {
                            VARIABLE.sleepDays = 0;
                        }
                    }
                }
                
                
            }
            
            // Offline time is wall-clock seconds since Update last stamped patientSavingTime; a
            // stored 0 skips the removal. The offline table is scanned in enumeration order: the
            // first entry whose key exceeds the offline time gives the rate, and past every key
            // the last entry's value is used.
            if (CurPrisonsData.patientSavingTime > 0)
            {
                var offlineTime = DateTimeExtensions.NowSeconds() - CurPrisonsData.patientSavingTime;
                if (offlineTime > 0)
                {
                    int offlinePercent = 0;
                    int life = 0;
                    var offlineDict = tGlobal.GetPatientOfflineDict();
                    foreach (var dict in offlineDict)
                    {
                       
                        
                        if (offlineTime < dict.Key)
                        {
                            offlinePercent=(int)dict.Value;
                            break;
                        }
                        else if(life== offlineDict.Count-1)
                        {
                            offlinePercent=(int)offlineDict.Last().Value;
                        }

                        life++;
                    }
                    
                    // The rate is in units of 1/10000 of all saved patients, rounded up. With a
                    // rate of 2500 and 10 patients, ceil(0.25 × 10) gives 3 removal attempts.
                    var removeCount = (long)Math.Ceiling((double)offlinePercent / 10000 * GetTotalPrisonCount());
                    for (int i = 0; i < removeCount; i++)
                    {
                        // GetRandomPrisonData only draws from the first non-empty region, so
                        // removals come from that region until it is emptied and its key dropped.
                        // A skipped special patient still uses up one attempt.
                        PrisonData removeData = GetRandomPrisonData();
                        if (removeData != null)
                        {
                            if (!hasBefGuide||tPatient.FindItemByID(removeData.tPatientId).patient_type != EPatientType.Special)
                            {
                                CurPrisonsData.prisonDatas[removeData.regionId].Remove(removeData);
                                // An emptied region is dropped from prisonDatas, so the next
                                // random pick moves on to the following region.
                                if (CurPrisonsData.prisonDatas[removeData.regionId].Count == 0)
                                {
                                    CurPrisonsData.prisonDatas.Remove(removeData.regionId);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides how many patients the first bus after an absence brings. This happens only when
        /// time was spent away, scene 101102 has been visited and no fixed wave applies. The count
        /// is the offline target for the current bed count minus the patients already present, kept
        /// only if positive: a target of 20 with 14 present gives 6.
        /// </summary>
        private void CheckPrisonOfflineRestock(long time)
        {
            if (time > 0)
            {
                if (_sceneModel.HasVisited(101102) && !WaveInScene())
                {
                    
                    var carCount = GetOfflineCreateCount() - GetTotalPrisonCount();
                    if (carCount > 0)
                    {
                        _offlineCarCount = carCount;
                    }
                }
            }
            // Set even when nothing is owed, so PrisonOffline cannot run again and Update starts
            // stamping patientSavingTime.
            _offlineChecked = true;

            // A check-done event with count 0 and no rank is sent on every call, which lets
            // listeners refresh without counting an admission.
            EventCollection.PatientCheckDoneEvent.checkCount = 0;
            EventCollection.PatientCheckDoneEvent.rankLevel = ERankLevel.None;
            EventEmitter.Emit(EventCollection.PatientCheckDoneEvent);
        }

        /// <summary>
        /// When guide group 40004 finishes, a bus is called at once with ignoreGuideCondition, so
        /// the 40003 guide gate cannot hold it back.
        /// </summary>
        public void OnGuideFinsh(Event @event)
        {
            GuideGroupFinishEvent GuideGroupFinishEvent = @event as GuideGroupFinishEvent;
            if (GuideGroupFinishEvent.guideId == tGlobal.FindItemByID(40004).intValue)
            {
                CallCar(true);
            }
        }

        /// <summary>
        /// Counts free capacity over the open regions. For each region with beds, it adds beds plus
        /// queue minus admitted patients, then subtracts each region's waiting normal and special
        /// patients. For example, 10 beds, 6 admitted and 1 waiting gives 3. Returns 0 while guide
        /// group 40003 is unfinished with guides on, unless ignoreGuideCondition is set.
        /// </summary>
        public int GetNextPatientCount(tAD adPatientCfg = null, bool ignoreGuideCondition = false, bool fullBus = false)
        {
            int nextCount = 0;
            if (!_guideModel.GuideData.finishedGuideGroupIds.Contains(tGlobal.FindItemByID(40003).intValue) &&
                !ignoreGuideCondition && SystemSetting.Instance.UseGuide)
            {
                return 0;
            }

            var dict = _sceneModel.GetBedCountInOpenRegions();
            if (dict.Count == 0)
            {
                return 0;
            }

            foreach (var kvp in dict)
            {
                if (kvp.Value > 0)
                {
                    nextCount += (int)kvp.Value + (int)GetRegionQueueCount(kvp.Key);
                    if (CurPrisonsData.prisonDatas.ContainsKey(kvp.Key))
                    {
                        nextCount -= CurPrisonsData.prisonDatas[kvp.Key].Count;
                    }
                }
            }

            // Waiting patients are subtracted in a second pass over the same regions, including
            // regions whose bed count is 0.
            foreach (var kvp in dict)
            {
                if (waittingPrisons.ContainsKey(kvp.Key))
                {
                    nextCount -= waittingPrisons[kvp.Key].Count;
                }
                if (waittingSpPrisons.ContainsKey(kvp.Key))
                {
                    nextCount -= waittingSpPrisons[kvp.Key].Count;
                }
            }

            if (nextCount == 0)
            {
                return 0;
            }

            if (!fullBus && adPatientCfg != null)
            {
                // LimitMaxDic is indexed by the current scene id directly, so an ad config needs
                // an entry for every scene it is used in; fullBus skips the cap.
                int limitCount = (int)adPatientCfg.LimitMaxDic[_sceneModel.CurSceneCfg.id];
                nextCount = nextCount > limitCount ? limitCount : nextCount;
            }

            return nextCount;
        }


        /// <summary>
        /// Creates the patients for one bus, puts them in the waiting lists and returns them. It
        /// makes two passes over one open-region dictionary: the first decides how many normal and
        /// special patients each region gets, and the second creates them. Both passes walk the
        /// same unmodified dictionary in the same order, so index n in the count arrays refers to
        /// the same region in each pass.
        /// </summary>
        public List<PrisonData> GetPatientCount(bool ignoreGuideCondition = false, uint countSpecial = 0, eBusType busType = eBusType.Normal)
        {
            bool isNormalBus = busType == eBusType.Normal;
            List<PrisonData> prisonDatas = new List<PrisonData>();
            // For a normal bus, the next bus and tip hours are moved forward before any early
            // return. This keeps Update from calling again within the same game hour.
            if (isNormalBus)
            {
                _nextCarHour = NewCarHour(_callCarInterval);
                _nextCarTipsHour = NewCallCarHour();
            }

            // Until guide group 40003 is finished (with guides on), the bus brings nobody unless
            // ignoreGuideCondition is set.
            if (!_guideModel.GuideData.finishedGuideGroupIds.Contains(tGlobal.FindItemByID(40003).intValue) &&
                !ignoreGuideCondition && SystemSetting.Instance.UseGuide)
            {
                return prisonDatas;
            }

            // inNotice is cleared only once a bus gets past the guide gate.
            CurPrisonsData.inNotice = false;

            var dict = _sceneModel.GetBedCountInOpenRegions();
            if (dict.Count == 0)
            {
                return prisonDatas;
            }

            // The bus is skipped only when every region with beds is full and the scene-wide limit
            // of admitted plus waiting patients is also reached. A single region with space is
            // enough to continue.
            bool isFullRegion = true;
            foreach (var kvp in dict)
            {
                if (kvp.Value > 0)
                {
                    if (!CurPrisonsData.prisonDatas.ContainsKey(kvp.Key) ||
                        CurPrisonsData.prisonDatas[kvp.Key].Count < kvp.Value)
                    {
                        isFullRegion = false;
                        break;
                    }
                }
            }

            if (isFullRegion)
            {
                isFullRegion = IsSceneBedLimit();
            }

            if (isFullRegion)
            {
                return prisonDatas;
            }


            int[] nextCountArr = new int[dict.Count];
            int[] nextSpCountArr = new int[dict.Count];

            int n = 0;

            // Works out the target total for the bus. It starts from the saved nextTimePatients;
            // in a wave scene the scene table's count for the current wave number replaces it, and
            // a non-zero countSpecial replaces both. The first wave (times 1) gets no special
            // patients.
            uint patientCountToCreate = CurPrisonsData.nextTimePatients;
            bool isFirstBus = false;
            if (WaveInScene())
            {
                uint times = CurPrisonsData.creatPatientTimes[_sceneModel.CurSceneData.sceneId];
                patientCountToCreate = tScene.GetPatientNum(_sceneModel.CurSceneData.sceneId, times);
                isFirstBus = times == 1;
            }


            if (countSpecial > 0)
            {
                patientCountToCreate = countSpecial;
            }

            // With no target, each region gets a random count instead of a share of a fixed total.
            bool isRandom = patientCountToCreate == 0;


            foreach (var kvp in dict)
            {
                var regionCfg = tRegion.FindItemByID(kvp.Key);
                // Each region's capacity starts at its bed count, and its special quota at the
                // region's sppatient value.
                nextCountArr[n] = (int)kvp.Value + (int)GetRegionQueueCount(kvp.Key);
                nextSpCountArr[n] = isFirstBus ? 0 : regionCfg.sppatient;

                int queue = 0;
                if (waittingPrisons.ContainsKey(kvp.Key))
                {
                    queue += waittingPrisons[kvp.Key].Count;
                }
                if (waittingSpPrisons.ContainsKey(kvp.Key))
                {
                    queue += waittingSpPrisons[kvp.Key].Count;
                    nextSpCountArr[n] = nextSpCountArr[n] -waittingSpPrisons[kvp.Key].Count;
                }

                // Waiting patients take up capacity first; if nothing is left after them, no
                // special slot is offered.
                nextCountArr[n] -= queue;
                nextSpCountArr[n]=nextCountArr[n] >0? nextSpCountArr[n]:0;


                // Admitted patients then reduce capacity, and admitted specials also reduce the
                // special quota. For example, 10 beds with 2 waiting, 5 normal admitted and 1
                // special admitted leaves 2 free places.
                if (normalPrisons.ContainsKey(kvp.Key))
                {
                    nextCountArr[n] -= normalPrisons[kvp.Key].Count;
                }

                if (specialPrisons.ContainsKey(kvp.Key))
                {
                    nextCountArr[n] -= specialPrisons[kvp.Key].Count;
                    nextSpCountArr[n]-=specialPrisons[kvp.Key].Count;
                }

                int tempCount = nextCountArr[n];

                // A region with no space left gets zero of both kinds and is skipped.
                if (tempCount <= 0)
                {
                    nextCountArr[n] = 0;
                    nextSpCountArr[n] = 0;
                    n++;
                    continue;
                }


                // Per-region cap for random buses, chosen from the scene's total bed count.
                int maxCarRegion = tGlobal.GetCarRegionMaxByBedCount(_sceneModel.GetBedCount());
                if (isRandom)
                {
                    // Random.Range with int arguments excludes the upper bound, so with 4 free
                    // places and a cap of 6 the count falls between 1 and 3.
                    nextCountArr[n] = Random.Range(1, nextCountArr[n] > maxCarRegion ? maxCarRegion : nextCountArr[n]);
                    if (countSpecial == 0 & isNormalBus)
                    {
                        nextCountArr[n] = nextCountArr[n] > maxCarRegion ? maxCarRegion : nextCountArr[n];
                    }
                }
                else
                {
                    // In fixed mode a region takes the smaller of the remaining target and its
                    // free places, never less than 0.
                    nextCountArr[n] = patientCountToCreate > nextCountArr[n]
                        ? (int)nextCountArr[n]
                        : (int)patientCountToCreate;
                    nextCountArr[n] = nextCountArr[n] < 0 ? 0 : nextCountArr[n];
                }

                // GMCalled fills only the first region processed that has free space, then clears
                // itself.
                if (GMCalled)
                {
                    nextCountArr[n] = tempCount;
                    GMCalled = false;
                }

                // Each special slot survives when a roll of 0 to 100 is at most the region rate.
                // With a rate of 30, a slot survives with a chance of 31/101.
                int spSlots = nextSpCountArr[n];
                for (int j = 0; j < spSlots; j++)
                {
                    if (Random.Range(0, 101) > regionCfg.rate)
                    {
                        nextSpCountArr[n]--;
                    }
                }


                // Specials are carved out of the region count, not added to it: 3 places with 1
                // special give 2 normal patients and 1 special.
                nextCountArr[n] -= nextSpCountArr[n] > 0 ? nextSpCountArr[n] : 0;
                // The remaining target shrinks by what this region took, so later regions in
                // dictionary order get only what is left. For example, a target of 5 with 3 places
                // in the first region leaves 2.
                patientCountToCreate -= (uint)(nextCountArr[n] + nextSpCountArr[n]);
                n++;
            }

            n = 0;
            foreach (var kvp in dict)
            {
                var regionCfg = tRegion.FindItemByID(kvp.Key);
                // AddWaitingPatient indexes the waiting lists directly, so both lists must exist
                // for the region before it is called.
                if (!waittingPrisons.ContainsKey(regionCfg.id))
                {
                    waittingPrisons.Add(regionCfg.id, new List<PrisonData>(16));
                }

                if (!waittingSpPrisons.ContainsKey(regionCfg.id))
                {
                    waittingSpPrisons.Add(regionCfg.id, new List<PrisonData>(16));
                }

                // Normal patients are drawn uniformly from configs matching type 1, this scene and
                // the region rank, and from prefabs matching type 1 and the rank. Each patient
                // draws its config and prefab independently.
                var tmpCfg1 = new Dictionary<string, long>()
                {
                    { "patient_type", 1 },
                    { "scene", _sceneModel.CurSceneData.sceneId },
                    { "rank", (int)regionCfg.rank },
                };
                var tmpCfg2 = new Dictionary<string, long>()
                {
                    { "patient_type", 1 },
                    { "rank", (int)regionCfg.rank },
                };
                var patientCfgs = tPatient.FinItemsByMatch(tmpCfg1);
                var prefabCfgs = tPatientPrefab.FinItemsByMatch(tmpCfg2);
                PrisonData pData = null;
                for (int i = 0; i < nextCountArr[n]; i++)
                {
                    pData = AddWaitingPatient(kvp.Key, patientCfgs[Random.Range(0, patientCfgs.Length)],
                        prefabCfgs[Random.Range(0, prefabCfgs.Length)]);
                    prisonDatas.Add(pData);
                }


                // Specials come from configs matching type 2, scene and rank. They are drawn with
                // each config's rate as its weight through ProbabilityRandomListWithWeight, one
                // index per special slot.
                if (nextSpCountArr[n] > 0)
                {
                    tmpCfg1.Clear();
                    tmpCfg1.Add("patient_type", 2);
                    tmpCfg1.Add("scene", _sceneModel.CurSceneData.sceneId);
                    tmpCfg1.Add("rank", (int)regionCfg.rank);
                    patientCfgs = tPatient.FinItemsByMatch(tmpCfg1);
                    uint[] weightArr = new uint[patientCfgs.Length];
                    int k = 0;
                    foreach (var tPatient in patientCfgs)
                    {
                        weightArr[k] = tPatient.rate;
                        k++;
                    }

                    var randomIdx = MathExtensions.ProbabilityRandomListWithWeight(weightArr, nextSpCountArr[n]);

                    foreach (var idx in randomIdx)
                    {
                        var data = patientCfgs[idx];
                        // Specials pass no prefab; AddWaitingPatient uses the config's own prefab
                        // id for them.
                        pData = AddWaitingPatient(kvp.Key, data, null);
                        prisonDatas.Add(pData);
                    }
                }

                n++;
            }

            return prisonDatas;
        }


        /// <summary>
        /// Prices filling every free bed in diamonds, using global 30000 with index 0 for low, 1
        /// for mid and 2 for high danger regions. For each region with beds not yet full, the gap
        /// is beds minus admitted minus waiting. For example, a low region with 5 beds, 2 admitted
        /// and 1 waiting adds 2 × cost[0]; regions of any other type add nothing.
        /// </summary>
        public long GetFullBusDiamond()
        {
            long diamond = 0;

            int[] cost = tGlobal.FindItemByID(30000).intArrValue;

            var dict = _sceneModel.GetBedCountInOpenRegions();
            if (dict.Count == 0)
            {
                return diamond;
            }

            foreach (var kvp in dict)
            {
                if (kvp.Value > 0)
                {
                    if (!CurPrisonsData.prisonDatas.ContainsKey(kvp.Key) ||
                        CurPrisonsData.prisonDatas[kvp.Key].Count < kvp.Value)
                    {
                        var regionCfg = tRegion.FindItemByID(kvp.Key);
                        var gap = !CurPrisonsData.prisonDatas.ContainsKey(kvp.Key)
                            ? kvp.Value
                            : kvp.Value - CurPrisonsData.prisonDatas[kvp.Key].Count;
                        gap -= waittingPrisons.ContainsKey(kvp.Key) ? waittingPrisons[kvp.Key].Count : 0;
                        gap -= waittingSpPrisons.ContainsKey(kvp.Key) ? waittingSpPrisons[kvp.Key].Count : 0;
                        switch (regionCfg.region)
                        {
                            case RegionFunc.LowDangerous:
                                diamond += cost[0]*gap;
                                break;
                            case RegionFunc.MidDangerous:
                                diamond +=  cost[1]*gap;
                                break;
                            case RegionFunc.HighDangerous:
                                diamond +=  cost[2]*gap;
                                break;
                        }
                    }
                }
            }

            return diamond;
        }

        /// <summary>
        /// Fills the waiting lists through GetPatientCount and announces the bus with CallBusEvent,
        /// even when the list is empty. GetPatientCount runs before the guide check, so the next
        /// bus hour still advances while guides block admissions. For a normal bus, the saved
        /// target is reset to 0 and the wave counter advanced, so the next wave lookup uses the
        /// following wave.
        /// </summary>
        public void CallCar(bool ignoreGuideCondition = false,uint targetCount=0,eBusType busType = eBusType.Normal)
        {
            bool isNormalBus = busType == eBusType.Normal;
            List<PrisonData> prisons  = GetPatientCount(ignoreGuideCondition,targetCount,busType);
            if (!_guideModel.GuideData.finishedGuideGroupIds.Contains(tGlobal.FindItemByID(40003).intValue) &&
                !ignoreGuideCondition && SystemSetting.Instance.UseGuide)
            {
                return;
            }

            if (prisons.Count >= 0)
            {
                EventCollection.CallBusEvent.busType = busType;
                EventCollection.CallBusEvent.prisonData = prisons;
                EventEmitter.Emit(EventCollection.CallBusEvent);
                if (isNormalBus)
                {
                    SetNextTimeCallNum(0);
                    AddWaveInScene();
                }
            }

            // Persists createdPrisonCount and the target and wave changes; the waiting
            // dictionaries are fields of this model, not of PrisonsData.
            CurPrisonsData.SaveData();
        }


        /// <summary>
        /// Creates one waiting patient. Its uid is createdPrisonCount, and the counter is bumped
        /// afterwards, so uids rise by one per call. Normal patients take a random name pair and
        /// the given prefab; special ones take the config name, description and the config's own
        /// prefab. While a low-patient amount remains, the patient is marked low, the amount
        /// counted down and the buff index advanced.
        /// </summary>
        private PrisonData AddWaitingPatient(uint regionId, tPatient tPatient, tPatientPrefab tPrefabs)
        {
            PrisonData result = null;
            switch (tPatient.patient_type)
            {
                case EPatientType.Normal:
                    result = new PrisonData(CurPrisonsData.createdPrisonCount, tPatient.id, tPrefabs.id, regionId);
                    var strings = tGlobal.GetPatientInfoRanDom();
                    result.SetNameId(strings.Item1, strings.Item2);
                    waittingPrisons[regionId].Add(result);
                    break;
                case EPatientType.Special:
                    result = new PrisonData(CurPrisonsData.createdPrisonCount, tPatient.id,
                        tPatient.patientPrefabId, regionId);
                    var mPatient=tPatient.FindItemByID(result.tPatientId);
                    result.SetNameId(mPatient.name, mPatient.desc);
                    waittingSpPrisons[regionId].Add(result);
                    break;
            }
            
            if (_nextLowPatientsAmount > 0)
            {
                result?.SetLowPatient(true);
                _nextLowPatientsAmount--;
                SetNewLowIndex();
                ULogger.DbgWithColor(ULogModule.None,Color.yellow,$"还有{_nextLowPatientsAmount}个低属性病人");
            }

            CurPrisonsData.createdPrisonCount++;

            return result;
        }

        /// <summary>
        /// Adds hours to the current _nextCarHour rather than to the clock, and wraps once by 23.
        /// For example, 20 + 5 = 25 gives 2, and 22 + 1 = 23 gives 0.
        /// </summary>
        private int NewCarHour(int hour)
        {
            int carTime = _nextCarHour;
            carTime += hour;
            if (carTime >= 23)
            {
                carTime -= 23;
            }

            return carTime;
        }

        /// <summary>
        /// Places the tip hour before the bus hour by global 10002, read in seconds and cut to
        /// whole hours; results below 0 wrap by adding 23. With the bus at 1 and a 2-hour lead, -1
        /// becomes 22. Call this only after _nextCarHour is set.
        /// </summary>
        private int NewCallCarHour()
        {
            int carTime = _nextCarHour;
            int interval = (int)tGlobal.FindItemByID(10002).intValue / 3600;
            carTime -= interval;

            if (carTime < 0)
            {
                carTime += 23;
            }

            return carTime;
        }

        /// <summary>
        /// An owed offline count is used once as the bus target and then cleared, so later buses
        /// use the normal target. The tip is hidden either way.
        /// </summary>
        private void RealCallCar()
        {
            if (_offlineCarCount > 0)
            {
                CallCar(targetCount:(uint)_offlineCarCount);
                _offlineCarCount = 0;
            }
            else
            {
                CallCar();
            }
            EventCollection.ShowBusTipsEvent.isShow = false;
            EventEmitter.Emit(EventCollection.ShowBusTipsEvent);
            showingBusTips = false;
        }

        /// <summary>
        /// Saved target for the next bus; 0 lets GetPatientCount roll random counts per region.
        /// </summary>
        public void SetNextTimeCallNum(uint num)
        {
            CurPrisonsData.nextTimePatients = num;
            CurPrisonsData.SaveData();
        }

        /// <summary>
        /// True while the current scene's table has an entry for the current wave number; false for
        /// scenes without a wave table. A scene with no counter is seeded at 1 here, which is
        /// stored in memory until the next SaveData.
        /// </summary>
        public bool WaveInScene()
        {
            uint sceneId = _sceneModel.CurSceneData.sceneId;
            if (!CurPrisonsData.creatPatientTimes.ContainsKey(sceneId))
            {
                CurPrisonsData.creatPatientTimes.Add(sceneId, 1);
            }

            CurPrisonsData.creatPatientTimes.TryGetValue(sceneId, out var times);
            var res = tScene.FindItemByID(sceneId);
            if (res.PatientNumDic == null)
            {
                return false;
            }

            return res.PatientNumDic.ContainsKey(times);
        }

        /// <summary>
        /// Advances the scene's wave counter after a normal bus. A scene seeded by WaveInScene goes
        /// from 1 to 2; an unseeded one goes from 0 to 1.
        /// </summary>
        public void AddWaveInScene()
        {
            uint sceneId = _sceneModel.CurSceneData.sceneId;
            CurPrisonsData.creatPatientTimes.TryAdd(sceneId, 0);
            CurPrisonsData.creatPatientTimes[sceneId]++;
            CurPrisonsData.SaveData();
        }

        /// <summary>
        /// Skipped seconds are rounded up to whole hours, so 5400 seconds gives 2, and the bus and
        /// tip hours both move ahead by that amount.
        /// </summary>
        public void NewNextCarHourBySkipTime(Event @event)
        {
            SkipGameTimeEvent skipGameTimeEvent = @event as SkipGameTimeEvent;
            if (skipGameTimeEvent == null)
                return;

            // 获取跳过的时间数，转换为hour
            long hours = (long)Math.Ceiling(skipGameTimeEvent.skipSeconds / 3600d);
            // 重新算总统时间
            _nextCarHour = NewCarHour((int)hours);
            _nextCarTipsHour = NewCallCarHour();
        }

        #region 总统车击
  
        /// <summary>
        /// True only when a normal bus entity is stored and visible; a missing or null entry counts
        /// as inactive.
        /// </summary>
        public bool BusActive()
        {
            if (buses == null)
            {
                return false;
            }

            if (buses.TryGetValue(eBusType.Normal, out var value))
            {
                if (value == null)
                {
                    return false;
                }

                return value.IsVisible;
            }

            return false;
        }


        /// <summary>
        /// True when a station bus entity is stored under its key and visible.
        /// </summary>
        public bool StationBusActive()
        {
            if (buses == null)
            {
                return false;
            }

            if (buses.TryGetValue(eBusType.StationBus,out var value))
            {
                return value.IsVisible;
            }

            return false;

        }
        #endregion

        #region 病人管理


        /// <summary>
        /// Counts admissions per special config and saves. The very first admission of a config
        /// raises the red-dot event; normal patients are ignored.
        /// </summary>
        private void AddSpecialPatient(PrisonData prisonData)
        {
            var tPatientId = prisonData.tPatientId;
            var patientCfg = tPatient.FindItemByID(tPatientId);
            if (patientCfg.patient_type == EPatientType.Special)
            {
                if (!CurPrisonsData.specialPatientCheckInTimes.TryAdd(tPatientId, 1))
                {
                    CurPrisonsData.specialPatientCheckInTimes[tPatientId]++;
                }

                CurPrisonsData.SaveData();
                if (CurPrisonsData.specialPatientCheckInTimes[tPatientId] == 1)
                {
                    EventCollection.PatientsViewSpRedDotEvent.count = 1;
                    EventEmitter.Emit(EventCollection.PatientsViewSpRedDotEvent);
                }
            }
        }

        /// <summary>
        /// Zero for a config that was never admitted.
        /// </summary>
        public long GetSpecialPatientCheckInTimes(uint patientId)
        {
            if (CurPrisonsData.specialPatientCheckInTimes.TryGetValue(patientId,out long times))
            {
                return times;
            }

            return 0;
        }

        public bool IsSpecialPatientHadCheckIn(uint patientId)
        {
            return GetSpecialPatientCheckInTimes(patientId) > 0;
        }

        /// <summary>
        /// Files an admitted patient under its region in the normal or special dictionary and
        /// removes it, by reference, from the matching waiting list. Start calls it for saved
        /// patients, which are not in the waiting lists, and PrisonCheckIn calls it for new
        /// arrivals.
        /// </summary>
        private void AddPatient(PrisonData prisonData)
        {
            uint regionId = prisonData.regionId;

            var patientCfg = tPatient.FindItemByID(prisonData.tPatientId);
            if (patientCfg.patient_type == EPatientType.Normal)
            {
                if (!normalPrisons.ContainsKey(regionId))
                {
                    normalPrisons.Add(regionId, new List<PrisonData>(48));
                }

                normalPrisons[regionId].Add(prisonData);

                if (waittingPrisons.ContainsKey(regionId))
                {
                    waittingPrisons[regionId].Remove(prisonData);
                }
            }
            else
            {
                if (!specialPrisons.ContainsKey(regionId))
                {
                    specialPrisons.Add(regionId, new List<PrisonData>(2));
                }

                specialPrisons[regionId].Add(prisonData);
                if (waittingSpPrisons.ContainsKey(regionId))
                {
                    waittingSpPrisons[regionId].Remove(prisonData);
                }
            }
        }

        /// <summary>
        /// The region list must already exist, meaning AddPatient has run for this patient. Both
        /// callers also drop the patient from prisonDatas afterwards.
        /// </summary>
        private void RemovePatient(PrisonData prisonData)
        {
            uint regionId = prisonData.regionId;

            var patientCfg = tPatient.FindItemByID(prisonData.tPatientId);
            if (patientCfg.patient_type == EPatientType.Normal)
            {
                normalPrisons[regionId].Remove(prisonData);
            }
            else
            {
                specialPrisons[regionId].Remove(prisonData);
            }
        }

        #region 游戏时间


        /// <summary>
        /// At hour 0, every saved patient's sleepDays grows by one up to its config out_time; the
        /// data is then saved and listeners are told. At hour 6 the overnight event fires.
        /// </summary>
        private void GameTimeChange(Event @event)
        {
            GameTimeHourChangeEvent gameTimeHourChangeEvent = @event as GameTimeHourChangeEvent;
            if (gameTimeHourChangeEvent.hour == 0)
            {
                foreach (var prisons in CurPrisonsData.prisonDatas)
                {
                    foreach (var prisondata in prisons.Value)
                    {
                        AddDay(prisondata);
                    }
                }

                CurPrisonsData.SaveData();
                EventEmitter.Emit(EventCollection.PatientSleepDayChangeEvent);
            }

            if (gameTimeHourChangeEvent.hour == 6)
            {
                EmitPatientSpendNight();
            }
        }

        /// <summary>
        /// Fires the overnight event at most once per skip. It fires when the skip crossed into
        /// another day and ended at or after hour 6, or stayed in the same day but passed from
        /// before 6 to 6 or later. sleepDays are not advanced here.
        /// </summary>
        private void GameTimeSkip(Event @event)
        {
            SkipGameTimeEvent skipGameTimeEvent = @event as SkipGameTimeEvent;
            if (skipGameTimeEvent != null)
            {
                if (skipGameTimeEvent.lastDay != skipGameTimeEvent.currentDay)
                {
                    if (skipGameTimeEvent.currentHour >= 6)
                    {
                        EmitPatientSpendNight();
                    }
                }
                else
                {
                    if (skipGameTimeEvent.lastHour < 6 && skipGameTimeEvent.currentHour >= 6)
                    {
                        EmitPatientSpendNight();
                    }
                }
            }
        }

        /// <summary>
        /// Counts every saved patient and sends the total; nothing is sent when there are none.
        /// </summary>
        private void EmitPatientSpendNight()
        {
            _addDayCount = 0;
            foreach (var prisonDatas in CurPrisonsData.prisonDatas)
            {
                if (prisonDatas.Value != null)
                {
                    _addDayCount += prisonDatas.Value.Count;
                }
            }

            if (_addDayCount > 0)
            {
                EventCollection.PatientSpendNightEvent.count = _addDayCount;
                EventEmitter.Emit(EventCollection.PatientSpendNightEvent);
                _addDayCount = 0;
            }
        }
        #endregion
        
        
        #region 病人入院




        /// <summary>
        /// Admits a waiting patient; a repeat call for an already admitted patient does nothing. It
        /// groups the region's admitted patients by room, then picks a room and bed index. It
        /// stores the patient in prisonDatas, counts the admission per rank and saves. Finally it
        /// moves the patient into the lookup dictionaries and announces a one-patient check-in.
        /// </summary>
        public void PrisonCheckIn(PrisonData prisonData)
        {
            if (prisonData.checkIn)
            {
                return;
            }

            prisonData.checkIn = true;

            var roomDict = _sceneModel.GetBedRoomInOpenRegions(prisonData.regionId);
            Dictionary<uint, List<PrisonData>> roomCheckDict = new Dictionary<uint, List<PrisonData>>(16);
            if (!CurPrisonsData.prisonDatas.ContainsKey(prisonData.regionId))
            {
                CurPrisonsData.prisonDatas.Add(prisonData.regionId, new List<PrisonData>(32));
            }

            foreach (var prisonData1 in CurPrisonsData.prisonDatas[prisonData.regionId])
            {
                if (!roomCheckDict.ContainsKey(prisonData1.roomId))
                {
                    roomCheckDict[prisonData1.roomId] = new List<PrisonData>();
                }

                roomCheckDict[prisonData1.roomId].Add(prisonData1);
            }

            uint roomId = 0;

            int idx = 0;
            // Rooms are walked in reverse, and each room with space overwrites the choice, so the
            // winner is the first room with space in the original order. An empty room gives bed
            // 0. A partly filled room gives its lowest free index: with 4 beds and indices 0 and 2
            // taken, [1, 3] remain and 1 is chosen.
            foreach (var kvp in roomDict.Reverse())
            {
                if (kvp.Value > 0)
                {
                    if (!roomCheckDict.ContainsKey(kvp.Key))
                    {
                        roomId = kvp.Key;
                        idx = 0;
                    }
                    else if (roomCheckDict[kvp.Key].Count != kvp.Value)
                    {
                        roomId = kvp.Key;

                        List<int> possibleIdx = new List<int>(4);
                        for (int i = 0; i < kvp.Value; i++)
                        {
                            possibleIdx.Add(i);
                        }

                        for (int i = 0; i < roomCheckDict[kvp.Key].Count; i++)
                        {
                            possibleIdx.Remove(roomCheckDict[kvp.Key][i].positionIndex);
                        }

                        idx = possibleIdx[0];
                    }
                }
            }


            // A roomId of 0 means no room with space was found, and the patient is not stored.
            if (roomId == 0)
            {
                ULogger.Error(ULogModule.None, "入院失败，没有找到空病房");
                return;
            }

            var patient = tPatient.FindItemByID(prisonData.tPatientId);
            prisonData.roomId = roomId;
            // minRegionId is set to the container that holds the chosen room, looked up in the
            // region table.
            prisonData.minRegionId = tRegion.GetRoomContainerByRoomId(roomId).id;
            prisonData.positionIndex = idx;
            CurPrisonsData.prisonDatas[prisonData.regionId].Add(prisonData);
            CurPrisonsData.patientCheckInTimes.TryAdd(patient.rank, 0);
            CurPrisonsData.patientCheckInTimes[patient.rank]++;
            CurPrisonsData.SaveData();
            AddPatient(prisonData);
            AddSpecialPatient(prisonData);
            
            
            EventCollection.PatientCheckDoneEvent.checkCount = 1;
            EventCollection.PatientCheckDoneEvent.rankLevel = patient.rank;
            EventEmitter.Emit(EventCollection.PatientCheckDoneEvent);
        }

        /// <summary>
        /// Always returns 0.
        /// </summary>
        public uint CheckFreeBed()
        {
            return 0;
        }

        /// <summary>
        /// Capped at out_time, so a patient that is already ready stops counting up.
        /// </summary>
        private void AddDay(PrisonData prisonData)
        {
            if (prisonData.sleepDays < tPatient.FindItemByID(prisonData.tPatientId).out_time)
            {
                prisonData.sleepDays++;
            }
        }

        /// <summary>
        /// Checks the GM overrides first, then readiness: ready once sleepDays has reached the
        /// config out_time.
        /// </summary>
        public bool CheckIsGraduate(PrisonData prisonData)
        {
            if (GMGraOff)
            {
                return false;
            }

            if (GMGraOn)
            {
                return true;
            }

            if (prisonData.sleepDays < tPatient.FindItemByID(prisonData.tPatientId).out_time)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only flags the patient and saves; it stays in every list until PrisonGraduate or
        /// FailerGraduate. GetPatientBonus skips flagged patients, and Start clears the flag on the
        /// next load.
        /// </summary>
        public void WaitCheckOut(PrisonData prisonData)
        {
            prisonData.checkOut = true;
            CurPrisonsData.SaveData();
        }

        /// <summary>
        /// Pays the graduation income, removes the patient everywhere, counts the graduation in
        /// PrisonsData and SceneModel, and raises PrisonGraduateEvent. Income is out_income[1]
        /// times the current multiple. The income event is sent once per multiple with an equal
        /// share: 100 with a multiple of 3 adds 300 and sends three events of 100, the second and
        /// third flagged as multiple.
        /// </summary>
        public long PrisonGraduate(PrisonData prisonData)
        {
            var patientCfg = tPatient.FindItemByID(prisonData.tPatientId);
            var income = patientCfg.out_income[1] * _inComeModel.CurrentIncomeMultiple;

            BagController.AddItem(ItemChangeWay.PrisonGraduate, BagController.GetCashSourceId(), income);
            AudioT.PlayGeneralAudio(5);

            for (int i = 0; i < _inComeModel.CurrentIncomeMultiple; i++)
            {
                EventCollection.hoursIncomeEvent.sourceId = BagController.GetCashSourceId();
                EventCollection.hoursIncomeEvent.value = income / _inComeModel.CurrentIncomeMultiple;
                EventCollection.hoursIncomeEvent.multiple = i>0;
                EventCollection.hoursIncomeEvent.incomeType = InComeType.CheckOut;
                EventEmitter.Emit(EventCollection.hoursIncomeEvent);
            }

            // The patient must be removed from both the lookup dictionaries and prisonDatas; an
            // emptied region is then dropped from prisonDatas.
            RemovePatient(prisonData);
            CurPrisonsData.prisonDatas[prisonData.regionId].Remove(prisonData);
            if (CurPrisonsData.prisonDatas[prisonData.regionId].Count == 0)
            {
                CurPrisonsData.prisonDatas.Remove(prisonData.regionId);
            }

            CurPrisonsData.graduatePatientCount++;
            CurPrisonsData.SaveData();
            _sceneModel.PatientGraduate(_sceneModel.CurSceneData.sceneId, patientCfg.rank);


            EventCollection.PrisonGraduateEvent.uid = prisonData.uid;
            EventCollection.PrisonGraduateEvent.total = _sceneModel.GetAllPatientGraduate().Item4;
            EventEmitter.Emit(EventCollection.PrisonGraduateEvent);

            return income;
        }


        /// <summary>
        /// Removes the patient in the same way as PrisonGraduate and raises the same event, but
        /// pays nothing and adds nothing to the graduation counts.
        /// </summary>
        public void FailerGraduate(PrisonData prisonData)
        {
            RemovePatient(prisonData);
            CurPrisonsData.prisonDatas[prisonData.regionId].Remove(prisonData);
            if (CurPrisonsData.prisonDatas[prisonData.regionId].Count == 0)
            {
                CurPrisonsData.prisonDatas.Remove(prisonData.regionId);
            }
            EventCollection.PrisonGraduateEvent.uid = prisonData.uid;
            EventCollection.PrisonGraduateEvent.total = _sceneModel.GetAllPatientGraduate().Item4;
            EventEmitter.Emit(EventCollection.PrisonGraduateEvent);
        }


        #endregion

        #region 病人数据统计

        /// <summary>
        ///  计算所有区域的不同属性的属性平均值
        /// </summary>
        /// <param name="prisons"></param>
        public void CalculateAttribute(List<EntityPrison> prisons)
        {
            // Rebuilt from scratch. It first sums current and max for every attribute per region,
            // then divides each sum by the number of prisons in that region. Two patients at (40,
            // 100) and (60, 100) give (50, 100); the division is on longs, so fractions are
            // dropped.
            AverageAttributes.Clear();
            foreach (var prison in prisons)
            {
                uint region = prison.PatientRegion;
                if (!AverageAttributes.ContainsKey(region))
                {
                    AverageAttributes.Add(region, new Dictionary<Attributes, (long, long)>());
                }

                foreach (var property in prison.GetAllProperty())
                {
                    long curVal = property.Value.Item1;
                    long maxValue = property.Value.Item2;
                    if (!AverageAttributes[region].ContainsKey(property.Key))
                    {
                        AverageAttributes[region].Add(property.Key, (0, 0));
                    }

                    curVal = AverageAttributes[region][property.Key].Item1 + curVal;
                    maxValue = AverageAttributes[region][property.Key].Item2 + maxValue;
                    AverageAttributes[region][property.Key] = (curVal, maxValue);
                }
            }

            if (prisons.Count > 0)
            {
                foreach (var regionKey in AverageAttributes.Keys.ToList())
                {
                    // Patients lacking an attribute still count toward that region's divisor.
                    int regionCount = prisons.Count(p => p.PatientRegion == regionKey);
                    foreach (var attrKey in AverageAttributes[regionKey].Keys.ToList())
                    {
                        var value = AverageAttributes[regionKey][attrKey];
                        long curVal = value.Item1;
                        long maxValue = value.Item2;
                        AverageAttributes[regionKey][attrKey] = (curVal / regionCount, maxValue / regionCount);
                    }
                }
            }
        }

        /// <summary>
        /// 计算各区域的某个属性的平均值
        /// </summary>
        /// <param name="attrType"></param>
        /// <param name="prisons"></param>
        public void CalculateAttribute(Attributes attrType, List<EntityPrison> prisons)
        {
            
            // Updates one attribute only. For each region met in prisons, the old entry is removed
            // the first time, values are summed, and the sum is divided by the region's patient
            // count. Regions absent from prisons keep their old value, and other attributes are
            // left untouched.
            Dictionary<uint, int> cnts = new Dictionary<uint, int>();
            foreach (var prison in prisons)
            {
                uint region = prison.PatientRegion;
                if (!AverageAttributes.ContainsKey(region))
                {
                    AverageAttributes.Add(region, new Dictionary<Attributes, (long, long)>());
                }
                if (!cnts.ContainsKey(region))
                {
                    AverageAttributes[region].Remove(attrType);
                    cnts.Add(region,0);
                }
                cnts[region]++;

                foreach (var property in prison.GetAllProperty())
                {
                    if (property.Key == attrType)
                    {
                        long curVal = property.Value.Item1;
                        long maxValue = property.Value.Item2;
                        if (!AverageAttributes[region].ContainsKey(property.Key))
                        {
                            AverageAttributes[region].Add(property.Key, (0, 0));
                        }

                        curVal = AverageAttributes[region][property.Key].Item1 + curVal;
                        maxValue = AverageAttributes[region][property.Key].Item2 + maxValue;
                        AverageAttributes[region][property.Key] = (curVal, maxValue);
                    }
                }
            }
            foreach (var pair in cnts)
            {
                if (AverageAttributes[pair.Key].ContainsKey(attrType))
                {
                    var value = AverageAttributes[pair.Key][attrType];
                    long curVal = value.Item1;
                    long maxValue = value.Item2;
                    AverageAttributes[pair.Key][attrType] = (curVal/pair.Value, maxValue/pair.Value);
                }
            }
        }

        /// <summary>
        /// Returns the plain mean of the region averages that contain the attribute, each region
        /// weighing the same whatever its patient count. Regions at (50, 100) and (30, 100) give
        /// (40, 100); with no region holding the attribute, the result is (0, 0).
        /// </summary>
        public (long, long) GetAttribute(Attributes attrType)
        {
            (long, long) total = default((long, long));
            long curVal = 0;
            long maxVal = 0;
            int cnt = 0;
            foreach (var regions in AverageAttributes)
            {
                if (regions.Value.ContainsKey(attrType))
                {
                    curVal += regions.Value[attrType].Item1;
                    maxVal += regions.Value[attrType].Item2;
                    cnt++;
                }
            }

            if (cnt != 0)
            {
                total = (curVal / cnt, maxVal / cnt);
            }

            return total;
        }
        /// <summary>
        /// 游戏内压力
        /// </summary>
        /// <returns></returns>
        public float GetAttributeProgress()
        {
            // Computes scene pressure. For each base property of one prison entity, it takes 1
            // minus the scene average current/max ratio. The values are sorted from high to low,
            // and the top N (global 20223) are summed and divided by N, with missing entries
            // counting as 0. For example, N = 3 with [0.6, 0.2] gives 0.8 / 3, about 0.27. Returns
            // 0 without a prison entity.
            float progress = 0;
            List<float> percents = new List<float>();
            var prison = EntityManager.GetEntityByType(Entity.EntityType.Prison) as EntityPrison;
            if (prison != null)
            {
                foreach (var property in prison.GetPatientBaseProperty())
                {
                    var tempData = GetAttribute(property.Key);
                    float tempNum = 1 - (float)tempData.Item1 / tempData.Item2;
                    percents.Add(tempNum);
                }

                if (percents.Count == 0)
                {
                    return progress;
                }

                percents.Sort((x, y) => y.CompareTo(x));

                uint count = tGlobal.FindItemByID(20223).intValue;
                for (int i = 0; i < count; i++)
                {
                    progress += i > percents.Count - 1 ? 0 : percents[i];
                }

                progress /= count;
            }

            return progress;
        }

        /// <summary>
        /// 获取各区域的属性进度
        /// </summary>
        /// <param name="regionId"></param>
        /// <returns></returns>
        public float GetRegionAttributeProgress(uint regionId)
        {
            // Same top-N pressure as GetAttributeProgress, but over one region's stored averages;
            // 0 for a region without averages. HitRiot stores this value.
            float progress = 0;
            if (AverageAttributes.ContainsKey(regionId))
            {
                List<float> percents = new List<float>();
                foreach (var property in AverageAttributes[regionId])
                {
                    float tempNum = 1 - (float)property.Value.Item1 / property.Value.Item2;
                    percents.Add(tempNum);
                }

                if (percents.Count == 0)
                {
                    return progress;
                }

                percents.Sort((x, y) => y.CompareTo(x));

                uint count = tGlobal.FindItemByID(20223).intValue;
                for (int i = 0; i < count; i++)
                {
                    progress += i > percents.Count - 1 ? 0 : percents[i];
                }

                progress /= count;
            }

            return progress;
        }

        /// <summary>
        /// Adds up each attribute's pressure over all regions of the rank without averaging, then
        /// takes the top-N mean. Two regions each at 0.3 pressure on one attribute give 0.6 for
        /// that attribute.
        /// </summary>
        public float GetTargetRankRegionAttributeProgress(ERankLevel rankLevel)
        {
            float progress = 0;
            int cnt = 0;
            Dictionary<Attributes, float> attributes = new Dictionary<Attributes, float>(8);
            foreach (var pair in AverageAttributes)
            {
                var region = tRegion.FindItemByID(pair.Key);
                if (region.rank == rankLevel)
                {
                    foreach (var attr in AverageAttributes[region.id])
                    {
                        float tempNum = 1 - (float)attr.Value.Item1 / attr.Value.Item2;
                        if (!attributes.TryAdd(attr.Key, tempNum))
                        {
                            attributes[attr.Key] += tempNum;
                        }

                        cnt++;
                    }
                }
            }

            if (attributes.Count == 0 || cnt==0)
            {
                return progress;
            }

            List<float> percents = new List<float>();
            foreach (var attr in attributes)
            {
                percents.Add(attr.Value);
            }

            percents.Sort((x, y) => y.CompareTo(x));
            uint count = tGlobal.FindItemByID(20223).intValue;
            for (int i = 0; i < count; i++)
            {
                progress += i > percents.Count - 1 ? 0 : percents[i];
            }

            progress /= count;
            return progress;

        }

        /// <summary>
        /// For each attribute, returns the mean of the region averages over regions of the given
        /// rank; current and max are divided by the same region count.
        /// </summary>
        public Dictionary<Attributes, (long, long)> GetTargetRankRegionAverageAttribute(ERankLevel rankLevel)
        {
            Dictionary<Attributes,List<long>> attNum=new Dictionary<Attributes,List<long>>();
            Dictionary<Attributes, List<long>> attMaxNum=new Dictionary<Attributes,List<long>>();
            foreach (var pair in AverageAttributes)
            {
                var region = tRegion.FindItemByID(pair.Key);
                if (region.rank == rankLevel)
                {
                    foreach (var attr in AverageAttributes[region.id])
                    {
                        if (!attNum.ContainsKey(attr.Key))
                        {
                            attNum.Add(attr.Key, new List<long>() );
                        }
                        attNum[attr.Key].Add(attr.Value.Item1);
                        if (!attMaxNum.ContainsKey(attr.Key))
                        {
                            attMaxNum.Add(attr.Key, new List<long>() );
                        }
                        attMaxNum[attr.Key].Add(attr.Value.Item2);
                    }
                }
            }

            Dictionary<Attributes,(long,long)>rtn=new Dictionary<Attributes,(long,long)>();
            foreach (var attr in attNum)
            {
                var bottom = attr.Value.Sum();
                var top = attMaxNum[attr.Key].Sum();
                rtn.Add(attr.Key,(bottom/attr.Value.Count,top/attr.Value.Count));
            }
            return rtn;
        }
        /// <summary>
        /// Sums each attribute's current average over all regions and divides by the total number
        /// of regions, including regions without that attribute. Errors are logged, and whatever
        /// was filled in so far is returned.
        /// </summary>
        public Dictionary<Attributes, long> GetSceneAverageAttribute()
        {
            Dictionary<Attributes,long>rtn=new Dictionary<Attributes,long>();
            Dictionary<Attributes,long>attNum=new Dictionary<Attributes,long>();
            int regionNum = 0;
            try
            {
                foreach (var attr in AverageAttributes)
                {
                    regionNum++;
                    foreach (var valuePair in attr.Value)
                    {

                        if (attNum.ContainsKey(valuePair.Key))
                        {
                            attNum[valuePair.Key] += valuePair.Value.Item1;
                        }
                        else
                        {
                            attNum.Add(valuePair.Key,valuePair.Value.Item1);
                        }
                    }
                }

                if (regionNum == 0)
                {
                    ULogger.Warn(ULogModule.None,"没有区域的平均属性数据可供计算场景平均属性。");
                    return rtn;
                }
                foreach (var pair in attNum)
                {
                    rtn[pair.Key] = pair.Value / regionNum;
                }
            }
            catch (Exception e)
            {
                ULogger.Error(ULogModule.None,"计算场景平均属性时发生错误: " + e.Message);
            }

            return rtn;
        }
        
        /// <summary>
        /// 是否有低属性
        /// </summary>
        /// <param name="prisonData"></param>
        /// <returns></returns>
        public bool HasLowAttribute(PrisonData prisonData)
        {
            // Status attributes come from the attribute table. The patient needs a live entity,
            // otherwise the answer is false; the first attribute under lowAttrTips of its max
            // decides.
            var tAttributeS = tAttribute.GetstutasAttribute;
            var entityPrison = EntityManager.GetPrisonEntityByData(prisonData, out _);
            if (entityPrison != null)
            {
                foreach (var tAttribute in tAttributeS)
                {
                    float max = entityPrison.GetProperty(tAttribute.type).Item2;
                    float num = entityPrison.GetProperty(tAttribute.type).Item1;
                    float percent = num / max;
                    if (percent < lowAttrTips)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same check as HasLowAttribute, except that a displayed debuff counts first and returns
        /// true at once.
        /// </summary>
        public bool HasLowAttributeOrBuff(PrisonData prisonData)
        {
            var tAttributeS = tAttribute.GetstutasAttribute;
            var entityPrison = EntityManager.GetPrisonEntityByData(prisonData, out _);
            if (entityPrison != null)
            {
                if (entityPrison.ContainsDisplayDebuff())
                {
                    return true;
                }
                foreach (var tAttribute in tAttributeS)
                {
                    float max = entityPrison.GetProperty(tAttribute.type).Item2;
                    float num = entityPrison.GetProperty(tAttribute.type).Item1;
                    float percent = num / max;
                    if (percent < lowAttrTips)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool HasBuff(PrisonData prisonData)
        {
            // False when the patient has no live entity.
            var entityPrison = EntityManager.GetPrisonEntityByData(prisonData, out _);
            if (entityPrison != null)
            {
                if (entityPrison.ContainsDisplayDebuff())
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Type 0 means special patients. Any other value is cast to a rank and checked against the
        /// non-special patients of that rank.
        /// </summary>
        public bool HasPatientLowAttributeInType(int type)
        {
            if (type == 0)
            {
                var spPrisons = GetSpPrison();
                foreach (var spPrison in spPrisons)
                {
                    if (HasLowAttribute(spPrison))
                    {
                        return true;
                    }
                }
            }
            else
            {
                var prisons = GetPrisonByRankLevel((ERankLevel)type);
                foreach (var prison in prisons)
                {
                    if (HasLowAttribute(prison))
                    {
                        return true;
                    }
                }

            }

            return false;
        }
        
        public bool HasPatientBuffInType(ERankLevel type)
        {
            // Rank value 0 selects special patients, as in HasPatientLowAttributeInType.
            if (type == 0)
            {
                var spPrisons = GetSpPrison();
                foreach (var spPrison in spPrisons)
                {
                    if (HasBuff(spPrison))
                    {
                        return true;
                    }
                }
            }
            else
            {
                var prisons = GetPrisonByRankLevel(type);
                foreach (var prison in prisons)
                {
                    if (HasBuff(prison))
                    {
                        return true;
                    }
                }

            }

            return false;
        }

        /// <summary>
        /// Counts patients in the group that have a low attribute or a displayed debuff, with the
        /// same type meaning as HasPatientLowAttributeInType.
        /// </summary>
        public int GetCountInPatientLowAttributeOrBuffInType(int type)
        {
            int cnt = 0;
            if (type == 0)
            {
                var spPrisons = GetSpPrison();
                foreach (var spPrison in spPrisons)
                {
                    if (HasLowAttributeOrBuff(spPrison))
                    {
                        cnt++;
                    }
                }
            }
            else
            {
                var prisons = GetPrisonByRankLevel((ERankLevel)type);
                foreach (var prison in prisons)
                {
                    if (HasLowAttributeOrBuff(prison))
                    {
                        cnt++;
                    }
                }

            }

            return cnt;
        }        
        
        


        /// <summary>
        /// Includes special patients of the rank.
        /// </summary>
        public long GetTargetRankPatientCount(ERankLevel rankLevel)
        {
            return GetPrisonByRankLevel(rankLevel, true).Count;
        }

        /// <summary>
        /// ERankLevel.None sums the counts of all ranks; a rank never admitted gives 0.
        /// </summary>
        public long GetPatientCheckInTimes(ERankLevel rankLevel)
        {
            if (rankLevel != ERankLevel.None)
            {
                if (CurPrisonsData.patientCheckInTimes.TryGetValue(rankLevel, out var times))
                {
                    return times;
                }
            }
            else
            {
                long total = 0;
                foreach (var patientCheckInTime in CurPrisonsData.patientCheckInTimes)
                {
                    total += patientCheckInTime.Value;
                }

                return total;
            }

            return 0;
        }


        /// <summary>
        /// Checks specials and ranks 1 to 3 in turn, stopping at the first hit.
        /// </summary>
        public bool HasPatientLowAttributeInAll()
        {
            if (HasPatientLowAttributeInType(0))
            {
                return true;

            }
            if (HasPatientLowAttributeInType(1))
            {
                return true;

            }
            if (HasPatientLowAttributeInType(2))
            {
                return true;

            }
            if (HasPatientLowAttributeInType(3))
            {
                return true;

            }

            return false;
        }



        /// <summary>
        /// Recomputed at most once every 5 seconds. Spare nurse capacity is nurses × global 20227 /
        /// 1000, cut to an int, minus all patients. The first threshold in global 20228 at or above
        /// that value picks the decay from global 20229 at the same index. For example, 10 nurses
        /// with a factor of 1500 gives 15, minus 12 patients is 3, and thresholds [0, 5, 10] pick
        /// index 1. If no threshold matches, the previous value is kept.
        /// </summary>
        public long GetSafityDecay()
        {
            if (Time.time - _saftyDecayReCal < 5)
            {
                return _saftyDecay;
            }

            _saftyDecayReCal = Time.time;
            var useNum = (int)(_staffModel.GetStaffNum(eCharacterType.Nurse) *
                               tGlobal.FindItemByID(20227).intValue/1000f);
            useNum -= (int)GetTotalPrisonCount();
            var global = tGlobal.FindItemByID(20228);
            for (int i = 0; i < global.intArrValue.Length; i++)
            {
                if (useNum <= global.intArrValue[i])
                {
                    _saftyDecay = tGlobal.FindItemByID(20229).intArrValue[i];
                    break;
                }
            }

            return _saftyDecay;
        }
        #endregion

        #endregion

        #region 暴动逃跑相关

        /// <summary>
        /// Pairs with SceneEnter; after this, no bus is called and patientSavingTime stops being
        /// stamped.
        /// </summary>
        public void EndCurScene()
        {
            GlobalAdaptor.Instance.monoAdaptor.update -= Update;
        }

        /// <summary>
        /// Every state change is broadcast with the current inRiotRegion, so callers set the region
        /// before the call and clear it after. Entering Riot also raises the alarm event.
        /// </summary>
        void SetRiotType(RiotState state)
        {
            riotStateInRegion = state;
            EventCollection.RiotTypeChange.riotState = state;
            EventCollection.RiotTypeChange.regionId = inRiotRegion;
            EventEmitter.Emit(EventCollection.RiotTypeChange);
            if (state == RiotState.Riot)
            {
                EventEmitter.Emit(EventCollection.RiotOrAlarmEvent);
            }
        }

        /// <summary>
        /// First step of the riot flow: Peace becomes WaitEnter here, Riot in StartRiot,
        /// RiotSuccess or RiotFail in RiotFinished, BlackRoom in EndRiot, and Peace again in
        /// EndBlackRoom.
        /// </summary>
        public void HitRiot(uint regionId)
        {
            inRiotRegion = regionId;
            _pressureWhenHitRiot = GetRegionAttributeProgress(inRiotRegion);
            SetRiotType(RiotState.WaitEnter);
        }

        /// <summary>
        /// 进入暴动状态
        /// </summary>
        public void StartRiot()
        {
            // Reports the pressure captured at HitRiot as a percentage, together with online time
            // and scene id.
            GameAnalytics.NewBusinessEvent("status_dabaoluan",
                $"{{\"pressure\":{_pressureWhenHitRiot * 100},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime},\"scene_id\":{_sceneModel.CurSceneCfg.id}}}");
            SetRiotType(RiotState.Riot);
        }

        /// <summary>
        /// 暴动状态结束
        /// </summary>
        public RiotState RiotFinished(float value)
        {
            // A value at or above 0.7 counts as success, so 0.7 succeeds and 0.69 fails.
            var state = value >= 0.7f ? RiotState.RiotSuccess : RiotState.RiotFail;
            SetRiotType(state);
            return state;
        }

        /// <summary>
        /// 暴动状态终结
        /// </summary>
        public void EndRiot(uint regionId)
        {
            // The triple income is granted only after a successful riot; the regionId argument is
            // not used.
            if (riotStateInRegion == RiotState.RiotSuccess)
            {
                _inComeModel.ActiveRiot3x();
            }

            SetRiotType(RiotState.BlackRoom);
        }


        /// <summary>
        /// 黑屋结束
        /// </summary>
        public void EndBlackRoom()
        {
            // The riot region's weight and interval are zeroed, and the region is cleared only
            // after the Peace broadcast, so that event still carries the region.
            SetRiotWeightAndInterval(inRiotRegion, 0f, 0f);
            SetRiotType(RiotState.Peace);
            inRiotRegion = 0;
        }



        public RiotState GerRiotState()
        {
            return riotStateInRegion;
        }

        /// <summary>
        /// Riot table rows are read as [0] thresholds, [1] weights and [2] intervals. The scan runs
        /// from the last threshold down and takes the first one the value strictly exceeds, falling
        /// back to index 0. Thresholds [0.2, 0.5, 0.8] with value 0.6 pick index 1; value 0.1 falls
        /// back to index 0.
        /// </summary>
        public void SetRiotData(uint regionId, float value)
        {
            if (!riotDataInRegion.ContainsKey(regionId))
            {
                riotDataInRegion.Add(regionId, (0, 0));
            }

            var (weight, interval) = riotDataInRegion[regionId];
            tRegion regionConfig = tRegion.FindItemByID(regionId);

            bool has = false;
            for (int i = regionConfig.Riot[0].Length - 1; i >= 0; i--)
            {
                if (value > regionConfig.Riot[0][i])
                {
                    weight = regionConfig.Riot[1][i];
                    interval = regionConfig.Riot[2][i];
                    has = true;
                    break;
                }
            }

            if (!has)
            {
                weight = regionConfig.Riot[1][0];
                interval = regionConfig.Riot[2][0];
            }

            SetRiotWeightAndInterval(regionId, weight, interval);

        }

        private void SetRiotWeightAndInterval(uint regionId,float weight,float interval)
        {
            riotDataInRegion[regionId] = (weight, interval);
        }

        public void AddRiotTime()
        {
            CurPrisonsData.riotTime++;
            CurPrisonsData.SaveData();
        }
        public long GetRiotTime()
        {
            return CurPrisonsData.riotTime;
        }
        /// <summary>
        /// 能否进入战斗状态
        /// </summary>
        /// <param name="region"></param>
        /// <returns></returns>
        public bool CanEnterFight(uint region)
        {
            //如果是大暴动状态
            if (GerRiotState() != RiotState.Peace)
            {
                return false;
            }

            //如果该区域处于战斗或者清理状态则不允许反复攻击
            if (_regionFightState.ContainsKey(region)
                && _regionFightState[region].fightState != FightState.Peace)
            {
                return false;
            }

            // A region that has never fought counts as Peace.
            return true;
        }

        /// <summary>
        /// Counts a patient joining a small fight. A region in Peace starts a new fight with its
        /// counters reset; a region already fighting only adds to its count.
        /// </summary>
        public void PatientEnterFight(uint region)
        {
            if (!_regionFightState.ContainsKey(region))
            {
                _regionFightState.Add(region,new FightRecord());
            }
            //如果空闲状态就初始化计数
            if (_regionFightState[region].fightState == FightState.Peace)
            {
                _regionFightState[region].Reset();
                _regionFightState[region].fightState = FightState.Fight;
            }
            _regionFightState[region].inFightCounter++;
        }

        /// <summary>
        /// The region record must exist, so PatientEnterFight must have run for this region. The
        /// patient is flagged for check-out. When the resolved count equals the entered count, for
        /// example 3 of 3, the fight moves to Clean and the police car event is sent.
        /// </summary>
        public void AddFightReslovePatient(uint region, PrisonData data)
        {
            _regionFightState[region].resolveCounter++;
            data.checkOut = true;
            //如果出战压制数和已压制数一样就出现警车
            if(_regionFightState[region].inFightCounter == _regionFightState[region].resolveCounter)
            {
                _regionFightState[region].fightState = FightState.Clean;
                GameAnalytics.NewBusinessEvent("suppress_xiaobaoluan", $"{{\"numbers\":{_regionFightState[region].inFightCounter},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime},\"scene_id\":{GamePlayer.GetModel<SceneModel>().CurSceneCfg.id}}}");
                //通知出现警车
                var CarAppearEvent = EventCollection.FightPoliceCarEvent;
                CarAppearEvent.minRegionId = region;
                CarAppearEvent.count = _regionFightState[region].resolveCounter;
                CarAppearEvent.isRiot = false;
                EventEmitter.Emit(CarAppearEvent);
            }
        }

        /// <summary>
        /// Ends the Clean phase so the region may fight again.
        /// </summary>
        public void PoliceCarLeave(uint region)
        {
            if (_regionFightState.ContainsKey(region))
            {
                _regionFightState[region].fightState = FightState.Peace; 
            }
        }

        /// <summary>
        /// True for unknown regions and for regions in Peace; unlike CanEnterFight, it ignores the
        /// big riot state.
        /// </summary>
        public bool CanStartFight(uint region)
        {
            if(_regionFightState.TryGetValue(region,out var data))
            {
                if(data.fightState == FightState.Peace)
                {
                    return true;
                }
                return false;
            }

            return true;
            
        } 

        /// <summary>
        /// A big region may start a riot only when none of the sub-regions in its room_list is
        /// fighting or cleaning.
        /// </summary>
        public bool CanRegionStartRiot(uint region)
        {
            return !IsBigRegionFighting(region);
        }

        protected bool IsBigRegionFighting(uint region)
        {
            var regionCfg=tRegion.FindItemByID(region);
            foreach (var subRegion in regionCfg.room_list)
            {
                if (!CanStartFight(subRegion))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region 警铃和手铐
        /// <summary>
        /// Every alarm is counted both under its own type and under All.
        /// </summary>
        public void AddAlarmTimes(eAlarmType type)
        {
            CurPrisonsData.alarmTimes.TryAdd(type, 0);
            CurPrisonsData.alarmTimes[type]++;
            CurPrisonsData.alarmTimes.TryAdd(eAlarmType.All, 0);
            CurPrisonsData.alarmTimes[eAlarmType.All]++;
            CurPrisonsData.SaveData();

            EventCollection.AlarmEndEvent.alarmType=type;
            EventEmitter.Emit(EventCollection.AlarmEndEvent);
        }

        public long GetAlarmTimes(eAlarmType type)
        {
            return CurPrisonsData.alarmTimes.GetValueOrDefault(type,0);

        }
         
        public void SetLastGameTimeAlarm(long time)
        {
            CurPrisonsData.lastGameTimeAlarm = time;
            CurPrisonsData.SaveData();
        }

        /// <summary>
        /// A stored 0 means the time was never set. It is then seeded with the current game-life
        /// time and saved, so the low-patient interval counts from the first read.
        /// </summary>
        public long GetLastGameTimeAlarm()
        {
            if (CurPrisonsData.lastGameTimeAlarm == 0)
            {
                var gameTime = GameTimerManager.Instance.GetGameTimeInGameLife();
                SetLastGameTimeAlarm(gameTime);
            }
            return CurPrisonsData.lastGameTimeAlarm;
        }
        #endregion
        
        #region 病房相关


        /// <summary>
        /// 若有病人在外面的会给的收入值
        /// </summary>
        /// <returns></returns>
        public long GetPatientBonus(bool needMultiply = true)
        {
            // Sums bonus × profitBuff over patients not flagged for check-out, truncating each
            // patient's share to a whole number. With needMultiply, the sum is scaled by the
            // manager income factor and floored: 105 × 1.5 = 157.5 gives 157.
            long income = 0;
            foreach (var prisonDatas in CurPrisonsData.prisonDatas)
            {
                foreach (var prisonData in prisonDatas.Value)
                {
                    if (!prisonData.checkOut)
                    {
                        income += (long)(tPatient.FindItemByID(prisonData.tPatientId).bonus*prisonData.profitBuff);

                    }
                }
            }
            if (needMultiply)
            {
                return (long)Math.Floor(income*_staffModel.GetManagerInCome());
            }
            return income;
            
        }
        /// <summary>
        /// 获得收容中的一般病人数量
        /// </summary>
        /// <returns></returns>
        public long CheckInPatientCount()
        {
            // Only patients that went through AddPatient are in normalPrisons; the checkIn flag is
            // still tested.
            long all = 0;
            foreach (var pairs in normalPrisons)
            {
                foreach (var prisonData in pairs.Value)
                {
                    if (prisonData.checkIn)
                    {
                        all++;
                    }
                }
            }

            return all;
        }


        /// <summary>
        /// Scans every region list and filters by regionId.
        /// </summary>
        public long CheckInPatientCountInRegion(uint regionId)
        {
            long all = 0;
            foreach (var pairs in normalPrisons)
            {
                foreach (var prisonData in pairs.Value)
                {
                    if (prisonData.regionId == regionId && prisonData.checkIn)
                    {
                        all++;
                    }
                }
            }

            return all;
        }
        /// <summary>
        /// 正常病犯人
        /// </summary>
        /// <returns></returns>
        public Dictionary<uint,List<PrisonData>> GetNormalPrisonData()
        {
            // Each list is copied, so callers can change the result without touching the model's
            // lists; the PrisonData objects themselves are shared.
            Dictionary<uint, List<PrisonData>> result = new();
            foreach (var VARIABLE in normalPrisons)
            {
                result.Add(VARIABLE.Key,new (VARIABLE.Value));

            }

            return result;
        }


        /// <summary>
        /// 获得某个区域的病人数量
        /// </summary>
        /// <param name="regionId"></param>
        /// <returns></returns>
        public long GetPrisonCountInRegion(uint regionId)
        {
            if (CurPrisonsData.prisonDatas.TryGetValue(regionId, out List<PrisonData> result))
            {
                return result.Count;
            }

            return 0;
        }
        /// <summary>
        /// Matches the given id against each patient's minRegionId, the container set at check-in.
        /// </summary>
        public long GetPrisonCountInCabinId(uint regionId)
        {
            long count = 0;
            foreach (var prisonDatas in CurPrisonsData.prisonDatas)
            {
         
                foreach (var prisonData in prisonDatas.Value)
                {
                    if(prisonData.minRegionId==regionId)
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Matches against each patient's roomId across all regions.
        /// </summary>
        public long GetPrisonCountInRoom(uint roomId)
        {
            long count = 0;
            foreach (var prisonDatas in CurPrisonsData.prisonDatas)
            {

                foreach (var prisonData in prisonDatas.Value)
                {
                    if (prisonData.roomId == roomId)
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// 获得所有病人数量
        /// </summary>
        /// <returns></returns>
        public long GetTotalPrisonCount()
        {
            // Counts saved patients in prisonDatas only, not waiting ones.
            int total = 0;
            foreach (var prisonDatas in CurPrisonsData.prisonDatas)
            {
                total += prisonDatas.Value.Count;
            }

            return total;
        }

        /// <summary>
        /// 离线刷新，在该数据中含有该床数
        /// </summary>
        /// <returns></returns>
        public long GetOfflineCreateCount()
        {
            // Walks the table in its order, keeping the value of the last key not above the bed
            // count and stopping at the first larger key. With keys 10 → 3 and 20 → 6, 15 beds
            // give 3 and 5 beds give 0. This relies on the keys being ascending.
            var table = tGlobal.GetPatientOfflineCreateDict();
            var bedCount = _sceneModel.GetBedCount();
            long result = 0;
            foreach (var kvp in table)
            {
                if (bedCount < kvp.Key)
                {
                    break;
                }

                result = kvp.Value;
            }


            return result;
        }
        /// <summary>
        /// 获得特殊病犯人数量
        /// </summary>
        /// <returns></returns>
        public long CheckInSPPatientCount()
        {
            // Counts special patients with checkIn set across all regions.
            long all = 0;
            foreach (var pairs in specialPrisons)
            {
                foreach (var prisonData in pairs.Value)
                {
                    if (prisonData.checkIn)
                    {
                        all++;
                    }
                }
            }

            return all;
        }

        public long CheckInSPPatientCountInRegion(uint regionId)
        {
            long all = 0;
            foreach (var pairs in specialPrisons)
            {
                foreach (var prisonData in pairs.Value)
                {
                    if (prisonData.regionId == regionId && prisonData.checkIn)
                    {
                        all++;
                    }
                }
            }

            return all;
        }

        /// <summary>
        /// Returns the first admitted special patient with the given config id, or null.
        /// </summary>
        public PrisonData GetSpecialPrisonData(uint id)
        {
            foreach (var pairs in specialPrisons)
            {
                foreach (var prisonData in pairs.Value)
                {
                    if (prisonData.tPatientId==id)
                    {
                        return prisonData;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 所有的病犯人
        /// </summary>
        /// <returns></returns>
        public PrisonData[] GetPrisonDataArray()
        {
            // Builds a new array, so callers may reorder it freely.
            var result = new List<PrisonData>();
            foreach (var kvp in CurPrisonsData.prisonDatas)
            {
                result.AddRange(kvp.Value);
            }
            return result.ToArray();
        }

        /// <summary>
        /// 期望快接现个数
        /// </summary>
        /// <returns></returns>
        public long WaitedPatientCount()
        {
            // Counts waiting normal patients only; WaitedSPPatientCount counts the special ones.
            long all = 0;
            foreach (var pairs in waittingPrisons)
            {
                foreach (var prisonData in pairs.Value)
                {
                    all++;
                }
            }

            return all;
        }

        private long WaitedPatientCountInRegion(uint regionId)
        {
            long all = 0;
            if (waittingPrisons.TryGetValue(regionId, out var value))
            {
                all = value.Count;
            }
            else
            {
                all = 0;
            }
            return all;
        }
        /// <summary>
        /// Counts waiting patients whose inQueue flag is not set.
        /// </summary>
        private long OutQueuePatientCountInRegion(uint regionId)
        {
            long all = 0;
            if (waittingPrisons.TryGetValue(regionId, out var value))
            {
                foreach (var data in value)
                {
                    if(!data.inQueue)
                    {
                        all++;
                    }
                }
                
            }
            else
            {
                all = 0;
            }
            return all;
        }
        /// <summary>
        /// 期望快接现个数
        /// </summary>
        /// <returns></returns>
        public long WaitedSPPatientCount()
        {
            long all = 0;
            foreach (var pairs in waittingSpPrisons)
            {
                all += pairs.Value.Count;
            }

            return all;
        }


        private long WaitedSPPatientCountInRegion(uint regionId)
        {
            long all = 0;
            if (waittingSpPrisons.TryGetValue(regionId, out var value))
            {
                all = value.Count;
            }
            else
            {
                all = 0;
            }
            return all;
        }
        private long OutQueueSPPatientCountInRegion(uint regionId)
        {
            long all = 0;
            if (waittingSpPrisons.TryGetValue(regionId, out var value))
            {
                foreach (var data in value)
                {
                    if(!data.inQueue)
                    {
                        all++;
                    }
                }

            }
            else
            {
                all = 0;
            }
            return all;
        }
        /// <summary>
        /// Picks uniformly within the first non-empty region in dictionary order, so other regions
        /// are never chosen while that one has patients. Returns null when no patient exists.
        /// </summary>
        public PrisonData GetRandomPrisonData()
        {
            PrisonData result = null;
            foreach (var kvp in CurPrisonsData.prisonDatas)
            {
                if (kvp.Value.Count > 0)
                {
                    result = kvp.Value[Random.Range(0, kvp.Value.Count)];
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Admitted plus waiting patients, normal and special.
        /// </summary>
        public long GetWaitedAndCheckInPatientCount()
        {
            long total = CheckInPatientCount()+CheckInSPPatientCount();
            long waited = WaitedPatientCount() + WaitedSPPatientCount();
            return total+waited;
        }

        /// <summary>
        /// Special patients of the rank are included only when hasSpecial is set.
        /// </summary>
        public List<PrisonData> GetPrisonByRankLevel(ERankLevel rank, bool hasSpecial=false)
        {
            List<PrisonData> result = new List<PrisonData>(16);
            foreach (var prisonDatas in CurPrisonsData.prisonDatas)
            {
                foreach (var prisonData in prisonDatas.Value)
                {
                    var tp = tPatient.FindItemByID(prisonData.tPatientId);
                    if (tp.rank==rank)
                    {
                        if (tp.patient_type == EPatientType.Special)
                        {
                            if (hasSpecial)
                            {
                                result.Add(prisonData);
                            }
                        }
                        else
                        {
                            result.Add(prisonData);
                        }
                      
                        
                    }
                }
            }


            return result;
        }

        public List<PrisonData> GetSpPrison()
        {
            List<PrisonData> result = new List<PrisonData>(16);
  
            foreach (var prisonDatas in specialPrisons)
            {
                foreach (var prisonData in prisonDatas.Value)
                {
                    result.Add(prisonData);
                }
            }



            return result;
        }

        /// <summary>
        /// Global 30007 holds a scene id at [0] and a cap at [1]. Returns true only in that scene
        /// while instanceCount is below the cap.
        /// </summary>
        public bool IsSpecialSanSanity()
        {
            bool isMaxSan =
                CurPrisonsData.instanceCount >= tGlobal.FindItemByID(30007).intArrValue[1];
            return !isMaxSan && (uint)_sceneModel.CurSceneCfg.id == tGlobal.FindItemByID(30007).intArrValue[0];
        }


        public void SetLowPatientAmount(long amount)
        {
            _nextLowPatientsAmount = amount;

        }

        #endregion

        /// <summary>
        /// Runs every frame while the scene is active. Both hour checks compare with the current
        /// game hour, so each stays true for a whole game hour; every branch moves or clears its
        /// target hour so that it acts only once.
        /// </summary>
        private void Update(MonoAdaptor monoAdaptor)
        {
            // At the tip hour, an ad bus or any waiting patient pushes the bus back one hour and
            // recomputes the tip hour. Otherwise the tip is shown and the tip hour set to -1, so
            // it shows only once.
            if ((int)GameTimerManager.Instance.GetGameTime().Item2 == _nextCarTipsHour)
            {
                bool showCallCarTips = true;
                foreach (var pairs in waittingPrisons)
                {
                    if (pairs.Value.Count > 0)
                    {
                        showCallCarTips = false;
                        break;
                    }
                }
                foreach (var pairs in waittingSpPrisons)
                {
                    if (pairs.Value.Count > 0)
                    {
                        showCallCarTips = false;
                        break;
                    }
                }

                if (_adModel.GetAdCarByType<EntityAdBus>() != null)
                {
                    _nextCarHour = NewCarHour(1);
                    _nextCarTipsHour = NewCallCarHour();
                }else if (showCallCarTips)
                {
                    _nextCarTipsHour = -1;
                    EventCollection.ShowBusTipsEvent.isShow = true;
                    EventEmitter.Emit(EventCollection.ShowBusTipsEvent);
                    showingBusTips = true;
                }
                else
                {
                    _nextCarHour = NewCarHour(1);
                    _nextCarTipsHour = NewCallCarHour();
                }

            }

            // RealCallCar leads to GetPatientCount, which moves _nextCarHour forward for a normal
            // bus, so the next frame no longer matches.
            if ((int)GameTimerManager.Instance.GetGameTime().Item2 == _nextCarHour)
            {
                RealCallCar();
            }
            // After the offline check, the wall-clock save time is refreshed about once a second,
            // and PrisonOffline measures absence from it. It is only set on the data object here
            // and is written out by the next SaveData.
            if (_offlineChecked)
            {
                if (_prison1sTick > 1 && CurPrisonsData!=null)
                {
                    _prison1sTick = 0;
                    CurPrisonsData.patientSavingTime = DateTimeExtensions.NowSeconds();
                }
                else
                {
                    _prison1sTick += Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// 当前场景是否到达床位上限
        /// </summary>
        /// <returns></returns>
        private bool IsSceneBedLimit()
        {
            // Scene-wide limit: admitted plus waiting patients of both kinds, compared with the
            // scene table's bed limit.
            long bedLimit = tScene.GetBedLimitInScene(_sceneModel.CurSceneData.sceneId);
            return CheckInPatientCount() + CheckInSPPatientCount() + WaitedPatientCount() + WaitedSPPatientCount() >= bedLimit;
        }

        /// <summary>
        /// 获得区域待接收数
        /// </summary>
        /// <param name="regionId"></param>
        /// <returns></returns>
        private long GetRegionQueueCount(uint regionId)
        {
            // Returns 0, so the queue term in the bus counts adds nothing.
            return 0;
        }

        /// <summary>
        /// 或得区域当前体床数
        /// </summary>
        /// <param name="regionId"></param>
        /// <returns></returns>
        public long GetRegionPatientCount(uint regionId)
        {
           // Counts beds taken or promised: admitted plus waiting, normal and special.
           return CheckInPatientCountInRegion(regionId) + CheckInSPPatientCountInRegion(regionId) + WaitedPatientCountInRegion(regionId) + WaitedSPPatientCountInRegion(regionId);
        }
        public long GetRegionPatientCountWithOutWait(uint regionId)
        {
            return CheckInPatientCountInRegion(regionId) + CheckInSPPatientCountInRegion(regionId);
        }

        /// <summary>
        /// Admitted patients plus waiting ones that are not yet queued.
        /// </summary>
        public long GetRegionPatientCountOutQueue(uint regionId)
        {
            return GetRegionPatientCountWithOutWait(regionId) + OutQueuePatientCountInRegion(regionId) + OutQueueSPPatientCountInRegion(regionId);
        }

        #region 低属性病人出现
        /// <summary>
        /// 在所在系统切换时检查是否满足低属性时间，
        /// 建议在改系统适合的位置插入，切勿在系统A结束时调用确保A的面板关闭后再插入调用
        /// </summary>
        public void CheckLowPatient()
        {
            // Runs the low-patient timer. Once at least intervalCfg.intArrValue[1] game hours have
            // passed since the last alarm time, a random entry from global 50004's list becomes
            // the number of upcoming low patients, and the timer restarts. The first call only
            // seeds the timer through GetLastGameTimeAlarm, so it triggers only if that interval
            // is 0 or less.
            var intervalCfg = tGlobal.FindItemByID(50003);
            var lastTime = GetLastGameTimeAlarm();

          
            var nowTime =GameTimerManager.Instance.GetGameTimeInGameLife();
            var deltaTime = DateTimeExtensions.TotalHours(nowTime - lastTime);
            var intervalPer=intervalCfg.intArrValue[1];
            if (lastTime > 0 && deltaTime>=intervalPer)
            {
                var tGlobal2 = tGlobal.FindItemByID(50004);
                // Random.Range with ints excludes the length, so every index can be chosen.
                var randomNum = Random.Range(0, tGlobal2.intArrValue.Length);
                var newAmount = tGlobal2.intArrValue[randomNum];

               SetLowPatientAmount(newAmount);
               SetLastGameTimeAlarm(nowTime);
            }
        }


        /// <summary>
        /// Cycles through the low-patient buff list: with 3 buffs the index goes 0, 1, 2, then back
        /// to 0.
        /// </summary>
        public void SetNewLowIndex()
        {
            

            if (_lowIndex < tGlobal.GetLowPatientBuffs().Count-1)
            {
              
                _lowIndex++;
            }
            else
            {
                _lowIndex= 0;
                
            }
        }

        public int GetLowIndex()
        {
            return _lowIndex;
        }
        #endregion
    }
}
