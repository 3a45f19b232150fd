/*
 * Tracks which time behavior row applies to each character type at the current game time, and
 * announces every change. TimeTable.Init must run first. It stores the scene id for table
 * matching, picks a behavior for character types 0 to 9, emits a BehaviorChangeEvent for each,
 * primes room production for staffed characters, and hooks OnUpdate into the global per-frame
 * update. OnUpdate re-evaluates only when the whole-second game time changes, then emits events
 * and may reset room items; Release unhooks it. All state is static and shared by every caller.
 */
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using System.Collections.Generic;

namespace Peldatia.Game
{
    public class BehaviorChangeEvent : Event
    {
        public tTimeBehavior pre;
        public tTimeBehavior now;
        public eCharacterType npc;
    }

    public class TimeTable
    {
        /// <summary>
        /// Holds the behavior chosen for each of the ten character types; a value is null when no
        /// time window matched at Init.
        /// </summary>
        private static Dictionary<eCharacterType, tTimeBehavior> _curBehaviors;
        private static uint _sceneId;
        /// <summary>
        /// Reused match filter for table lookups: scene is set in Init, and npc is overwritten on
        /// every CheckBehavior call.
        /// </summary>
        private static Dictionary<string, long> _matchDic = new Dictionary<string, long>(2) { { "scene", 0 }, { "npc", 0 } };

        private static int _curTime;
        
        public static void Init(uint sceneId)
        {
            _sceneId = sceneId;
            _matchDic["scene"] = _sceneId;
            _curTime = (int)GameTimerManager.Instance.GetGameTimeInSeconds();
            _curBehaviors = new Dictionary<eCharacterType, tTimeBehavior>(10);
            for (int i = 0; i < 10; i++)
            {
                var npc = (eCharacterType) i;
                _curBehaviors.Add(npc, CheckBehavior(npc, _curTime));
                // The initial event carries a null pre, which sets it apart from later changes.
                SendHehaviorUpdate(null, _curBehaviors[npc], npc);
                PushItemByInit(_curBehaviors[npc]);
            }
            SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update += OnUpdate;
        }

        public static void Release()
        {
            SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update -= OnUpdate;
        }

        private static void OnUpdate(MonoAdaptor monoAdaptor)
        {
            var time = (int)GameTimerManager.Instance.GetGameTimeInSeconds();
            // Comparing truncated seconds limits the table scans to one pass per game second
            // instead of one per frame.
            if (time != _curTime)
            {
                _curTime = time;
                for (int i = 0; i < 10; i++)
                {
                    var npc = (eCharacterType) i;
                    var behavior = CheckBehavior(npc, _curTime);
                    // A null result keeps the previous behavior, so a character outside every
                    // window still reports its last one.
                    if (behavior != null)
                    {
                        // Rows are compared by id, so only a switch to a different row emits an
                        // event and checks production.
                        if (_curBehaviors[npc] == null || _curBehaviors[npc].id != behavior.id)
                        {
                            var pre = _curBehaviors[npc];
                            _curBehaviors[npc] = behavior;
                            SendHehaviorUpdate(pre, behavior, npc);
                            CheckItemProduct(behavior);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获得某个角色NPC当前状态
        /// </summary>
        /// <param name="npc"></param>
        /// <returns></returns>
        public static tTimeBehavior GetBehavior(eCharacterType npc)
        {
            // Throws if called before Init, and may return null for a character that has had no
            // matching behavior since Init.
            return _curBehaviors[npc];
        }

        /// <summary>
        /// 获得某个角色在某个时间的状态
        /// </summary>
        /// <param name="npc"></param>
        /// <param name="curTime"></param>
        /// <returns></returns>
        private static tTimeBehavior CheckBehavior(eCharacterType npc, int curTime)
        {
            _matchDic["npc"] = (int) npc;
            tTimeBehavior[] behaviors = Table<tTimeBehavior>.FinItemsByMatch(_matchDic);
            // Returns the first row in table order whose window contains curTime, with both ends
            // inclusive: a window of 100 to 200 matches at both 100 and 200.
            foreach (var behavior in behaviors)
            {
                if (curTime >= behavior.time[0] && curTime <= behavior.time[1])
                {
                    return behavior;
                }
            }

            return null;
        }

        private static void SendHehaviorUpdate(tTimeBehavior pre, tTimeBehavior now, eCharacterType npc)
        {
            // A single shared event instance is filled and emitted, so listeners must read pre,
            // now and npc during the emit; the next call overwrites them.
            EventCollection.BehaviorChangeEvent.pre = pre;
            EventCollection.BehaviorChangeEvent.now = now;
            EventCollection.BehaviorChangeEvent.npc = npc;
            EventEmitter.Emit(EventCollection.BehaviorChangeEvent);
        }

        /// <summary>
        /// 检查是否导致某种物品的产出
        /// </summary>
        /// <param name="now"></param>
        private static void CheckItemProduct(tTimeBehavior now)
        {
            var e = Table<tEvent>.FindItemByID(now.events);
            eRoomType room = now.roomtype;
            // Only events with product 1 reset items, and only when the behavior's room exists in
            // the scene and produces an item; the reset targets that item's type.
            if (e.product == 1)
            {
                var data = GamePlayer.GetModel<SceneModel>().GetRoomDataByType(room);
                if (data == null) return;
                if (data.productItemId == 0) return;
                var type = Table<tItem>.FindItemByID(data.productItemId).itemType;
                GamePlayer.GetModel<RoomModel>().ResetRoomItemByItemType(type);
            }
        }

        /// <summary>
        /// 检查初始化员工移动消耗的道具房间是否在自动生产
        /// </summary>
        /// <param name="now"></param>
        private static void PushItemByInit(tTimeBehavior now)
        {
            if (now == null) return;
            var npc = now.npc;
            // Characters with no staff leave production untouched.
            if (GamePlayer.GetModel<StaffModel>().GetStaffNum(npc) == 0) return;
            SceneModel sceneModel = GamePlayer.GetModel<SceneModel>();
            RoomModel roomModel = GamePlayer.GetModel<RoomModel>();
            // For each open room in an open region whose config lists this behavior's event state
            // among its consumable events, the consumables root room must exist, be open and
            // produce an item; the room's product count is then changed using its item maximum.
            foreach (var (_, regionData) in sceneModel.CurSceneData.regions)
            {
                if (regionData.state != BuildStates.Open) continue;
                foreach (var (roomId, roomData) in regionData.rooms)
                {
                    if (roomData.state != BuildStates.Open) continue;
                    var tRoom = roomData.RoomConfig();
                    if (tRoom.consumablesRoot == eRoomType.None) continue;
                    var todos = tRoom.consumablesEvent;
                    var eState = Table<tEvent>.FindItemByID(now.events).eState;
                    if (System.Array.IndexOf(todos, eState) == -1) continue;
                    var root = sceneModel.GetRoomDataByType(tRoom.consumablesRoot);
                    if (root == null) continue;
                    if (root.state != BuildStates.Open) continue;
                    var itemId = root.productItemId;
                    if (itemId == 0) continue;
                    var max = roomModel.GetRoomItemMax(roomId);
                    roomModel.ChangeProductNum(roomId, itemId, false, max);
                }
            }
        }
    }
}
