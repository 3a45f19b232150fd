/*
 * Holds one row per furniture id, scene and level, with its cost and stat bonuses. GetConfig finds
 * the row for a (furniture_id, level, scene) triple by matching field names, and returns null
 * after logging when the lookup throws. GetFurMaxLevel counts the rows for a furniture id and
 * scene. GetTargetStatus sums the bonuses for one attribute from that row's add_status1 pairs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Peldatia.Game.Tables
{
	using System;

	[Serializable]
	public class tFurnitureSc:ScTable
	{
		public tFurniture[] items;
	}
	
	/// <summary>
	/// 道具配置表
    /// 表10
	/// </summary>
	[Serializable]
	public class tFurniture : TableItem<tFurniture>
	{
		/// <summary>
		/// 名字
		/// </summary>
		public int name;

		/// <summary>
		/// 道具id,与建筑id一一对应
		/// </summary>
		public uint furniture_id;

		/// <summary>
		/// 场景id
		/// </summary>
		public uint scene;

		/// <summary>
		/// 等级
		/// </summary>
		public int level;

		/// <summary>
		/// 建造预制体
		/// </summary>
		public uint prefab;

		/// <summary>
		/// 解锁，升级消耗
		/// </summary>
		public long[] cost;

		/// <summary>
		/// 消耗类型  0钻石 1amount 2metarial 3salary_level 4honor_level 5stamina
		/// </summary>
		public uint cost_type;

		/// <summary>
		/// 电看真能标志位 -1：0：1
		/// </summary>
		public long power_consume;

		/// <summary>
		/// 水看能力标志位 -1：0：1
		/// </summary>
		public long water_consume;

		/// <summary>
		/// 是否可使用
		/// </summary>
		public int use_able;

		/// <summary>
		/// 增属性
		/// </summary>
		public string add_status1;

		[NonSerialized]
		private long[][] _add_status1;

		public long[][] GetAddStatus1()
		{
			if(_add_status1 == null)
			{
				// add_status1 is a JSON array of [attribute, amount] pairs, such as
				// [[3,10],[5,2]], parsed once and cached.
				_add_status1 = JsonExtensions.ToObject<long[][]>(add_status1);
			}
			return _add_status1;
		}

		public static tFurniture GetConfig(long furType, long level, uint sceneId)
		{
			Dictionary<string, long> matches = new Dictionary<string, long>();
			matches.Add("furniture_id", furType);
			matches.Add("level", level);
			matches.Add("scene", sceneId);

			tFurniture tf =  null;

			try
			{
				// Any exception from the lookup or the [0] index is caught, and tf stays null.
				tf = Table<tFurniture>.FinItemsByMatch(matches)[0];
			}
			catch (Exception)
			{
				if(tf == null)
                {
					Peldatia.FirmWare.ULogger.DbgWithColor(1, UnityEngine.Color.red, string.Format("家具配置{0}：{1}不存在", furType, level));
				}
			}

			return tf;
		}

		/// <summary>
		/// Returns the number of matching rows, which equals the highest level only when each level
		/// from 1 up has exactly one row. A failed lookup gives 0.
		/// </summary>
		public static int GetFurMaxLevel(long furType, long sceneId)
        {
			Dictionary<string, long> matches = new Dictionary<string, long>();
			matches.Add("furniture_id", furType);
			matches.Add("scene", sceneId);

			tFurniture[] tFurnitures = null;

			try
			{
				tFurnitures = Table<tFurniture>.FinItemsByMatch(matches);
			}
			catch (Exception)
			{
				if(tFurnitures == null)
                {
					Peldatia.FirmWare.ULogger.ErrorWithColor(1, UnityEngine.Color.red, string.Format("家具配置{0}：{1}不存在", furType, sceneId));
				}
			}

			if(tFurnitures == null)
            {
				return 0;
			}
            
			return tFurnitures.Length;
        }

		/// <summary>
		/// 获取加的属性值
		/// </summary>
		public static long GetTargetStatus(long furType, long level, uint sceneId, Attributes attr)
        {
			var cfg = GetConfig(furType, level, sceneId);

			long result = 0;

			// cfg is null when no row matches.
			if(cfg == null)
			{
				return result;
			}
			// A row with no bonus pairs, or add_status1 that does not parse, yields 0.
			long[][] statusList = cfg.GetAddStatus1();
			if(statusList == null || statusList.Length == 0)
            {
				return result;
            }

            for (var i = 0; i < statusList.Length; i++)
            {
				// Each pair's [0] is read as the attribute and [1] as the amount. Matching pairs
				// add up, so [[3,10],[3,5]] asked for attribute 3 gives 15.
				Attributes attTemp = (Attributes)cfg.GetAddStatus1()[i][0];
				long addTemp = cfg.GetAddStatus1()[i][1];

				if(attTemp == attr)
                {
					result += addTemp;
                }
            }

			return result;
        }
 	}
}
