/*
 * Routes navigation requests to handlers that move the camera to, or open the panel of, a room,
 * region or entity in the current scene. JumpByLinkId reads a tTaskJump row and then either opens
 * a UI system or looks up the row's funcName in _jumpFunction; JumpByFuncName does that lookup
 * directly. Each handler unpacks its arguments by position from an object array, scans
 * SceneModel.CurSceneData.regions for the first match, and reports it by setting fields on
 * EventCollection events and emitting them. When a furniture search finds no open target, it falls
 * back to unfinished containers listed in the region tables and then to FindLastTarget2Tp, which
 * reads the first match recorded in two static ids that each search must zero first.
 * JumpRoomListByType keeps static state between calls so that repeated calls step through rooms of
 * one type in turn.
 */
using System;
using System.Collections.Generic;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using UnityEngine;
using Object = System.Object;

namespace Peldatia.Game
{
    public class SystemJump
    {
        /// <summary>
        /// Task id of the previous JumpRoomListByType call; a different id resets jumpIndex to 0.
        /// Being static, it persists across every call.
        /// </summary>
        private static uint taskId = 0;//优化同类房间跳转，实现循环跳转
        /// <summary>
        /// Room type of the previous JumpRoomListByType call; a different type also resets
        /// jumpIndex to 0.
        /// </summary>
        private static eRoomType jumpRoomType;//优化同类房间跳转，实现循环跳转
        /// <summary>
        /// Position, in the list of open rooms, that the next JumpRoomListByType call zooms to; a
        /// modulo after each use keeps it within [0, count).
        /// </summary>
        private static int jumpIndex = 0;//优化同类房间跳转，实现循环跳转
        

        /// <summary>
        /// Keys of _jumpFunction. A tTaskJump row's funcName, or the string passed to
        /// JumpByFuncName, must equal one of these exactly, because the default Dictionary string
        /// key comparison is ordinal and case-sensitive.
        /// </summary>
        public const string SJump2RoomById = "Jump2RoomById";
        public const string SJump2RoomByType = "Jump2RoomByType";
        public const string SJump2FurByRoomIdTypeLevel = "Jump2FurByRoomIdTypeLevel";
        public const string SJump2FurByRoomTypeIdTypeLevel = "Jump2FurByRoomTypeIdTypeLevel";
        public const string SJump2FurByTypeLevel = "Jump2FurByTypeLevel";

        /// <summary>
        /// Region, zoom, list and upgrade-value keys; each handler takes its arguments as boxed
        /// values in the order it unpacks them.
        /// </summary>
        public const string SJump2RegionByType = "Jump2RegionByType";
        public const string SZoom2RoomByType = "Zoom2RoomByType";
        public const string SJump2RegionById = "Jump2RegionById";
        public const string SJump2UnOpenRoomByType = "Jump2UnOpenRoomByType";
        public const string SJump2UnOpenWardByType = "Jump2UnOpenWardByType";
        public const string SZoom2TargetEntity = "Zoom2TargetEntity";
        public const string SJumpRoomListByType = "JumpRoomListByType";
        public const string SJump2UnMaxFurByRoomId = "Jump2UnMaxFurByRoomId";
        public const string SJumpTypeRoomByUpgradeValue = "JumpTypeRoomByUpgradeValue";
        public const string SJumpTypeRoomContainerByUpgradeValue = "JumpTypeRoomContainerByUpgradeValue";

        /// <summary>
        /// Maps each key above to a handler that takes the raw argument array; it is built once by
        /// the static initializer. The indexer throws KeyNotFoundException for a name not in this
        /// table, and the ?. after it only skips a null delegate.
        /// </summary>
        private static readonly Dictionary<string, Action<object[]>> _jumpFunction = new Dictionary<string, Action<object[]>>()
        {
            { SJump2RoomById , Jump2RoomById},
            { SJump2RoomByType , Jump2RoomByType},
            { SJump2FurByRoomIdTypeLevel, Jump2FurByRoomIdTypeLevel},
            { SJump2FurByRoomTypeIdTypeLevel, Jump2FurByRoomTypeIdTypeLevel},
            { SJump2FurByTypeLevel, Jump2FurByTypeLevel},
            { SJump2RegionByType, Jump2RegionByType},
            { SZoom2RoomByType, Zoom2RoomByType},
            { SJump2RegionById, Jump2RegionById},
            { SJump2UnOpenRoomByType, Jump2UnOpenRoomByType},
            { SJump2UnOpenWardByType, Jump2UnOpenWardByType },
            { SZoom2TargetEntity, Zoom2TargetEntity },
            { SJumpRoomListByType, JumpRoomListByType },
            { SJump2UnMaxFurByRoomId, Jump2UnMaxFurByRoomId },
            { SJumpTypeRoomByUpgradeValue, JumpTypeRoomByUpgradeValue },
            {SJumpTypeRoomContainerByUpgradeValue, JumpTypeRoomContainerByUpgradeValue  }
        };
        
        /// <summary>
        /// Performs the jump described by the tTaskJump row with id jumpId. A UI row opens its
        /// systemId as a SystemEntry, passing param[0] as an int, or 0 when there is no argument,
        /// and does nothing if that system is already open. An Entity row forwards param unchanged
        /// to the handler named by funcName. Rows of any other jump type do nothing.
        /// </summary>
        public static void JumpByLinkId(uint jumpId, params Object[] param)
        {
            var tJump = Table<tTaskJump>.FindItemByID(jumpId);
            //跳转类型拆分
            switch (tJump.jumpType)
            {
                case ESystemJumpType.UI:
                {
                    // Null and empty arrays both take the no-argument path; the two branches
                    // differ only in the int handed to OpenSystem.
                    if (param == null || param.Length < 1)
                    {
                        var entry = (SystemEntry) tJump.systemId;
                        if (!ControllerManager.SystemIsOpened(entry))
                        {
                            ControllerManager.OpenSystem(entry, 0);
                        }
                    }
                    else
                    {
                        var entry = (SystemEntry) tJump.systemId;
                        if (!ControllerManager.SystemIsOpened(entry))
                        {
                            // param[0] is unboxed here, so it must hold a boxed int; a boxed uint
                            // or long throws InvalidCastException.
                            ControllerManager.OpenSystem(entry, (int)param[0]);
                        }
                    }
                    break;
                }
                case ESystemJumpType.Entity:
                    // Only a non-null, empty array matches this pattern and is rejected with a red
                    // log line; a null array does not match and is passed on to the handler as is.
                    if (param is {Length: < 1})
                    {
                        ULogger.DbgWithColor(2, Color.red, "跳转房间失败，参数错误");
                        return;
                    }
                    // funcName must be a key of _jumpFunction. The handler reads its arguments by
                    // position and unboxes each one to an exact type.
                    _jumpFunction[tJump.funcName]?.Invoke(param);
                    break;
            }
        }

