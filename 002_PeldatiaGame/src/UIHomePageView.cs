/*
 * Binds the home page view to its UI hierarchy. The overridden properties give the view framework
 * fixed settings for this class, and OnInited fills the public fields by looking up nodes under
 * ViewRoot. Each lookup uses a full slash-separated path from ViewRoot. The paths fall into three
 * branches, Go_Top, Go_Mid and Go_Bottom, plus one button at the root. OnInited is the only shown
 * code that assigns these fields, so anything reading them must run after it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Peldatia.FirmWare;
using Peldatia.Framework;


namespace Peldatia.Game
{
#region 界面-主页界面
/// <summary>
/// Holds node references only; the shown code declares no handlers and no refresh logic for them.
/// </summary>
public class UIHomePageView:View
{
		/// <summary>
		/// These three values are fixed for the class and do not depend on any field. Changing
		/// ViewId makes the view answer to a different eVIEW_ID.
		/// </summary>
		public override eCachePriority CachePriority => eCachePriority.GAME;
		public override eVIEW_ID ViewId => eVIEW_ID.HOMEPAGE_VIEW;
		public override eUILayerType LayerType => eUILayerType.Default;
		/// <summary>
		/// This is an expression-bodied property, so every read builds a new two-element array.
		/// Each caller gets its own array.
		/// </summary>
		public override string[] UGUIAtalsNames => new[] { "TimeBehavior" ,"Ad"}; // 资源列表


		/// <summary>
		/// Each field is the last segment of its path with the prefix and the letter after the
		/// underscore lowercased. For example, node Go_MoneyBg becomes field go_moneyBg.
		/// </summary>
		public GameObject go_top;
		public GameObject go_moneyBg;
		public EventAdaptor btn_money;
		public EventAdaptor btn_inComeIcon;
		public TextMeshProUGUI tx_money;
		public TextMeshProUGUI tx_income;
		public GameObject go_double;
		public GameObject go_triple;
		public GameObject go_powerWaterBg;
		public TextMeshProUGUI tx_power;
		public TextMeshProUGUI tx_water;
		public EventAdaptor btn_power;
		public EventAdaptor btn_water;
		public GameObject go_diamondBg;
		public TextMeshProUGUI tx_diamond;
		public EventAdaptor btn_diamond;
		public GameObject go_patientBg;
		public TextMeshProUGUI tx_patient;
		public EventAdaptor btn_patient;
		public GameObject go_graduationBg;
		public TextMeshProUGUI tx_graduation;
		public Slider slider_behaviorBg;
		public EventAdaptor btn_behavior;
		public Image img_behaviorIcon;
		public Image img_gameTimeIcon;
		public TextMeshProUGUI tx_behaviorTime;
		public GameObject go_infoTips;
		public Slider slider_busTipsBg;
		public GameObject go_foodTipsBg;
		public GameObject go_healingTipsBg;
		public GameObject go_nurseTipsBg;
		public GameObject go_riotTimeTipBg;
		public TextMeshProUGUI tx_riotTime;
		public GameObject go_riot3xTipBg;
		public TextMeshProUGUI tx_riot3xTime;
		public EventAdaptor btn_newsTipsBg;
		public GameObject go_roomTipsBg;
		public Transform tran_inCome;
		public GameObject go_inComeItemBg;
		public GameObject go_topBtn;
		public EventAdaptor btn_map;
		public EventAdaptor btn_task;
		public Image img_taskRd;
		public EventAdaptor btn_inCome;
		public Image img_inComeRd;
		public EventAdaptor btn_sign;
		public Image img_signRd;
		public GameObject go_mid;
		public EventAdaptor btn_setting;
		public EventAdaptor btn_mainTask;
		public TextMeshProUGUI tx_task;

		public Transform tran_adList;
		public GameObject go_adItem;

		public EventAdaptor btn_test;
		public EventAdaptor btn_alarm;
		public TextMeshProUGUI tx_alarmCount;
		public GameObject go_bottom;
		public EventAdaptor btn_shop;
		public Image img_shopRd;
		public EventAdaptor btn_adBg;
		public TextMeshProUGUI tx_doubleTime;
		public EventAdaptor btn_ad;
		public EventAdaptor btn_patinets;
		public Image img_patientRd;
		public EventAdaptor btn_staff;
		public Image img_staffRd;
		public EventAdaptor btn_gm;
		/// <summary>
		/// Paths are absolute from ViewRoot, not relative to a parent field. For example, btn_money
		/// is fetched with "Go_Top/Go_MoneyBg/Btn_Money" rather than through go_moneyBg. Renaming
		/// or moving a parent node in the hierarchy therefore means editing every path beneath it.
		/// </summary>
		public override void OnInited()
		{
	      	base.OnInited();

			// FindByPath yields the node as a GameObject. FindByType<T> yields a T from the node,
			// so the type argument must match the component that node carries.
			go_top = ViewRoot.FindByPath("Go_Top");
			go_moneyBg = ViewRoot.FindByPath("Go_Top/Go_MoneyBg");
			btn_money = ViewRoot.FindByType<EventAdaptor>("Go_Top/Go_MoneyBg/Btn_Money");
			btn_inComeIcon = ViewRoot.FindByType<EventAdaptor>("Go_Top/Go_MoneyBg/Btn_InComeIcon");
			tx_money = ViewRoot.FindByType<TextMeshProUGUI>("Go_Top/Go_MoneyBg/Tx_Money");
			tx_income = ViewRoot.FindByType<TextMeshProUGUI>("Go_Top/Go_MoneyBg/Tx_Income");
			go_double = ViewRoot.FindByPath("Go_Top/Go_MoneyBg/Go_Double");
			go_triple = ViewRoot.FindByPath("Go_Top/Go_MoneyBg/Go_Triple");
			go_powerWaterBg = ViewRoot.FindByPath("Go_Top/Go_PowerWaterBg");
			tx_power = ViewRoot.FindByType<TextMeshProUGUI>("Go_Top/Go_PowerWaterBg/Tx_Power");
			tx_water = ViewRoot.FindByType<TextMeshProUGUI>("Go_Top/Go_PowerWaterBg/Tx_Water");
			btn_power = ViewRoot.FindByType<EventAdaptor>("Go_Top/Go_PowerWaterBg/Btn_Power");
			btn_water = ViewRoot.FindByType<EventAdaptor>("Go_Top/Go_PowerWaterBg/Btn_Water");
			go_diamondBg = ViewRoot.FindByPath("Go_Top/Go_DiamondBg");
			tx_diamond = ViewRoot.FindByType<TextMeshProUGUI>("Go_Top/Go_DiamondBg/Tx_Diamond");
			btn_diamond = ViewRoot.FindByType<EventAdaptor>("Go_Top/Go_DiamondBg/Btn_Diamond");
			go_patientBg = ViewRoot.FindByPath("Go_Top/Go_PatientBg");
			tx_patient = ViewRoot.FindByType<TextMeshProUGUI>("Go_Top/Go_PatientBg/Tx_Patient");
			btn_patient = ViewRoot.FindByType<EventAdaptor>("Go_Top/Go_PatientBg/Btn_Patient");
			go_graduationBg = ViewRoot.FindByPath("Go_Top/Go_GraduationBg");
			tx_graduation = ViewRoot.FindByType<TextMeshProUGUI>("Go_Top/Go_GraduationBg/Tx_Graduation");
			slider_behaviorBg = ViewRoot.FindByType<Slider>("Go_Top/Slider_BehaviorBg");
			btn_behavior = ViewRoot.FindByType<EventAdaptor>("Go_Top/Slider_BehaviorBg/Btn_Behavior");
			img_behaviorIcon = ViewRoot.FindByType<Image>("Go_Top/Slider_BehaviorBg/Img_BehaviorIcon");
			img_gameTimeIcon = ViewRoot.FindByType<Image>("Go_Top/Slider_BehaviorBg/Img_GameTimeIcon");
			tx_behaviorTime = ViewRoot.FindByType<TextMeshProUGUI>("Go_Top/Slider_BehaviorBg/Tx_BehaviorTime");
			go_infoTips = ViewRoot.FindByPath("Go_Top/Go_InfoTips");
			// Only this tips node is taken as a Slider. Its siblings under Go_InfoTips are taken
			// as GameObjects, and Btn_NewsTipsBg as an EventAdaptor.
			slider_busTipsBg = ViewRoot.FindByType<Slider>("Go_Top/Go_InfoTips/Slider_BusTipsBg");
			go_foodTipsBg = ViewRoot.FindByPath("Go_Top/Go_InfoTips/Go_FoodTipsBg");
			go_healingTipsBg = ViewRoot.FindByPath("Go_Top/Go_InfoTips/Go_HealingTipsBg");
			go_nurseTipsBg = ViewRoot.FindByPath("Go_Top/Go_InfoTips/Go_NurseTipsBg");
			go_riotTimeTipBg = ViewRoot.FindByPath("Go_Top/Go_InfoTips/Go_RiotTimeTipBg");
			tx_riotTime = ViewRoot.FindByType<TextMeshProUGUI>("Go_Top/Go_InfoTips/Go_RiotTimeTipBg/Tx_RiotTime");
			go_riot3xTipBg = ViewRoot.FindByPath("Go_Top/Go_InfoTips/Go_Riot3xTipBg");
			tx_riot3xTime = ViewRoot.FindByType<TextMeshProUGUI>("Go_Top/Go_InfoTips/Go_Riot3xTipBg/Tx_Riot3xTime");
			btn_newsTipsBg = ViewRoot.FindByType<EventAdaptor>("Go_Top/Go_InfoTips/Btn_NewsTipsBg");
			go_roomTipsBg = ViewRoot.FindByPath("Go_Top/Go_InfoTips/Go_RoomTipsBg");
			// tran_inCome is fetched as a Transform. Its child Go_InComeItemBg is found by a path
			// running through Tran_InCome.
			tran_inCome = ViewRoot.FindByType<Transform>("Go_Top/Go_InfoTips/Tran_InCome");
			go_inComeItemBg = ViewRoot.FindByPath("Go_Top/Go_InfoTips/Tran_InCome/Go_InComeItemBg");
			go_topBtn = ViewRoot.FindByPath("Go_Top/Go_TopBtn");
			btn_map = ViewRoot.FindByType<EventAdaptor>("Go_Top/Go_TopBtn/Btn_Map");
			btn_task = ViewRoot.FindByType<EventAdaptor>("Go_Top/Go_TopBtn/Btn_Task");
			// Each Img_*Rd image is nested under its button's node, so when that button's
			// GameObject is inactive, the image is hidden too.
			img_taskRd = ViewRoot.FindByType<Image>("Go_Top/Go_TopBtn/Btn_Task/Img_TaskRd");
			btn_inCome = ViewRoot.FindByType<EventAdaptor>("Go_Top/Go_TopBtn/Btn_InCome");
			img_inComeRd = ViewRoot.FindByType<Image>("Go_Top/Go_TopBtn/Btn_InCome/Img_InComeRd");
			btn_sign = ViewRoot.FindByType<EventAdaptor>("Go_Top/Go_TopBtn/Btn_Sign");
			img_signRd = ViewRoot.FindByType<Image>("Go_Top/Go_TopBtn/Btn_Sign/Img_SignRd");
			go_mid = ViewRoot.FindByPath("Go_Mid");
			btn_setting = ViewRoot.FindByType<EventAdaptor>("Go_Mid/Btn_Setting");
			btn_mainTask = ViewRoot.FindByType<EventAdaptor>("Go_Mid/Btn_MainTask");
			tx_task = ViewRoot.FindByType<TextMeshProUGUI>("Go_Mid/Btn_MainTask/Tx_Task");
			// As with the income list, go_adItem is a child of the Tran_AdList transform.
			tran_adList = ViewRoot.FindByType<Transform>("Go_Mid/Tran_AdList");
			go_adItem = ViewRoot.FindByPath("Go_Mid/Tran_AdList/Go_AdItem");
			btn_test = ViewRoot.FindByType<EventAdaptor>("Go_Mid/Btn_Test");
			btn_alarm = ViewRoot.FindByType<EventAdaptor>("Go_Mid/Btn_Alarm");
			tx_alarmCount = ViewRoot.FindByType<TextMeshProUGUI>("Go_Mid/Btn_Alarm/Tx_alarmCount");
			go_bottom = ViewRoot.FindByPath("Go_Bottom");
			btn_shop = ViewRoot.FindByType<EventAdaptor>("Go_Bottom/Btn_Shop");
			img_shopRd = ViewRoot.FindByType<Image>("Go_Bottom/Btn_Shop/Img_ShopRd");
			btn_adBg = ViewRoot.FindByType<EventAdaptor>("Go_Bottom/Btn_AdBg");
			tx_doubleTime = ViewRoot.FindByType<TextMeshProUGUI>("Go_Bottom/Btn_AdBg/Tx_DoubleTime");
			btn_ad = ViewRoot.FindByType<EventAdaptor>("Go_Bottom/Btn_Ad");
			btn_patinets = ViewRoot.FindByType<EventAdaptor>("Go_Bottom/Btn_Patinets");
			img_patientRd = ViewRoot.FindByType<Image>("Go_Bottom/Btn_Patinets/Img_PatientRd");
			btn_staff = ViewRoot.FindByType<EventAdaptor>("Go_Bottom/Btn_Staff");
			img_staffRd = ViewRoot.FindByType<Image>("Go_Bottom/Btn_Staff/Img_StaffRd");
			// Btn_Gm sits directly under ViewRoot, outside all three branches.
			btn_gm = ViewRoot.FindByType<EventAdaptor>("Btn_Gm");
		}
	};
#endregion
}
