/*
 * Describes a full-screen ad view that requests no extra atlases. On init it binds its close,
 * language, diamond and no-ad buttons, their price texts and the reward icon by path.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using TMPro;
using UnityEngine.UI;
namespace Peldatia.Game
{
	public class UIBlackHouseAdView : View
	{
        public EventAdaptor btn_close;
        public EventAdaptor btn_iconLang;
        public EventAdaptor btn_diamond;
        public TextMeshProUGUI tx_payDiamond;
        public EventAdaptor btn_noAd;
        public RawImage raw_rewardIcon;
        public TextMeshProUGUI tx_noAdCost;

        public override eCachePriority CachePriority => eCachePriority.GAME;

        public override eVIEW_ID ViewId => eVIEW_ID.BLACKHOUSEAD_VIEW;

        public override eUILayerType LayerType => eUILayerType.FullScreen;

        /// <summary>
        /// Requests no sprite atlas; a new empty array is returned on every read.
        /// </summary>
        public override string[] UGUIAtalsNames => new string[] {  };

        public override void OnInited()
        {
            base.OnInited();

            // All lookups are relative to the Content node under ViewRoot; the pay-diamond text is
            // a child of the diamond button.
            btn_close = ViewRoot.FindByType<EventAdaptor>("Content/Btn_Close");
            btn_iconLang = ViewRoot.FindByType<EventAdaptor>("Content/Btn_IconLang");
            btn_diamond = ViewRoot.FindByType<EventAdaptor>("Content/Btn_Diamond");
            tx_payDiamond = ViewRoot.FindByType<TextMeshProUGUI>("Content/Btn_Diamond/Tx_PayDiamond");
            btn_noAd = ViewRoot.FindByType<EventAdaptor>("Content/Btn_NoAd");
            raw_rewardIcon = ViewRoot.FindByType<RawImage>("Content/Raw_RewardIcon");
            tx_noAdCost = ViewRoot.FindByType<TextMeshProUGUI>("Content/Tx_NoAdCost");
        }
    }
}
