using System;
using UnityEngine.Scripting;
namespace Peldatia.Game.Tables
{
/// <summary>
/// Wrapper that holds every tDropGroup row.
/// </summary>
[Serializable]
public class tDropGroupSc:ScTable
{
	public tDropGroup[] items;
}


/// <summary>
/// 掉落的组成
/// 表2
/// </summary>
[Serializable]
public class tDropGroup : TableItem<tDropGroup>
{
	/// <summary>
	/// 道具list，是二元数组的形式，每组数据表示一种可能性。 二维序列化时自动映射，默认为二维.第一个参数为道具IDs，第二个参数为百分比
	/// </summary>
	public uint[] itemIdGroups;

	/// <summary>
	/// 掉落数量类型
	/// </summary>
	public eDropCountType countType;

	/// <summary>
	/// 掉落数量
	/// </summary>
	public long[] itemsCount;


    /// <summary>
    /// 获取掉落组掉落列表
    /// </summary>
	public static uint[] GetItemIdGroups(uint groupId)
	{
		// Returns null when no group has this id.
		tDropGroup tg = Table<tDropGroup>.FindItemByID(groupId);
		if(tg != null)
		{
			return tg.itemIdGroups;
		}
		return null;
	}
}
}