        /// <summary>
        /// Calls a handler by key, without a table row and without the length check done in
        /// JumpByLinkId, so param must already hold every argument that handler reads.
        /// </summary>
        public static void JumpByFuncName(string funcName, Object[] param)
        {
            _jumpFunction[funcName]?.Invoke(param);
                
        }
        #region lua 调用方法
        /// <summary>
        /// 通过id打开房间
        /// </summary>
        /// <param name="param"></param>
        private static void Jump2RoomById(Object[] param)
        {
            // param[0] must be a boxed uint room id. The room's data comes from SceneModel, and
            // the panel opens on the furniture index returned by SceneModel.GetUpgradableFurIndex.
            uint roomId = (uint) param[0];
            var data = GamePlayer.GetModel<SceneModel>().GetRoomData(roomId);
            // A null result covers ids that are not in the current scene; Lock is the only state
            // that blocks the jump.
            if (data == null || data.state == BuildStates.Lock) return;
            // RoomZoomEvent is emitted before ClickRegionOrRoomEvent, so the camera move is
            // requested before the panel opens.
            EventCollection.RoomZoomEvent.roomId = roomId;
            EventEmitter.Emit(EventCollection.RoomZoomEvent);
            var furIndex = GamePlayer.GetModel<SceneModel>().GetUpgradableFurIndex(roomId);
            EventCollection.ClickRegionOrRoomEvent.openWay = BuildViewOpenWay.Room;
            // Panel choice: Open gives RoomInfo, Building gives BuildFaster, and every other
            // state, UnBuilt included, gives RoomBuilding, because the last two arms are
            // identical.
            EventCollection.ClickRegionOrRoomEvent.entry =
                data.state == BuildStates.Open ? SystemEntry.RoomInfo :
                data.state == BuildStates.Building ? SystemEntry.BuildFaster :
                data.state == BuildStates.UnBuilt ? SystemEntry.RoomBuilding : SystemEntry.RoomBuilding;
            EventCollection.ClickRegionOrRoomEvent.roomId = roomId;
            EventCollection.ClickRegionOrRoomEvent.furIndex = furIndex;
            EventEmitter.Emit(EventCollection.ClickRegionOrRoomEvent);
        }
        
        
        /// <summary>
        /// 跳转到房间类型第一个可用的房间
        /// </summary>
        /// <param name="param"></param>
        private static void Jump2RoomByType(Object[] param)
        {
            // param[0] must be a boxed eRoomType. Only rooms inside Open regions are candidates;
            // the first non-locked room of that type in dictionary enumeration order wins, and
            // nothing happens if there is none.
            var type = (eRoomType) param[0];
            foreach (var (_,region) in GamePlayer.GetModel<SceneModel>().CurSceneData.regions)
            {
                if (region.state == BuildStates.Open)
                {
                    foreach (var (id, room) in region.rooms)
                    {
                        if (room.RoomConfig().roomtype == type && room.state != BuildStates.Lock)
                        {
                            EventCollection.RoomZoomEvent.roomId = id;
                            EventEmitter.Emit(EventCollection.RoomZoomEvent);
                            EventCollection.ClickRegionOrRoomEvent.openWay = BuildViewOpenWay.Room;
                            EventCollection.ClickRegionOrRoomEvent.entry =
                                room.state == BuildStates.Open ? SystemEntry.RoomInfo :
                                room.state == BuildStates.Building ? SystemEntry.BuildFaster :
                                room.state == BuildStates.UnBuilt ? SystemEntry.RoomBuilding : SystemEntry.RoomBuilding;
                            EventCollection.ClickRegionOrRoomEvent.roomId = id;
                            // Unlike Jump2RoomById, no upgradable furniture is looked up here; the
                            // panel opens at furniture index 0.
                            EventCollection.ClickRegionOrRoomEvent.furIndex = 0;
                            EventEmitter.Emit(EventCollection.ClickRegionOrRoomEvent);
                            return;
                        }
                    }
                }
            }
        }
        
        
        /// <summary>
        /// 跳转到房间类型第一个未打开的房间
        /// </summary>
        /// <param name="param"></param>
        private static void Jump2UnOpenRoomByType(Object[] param)
        {
            // Searches from most to least specific: first a room of the type in an Open region
            // that is not yet Open itself, then an unfinished room container whose config lists
            // such a room, then an unfinished region container holding such a container. The first
            // hit is reported and the method returns; with no hit, nothing is emitted.
            var type = (eRoomType) param[0];
            var scData = GamePlayer.GetModel<SceneModel>().CurSceneData;
            var regions = scData.regions;
            foreach (var (id,region) in regions)
            {
                if (region.state == BuildStates.Open)
                {
                    foreach (var (roomId, room) in region.rooms)
                    {
                        if (room.RoomConfig().roomtype == type)
                        {
                            switch (room.state)
                            {
                                // Inside this switch, continue moves on to the next room of the
                                // foreach, so Lock and Open rooms are skipped and every other
                                // state, such as UnBuilt or Building, is a target.
                                case BuildStates.Lock:
                                    continue;
                                case BuildStates.Open:
                                    continue;
                                default:
                                    EventCollection.RoomZoomEvent.roomId = roomId;
                                    EventEmitter.Emit(EventCollection.RoomZoomEvent);
                                    EventCollection.ClickRegionOrRoomEvent.openWay = BuildViewOpenWay.Room;
                                    // Open never reaches this point, so the result is BuildFaster
                                    // for Building and RoomBuilding for any other state.
                                    EventCollection.ClickRegionOrRoomEvent.entry =
                                        room.state == BuildStates.Open ? SystemEntry.RoomInfo :
                                        room.state == BuildStates.Building ? SystemEntry.BuildFaster :
                                        room.state == BuildStates.UnBuilt
                                            ? SystemEntry.RoomBuilding
                                            : SystemEntry.RoomBuilding;
                                    EventCollection.ClickRegionOrRoomEvent.roomId = roomId;
                                    // Unlike the other room jumps, furIndex is not assigned on
                                    // this path.
                                    EventEmitter.Emit(EventCollection.ClickRegionOrRoomEvent);
                                    return;
                            }
                        }
                    }
                }
            }

            // Second pass: regions that are neither Lock nor Open and sit at RoomContainer level,
            // matched through the static tRoom table rather than through region.rooms.
            foreach (var (id,region) in regions)
            {
                switch (region.state)
                {
                    // Within a switch, break only leaves the switch, so Lock and Open regions move
                    // on to the next region.
                    case BuildStates.Lock:
                        break;
                    case BuildStates.Open:
                    {
                        break;
                    }
                    default:
                        if (region.RegionConfig().level == RegionType.RoomContainer)
                        {
                            foreach (var roomId in region.RegionConfig().room_list)
                            {
                                var room = Table<tRoom>.FindItemByID(roomId);
                                if (room.roomtype == type)
                                {
                                    // The jump targets the container region, not the room;
                                    // Jump2RegionById chooses the panel from the region's state.
                                    Jump2RegionById(new object[]{id});
                                    return;
                                }
                            }
                        }
                        break;
                }
            }
            
            // Third pass, two levels down: a RegionContainer's room_list holds ids of tRegion
            // rows, and each of those rows lists tRoom ids.
            foreach (var (id,region) in regions)
            {
                switch (region.state)
                {
                    case BuildStates.Lock:
                        break;
                    case BuildStates.Open:
                    {
                        break;
                    }
                    default:
                        if (region.RegionConfig().level == RegionType.RegionContainer)
                        {
                            foreach (var roomContainerId in region.RegionConfig().room_list)
                            {
                                var tRegion = Table<tRegion>.FindItemByID(roomContainerId);
                                foreach (var roomId in tRegion.room_list)
                                {
                                    var room = Table<tRoom>.FindItemByID(roomId);
                                    if (room.roomtype == type)
                                    {
                                        Jump2RegionById(new object[]{id});
                                        return;
                                    }
                                }
                            }
                        }
                        break;
                }
            }

        }


