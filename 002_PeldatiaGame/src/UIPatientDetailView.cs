/*
 * Binds the controls of the patient detail screen to public fields by looking each one up under
 * ViewRoot with a slash-separated hierarchy path. It also declares the view's identity, cache
 * priority, full-screen layer and its single "Statistics" entry for UGUIAtalsNames. The fields
 * stay unset until OnInited runs, so code that reads them must run after initialization. Every
 * control except Btn_Close sits under BgRoot: a tab strip, two pages (Go_Page01 and Go_Page02) and
 * the left, right and up buttons beside them.
 */
using Peldatia.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Peldatia.FirmWare;
namespace Peldatia.Game
{
    public class UIPatientDetailView : View
    {
        public EventAdaptor btn_close;
        public EventAdaptor btn_state;
        public Image img_stateRd;
        public EventAdaptor btn_info;
        public EventAdaptor btn_left;
        public EventAdaptor btn_right;
        public Image img_state;
        public EventAdaptor btn_up;
        public TextMeshProUGUI tx_name;
        public GameObject go_page01;
        public RawImage raw_photo;
        public Slider slider_info;
        public TextMeshProUGUI tx_desc;
        public TextMeshProUGUI tx_sliderValue;
        public TextMeshProUGUI tx_sleepDay;
        public GameObject go_buffs;
        public Image img_buff;
        public GameObject go_page02;
        public Image img_level;
        public TextMeshProUGUI tx_levelName;
        public Transform tran_slider;
        public Transform tran_low;
        public override eCachePriority CachePriority => eCachePriority.GAME;
        public override eVIEW_ID ViewId => eVIEW_ID.PATIENTS_DETAIL_VIEW;
        public override eUILayerType LayerType => eUILayerType.FullScreen;
        /// <summary>
        /// Expression-bodied, so each read builds a new one-element array, and a caller that
        /// changes it does not affect later reads.
        /// </summary>
        public override string[] UGUIAtalsNames => new string[1]
        {
            "Statistics"
        };

        public override void OnInited()
        {
            base.OnInited();
            // Each lookup overwrites its public field, so anything assigned to these fields before
            // OnInited is replaced. Renaming or moving an object in the hierarchy means changing
            // its path string here.
            btn_close = ViewRoot.FindByType<EventAdaptor>("Btn_Close");
            btn_state = ViewRoot.FindByType<EventAdaptor>("BgRoot/Tab/Btn_State");
            // Img_StateRd is a child of the state tab button, so it shares that button's position
            // and active state.
            img_stateRd = ViewRoot.FindByType<Image>("BgRoot/Tab/Btn_State/Img_StateRd");
            btn_info = ViewRoot.FindByType<EventAdaptor>("BgRoot/Tab/Btn_Info");
            btn_left = ViewRoot.FindByType<EventAdaptor>("BgRoot/Btn_Left");
            btn_right = ViewRoot.FindByType<EventAdaptor>("BgRoot/Btn_Right");
            img_state = ViewRoot.FindByType<Image>("BgRoot/Img_State");
            btn_up = ViewRoot.FindByType<EventAdaptor>("BgRoot/Btn_Up");
            tx_name = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/Tx_Name");
            // Go_Page01 and Go_Page02 are bound as GameObjects rather than components, and the
            // controls after each of them are their children.
            go_page01 = ViewRoot.FindByPath("BgRoot/Go_Page01");
            raw_photo = ViewRoot.FindByType<RawImage>("BgRoot/Go_Page01/Raw_Photo");
            slider_info = ViewRoot.FindByType<Slider>("BgRoot/Go_Page01/Slider_Info");
            tx_desc = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/Go_Page01/Tx_Desc");
            tx_sliderValue = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/Go_Page01/Tx_SliderValue");
            tx_sleepDay = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/Go_Page01/Tx_SleepDay");
            go_buffs = ViewRoot.FindByPath("BgRoot/Go_Page01/Go_Buffs");
            img_buff = ViewRoot.FindByType<Image>("BgRoot/Go_Page01/Go_Buffs/Img_Buff");
            go_page02 = ViewRoot.FindByPath("BgRoot/Go_Page02");
            img_level = ViewRoot.FindByType<Image>("BgRoot/Go_Page02/Img_Level");
            tx_levelName = ViewRoot.FindByType<TextMeshProUGUI>("BgRoot/Go_Page02/Tx_LevelName");
            tran_slider = ViewRoot.FindByType<Transform>("BgRoot/Go_Page02/Tran_Slider");
            tran_low = ViewRoot.FindByType<Transform>("BgRoot/Go_Page02/Tran_Low");

        }
    }
}
