/*
 * Saved per-room statistics: item counts, a cure count, and item counts grouped by a uint key,
 * with ProtoMember numbers fixing the save format.
 */
using System.Collections.Generic;
using Peldatia.FirmWare;
using ProtoBuf;
namespace Peldatia.Game;
//统计每个诊室的数据
[ProtoContract]
public class CurRoomData : DataTableBase
{
    [ProtoMember(1)]
    public Dictionary<EnumDefine.ItemType, int> roomItemCount = new Dictionary<EnumDefine.ItemType, int>();
    [ProtoMember(2)]
    public long cureCount;
    [ProtoMember(3)]
    public Dictionary<uint, Dictionary<EnumDefine.ItemType, long>> roomItemCountDict = new Dictionary<uint, Dictionary<EnumDefine.ItemType, long>>();
}

public class RoomItem
{
    //当前诊室id，诊室类型，篮子数量
    public uint itemId;
    public int count;
    public int preCount;

    /// <summary>
    /// Counts start at zero for a new item id.
    /// </summary>
    public RoomItem(uint id)
    {
        itemId = id;
        count = 0;
        preCount = 0;
    }
    //重置数据为0，从下一场景开始新计数
    public void Clear()
    {
        count = 0;
        preCount = 0;
    }
}
