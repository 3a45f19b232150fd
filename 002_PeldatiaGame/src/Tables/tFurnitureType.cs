/*
 * Describes a furniture type across scenes. Its JSON string fields give a per-scene leave time,
 * per-scene reward arrays and stat-bonus pairs, and each is parsed into a cache on first read.
 * GetEmotionLimit and GetEmotionAwards look up a scene id and return 0 or null when it is absent.
 * HasStatus checks whether a type's bonus pairs name an attribute, and GetSize maps objectEffct to
 * a scale factor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game.Tables
{
	using System;

	[Serializable]
	public class tFurnitureTypeSc:ScTable
	{
		public tFurnitureType[] items;
	}
	
	/// <summary>
	/// 家具描述表
    /// 表2
	/// </summary>
	[Serializable]
	public class tFurnitureType : TableItem<tFurnitureType>
	{
		/// <summary>
		/// 家具名称
		/// </summary>
		public uint name;

		/// <summary>
		/// 家具描述
		/// </summary>
		public uint desc;

		/// <summary>
		/// 1开启建造时是否建造Lv0摆设
		/// </summary>
		public uint ifExistLv0;

		/// <summary>
		/// 道具增加的客流量 场景1 场景2 场景3 场景4 。。。
		/// </summary>
		public long[] emotion;

		/// <summary>
		/// 游客何时离开根据每个场景查表获取，支持传多个场景获取多个离开时间 {场景id:離開時間}
		/// </summary>
		public string emotionLimit;
		/// <summary>
		/// Cache for emotionLimit, filled by EmotionLimitDict.
		/// </summary>
		[NonSerialized]
		private Dictionary<uint,long> _emotionLimitDict;

		/// <summary>
		/// 场景对应银两得奖励 {场景id:{奖励1:值1,奖励2:值2,奖励3:值3 }}
		/// </summary>
		public string emotionAwards;
		[NonSerialized]
		private Dictionary<uint,long[]> _emotionAwards;

		/// <summary>
		/// 目标位图标
		/// </summary>
		public string object_icon;

		/// <summary>
		/// “停靠”文字消失后显示的图标
		/// </summary>
		public string object_lock;

		/// <summary>
		/// 目标图标大小
		/// </summary>
		public FurnitureSize objectAction;
		
		/// <summary>
		/// 目标图标震动效果（提醒动效）大小
		/// </summary>
		public FurnitureSize objectEffct;


		/// <summary>
		/// 增加状态
		/// </summary>
		public string add_status1;

		[NonSerialized]
		private long[][] _add_status1;


		/// <summary>
		/// Parses emotionLimit such as {"2":300} once, then returns the cached dictionary without
		/// checking it for null.
		/// </summary>
		public IReadOnlyDictionary<uint,long> EmotionLimitDict
		{
			get{
					if( _emotionLimitDict == null)
					{
						_emotionLimitDict = JsonExtensions.ToObject<Dictionary<uint,long>>(emotionLimit);
					}
					return _emotionLimitDict;
				}
		}

		/// <summary>
		/// Parses emotionAwards such as {"2":[10,20,30]}, mapping a scene id to its reward values.
		/// </summary>
		public Dictionary<uint,long[]> EmotionAwards 
		{
			get{
				if(_emotionAwards == null)
				{
					_emotionAwards = JsonExtensions.ToObject<Dictionary<uint,long[]>>(emotionAwards);
				}
				return _emotionAwards;
			}
		}

		public long[][] GetAddStatus1()
		{
			if(_add_status1 == null)
			{
				_add_status1 = JsonExtensions.ToObject<long[][]>(add_status1);
			}
			return _add_status1;
		}

		/// <summary>
		/// The scale comes from objectEffct: Small or any other value gives 1, Medium gives 1.2 and
		/// Large gives 1.5.
		/// </summary>
		public float GetSize()
		{
			float size = 1;
			switch (objectEffct)
			{
				case FurnitureSize.Small:
					size = 1;
					break;
				case FurnitureSize.Medium:
					size = 1.2f;
					break;
				case FurnitureSize.Large:
					size = 1.5f;
					break;
				default:
					size = 1;
					break;

			}
			return size;
		}

		/// <summary>
		/// 检测家具是否带有增加属性
		/// </summary>
		public static bool HasStatus(uint furnitureType, Attributes attributes)
        {
			// Uses the row from FindItemByID directly and reads that row's parsed [attribute,
			// amount] pairs.
			long[][] l2 = Table<tFurnitureType>.FindItemByID(furnitureType).GetAddStatus1();
			
			if(l2 == null)
            {
				return false;
            }
			
			for (var i = 0; i < l2.Length; i++)
			{
				// Compares the first element of each pair with the enum's int value. The amount is
				// not checked, so a zero-amount pair still counts.
				if(l2[i][0] == (int)attributes)
					return true;
			}
				
			return false;
        }

        /// <summary>
        /// 该家具存在时间
        /// </summary>
        public long GetEmotionLimit(uint sceneId)
        {
            // If emotionLimit parses to null, ContainsKey throws NullReferenceException, so this
            // relies on the string being a valid dictionary.
            if (EmotionLimitDict.ContainsKey(sceneId))
            {
                return EmotionLimitDict[sceneId];
            }
            return 0;
        }

        /// <summary>
        /// 该场景对应的奖励
        /// </summary>
        public long[] GetEmotionAwards(uint sceneId)
        {
            // Returns the cached array itself, so changes a caller makes to it are seen by later
            // calls.
            if (EmotionAwards.ContainsKey(sceneId))
            {
                return EmotionAwards[sceneId];
            }
            return null;
        }


    }
}
