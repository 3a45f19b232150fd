/*
 * Defines save data serialized with protobuf-net: a player-wide record of per-scene maps, and a
 * per-scene tree of regions, rooms and furniture, with each level keyed by uint ids. Only members
 * tagged ProtoMember are written. The cached table rows and the Attributes maps exist only at
 * runtime and start empty after loading. RegionData and RoomData look up their config row by id on
 * first request and reuse it on later calls.
 */
using System.Collections.Generic;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using ProtoBuf;
using UnityEngine;

namespace Peldatia.Game
{
    [ProtoContract]
    public class PlayerScenesData:DataTableBase
    {
        [ProtoMember(1)]
        public uint location = 0;
        /// <summary>
        /// Nested map from a uint key to per-ERankLevel counts, pre-sized for two entries.
        /// </summary>
        [ProtoMember(2)]
        public Dictionary<uint, Dictionary<ERankLevel, int>> scenePatientRecord = new Dictionary<uint, Dictionary<ERankLevel, int>>(2);
        /// <summary>
        /// 进入离线化模式的时间(上次退出游戏的时间)
        /// </summary>
        [ProtoMember(3)]
        public Dictionary<uint, long> sceneOfflineTime = new Dictionary<uint, long>(8);
        /// <summary>
        /// 各个场景是否入住过
        /// </summary>
        [ProtoMember(4)]
        public HashSet<uint> sceneVisited=new HashSet<uint>(8);
        /// <summary>
        /// 离线收入
        /// </summary>
        [ProtoMember(5)]
        public Dictionary<uint,long> sceneOfflineInCome=new Dictionary<uint,long>(8);
        /// <summary>
        /// 场景升级消耗的金币、物品等
        /// </summary>
        [ProtoMember(6)]
        public Dictionary<uint,SceneUpgradeCost> sceneUpgradeCost=new Dictionary<uint, SceneUpgradeCost>();
    }
    
    [ProtoContract]
    public class SceneData : DataTableBase
    {
        //场景id
        [ProtoMember(1)]
        public uint sceneId;

        //区域字典 key是区域id
        [ProtoMember(2)]
        public Dictionary<uint, RegionData> regions;

        [ProtoMember(3)]
        public bool firstTimeEnter = true;
        /// <summary>
        /// 场景装修用的货币
        /// </summary>
        [ProtoMember(4)]
        public Dictionary<uint, ELong> currencyDict = new Dictionary<uint, ELong>(8);
    }
    [ProtoContract]
    public class RegionData
    {
        //区域id
        [ProtoMember(1)]
        public uint regionId;
        //当前区域的状态  建造状态自动推进
        [ProtoMember(2)]
        public BuildStates state;
        //当前区域建造经历的时间
        [ProtoMember(3)]
        public float buildTimer;

        /// <summary>
        /// Lazy cache for the region's config row; it is not a ProtoMember, so it is rebuilt after
        /// deserialization.
        /// </summary>
        private tRegion _tRegionConfig;

        /// <summary>
        /// If the lookup returns null, nothing is cached and the table is queried again on the next
        /// call.
        /// </summary>
        public tRegion RegionConfig()
        {
            if (_tRegionConfig == null)
            {
                _tRegionConfig = Table<tRegion>.FindItemByID(regionId);
            }

            return _tRegionConfig;
        }


        //区域的房间数据 key是房间ID
        [ProtoMember(4)]
        public Dictionary<uint, RoomData> rooms = new(16);
    }
    /// <summary>
    /// Each room stores its owning regionId besides sitting in RegionData.rooms; listFurData has no
    /// initializer, so it is null until assigned or filled by deserialization.
    /// </summary>
    [ProtoContract]
    public class RoomData
    {
        //房间id
        [ProtoMember(1)]
        public uint roomId;
        //当前房间的状态  建造状态自动推进
        [ProtoMember(2)]
        public BuildStates state;
        //当前房间建造经历的时间
        [ProtoMember(3)]
        public float buildTimer;
        //当前房间持续产生的货币id
        [ProtoMember(4)]
        public uint productItemId;
        //当前房间内的家具：key就是数组下表
        [ProtoMember(5)]
        public Dictionary<int,Furniture> listFurData;
        //当前房间所在的区域
        [ProtoMember(6)]
        public uint regionId;

        /// <summary>
        /// Same lazy lookup as RegionData, keyed by roomId.
        /// </summary>
        private tRoom _tRoomConfig;
        
        public tRoom RoomConfig()
        {
            if (_tRoomConfig == null)
            {
                _tRoomConfig = Table<tRoom>.FindItemByID(roomId);
            }

            return _tRoomConfig;
        }
     
        /// <summary>
        /// Runtime-only totals, excluded from saves.
        /// </summary>
        [ProtoIgnore]
        public Dictionary<Attributes, long> Attributes { get; private set; } = new Dictionary<Attributes, long>(4);
    }
    [ProtoContract]
    public class Furniture
    {
        //家具的类型ID
        [ProtoMember(1)]
        public uint typeId;
        //家具当前状态
        [ProtoMember(2)]
        public BuildStates buildState;
        //家具当前等级
        [ProtoMember(3)]
        public uint level;
        //家具的总升级次数，每升1级加1
        [ProtoMember(4)]
        public long upgradeTimes;
        //家具属性
        [ProtoIgnore]
        public Dictionary<Attributes, long> Attributes { get; private set; } = new Dictionary<Attributes, long>(4);
        /// <summary>
        /// Accumulates per attribute: the first value is inserted and later ones are added, so
        /// adding 5 and then 3 for the same attribute leaves 8.
        /// </summary>
        public void AddAttribute(Attributes attr,long value)
        {
            if (!Attributes.TryAdd(attr,value))
            {
                Attributes[attr] += value;
            }
        }
    }
    /// <summary>
    /// Together with PlayerScenesData.sceneUpgradeCost, costs are indexed by three uint keys before
    /// reaching a long amount.
    /// </summary>
    [ProtoContract]
    public class SceneUpgradeCost
    {
        [ProtoMember(1)]
        public Dictionary<uint,CurrencyCost> currencyCosts=new Dictionary<uint, CurrencyCost>();
    }
    [ProtoContract]
    public class CurrencyCost
    {
        [ProtoMember(1)]
        public Dictionary<uint, long> buildingCosts = new Dictionary<uint, long>();
    }
}
