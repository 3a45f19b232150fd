/*
 * tRoomListSc carries tRoomRegion rows, each holding unlock, cost, time and room list fields with
 * no logic.
 */
namespace Peldatia.Game.Tables
{
    [System.Serializable]
    public class tRoomListSc:ScTable
    {
        public tRoomRegion[] items;
    }
    
    
    [System.Serializable]
    public class tRoomRegion : TableItem
    {
        public uint unlock; // 解锁的建筑区id
        public uint cost_type; // 购买所需的货币
        public long cost; // 购买价格
        public int time; // 购买需要的时间
        public int[] room_list; // 包含的房间
    }
}
