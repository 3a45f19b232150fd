using UnityEngine;

namespace Peldatia.Game.Tables{
	using System;

	/// <summary>
	/// Wrapper that holds every tFurnitureAnimation row.
	/// </summary>
	[Serializable]
	public class tFurnitureAnimationSc:ScTable
	{
		public tFurnitureAnimation[] items;
	}
	
	/// <summary>
	/// 角色互动坐标相关数据
    /// 表6
	/// </summary>
	[Serializable]
	public class tFurnitureAnimation : TableItem
	{
		/// <summary>
		/// 角色类型预消耗
		/// </summary>
		public eCharacterType npcType;

		/// <summary>
		/// 建筑表
		/// </summary>
		public uint tFurnitureTypeId;

		/// <summary>
		/// 道具数量 预消耗
		/// </summary>
		public int capacityIndex;

		/// <summary>
		/// 角色采取的行为
		/// </summary>
		public eActType actType;

		/// <summary>
		/// 角色进入场景的位置
		/// </summary>
		public Vector3 location_start;

		/// <summary>
		/// 角色与道具互动的位置
		/// </summary>
		public Vector3 location_action;

		/// <summary>
		/// 角色与道具互动时的朝向
		/// </summary>
		public Vector3 rotation_action;

		/// <summary>
		/// 角色角色
		/// </summary>
		public uint actionRole;

		/// <summary>
		/// 道具互动时挂点预制体默认
		/// </summary>
		public string actionFurDefault;

		/// <summary>
		/// 道具互动时挂点预制体
		/// </summary>
		public string actionFur;

		/// <summary>
		/// mot赋值的骨骼名  对于箱子打开不同的挂点
		/// </summary>
		public string motBone;
		
		/// <summary>
		/// 是否生成影子 
		/// </summary>
		public int shadow;
	}
}
