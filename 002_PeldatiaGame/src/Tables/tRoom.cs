/*
 * Room rows with lazily parsed lists and static queries across the table. GetFurList and
 * GetProduct parse their strings on first read and cache the jagged arrays per row; both stay null
 * when the source string is null. GetRoomGroup and GetRoomInGroup find rows by group and order,
 * and return null after logging when the lookup throws. GetStatisticsRooms walks from scene to
 * region to room container to room. RoomHasIncome checks a room's furniture types for the AddCash
 * status.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;

namespace Peldatia.Game.Tables
{
    [System.Serializable]
    public class tRoomSc:ScTable
    {
        public tRoom[] items;
    }
    
    /// <summary>
    /// 房间表
    /// </summary>
    [System.Serializable]
    public class tRoom : TableItem<tRoom>
    {
        public string point; // 锚点
        public eRoomType roomtype; // 房间类型
        public int type; // 房间分类  医学类  垃圾类  停车类  管理类 变电箱类 O2类
        public uint name;
        public uint statusName; //房间状态名称
        public string icon; // 界面icon
        public string object_name; // 场景物体
        public int room_des; // 房间简介
        public string picture; // 地图图片icon
        public uint unlock;//解锁区域
        public BuildStates start; //初始建筑状态
        public long[] build_cost; // 建造/解锁所需的金钱
        public long unlock_times; // 解锁所需的时间
        public long build_water; // 建造/解锁水消耗
        public long build_power; // 建造/解锁热能消耗
        public string tFur_list; // 房间内家具列表
        private int[][] _fur_list;
        public int[][] GetFurList
        {
            get
            {
                // Only a non-null string is parsed, so a room without furniture keeps returning
                // null. RoomHasIncome and tRegion.GetBedLimitInRegion read element 0 of each entry
                // as a furniture type id.
                if (_fur_list == null && tFur_list != null)
                {
                    _fur_list = tFur_list.ToObject<int[][]>();
                }

                return _fur_list;
            }
        }
        
        public string[] tFurPoint; // 家具位置
        public string room_audio; // 音效
        public uint[] upgrade_desc; // 升级描述
        public string[] upgrade_icon; // 升级头标
        public string[] legend_icon; // 传奇对象图片
        public uint[] legend_name; // 传奇对象名字
        public uint[] legend_desc; // 传奇对象描述
        public uint build_name; // 建造技能名
        public int group;
        public int order;
        public int statistics;//是否在医院管理员界面体现
        public int statisticsOrder;//医院管理员界面展现队列
        public string product; // 配置房间会有耗材操作记住这里一定要设置
        public eCharacterType producer;
        private long[][] _product;
        public long[][] GetProduct
        {
            get
            {
                if (_product == null && product != null)
                {
                    _product = product.ToObject<long[][]>();
                }

                return _product;
            }
        }
        public long startIncome;      //初始化进入的金额
        
        // 耗材
        public int consumablesOn; // 耗材开关
        public string consumablesIcon; // 耗材 图标
        public EnumDefine.ItemType consumablesType; // 耗材类型
        public int posMove; // 耗材位置移动开关
        public int staffLimit;
        public int activeStaffLimit;
        public int consumablesAmount; // 耗材配置数量
        public eRoomType consumablesRoot; // 耗材指定房间主体
        public eState[] consumablesEvent; // 耗材指定房间主体状态
        public eCharacterType consumCharacter; // 耗材指定角色
        public eState[] consumEvent;
        public int[] residentStaff; // 房间 配置员工

        public (uint, long) GetProductCost(uint productId)
        {
            // Each miss falls back to (1, 0): no product list, no row for productId, or a matching
            // row shorter than four entries.
            if (GetProduct == null)
            {
                return (1, 0);
            }
            foreach (var item in GetProduct)
            {
                if (item[0] == productId)
                {
                    if (item.Length < 4)
                    {
                        return (1, 0);
                    }

                    // Element 0 is the product id, and elements 2 and 3 form the result, so [101,
                    // 5, 2, 300] gives (2, 300); element 1 is not read here.
                    return ((uint)item[2], item[3]);
                }
            }

            return (1, 0);
        }

        public static tRoom[] GetRoomGroup(int group)
        {
            var dic = new Dictionary<string, long>();
            dic.Add("group",group);
            tRoom[] arr=null;
            // Any exception from the lookup is caught; arr is still null then, so the failure is
            // logged and null is returned. A lookup that does not throw returns its own result
            // unchanged.
            try
            {
                arr=Table<tRoom>.FinItemsByMatch(dic);
                
            }
            catch (Exception e)
            {
                if (arr == null)
                {
                  ULogger.DbgWithColor(1,Color.red,$"房间组{group}不存在");
                }
            }

            return arr;
        }

        public static tRoom GetRoomInGroup(int group, int order)
        {
            tRoom tRoom = null;
            var dic = new Dictionary<string, long>();
            dic.Add("group",group);
            dic.Add("order",order);
            try
            {
                // Indexing [0] throws when no row matches, and the catch turns that into a logged
                // message and a null result.
                tRoom = Table<tRoom>.FinItemsByMatch(dic)[0];
            }
            catch (Exception e)
            {
                if (tRoom == null)
                {
                    ULogger.DbgWithColor(1,Color.red,$"房间,组:{group},序:{order}不存在");
                }
            }

            return tRoom;

        }

        /// <summary>
        /// 获取统计表字段
        /// </summary>
        /// <param name="sceneId"></param>
        /// <returns></returns>
        public static uint[] GetStatisticsRooms(uint sceneId)
        {
            // 8 is only the initial capacity; the list grows as rooms are added.
            var roomIds =new List<uint>(8);
            var sceneConfig = Table<tScene>.FindItemByID(sceneId);
            foreach (var regionId in sceneConfig.region_list)
            {
                var region = Table<tRegion>.FindItemByID(regionId);
                // RegionContainers are expanded through their room containers down to rooms; other
                // regions list room ids directly.
                if (region.level == RegionType.RegionContainer)
                {
                    foreach (var containerId in region.room_list)
                    {
                        var container = Table<tRegion>.FindItemByID(containerId);
                        foreach (var roomId in container.room_list)
                        {
                            var room = Table<tRoom>.FindItemByID(roomId);
                            if (room.statistics == 1)
                            {
                                // statisticsOrder is 1-based, so order 1 is placed at position 0
                                // through the InsertList extension. Only rooms whose statistics
                                // equals 1 are included.
                                roomIds.InsertList(room.statisticsOrder-1, room.id);
                            }
                        }
                    }

                }
                else
                {
                    foreach (var roomId in Table<tRegion>.FindItemByID(regionId).room_list)
                    {
                        var room = Table<tRoom>.FindItemByID(roomId);
                        if (room.statistics == 1)
                        {
                            roomIds.InsertList(room.statisticsOrder-1, room.id);
                        }
                    }
                }
            }
            return roomIds.ToArray();
        }

        /// <summary>
        /// 房间是否有收入
        /// </summary>
        /// <param name="roomId"></param>
        /// <returns></returns>
        public static bool RoomHasIncome(uint roomId)
        {
            var roomCfg = Table<tRoom>.FindItemByID(roomId);
            var furs = roomCfg.GetFurList;
            if (furs == null)
            {
                return false;
            }

            foreach (var fur in furs)
            {
                // Returns as soon as one furniture type has the AddCash status; a room with no
                // furniture list has no income.
                if (tFurnitureType.HasStatus((uint)fur[0],Attributes.AddCash))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
