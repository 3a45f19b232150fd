/*
 * Serializable row type for shop tabs, plus a wrapper holding the rows; each tab carries a uint
 * array.
 */
using System;
using Peldatia.FirmWare;
namespace Peldatia.Game.Tables
{
	[Serializable]
	public class tShopTagSc : ScTable
	{
		public tShopTag[] items;
	}
	
	[Serializable]
	public class tShopTag : TableItem<tShopTag>
	{
		public uint tabName; //页签名
		public string tabIcon; //页签默认图标
		public string selectIcon; //选中时图标
		public uint[] ShopFrame;

        #region TABLE_EXTEND_CODE
        #endregion
    }
}
