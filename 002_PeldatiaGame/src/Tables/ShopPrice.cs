using System;
using Peldatia.FirmWare;

namespace Peldatia.Game.Tables
{
    [Serializable]
    public class tShopPriceSc : ScTable
    {
        public tShopPrice[] items;
    }

    [Serializable]
    public class tShopPrice : TableItem
    {
        public string iapId_wx; //微信1
        public string priceShow_wx; //微信2
        public int pricePay_wx; //微信Tapdb统计
        public string iapId_qudao; //渠道TapSDK展示iapId_qudao
        public int pricePay_qudao;
        public string priceShow_qudao;
        public int shopName_qudao;
        public string iapId_en; //国际
        public int pricePay_en; //9
        public string priceShow_en; //10
        public string ios_iapId_en; //11
        public int ios_pricePay_en; //12
        public string iapId_ios; //13
        public int pricePay_ios; //14
        public string priceShow_ios; //15

        /// <summary>
        /// Filled at runtime from the server and not read from the table; it shows "Loading" until
        /// set.
        /// </summary>
        [NonSerialized]
        public string priceShow_server = "Loading"; //服务器下发那边的充值直显


        #region 扩展函数

        /// <summary>
        /// Picks the display price for the running platform; Google builds use the value sent by
        /// the server rather than a table column. Google builds are Haiwai and Ios, domestic iOS is DomesticIOS.
        /// </summary>
        public string GetPriceShow()
        {
            switch (NativeMgr.Current.GetNativeTag())
            {
                case NativeTag.Wechat:
                    return priceShow_wx;
                case NativeTag.Vivo:
                    return priceShow_qudao;
                case NativeTag.DomesticIOS:
                    return priceShow_ios;
                case NativeTag.Haiwai:
                case NativeTag.Ios:
                    return priceShow_server;
                // Inner (editor/PC) and any unknown tag fall back to the WX columns.
                case NativeTag.Inner:
                default:
                    return priceShow_wx;
            }
        }

        /// <summary>
        /// Amount actually charged for the current platform; Ios (overseas) reads the ios_ column and
        /// Haiwai reads the en column.
        /// </summary>
        public int GetPricePay()
        {
            switch (NativeMgr.Current.GetNativeTag())
            {
                case NativeTag.Wechat:
                    return pricePay_wx;
                case NativeTag.Vivo:
                    return pricePay_qudao;
                case NativeTag.DomesticIOS:
                    return pricePay_ios;
                case NativeTag.Ios:
                    return ios_pricePay_en;
                case NativeTag.Haiwai:
                    return pricePay_en;
                case NativeTag.Inner:
                default:
                    return pricePay_wx;
            }
        }

        /// <summary>
        /// Store product id for the current platform, using the same platform mapping as
        /// GetPricePay.
        /// </summary>
        public string GetIapId()
        {
            switch (NativeMgr.Current.GetNativeTag())
            {
                case NativeTag.Wechat:
                    return iapId_wx;
                case NativeTag.Vivo:
                    return iapId_qudao;
                case NativeTag.DomesticIOS:
                    return iapId_ios;
                case NativeTag.Ios:
                    return ios_iapId_en;
                case NativeTag.Haiwai:
                    return iapId_en;
                case NativeTag.Inner:
                default:
                    return iapId_wx;
            }
        }

        /// <summary>
        /// Both branches return the same text id through ToWords, so the platform check does not
        /// change the result.
        /// </summary>
        public string GetShopName()
        {
            if (NativeMgr.Current.GetNativeTag() == NativeTag.Vivo) //如果是渠道服，则需要本地表数据
            {
                return shopName_qudao.ToWords();
            }

            return shopName_qudao.ToWords();
        }

        #endregion
    }


}
