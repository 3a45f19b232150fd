namespace Peldatia.Game.Tables{
	using System;

	/// <summary>
	/// Wrapper that holds every row of the table in one serialized array.
	/// </summary>
	[Serializable]
	public class tAdPushSc:ScTable
	{
		public tAdPush[] items;
	}
	
	/// <summary>
	/// 广告推送条件的整合
    /// 表9
	/// </summary>
	[Serializable]
	public class tAdPush : TableItem
	{
		/// <summary>
		/// 条件类型
		/// </summary>
		public eAdPushType type;

		/// <summary>
		/// 广告id type类型对应的广告id
		/// </summary>
		public uint ADId;

		/// <summary>
		/// 冷却时间
		/// </summary>
		public uint ADCd;

		/// <summary>
		/// 广告单局结束推送次数，在错过广告后，不会结束推送
		/// </summary>
		public int pushLimitInGameDay;

		/// <summary>
		/// 参数列表(1:停留时间、2:压线时人数) b
		/// </summary>
		public int[] parameter;
 	}
}
