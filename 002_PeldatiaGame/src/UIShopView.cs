/*
 * Binds the full-screen shop to its prefab: a raw background image at the root, and under Content
 * a shop scroll list, a resource strip, a tab index panel, a close button and a time-machine tips
 * panel. OnInited calls base.OnInited and then resolves every field from its path under ViewRoot.
 * The view asks for two atlases, Shop and ShopBanner.
 */
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Peldatia.FirmWare;

namespace Peldatia.Game
{
    public class UIShopView : View
    {
        public RawImage raw_bg;
        public ScrollRectEx scrollex_shop;
        public Transform tran_res;
        /// <summary>
        /// go_tempRes and go_tabTemp are children of Tran_Res and Tran_IndexPanel and are resolved
        /// separately from those containers.
        /// </summary>
        public GameObject go_tempRes;
        public Transform tran_indexPanel;
        public GameObject go_tabTemp;
        public EventAdaptor btn_close;
        /// <summary>
        /// The tips widgets sit two levels down, inside Go_TmTween within Go_TimeMachineTips.
        /// go_timeMachineTips and go_tmTween are both kept, so the outer panel and its inner group
        /// can each be reached directly.
        /// </summary>
        public GameObject go_timeMachineTips;
        public GameObject go_tmTween;
        public Image img_tipsIcon;
        public EventAdaptor btn_closeTips;
        public TextMeshProUGUI tx_tipsTime;
        public TextMeshProUGUI tx_tipsName;
        public TextMeshProUGUI tx_tipsCount;
        public Image img_tipsItemIcon;
        public override eCachePriority CachePriority { get { return eCachePriority.GAME; } }
        public override eVIEW_ID   ViewId => eVIEW_ID.SHOP_VIEW;
        public override eUILayerType LayerType => eUILayerType.FullScreen;
        public override string[] UGUIAtalsNames => new string[] { "Shop", "ShopBanner" };
        public override void OnInited()
        {
            base.OnInited();
            raw_bg = ViewRoot.FindByType<RawImage>("Raw_Bg");
            scrollex_shop = ViewRoot.FindByType<ScrollRectEx>("Content/ScrollEx_Shop");
            tran_res = ViewRoot.FindByType<Transform>("Content/Tran_Res");
            go_tempRes = ViewRoot.FindByPath("Content/Tran_Res/Go_TempRes");
            tran_indexPanel = ViewRoot.FindByType<Transform>("Content/Tran_IndexPanel");
            go_tabTemp = ViewRoot.FindByPath("Content/Tran_IndexPanel/Go_TabTemp");
            btn_close = ViewRoot.FindByType<EventAdaptor>("Content/Btn_Close");
            go_timeMachineTips = ViewRoot.FindByPath("Content/Go_TimeMachineTips");
            go_tmTween = ViewRoot.FindByPath("Content/Go_TimeMachineTips/Go_TmTween");
            img_tipsIcon = ViewRoot.FindByType<Image>("Content/Go_TimeMachineTips/Go_TmTween/Img_TipsIcon");
            btn_closeTips = ViewRoot.FindByType<EventAdaptor>("Content/Go_TimeMachineTips/Go_TmTween/Btn_CloseTips");
            tx_tipsTime = ViewRoot.FindByType<TextMeshProUGUI>("Content/Go_TimeMachineTips/Go_TmTween/Tx_TipsTime");
            tx_tipsName = ViewRoot.FindByType<TextMeshProUGUI>("Content/Go_TimeMachineTips/Go_TmTween/Tx_TipsName");
            tx_tipsCount = ViewRoot.FindByType<TextMeshProUGUI>("Content/Go_TimeMachineTips/Go_TmTween/Tx_TipsCount");
            // Img_TipsItemIcon is a child of the Tx_TipsCount text, so it moves and hides with the
            // count label.
            img_tipsItemIcon = ViewRoot.FindByType<Image>("Content/Go_TimeMachineTips/Go_TmTween/Tx_TipsCount/Img_TipsItemIcon");
        }
    }
}
