namespace Peldatia.Game.Tables{
	using System;

	/// <summary>
	/// Wrapper that holds every tEffectRes row.
	/// </summary>
	[Serializable]
	public class tEffectResSc:ScTable
	{
		public tEffectRes[] items;
	}
	
	/// <summary>
	/// 特效资源表
    /// 表20
	/// </summary>
	[Serializable]
	public class tEffectRes : TableItem
	{
		/// <summary>
		/// 路径
		/// </summary>
		public string path;
		
		/// <summary>
		/// 类型
		/// </summary>
		public int type;
 	}
}
