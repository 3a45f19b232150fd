/*
 * Tracks consumable stock in each room, production and patient pickup totals saved in the scene's
 * CurRoomData, trash spawn slots per region, and upgrade ratios built from furniture levels for
 * rooms, regions and scenes. Init must run first: it fetches SceneModel, then Start loads
 * CurRoomData keyed by the current scene id and clears the in-memory stock, and later calls rely
 * on both. Stock changes go through ChangeProductNum, which clamps the count between zero and a
 * bed-based cap, records totals, and fills and emits the shared RoomItemChangeEvent. Trash slots
 * come from a region's "IdlePoints" children, are handed to staff by nearest distance and are
 * reopened by CleanTrash.
 */
using System;
using System.Collections.Generic;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Peldatia.Game
{
    public class RoomModel : Model
    {
        private SceneModel _sceneModel;
        public CurRoomData curRoomData;
        /// <summary>
        /// In-memory stock per room id, not saved; Start clears it, and entries come back lazily
        /// when a room is first looked up with a nonzero item id or pre-added.
        /// </summary>
        private Dictionary<uint, RoomItem> _roomItems = new Dictionary<uint, RoomItem>();
        private Dictionary<uint, Dictionary<uint, int>> _roomPreItems = new Dictionary<uint, Dictionary<uint, int>>();
        /// <summary>
        /// Trash spawn slots per region id. Every region key here is ticked by CreatTrashTick, so
        /// it also needs entries in trashTimer and trashCheckTime, or the lookup there throws
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<uint, List<TrashContainer>> trashDict = new Dictionary<uint, List<TrashContainer>>();
        /// <summary>
        /// Spawn interval per region, taken from the region's rubbishTime and measured in the same
        /// units as the dt passed to CreatTrashTick.
        /// </summary>
        public Dictionary<uint, float> trashCheckTime = new Dictionary<uint, float>();
        /// <summary>
        /// Time gathered per region since its last trash spawn; reset to 0 when an event fires.
        /// </summary>
        public Dictionary<uint, float> trashTimer = new Dictionary<uint, float>();
        public uint lastRoomId;
        public uint lastRegionId;
        public int lastFurIndex;
        
        public RoomModel(GamePlayer player) : base(player)
        {

        }

        public override void Init()
        {
            base.Init();
            // Start reads _sceneModel straight away, so this lookup has to come before it.
            _sceneModel =player.GetModel(typeof(SceneModel)) as SceneModel;
            Start();
            GlobalAdaptor.Instance.monoAdaptor.update += RoomModelUpdate;
            EventEmitter.Register(typeof(RoomStateChangeEvent), OnRoomChange);
        }

        public void Start()
        {
            //根据场景id存取数数据，保存和之前逻辑的一致，并且新的数据和以前的数据无法兼容
            curRoomData = player.playerID.GetData<CurRoomData>((int)_sceneModel.CurSceneData.sceneId);
            _roomItems.Clear();
        }

        private void OnRoomChange(Event e)
        {
            var stateEvent = e as RoomStateChangeEvent;
            var state = stateEvent.state;
        }
        /// <summary>
        /// Creates a RoomItem for the room on first access. An existing entry keeps its own itemId
        /// whatever is passed in, so the count returned belongs to the room's one stocked item. An
        /// itemId of 0 returns 0 and creates nothing.
        /// </summary>
        public int GetRoomItemNum(uint roomId, uint itemId)
        {
            if (itemId == 0)
            {
                return 0;
            }

            if (!_roomItems.ContainsKey(roomId))
            {
                _roomItems.Add(roomId, new RoomItem(itemId));
            }
            return _roomItems[roomId].count;
        }

        /// <summary>
        /// The item id comes from the room's existing entry, so a room with no entry yields 0 here
        /// before any entry is created.
        /// </summary>
        public int GetRoomPreItemNum(uint roomId)
        {
            uint itemId = GetRoomItemId(roomId);
            if (itemId == 0)
            {
                return 0;
            }

            if (!_roomItems.ContainsKey(roomId))
            {
                _roomItems.Add(roomId, new RoomItem(itemId));
            }
            return _roomItems[roomId].preCount;
        }

        /// <summary>
        /// Unlike GetRoomItemNum, this never creates an entry; an unknown room reads as 0.
        /// </summary>
        public int GetRoomAllItem(uint roomId)
        {
            if (!_roomItems.ContainsKey(roomId))
            {
                return 0;
            }
            return _roomItems[roomId].count;
        }

        public uint GetRoomItemId(uint roomId)
        {
            if (!_roomItems.ContainsKey(roomId))
            {
                return 0;
            }
            return _roomItems[roomId].itemId;
        }

        /// <summary>
        /// consumablesAmount picks the cap. A value of 2 uses beds across the top-level region that
        /// holds the room: every bed in the scene if that region is Public, otherwise its bed count
        /// among open regions, or 0 if it is not listed. Any other value uses beds in the room's
        /// own room container. Example: value 2, a private region with 6 beds open, gives a cap of
        /// 6.
        /// </summary>
        public int GetRoomItemMax(uint roomId)
        {
            int consumablesAmount = _sceneModel.GetRoomData(roomId).RoomConfig().consumablesAmount;

            long max = 0;
            {
                 //获取房间所属的区域
                uint regionId = consumablesAmount == 2
                    ? RoomBelongsToRegion(roomId)
                    : tRegion.GetRoomContainerByRoomId(roomId).id;
                if (consumablesAmount == 2)
                {
                    if (Table<tRegion>.FindItemByID(regionId).region == RegionFunc.Public)
                    {
                        max = _sceneModel.GetBedCount();
                    }
                    else
                    {
                        if (_sceneModel.GetBedCountInOpenRegions().TryGetValue(regionId, out var bedCount))
                        {
                            max = bedCount;
                        }
                    }
                }
                else
                {
                    max = _sceneModel.GetBedCountInRoomContainer(regionId);
                }
            }
            // The bed total is held as a long and narrowed to int here.
            return (int)max;
        }
        
        
        /// <summary>
        /// GetRoomItemNum runs first so the room's entry exists before it is indexed. The stock is
        /// clamped to zero first and then to the cap: count 5 with change -8 gives -3, then 0;
        /// count 9 with change +4 and cap 10 gives 13, then 10. The totals below still use the full
        /// change, not the clamped difference.
        /// </summary>
        public void ChangeProductNum(uint roomId, uint itemId, bool isPatientGet, int change)
        {
            int oldCount = GetRoomItemNum(roomId, itemId);
            // The event object is shared, so each call overwrites its fields and emits it only at
            // the end.
            EventCollection.RoomItemChangeEvent.oldCount = oldCount;
            _roomItems[roomId].count += change;
            _roomItems[roomId].count = Mathf.Max(_roomItems[roomId].count, 0);
            _roomItems[roomId].count = Mathf.Min(_roomItems[roomId].count, GetRoomItemMax(roomId));
            // Only gains go into the per-room production totals, filed under the item's type.
            if (change > 0)
            {
                tItem item = Table<tItem>.FindItemByID(itemId);
                AddRoomProductNum(roomId, item.itemType, change);
            }

            // Pickups arrive as a negative change, so subtracting it makes the total grow: a
            // change of -3 adds 3 under the room's consumablesType, and the data is saved at once.
            if (isPatientGet)
            {
                tRoom roomItemData = Table<tRoom>.FindItemByID(roomId);
                if (!curRoomData.roomItemCount.ContainsKey(roomItemData.consumablesType))
                {
                    curRoomData.roomItemCount.Add(roomItemData.consumablesType, 0);
                }
                curRoomData.roomItemCount[roomItemData.consumablesType] -= change;
                curRoomData.SaveData(false);
            }
            
            EventCollection.RoomItemChangeEvent.curCount = _roomItems[roomId].count;
            EventCollection.RoomItemChangeEvent.roomId = roomId;
            EventCollection.RoomItemChangeEvent.isPatientGet = isPatientGet;
            // The cap is worked out again so listeners get the current bed-based value.
            EventCollection.RoomItemChangeEvent.max = GetRoomItemMax(roomId);
            EventEmitter.Emit(EventCollection.RoomItemChangeEvent);
        }
        
        /// <summary>
        /// Creates both dictionary levels on demand before adding, so the first record for a room
        /// or type starts from 0.
        /// </summary>
        private void AddRoomProductNum(uint roomId, EnumDefine.ItemType itemId, int count)
        {
            if (!curRoomData.roomItemCountDict.ContainsKey(roomId))
            {
                curRoomData.roomItemCountDict.Add(roomId, new Dictionary<EnumDefine.ItemType, long>());
            }

            if (!curRoomData.roomItemCountDict[roomId].ContainsKey(itemId))
            {
                curRoomData.roomItemCountDict[roomId].Add(itemId, 0);
            }
            curRoomData.roomItemCountDict[roomId][itemId] += count;
        }

        /// <summary>
        /// Adds the recorded totals for one item type over every room whose table roomtype matches;
        /// rooms without that type add nothing.
        /// </summary>
        public long GetTypeRoomProductRecordNum(eRoomType roomType, EnumDefine.ItemType itemId)
        {
            long amount = 0;
            foreach (var data in curRoomData.roomItemCountDict)
            {
                if (Table<tRoom>.FindItemByID(data.Key).roomtype == roomType &&
                    curRoomData.roomItemCountDict[data.Key].ContainsKey(itemId))
                {
                    amount += curRoomData.roomItemCountDict[data.Key][itemId];
                }
            }
            return amount;
        }
        

        /// <summary>
        /// Compares the stock with the cap for equality. A room with no entry reads as 0, so it
        /// counts as full when its cap is also 0.
        /// </summary>
        public bool IsMaxVolumn(uint roomId)
        {
            if (GetRoomAllItem(roomId) == GetRoomItemMax(roomId))
            {
                return true;
            }

            return false;
        }
        


        /// <summary>
        /// Takes at most max units: with 7 in stock and max 5 it removes 5 and returns (itemId, 5).
        /// The negative change goes through ChangeProductNum, so events and patient totals behave
        /// as for any other removal. A room with no stock entry returns (0, 0).
        /// </summary>
        public (uint itemId, int amount) PullRoomItem(uint roomId, bool isPatientGet, int max)
        {
            uint itemId = GetRoomItemId(roomId);
            if (itemId == 0)
            {
                return (0,0);
            }

            int count = GetRoomItemNum(roomId, itemId);
            count = Mathf.Min(count, max);
            ChangeProductNum(roomId, itemId, isPatientGet, -count);
            return (itemId, count);
        }

        /// <summary>
        /// Adds to preCount only; count is left alone and no event is sent. A room that already has
        /// an entry keeps its own itemId.
        /// </summary>
        public void PreAddRoomItem(uint roomId, uint itemId, int count)
        {
            if (!_roomItems.ContainsKey(roomId))
            {
                _roomItems.Add(roomId, new RoomItem(itemId));
            }

            _roomItems[roomId].preCount += count;
        }

        /// <summary>
        /// Every room whose stocked item has the given type is gathered in a first pass. Each one
        /// is then cleared, and an event with curCount 0 and its current cap is sent.
        /// </summary>
        public void ResetRoomItemByItemType(EnumDefine.ItemType itemType)
        {
            List<uint> preRemoveRoom = new List<uint>();
            foreach (var item in _roomItems)
            {
                if (Table<tItem>.FindItemByID(item.Value.itemId).itemType == itemType)
                {
                    preRemoveRoom.Add(item.Key);
                }
            }

            if (preRemoveRoom.Count <= 0)
            { 
                return;
            }

            foreach (var roomId in preRemoveRoom)
            {
                _roomItems[roomId].Clear();
                EventCollection.RoomItemChangeEvent.curCount = 0;
                EventCollection.RoomItemChangeEvent.roomId = roomId;
                EventCollection.RoomItemChangeEvent.isPatientGet = false;
                EventCollection.RoomItemChangeEvent.max = GetRoomItemMax(roomId);
                EventEmitter.Emit(EventCollection.RoomItemChangeEvent);
            }
        }

        /// <summary>
        /// Returns the patient pickup total for a consumables type, or 0 if none has been recorded.
        /// </summary>
        public int GetItemSubByType(EnumDefine.ItemType type)
        {
            return curRoomData.roomItemCount.GetValueOrDefault(type);
        }

        /// <summary>
        /// Only regions with a positive rubbishTime get a timer. TryAdd keeps values that are
        /// already there, so calling this again does not reset running timers.
        /// </summary>
        public void InitTrashTimer()
        {
            foreach (var region in Table<tRegion>.TableValues)
            {
                if (region.rubbishTime > 0)
                {
                    trashCheckTime.TryAdd(region.id, region.rubbishTime);
                    trashTimer.TryAdd(region.id, (float)0);
                }
            }
        }

        /// <summary>
        /// Appends slots, so calling it twice with the same points gives duplicate slots. The
        /// region key is created even when the list is empty.
        /// </summary>
        public void AddTrashPosition(uint regionId, List<Vector3> pos)
        {
            if (!trashDict.ContainsKey(regionId))
            {
                trashDict.Add(regionId, new List<TrashContainer>());
            }
            
            foreach (var vector3 in pos)
            {
                TrashContainer tc = new TrashContainer(vector3);
                trashDict[regionId].Add(tc);
            }
        }

        /// <summary>
        /// Ignores any entity that is not a region or room. It reads the world position of each
        /// direct child of "IdlePoints"; with no children, the region still gets an empty slot
        /// list.
        /// </summary>
        public void AddTrashPositionByEntity(uint regionId, Entity entity)
        {
            if (!(entity is EntityRegion) && !(entity is EntityRoom))
            {
                return;
            }

            var pointsTf = entity.GameObject.FindByType<Transform>("IdlePoints");
            List<Vector3> vector3s = new List<Vector3>();
            for (int i = 0; i < pointsTf.childCount; i++)
            {
                vector3s.Add(pointsTf.GetChild(i).position);
            }
            
            AddTrashPosition(regionId, vector3s);
        }


        /// <summary>
        /// Picks the nearest slot that holds trash and is not yet claimed. A minDistance of 0
        /// stands for "nothing found yet". For distances 4, 2 and 7 it picks 2. If nothing
        /// qualifies, the staff member's trashContainer is left unchanged.
        /// </summary>
        public void SetTrashWaitClean(EntityStaff staff)
        {
            float minDistance = 0;
            TrashContainer target = null;
            foreach (var keyValuePair in trashDict)
            {
                foreach (var trashInfo in keyValuePair.Value)
                {
                    //清扫是否已经被叫走了
                    if (trashInfo.trash == null || trashInfo.inUse)
                    {
                        continue;
                    }
                    float d = Vector3.Distance(staff.GameObject.transform.position, trashInfo.pos);
                    if (d < minDistance || minDistance == 0)
                    {
                        minDistance = d;
                        target = trashInfo;
                    }
                }
            }

            if (target != null)
            {
                // Marking the slot inUse keeps other staff from picking it; CleanTrash clears the
                // flag.
                target.inUse = true;
                staff.trashContainer = target;
            }
        }

        /// <summary>
        /// Returns a random empty slot in the region, looking only at trash and not at inUse. It
        /// returns null for an unknown region or when every slot is filled. Random.Range with int
        /// arguments excludes its upper bound, so the index stays in range.
        /// </summary>
        public TrashContainer GetNullTrashContainer(uint regionId)
        {
            if (!trashDict.ContainsKey(regionId))
            {
                return null;
            }
            List<TrashContainer> trashContainers = new List<TrashContainer>();
            
            foreach (var trashInfo in trashDict[regionId])
            {
                if (trashInfo.trash == null)
                {
                    trashContainers.Add(trashInfo);
                }
            }

            if (trashContainers.Count == 0)
            {
                return null;
            }
            
            return trashContainers[Random.Range(0, trashContainers.Count)];
        }


        /// <summary>
        /// The tick that fires adds no dt. With an interval of 5 and dt 1, the timer reads 1 to 5
        /// after five ticks, and the sixth tick sees 5 &gt;= 5, resets it to 0 and emits
        /// CreateTrashEvent for the region.
        /// </summary>
        private void CreatTrashTick(float dt)
        {
            foreach (var value in trashDict)
            {
                var regionId = value.Key;
                if (trashTimer[regionId] >= trashCheckTime[regionId])
                {
                    trashTimer[regionId] = 0;
                    EventCollection.CreateTrashEvent.regionId = regionId;
                    EventEmitter.Emit(EventCollection.CreateTrashEvent);
                }
                else
                {
                    trashTimer[regionId] += dt;
                }
            }
        }

        /// <summary>
        /// Searches only region containers in the current scene data. Each child is either a room
        /// container that lists rooms, or a region that lists room container ids. It returns the
        /// top region id on the first match, or 0 when the room is not found.
        /// </summary>
        private uint RoomBelongsToRegion(uint roomId)
        {
            foreach (var region in _sceneModel.CurSceneData.regions)
            {
                var partentId = region.Key;
                if (region.Value.RegionConfig().level == RegionType.RegionContainer)//区域大厅
                {
                    foreach (var regionChidId in region.Value.RegionConfig().room_list)  
                    {
                        var childRegion = Table<tRegion>.FindItemByID(regionChidId);
                        if (childRegion.level == RegionType.RoomContainer)//房间大厅
                        {
                            foreach (var rId in childRegion.room_list)
                            {
                                if (rId == roomId)
                                {
                                    return partentId;
                                }
                            }
                        }
                        else
                        {
                            foreach (var roomContainerId in childRegion.room_list)
                            {
                                var roomContainer = Table<tRegion>.FindItemByID(roomContainerId);
                                foreach (var rId in roomContainer.room_list)
                                {
                                    if (rId == roomId)
                                    {
                                        return partentId;
                                    }
                                }
                            }
                        }
                    }
                    
                }
            }

            return 0;
        }

        private void RoomModelUpdate(MonoAdaptor monoAdaptor) {
        }

        /// <summary>
        /// Adds up the level of each piece of furniture in the room's scene data. It returns 0 when
        /// the room or its furniture list is missing.
        /// </summary>
        private int GerAllFurLvInRoom(uint roomId)
        {
            long lv = 0;
            var room = _sceneModel.GetRoomData(roomId);
            if (room == null)
            {
                return 0;
            }

            if (room.listFurData == null)
            {
                return 0;
            }
            foreach (var fur in room.listFurData)
            {
                lv += fur.Value.level;
            }

            return (int)lv;
        }

        /// <summary>
        /// Sums, per configured furniture entry, the maximum level for the current scene; the first
        /// element of each entry is the furniture id.
        /// </summary>
        private int GetRoomMaxLv(uint roomId)
        {
            long max = 0;
            var room = Table<tRoom>.FindItemByID(roomId);
            if (room.GetFurList == null || room.GetFurList.Length == 0)
            {
                return 0;
            }
            foreach (var temp in room.GetFurList)
            {
                var id = (uint)temp[0];
                max += tFurniture.GetFurMaxLevel(id, _sceneModel.CurSceneData.sceneId);
            }

            return (int)max;
        }

        /// <summary>
        /// The ratio of current to maximum level: 6 of 12 gives 0.5. Float division by a maximum of
        /// 0 gives NaN or Infinity instead of throwing.
        /// </summary>
        public float RoomUpgradeValue(uint roomId)
        {
            var curLv = GerAllFurLvInRoom(roomId);
            var max = GetRoomMaxLv(roomId);
            return (float)curLv / (float)max;
        }

        /// <summary>
        /// value is a percentage: 50 counts rooms at or above a ratio of 0.5. Only rooms in room
        /// containers of the current scene data are looked at.
        /// </summary>
        public long GetRoomTypeCountInUpgradeValue(eRoomType roomType, float value)
        {
            long count = 0;
            foreach (var region in _sceneModel.CurSceneData.regions)
            {
                if (region.Value.RegionConfig().level == RegionType.RoomContainer)//房间大厅
                {
                    foreach (var room in region.Value.rooms)
                    {
                        var id = room.Key;
                        if (room.Value.RoomConfig().roomtype == roomType)
                        {
                            var curLv = GerAllFurLvInRoom(id);
                            var max = GetRoomMaxLv(id);
                            var r = (float)curLv / (float)max;
                            if (r >= value/100)
                            {
                                count++;
                            }
                        }
                    }
                }
            }

            return count;
        }
        /// <summary>
        /// Pools the levels of every room container in the whole region table rather than averaging
        /// room ratios. Rooms at 2/4 and 6/6 give 8/10 = 0.8, not 0.75.
        /// </summary>
        public float GetAllRoomUpgradeValue()
        {
            float cur = 0;
            float max = 0;

            foreach (var region in Table<tRegion>.TableValues)
            {
                if (region.level == RegionType.RoomContainer)//房间大厅
                {
                    foreach (var roomId in region.room_list)  
                    {
                        cur += GerAllFurLvInRoom(roomId);
                        max += GetRoomMaxLv(roomId);
                    }
                }
            }
            
            return cur / max;
        }
        /// <summary>
        /// The rooms come from the statistics list that tRoom gives for the current scene.
        /// </summary>
        public float GetServiceRoomUpgradeValue()
        {
            uint[] serviceRoomIds = tRoom.GetStatisticsRooms(_sceneModel.CurSceneData.sceneId);
            float cur = 0;
            float max = 0;

            foreach (var roomId in serviceRoomIds)
            {
                cur += GerAllFurLvInRoom(roomId);
                max += GetRoomMaxLv(roomId);
            }
            
            return cur / max;
        }

        /// <summary>
        /// Region containers are walked two levels down, as in RoomBelongsToRegion. A region at any
        /// other level treats its room_list as room ids directly. The levels are pooled as cur /
        /// max.
        /// </summary>
        public float GetRegionUpgradeValue(uint regionId)
        {
            var region = Table<tRegion>.FindItemByID(regionId);
            float cur = 0;
            float max = 0;
            if (region.level == RegionType.RegionContainer)//区域大厅
            {
                foreach (var childRegionId in region.room_list)
                {
                    var childRegion = Table<tRegion>.FindItemByID(childRegionId);
                    if (childRegion.level == RegionType.RoomContainer)//房间大厅
                    {
                        foreach (var roomId in childRegion.room_list)  
                        {
                            cur += GerAllFurLvInRoom(roomId);
                            max += GetRoomMaxLv(roomId);
                        }
                    }
                    else
                    {
                        foreach (var roomContainerId in childRegion.room_list)
                        {
                            var roomContainer = Table<tRegion>.FindItemByID(roomContainerId);
                            foreach (var roomId in roomContainer.room_list)
                            {
                                cur += GerAllFurLvInRoom(roomId);
                                max += GetRoomMaxLv(roomId);
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (var roomId in Table<tRegion>.FindItemByID(regionId).room_list)  
                {
                    cur += GerAllFurLvInRoom(roomId);
                    max += GetRoomMaxLv(roomId);
                }
            }
            return cur / max;
        }

        /// <summary>
        /// Counts room containers of the given sub-type whose pooled ratio reaches value percent.
        /// </summary>
        public long GetRoomContainerTypeCountInUpgradeValue(SubRegionFunc type, float value)
        {
            long count = 0;
            foreach (var region in _sceneModel.CurSceneData.regions)
            {
                if (region.Value.RegionConfig().level == RegionType.RoomContainer &&  region.Value.RegionConfig().type == type)//房间大厅
                {
                    var r = GetRegionUpgradeValue(region.Key);
                    if (r >= value/100)
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// An unweighted mean of the region ratios: regions at 0.5 and 1.0 give 0.75. An empty
        /// region_list divides 0 by 0.
        /// </summary>
        public float GetSceneUpgradeValue(uint sceneId)
        {
            var scene = Table<tScene>.FindItemByID(sceneId);

            float regionValue = 0;
            int jzCount = 0;
            foreach (var regionId in scene.region_list)
            {
                regionValue += GetRegionUpgradeValue(regionId);
                jzCount += 1;
            }
            
            return regionValue / jzCount;
        }

        /// <summary>
        /// Counts only regions and rooms whose configured start state is not Open, and treats them
        /// as unlocked once their runtime state is Open. For example, 1 of 3 lockable regions and 2
        /// of 5 lockable rooms open gives 3/8 = 0.375.
        /// </summary>
        public float RoomAndRegionUnlockProgressInScene(uint sceneId)
        {
            long unlockRoomCount = 0;
            long maxRoomCount = 0;
            long unlockRegionCount = 0;
            long maxRegionCount = 0;

            void AddRegionCount(tRegion regionCfg)
            {
                if (regionCfg.start != BuildStates.Open)
                {
                    var region = _sceneModel.GetRegionData(regionCfg.id);
                    if (region != null &&region.state == BuildStates.Open)
                    {
                        unlockRegionCount++;
                    }
                    maxRegionCount++;
                }
            }

            void AddRoomCount(tRegion roomContainerCfg)
            {
                // Rooms are counted only under room-container children of the top-level regions.
                if (roomContainerCfg.level != RegionType.RoomContainer)
                {
                    return;
                }
                foreach (var roomId in roomContainerCfg.room_list)
                {
                    var roomCfg = Table<tRoom>.FindItemByID(roomId);
                    if (roomCfg.start != BuildStates.Open)
                    {
                        var room = _sceneModel.GetRoomData(roomId);
                        if (room != null && room.state == BuildStates.Open)
                        {
                            unlockRoomCount++;
                        }
                        maxRoomCount++;
                    }
                }
            }
            
            var sceneCfg = Table<tScene>.FindItemByID(sceneId);
            foreach (var regionId in sceneCfg.region_list)
            {//区域
                var bigRegion = Table<tRegion>.FindItemByID(regionId);
                AddRegionCount(bigRegion);
                if (bigRegion.level != RegionType.RegionContainer)
                {
                    // Logs a region that is not a region container and still goes on counting it.
                    ULogger.DbgWithColor(2, Color.red, $"场景{sceneId}配置了不是大区域的的区域配置{regionId}");
                }
                foreach (var regionChildId in bigRegion.room_list)
                {//区域大厅或者房间大厅
                    var smallRegion = Table<tRegion>.FindItemByID(regionChildId);
                    AddRegionCount(smallRegion);
                    AddRoomCount(smallRegion);//如果子区域是房间大厅，把房间的数量添加上
                }
            }
            
            return (float)(unlockRoomCount + unlockRegionCount) / (float)(maxRoomCount + maxRegionCount);
        }

        /// <summary>
        /// Saves right after the increment, so listeners of CureEvent see a stored count.
        /// </summary>
        public void AddCureCount()
        {
            curRoomData.cureCount++;
            curRoomData.SaveData(false);
            EventEmitter.Emit(EventCollection.CureEvent);
        }

        public long GetCureCount()
        {
            return curRoomData.cureCount;
        }
    }
    
    /// <summary>
    /// One trash spawn slot. A non-null trash means the slot is filled, and inUse means a staff
    /// member has claimed it.
    /// </summary>
    public class TrashContainer
    {
        public Vector3 pos;
        public bool inUse;
        public Entity trash;

        public TrashContainer(Vector3 pos)
        {
            this.pos = pos;
            this.inUse = false;
        }

        /// <summary>
        /// Moves the trash entity onto the slot's position.
        /// </summary>
        public void AddTrash(Entity entityTrash)
        {
            trash = entityTrash;
            trash.GameObject.transform.position = this.pos;
        }

        /// <summary>
        /// Frees the entity and reopens the slot both for spawning and for staff claims; trash must
        /// be set before this is called.
        /// </summary>
        public void CleanTrash()
        {
            trash.Free();
            trash = null;
            inUse = false;
        }
    }
}
