/*
 * Keeps staff counts for the current scene and manager ownership for the player, together with the
 * table rows each staff type is built from. Start, called by Init, must run before the other
 * methods: it loads both saved data objects for the scene model's current scene and builds
 * BaseStaffConfig, hiring starting staff on a first visit. Hiring and firing change
 * CurSceneStaffData.staffs, save it and announce the change through shared event objects in
 * EventCollection. Firing takes two steps: FireStaff only emits, and RealFire does the decrement.
 * Query methods combine the saved counts with table limits, costs and room states from the scene
 * model, and the manager methods turn owned managers into income and offline-time bonuses.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Numerics;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    public class StaffModel : Model
    {
        /// <summary>
        /// Saved counts for the scene that was current when Start ran, loaded with the scene id as
        /// key; it is reloaded only when Start runs again.
        /// </summary>
        public StaffData CurSceneStaffData { get; private set; }
        
        // 管理者的数据缓存
        public PlayerStaffData PlayerStaffData { get; private set; }
        
        /// <summary>
        /// Maps each character type to its first matching tCharacterType row and the tStaff row in
        /// force for this scene; rebuilt on every Start.
        /// </summary>
        public Dictionary<eCharacterType, (tCharacterType, tStaff)> BaseStaffConfig { get; private set; } = new(8);
        /// <summary>
        /// Per-building counts read by GetNumInBuilding; Start clears it.
        /// </summary>
        public Dictionary<uint, int> numInBuilding = new Dictionary<uint, int>();
        public StaffModel(GamePlayer player) : base(player)
        {
        }

        public override void Init()
        {
            base.Init();
            Start();
        }

        public void Start()
        {
            numInBuilding.Clear();
            
            SceneModel sceneModel = player.GetModel(typeof(SceneModel)) as SceneModel;
            CurSceneStaffData = player.playerID.GetData<StaffData>((int) sceneModel.CurSceneData.sceneId);
            // Manager data is always loaded with key 0 rather than the scene id, so the same data
            // is used whatever scene is current.
            PlayerStaffData = player.playerID.GetData<PlayerStaffData>(0);
            
            // Rows tagged with the current scene id take priority; rows with scene 0 only fill in
            // types that the scene does not define.
            var staffByScene =Table<tStaff>.FinItemsByMatch("scene", sceneModel.CurSceneData.sceneId);
            var staffByPlayer = Table<tStaff>.FinItemsByMatch("scene", 0L);
            BaseStaffConfig = new Dictionary<eCharacterType, (tCharacterType, tStaff)>(8);

            for (int i = 0; i < staffByScene.Length; i++)
            {
                // Add throws if two rows for this scene share a type, and the [0] index needs at
                // least one tCharacterType row of that type.
                BaseStaffConfig.Add(staffByScene[i].type, (Table<tCharacterType>.FinItemsByMatch("type", (long)staffByScene[i].type)[0], staffByScene[i]));
            }

            for (int i = 0; i < staffByPlayer.Length; i++)
            {
                if (!BaseStaffConfig.ContainsKey(staffByPlayer[i].type))
                {
                    BaseStaffConfig.Add(staffByPlayer[i].type, (Table<tCharacterType>.FinItemsByMatch("type", (long)staffByPlayer[i].type)[0], staffByPlayer[i]));
                }
            }
            
            // On a first visit each non-dummy type is hired startAmount times through HireStaff,
            // so the limit caps the start and one event fires per hire. For example, startAmount 3
            // with limit 2 leaves 2 staff and emits 2 events.
            if (sceneModel.CurSceneData.firstTimeEnter)
            {
                foreach (var staff in BaseStaffConfig)
                {
                    if (staff.Value.Item1.dummy != 1)
                        for (int i = 0; i < staff.Value.Item2.startAmount; i++)
                        {
                            HireStaff(staff.Value.Item1.id);
                        }
                }
            }
        }

        public long GetStaffLimit(eCharacterType eCharacterType)
        {
            // The indexer throws for a type that has no BaseStaffConfig entry.
            return BaseStaffConfig[eCharacterType].Item2.limit;
        }
        
        public long[] GetHireCost(eCharacterType eCharacterType)
        {
            // While no nurse is hired, a two-element array is returned with the second cost set to
            // 0. For example, in_cost {500, 20} gives {500, 0} for the first nurse and {500, 20}
            // after that.
            if (eCharacterType==eCharacterType.Nurse)
            {
                if (!CurSceneStaffData.staffs.ContainsKey(eCharacterType) || CurSceneStaffData.staffs[eCharacterType] == 0)
                {
                    return new long[] {BaseStaffConfig[eCharacterType].Item2.in_cost[0], 0};
                }
            }
            // This is the row's own array, so a caller that writes into it changes the config.
            return BaseStaffConfig[eCharacterType].Item2.in_cost;
        }

        public void HireStaff(uint charaterTypeId)
        {
            // The id is a tCharacterType id, but counts are kept per type, so every id of one type
            // shares a single counter.
            var staffType = Table<tCharacterType>.FindItemByID(charaterTypeId).type;
            if (!CurSceneStaffData.staffs.ContainsKey(staffType))
            {
                CurSceneStaffData.staffs.Add(staffType,0);
            }
            // At the limit the call returns quietly, with no save and no event.
            if (CurSceneStaffData.staffs[staffType] >= BaseStaffConfig[staffType].Item2.limit)
                return;
            CurSceneStaffData.staffs[staffType]++;
            CurSceneStaffData.SaveData(false);
            // The event object is shared, so its fields are set afresh before each emit.
            EventCollection.StaffHireEvent.npcId = charaterTypeId;
            EventCollection.StaffHireEvent.num = 1;
            EventEmitter.Emit(EventCollection.StaffHireEvent);
        }
        //批量雇佣
        public void HireStaffs(eCharacterType characterType, int num)
        {
            // The first tCharacterType row of the type supplies the event's npcId. The count grows
            // by num in one step, with a single save and a single event that carries num.
            var datas = Table<tCharacterType>.FinItemsByMatch("type", (long)characterType);
            uint charaterTypeId = datas[0].id;
            var staffType = characterType;
            if (!CurSceneStaffData.staffs.ContainsKey(staffType))
            {
                CurSceneStaffData.staffs.Add(staffType,0);
            }
            CurSceneStaffData.staffs[staffType] += num;
            CurSceneStaffData.SaveData(false);
            EventCollection.StaffHireEvent.npcId = charaterTypeId;
            EventCollection.StaffHireEvent.num = num;
            EventEmitter.Emit(EventCollection.StaffHireEvent);
        }
        
        public void FireStaff(uint npcId)
        {
            var staffType = Table<tCharacterType>.FindItemByID(npcId).type;
            // The type must already have an entry in staffs. Nothing changes here; the decrement
            // happens in RealFire.
            if (CurSceneStaffData.staffs[staffType] <= 0)
                return;
            EventCollection.StaffFireEvent.npcId=npcId;
            EventEmitter.Emit(EventCollection.StaffFireEvent);
        }

        public void RealFire(uint npcId)
        {
            var staffType = Table<tCharacterType>.FindItemByID(npcId).type;
            // Decrements and saves. When the count reaches 0 or below, a warning event reports the
            // now-empty type.
            CurSceneStaffData.staffs[staffType]--;
            CurSceneStaffData.SaveData(false);
            if (CurSceneStaffData.staffs[staffType] <= 0)
            {
                EventCollection.StaffWarningEvent.staffType = staffType;
                EventEmitter.Emit(EventCollection.StaffWarningEvent);
            }
        }

        /// <summary>
        /// FireStaff's event is handled at once (StaffController calls RealFire), so the count falls
        /// inside this loop and FireStaff stops firing at 0.
        /// </summary>
        public void FireStaffs(eCharacterType type, int num)
        {
            // A type with no entry is skipped without any event.
            if (CurSceneStaffData.staffs.ContainsKey(type))
            {
                var datas = Table<tCharacterType>.FinItemsByMatch("type", (long)type)[0];
                for (int i = 0; i < num; i++)
                    FireStaff(datas.id);
            }
        }

        public int GetStaffNum(eCharacterType npc)
        {
            // A missing dictionary and a missing type both count as 0.
            if (CurSceneStaffData.staffs == null || !CurSceneStaffData.staffs.ContainsKey(npc))
            {
                return 0;
            }
            return CurSceneStaffData.staffs[npc];
        }

        public int GetAllStaffNum()
        {
            if (CurSceneStaffData.staffs == null)
            {
                return 0;
            }
            return CurSceneStaffData.staffs.Values.Sum();
        }
        
        public int GetAllDummyCount()
        {
            var allCount = 0;
            foreach (var staff in BaseStaffConfig)
            {
                if (staff.Value.Item1.dummy == 1)
                {
                    // Dummy types are counted from live entities, not from the saved counts.
                    allCount += EntityManager.GetEntityStaffCount(staff.Key);
                }
            }
            return allCount;
        }

        public Dictionary<eCharacterType, int> GetStaffs()
        {
            // Returns the saved dictionary itself, so a caller's changes alter CurSceneStaffData
            // without a save.
            return CurSceneStaffData.staffs;
        }
        
        public int GetAllStaffLimit()
        {
            var allCount = 0;
            var sceneModel = GamePlayer.GetModel<SceneModel>();
            foreach (var staff in BaseStaffConfig)
            {
                // Only types whose room exists and is Open add their limit. For example, limits 2
                // and 3 with only the first room open give 2.
                var roomId = staff.Value.Item2.room;
                var roomData = sceneModel.GetRoomData(roomId);
                if (roomData == null || roomData.state != BuildStates.Open)
                    continue;
                allCount += staff.Value.Item2.limit;
            }
            return allCount;
        }

        public uint[] GetUnLockedStaffTypes()
        {
            SceneModel sceneModel = player.GetModel(typeof(SceneModel)) as SceneModel;
            var roomList = new List<uint>();
            foreach (var staff in BaseStaffConfig)
            {
                var roomId = staff.Value.Item2.room;
                var roomData = sceneModel.GetRoomData(roomId);
                if (roomData == null || roomData.state != BuildStates.Open)
                    continue;
                // Collects the tStaff row id of each type whose room is open.
                roomList.Add(staff.Value.Item2.id);
            }
            return roomList.ToArray();
        }
        
        public long GetStaffInCome()
        {
            long m = 0;
            foreach (var staff in BaseStaffConfig)
            {
                if (CurSceneStaffData.staffs.ContainsKey(staff.Key))
                    m += staff.Value.Item2.cost[1] * CurSceneStaffData.staffs[staff.Key];
            }
            return m;
        }

        public long GetTypeStaffInCome(eCharacterType type)
        {
            long m=0;
            // A type with no count entry yields 0.
            if (CurSceneStaffData.staffs.ContainsKey(type))
                m = BaseStaffConfig[type].Item2.cost[1] * CurSceneStaffData.staffs[type];
            return m;
        }
        
        public int GetNumInBuilding(uint buildingId)
        {
            // TryGetValue leaves n at 0 for an unknown building.
            numInBuilding.TryGetValue(buildingId, out var n);
            return n;
        }

        public bool HasStaffNull(uint curSceneId)
        {
            var sceneModel = GamePlayer.GetModel<SceneModel>();
            // Scans the whole tStaff table rather than BaseStaffConfig, taking rows for scene 0
            // and for the given scene.
            foreach (var staff in Table<tStaff>.TableValues)
            {
                if(staff.scene!=0 && staff.scene!= curSceneId)
                    continue;
                var roomData = sceneModel.GetRoomData(staff.room);
                if (roomData == null || roomData.state != BuildStates.Open)
                    continue;
                var num = GetStaffNum(staff.type);
                // Returns true at the first type with an open room and no staff.
                if (num <= 0)
                    return true;
            }
            return false;
        }

        public void AddStaffServiceTimes(eCharacterType type, long times)
        {
            // Starts the total at times or adds to it, and saves on every call.
            if (CurSceneStaffData.staffServiceTimes.ContainsKey(type))
            {
                CurSceneStaffData.staffServiceTimes[type]+= times;
            }
            else
            {
                CurSceneStaffData.staffServiceTimes.Add(type, times);
            }
            CurSceneStaffData.SaveData(false);
        }

        public long GetStaffServiceTimes(eCharacterType type)
        {
            if (CurSceneStaffData.staffServiceTimes.ContainsKey(type))
            {
                return CurSceneStaffData.staffServiceTimes[type];
            }
            return 0;
        }
        
        public bool AddManager(uint managerId)
        {
            // Managers are grouped by their tShopEmployee type in PlayerStaffData. An id that is
            // already owned returns false with no event.
            var tShopEmployee = Table<tShopEmployee>.FindItemByID(managerId);
            if (HasManager(managerId))
                return false;
            if (!PlayerStaffData.managers.ContainsKey(tShopEmployee.type))
            {
                PlayerStaffData.managers.Add(tShopEmployee.type, new HashSet<uint>());
            }
            if (!PlayerStaffData.managers[tShopEmployee.type].Contains(managerId))
            {
                PlayerStaffData.managers[tShopEmployee.type].Add(managerId);
                EventCollection.AddManagerEvent.managerId = managerId;
                EventEmitter.Emit(EventCollection.AddManagerEvent);
                PlayerStaffData.SaveData(false);
            }
            return true;
        }
        
        /// <summary>
        /// Removing a missing id still emits the event; the type bucket is dropped once it is
        /// empty. The result is saved.
        /// </summary>
        public void RemoveManager(uint managerId)
        {
            var tShopEmployee = Table<tShopEmployee>.FindItemByID(managerId);
            if (!PlayerStaffData.managers.ContainsKey(tShopEmployee.type))
                return;
            
            if (PlayerStaffData.managers.ContainsKey(tShopEmployee.type))
            {
                PlayerStaffData.managers[tShopEmployee.type].Remove(managerId);
                EventCollection.RemoveManagerEvent.managerId = managerId;
                EventEmitter.Emit(EventCollection.RemoveManagerEvent);
            }
            
            if (PlayerStaffData.managers[tShopEmployee.type].Count == 0)
            {
                PlayerStaffData.managers.Remove(tShopEmployee.type);
            }
            PlayerStaffData.SaveData(false);
        }
        
        public bool HasManager(uint managerId)
        {
            // Looks only in the group for the id's tShopEmployee type.
            var tShopEmployee = Table<tShopEmployee>.FindItemByID(managerId);
            if (!PlayerStaffData.managers.ContainsKey(tShopEmployee.type))
                return false;
            return PlayerStaffData.managers[tShopEmployee.type].Contains(managerId);
        }

        public double GetManagerInCome()
        {
            // Starts at 100 percent and adds each income manager's propertyNum as a percentage.
            // For example, managers with 10 and 25 give 135 / 100 = 1.35. With no income managers
            // the multiplier is 1.
            float num = 100;
            if (PlayerStaffData.managers == null)
                return 1;
            
            if (PlayerStaffData.managers.Count == 0)
                return 1;
            if (!PlayerStaffData.managers.TryGetValue(eManagerType.InComeManger, out var datas))
                return 1;
            foreach (var managerId in datas)
            {
                var v = Table<tShopEmployee>.FindItemByID(managerId);
                num += v.propertyNum;
            }
            return num/100;
        }
        // 秒
        public long GetManagerOffline()
        {
            // Each offline manager's propertyNum is taken as hours and converted to seconds. For
            // example, 2 and 3 give 5 × 3600 = 18000. With no offline managers the result is 0.
            long num = 0;
            if (PlayerStaffData.managers == null)
                return num;
            if (PlayerStaffData.managers.Count == 0)
                return num;
            if (!PlayerStaffData.managers.TryGetValue(eManagerType.OfflineManger, out var datas))
                return num;
            foreach (var managerId in datas)
            {
                var v = Table<tShopEmployee>.FindItemByID(managerId);
                num += v.propertyNum*3600L;
            }
            return num;
        }
    }
}
