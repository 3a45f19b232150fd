namespace Peldatia.Game.Tables{
	using System;

	/// <summary>
	/// Wrapper that holds every tEnum row.
	/// </summary>
	[Serializable]
	public class tEnumSc:ScTable
	{
		public tEnum[] items;
	}
	
	/// <summary>
	/// 枚举类型词库
    /// 表17
	/// </summary>
	[Serializable]
	public class tEnum : TableItem<tEnum>
	{
		/// <summary>
		/// 类名
		/// </summary>
		public string className;

		/// <summary>
		/// 枚举名
		/// </summary>
		public string enumName;

		/// <summary>
		/// 枚举类型
		/// </summary>
		public uint enumValue;

		/// <summary>
		/// 资源
		/// </summary>
		public uint source;
		
		/// <summary>
		/// Linear scan over the whole table. Returns the first row where both names match, or null.
		/// </summary>
		public static tEnum GetItem(string className, string enumName)
		{
			foreach (var item in Table<tEnum>.TableValues)
			{
				if(item.className == className && item.enumName == enumName)
				{
					return item;
				}
			}
			
			return null;
		}
	}
}
