namespace Peldatia.Game.Tables{
	using System;

	/// <summary>
	/// Wrapper that holds every tAlarmEvent row.
	/// </summary>
	[Serializable]
	public class tAlarmEventSc:ScTable
	{
		public tAlarmEvent[] items;
	}
	
	/// <summary>
	/// 惊天爆
    /// 警报事件结果表 表3
	/// </summary>
	[Serializable]
	public class tAlarmEvent : TableItem
	{
		/// <summary>
		/// 本次生效的buffId
		/// </summary>
		public uint[] buffId;

		/// <summary>
		/// 游客本次应变开启的新增/特殊状态
		/// </summary>
		public eState state;

		/// <summary>
		/// buff自带时间表
		/// </summary>
		public uint[] timetableBuff;

		/// <summary>
		/// 是否开启压制
		/// </summary>
		public bool pressure;

		/// <summary>
		/// 盗匪接近时的属性改变
		/// </summary>
		public Attributes[] attribute;

		/// <summary>
		/// 游客离开遗迹结束应变的条件
		/// </summary>
		public eAlarmEventEndCondition endCondition;

		/// <summary>
		/// 游客离开遗迹的速度  UTC以上二维表序列化  目前无寻路自动映射为一维序列化
		/// </summary>
		public long speed;

		/// <summary>
		/// 预埋
		/// </summary>
		public uint[] next;

		/// <summary>
		/// 结果类型
		/// </summary>
		public eAlarmEventResult results;

		/// <summary>
		/// 结果参数
		/// </summary>
		public int resultParameter;
 	}
}
