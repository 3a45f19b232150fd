using UnityEngine.Scripting;

namespace Peldatia.Game.Tables{
	using System;

	/// <summary>
	/// Wrapper that holds every tAnimationGroup row.
	/// </summary>
	[Serializable]
	public class tAnimationGroupSc:ScTable
	{
		public tAnimationGroup[] items;
	}
	
	/// <summary>
	/// 动作分组表
    /// 表2
	/// </summary>
	[Serializable]
	[Preserve]
	public class tAnimationGroup : TableItem
	{
		/// <summary>
		/// 标签，供程序和动画师使用，区分动作类型
		/// </summary>
		public uint tag;

		/// <summary>
		/// 标签类型
		/// </summary>
		public eBuffType label;

		/// <summary>
		/// 动作执行权重
		/// </summary>
		public int weight;

		/// <summary>
		/// 一个Tag内的动作序列
		/// </summary>
		public uint[] animations;

		/// <summary>
		/// 序列完整播放一次的预估时间
		/// </summary>
		public uint[] animationsTimes;

		/// <summary>
		/// 0 means "not computed yet", so a group whose times add up to 0 is added up again on
		/// every call.
		/// </summary>
		[NonSerialized]
		private float _length = 0f; // cached
		
		public float GetLength()
		{
			if(_length == 0f)
			{
				// Total of the per-step times. Example: {2,3} gives 5. Throws if animationsTimes
				// is null.
				foreach (var item in animationsTimes)
				{
					_length += (float)item;
				}
			}
			return _length;
		}
	}
}
