/*
 * Binds the third-level statistics view. A top group holds return, icon, a count badge, name and
 * title. A middle block holds a sub-name text, and a scroll list sits under BgRoot. OnInited calls
 * the base first and resolves each field by path under ViewRoot, using the "Statistics" atlas.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Peldatia.Game
{
    public class UIStatsThirdlyView : View
    {
        public EventAdaptor btn_close;
        public EventAdaptor btn_return;
        public Image img_icon;
        public GameObject go_patientRedDot;
        public TextMeshProUGUI tx_patientRedDot;
        public TextMeshProUGUI tx_name;
        public TextMeshProUGUI tx_title;
        public GameObject go_mid;
        public TextMeshProUGUI tx_subName;
        public ScrollRectEx scrollex_thirdly;

        public override eCachePriority CachePriority => eCachePriority.GAME;

        public override eVIEW_ID ViewId => eVIEW_ID.STATISTIC_THIRD_VIEW;

        public override eUILayerType LayerType => eUILayerType.FullScreen;

        public override string[] UGUIAtalsNames => new string[] { "Statistics" };

        public override void OnInited()
        {
            base.OnInited();
            btn_close = ViewRoot.FindByType<EventAdaptor>("Btn_Close");
			// Top-group widgets live under BgRoot/Top. The badge text is a child of
			// Go_PatientRedDot, so it hides with that object.
			btn_return = ViewRoot.FindByType<EventAdaptor>("BgRoot/Top/Btn_Return");
			img_icon = ViewRoot.FindByType<Image>("BgRoot/Top/Img_Icon");
			go_patientRedDot = ViewRoot.FindByPath("BgRoot/Top/Go_PatientRedDot");
			tx_patientRedDot = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/Top/Go_PatientRedDot/Tx_PatientRedDot");
			tx_name = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/Top/Tx_Name");
			tx_title = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/Top/Tx_Title");
			// Go_Mid and its Tx_SubName child are bound separately, so the block can be toggled as
			// a whole.
			go_mid = ViewRoot.FindByPath("BgRoot/Go_Mid");
			tx_subName = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/Go_Mid/Tx_SubName");
			scrollex_thirdly = ViewRoot.FindByType<ScrollRectEx>("BgRoot/ScrollEx_Thirdly");
        }
    }
}
