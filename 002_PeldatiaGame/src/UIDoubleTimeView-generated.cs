/*
 * Binds the double-time screen's four buttons, its slider and its time text from ViewRoot, and
 * names the Ad atlas for this FullScreen view. Every widget sits directly under Content, so each
 * lookup path has exactly two parts.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Peldatia.Game
{
    public partial class UIDoubleTimeView : View
    {
        #region 成员变量
        public EventAdaptor btn_shopAd;
        public EventAdaptor btn_iconLang;
        public EventAdaptor btn_shop;
        public EventAdaptor btn_close;
        /// <summary>
        /// A Unity UI Slider clamps any value written to it into its minValue to maxValue range.
        /// </summary>
        public UnityEngine.UI.Slider slider_doubleTime;
        public TMPro.TextMeshProUGUI tx_doubleTime;
        #endregion

        #region View重载方法
        public override eCachePriority CachePriority { get => eCachePriority.GAME; }
        public override eVIEW_ID ViewId { get => eVIEW_ID.DOUBLETIME_VIEW; }
        public override eUILayerType LayerType { get => eUILayerType.FullScreen; }
        /// <summary>
        /// Returns a new one-element array on each read.
        /// </summary>
        public override string[] UGUIAtalsNames => new string[] {
            "Ad"
        };
        #endregion
        
        #region 自动生成
        public override void OnInited() {     
            base.OnInited();
    
            this.btn_shopAd = this.ViewRoot.FindByType<EventAdaptor>("Content/Btn_ShopAd");
            this.btn_iconLang = this.ViewRoot.FindByType<EventAdaptor>("Content/Btn_IconLang");
            this.btn_shop = this.ViewRoot.FindByType<EventAdaptor>("Content/Btn_Shop");
            this.btn_close = this.ViewRoot.FindByType<EventAdaptor>("Content/Btn_Close");
            this.slider_doubleTime = this.ViewRoot.FindByType<UnityEngine.UI.Slider>("Content/Slider_DoubleTime");
            this.tx_doubleTime = this.ViewRoot.FindByType<TMPro.TextMeshProUGUI>("Content/Tx_DoubleTime");
        }
        #endregion
    }
}
