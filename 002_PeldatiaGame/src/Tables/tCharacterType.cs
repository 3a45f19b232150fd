using UnityEngine;
using Peldatia.FirmWare;

namespace Peldatia.Game.Tables{
	using System;

	/// <summary>
	/// Wrapper that holds every tCharacterType row.
	/// </summary>
	[Serializable]
	public class tCharacterTypeSc:ScTable
	{
		public tCharacterType[] items;
	}
	
	/// <summary>
	/// 角色类型游客生成的基础参数表
    /// 表15
	/// </summary>
	[Serializable]
	public class tCharacterType : TableItem<tCharacterType>
	{
		/// <summary>
		/// 角色类型
		/// </summary>
		public eCharacterType type;

		/// <summary>
		/// 对应多态类
		/// </summary>
		public int dummy;

		/// <summary>
		/// 角色名字
		/// </summary>
		public uint name;

		/// <summary>
		/// 角色描述
		/// </summary>
		public uint desc;

		/// <summary>
		/// 角色大图
		/// </summary>
		public string picture;

		/// <summary>
		/// g各种小图和界面接口
		/// </summary>
		public string icon;

		/// <summary>
		/// 统计界面的大图
		/// </summary>
		public string statisticsIcon;

		/// <summary>
		/// 角色生成的默认动作
		/// </summary>
		public uint act_default;

		/// <summary>
		/// 状态点火顺序
		/// </summary>
		public eState[] fire_order;

		/// <summary>
		/// 对应状态类型tAI  无效如肥肠
		/// </summary>
		public eState[] eState;

		/// <summary>
		/// 角色每次拿取的产量（可能为-1或者0）
		/// </summary>
		public int product_take;

		/// <summary>
		/// Raw binding values, read as the table stores them.
		/// </summary>
		public eRoomType bindingRoomType;

		public uint bindingFurType;
 	}
}
