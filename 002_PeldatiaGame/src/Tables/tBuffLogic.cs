namespace Peldatia.Game.Tables{
	using System;

	/// <summary>
	/// Wrapper that holds every tBuffLogic row.
	/// </summary>
	[Serializable]
	public class tBuffLogicSc:ScTable
	{
		public tBuffLogic[] items;
	}
	
	/// <summary>
	/// 预留，暂时不使用，需要等待临界点时间内完全相同，每日结束时清除0点全部相同，玩家修改是否会变
	/// 性格系统子表-性格解锁性格（待定）
	/// 表19
	/// </summary>
	[Serializable]
	public class tBuffLogic : TableItem
	{
		/// <summary>
		/// Buff生效逻辑
		/// </summary>
		public eBuffLogicType buffLogicType;

		/// <summary>
		/// Buff生效参数，根据生效逻辑类型有对应的参数格式
		/// </summary>
		public int[] buffParams;
 	}
}
