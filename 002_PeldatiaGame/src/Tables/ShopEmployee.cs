/*
 * Holds the shop-employee table rows and looks up a row by item id through a single-column match.
 * When no row matches, it logs an error and returns null. When several rows match, it returns the
 * first one found.
 */
using System;
using System.Collections.Generic;
using Peldatia.FirmWare;
namespace Peldatia.Game.Tables
{
	[Serializable]
	public class tShopEmployeeSc : ScTable
	{
		public tShopEmployee[] items;
	}
	
	[Serializable]
	public class tShopEmployee : TableItem<tShopEmployee>
	{
		public eManagerType type; //商品类别
		public uint itemID; //道具ID
		public uint name; //名字
		public uint desc; //描述
		public string  icon; //商品图标
		public int propertyType; //货币类型
		public long propertyNum; //货币数量
		public string prefab;
		public uint effect; //打开界面文本description
		public string point;

        #region TABLE_EXTEND_CODE
        public static tShopEmployee GetShopEmployeeByItemId(uint itemID)
        {
            // Match keys are column names mapped to long values, so the uint item id is widened to
            // long here.
            var colKvs = new Dictionary<string,long>();
            colKvs.Add("itemID",itemID);
            var mans = Table<tShopEmployee>.FinItemsByMatch(colKvs);

            if (mans==null||mans.Length==0)
            {
                ULogger.Error(2, string.Format("经理没有对应的ItemId:{0}",itemID));
                return null;
            }
            return mans[0];
        }
        #endregion
    }
}
