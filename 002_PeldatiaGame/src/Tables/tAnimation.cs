using System;
using UnityEngine.Scripting;

namespace Peldatia.Game.Tables{
	/// <summary>
	/// Wrapper that holds every tAnimation row.
	/// </summary>
	[Serializable]
	public class tAnimationSc:ScTable
	{
		public tAnimation[] items;
	}
	
	/// <summary>
	/// NPC动画资源ID和动作ID（例如喝酒，左看，右看。。。）的配对
    /// 表1
	/// </summary>
	[Serializable]
	[Preserve]
	public class tAnimation : TableItem
	{
		/// <summary>
		/// 如果有特殊需求，需要把一个动作拆分成多个clips，可以在这里作配置
		/// </summary>
		public string act;

		/// <summary>
		/// animation播放时间，准确值需要美术进一步确认
		/// </summary>
		public float animTime;

		/// <summary>
		/// true:可以移动animator.speed=1，false:不可以移动animator.speed=0
		/// </summary>
		public bool canMove;
		/// <summary>
		/// Raw int with no documented meaning; read as the table stores it.
		/// </summary>
		public int actionState;
	}
}
