/*
 * Binds the widgets of a full-screen view: a close button, a logo and icon, an ability container
 * with its item, a build-time slider, a link button, a staff image, a build button, and the name,
 * description, timer and builder texts. It only holds references, which it finds by path on init.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace Peldatia.Game
{
    public class UIBuildFasterView : View
    {
        public EventAdaptor btn_close;
        public Image img_logo;
        public RawImage raw_icon;
        /// <summary>
        /// tran_ability is the container's Transform, and go_ability is its child object at
        /// Tran_Ability/Go_Ability.
        /// </summary>
        public Transform tran_ability;
        public GameObject go_ability;
        public Slider slider_buildTime;
        public EventAdaptor btn_link;
        public TextMeshProUGUI tx_link;
        public Image img_staff;
        public EventAdaptor btn_build;
        public TextMeshProUGUI tx_value;
        public TextMeshProUGUI tx_name;
        public TextMeshProUGUI tx_desc;
        public TextMeshProUGUI tx_buildTimer;
        public TextMeshProUGUI tx_builder;

        public override eCachePriority CachePriority => eCachePriority.GAME;

        public override eVIEW_ID ViewId => eVIEW_ID.BUILD_FASTER_VIEW;

        public override eUILayerType LayerType => eUILayerType.FullScreen;

        /// <summary>
        /// An empty atlas list, built again on every read.
        /// </summary>
        public override string[] UGUIAtalsNames => new string[] {  };

        /// <summary>
        /// Btn_Close sits directly under ViewRoot. All other widgets are under ContentBg, and the
        /// link and value texts are children of their buttons.
        /// </summary>
        public override void OnInited()
        {
            base.OnInited();

            btn_close = ViewRoot.FindByType<EventAdaptor>("Btn_Close");
            img_logo = ViewRoot.FindByType<Image>("ContentBg/Img_Logo");
            raw_icon = ViewRoot.FindByType<RawImage>("ContentBg/Raw_Icon");
            tran_ability = ViewRoot.FindByType<Transform>("ContentBg/Tran_Ability");
            go_ability = ViewRoot.FindByPath("ContentBg/Tran_Ability/Go_Ability");
            slider_buildTime = ViewRoot.FindByType<Slider>("ContentBg/Slider_BuildTime");
            btn_link = ViewRoot.FindByType<EventAdaptor>("ContentBg/Btn_Link");
            tx_link = ViewRoot.FindByType<TextMeshProUGUI>("ContentBg/Btn_Link/Tx_Link");
            img_staff = ViewRoot.FindByType<Image>("ContentBg/Img_Staff");
            btn_build = ViewRoot.FindByType<EventAdaptor>("ContentBg/Btn_Build");
            tx_value = ViewRoot.FindByType<TextMeshProUGUI>("ContentBg/Btn_Build/Tx_Value");
            tx_name = ViewRoot.FindByType<TextMeshProUGUI>("ContentBg/Tx_Name");
            tx_desc = ViewRoot.FindByType<TextMeshProUGUI>("ContentBg/Tx_Desc");
            tx_buildTimer = ViewRoot.FindByType<TextMeshProUGUI>("ContentBg/Tx_BuildTimer");
            tx_builder = ViewRoot.FindByType<TextMeshProUGUI>("ContentBg/Tx_Builder");
        }
    }
}
