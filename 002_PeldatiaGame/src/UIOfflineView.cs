/*
 * Binds the offline reward view to its UI nodes. The overridden properties give the framework its
 * cache priority, id, full-screen layer and the "Offline" atlas. OnInited fills each public field
 * from a path under ViewRoot. Apart from raw_bg at the root, every node lives under Content.
 * There, three RectTransforms (Rtran_TweenTop, Rtran_TweenMid and Rtran_TweenBottom) each group a
 * block of texts, sliders and buttons.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Peldatia.FirmWare;
using Peldatia.Framework;


namespace Peldatia.Game
{
#region 界面-离线奖励
public class UIOfflineView:View
{
		public override eCachePriority CachePriority => eCachePriority.GAME;
		public override eVIEW_ID ViewId => eVIEW_ID.OFFLINE_VIEW;
		public override eUILayerType LayerType => eUILayerType.FullScreen;
		public override string[] UGUIAtalsNames => new[] { "Offline" }; // 资源列表


		public RawImage raw_bg;
		public GameObject go_moneyBg;
		public TextMeshProUGUI tx_money;
		public TextMeshProUGUI tx_income;
		public GameObject go_diamondBg;
		public TextMeshProUGUI tx_diamond;
		public EventAdaptor btn_diamond;
		/// <summary>
		/// The three tween blocks are fetched as RectTransform rather than GameObject. Callers
		/// therefore get each block's rect data without a further component lookup.
		/// </summary>
		public RectTransform rtran_tweenTop;
		public TextMeshProUGUI tx_inComeDesc;
		public TextMeshProUGUI tx_offlineMoney;
		public Slider slider_money;
		public EventAdaptor btn_moneyAd;
		public EventAdaptor btn_clearAd;
		public EventAdaptor btn_diamondAd;
		public TextMeshProUGUI tx_value;
		public RectTransform rtran_tweenMid;
		public Slider slider_patients;
		public TextMeshProUGUI tx_offlinePatient;
		public TextMeshProUGUI tx_nextPatient;
		public RectTransform rtran_tweenBottom;
		public Slider slider_offlineTime;
		public Image img_offlineTimeFill;
		public TextMeshProUGUI tx_offlineMax;
		public GameObject go_maxTime;
		public TextMeshProUGUI tx_offlineValue;
		public EventAdaptor btn_close;
		/// <summary>
		/// The base initialisation runs first. After it, no lookup reads another field, so the
		/// order of the assignments below does not matter.
		/// </summary>
		public override void OnInited()
		{
	      	base.OnInited();

			raw_bg = ViewRoot.FindByType<RawImage>("Raw_Bg");
			go_moneyBg = ViewRoot.FindByPath("Content/Go_MoneyBg");
			tx_money = ViewRoot.FindByType<TextMeshProUGUI>("Content/Go_MoneyBg/Tx_Money");
			tx_income = ViewRoot.FindByType<TextMeshProUGUI>("Content/Go_MoneyBg/Tx_Income");
			go_diamondBg = ViewRoot.FindByPath("Content/Go_DiamondBg");
			tx_diamond = ViewRoot.FindByType<TextMeshProUGUI>("Content/Go_DiamondBg/Tx_Diamond");
			btn_diamond = ViewRoot.FindByType<EventAdaptor>("Content/Go_DiamondBg/Btn_Diamond");
			rtran_tweenTop = ViewRoot.FindByType<RectTransform>("Content/Rtran_TweenTop");
			tx_inComeDesc = ViewRoot.FindByType<TextMeshProUGUI>("Content/Rtran_TweenTop/Tx_InComeDesc");
			tx_offlineMoney = ViewRoot.FindByType<TextMeshProUGUI>("Content/Rtran_TweenTop/Tx_OfflineMoney");
			slider_money = ViewRoot.FindByType<Slider>("Content/Rtran_TweenTop/Slider_Money");
			btn_moneyAd = ViewRoot.FindByType<EventAdaptor>("Content/Rtran_TweenTop/Btn_MoneyAd");
			btn_clearAd = ViewRoot.FindByType<EventAdaptor>("Content/Rtran_TweenTop/Btn_ClearAd");
			btn_diamondAd = ViewRoot.FindByType<EventAdaptor>("Content/Rtran_TweenTop/Btn_DiamondAd");
			// tx_value is nested inside Btn_DiamondAd, so its path runs through that button node.
			tx_value = ViewRoot.FindByType<TextMeshProUGUI>("Content/Rtran_TweenTop/Btn_DiamondAd/Tx_Value");
			rtran_tweenMid = ViewRoot.FindByType<RectTransform>("Content/Rtran_TweenMid");
			slider_patients = ViewRoot.FindByType<Slider>("Content/Rtran_TweenMid/Slider_Patients");
			tx_offlinePatient = ViewRoot.FindByType<TextMeshProUGUI>("Content/Rtran_TweenMid/Tx_OfflinePatient");
			tx_nextPatient = ViewRoot.FindByType<TextMeshProUGUI>("Content/Rtran_TweenMid/Tx_NextPatient");
			rtran_tweenBottom = ViewRoot.FindByType<RectTransform>("Content/Rtran_TweenBottom");
			slider_offlineTime = ViewRoot.FindByType<Slider>("Content/Rtran_TweenBottom/Slider_OfflineTime");
			// The "Fill Area" segment is a node name containing a space. It must be written
			// exactly as it appears in the hierarchy.
			img_offlineTimeFill = ViewRoot.FindByType<Image>("Content/Rtran_TweenBottom/Slider_OfflineTime/Fill Area/Img_OfflineTimeFill");
			tx_offlineMax = ViewRoot.FindByType<TextMeshProUGUI>("Content/Rtran_TweenBottom/Tx_OfflineMax");
			// OfflineValue is an intermediate node with no field. Both go_maxTime and
			// tx_offlineValue are its children.
			go_maxTime = ViewRoot.FindByPath("Content/Rtran_TweenBottom/OfflineValue/Go_MaxTime");
			tx_offlineValue = ViewRoot.FindByType<TextMeshProUGUI>("Content/Rtran_TweenBottom/OfflineValue/Tx_OfflineValue");
			// btn_close is a direct child of Content, unlike the ad buttons inside Rtran_TweenTop.
			btn_close = ViewRoot.FindByType<EventAdaptor>("Content/Btn_Close");
		}
	};
#endregion
}
