using System;
#if UNITY_EDITOR
using UnityEngine;
#endif
using Peldatia.FirmWare;
namespace Peldatia.Game.Tables{
	[Serializable]
	public class tEventSc:ScTable
	{
		public tEvent[] items;
	}
	
	/// <summary>
	/// 需求系统的表1
    /// 表1
	/// </summary>
	[Serializable]
	public class tEvent : TableItem<tEvent>
	{
		/// <summary>
		///  所有小需求的动作： 状态分类
		/// </summary>
		public eState eState;
        
		/// <summary>
		///  所有小需求的动作：（关联tEventStep）行为分类；
		/// </summary>
		public eStateMode behavior;
        
		/// <summary>
		///  所有小需求的动作：指定特定游客执行该阶段性格;   预留
		/// </summary>
		public eCharacterType npc;
        
		///<summary>
		/// 所有小需求的动作： 指定需求的状态优先级;     1最低，100最高
		/// </summary>
		public eStatePriority ePriority;

        /// <summary>
        /// 每个状态的流程ID
        /// </summary>
        public uint[] step;

		/// <summary>
        /// 游客在遗迹中停留时间最大值
        /// </summary>
        public int over_way;

		/// <summary>
		/// 从产生状态（生成）开始计时，闲逛时重新计时
		/// </summary>
		public int work_way;

        /// <summary>
        /// 是否循环  0不循环  1循环  2进入下一个状态时停止执行
        /// </summary>
        public eLoopType loop;

        /// <summary>
        /// 游客发呆时间降低（积分增加）
        /// </summary>
        public int product;

		/// <summary>
		/// 将当前状态指定换装 该游客已经有皮肤的除外
		/// </summary>
		public string[] model;

		public static string GetRandomModel(tEvent tevt)
		{
			if(tevt.model == null || tevt.model.Length == 0)
			{
				return null;
			}
			if(tevt.model.Length == 1)
			{
				return tevt.model[0];
			}
			return tevt.model[UnityEngine.Random.Range(0,tevt.model.Length)];
		}

		public static string GetRankModel(tEvent tevt, ERankLevel rank)
		{
			if(tevt.model == null || tevt.model.Length == 0)
			{
				return null;
			}
			if(tevt.model.Length == 1)
			{
				return tevt.model[0];
			}

            if (rank == ERankLevel.None)
            {
                return tevt.model[0];
            }
            int index = (int)rank - 1;
            if (index >= tevt.model.Length)
			{
				return tevt.model[tevt.model.Length - 1];
			}

            return tevt.model[index];
        }
    }
}
