using System;
using UnityEngine;

namespace Peldatia.Game.Tables{
	using System;

	/// <summary>
	/// Wrapper that holds every tAlarm row.
	/// </summary>
	[Serializable]
	public class tAlarmSc:ScTable
	{
		public tAlarm[] items;

	}
	
	/// <summary>
	/// 遗迹警报 表1
	/// </summary>
	[Serializable]
	public class tAlarm : TableItem
	{
		/// <summary>
		/// 警报类型
		/// </summary>
		public eAlarmType warnningType;

		/// <summary>
		/// 恢复参数
		/// </summary>
		public Attributes[] recoverAtt;

		/// <summary>
		/// 场景ID   场景功能入口开启条件1， 场景功能图标开启条件2
		/// </summary>
		public uint scene;

		/// <summary>
		/// 警报功能入口开启条件3 遗迹开放时间(UTC0时间) 二维序列化为整数. json序列化的通用类型自动映射为一维和二维序列化，若多于2维则需要重新映射
		/// </summary>
		public string conditionTimeArea;

		/// <summary>
		/// Cache for conditionTimeArea, so the JSON is parsed only once.
		/// </summary>
		[NonSerialized]
		private int[][] _conditionTimeArea;

		/// <summary>
		/// 服务端是否需要立即检查,加载配置立即走校验
		/// </summary>
		public bool isImmediatelyCheck;

		/// <summary>
		/// 警报功能入口开启条件4 服务端轮询检测次数
		/// </summary>
		public int conditionFrequency;

		/// <summary>
		/// 子条件x——对应的子条件id
		/// </summary>
		public string subCondition;

		[NonSerialized]
		private uint[][] _subCondition;

		/// <summary>
		/// 子条件1每日疾风怒号次数
		/// </summary>
		public uint[] selectCondition;

		/// <summary>
		/// 用于判定的游客状态
		/// </summary>
		public eState[] patientStates;

		/// <summary>
		/// 每个选项所需的游客人数 二维序列化整数数量, 则自动映射为一维和二维序列化
		/// </summary>
		public string selectNumbers;
		[NonSerialized]
		private int[][] _selectNumber;

		/// <summary>
		/// 警报符合条件的条件游客id
		/// </summary>
		public uint[] patientType;

		/// <summary>
		/// 警报匹配的状态id
		/// </summary>
		public uint[] stateId;
		/// <summary>
		/// Parses the time ranges on first call. A null parse result is not cached and is parsed
		/// again next time.
		/// </summary>
		public int[][] GetConditionTimeArea()
		{
			if(_conditionTimeArea == null)
			{
				_conditionTimeArea = JsonExtensions.ToObject<int[][]>(conditionTimeArea);
			}

			return _conditionTimeArea;
		}

		/// <summary>
		/// Lazily parses subCondition as a jagged uint array; same caching rule as
		/// GetConditionTimeArea.
		/// </summary>
		public uint[][] GetSubCondition()
		{
			if(_subCondition == null)
			{
				_subCondition = JsonExtensions.ToObject<uint[][]>(subCondition);
				

			}

			return _subCondition;
		}

		/// <summary>
		/// One int array per option. Parsed on first read and cached unless the parse gives null.
		/// </summary>
		public int[][] SelectNumbers
		{
			get{
				if(_selectNumber == null)
				{
					_selectNumber = JsonExtensions.ToObject<int[][]>(selectNumbers);
				}
				return _selectNumber;
			}
		}

	}
}
