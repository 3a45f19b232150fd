/*
 * Region rows that form a containment hierarchy: a RegionContainer's room_list holds ids of other
 * tRegion rows, and a RoomContainer's room_list holds tRoom ids. Two static lookups walk upward,
 * each returning the first container whose list holds a given id. GetBedLimitInRegion walks
 * downward to the rooms and sums bed capacity from their furniture. Queue and Riot parse their
 * strings on first read and cache the results per row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.Serialization;

namespace Peldatia.Game.Tables
{
    [System.Serializable]
    public class tRegionSc:ScTable
    {
        public tRegion[] items;
    }
    
    /// <summary>
    /// 区表
    /// </summary>
    [System.Serializable]
    public class tRegion : TableItem<tRegion>
    {
        public uint name;                 // 名字
        public uint desc;                 // 描述
        public uint patientDesc;         // 病人管理处的介绍
        public RegionType level; // 类型 场景，区 园
        public RegionFunc region; // 功能 后勤 病人
        public SubRegionFunc type; // 功能下面的子项  停车类  心理类  场景类
        public int ifLive; // 是否是活动场景
        public ERankLevel rank; // 解锁等级
        public uint unlock_condition; //防止策划未修改json
        public uint[] room_list; // 园内包含的区列表;room内的房间列表
        public BuildStates start; // 初始建筑状态
        public string point; // 建造点的锚点
        public long[] build_cost; // 建造/解锁所需的金钱
        public long build_time; // 建造时间
        public int build_water; // 建造/解锁水消耗
        public int build_power; // 建造/解锁热能消耗
        public uint[] upgrade_desc; // 升级描述
        public string[] upgrade_icon; // 升级头标
        public string object_name; // 场景物体
        public uint build_name; // 建造技能名
        public string picture; // 解锁图片
        // 病人队列
        public string queue;
        [NonSerialized]
        private Dictionary<long, long> _queue;
        public IReadOnlyDictionary<long, long> Queue
        {
            get
            {
                // Parsed once per row and handed out through a read-only interface, so callers do
                // not change the cached map through this property.
                if (_queue == null)
                {
                    _queue = queue.ToObject<Dictionary<long,long>>();
                }

                return _queue;
            }
        }

        public string icon; //界面icon
        public int sppatient; // sp需求
        public int rate;   // 解锁概率区
        public float rubbishTime;  //垃圾生成时间
        public string riot;
        
        private float[][] _riot;
        public float[][] Riot
        {
            get
            {
                if (_riot == null)
                {
                    _riot = riot.ToObject<float[][]>();
                }

                return _riot;
            }
        }


        public int[] crazyPatient; //情绪表格计算值的临界值
        public int nurseCheckAmoumt; //护士需要检查多少个病人
        /// <summary>
        /// 获取区域容器关联的房间信息
        /// </summary>
        /// <param name="roomId"></param>
        /// <returns></returns>
        public static tRegion GetRoomContainerByRoomId(uint roomId)
        {
            // Linear scan of all rows in TableValues order; the first RoomContainer listing roomId
            // is returned, or null when none does.
            foreach (var tRegion in Table<tRegion>.TableValues)
            {
                if (tRegion.level == RegionType.RoomContainer)
                {
                    foreach (var room_list in tRegion.room_list)
                    {
                        if (room_list == roomId)
                        {
                            return tRegion;
                        }
                    }
                }
            }
            return null;

        }
        /// <summary>
        /// 获取区域容器关联的房间信息
        /// </summary>
        /// <param name="roomContainerId"></param>
        /// <returns></returns>
        public static tRegion GetRegionContainerByRoomContainerId(uint roomContainerId)
        {
            // The same scan one level up: it finds the first RegionContainer whose room_list
            // includes the room container id.
            foreach (var tRegion in Table<tRegion>.TableValues)
            {
                if (tRegion.level == RegionType.RegionContainer)
                {
                    foreach (var room_list in tRegion.room_list)
                    {
                        if (room_list == roomContainerId)
                        {
                            return tRegion;
                        }
                    }
                }
            }

            return null;

        }

        // 确定房间
        public int GetRoomIndex(uint roomId)
        {
            // Returns the first position of roomId. An id that is not in the list also returns 0,
            // the same as the first slot.
            for (int i = 0; i < room_list.Length; i++)
            {
                if (room_list[i] == roomId)
                {
                    return i;
                }
            }

            return 0;

        }
        /// <summary>
        /// 获取区域的床位限制
        /// </summary>
        /// <param name="sceneId"></param>
        /// <param name="regionId"></param>
        /// <returns></returns>
        public static long GetBedLimitInRegion(uint sceneId, uint regionId)
        {
            long count = 0;
            var regionConfig = Table<tRegion>.FindItemByID(regionId);
            if (regionConfig == null)
            {
                // An unknown region contributes no beds.
                return 0;
            }
            
            // Furniture whose type id equals this global value counts as a bed; the row is read on
            // every call.
            var bedTypeId = Table<tGlobal>.FindItemByID(20219).intValue;
            // Inside this local function, r is the scene id passed in, not the container id used
            // by the loop below. Capacity is added to count through the closure.
            void GetBedCountInRoom(uint r,uint roomId)
            {
                var furs = Table<tRoom>.FindItemByID(roomId).GetFurList;
                if (furs == null)
                {
                    return;
                }
                foreach (var fur in furs)
                {
                    // Element 0 of each furniture entry is a furniture type id. Only bed entries
                    // add capacity, taken from the prefab of that furniture's highest level in
                    // scene r.
                    var furConfig = Table<tFurnitureType>.FindItemByID((uint)fur[0]);
                    if (fur[0]==bedTypeId)
                    {
                        var level = tFurniture.GetFurMaxLevel(furConfig.id, r);
                        var prefab = tFurniture.GetConfig(furConfig.id, level, r).prefab;
                        var furPrefab = Table<tFurniturePrefab>.FindItemByID(prefab);
                        count+=furPrefab.capacity;
                    }
                }
            }
            
            // A RegionContainer is expanded two levels, first containers and then rooms; two room
            // containers of three rooms each mean six rooms are visited. Any other level treats
            // room_list as room ids directly.
            if (regionConfig.level == RegionType.RegionContainer)
            {
                foreach (var r in regionConfig.room_list)
                {
                    var containerConfig = Table<tRegion>.FindItemByID(r);
                    foreach (var roomId in containerConfig.room_list)
                    {
                        GetBedCountInRoom(sceneId,roomId);
                    }
                }
                
            }
            else
            {
                foreach (var roomId in regionConfig.room_list)
                {
                    GetBedCountInRoom(sceneId,roomId);
                }
            }

            return count;
        }
    }
}
