/*
 * Binds a statistics sub-view with close and return buttons, plus an icon, name and title texts
 * and a scroll list under BgRoot. Fields are resolved by path after base initialization, using the
 * "Statistics" atlas.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Peldatia.Game
{
    public class UIStatsSecondaryView : View
    {
        public EventAdaptor btn_close;
        public EventAdaptor btn_return;
        public Image img_icon;
        public ScrollRectEx scrollex_secondary;
        public TextMeshProUGUI tx_name;
        public TextMeshProUGUI tx_title;

        public override eCachePriority CachePriority => eCachePriority.GAME;

        public override eVIEW_ID ViewId => eVIEW_ID.STATISTIC_SUB_VIEW;

        public override eUILayerType LayerType => eUILayerType.FullScreen;

        public override string[] UGUIAtalsNames => new string[] { "Statistics" };

        public override void OnInited()
        {
            base.OnInited();
            // The close button sits at the view root. The return button and the other fields sit
            // under BgRoot.
            btn_close = ViewRoot.FindByType<EventAdaptor>("Btn_Close");
			btn_return = ViewRoot.FindByType<EventAdaptor>("BgRoot/Btn_Return");
			img_icon = ViewRoot.FindByType<Image>("BgRoot/Img_Icon");
			scrollex_secondary = ViewRoot.FindByType<ScrollRectEx>("BgRoot/ScrollEx_Secondary");
			tx_name = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/Tx_Name");
			tx_title = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/Tx_Title");
        }
    }
}
