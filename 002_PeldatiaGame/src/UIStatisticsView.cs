/*
 * Binds the main statistics view. It has a news button, a group of income and bonus texts, and
 * four item blocks under BgRoot: beds and region, a serve slider, staff, and patients. Each block
 * has a button, a nested image and its own texts. OnInited calls the base first and then resolves
 * all fields by path under ViewRoot. The view uses the "Statistics" atlas, as do the secondary and
 * third-level statistics views.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Peldatia.Game
{
    public class UIStatisticsView : View
    {
        public EventAdaptor btn_close;
        public EventAdaptor btn_news;
        public Image img_newsRd;
        public TextMeshProUGUI tx_inCome;
        public TextMeshProUGUI tx_sceneBonus;
        public TextMeshProUGUI tx_roomBonus;
        public TextMeshProUGUI tx_personBonus;
        public TextMeshProUGUI tx_staffBonus;
        public EventAdaptor btn_region;
        public Image img_bedRd;
        public TextMeshProUGUI tx_bed;
        public TextMeshProUGUI tx_roomBonus2;
        public Slider slider_serve;
        public EventAdaptor btn_serve;
        public Image img_serRd;
        public TextMeshProUGUI tx_serve;
        public EventAdaptor btn_staff;
        public Image img_staffRd;
        public TextMeshProUGUI tx_staffCount;
        public TextMeshProUGUI tx_staffBonus2;
        public EventAdaptor btn_patient;
        public Image img_patientRd;
        public TextMeshProUGUI tx_patientCount;
        public TextMeshProUGUI tx_specialCount;

        public override eCachePriority CachePriority => eCachePriority.GAME;

        public override eVIEW_ID ViewId => eVIEW_ID.STATISTIC_VIEW;

        public override eUILayerType LayerType => eUILayerType.FullScreen;

        public override string[] UGUIAtalsNames => new string[] { "Statistics" };

        public override void OnInited()
        {
            base.OnInited();
            btn_close = ViewRoot.FindByType<EventAdaptor>("Btn_Close");
			// The news image is a child of the news button.
			btn_news = ViewRoot.FindByType<EventAdaptor>("BgRoot/Btn_News");
			img_newsRd = ViewRoot.FindByType<Image>("BgRoot/Btn_News/Img_NewsRd");
			// Income and bonus texts sit directly under BgRoot. Tx_RoomBonus and Tx_StaffBonus are
			// separate nodes from the Tx_RoomBonus2 and Tx_StaffBonus2 fields bound further down.
			tx_inCome = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/Tx_InCome");
			tx_sceneBonus = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/Tx_SceneBonus");
			tx_roomBonus = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/Tx_RoomBonus");
			tx_personBonus = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/Tx_PersonBonus");
			tx_staffBonus = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/Tx_StaffBonus");
			// The first item block is named plainly, and the later ones carry " (1)", " (2)" and "
			// (3)" suffixes. These paths must be written exactly, with the space and the
			// parentheses.
			btn_region = ViewRoot.FindByType<EventAdaptor>("BgRoot/StatisticsItem/Btn_Region");
			img_bedRd = ViewRoot.FindByType<Image>("BgRoot/StatisticsItem/Img_BedRd");
			tx_bed = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/StatisticsItem/Tx_Bed");
			tx_roomBonus2 = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/StatisticsItem/Tx_RoomBonus2");
			// The serve block binds a Slider beside its button, image and text.
			slider_serve = ViewRoot.FindByType<Slider>("BgRoot/StatisticsItem (1)/Slider_Serve");
			btn_serve = ViewRoot.FindByType<EventAdaptor>("BgRoot/StatisticsItem (1)/Btn_Serve");
			img_serRd = ViewRoot.FindByType<Image>("BgRoot/StatisticsItem (1)/Img_SerRd");
			tx_serve = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/StatisticsItem (1)/Tx_Serve");
			// Staff block: button, image, staff count and a second staff bonus text.
			btn_staff = ViewRoot.FindByType<EventAdaptor>("BgRoot/StatisticsItem (2)/Btn_Staff");
			img_staffRd = ViewRoot.FindByType<Image>("BgRoot/StatisticsItem (2)/Img_StaffRd");
			tx_staffCount = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/StatisticsItem (2)/Tx_StaffCount");
			tx_staffBonus2 = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/StatisticsItem (2)/Tx_StaffBonus2");
			// Patient block: button, image, and separate counts for patients and special patients.
			btn_patient = ViewRoot.FindByType<EventAdaptor>("BgRoot/StatisticsItem (3)/Btn_Patient");
			img_patientRd = ViewRoot.FindByType<Image>("BgRoot/StatisticsItem (3)/Img_PatientRd");
			tx_patientCount = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/StatisticsItem (3)/Tx_PatientCount");
			tx_specialCount = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/StatisticsItem (3)/Tx_SpecialCount");
        }
    }
}
