using System;
using Peldatia.FirmWare;
namespace Peldatia.Game.Tables
{
	[Serializable]
	public class tShopItemSc : ScTable
	{
		public tShopItem[] items;
	}
	
	[Serializable]
	public class tShopItem : TableItem<tShopItem>
	{
		/// <summary>
		/// Goods type; it selects which of the other columns apply.
		/// </summary>
		public EnumDefine.ShopItemType goodsType; //商品类别
		public uint[] dropId; //道具ID
		public int ottoUse; //otto模块导出时使用
		public uint name; //商品名称
		public uint  desc; //商品描述
		public string quality; //商品品质
		public string goodsColor; //商品品质颜色
		public string icon; //商品图标
		/// <summary>
		/// Up to three payment options, each paired with its own amount array.
		/// </summary>
		public EnumDefine.PayType payOne; //支付方式1
		public long[] payOneNum; //支付数量1
		public EnumDefine.PayType payTwo; //支付方式2
		public long[] payTwoNum; //支付数量2
		public EnumDefine.PayType payThree; //支付方式3
		public long[] payThreeNum; //支付数量3
		/// <summary>
		/// Per-day purchase cap, separate from the lifetime cap numLimit.
		/// </summary>
		public int dayLimit; //每日限购数量
		public long[] specialCondition; //特殊条件
		public int numLimit; //商品总领取上限
		public uint LootPoolId; //奖池ID
		public string inBanner; //小banner
		public string mainBanner; //大广告
		public long value; //购买货币档位--
		public uint enumId; //--

        #region TABLE_EXTEND_CODE
        #endregion
    }
}
