/*
 * Serializable row type for tasks: type ids, target, counts, reward amount, front task id and
 * currency type, with no lookup code attached.
 */
using System;
using Peldatia.FirmWare;
namespace Peldatia.Game.Tables
{
	[Serializable]
	public class tTaskSc : ScTable
	{
		public tTask[] items;
	}
	
	[Serializable]
	public class tTask : TableItem
	{
		public uint type; //对应下方“任务类型”ID
		public eTaskType taskSort; //任务分类
		public TaskType taskType; //--
		public uint belong; //任务作用目标
		public uint taskNum; //任务次数汇总
		public uint taskCopy; //每天需刷新
		public uint[] taskRequire; //待定
		public long reward; //奖励货币数量
		public uint frontTask; //前置任务ID
		public uint currencyType; //货币类型
		public int ifIndex; //--
		public uint patientNum; //--
        public uint toPage;
		#region TABLE_EXTEND_CODE
		#endregion
	}
}
