/*
 * Describes need rows with a condition type, priority and candidate message ids. One static helper
 * returns the id of the first row whose conditionType equals 3. Another returns one message id at
 * random, or 0 when the row has none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Peldatia.Game.Tables{

	[Serializable]
	public class tEventsSc:ScTable
	{
		public tEvents[] items;
	}
	
	/// <summary>
	/// 需求描述表 表3
	/// </summary>
	[Serializable]
	public class tEvents : TableItem<tEvents>
	{
		/// <summary>
		/// 进入类型
		/// </summary>
		public eConditionType conditionType;

		/// <summary>
		/// 类型
		/// </summary>
		public int type;

		/// <summary>
		/// 影响的警报组
		/// </summary>
		public int alarmType;

        /// <summary>
        /// 该种类型优先级
        /// </summary>
		public int priority;

		/// <summary>
		/// 描述的颜色（程序临时使用）
		/// </summary>
		public int color;

		/// <summary>
		/// 随机多条描述语的权重
		/// </summary>
		public uint[] message;

        public static uint GetNoneEventID()
		{
            Dictionary<string,long> conditionDics = new Dictionary<string, long>();
			conditionDics.Add("conditionType", 3L);
			// The match key must be the field name exactly, and [0] takes the first matching row.
			tEvents eventitem = Table<tEvents>.FinItemsByMatch(conditionDics)[0];
			return eventitem.id;
		}

		public static uint GetEventRandomString(tEvents eventItem)
		{
			if(eventItem.message == null || eventItem.message.Length == 0)
			{
				return 0;
			}
			// The int overload of Random.Range excludes its maximum, so each index from 0 to
			// Length-1 is equally likely.
			return eventItem.message[UnityEngine.Random.Range(0, eventItem.message.Length)];
		}
	}
}
