/*
 * Defines item rows and the fixed ids of two resources. tItemSc carries the rows in items. Each
 * tItem holds display and cost fields, plus a status string that GetStatus parses into a jagged
 * long array on first call and caches per row.
 */
using System;
using Newtonsoft.Json;

namespace Peldatia.Game.Tables
{
    
    // 资源ID
    public class tItemId
    {
        public const uint Currency = 1;
        public const uint Diamond = 2; // 钻石
    }
    
    [System.Serializable]
    public class tItemSc:ScTable
    {
        public tItem[] items;
    }
    
    /// <summary>
    /// 物品类型
    /// </summary>
    [System.Serializable]
    public class tItem : TableItem<tItem>
    {
        public EnumDefine.ItemType itemType;
        public uint diamondValue;
        public string spicon;
        public string icon;
        public string big_icon;
        public uint name;
        public uint desc;
        // 带代币的icon提示
        public string node;
        // 物品使用状态列表
        public string status;    //  物品使用效果 调用函数
        private long[][] _status;
        /// <summary>
        /// 状态列表
        /// </summary>
        /// <returns></returns>
        public long[][] GetStatus()
        {
            // Parsed once per row, and every later call returns the same cached array, so changes
            // made to it persist.
            if (_status is null)
            {
                _status = status.ToObject<long[][]>();
            }

            return _status;
        }
        public eRoomType productRoom; // 出现的房间
        public long change; // 批量建造所需的钻石
        public uint dropGroup;
        public int belong; //归属
    }
}
