/*
 * Keeps the player's scene state: the current scene, its regions, rooms and furniture, the energy
 * they use, and per-scene records of graduates, visits, offline income, currencies and building
 * spending. The constructor loads the cross-scene data and picks a starting scene. Start then
 * loads that scene's data, fills in missing regions, rooms and furniture from the config tables,
 * and recounts energy from zero. Build, timer and furniture-upgrade methods change states and
 * adjust the energy tallies and attributes step by step; they save through SaveData and report
 * changes by filling shared event objects and emitting them. The remaining methods are queries
 * that walk CurSceneData or the saved records to count beds, sum income and attributes, or weight
 * graduate counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldatia.Framework;
using Peldatia.FirmWare;
using UnityEngine;

namespace Peldatia.Game
{
    /// <summary>
    /// Holds two persisted objects. _playerScenes spans every scene: location, visits, graduate
    /// counts, offline times and upgrade costs. CurSceneData holds the regions, rooms, furniture
    /// and currencies of the scene being played. Most members read or write one of the two.
    /// </summary>
    public class SceneModel : Model
    {
        /// <summary>
        /// Loaded once in the constructor. The methods below dereference it without a null check,
        /// so they assume the constructor found data.
        /// </summary>
        private PlayerScenesData _playerScenes;

        public bool stopSavingOffline;

        public SceneData CurSceneData { get; private set; }

        public Peldatia.Game.Tables.tScene CurSceneCfg { get; private set; }

        /// <summary>
        /// Running energy tallies. Total receives only positive furniture consumption. Token
        /// receives region and room build costs and negative furniture consumption. Both are zeroed
        /// by ResetPowerAndWater and rebuilt by CreatOrCheckSceneData, then adjusted step by step
        /// by the build and upgrade methods.
        /// </summary>
        public long TokenWater { get; private set; }
        public long TotalWater { get; private set; }
        /// <summary>
        /// The sum sent by SendEnergyChangeEvent: TokenWater 12 and TotalWater 30 give LeftWater
        /// 42.
        /// </summary>
        public long LeftWater => TokenWater + TotalWater;

        public long TokenPower { get; private set; }
        public long TotalPower { get; private set; }
        public long LeftPower => TokenPower + TotalPower;

        /// <summary>
        /// Graduate counts per rank, summed over every scene and cached so totals need no walk over
        /// all scenes. Rebuilt in Start and raised by AddAllScenePatientRecord.
        /// </summary>
        public Dictionary<ERankLevel, long> AllScenePatientRecord = new Dictionary<ERankLevel, long>(4);

        /// <summary>
        /// Regions and rooms share this one id list. AddBuildingEntity keeps it free of duplicates,
        /// and Start clears it.
        /// </summary>
        public List<uint> BuildingEntities = new List<uint>(4); //当前正在建造的所有建筑entity

        public SceneModel(GamePlayer player) : base(player)
        {
            // Without saved scene data the constructor stops here and Start never runs, so
            // CurSceneData and CurSceneCfg stay null.
            _playerScenes = player.playerID.GetData<PlayerScenesData>();
            if (_playerScenes == null)
            {
                return;
            }

            // Location 0 means no scene has been chosen yet, so the table row with the smallest
            // order of at least 1 is picked. Example: orders 0, 3 and 1 select the row with order
            // 1. On a tie the first row found wins, and if no row qualifies the location stays 0.
            if (_playerScenes.location == 0)
            {
                uint id = 0;
                int order = int.MaxValue;
                foreach (var config in Table<Peldatia.Game.Tables.tScene>.TableValues)
                {
                    if (config.order >= 1 && config.order < order)
                    {
                        order = config.order;
                        id = config.id;
                    }
                }

                _playerScenes.location = id;
            }

            // Start loads the scene at the stored location, so the location must be settled first.
            Start();
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Loads the scene at _playerScenes.location and rebuilds the derived state. It clears
        /// BuildingEntities, resets the energy tallies before recounting them, and reseeds the
        /// graduate cache, so a second call rebuilds that state instead of adding to it.
        /// </summary>
        public void Start()
        {
            ULogger.Dbg(1, $"开始初始化玩家主场景信息{_playerScenes.location}");
            BuildingEntities.Clear();
            var scene = Table<Peldatia.Game.Tables.tScene>.FindItemByID(_playerScenes.location);

            // Saved data is keyed by the scene id cast to int. A null result leaves CurSceneData
            // null and skips everything after it, including the graduate cache.
            CurSceneData = player.playerID.GetData<SceneData>((int)_playerScenes.location);

            if (CurSceneData == null)
                return;

            // Saved regions mean the scene was entered before, so the first-entry flag is cleared
            // before the check below. Only data without regions receives the initial currencies.
            if (CurSceneData.regions != null && CurSceneData.regions.Count > 0)
                CurSceneData.firstTimeEnter = false;

            // Must come before CreatOrCheckSceneData, which only adds to the tallies. Skipping the
            // reset would stack a new count on top of the old one.
            ResetPowerAndWater();
            CurSceneData = CreatOrCheckSceneData(scene.id, CurSceneData);
            // Config comes from the id stored in the data. CreatOrCheckSceneData sets that id to
            // the location only when the saved id is 0.
            CurSceneCfg = Table<Peldatia.Game.Tables.tScene>.FindItemByID(CurSceneData.sceneId);

            // InitCurrency reads CurSceneCfg, so this block must follow the assignment of
            // CurSceneCfg.
            if (CurSceneData.firstTimeEnter == true)
            {
                InitCurrency();
                CheckSceneVisited();
            }

            InitAllScenePatientRecord();

            stopSavingOffline = false;
        }

        /// <summary>
        /// Only stores and saves the new location. CurSceneData keeps pointing at the old scene
        /// until Start runs again.
        /// </summary>
        public void SetPlayerLocation(uint location)
        {
            _playerScenes.location = location;
            _playerScenes.SaveData();
        }

        /// <summary>
        /// Records one graduate of the given rank in the scene's saved counts, creating the nested
        /// entries on first use. It then updates the cross-scene cache and emits the scene's new
        /// total.
        /// </summary>
        public void PatientGraduate(uint sceneId, ERankLevel rankLevel)
        {
            if (!_playerScenes.scenePatientRecord.ContainsKey(sceneId))
            {
                _playerScenes.scenePatientRecord.Add(sceneId, new Dictionary<ERankLevel, int>());
            }

            if (!_playerScenes.scenePatientRecord[sceneId].ContainsKey(rankLevel))
            {
                _playerScenes.scenePatientRecord[sceneId].Add(rankLevel, 0);
            }

            _playerScenes.scenePatientRecord[sceneId][rankLevel]++;
            _playerScenes.SaveData();

            AddAllScenePatientRecord(rankLevel, 1);

            // This scene's count over all ranks, after the increment.
            long total = 0;
            var patientPack = _playerScenes.scenePatientRecord[sceneId];
            foreach (var patient in patientPack)
            {
                total += patient.Value;
            }

            // The analytics event fires whenever the scene's total reaches a multiple of 5. Going
            // from 9 to 10 sends one; going from 10 to 11 does not.
            if (total % 5 == 0)
            {
                var totalAmount = GetScenePatientRecord(sceneId).Item4;
                GameAnalytics
                .NewBusinessEvent("cure_amount",
                    $"{{\"amount\":{totalAmount},\"sceneid\":{CurSceneData.sceneId},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");
            }

            EventCollection.PrisonGraduateCountChangeEvent.total = total;
            EventEmitter.Emit(EventCollection.PrisonGraduateCountChangeEvent);
        }

        /// <summary>
        /// Batch form of PatientGraduate. It adds every count, saves once after the loop and emits
        /// one total. It sends no analytics event, while AddAllScenePatientRecord still emits one
        /// change event per rank.
        /// </summary>
        public void PatientBatchGraduate(uint sceneId, Dictionary<ERankLevel, int> counts)
        {
            if (!_playerScenes.scenePatientRecord.ContainsKey(sceneId))
            {
                _playerScenes.scenePatientRecord.Add(sceneId, new Dictionary<ERankLevel, int>());
            }

            foreach (var kvp in counts)
            {
                if (!_playerScenes.scenePatientRecord[sceneId].ContainsKey(kvp.Key))
                {
                    _playerScenes.scenePatientRecord[sceneId].Add(kvp.Key, 0);
                }

                // Example: a saved Low count of 3 with counts {Low: 2, High: 1} leaves Low at 5
                // and High at 1. If no other rank was recorded, the total emitted below is 6.
                _playerScenes.scenePatientRecord[sceneId][kvp.Key] += kvp.Value;

                AddAllScenePatientRecord(kvp.Key, kvp.Value);
            }

            _playerScenes.SaveData();

            long total = 0;
            var patientPack = _playerScenes.scenePatientRecord[sceneId];
            foreach (var patient in patientPack)
            {
                total += patient.Value;
            }

            EventCollection.PrisonGraduateCountChangeEvent.total = total;
            EventEmitter.Emit(EventCollection.PrisonGraduateCountChangeEvent);
        }

        /// <summary>
        /// Seeds the three ranks with zero so GetAllPatientGraduate can index them, then adds every
        /// scene's saved counts. Saved ranks must be among these three, because += on a key that
        /// was not seeded throws.
        /// </summary>
        private void InitAllScenePatientRecord()
        {
            AllScenePatientRecord.Clear();
            AllScenePatientRecord.Add(ERankLevel.Low, 0);
            AllScenePatientRecord.Add(ERankLevel.Medium, 0);
            AllScenePatientRecord.Add(ERankLevel.High, 0);

            if (_playerScenes.scenePatientRecord == null)
                return;

            foreach (var elem in _playerScenes.scenePatientRecord)
            {
                foreach (var elem2 in elem.Value)
                {
                    AllScenePatientRecord[elem2.Key] += elem2.Value;
                }
            }
        }

        private void AddAllScenePatientRecord(ERankLevel rankLevel, int count)
        {
            // TryAdd covers ranks that InitAllScenePatientRecord did not seed. The emitted change
            // is the new value minus the previous one, which equals count.
            AllScenePatientRecord.TryAdd(rankLevel, 0);
            long preVal = AllScenePatientRecord[rankLevel];
            AllScenePatientRecord[rankLevel] += count;

            EventCollection.PatientGraduateChange.change = AllScenePatientRecord[rankLevel] - preVal;
            EventEmitter.Emit(EventCollection.PatientGraduateChange);
        }


        /// <summary>
        /// Reads the cache directly, so it depends on Start having seeded all three rank keys.
        /// </summary>
        public (long, long, long, long) GetAllPatientGraduate()
        {
            long low = AllScenePatientRecord[ERankLevel.Low];
            long medium = AllScenePatientRecord[ERankLevel.Medium];
            long high = AllScenePatientRecord[ERankLevel.High];
            long total = low + medium + high;
            return (low, medium, high, total);
        }

        /// <summary>
        /// Weights each rank's cross-scene count by the int array of global row 20401: element 0
        /// for Low, 1 for Medium, 2 for High. Example: counts 4, 2 and 1 with weights 1, 3 and 10
        /// give 4, 6 and 10, a total of 20.
        /// </summary>
        public (long, long, long, long) GetAllPatientGraduateForMat()
        {
            long low = 0;
            long medium = 0;
            long high = 0;
            long total = 0;
            var prisonRecordBonus = Table<Peldatia.Game.Tables.tGlobal>.FindItemByID(20401).intArrValue;
            var allRecord = GetAllPatientGraduate();
            low = allRecord.Item1 * prisonRecordBonus[0];
            medium = allRecord.Item2 * prisonRecordBonus[1];
            high = allRecord.Item3 * prisonRecordBonus[2];
            total = low + medium + high;
            return (low, medium, high, total);
        }

        /// <summary>
        /// Returns zeros for a scene with no record. Ranks other than the three fall through the
        /// switch and are left out of the total.
        /// </summary>
        public (long, long, long, long) GetScenePatientRecord(uint sceneId)
        {
            if (_playerScenes.scenePatientRecord == null)
                return (0, 0, 0, 0);
            if (!_playerScenes.scenePatientRecord.ContainsKey(sceneId))
                return (0, 0, 0, 0);
            long low = 0;
            long medium = 0;
            long high = 0;
            long total = 0;
            foreach (var elem in _playerScenes.scenePatientRecord[sceneId])
            {
                switch (elem.Key)
                {
                    case ERankLevel.Low:
                        low += elem.Value;
                        break;
                    case ERankLevel.Medium:
                        medium += elem.Value;
                        break;
                    case ERankLevel.High:
                        high += elem.Value;
                        break;
                }
            }

            total = low + medium + high;
            return (low, medium, high, total);
        }

        /// <summary>
        /// Applies the same weighting as GetAllPatientGraduateForMat to one scene's counts.
        /// </summary>
        public (long, long, long, long) GetScenePatientRecordForMat(uint sceneId)
        {
            var curSceneRecod = GetScenePatientRecord(sceneId);
            var prisonRecordBonus = Table<Peldatia.Game.Tables.tGlobal>.FindItemByID(20401).intArrValue;
            var low = curSceneRecod.Item1 * prisonRecordBonus[0];
            var medium = curSceneRecod.Item2 * prisonRecordBonus[1];
            var high = curSceneRecod.Item3 * prisonRecordBonus[2];
            var total = low + medium + high;
            return (low, medium, high, total);
        }

        /// <summary>
        /// Sums one rank across every scene straight from the saved data rather than the cache. It
        /// then multiplies by the weight at the rank's integer value minus one.
        /// </summary>
        public long GetRankRegionPatientRecordForMat(ERankLevel rankLevel)
        {
            long total = 0;
            foreach (var curSceneRecod in _playerScenes.scenePatientRecord)
            {
                if (curSceneRecod.Value.ContainsKey(rankLevel))
                {
                    total += curSceneRecod.Value[rankLevel];
                }
            }

            var prisonRecordBonus = Table<Peldatia.Game.Tables.tGlobal>.FindItemByID(20401).intArrValue;
            total *= prisonRecordBonus[((int)rankLevel) - 1];
            return total;
        }

        /// <summary>
        /// Adds the current scene to the visited list without calling SaveData on _playerScenes.
        /// </summary>
        public void CheckSceneVisited()
        {
            if (!_playerScenes.sceneVisited.Contains(CurSceneData.sceneId))
            {
                _playerScenes.sceneVisited.Add(CurSceneData.sceneId);
            }
        }

        public bool HasVisited(uint sceneId)
        {
            return _playerScenes.sceneVisited.Contains(sceneId);
        }

        /// <summary>
        /// True once the weighted cross-scene graduate total reaches the scene's cure_need and the
        /// scene is unvisited. A total of 20 passes cure_need 20 but not 21. A visited scene always
        /// returns false.
        /// </summary>
        public bool CanOpen(uint sceneId)
        {
            var curPatientCnt = GetAllPatientGraduateForMat().Item4;
            var scene = Table<Peldatia.Game.Tables.tScene>.FindItemByID(sceneId);
            if (curPatientCnt >= scene.cure_need && !HasVisited(sceneId))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fills a scene's data from config and adds its energy to the running tallies, which the
        /// caller resets first. Regions are generated only when the data has none. The tally loop
        /// at the end runs every time and also checks the rooms of open regions.
        /// </summary>
        private SceneData CreatOrCheckSceneData(uint id, SceneData data)
        {
            if (data.sceneId == 0)
            {
                data.sceneId = id;
            }

            var tscene = Table<Peldatia.Game.Tables.tScene>.FindItemByID(id);

            if (data.regions == null || data.regions.Count == 0)
            {
                data.regions = new Dictionary<uint, RegionData>();
                // Top-level regions come first, each followed by the child regions of an open
                // container. A prerequisite listed earlier is therefore already in data.regions
                // when its dependants are created.
                List<uint> regionIds = new List<uint>(24);
                foreach (var regionId in tscene.region_list)
                {
                    regionIds.Add(regionId);
                    var region = Table<Peldatia.Game.Tables.tRegion>.FindItemByID(regionId);
                    if (region.level == RegionType.RegionContainer &&
                        region.start == BuildStates.Open)
                    {
                        //子区域默认开启 建造所有房间
                        regionIds.AddRange(region.room_list);
                    }
                }

                foreach (var regionId in regionIds)
                {
                    if (!data.regions.ContainsKey(regionId))
                    {
                        var config = Table<Peldatia.Game.Tables.tRegion>.FindItemByID(regionId);
                        var startState = config.start;

                        // A region with an unlock_condition keeps its configured start state only
                        // if the prerequisite exists and is Open; otherwise it becomes Lock.
                        // Example: if B requires A and A was created Open earlier in the list, B
                        // starts as configured. If A comes later in the list, B starts Lock.
                        if (config.unlock_condition != 0)
                        {
                            if (data.regions.TryGetValue(config.unlock_condition, out var conditionRegionData))
                            {
                                // 旧SceneData 子区域会有解锁前置
                                if (conditionRegionData.state != BuildStates.Open)
                                {
                                    startState = BuildStates.Lock;
                                }
                            }
                            else
                            {
                                startState = BuildStates.Lock;
                            }
                        }

                        data.regions[regionId] = new RegionData() { regionId = regionId, state = startState };
                    }
                    else
                    {
                        //旧存档 处理建造时间的时候退出游戏导致状态没有改为已开启
                        var region = data.regions[regionId];
                        if (region.state == BuildStates.Building)
                        {
                            if (region.buildTimer <= 0)
                            {
                                region.state = BuildStates.Open;
                            }
                        }
                    }
                }
            }

            // Every region past UnBuilt adds its build cost to the Token tallies. Only Open
            // regions go on to have their rooms and furniture checked, which adds room and
            // furniture energy.
            foreach (var kvp in data.regions)
            {
                // Relies on the declared order of BuildStates: any state declared after UnBuilt
                // counts as built.
                if (kvp.Value.state > BuildStates.UnBuilt)
                {
                    var region = Table<Peldatia.Game.Tables.tRegion>.FindItemByID(kvp.Key);
                    TokenWater += region.build_water;
                    TokenPower += region.build_power;
                }


                if (kvp.Value.state == BuildStates.Open)
                {
                    CreatOrCheckRegionRoom(kvp.Value);
                }
            }

            return data;
        }

        /// <summary>
        /// Does nothing unless the region is already Open. For a container it adds missing child
        /// regions with the same prerequisite rule used at scene creation, saves, and recounts the
        /// whole scene's energy from zero so the new children's rooms and furniture are included.
        /// </summary>
        public void CheckRegionOpen(RegionData regionData)
        {
            if (regionData.state != BuildStates.Open)
                return;

            List<uint> regionIds = new List<uint>(24);
            var region = Table<Peldatia.Game.Tables.tRegion>.FindItemByID(regionData.regionId);
            if (region.level == RegionType.RegionContainer)
            {
                regionIds.AddRange(region.room_list);
            }

            foreach (var subRegionId in regionIds)
            {
                if (!CurSceneData.regions.ContainsKey(subRegionId))
                {
                    var config = Table<Peldatia.Game.Tables.tRegion>.FindItemByID(subRegionId);
                    var startState = config.start;

                    if (config.unlock_condition != 0)
                    {
                        if (CurSceneData.regions.TryGetValue(config.unlock_condition, out var conditionRegionData))
                        {
                            // 旧SceneData 子区域会有解锁前置
                            if (conditionRegionData.state != BuildStates.Open)
                            {
                                startState = BuildStates.Lock;
                            }
                        }
                        else
                        {
                            startState = BuildStates.Lock;
                        }
                    }

                    CurSceneData.regions[subRegionId] = new RegionData() { regionId = subRegionId, state = startState };
                }
            }

            CurSceneData.SaveData();

            // The reset is needed because CreatOrCheckSceneData only adds. Its return value is
            // ignored because it edits CurSceneData in place and, with regions present, skips
            // region generation.
            ResetPowerAndWater();
            CreatOrCheckSceneData(CurSceneData.sceneId, CurSceneData);

            SendEnergyChangeEvent();
        }

        /// <summary>
        /// Only RoomContainer regions get rooms created or checked; other levels pass through
        /// untouched.
        /// </summary>
        public void CreatOrCheckRegionRoom(RegionData regionData)
        {
            var config = Table<Peldatia.Game.Tables.tRegion>.FindItemByID(regionData.regionId);
            if (config.level == RegionType.RoomContainer)
            {
                if (regionData.rooms == null)
                {
                    regionData.rooms = new Dictionary<uint, RoomData>(16);
                }

                // Rooms are handled in room_list order. A room whose unlock prerequisite appears
                // later in the list starts Lock.
                foreach (var roomId in config.room_list)
                {
                    var roomConfig = Table<Peldatia.Game.Tables.tRoom>.FindItemByID(roomId);
                    if (!regionData.rooms.ContainsKey(roomId))
                    {
                        var startState = roomConfig.start;
                        // Same prerequisite rule as for regions: the configured start state is
                        // kept only if the unlock room exists and is Open, otherwise the room is
                        // Lock.
                        if (roomConfig.unlock != 0)
                        {
                            if (regionData.rooms.TryGetValue(roomConfig.unlock, out var conditionRoomData))
                            {
                                if (conditionRoomData.state != BuildStates.Open)
                                {
                                    startState = BuildStates.Lock;
                                }
                            }
                            else
                            {
                                startState = BuildStates.Lock;
                            }
                        }

                        // A new room takes the first column of its first product entry as its
                        // selected product. SetRoomProductItemId also saves CurSceneData.
                        var newRoomData = new RoomData()
                            { roomId = roomId, state = startState, regionId = config.id };
                        regionData.rooms[roomId] = newRoomData;
                        //显示默认产出
                        if (roomConfig.GetProduct != null && roomConfig.GetProduct.Length > 0)
                            SetRoomProductItemId(newRoomData, (uint)roomConfig.GetProduct[0][0]);
                    }
                    else
                    {
                        //旧存档 处理建造时间的时候退出游戏导致状态没有改为已开启
                        var room = regionData.rooms[roomId];
                        if (room.state == BuildStates.Building)
                        {
                            if (room.buildTimer <= 0)
                            {
                                room.state = BuildStates.Open;
                                // When a finished room is settled to Open, rooms whose unlock
                                // column names it move from Lock to UnBuilt. Each such room is
                                // looked up by id in this region's rooms.
                                var childrens = Table<Peldatia.Game.Tables.tRoom>.FinItemsByMatch("unlock", room.roomId);
                                if (childrens != null)
                                {
                                    foreach (var childDic in childrens)
                                    {
                                        var childRoom = regionData.rooms[childDic.id];
                                        if (childRoom.state == BuildStates.Lock)
                                        {
                                            childRoom.state = BuildStates.UnBuilt;
                                        }
                                    }
                                }
                                
                            }
                        }
                    }

                    // Runs for new and existing rooms alike, so every room of the container adds
                    // its energy and gets its furniture list checked.
                    CreatOrCheckRoomFur(regionData.rooms[roomId]);
                }
            }
        }

        /// <summary>
        /// Adds the room's build cost when the room is past UnBuilt and makes listFurData match the
        /// room's furniture config position by position. It then adds the consumption of every
        /// built furniture in a built room.
        /// </summary>
        private void CreatOrCheckRoomFur(RoomData roomData)
        {
            var roomConfig = Table<Peldatia.Game.Tables.tRoom>.FindItemByID(roomData.roomId);
            if (roomData.state > BuildStates.UnBuilt)
            {
                TokenWater += roomConfig.build_water;
                TokenPower += roomConfig.build_power;
            }

            // With no furniture config, the room's build cost is already counted but no furniture
            // data is created.
            if (roomConfig.GetFurList == null)
            {
                ULogger.Warn(1, $"@策划，房间{roomConfig.id}不包含任何家具");
                return;
            }

            if (roomData.listFurData == null)
            {
                // Keys are the positions 0 to n-1 of the config list, which the bed counters rely
                // on when they index listFurData by a loop counter. A one-value entry gives an
                // UnBuilt furniture at level 0; a two-value entry gives an Open one at the second
                // value's level. Example: [5] becomes type 5 UnBuilt at level 0, and [7, 2]
                // becomes type 7 Open at level 2.
                roomData.listFurData = new Dictionary<int, Furniture>(roomConfig.GetFurList.Length);
                for (int i = 0; i < roomConfig.GetFurList.Length; i++)
                {
                    var fur = roomConfig.GetFurList[i];
                    if (fur.Length == 1)
                    {
                        roomData.listFurData[i] = new Furniture()
                            { typeId = (uint)fur[0], buildState = BuildStates.UnBuilt, level = 0 };
                    }
                    else
                    {
                        roomData.listFurData[i] = new Furniture()
                        {
                            typeId = (uint)fur[0], buildState = BuildStates.Open, level = (uint)fur[1]
                        };
                    }
                }
            }
            else
            {
                // A change in count, a missing position or a change in type at any position
                // discards all saved furniture, including levels and upgrade counts, and recreates
                // it from config.
                if (roomData.listFurData.Count != roomConfig.GetFurList.Length)
                {
                    roomData.listFurData = null;
                }
                else
                {
                    for (int i = 0; i < roomConfig.GetFurList.Length; i++)
                    {
                        if (!roomData.listFurData.TryGetValue(i, out var fur) || roomConfig.GetFurList[i][0] != fur.typeId)
                        {
                            roomData.listFurData = null;
                            break;
                        }
                    }
                }

                if (roomData.listFurData == null)
                {
                    // The rebuild goes through this same method, which counts the room's costs on
                    // the rebuilt list, so the outer call takes back its build cost and stops.
                    if (roomData.state > BuildStates.UnBuilt)
                    {
                        TokenWater -= roomConfig.build_water;
                        TokenPower -= roomConfig.build_power;
                    }

                    CreatOrCheckRoomFur(roomData);
                    return;
                }
            }

            foreach (var fur in roomData.listFurData)
            {
                // Both the furniture and its room must be past UnBuilt for the furniture to draw
                // energy.
                if (fur.Value.buildState > BuildStates.UnBuilt && roomData.state > BuildStates.UnBuilt)
                {
                    var config = Peldatia.Game.Tables.tFurniture.GetConfig(fur.Value.typeId, fur.Value.level, CurSceneData.sceneId);
                    // Positive consumption goes to the Total side, negative to the Token side, and
                    // zero adds nothing. Example: power_consume 3 raises TotalPower by 3, while -4
                    // lowers TokenPower by 4.
                    if (config.power_consume > 0)
                    {
                        TotalPower += config.power_consume;
                    }
                    else if (config.power_consume < 0)
                    {
                        TokenPower += config.power_consume;
                    }

                    if (config.water_consume > 0)
                    {
                        TotalWater += config.water_consume;
                    }
                    else if (config.water_consume < 0)
                    {
                        TokenWater += config.water_consume;
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes attributes for every room of every region in the current scene, so each
        /// region's rooms dictionary must be non-null.
        /// </summary>
        public void UpdateAllRoomAttribute()
        {
            foreach (var regionKvp in CurSceneData.regions)
            {
                foreach (var roomKvp in regionKvp.Value.rooms)
                {
                    UpdateRoomAttribute(roomKvp.Value);
                }
            }
        }

        /// <summary>
        /// Rebuilds one room's furniture attributes from scratch. For each furniture above level 0,
        /// every entry of its level config is applied to the target named by the entry at the same
        /// position in the furniture type's table.
        /// </summary>
        public void UpdateRoomAttribute(RoomData roomData)
        {
            // Room attributes are cleared even when the room has no furniture. The event at the
            // end is emitted only when furniture exists.
            roomData.Attributes.Clear();
            if (roomData.listFurData == null || roomData.listFurData.Count == 0)
                return;
            foreach (var kvp in roomData.listFurData)
            {
                kvp.Value.Attributes.Clear();
            }

            foreach (var fur in roomData.listFurData)
            {
                // Level 0 furniture gives no attributes, and under TargetFur it receives none
                // either.
                if (fur.Value.level == 0)
                    continue;
                var config = Peldatia.Game.Tables.tFurniture.GetConfig(fur.Value.typeId, fur.Value.level, CurSceneData.sceneId);

                var sctAttrs = config.GetAddStatus1();
                if (sctAttrs != null)
                {
                    for (int i = 0; i < sctAttrs.Length; i++)
                    {
                        // Column 0 is the attribute and column 1 its value. The target comes from
                        // column 2 of the type table's row at the same index i, and for TargetFur
                        // the furniture type comes from column 3. Both arrays must therefore line
                        // up by position.
                        var type = (Peldatia.Game.Attributes)sctAttrs[i][0];
                        var value = sctAttrs[i][1];
                        long[][] affectParam = Table<Peldatia.Game.Tables.tFurnitureType>.FindItemByID(config.furniture_id).GetAddStatus1();
                        var affectTarget = (AttributeAffectTarget)affectParam[i][2];
                        switch (affectTarget)
                        {
                            // Self and Room both store the value on the giving furniture, where
                            // GetAttributeInRoom counts it in the room sum.
                            case AttributeAffectTarget.Self:
                                fur.Value.AddAttribute(type, value);
                                break;
                            case AttributeAffectTarget.Room:
                                fur.Value.AddAttribute(type, value);
                                break;
                            // Every leveled furniture of the target type in this room receives the
                            // value, including the giver itself when the types match.
                            case AttributeAffectTarget.TargetFur:
                                var targetFur = (uint)affectParam[i][3];
                                foreach (var roomFur in roomData.listFurData)
                                {
                                    if (roomFur.Value.level != 0 && roomFur.Value.typeId == targetFur)
                                        roomFur.Value.AddAttribute(type, value);
                                }

                                break;
                        }
                    }
                }
            }

            EventEmitter.Emit(EventCollection.AttributesChangeEvent);
        }

        /// <summary>
        /// Sums the room config's startIncome, the room's own value for attr and each furniture's
        /// value for attr. startIncome is added whichever attr is asked for. Example: startIncome
        /// 10, no room value and two furniture holding 5 and 7 give 22.
        /// </summary>
        public long GetAttributeInRoom(RoomData roomData, Attributes attr)
        {
            long value = 0;

            value += roomData.RoomConfig().startIncome;

            if (roomData.Attributes.TryGetValue(attr, out var val))
            {
                value += val;
            }

            if (roomData.listFurData == null)
            {
                return value;
            }

            foreach (var fur in roomData.listFurData)
            {
                if (fur.Value.Attributes.TryGetValue(attr, out var valFur))
                {
                    value += valFur;
                }
            }

            return value;
        }

        /// <summary>
        /// Zeroes all four tallies; used before each full recount.
        /// </summary>
        void ResetPowerAndWater()
        {
            TokenPower = 0;
            TokenWater = 0;
            TotalPower = 0;
            TotalWater = 0;
        }

        public IReadOnlyDictionary<uint, RegionData> GetRegionData()
        {
            return CurSceneData.regions;
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public RegionData GetRegionData(uint regionId)
        {
            if (CurSceneData.regions.TryGetValue(regionId, out var regionData))
            {
                return regionData;
            }

            return null;
        }

        /// <summary>
        /// Searches region by region and returns the first match, or null. Every region's rooms
        /// dictionary must be non-null.
        /// </summary>
        public RoomData GetRoomData(uint roomId)
        {
            foreach (var region in CurSceneData.regions)
            {
                if (region.Value.rooms.TryGetValue(roomId, out var roomData))
                {
                    return roomData;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first room of the type in dictionary enumeration order, whether built or
        /// not.
        /// </summary>
        public RoomData GetRoomDataByType(eRoomType roomType)
        {
            foreach (var region in CurSceneData.regions)
            {
                foreach (var room in region.Value.rooms)
                {
                    if (room.Value.RoomConfig().roomtype == roomType)
                    {
                        return room.Value;
                    }
                }
            }

            return null;
        }

        public long GetOpenRoomCountByType(eRoomType roomType)
        {
            long count = 0;
            foreach (var region in CurSceneData.regions)
            {
                foreach (var room in region.Value.rooms)
                {
                    if (room.Value.state == BuildStates.Open &&
                        room.Value.RoomConfig().roomtype == roomType)
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Gives the same count as GetOpenRoomCountByType(eRoomType.BedRoom), returned as an int.
        /// </summary>
        public int GetOpenedBedRoomCount()
        {
            int count = 0;
            foreach (var region in CurSceneData.regions)
            {
                foreach (var room in region.Value.rooms)
                {
                    if (room.Value.RoomConfig().roomtype == eRoomType.BedRoom &&
                        room.Value.state == BuildStates.Open)
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// 建造子区域的主接口
        /// </summary>
        /// <param name="regionData"></param>
        public void BuildRegion(RegionData regionData, Action callBack = null)
        {
            // The order matters. The cost is charged first, then the timer is set, and the state
            // becomes Building, which adds the id to BuildingEntities and saves. The final check
            // opens the region at once when build_time is 0 and emits the state event with the
            // callback. Example: build_time 0 adds and then removes the id within this call.
            SubRegionEnergy(regionData.RegionConfig());
            SetRegionBuildTimer(regionData, regionData.RegionConfig().build_time);
            SetRegionState(regionData, BuildStates.Building);
            CheckRegionStateByFirstBuild(regionData, true, callBack);

            GameAnalytics.NewBusinessEvent("build",
                $"{{\"ID\":{regionData.regionId},\"sceneid\":{CurSceneData.sceneId},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");
        }

        /// <summary>
        /// Adds the region's build costs to the Token tallies and reports the new left values.
        /// These are the same amounts a later recount adds for any region past UnBuilt.
        /// </summary>
        public void SubRegionEnergy(Peldatia.Game.Tables.tRegion tRegion)
        {
            TokenPower += tRegion.build_power;
            TokenWater += tRegion.build_water;
            SendEnergyChangeEvent();
        }

        /// <summary>
        /// Open removes the id from BuildingEntities and logs completion, Building adds the id, and
        /// any other state only saves.
        /// </summary>
        public void SetRegionState(RegionData regionData, BuildStates state)
        {
            regionData.state = state;
            if (state == BuildStates.Open)
            {
                RemoveBuildingEntity(regionData.regionId);
                GameAnalytics.NewBusinessEvent("build_over",
                    $"{{\"ID\":{regionData.regionId},\"sceneid\":{CurSceneData.sceneId},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");
            }

            if (state == BuildStates.Building)
            {
                AddBuildingEntity(regionData.regionId);
            }

            CurSceneData.SaveData();
        }

        /// <summary>
        /// Counts the timer down by value, clamps it at 0 and saves each time. A region whose timer
        /// reaches 0 is not opened here.
        /// </summary>
        public void UpdateRegionBuildTimer(RegionData regionData, float value)
        {
            regionData.buildTimer -= value;
            if (regionData.buildTimer < 0)
            {
                regionData.buildTimer = 0;
            }

            CurSceneData.SaveData();
        }

        public void SetRegionBuildTimer(RegionData regionData, long buildTimer)
        {
            regionData.buildTimer = buildTimer;
            CurSceneData.SaveData();
        }

        /// <summary>
        /// The region is forced Open only on a first-build call with an expired timer; later calls
        /// just re-emit the current state. The event object is shared, so its fields are
        /// overwritten on each call before emitting.
        /// </summary>
        public void CheckRegionStateByFirstBuild(RegionData regionData, bool isFirstBuild = false, Action callBack = null)
        {
            if (isFirstBuild && regionData.buildTimer <= 0 && regionData.state != BuildStates.Open)
            {
                SetRegionState(regionData, BuildStates.Open);
            }

            EventCollection.RegionStateChangeEvent.regionId = regionData.regionId;
            EventCollection.RegionStateChangeEvent.state = regionData.state;

            EventCollection.RegionStateChangeEvent.callBack = callBack;
            EventEmitter.Emit(EventCollection.RegionStateChangeEvent);
        }

        /// <summary>
        /// Same sequence as BuildRegion for a room, using unlock_times as the build time.
        /// </summary>
        public void BuildRoom(RoomData roomData, Action callBack = null)
        {
            SubRoomEnery(roomData.RoomConfig());
            // SetRoomBuildTimer does not save; the SetRoomState call right after it does.
            SetRoomBuildTimer(roomData, roomData.RoomConfig().unlock_times);
            SetRoomState(roomData, BuildStates.Building);
            CheckRoomStateByFirstBuild(roomData, true, callBack);
              
            GameAnalytics.NewBusinessEvent("build",
                $"{{\"ID\":{roomData.roomId},\"sceneid\":{CurSceneData.sceneId},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");
        }

        public void SubRoomEnery(Peldatia.Game.Tables.tRoom room)
        {
            TokenPower += room.build_power;
            TokenWater += room.build_water;
            SendEnergyChangeEvent();
        }

        public void SetRoomState(RoomData roomData, BuildStates state)
        {
            roomData.state = state;
            if (state == BuildStates.Open)
            {
                RemoveBuildingEntity(roomData.roomId);
                GameAnalytics.NewBusinessEvent("build_over",
                    $"{{\"ID\":{roomData.roomId},\"sceneid\":{CurSceneData.sceneId},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");

            }

            if (state == BuildStates.Building)
            {
                AddBuildingEntity(roomData.roomId);
            }

            CurSceneData.SaveData();
        }

        /// <summary>
        /// Unlike SetRegionBuildTimer, this does not save CurSceneData.
        /// </summary>
        public void SetRoomBuildTimer(RoomData roomData, long buildTimer)
        {
            roomData.buildTimer = buildTimer;
        }

        public void UpdateRoomBuildTimer(RoomData roomData, float value)
        {
            roomData.buildTimer -= value;
            if (roomData.buildTimer < 0)
            {
                roomData.buildTimer = 0;
            }

            CurSceneData.SaveData();
        }

        public void CheckRoomStateByFirstBuild(RoomData roomData, bool isFirstBuild = false, Action callBack = null)
        {
            if (isFirstBuild && roomData.buildTimer <= 0 && roomData.state != BuildStates.Open)
            {
                SetRoomState(roomData, BuildStates.Open);
            }

            EventCollection.RoomStateChangeEvent.roomId = roomData.roomId;
            EventCollection.RoomStateChangeEvent.state = roomData.state;

            EventCollection.RoomStateChangeEvent.callBack = callBack;
            EventEmitter.Emit(EventCollection.RoomStateChangeEvent);
        }

        public void SetRoomProductItemId(RoomData roomData, uint productItemId)
        {
            roomData.productItemId = productItemId;
            CurSceneData.SaveData();
        }

        /// <summary>
        /// Stores the current time in seconds and the given income for the current scene,
        /// overwriting earlier values, then saves.
        /// </summary>
        public void SaveCurSceneOfflineTime(long inCome)
        {
            if (!_playerScenes.sceneOfflineTime.TryAdd(CurSceneData.sceneId, DateTimeExtensions.NowSeconds()))
            {
                _playerScenes.sceneOfflineTime[CurSceneData.sceneId] = DateTimeExtensions.NowSeconds();
            }
            //额外保存离线收益
            if (!_playerScenes.sceneOfflineInCome.TryAdd(CurSceneData.sceneId, inCome))
            {
                _playerScenes.sceneOfflineInCome[CurSceneData.sceneId] = inCome;
            }
            _playerScenes.SaveData();
        }

        public long GetCurSceneOfflineTime()
        {
            return GetOfflineTime(CurSceneData.sceneId);
        }

        /// <summary>
        /// Returns 0 when the scene has no stored time, because TryGetValue leaves the out value at
        /// its default.
        /// </summary>
        public long GetOfflineTime(uint sceneId)
        {
            _playerScenes.sceneOfflineTime.TryGetValue(sceneId, out var timeInSec);
            return timeInSec;
        }

        public long GetCurrentSceneOfflineInCome()
        {
            _playerScenes.sceneOfflineInCome.TryGetValue(CurSceneData.sceneId, out var inCome);
            return inCome;
        }

        public void AddBuildingEntity(uint id)
        {
            if (BuildingEntities.Contains(id))
                return;
            BuildingEntities.Add(id);
        }

        public void RemoveBuildingEntity(uint id)
        {
            if(BuildingEntities.Contains(id))
                BuildingEntities.Remove(id);
        }

        /// <summary>
        /// A positive level also marks unbuilt furniture as Open, so the first upgrade builds it.
        /// Level 0 leaves the state unchanged.
        /// </summary>
        private void SetFurLevel(Furniture furData, uint lv)
        {
            furData.level = lv;
            if (lv > 0 && furData.buildState == BuildStates.UnBuilt)
            {
                furData.buildState = BuildStates.Open;
            }
        }

        /// <summary>
        /// Replaces the previous level's consumption with the new one in the tallies. The sign of
        /// the new config picks the bucket for both the removal and the addition. Example: last
        /// power 2 and new power 5 change TotalPower by -2 + 5 = 3. With no previous level, only
        /// the new value is added.
        /// </summary>
        public void SubFurEnery(Peldatia.Game.Tables.tFurniture lastFurniture, Peldatia.Game.Tables.tFurniture furniture)
        {
            if (furniture.power_consume > 0)
            {
                if (lastFurniture != null)
                {
                    TotalPower = TotalPower - lastFurniture.power_consume;
                }

                TotalPower = TotalPower + furniture.power_consume;
            }
            else
            {
                if (lastFurniture != null)
                {
                    TokenPower = TokenPower - lastFurniture.power_consume;
                }

                TokenPower = TokenPower + furniture.power_consume;
            }

            if (furniture.water_consume > 0)
            {
                if (lastFurniture != null)
                {
                    TotalWater = TotalWater - lastFurniture.water_consume;
                }

                TotalWater = TotalWater + furniture.water_consume;
            }
            else
            {
                if (lastFurniture != null)
                {
                    TokenWater = TokenWater - lastFurniture.water_consume;
                }

                TokenWater = TokenWater + furniture.water_consume;
            }

            SendEnergyChangeEvent();
        }

        /// <summary>
        /// Raises one furniture by one level. The previous config and attributes must be read
        /// before SetFurLevel, because both are looked up by the current level.
        /// </summary>
        public void FurStepUp(uint roomId, int index)
        {
            var furniture = GetFurniture(roomId, index);
            if (furniture == null) return;
            var lastFurniture = furniture.level > 0
                ? Peldatia.Game.Tables.tFurniture.GetConfig(furniture.typeId, furniture.level, CurSceneData.sceneId)
                : null;

            // At level 0 there are no previous attributes, so the later check reports the new
            // values in full rather than a difference.
            var lastAttributes = furniture.level > 0 ? GetNurseAttributeInFurniture(roomId, index) : null;

            furniture.upgradeTimes++;
            SetFurLevel(furniture, furniture.level + 1);

            var newFurniture =
                Peldatia.Game.Tables.tFurniture.GetConfig(furniture.typeId, furniture.level, CurSceneData.sceneId);
            SubFurEnery(lastFurniture, newFurniture);

            // Recomputes attributes for every furniture in the room, not only the upgraded one,
            // because TargetFur values can land on other furniture.
            UpdateRoomAttribute(GetRoomData(roomId));

            CurSceneData.SaveData();

            EventCollection.FurLvUpEvent.roomId = roomId;
            EventCollection.FurLvUpEvent.index = index;
            EventCollection.FurLvUpEvent.furTypeId = furniture.typeId;
            EventEmitter.Emit(EventCollection.FurLvUpEvent);
            // Runs after the room's attributes are recomputed, so the values it reads include the
            // new level.
            CheckNurseAttributeInFurnitureChange(roomId, index, lastAttributes);

            GameAnalytics.NewBusinessEvent("fur_upgrade",
                $"{{\"type_id\":{furniture.typeId},\"room_id\":{roomId},\"sceneid\":{CurSceneData.sceneId},\"lv\":{furniture.level},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");
        }

        /// <summary>
        /// Returns null for a missing room or furniture list. An index that is not in the list
        /// throws from the dictionary indexer.
        /// </summary>
        public Furniture GetFurniture(uint roomId, int index)
        {
            var roomData = GetRoomData(roomId);
            if (roomData == null)
            {
                return null;
            }

            if (roomData.listFurData == null)
            {
                return null;
            }

            return roomData.listFurData[index];
        }

        /// <summary>
        /// Returns the key of the first furniture below its max level, in enumeration order. A
        /// missing room, a missing list and a fully upgraded room all return 0, which looks the
        /// same as position 0.
        /// </summary>
        public int GetUpgradableFurIndex(uint roomId)
        {
            int ret = 0;
            var roomData = GetRoomData(roomId);
            if (roomData == null)
            {
                return ret;
            }

            if (roomData.listFurData == null)
            {
                return ret;
            }

            foreach (var kvp in roomData.listFurData)
            {
                if (kvp.Value.level < Peldatia.Game.Tables.tFurniture.GetFurMaxLevel(kvp.Value.typeId, CurSceneData.sceneId))
                {
                    ret = kvp.Key;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Publishes LeftPower and LeftWater through the shared event object.
        /// </summary>
        public void SendEnergyChangeEvent()
        {
            EventCollection.EnergyChangeEvent.leftPower = LeftPower;
            EventCollection.EnergyChangeEvent.leftWater = LeftWater;
            EventEmitter.Emit(EventCollection.EnergyChangeEvent);
        }

        /// <summary>
        /// Item1 is the room's build power. Item2 sums the power consumption of every leveled
        /// furniture regardless of sign, unlike the tallies, which split by sign. listFurData must
        /// be non-null.
        /// </summary>
        public (long, long) GetRoomPowerToken(RoomData roomData)
        {
            (long, long) ret;
            ret = new(0, 0);

            ret.Item1 = roomData.RoomConfig().build_power;
            foreach (var fur in roomData.listFurData)
            {
                var furniture = fur.Value;
                if (furniture != null && furniture.level > 0)
                {
                    var config = Peldatia.Game.Tables.tFurniture.GetConfig(furniture.typeId, furniture.level, CurSceneData.sceneId);

                    ret.Item2 += config.power_consume;
                }
            }

            return ret;
        }

        /// <summary>
        /// Water counterpart of GetRoomPowerToken, with the same non-null requirement on
        /// listFurData.
        /// </summary>
        public (long, long) GetRoomWaterToken(RoomData roomData)
        {
            (long, long) ret;
            ret = new(0, 0);

            ret.Item1 = roomData.RoomConfig().build_water;
            foreach (var fur in roomData.listFurData)
            {
                var furniture = fur.Value;
                if (furniture != null && furniture.level > 0)
                {
                    var config = Peldatia.Game.Tables.tFurniture.GetConfig(furniture.typeId, furniture.level, CurSceneData.sceneId);

                    ret.Item2 += config.water_consume;
                }
            }

            return ret;
        }

        /// <summary>
        /// Sums column 3 of each attribute entry in the furniture's level config, merging entries
        /// with the same attribute. Two Damage entries of 4 and 6 give Damage 10.
        /// </summary>
        public Dictionary<Attributes, long> GetFurAttr(uint furType, uint furLv)
        {
            Dictionary<Attributes, long> ret = new Dictionary<Attributes, long>();

            var config = Peldatia.Game.Tables.tFurniture.GetConfig(furType, furLv, CurSceneData.sceneId);
            var furAttrs = config.GetAddStatus1();

            foreach (long[] att in furAttrs)
            {
                var type = (Peldatia.Game.Attributes)att[0];
                var value = att[3];
                if (!ret.TryAdd(type, value))
                {
                    ret[type] += value;
                }
            }

            return ret;
        }

        #region 查询床

        /// <summary>
        /// Maps each open, live (ifLive 1) container region to the total capacity of built beds in
        /// the open bed rooms of its open child regions. Each container's key is added with 0
        /// before counting, so SetCount can add to it and a container without beds still appears.
        /// </summary>
        public Dictionary<uint, long> GetBedCountInOpenRegions()
        {
            // Global row 20219's intValue is the furniture type counted here. Capacity comes from
            // the prefab of that furniture's current level config.
            var bedTypeId = Table<Peldatia.Game.Tables.tGlobal>.FindItemByID(20219).intValue;
            Dictionary<uint, long> result = new Dictionary<uint, long>();

            //获取场景中各个region里异世界房间床数(儿童有别于成人区域)
            foreach (var region in CurSceneData.regions)
            {
                void SetCount(RegionData roomContainerData)
                {
                    foreach (var roomData in roomContainerData.rooms)
                    {
                        if (roomData.Value.state == BuildStates.Open &&
                            roomData.Value.RoomConfig().roomtype == eRoomType.BedRoom)
                        {
                            if (roomData.Value.listFurData != null)
                            {
                                // listFurData is indexed by the loop counter, which relies on its
                                // keys being positions 0 to Count-1 as built by
                                // CreatOrCheckRoomFur.
                                for (int i = 0; i < roomData.Value.listFurData.Count; i++)
                                {
                                    var fur = roomData.Value.listFurData[i];
                                    if (fur.typeId == bedTypeId && fur.level > 0)
                                    {
                                        var furPre = Table<Peldatia.Game.Tables.tFurniturePrefab>
                                            .FindItemByID(Peldatia.Game.Tables.tFurniture.GetConfig(fur.typeId, fur.level, CurSceneData.sceneId).prefab);
                                        result[region.Key] += furPre.capacity;
                                    }
                                }
                            }
                        }
                    }
                }

                if (region.Value.RegionConfig().level == RegionType.RegionContainer &&
                    region.Value.state == BuildStates.Open &&
                    region.Value.RegionConfig().ifLive == 1)
                {
                    result.Add(region.Key, 0);
                    foreach (var subRegionId in region.Value.RegionConfig().room_list)
                    {
                        var subRegionData = GetRegionData(subRegionId);
                        if (subRegionData is { state: BuildStates.Open })
                        {
                            SetCount(subRegionData);
                        }
                    }
                }
            }

            return result;
        }

        //获取某一场景rank区域所有床数量
        public long GetBedCountByRegionRank(ERankLevel rank)
        {
            // Filters the per-container totals by container rank, so only open, live containers
            // are counted.
            var regionCounts = GetBedCountInOpenRegions();
            long result = 0;

            foreach (var regionId in regionCounts)
            {
                if (Table<Peldatia.Game.Tables.tRegion>.FindItemByID(regionId.Key).rank == rank)
                {
                    result += regionId.Value;
                }
            }

            return result;
        }

        //获取某一区域下包含的房间床数量
        public Dictionary<uint, int> GetBedRoomInOpenRegions(uint regionId)
        {
            // Returns bed capacity per open bed room inside one container region. The id must
            // belong to the current scene, since the dictionary indexer throws otherwise. A
            // non-container, unopened or non-live region gives an empty result.
            uint bedTypeId =
                Table<Peldatia.Game.Tables.tGlobal>.FindItemByID(20219)
                    .intValue; //床的typeId
            Dictionary<uint, int> roomCount = new Dictionary<uint, int>();

            //获取场景中各个region里异世界房间床数(儿童有别于成人区域)
            var region = CurSceneData.regions[regionId];
            if (region.RegionConfig().level != RegionType.RegionContainer)
            {
                return roomCount;
            }
            if (region.state != BuildStates.Open)
            {
                return roomCount;
            }

            if (region.RegionConfig().ifLive != 1)
            {
                return roomCount;
            }

            foreach (var subRegionId in region.RegionConfig().room_list)
            {
                var subRegionData = GetRegionData(subRegionId);
                if (subRegionData is { state: BuildStates.Open })
                {
                    foreach (var roomData in subRegionData.rooms)
                    {
                        if (roomData.Value.state == BuildStates.Open &&
                            roomData.Value.RoomConfig().roomtype == eRoomType.BedRoom)
                        {
                            if (roomData.Value.listFurData != null)
                            {
                                // A bed room with a furniture list is listed even when its
                                // capacity stays 0.
                                roomCount.Add(roomData.Key, 0);
                                for (int i = 0; i < roomData.Value.listFurData.Count; i++)
                                {
                                    var fur = roomData.Value.listFurData[i];
                                    if (fur.typeId == bedTypeId && fur.level > 0)
                                    {
                                        var furPre = Table<Peldatia.Game.Tables.tFurniturePrefab>
                                            .FindItemByID(Peldatia.Game.Tables.tFurniture.GetConfig(fur.typeId, fur.level, CurSceneData.sceneId).prefab);
                                        roomCount[roomData.Key] += furPre.capacity;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return roomCount;
        }

        //只查询单个房间内床数量
        public long GetBedCountInRoomContainer(uint regionId)
        {
            // Counts beds in one region's own open rooms without checking the region's state or
            // the room type. The id must exist in the current scene.
            long result = 0;
            uint bedTypeId =
                Table<Peldatia.Game.Tables.tGlobal>.FindItemByID(20219)
                    .intValue;//床的typeId
            var rooms = CurSceneData.regions[regionId].rooms;

            foreach (var roomData in rooms)
            {
                if (roomData.Value.state == BuildStates.Open)
                {
                    if (roomData.Value.listFurData != null)
                    {
                        for (int i = 0; i < roomData.Value.listFurData.Count; i++)
                        {
                            var fur = roomData.Value.listFurData[i];
                            if (fur.typeId == bedTypeId && fur.level > 0)
                            {
                                var furPre = Table<Peldatia.Game.Tables.tFurniturePrefab>.FindItemByID(Peldatia.Game.Tables.tFurniture.GetConfig(fur.typeId, fur.level, CurSceneData.sceneId).prefab);
                                result += furPre.capacity;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the config of the first room of the type in enumeration order, whatever its
        /// state.
        /// </summary>
        public Peldatia.Game.Tables.tRoom GetRoomByType(eRoomType type)
        {
            foreach (var regionData in CurSceneData.regions)
            {
                foreach (var roomData in regionData.Value.rooms)
                {
                    if (roomData.Value.RoomConfig().roomtype == type)
                        return roomData.Value.RoomConfig();
                }
            }
            return null;
        }

        /// <summary>
        /// Totals bed capacity across open containers and their open child regions. Unlike
        /// GetBedCountInOpenRegions, it ignores ifLive and counts beds in any open room, not just
        /// bed rooms.
        /// </summary>
        public long GetBedCount()
        {
            var bedTypeId = Table<Peldatia.Game.Tables.tGlobal>.FindItemByID(20219).intValue;
            long count = 0;
            //获取场景中各个region里异世界房间床数
            foreach (var region in CurSceneData.regions)
            {
                if (region.Value.RegionConfig().level != RegionType.RegionContainer ||
                    region.Value.state != BuildStates.Open)
                {
                    continue;
                }

                foreach (var subRegionId in region.Value.RegionConfig().room_list)
                {
                    var subRegionData = GetRegionData(subRegionId);
                    if (subRegionData is not { state: BuildStates.Open })
                        continue;
                    foreach (var roomData in subRegionData.rooms)
                    {
                        if (roomData.Value.state != BuildStates.Open)
                            continue;
                        if (roomData.Value.listFurData != null)
                        {
                            for (int i = 0; i < roomData.Value.listFurData.Count; i++)
                            {
                                var fur = roomData.Value.listFurData[i];
                                if (fur.typeId == bedTypeId && fur.level > 0)
                                {
                                    var furPre = Table<Peldatia.Game.Tables.tFurniturePrefab>.FindItemByID(Peldatia.Game.Tables.tFurniture.GetConfig(fur.typeId, fur.level, CurSceneData.sceneId).prefab);

                                    count += furPre.capacity;
                                }
                            }
                        }
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Walks the config of the given scene, but room state and furniture come from the current
        /// scene through GetRoomData, so rooms missing there are skipped. Container and child
        /// region states are not checked, and furniture configs use the current scene's id.
        /// </summary>
        public long GetBedCountByRegionRank(uint sceneId, ERankLevel rank)
        {
            var bedTypeId = Table<Peldatia.Game.Tables.tGlobal>.FindItemByID(20219).intValue;
            long count = 0;
            //获取场景中各个region里异世界房间床数
            var configs = Table<Peldatia.Game.Tables.tScene>.FindItemByID(sceneId);
            foreach (var regionId in configs.region_list)
            {
                var region = Table<Peldatia.Game.Tables.tRegion>.FindItemByID(regionId);
                if (region.level != RegionType.RegionContainer ||
                    region.rank != rank)
                {
                    continue;
                }

                foreach (var subRegionId in region.room_list)
                {
                    var subRegion = Table<Peldatia.Game.Tables.tRegion>.FindItemByID(subRegionId);
                    foreach (var elem in subRegion.room_list)
                    {
                        var roomData = GetRoomData(elem);
                        if (roomData == null ||
                            roomData.RoomConfig().roomtype != eRoomType.BedRoom ||
                            roomData.state != BuildStates.Open)
                            continue;
                        if (roomData.listFurData != null)
                        {
                            for (int i = 0; i < roomData.listFurData.Count; i++)
                            {
                                var fur = roomData.listFurData[i];
                                if (fur.typeId == bedTypeId && fur.level > 0)
                                {
                                    var furPre = Table<Peldatia.Game.Tables.tFurniturePrefab>.FindItemByID(Peldatia.Game.Tables.tFurniture.GetConfig(fur.typeId, fur.level, CurSceneData.sceneId).prefab);

                                    count += furPre.capacity;
                                }
                            }
                        }
                    }
                }
            }

            return count;
        }

        //获取当前场景已开启的囚舍
        public uint[] GetCurrentSceneCabins()
        {
            // Selects open regions whose config type is CabinArea, in dictionary order.
            List<uint> result = new List<uint>();

            foreach (var region in CurSceneData.regions)
            {
                if (region.Value.state == BuildStates.Open &&
                    region.Value.RegionConfig().type == SubRegionFunc.CabinArea)
                {
                    result.Add(region.Key);
                }
            }

            return result.ToArray();
        }

        //获取囚舍区域房间内所有床的room ID
        public uint[] GetBedRoomInCabins(uint cabinId)
        {
            // Returns null for an unknown region, but an empty array for a region with no open bed
            // rooms.
            List<uint> roomIds = new List<uint>(8);
            var region = GetRegionData(cabinId);

            if (region == null)
            {
                return null;
            }

            foreach (var room in region.rooms)
            {
                if (room.Value.state == BuildStates.Open &&
                    room.Value.RoomConfig().roomtype == eRoomType.BedRoom)
                {
                    roomIds.Add(room.Key);
                }
            }

            return roomIds.ToArray();
        }

        //查询输入room中床的数量
        public long GetBedCountInRoom(uint roomId)
        {
            // Returns 0 for a missing, non-bed, unopened or furniture-less room; otherwise sums
            // the capacity of built beds.
            long result = 0;

            var roomData = GetRoomData(roomId);
            if (roomData == null)
            {
                return 0;
            }

            if (roomData.RoomConfig().roomtype != eRoomType.BedRoom)
            {
                return 0;
            }

            if (roomData.state != BuildStates.Open)
            {
                return 0;
            }

            if (roomData.listFurData == null)
            {
                return 0;
            }

            var bedTypeId = Table<Peldatia.Game.Tables.tGlobal>.FindItemByID(20219).intValue; //床的typeId

            for (int i = 0; i < roomData.listFurData.Count; i++)
            {
                var fur = roomData.listFurData[i];
                if (fur.typeId == bedTypeId && fur.level > 0)
                {
                    var furPre = Table<Peldatia.Game.Tables.tFurniturePrefab>.FindItemByID(Peldatia.Game.Tables.tFurniture.GetConfig(fur.typeId, fur.level, CurSceneData.sceneId).prefab);
                    result += furPre.capacity;
                }
            }

            return result;
        }

        #endregion

        //获取当前场景囚舍总收入
        public long SceneInCome()
        {
            // Sums AddCash over the open rooms of open regions through GetAttributeInRoom, which
            // also adds each room's startIncome. The scene config's bonus is added at the end.
            long sceneinCome = 0;

            foreach (var region in CurSceneData.regions)
            {
                if (region.Value.state == BuildStates.Open)
                {
                    foreach (var room in region.Value.rooms)
                    {
                        if (room.Value.state == BuildStates.Open)
                        {
                            sceneinCome += GetAttributeInRoom(room.Value, Attributes.AddCash);
                        }
                    }
                }
            }

            var sceneConfig = Table<Peldatia.Game.Tables.tScene>.FindItemByID(CurSceneData.sceneId);
            sceneinCome += sceneConfig.bonus;

            return sceneinCome;
        }

        public long GetAttributeInRoomType(Attributes attr, eRoomType roomType)
        {
            // Same walk as SceneInCome, limited to one room type and without the scene bonus.
            long value = 0;

            foreach (var region in CurSceneData.regions)
            {
                if (region.Value.state == BuildStates.Open)
                {
                    foreach (var room in region.Value.rooms)
                    {
                        if (room.Value.RoomConfig().roomtype == roomType &&
                            room.Value.state == BuildStates.Open)
                        {
                            value += GetAttributeInRoom(room.Value, attr);
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Returns 0 for a missing furniture, a null attribute map or an attribute that is not
        /// present.
        /// </summary>
        public long GetAttributeInFurniture(Attributes attr, uint roomId, int index)
        {
            var fur = GetFurniture(roomId, index);
            if (fur == null)
                return 0;
            var dict = fur.Attributes;
            if (dict == null)
                return 0;
            if (dict.TryGetValue(attr, out var val))
            {
                return val;
            }

            return 0;
        }

        #region 守护者相关

        /// <summary>
        /// Collects six attributes summed over every open security room. Each key is seeded with 0,
        /// so all six are always present.
        /// </summary>
        public Dictionary<Attributes, long> GetNurseAttributeInScene()
        {
            var nurseAttrMax = new Dictionary<Attributes, long>();

            nurseAttrMax.Add(Attributes.Damage, 0);
            nurseAttrMax[Attributes.Damage] +=
                GetAttributeInRoomType(Attributes.Damage, eRoomType.SecurityRoom);
            nurseAttrMax.Add(Attributes.Health, 0);
            nurseAttrMax[Attributes.Health] +=
                GetAttributeInRoomType(Attributes.Health, eRoomType.SecurityRoom);
            nurseAttrMax.Add(Attributes.SpeedWalk, 0);
            nurseAttrMax[Attributes.SpeedWalk] +=
                GetAttributeInRoomType(Attributes.SpeedWalk, eRoomType.SecurityRoom);
            nurseAttrMax.Add(Attributes.SpeedRun, 0);
            nurseAttrMax[Attributes.SpeedRun] +=
                GetAttributeInRoomType(Attributes.SpeedRun, eRoomType.SecurityRoom);
            nurseAttrMax.Add(Attributes.GuardRange, 0);
            nurseAttrMax[Attributes.GuardRange] +=
                GetAttributeInRoomType(Attributes.GuardRange, eRoomType.SecurityRoom);
            nurseAttrMax.Add(Attributes.AttackRange, 0);
            nurseAttrMax[Attributes.AttackRange] +=
                GetAttributeInRoomType(Attributes.AttackRange, eRoomType.SecurityRoom);
            return nurseAttrMax;
        }

        /// <summary>
        /// The same six attributes for a single furniture. FurStepUp reads them before and after an
        /// upgrade to measure the change.
        /// </summary>
        public Dictionary<Attributes, long> GetNurseAttributeInFurniture(uint roomId, int index)
        {
            var nurseAttrMax = new Dictionary<Attributes, long>();

            nurseAttrMax.Add(Attributes.Damage, 0);
            nurseAttrMax[Attributes.Damage] +=
                GetAttributeInFurniture(Attributes.Damage, roomId, index);
            nurseAttrMax.Add(Attributes.Health, 0);
            nurseAttrMax[Attributes.Health] +=
                GetAttributeInFurniture(Attributes.Health, roomId, index);
            nurseAttrMax.Add(Attributes.SpeedWalk, 0);
            nurseAttrMax[Attributes.SpeedWalk] +=
                GetAttributeInFurniture(Attributes.SpeedWalk, roomId, index);
            nurseAttrMax.Add(Attributes.SpeedRun, 0);
            nurseAttrMax[Attributes.SpeedRun] +=
                GetAttributeInFurniture(Attributes.SpeedRun, roomId, index);
            nurseAttrMax.Add(Attributes.GuardRange, 0);
            nurseAttrMax[Attributes.GuardRange] +=
                GetAttributeInFurniture(Attributes.GuardRange, roomId, index);
            nurseAttrMax.Add(Attributes.AttackRange, 0);
            nurseAttrMax[Attributes.AttackRange] +=
                GetAttributeInFurniture(Attributes.AttackRange, roomId, index);
            return nurseAttrMax;
        }

        /// <summary>
        /// With no previous values, the current values are emitted unchanged. Otherwise each key
        /// present in both becomes now minus before, so Damage 10 before and 14 after reports 4.
        /// The event object is shared and carries whichever dictionary was set last.
        /// </summary>
        public void CheckNurseAttributeInFurnitureChange(uint roomId, int index,
            Dictionary<Attributes, long> preAttr = null)
        {
            var nowAtrr = GetNurseAttributeInFurniture(roomId, index);
            if (preAttr == null)
            {
                EventCollection.NurseUpgradedEvent.attributes = nowAtrr;                  
                EventEmitter.Emit(EventCollection.NurseUpgradedEvent);
                return;
            }
                  

            // The difference loop walks this separate key list while writing new values into
            // nowAtrr.
            List<Attributes> keysList = new List<Attributes>();
            foreach (var kvp in nowAtrr)
            {
                if (!keysList.Contains(kvp.Key))
                {
                    keysList.Add(kvp.Key);
                }
            }

            foreach (var key in keysList)
            {
                if (preAttr.ContainsKey(key))
                {
                    var diffValue = nowAtrr[key] - preAttr[key];
                    nowAtrr[key] = diffValue;
                }
            }
            
            EventCollection.NurseUpgradedEvent.attributes = nowAtrr;
            EventEmitter.Emit(EventCollection.NurseUpgradedEvent);
        }

        #endregion

        #region FurLvSplit

        /// <summary>
        /// Finds the lowest level of the type among furniture in open rooms of open regions, and
        /// returns int.MaxValue (2147483647) when none exists. Unbuilt furniture at level 0 counts
        /// and gives 0.
        /// </summary>
        public uint GetMinLevelInFurnitureType(uint furType)
        {
            uint level = int.MaxValue;
            foreach (var regionKvp in CurSceneData.regions)
            {
                var regionData = regionKvp.Value;
                if (regionData.state == BuildStates.Open)
                {
                    foreach (var roomKvp in regionData.rooms)
                    {
                        var roomData = roomKvp.Value;
                        if (roomData.state == BuildStates.Open)
                        {
                            if (roomData.listFurData != null)
                            {
                                foreach (var furKvp in roomData.listFurData)
                                {
                                    if (furKvp.Value.typeId == furType && furKvp.Value.level < level)
                                    {
                                        level = furKvp.Value.level;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return level;
        }

        public long GetRoomFurUpgradeTimes(uint roomId)
        {
            var room = GetRoomData(roomId);
            if (room == null)
            {
                return 0;
            }

            if (room.listFurData == null)
            {
                return 0;
            }

            long times = 0;
            foreach (var fur in room.listFurData)
            {
                times += fur.Value.upgradeTimes;
            }

            return times;
        }

        #endregion

        #region Currency

        /// <summary>
        /// Creates the entry at 0 on first use and adds amount. Unlike PurchaseCurrency, this does
        /// not save CurSceneData.
        /// </summary>
        public void AddCurrency(uint id, long amount)
        {
            if (!CurSceneData.currencyDict.ContainsKey(id))
            {
                CurSceneData.currencyDict.Add(id, new ELong(0));
            }

            CurSceneData.currencyDict[id] += amount;
        }

        public long GetCurrencyAmount(uint id)
        {
            if (!CurSceneData.currencyDict.ContainsKey(id))
            {
                return 0;
            }

            return CurSceneData.currencyDict[id].Value;
        }

        /// <summary>
        /// The currency must already have an entry, because the indexer throws for a missing key.
        /// The amount is subtracted and the data saved.
        /// </summary>
        public void PurchaseCurrency(uint id, long amount)
        {
            CurSceneData.currencyDict[id] -= amount;
            CurSceneData.SaveData();
        }

        /// <summary>
        /// Overwrites or creates each currency from the scene config's initial amounts. Start calls
        /// this only on first entry, and it does not save.
        /// </summary>
        public void InitCurrency()
        {
            var initDic = CurSceneCfg.InitDic;
            foreach (var kvp in initDic)
            {
                if (CurSceneData.currencyDict.ContainsKey(kvp.Key))
                {
                    CurSceneData.currencyDict[kvp.Key] = new ELong(kvp.Value);
                }
                else
                {
                    CurSceneData.currencyDict.Add(kvp.Key, new ELong(kvp.Value));
                }
            }
        }

        /// <summary>
        /// Accumulates spending per scene, then currency, then building, creating missing levels
        /// along the way. Example: spending 100 and then 50 on one building stores 150, while the
        /// event reports only the 50 just spent.
        /// </summary>
        public void AddSceneCost(bool isFromRoom, uint buildingId, uint currencyId, long amount)
        {
            var sceneId = CurSceneData.sceneId;
            if (!_playerScenes.sceneUpgradeCost.TryGetValue(sceneId, out var sceneUpgradeCost))
            {
                sceneUpgradeCost = new SceneUpgradeCost();
                _playerScenes.sceneUpgradeCost.Add(sceneId, sceneUpgradeCost);
            }

            if (!sceneUpgradeCost.currencyCosts.TryGetValue(currencyId, out var currencyCost))
            {
                currencyCost = new CurrencyCost();
                sceneUpgradeCost.currencyCosts.Add(currencyId, currencyCost);
            }

            currencyCost.buildingCosts.TryGetValue(buildingId, out var cost);
            currencyCost.buildingCosts[buildingId] = cost + amount;
            _playerScenes.SaveData();

            EventCollection.BuildingUpgradeEvent.sceneId = sceneId;
            EventCollection.BuildingUpgradeEvent.fromRoom = isFromRoom;
            EventCollection.BuildingUpgradeEvent.buildingId = buildingId;
            EventCollection.BuildingUpgradeEvent.currencyId = currencyId;
            EventCollection.BuildingUpgradeEvent.cost = amount;
            EventEmitter.Emit(EventCollection.BuildingUpgradeEvent);
        }

        /// <summary>
        /// Returns 0 when any step of the scene, currency and building chain is missing.
        /// </summary>
        public long GetTargetBuildingCost(uint sceneId, uint currencyId, uint buildingId)
        {
            if (_playerScenes.sceneUpgradeCost == null)
            {
                return 0;
            }

            SceneUpgradeCost sceneUpgradeCost = null;
            CurrencyCost currencyCost = null;
            long cost = 0;
            if (_playerScenes.sceneUpgradeCost.TryGetValue(sceneId, out sceneUpgradeCost) &&
                sceneUpgradeCost?.currencyCosts?.TryGetValue(currencyId, out currencyCost) == true &&
                currencyCost != null &&
                currencyCost?.buildingCosts?.TryGetValue(buildingId, out cost) == true)
            {
                return cost;
            }

            return 0;
        }

        /// <summary>
        /// Sums the spending of all buildings in one currency for one scene, or returns 0 when the
        /// scene or currency has no entry.
        /// </summary>
        public long GetSceneCost(uint sceneId, uint currencyId)
        {
            if (_playerScenes.sceneUpgradeCost == null)
            {
                return 0;
            }

            if (_playerScenes.sceneUpgradeCost.TryGetValue(sceneId, out var sceneUpgradeCost) &&
                sceneUpgradeCost.currencyCosts.TryGetValue(currencyId, out var currencyCost))
            {
                return currencyCost.buildingCosts.Sum(x => x.Value);
            }

            return 0;
        }

        #endregion
    }
}
