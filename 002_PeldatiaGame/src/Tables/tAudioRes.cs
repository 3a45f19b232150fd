namespace Peldatia.Game.Tables{
	using System;

	/// <summary>
	/// Wrapper that holds every tAudioRes row.
	/// </summary>
	[Serializable]
	public class tAudioResSc:ScTable
	{
		public tAudioRes[] items;
	}
	
	/// <summary>
	/// 音频资源表
    /// 表10
	/// </summary>
	[Serializable]
	public class tAudioRes : TableItem<tAudioRes>
	{
		/// <summary>
		/// 资源路径
		/// </summary>
		public string path;

		/// <summary>
		/// 是否循环
		/// </summary>
		public bool repet;
 	}
}
