/*
 * Serializable row type for scene items: scene id, prefab, a placement Vector3, appearTime values
 * and an appear int.
 */
using System;
using UnityEngine;

namespace Peldatia.Game.Tables
{
	[Serializable]
	public class tSpItemSc : ScTable
	{
		public tSpItem[] items;
	}
	
	[Serializable]
	public class tSpItem : TableItem<tSpItem>
	{
		public uint scene; //所属场景
		public string prefab; //csv_0001
		public Vector3 locationSpitem; //摆放位置0,0,0
		public long[] appearTime; //仅指定时间出现0:0-12:00
		public int appear; //出现概率1

        #region TABLE_EXTEND_CODE
        #endregion
    }
}
