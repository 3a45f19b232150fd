/*
 * Describes the full-screen ad view: its cache priority, view id, layer and the one sprite atlas
 * it needs. After init it finds every widget field by its path under the view root. It only holds
 * references; it sets no text and handles no clicks itself.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace Peldatia.Game
{
    public class UIAdView : View
    {
        /// <summary>
        /// Top-bar widgets: money with its income button, the patient count and the graduation
        /// count.
        /// </summary>
        public GameObject go_top;
        public GameObject go_moneyBg;
        public EventAdaptor btn_inComeIcon;
        public TextMeshProUGUI tx_money;
        public TextMeshProUGUI tx_income;
        public GameObject go_patientBg;
        public TextMeshProUGUI tx_patient;
        public GameObject go_graduationBg;
        public TextMeshProUGUI tx_graduation;
        /// <summary>
        /// Central panel widgets: the icon, close and language buttons, the diamond and no-ad
        /// buttons with their price texts, reward icons and the diamond award bubble.
        /// </summary>
        public GameObject go_content;
        public GameObject go_light;
        public RawImage raw_icon;
        public EventAdaptor btn_close;
        public EventAdaptor btn_iconLang;
        public EventAdaptor btn_realClose;
        public EventAdaptor btn_diamond;
        public TextMeshProUGUI tx_payDiamond;
        public EventAdaptor btn_noAd;
        public Image img_rewardIcon;
        public RawImage raw_rewardIcon;
        public GameObject go_diaBubble;
        public Image img_diamondAward;
        public TextMeshProUGUI tx_diamondAward;
        public LanguageText langtx_adName;

        public TextMeshProUGUI tx_loanValue;
        public TextMeshProUGUI tx_noAdCost;

        public override eCachePriority CachePriority => eCachePriority.GAME;

        public override eVIEW_ID ViewId => eVIEW_ID.AD_VIEW;

        public override eUILayerType LayerType => eUILayerType.FullScreen;

        /// <summary>
        /// Builds a new one-element array naming the Ad atlas every time it is read.
        /// </summary>
        public override string[] UGUIAtalsNames => new string[] { "Ad" };

        /// <summary>
        /// After base init, each field is found by a slash-separated path from ViewRoot, so moving
        /// or renaming a node in the prefab means changing its path here.
        /// </summary>
        public override void OnInited()
        {
            base.OnInited();
            go_top = ViewRoot.FindByPath("Go_Top");
            go_moneyBg = ViewRoot.FindByPath("Go_Top/Go_MoneyBg");
            btn_inComeIcon = ViewRoot.FindByType<EventAdaptor>("Go_Top/Go_MoneyBg/Btn_InComeIcon");
            tx_money = ViewRoot.FindByType<TextMeshProUGUI>("Go_Top/Go_MoneyBg/Tx_Money");
            tx_income = ViewRoot.FindByType<TextMeshProUGUI>("Go_Top/Go_MoneyBg/Tx_Income");
            go_patientBg = ViewRoot.FindByPath("Go_Top/Go_PatientBg");
            tx_patient = ViewRoot.FindByType<TextMeshProUGUI>("Go_Top/Go_PatientBg/Tx_Patient");
            go_graduationBg = ViewRoot.FindByPath("Go_Top/Go_GraduationBg");
            tx_graduation = ViewRoot.FindByType<TextMeshProUGUI>("Go_Top/Go_GraduationBg/Tx_Graduation");

            // Panel lookups sit under Go_Content; Tx_PayDiamond is a child of the diamond button,
            // and the award image and text are children of the bubble.
            go_content = ViewRoot.FindByPath("Go_Content");
            go_light = ViewRoot.FindByPath("Go_Content/Go_Light");
            raw_icon = ViewRoot.FindByType<RawImage>("Go_Content/Raw_Icon");
            btn_close = ViewRoot.FindByType<EventAdaptor>("Go_Content/Btn_Close");
            btn_iconLang = ViewRoot.FindByType<EventAdaptor>("Go_Content/Btn_IconLang");
            btn_realClose = ViewRoot.FindByType<EventAdaptor>("Go_Content/Btn_RealClose");
            btn_diamond = ViewRoot.FindByType<EventAdaptor>("Go_Content/Btn_Diamond");
            tx_payDiamond = ViewRoot.FindByType<TextMeshProUGUI>("Go_Content/Btn_Diamond/Tx_PayDiamond");
            btn_noAd = ViewRoot.FindByType<EventAdaptor>("Go_Content/Btn_NoAd");
            img_rewardIcon = ViewRoot.FindByType<Image>("Go_Content/Img_RewardIcon");
            raw_rewardIcon = ViewRoot.FindByType<RawImage>("Go_Content/Raw_RewardIcon");
            go_diaBubble = ViewRoot.FindByPath("Go_Content/Go_DiaBubble");
            img_diamondAward = ViewRoot.FindByType<Image>("Go_Content/Go_DiaBubble/Img_DiamondAward");
            tx_diamondAward = ViewRoot.FindByType<TextMeshProUGUI>("Go_Content/Go_DiaBubble/Tx_DiamondAward");
            langtx_adName =  ViewRoot.FindByType<LanguageText>("Go_Content/LangTx_AdName");

            // The loan value and no-ad cost texts are direct children of Go_Content.
            tx_loanValue = ViewRoot.FindByType<TextMeshProUGUI>("Go_Content/Tx_LoanValue");
            tx_noAdCost = ViewRoot.FindByType<TextMeshProUGUI>("Go_Content/Tx_NoAdCost");
        }
    }
}