        /// <summary>
        /// 跳转到可见的某类型的Region(废弃)
        /// </summary>
        /// <param name="param"></param>
        private static void Jump2RegionByType(Object[] param)
        {
            // param[0] must be a boxed SubRegionFunc. The first region whose config type matches
            // and whose state has an underlying value of 1 or 2 gets a camera zoom and a region
            // panel; regions in any other state are skipped.
            SubRegionFunc type = (SubRegionFunc) param[0];
            foreach (var (id,region) in GamePlayer.GetModel<SceneModel>().CurSceneData.regions)
            {
                if (region.RegionConfig().type == type)
                {
                    if (region.state > 0 && (int)region.state < 3)
                    {
                        EventCollection.RegionZoomEvent.regionId = id;
                        EventEmitter.Emit(EventCollection.RegionZoomEvent);
                        EventCollection.ClickRegionOrRoomEvent.openWay = BuildViewOpenWay.Region;
                        // For regions, Open gives RoomInfo, Building gives BuildFaster, and any
                        // other state gives RoomBuilding.
                        EventCollection.ClickRegionOrRoomEvent.entry =
                            region.state == BuildStates.Open ? SystemEntry.RoomInfo :
                            region.state == BuildStates.Building ? SystemEntry.BuildFaster :
                            region.state == BuildStates.UnBuilt ? SystemEntry.RoomBuilding : SystemEntry.RoomBuilding;
                        EventCollection.ClickRegionOrRoomEvent.regionId = id;
                        EventEmitter.Emit(EventCollection.ClickRegionOrRoomEvent);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the first RegionContainer region whose state has an underlying value of 1 or 2 and
        /// opens it. With a null or empty array it accepts any such container whose config rank is
        /// above 0; with an argument, the container's config region must equal param[0].
        /// </summary>
        private static void Jump2UnOpenWardByType(Object[] param)
        {
            if (param is not {Length: >= 1})
            {
                foreach (var (key, region) in GamePlayer.GetModel<SceneModel>().CurSceneData.regions)
                {
                    var regionConfig = region.RegionConfig();
                    if (regionConfig.level == RegionType.RegionContainer && regionConfig.rank > 0 &&
                        region.state > 0 && (int)region.state < 3)
                    {
                        EventCollection.RegionZoomEvent.regionId = key;
                        EventEmitter.Emit(EventCollection.RegionZoomEvent);
                        EventCollection.ClickRegionOrRoomEvent.openWay = BuildViewOpenWay.Region;
                        // This mapping has no Open arm: Building gives BuildFaster and every other
                        // state gives RoomBuilding.
                        EventCollection.ClickRegionOrRoomEvent.entry =
                            region.state == BuildStates.UnBuilt ? SystemEntry.RoomBuilding :
                            region.state == BuildStates.Building ? SystemEntry.BuildFaster : SystemEntry.RoomBuilding;
                        EventCollection.ClickRegionOrRoomEvent.regionId = key;
                        EventEmitter.Emit(EventCollection.ClickRegionOrRoomEvent);
                        return;
                    }
                }
            }
            else
            {
                // param[0] is unboxed as RegionFunc, a different enum from the SubRegionFunc that
                // Jump2RegionByType uses.
                RegionFunc type = (RegionFunc) param[0];
                foreach (var (key, region) in GamePlayer.GetModel<SceneModel>().CurSceneData.regions)
                {
                    var regionConfig = region.RegionConfig();
                    if (regionConfig.level == RegionType.RegionContainer && regionConfig.region == type &&
                        region.state > 0 && (int)region.state < 3)
                    {
                        EventCollection.RegionZoomEvent.regionId = key;
                        EventEmitter.Emit(EventCollection.RegionZoomEvent);
                        EventCollection.ClickRegionOrRoomEvent.openWay = BuildViewOpenWay.Region;
                        EventCollection.ClickRegionOrRoomEvent.entry =
                            region.state == BuildStates.UnBuilt ? SystemEntry.RoomBuilding :
                            region.state == BuildStates.Building ? SystemEntry.BuildFaster : SystemEntry.RoomBuilding;
                        EventCollection.ClickRegionOrRoomEvent.regionId = key;
                        EventEmitter.Emit(EventCollection.ClickRegionOrRoomEvent);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 跳转到区
        /// </summary>
        /// <param name="param"></param>
        private static void Jump2RegionById(Object[] param)
        {
            // param[0] must be a boxed uint. A region id missing from the current scene's data
            // does nothing; a region that is present, whatever its state, gets the camera zoom and
            // a region panel chosen from that state.
            var regionId = (uint) param[0];
            var regions = GamePlayer.GetModel<SceneModel>().CurSceneData.regions;
            if (regions.ContainsKey(regionId))
            {
                var region = regions[regionId];
                EventCollection.RegionZoomEvent.regionId = regionId;
                EventEmitter.Emit(EventCollection.RegionZoomEvent);
                EventCollection.ClickRegionOrRoomEvent.openWay = BuildViewOpenWay.Region;
                EventCollection.ClickRegionOrRoomEvent.entry =
                    region.state == BuildStates.Open ? SystemEntry.RoomInfo :
                    region.state == BuildStates.Building ? SystemEntry.BuildFaster :
                    region.state == BuildStates.UnBuilt ? SystemEntry.RoomBuilding : SystemEntry.RoomBuilding;
                EventCollection.ClickRegionOrRoomEvent.regionId = regionId;
                EventEmitter.Emit(EventCollection.ClickRegionOrRoomEvent);
            }
        }
        
        /// <summary>
        /// Region id and room id of the first furniture match found by the most recent furniture
        /// search, read later by FindLastTarget2Tp. Zero means nothing is recorded, so each search
        /// zeroes both before it starts.
        /// </summary>
        static uint _firstRoomContainerId;
        static uint _firstRoomId;
        /// <summary>
        /// Write-once until reset: only the first id set after a reset is kept, and later matches
        /// in the same search leave it unchanged. An id of 0 cannot be recorded, because 0 reads as
        /// unset.
        /// </summary>
        private static void SetFirstRoomContainerId(uint id)
        {
            if(_firstRoomContainerId != 0) return;
            _firstRoomContainerId = id;
        }
        
        /// <summary>
        /// Same write-once rule, applied to the room id.
        /// </summary>
        private static void SetFirstRoomId(uint id)
        {
            if(_firstRoomId != 0) return;
            _firstRoomId = id;
        }
        
        /// <summary>
        /// 跳转到指定房间的第一个可升级的家具，如果找不到，跳转到类型下一个房间
        /// </summary>
        /// <param name="param"></param>
        private static void Jump2FurByRoomIdTypeLevel(Object[] param)
        {
            // Arguments are boxed uints: room id, furniture type id, and the level the furniture
            // must be below. Attempts run in this order: a matching piece in that room when both
            // the room and its region are Open; an unfinished RoomContainer or RegionContainer
            // whose configured rooms include furniture of that type; and finally FindLastTarget2Tp
            // on the first match recorded.
            var roomId = (uint) param[0];
            var typeId = (uint) param[1];
            var level = (uint) param[2];
            var regions = GamePlayer.GetModel<SceneModel>().CurSceneData.regions;

            // Reset before scanning, so that a match left over from an earlier search cannot be
            // reused.
            _firstRoomContainerId = 0;
            _firstRoomId = 0;

            // 先筛选符合房间和家具条件的目标
            foreach (var (regionId, region) in regions)
            {
                foreach (var (id, room) in region.rooms)
                {
                    // Every region is scanned, because the room id alone does not say which region
                    // holds the room.
                    if (id != roomId) continue;
                    for (int i = 0, length = room.listFurData.Count; i < length; i++)
                    {
                        var fur = room.listFurData[i];
                        // A piece qualifies when its type matches and its level is below the
                        // target. Example with level 5: pieces of the type at levels 5 and 3 in
                        // slots 0 and 1 skip slot 0 and stop at slot 1, so furIndex becomes 1.
                        if (fur.typeId != typeId || fur.level >= level) continue;
                        
                        // 记录下第一个遍历到的家具所在的房间区域和房间数据
                        SetFirstRoomContainerId(regionId);
                        SetFirstRoomId(roomId);
                        // Recording happens before this check, so a match in a room or region that
                        // is not Open is still kept for the final fallback.
                        if (region.state == BuildStates.Open && room.state == BuildStates.Open)
                        {
                            // No RoomZoomEvent is emitted on this path; only the panel event
                            // fires.
                            EventCollection.ClickRegionOrRoomEvent.openWay = BuildViewOpenWay.Room;
                            // The guard above means room.state is Open here, so this always
                            // selects RoomInfo.
                            EventCollection.ClickRegionOrRoomEvent.entry =
                                room.state switch
                                {
                                    BuildStates.Open => SystemEntry.RoomInfo,
                                    BuildStates.UnBuilt => SystemEntry.RoomBuilding,
                                    BuildStates.Building => SystemEntry.BuildFaster
                                };
                            EventCollection.ClickRegionOrRoomEvent.roomId = id;
                            EventCollection.ClickRegionOrRoomEvent.furIndex = i;
                            EventEmitter.Emit(EventCollection.ClickRegionOrRoomEvent);
                            return;
                        }
                    }
                }
            }

            

            // The fallback passes do not filter by roomId. Any room listed in an unfinished
            // container qualifies if its config furniture list has an entry whose first element
            // equals typeId, whatever the level.
            foreach (var (id,region) in regions)
            {
                switch (region.state)
                {
                    case BuildStates.Lock:
                        break;
                    case BuildStates.Open:
                    {
                        break;
                    }
                    default:
                        if (region.RegionConfig().level == RegionType.RoomContainer)
                        {
                            foreach (var listRoomId in region.RegionConfig().room_list)
                            {
                                var room = Table<tRoom>.FindItemByID(listRoomId);
                                var furList = room.GetFurList;
                                if(furList is not {Length: >0}) continue;
                                foreach (var fur in furList)
                                {
                                    // fur[0] is compared with the furniture type id; the entry's
                                    // other elements are not read.
                                    if(fur[0] != typeId) continue;
                                    Jump2RegionById(new object[]{id});
                                    return;
                                }
                            }
                        }
                        break;
                }
            }
            
            // Same check one level deeper, through each RegionContainer's listed room containers.
            foreach (var (id,region) in regions)
            {
                switch (region.state)
                {
                    case BuildStates.Lock:
                        break;
                    case BuildStates.Open:
                    {
                        break;
                    }
                    default:
                        if (region.RegionConfig().level == RegionType.RegionContainer)
                        {
                            foreach (var roomContainerId in region.RegionConfig().room_list)
                            {
                                var tRegion = Table<tRegion>.FindItemByID(roomContainerId);
                                foreach (var listRoomId in tRegion.room_list)
                                {
                                    var room = Table<tRoom>.FindItemByID(listRoomId);
                                    var furList = room.GetFurList;
                                    if(furList is not {Length: >0}) continue;
                                    foreach (var fur in furList)
                                    {
                                        if(fur[0] != typeId) continue;
                                        Jump2RegionById(new object[]{id});
                                        return;
                                        
                                    }
                                }
                            }
                        }
                        break;
                }
            }

            // Reached only when no earlier pass returned; its bool result is not used here.
            FindLastTarget2Tp();
        }


        /// <summary>
        /// param[0] is a boxed uint room id. This looks for the first piece in that room whose
        /// level is below tFurniture.GetFurMaxLevel for its type, and opens the room panel on that
        /// piece when both room and region are Open. Otherwise it tries the recorded fallback and,
        /// if nothing was recorded, calls Jump2RoomById.
        /// </summary>
        private static void Jump2UnMaxFurByRoomId(Object[] param)
        {
            var roomId = (uint) param[0];

            var sceneModel = GamePlayer.GetModel<SceneModel>();
            var regions = sceneModel.CurSceneData.regions;
            
            _firstRoomContainerId = 0;
            _firstRoomId = 0;
            foreach (var (regionId, region) in regions)
            {
                foreach (var (id, room) in region.rooms)
                {
                    if (id != roomId) continue;
                    for (int i = 0, length = room.listFurData.Count; i < length; i++)
                    {
                        var fur = room.listFurData[i];
                        // The cap is looked up for each piece, keyed by the piece's type id and
                        // the current scene id.
                        var maxLevel = tFurniture.GetFurMaxLevel(fur.typeId, sceneModel.CurSceneData.sceneId);
                        if(fur.level >= maxLevel) continue;
                        
                        // 记录下第一个遍历到的家具所在的房间区域和房间数据
                        SetFirstRoomContainerId(regionId);
                        SetFirstRoomId(roomId);
                        if (region.state == BuildStates.Open && room.state == BuildStates.Open)
                        {
                            EventCollection.ClickRegionOrRoomEvent.openWay = BuildViewOpenWay.Room;
                            EventCollection.ClickRegionOrRoomEvent.entry =
                                room.state switch
                                {
                                    BuildStates.Open => SystemEntry.RoomInfo,
                                    BuildStates.UnBuilt => SystemEntry.RoomBuilding,
                                    BuildStates.Building => SystemEntry.BuildFaster
                                };
                            EventCollection.ClickRegionOrRoomEvent.roomId = id;
                            EventCollection.ClickRegionOrRoomEvent.furIndex = i;
                            EventEmitter.Emit(EventCollection.ClickRegionOrRoomEvent);
                            return;
                        }
                    }
                }
            }
            // FindLastTarget2Tp returns false only when no piece below its cap was recorded, for
            // example when every piece is maxed. In that case the room itself is opened, which
            // still does nothing if the room is locked or absent.
            if (!FindLastTarget2Tp())
            {
                Jump2RoomById(new object[]{roomId});
            }
        }

        /// <summary>
        /// 跳转到房间类型中，指定家具第一个可升级的，如果找不到则把目标转移到家具
        /// </summary>
        /// <param name="param"></param>
        private static void Jump2FurByRoomTypeIdTypeLevel(Object[] param)
        {
            // Arguments: a boxed eRoomType, then a boxed uint furniture type id and level. Same
            // scheme as Jump2FurByRoomIdTypeLevel, but over every room of the given room type,
            // with an extra pass for rooms not yet Open, and the config passes also require the
            // room type.
            var type = (eRoomType) param[0];
            var typeId = (uint) param[1];
            var level = (uint) param[2];
            var regions = GamePlayer.GetModel<SceneModel>().CurSceneData.regions;

            _firstRoomContainerId = 0;
            _firstRoomId = 0;
            
            // 先筛选符合房间和家具条件的目标
            foreach (var (regionId, region) in regions)
            {
                foreach (var (id, room) in region.rooms)
                {
                    if (room.RoomConfig().roomtype != type) continue;
                    for (int i = 0, length = room.listFurData.Count; i < length; i++)
                    {
                        var fur = room.listFurData[i];
                        if (fur.typeId != typeId || fur.level >= level) continue;
                        
                        // 记录下第一个遍历到的家具所在的房间区域和房间数据
                        SetFirstRoomContainerId(regionId);
                        SetFirstRoomId(id);
                        if (region.state == BuildStates.Open && room.state == BuildStates.Open)
                        {
                            EventCollection.ClickRegionOrRoomEvent.openWay = BuildViewOpenWay.Room;
                            EventCollection.ClickRegionOrRoomEvent.entry =
                                room.state switch
                                {
                                    BuildStates.Open => SystemEntry.RoomInfo,
                                    BuildStates.UnBuilt => SystemEntry.RoomBuilding,
                                    BuildStates.Building => SystemEntry.BuildFaster
                                };
                            EventCollection.ClickRegionOrRoomEvent.roomId = id;
                            EventCollection.ClickRegionOrRoomEvent.furIndex = i;
                            EventEmitter.Emit(EventCollection.ClickRegionOrRoomEvent);
                            return;
                        }
                    }
                }
            }
            
            // 在区里面遍历
            foreach (var (regionId, region) in regions)
            {
                // Second pass with the same filter: the first matching room in an Open region
                // whose own state is neither Lock nor Open goes through Jump2RoomById, which opens
                // BuildFaster or RoomBuilding for it.
                foreach (var (id, room) in region.rooms)
                {
                    if (room.RoomConfig().roomtype != type) continue;
                    for (int i = 0, length = room.listFurData.Count; i < length; i++)
                    {
                        var fur = room.listFurData[i];
                        if (fur.typeId != typeId || fur.level >= level) continue;
                        
                        // Both setters are no-ops here if the first pass already recorded a match,
                        // because this pass sees the same rooms in the same order.
                        SetFirstRoomContainerId(regionId);
                        SetFirstRoomId(id);
                        // continue moves to the next furniture slot, not the next room, so later
                        // slots in the same room reach this check again.
                        if (region.state != BuildStates.Open) continue;
                        switch (room.state)
                        {
                            // break only exits the switch, so Lock and Open rooms move on to the
                            // next slot.
                            case BuildStates.Lock:
                                break;
                            case BuildStates.Open:
                                break;
                            default:
                            {
                                Jump2RoomById(new object[]{id});
                                return;
                            }
                        }
                        
                    }
                }
            }

            foreach (var (id,region) in regions)
            {
                switch (region.state)
                {
                    case BuildStates.Lock:
                        break;
                    case BuildStates.Open:
                    {
                        break;
                    }
                    default:
                        if (region.RegionConfig().level == RegionType.RoomContainer)
                        {
                            foreach (var roomId in region.RegionConfig().room_list)
                            {
                                var room = Table<tRoom>.FindItemByID(roomId);
                                if(room.roomtype != type) continue;
                                var furList = room.GetFurList;
                                if (furList!=null && furList is {Length: > 0})
                                {
                                    foreach (var fur in furList)
                                    {
                                        if(fur[0] != typeId) continue;
                                        Jump2RegionById(new object[]{id});
                                        return;
                                    }
                                }
                                
                            }
                        }
                        break;
                }
            }
            
            foreach (var (id,region) in regions)
            {
                switch (region.state)
                {
                    case BuildStates.Lock:
                        break;
                    case BuildStates.Open:
                    {
                        break;
                    }
                    default:
                        if (region.RegionConfig().level == RegionType.RegionContainer)
                        {
                            foreach (var roomContainerId in region.RegionConfig().room_list)
                            {
                                var tRegion = Table<tRegion>.FindItemByID(roomContainerId);
                                foreach (var roomId in tRegion.room_list)
                                {
                                    var room = Table<tRoom>.FindItemByID(roomId);
                                    if(room.roomtype != type) continue;
                                    var furList = room.GetFurList;
                                    if (furList != null && furList is {Length: > 0})
                                    {
                                        foreach (var fur in furList)
                                        {
                                            if(fur[0] != typeId) continue;
                                            Jump2RegionById(new object[]{id});
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }

            // Final fallback; if nothing was recorded it returns false and no event is emitted.
            FindLastTarget2Tp();
        }
        /// <summary>
        /// 瞬移到指定家具升级界面 也兼容没解锁房间瞬移到指定家具升级界面
        /// </summary>
        /// <param name="param"></param>
        private static void Jump2FurByTypeLevel(Object[] param)
        {
            // Arguments: a boxed uint furniture type id and level. Scans every room of every
            // region and opens the first Open room in an Open region that has a matching piece
            // below the level; if no such room is open, FindLastTarget2Tp jumps to the first
            // recorded match, its region, or the parent container, as their states allow.
            var typeId = (uint) param[0];
            var level = (uint) param[1];
            var regions = GamePlayer.GetModel<SceneModel>().CurSceneData.regions;
            
            _firstRoomContainerId = 0;
            _firstRoomId = 0;
            
            // 先筛选符合房间和家具条件的目标
            foreach (var (regionId, region) in regions)
            {
                foreach (var (id, room) in region.rooms)
                {
                    // Rooms whose furniture list is null are skipped.
                    if (room.listFurData == null ) continue;
                    for (int i = 0, length = room.listFurData.Count; i < length; i++)
                    {
                        var fur = room.listFurData[i];
                        if (fur.typeId != typeId || fur.level >= level) continue;
                        
                        // 记录下第一个遍历到的家具所在的房间区域和房间数据
                        SetFirstRoomContainerId(regionId);
                        SetFirstRoomId(id);
                        if (region.state == BuildStates.Open && room.state == BuildStates.Open)
                        {
                            EventCollection.ClickRegionOrRoomEvent.openWay = BuildViewOpenWay.Room;
                            EventCollection.ClickRegionOrRoomEvent.entry =
                                room.state switch
                                {
                                    BuildStates.Open => SystemEntry.RoomInfo,
                                    BuildStates.UnBuilt => SystemEntry.RoomBuilding,
                                    BuildStates.Building => SystemEntry.BuildFaster
                                };
                            EventCollection.ClickRegionOrRoomEvent.roomId = id;
                            EventCollection.ClickRegionOrRoomEvent.furIndex = i;
                            EventEmitter.Emit(EventCollection.ClickRegionOrRoomEvent);
                            return;
                        }
                    }
                }
            }
            
            // This method has no config-table passes, so when no live room holds a matching piece,
            // nothing is emitted.
            FindLastTarget2Tp();
        }

        /// <summary>
        /// Uses the ids recorded by the most recent search. It goes to the room if the room's state
        /// is above Lock, otherwise to its region if that is above Lock, otherwise to the parent
        /// RegionContainer from tRegion.GetRegionContainerByRoomContainerId if that is above Lock.
        /// It returns false only when no ids were recorded; true does not mean an event was
        /// emitted.
        /// </summary>
        private static bool FindLastTarget2Tp()
        {
            // 再次遍历，如果存在个房间匹配条件，则跳转到该房间，如果都不存在，则跳转到该房间所在的区域
            if (_firstRoomContainerId == 0 || _firstRoomId == 0) return false;
            
            var sceneModel = GamePlayer.GetModel<SceneModel>();
            var roomData = sceneModel.GetRoomData(_firstRoomId);
            var regionData = sceneModel.GetRegionData(_firstRoomContainerId);
            // The property pattern also fails on null, so a room or region missing from SceneModel
            // is treated like a locked one; '> Lock' compares the enum's underlying values.
            if (roomData is {state: > BuildStates.Lock})
            {
                Jump2RoomById(new Object[]{_firstRoomId});
            }
            else if (regionData is {state: > BuildStates.Lock})
            {
                Jump2RegionById(new Object[]{_firstRoomContainerId});
            }
            // 尝试跳转到其父级
            else
            {
                var container = tRegion.GetRegionContainerByRoomContainerId(_firstRoomContainerId);
                if (container != null)
                {
                    var parentData = sceneModel.GetRegionData(container.id);
                    if (parentData is {state: > BuildStates.Lock})
                    {
                        Jump2RegionById(new Object[]{container.id});
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// 跳转之场景内未达到最大等级家具
        /// </summary>
        /// <param name="param"></param>
        private static void Jump2UnMaxFurInScene(Object[] param)
        {
            // param[0] is a boxed uint scene id, used only for the tScene lookup at the end. For
            // each Open region in turn, it first sends an Open room whose RoomUpgradeValue is
            // below 1 to Jump2UnMaxFurByRoomId, then any room in that region that is neither Open
            // nor Lock. If no region yields a room, it zooms to the first region in the scene's
            // configured region_list that has data and is not Open.
            var sceneId = (uint) param[0];
            var roomModel = GamePlayer.GetModel<RoomModel>();
            var sceneModel = GamePlayer.GetModel<SceneModel>();
            foreach (var (_, data) in sceneModel.CurSceneData.regions)
            {
                var regionData = data;
                if (regionData.state == BuildStates.Open)
                {
                    foreach (var (_, data1) in regionData.rooms)
                    {
                        var roomData = data1;
                        if (roomData.state == BuildStates.Open && roomModel.RoomUpgradeValue(roomData.roomId) < 1)
                        {
                            Jump2UnMaxFurByRoomId(new Object[]{roomData.roomId});
                            return;
                        }
                    }
                    // The check runs per region: all Open rooms of one region are tried before its
                    // unfinished rooms, and both happen before the next region is looked at.
                    foreach (var (_, data1) in regionData.rooms)
                    {
                        var roomData = data1;
                        switch (roomData.state)
                        {
                            case BuildStates.Open:
                            case BuildStates.Lock:
                                break;
                            default:
                                Jump2UnMaxFurByRoomId(new Object[]{roomData.roomId});
                                return;
                        }
                    }
                }
                
            }
            var sceneRegionIdList = Table<tScene>.FindItemByID(sceneId).region_list;
            foreach (var regionId in sceneRegionIdList)
            {
                var region = sceneModel.GetRegionData(regionId);

                // Regions with no entry in SceneModel are skipped; a Lock region is not skipped,
                // so it can become the target.
                if (region == null || region.state == BuildStates.Open) continue;
                Jump2RegionById(new Object[]{regionId});
                return;
            }
        }
        
        /// <summary>
        /// param[0] is a boxed eRoomType. The room is chosen the same way as in Jump2RoomByType,
        /// but only the camera moves; no panel event is sent.
        /// </summary>
        private static void Zoom2RoomByType(Object[] param)
        {
            var type = (eRoomType) param[0];
            foreach (var (_,region) in GamePlayer.GetModel<SceneModel>().CurSceneData.regions)
            {
                if (region.state == BuildStates.Open)
                {
                    foreach (var (id, room) in region.rooms)
                    {
                        if (room.RoomConfig().roomtype == type && room.state != BuildStates.Lock)
                        {
                            EventCollection.RoomZoomEvent.roomId = id;
                            EventEmitter.Emit(EventCollection.RoomZoomEvent);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// param[0] must be a boxed Entity.EntityType. The camera targets the world position of the
        /// entity that EntityManager returns for that type, using NormalZoom with keepOffset false;
        /// if there is no entity, no event is sent.
        /// </summary>
        private static void Zoom2TargetEntity(Object[] param)
        {
            var entity = EntityManager.GetEntityByType((Entity.EntityType) param[0]);
            if (entity != null)
            {
                EventCollection.CameraZoomTargetEvent.targetPos = entity.GameObject.transform.position;
                EventCollection.CameraZoomTargetEvent.zoomType = CameraZoomType.NormalZoom;
                EventCollection.CameraZoomTargetEvent.keepOffset = false;
                EventEmitter.Emit(EventCollection.CameraZoomTargetEvent);
            }
        }

        /// <summary>
        /// Arguments: a boxed uint task id and a boxed eRoomType. Each call zooms to the next Open
        /// room of that type in Open regions, cycling through them. Example with three matching
        /// rooms A, B, C and the same task and type each time: successive calls zoom to A, B, C,
        /// then A again. If there is no Open room of the type, it hands off to
        /// Jump2UnOpenRoomByType.
        /// </summary>
        private static void JumpRoomListByType(object[] param)
        {
            var id = (uint) param[0];
            var type = (eRoomType) param[1];

            // A new task id or room type restarts the cycle at the first room.
            if (id != taskId)
            {
                jumpIndex = 0;
            }

            if (type != jumpRoomType)
            {
                jumpIndex = 0;
            }
            taskId = id;
            jumpRoomType = type;
            
            // The candidate list is rebuilt on every call, so rooms opened since the previous call
            // join it; its order follows dictionary enumeration.
            var target = new List<uint>();
            foreach (var (_,region) in GamePlayer.GetModel<SceneModel>().CurSceneData.regions)
            {
                if (region.state == BuildStates.Open)
                {
                    foreach (var (key, room) in region.rooms)
                    {
                        if (room.RoomConfig().roomtype == type && room.state == BuildStates.Open)
                        {
                            target.Add(key);
                        }
                    }
                }
            }

            if (target.Count > 0)
            {
                EventCollection.RoomZoomEvent.roomId = target[jumpIndex];
                EventEmitter.Emit(EventCollection.RoomZoomEvent);
                // Advance after use and wrap around: with 3 rooms, index 2 becomes 0.
                jumpIndex = (jumpIndex + 1)%target.Count;
            }
            else
            {
                Jump2UnOpenRoomByType(new Object[]{type});
            }
        }

        /// <summary>
        /// Arguments: a boxed eRoomType and a boxed float threshold. For each Open region, the
        /// first Open room of the type whose RoomUpgradeValue is below the threshold gets its panel
        /// opened at the upgradable furniture index; failing that, the first UnBuilt room of the
        /// type below the threshold in the same region. After that, UnBuilt containers whose config
        /// lists a room of that type are tried.
        /// </summary>
        private static void JumpTypeRoomByUpgradeValue(object[] param)
        {
            var type = (eRoomType) param[0];
            // param[1] must be a boxed float; a boxed double or int throws InvalidCastException
            // when unboxed.
            var lowestUpgradeValue = (float) param[1];
            var sceneModel = GamePlayer.GetModel<SceneModel>();
            var roomModel = GamePlayer.GetModel<RoomModel>();
            var data = sceneModel.CurSceneData.regions;
            foreach (var (_,region) in data)
            {
                if (region.state == BuildStates.Open)
                {
                    foreach (var (key, room) in region.rooms)
                    {
                        if (room.RoomConfig().roomtype != type || room.state != BuildStates.Open ||
                            roomModel.RoomUpgradeValue(key) >= lowestUpgradeValue) continue;
                        var furIndex = sceneModel.GetUpgradableFurIndex(key);
                        EventCollection.ClickRegionOrRoomEvent.openWay = BuildViewOpenWay.Room;
                        // The filter means room.state is Open here, so this gives RoomInfo; in the
                        // second loop the state is UnBuilt, which gives RoomBuilding.
                        EventCollection.ClickRegionOrRoomEvent.entry =
                            room.state switch
                            {
                                BuildStates.Open => SystemEntry.RoomInfo,
                                BuildStates.UnBuilt => SystemEntry.RoomBuilding,
                                BuildStates.Building => SystemEntry.BuildFaster
                            };
                        EventCollection.ClickRegionOrRoomEvent.roomId = key;
                        EventCollection.ClickRegionOrRoomEvent.furIndex = furIndex;
                        EventEmitter.Emit(EventCollection.ClickRegionOrRoomEvent);
                        return;
                    }
                    foreach (var (key, room) in region.rooms)
                    {
                        if (room.RoomConfig().roomtype != type || room.state != BuildStates.UnBuilt ||
                            roomModel.RoomUpgradeValue(key) >= lowestUpgradeValue) continue;
                        var furIndex = sceneModel.GetUpgradableFurIndex(key);
                        EventCollection.ClickRegionOrRoomEvent.openWay = BuildViewOpenWay.Room;
                        EventCollection.ClickRegionOrRoomEvent.entry =
                            room.state switch
                            {
                                BuildStates.Open => SystemEntry.RoomInfo,
                                BuildStates.UnBuilt => SystemEntry.RoomBuilding,
                                BuildStates.Building => SystemEntry.BuildFaster
                            };
                        EventCollection.ClickRegionOrRoomEvent.roomId = key;
                        EventCollection.ClickRegionOrRoomEvent.furIndex = furIndex;
                        EventEmitter.Emit(EventCollection.ClickRegionOrRoomEvent);
                        return;
                    }
                }
            }

            foreach (var (id,region) in data)
            {
                // Only UnBuilt regions count here; Building regions are skipped, unlike in the
                // container passes of the furniture searches.
                if (region.RegionConfig().level == RegionType.RoomContainer && region.state == BuildStates.UnBuilt)
                {
                    foreach (var roomId in region.RegionConfig().room_list)
                    {
                        var room = Table<tRoom>.FindItemByID(roomId);
                        // The first room id of the type in room_list is enough, since the jump
                        // goes to the region.
                        if(room.roomtype != type) continue;
                        Jump2RegionById(new object[]{id});
                        return;
                    }
                }
            }
            
            foreach (var (id,region) in data)
            {
                if (region.RegionConfig().level == RegionType.RegionContainer && region.state == BuildStates.UnBuilt)
                {
                    foreach (var roomContainerId in region.RegionConfig().room_list)
                    {
                        var tRegion = Table<tRegion>.FindItemByID(roomContainerId);
                        foreach (var roomId in tRegion.room_list)
                        {
                            var room = Table<tRoom>.FindItemByID(roomId);
                            if(room.roomtype != type) continue;
                            Jump2RegionById(new object[]{id});
                            return;
                        }
                    }
                }
            }
        }
        
        
        /// <summary>
        /// Arguments: a boxed SubRegionFunc and a boxed float threshold. Among Open RoomContainer
        /// regions of that config type whose GetRegionUpgradeValue is below the threshold, it opens
        /// the first room whose RoomUpgradeValue is below 1. If none qualifies, it opens the first
        /// UnBuilt container of that type below the threshold.
        /// </summary>
        private static void JumpTypeRoomContainerByUpgradeValue(object[] param)
        {
            var type = (SubRegionFunc) param[0];
            var lowestUpgradeValue = (float) param[1];
            var sceneModel = GamePlayer.GetModel<SceneModel>();
            var roomModel = GamePlayer.GetModel<RoomModel>();
            var data = sceneModel.CurSceneData.regions;
            foreach (var (key,region) in data)
            {
                if (region.RegionConfig().level == RegionType.RoomContainer && region.state == BuildStates.Open && region.RegionConfig().type == type)
                {
                    // A container at or above the threshold is skipped; for example, with a
                    // threshold of 0.8 a value of 0.8 is skipped and 0.79 is searched.
                    if (roomModel.GetRegionUpgradeValue(key) >= lowestUpgradeValue) continue;
                    foreach (var (id,room) in region.rooms)
                    {
                        // Written as !(x < 1), so a room whose value is 1 or more, or NaN, is
                        // skipped.
                        if(!(roomModel.RoomUpgradeValue(id) < 1)) continue;
                        Jump2RoomById(new object[]{id});
                        return;
                    }
                }
            }

            foreach (var (key,region) in data)
            {
                // UnBuilt containers are matched on the same type and threshold but opened as a
                // region rather than a room.
                if (region.RegionConfig().level == RegionType.RoomContainer && region.state == BuildStates.UnBuilt && region.RegionConfig().type == type)
                {
                    if (roomModel.GetRegionUpgradeValue(key) >= lowestUpgradeValue) continue;
                    Jump2RegionById(new object[]{key});
                    return;
                }
            }
        }
        

        #endregion lua 调用结束
    }
}
