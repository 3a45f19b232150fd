using UnityEngine;

namespace Peldatia.Game.Tables
{
	using System;

	/// <summary>
	/// Wrapper that holds every tFurniturePrefab row.
	/// </summary>
	[Serializable]
	public class tFurniturePrefabSc:ScTable
	{
		public tFurniturePrefab[] items;
	}
	
	/// <summary>
	/// 家具预制
    /// 表1
	/// </summary>
	[Serializable]
	public class tFurniturePrefab : TableItem<tFurniturePrefab>
	{
		/// <summary>
		/// 预制体
		/// </summary>
		public string prefab;

		/// <summary>
		/// 游客有效容量（几个目标位）
		/// </summary>
		public int capacity;
		
		/// <summary>
		/// 员工容量
		/// </summary>
		public int staff_capacity;
		
		/// <summary>
		/// 店铺 家具 icon
		/// </summary>
		public string icon;

		/// <summary>
		/// 家具描述 info_type/info_table/46  无/144
		/// </summary>
		public int describe;

		/// <summary>
		/// 改建筑在建造模式下的范围特效
		/// </summary>
		public uint furEffect;
	}
}
