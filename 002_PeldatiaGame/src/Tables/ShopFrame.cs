/*
 * Serializable row type for shop frames, plus a wrapper holding the item array; it is plain data
 * with no lookup code.
 */
using System;
using Peldatia.FirmWare;
namespace Peldatia.Game.Tables
{
	[Serializable]
	public class tShopFrameSc : ScTable
	{
		public tShopFrame[] items;
	}
	
	[Serializable]
	public class tShopFrame : TableItem<tShopFrame>
	{
		public string interfaceType; //界面类型
		public uint name; //页签名字
		public uint desc; //描述
		public uint[] product;
		public int show; //邮箱维度1解锁
		public string icon;
		public int[] unlock; //解锁条件
		public long time; //购买次数中显示倒计时的时间（秒）
		public string picture; //UI展示图

        #region TABLE_EXTEND_CODE
        #endregion
    }
}
