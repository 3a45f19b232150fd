namespace Peldatia.Game.Tables{
	using System;

	/// <summary>
	/// Wrapper that holds every tBuff row.
	/// </summary>
	[Serializable]
	public class tBuffSc:ScTable
	{
		public tBuff[] items;
	}
	
	/// <summary>
	/// 预留，暂时不使用,游客身份：专注的游客/贵族/作弊者/工人，隐式效果：手贱、暴躁
	/// 性格系统表（待定）
	/// 表18
	/// </summary>
	[Serializable]
	public class tBuff : TableItem
	{
		/// <summary>
		/// Buff类型
		/// </summary>
		public eBuffType buffType;

		/// <summary>
		/// 是否显示
		/// </summary>
		public bool display;

		/// <summary>
		/// 为正向buff,true,为负向buff,则为false,若当前NPC生成携带了正向和负向Buff，取消各项负向buff，再加入正向buff
		/// </summary>
		public bool isDampening;

		/// <summary>
		/// 名称
		/// </summary>
		public uint name;

		/// <summary>
		/// 描述
		/// </summary>
		public uint description;

		/// <summary>
		/// 图标
		/// </summary>
		public string icon;

		/// <summary>
		/// 背景(效果)
		/// </summary>
		public uint effect;

		/// <summary>
		/// 相关性格buff
		/// </summary>
		public uint[] buffs;

		/// <summary>
		/// 持续时间
		/// </summary>
		public float duration;

		/// <summary>
		/// BUFF移除类型
		/// </summary>
		public eBuffClear clearType;
 	}
}
