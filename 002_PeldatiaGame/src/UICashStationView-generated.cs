/*
 * Binds the cash station screen's widgets to public fields by looking each one up under ViewRoot
 * with a fixed hierarchy path. It also declares how the view is cached, identified and layered.
 * The fields stay null until OnInited runs, so code that reads them has to run after
 * initialisation. Paths split into two branches: Go_Top holds the money, patient and graduation
 * counters, and Content holds the buttons, reward images and texts.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Peldatia.Game
{
    public partial class UICashStationView : View
    {
        #region 成员变量
        /// <summary>
        /// Each field below is filled by the matching lookup in OnInited; renaming a node in the
        /// prefab hierarchy means changing its path string there as well.
        /// </summary>
        public GameObject go_top;
        public GameObject go_moneyBg;
        public EventAdaptor btn_inComeIcon;
        public TMPro.TextMeshProUGUI tx_money;
        public TMPro.TextMeshProUGUI tx_income;
        public GameObject go_patientBg;
        public TMPro.TextMeshProUGUI tx_patient;
        public GameObject go_graduationBg;
        public TMPro.TextMeshProUGUI tx_graduation;
        public EventAdaptor btn_close;
        public EventAdaptor btn_iconLang;
        public Peldatia.Framework.LanguageText langtx_iconLang;
        public EventAdaptor btn_diamond;
        public TMPro.TextMeshProUGUI tx_payDiamond;
        public EventAdaptor btn_noAd;
        public UnityEngine.UI.Image img_rewardIcon;
        public UnityEngine.UI.Image img_diamondAward;
        public UnityEngine.UI.RawImage raw_icon;
        public TMPro.TextMeshProUGUI tx_diamondAward;
        public Peldatia.Framework.LanguageText langtx_adName;
        public TMPro.TextMeshProUGUI tx_loanValue;
        public TMPro.TextMeshProUGUI tx_noAdCost;
        public Peldatia.Framework.LanguageText langtx_stationDesc;
        /// <summary>
        /// tx_nullPatient and tx_nullPatient1 are two separate text nodes under Content; the
        /// trailing 1 is part of the node name in its path.
        /// </summary>
        public TMPro.TextMeshProUGUI tx_nullPatient;
        public TMPro.TextMeshProUGUI tx_nullPatient1;
        #endregion

        #region View重载方法
        /// <summary>
        /// These return constants, so every instance reports the same GAME priority,
        /// CASHSTATION_VIEW id and FullScreen layer.
        /// </summary>
        public override eCachePriority CachePriority { get => eCachePriority.GAME; }
        public override eVIEW_ID ViewId { get => eVIEW_ID.CASHSTATION_VIEW; }
        public override eUILayerType LayerType { get => eUILayerType.FullScreen; }
        /// <summary>
        /// Being expression-bodied, each read builds a new empty array; this view names no UGUI
        /// atlases.
        /// </summary>
        public override string[] UGUIAtalsNames => new string[] {
        };
        #endregion
        
        #region 自动生成
        /// <summary>
        /// Calls base.OnInited first, then resolves every widget by a path relative to ViewRoot.
        /// Nested paths such as Go_Top/Go_MoneyBg/Tx_Money must match the prefab hierarchy exactly,
        /// including letter case.
        /// </summary>
        public override void OnInited() {     
            base.OnInited();
    
            this.go_top = this.ViewRoot.FindByPath("Go_Top");
            this.go_moneyBg = this.ViewRoot.FindByPath("Go_Top/Go_MoneyBg");
            // FindByType<T> is used for fields typed as components, and FindByPath for fields
            // typed as GameObject.
            this.btn_inComeIcon = this.ViewRoot.FindByType<EventAdaptor>("Go_Top/Go_MoneyBg/Btn_InComeIcon");
            this.tx_money = this.ViewRoot.FindByType<TMPro.TextMeshProUGUI>("Go_Top/Go_MoneyBg/Tx_Money");
            this.tx_income = this.ViewRoot.FindByType<TMPro.TextMeshProUGUI>("Go_Top/Go_MoneyBg/Tx_Income");
            this.go_patientBg = this.ViewRoot.FindByPath("Go_Top/Go_PatientBg");
            this.tx_patient = this.ViewRoot.FindByType<TMPro.TextMeshProUGUI>("Go_Top/Go_PatientBg/Tx_Patient");
            this.go_graduationBg = this.ViewRoot.FindByPath("Go_Top/Go_GraduationBg");
            this.tx_graduation = this.ViewRoot.FindByType<TMPro.TextMeshProUGUI>("Go_Top/Go_GraduationBg/Tx_Graduation");
            // From here on the paths start at Content, a sibling of Go_Top under ViewRoot.
            this.btn_close = this.ViewRoot.FindByType<EventAdaptor>("Content/Btn_Close");
            this.btn_iconLang = this.ViewRoot.FindByType<EventAdaptor>("Content/Btn_IconLang");
            this.langtx_iconLang = this.ViewRoot.FindByType<Peldatia.Framework.LanguageText>("Content/Btn_IconLang/LangTx_IconLang");
            this.btn_diamond = this.ViewRoot.FindByType<EventAdaptor>("Content/Btn_Diamond");
            this.tx_payDiamond = this.ViewRoot.FindByType<TMPro.TextMeshProUGUI>("Content/Btn_Diamond/Tx_PayDiamond");
            this.btn_noAd = this.ViewRoot.FindByType<EventAdaptor>("Content/Btn_NoAd");
            this.img_rewardIcon = this.ViewRoot.FindByType<UnityEngine.UI.Image>("Content/Img_RewardIcon");
            this.img_diamondAward = this.ViewRoot.FindByType<UnityEngine.UI.Image>("Content/Img_DiamondAward");
            this.raw_icon = this.ViewRoot.FindByType<UnityEngine.UI.RawImage>("Content/Raw_Icon");
            this.tx_diamondAward = this.ViewRoot.FindByType<TMPro.TextMeshProUGUI>("Content/Tx_DiamondAward");
            this.langtx_adName = this.ViewRoot.FindByType<Peldatia.Framework.LanguageText>("Content/LangTx_AdName");
            this.tx_loanValue = this.ViewRoot.FindByType<TMPro.TextMeshProUGUI>("Content/Tx_LoanValue");
            this.tx_noAdCost = this.ViewRoot.FindByType<TMPro.TextMeshProUGUI>("Content/Tx_NoAdCost");
            this.langtx_stationDesc = this.ViewRoot.FindByType<Peldatia.Framework.LanguageText>("Content/LangTx_StationDesc");
            this.tx_nullPatient = this.ViewRoot.FindByType<TMPro.TextMeshProUGUI>("Content/Tx_NullPatient");
            this.tx_nullPatient1 = this.ViewRoot.FindByType<TMPro.TextMeshProUGUI>("Content/Tx_NullPatient1");
        }
        #endregion
    }
}
