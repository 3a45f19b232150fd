/*
 * Binds the controls of a reward display on the Tip layer and overrides how it begins showing. Its
 * components split into two branches under root. go_common holds a name, type, icon, count and
 * four description lines, and go_TimeMachine holds its own name, icon, value and two description
 * lines. A close button, the Raw_Roll image and Go_TweenCloseTx sit outside both branches. Several
 * Go_Tween GameObjects are bound in addition to the texts inside them. OnBeginShow makes the view
 * visible at once, without calling the base OnBeginShow.
 */
using Peldatia.Framework;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Peldatia.FirmWare;
namespace Peldatia.Game
{
    public class UIRewardShowView : View
    {

#region ViewBind
		
        public EventAdaptor btn_close;
        public RawImage raw_roll;
        public GameObject go_common;
        public Image img_commonLight;
        public GameObject go_tweenTop;
        public GameObject go_tweenName;
        public TextMeshProUGUI tx_commonName;
        public GameObject go_tweenTypeName;
        public TextMeshProUGUI tx_typeName;
        public RawImage raw_commonIcon;
        public GameObject go_tweenCount;
        public TextMeshProUGUI tx_rewardCount;
        public GameObject go_tweenDesc;
        public TextMeshProUGUI tx_commonDesc1;
        public TextMeshProUGUI tx_commonDesc2;
        public TextMeshProUGUI tx_commonDesc3;
        public TextMeshProUGUI tx_commonDesc4;
        public Image img_commonDescIcon;
        public GameObject go_timeMachine;
        public GameObject go_timeTweenTop;
        public GameObject go_timeTweenName;
        public TextMeshProUGUI tx_timeName;
        public RawImage raw_timeIcon;
        public TextMeshProUGUI tx_timeValue;
        public GameObject go_timeDesc;
        public TextMeshProUGUI tx_timeDesc1;
        public TextMeshProUGUI tx_timeDesc2;
        public Image img_timeItemIcon;
        public GameObject go_tweenCloseTx; 

#endregion

        public override eCachePriority CachePriority => eCachePriority.GAME;
		public override eVIEW_ID ViewId => eVIEW_ID.REWARDSHOW_VIEW;
		public override eUILayerType LayerType => eUILayerType.Tip;
		/// <summary>
		/// A new two-element array is built on each read, listing "Shop" and "ShopBanner" rather
		/// than the "Statistics" entry of the patient screens.
		/// </summary>
		public override string[] UGUIAtalsNames => new string[2] { "Shop", "ShopBanner" };

        /// <summary>
        /// Replaces the base show step without calling it. It passes false to UIManager.LockInput
        /// under this view's ViewName, sets the CanvasGroup fully opaque, and reports completion
        /// within the same call.
        /// </summary>
        protected override void OnBeginShow(Action onShowFinish)
        {
            UIManager.LockInput(this.ViewName, false);
            // Alpha goes straight to 1 with no intermediate values, so the view is fully visible
            // before the callback runs.
            CanvasGroup.alpha = 1f;
            // The null-conditional call tolerates a null onShowFinish. Because it comes last,
            // anyone waiting on it sees the view already opaque.
            onShowFinish?.Invoke();
        }

		/// <summary>
		/// 查找ugui绑定组件
		/// </summary>
        public override void OnInited()
        {
			base.OnInited();

			#region auto code don't not edit

			// Each assignment replaces whatever the public field held before OnInited.
			btn_close = ViewRoot.FindByType<EventAdaptor>("Btn_Close");
			raw_roll = ViewRoot.FindByType<RawImage>("Raw_Roll");
			go_common = ViewRoot.FindByPath("root/go_common");
			img_commonLight = ViewRoot.FindByType<Image>("root/go_common/Img_CommonLight");
			go_tweenTop = ViewRoot.FindByPath("root/go_common/Go_TweenTop");
			go_tweenName = ViewRoot.FindByPath("root/go_common/Go_TweenTop/Go_TweenName");
			tx_commonName = ViewRoot.FindByType<TextMeshProUGUI>("root/go_common/Go_TweenTop/Go_TweenName/tx_commonName");
			go_tweenTypeName = ViewRoot.FindByPath("root/go_common/Go_TweenTop/Go_TweenTypeName");
			tx_typeName = ViewRoot.FindByType<TextMeshProUGUI>("root/go_common/Go_TweenTop/Go_TweenTypeName/Tx_TypeName");
			// raw_commonIcon is a direct child of go_common rather than of Go_TweenTop, so changes
			// made to Go_TweenTop do not reach it.
			raw_commonIcon = ViewRoot.FindByType<RawImage>("root/go_common/raw_commonIcon");
			go_tweenCount = ViewRoot.FindByPath("root/go_common/Go_TweenCount");
			tx_rewardCount = ViewRoot.FindByType<TextMeshProUGUI>("root/go_common/Go_TweenCount/Tx_RewardCount");
			go_tweenDesc = ViewRoot.FindByPath("root/go_common/Go_TweenDesc");
			tx_commonDesc1 = ViewRoot.FindByType<TextMeshProUGUI>("root/go_common/Go_TweenDesc/tx_commonDesc1");
			tx_commonDesc2 = ViewRoot.FindByType<TextMeshProUGUI>("root/go_common/Go_TweenDesc/tx_commonDesc2");
			tx_commonDesc3 = ViewRoot.FindByType<TextMeshProUGUI>("root/go_common/Go_TweenDesc/tx_commonDesc3");
			tx_commonDesc4 = ViewRoot.FindByType<TextMeshProUGUI>("root/go_common/Go_TweenDesc/tx_commonDesc4");
			// The description icon is nested inside the fourth description text object.
			// Img_TimeItemIcon below is nested the same way under Tx_TimeDesc2, so each icon
			// follows its text's transform and active state.
			img_commonDescIcon = ViewRoot.FindByType<Image>("root/go_common/Go_TweenDesc/tx_commonDesc4/Img_commonDescIcon");
			go_timeMachine = ViewRoot.FindByPath("root/go_TimeMachine");
			go_timeTweenTop = ViewRoot.FindByPath("root/go_TimeMachine/Go_TimeTweenTop");
			go_timeTweenName = ViewRoot.FindByPath("root/go_TimeMachine/Go_TimeTweenTop/Go_TimeTweenName");
			tx_timeName = ViewRoot.FindByType<TextMeshProUGUI>("root/go_TimeMachine/Go_TimeTweenTop/Go_TimeTweenName/Tx_TimeName");
			raw_timeIcon = ViewRoot.FindByType<RawImage>("root/go_TimeMachine/Raw_TimeIcon");
			tx_timeValue = ViewRoot.FindByType<TextMeshProUGUI>("root/go_TimeMachine/Tx_TimeValue");
			go_timeDesc = ViewRoot.FindByPath("root/go_TimeMachine/Go_TimeDesc");
			tx_timeDesc1 = ViewRoot.FindByType<TextMeshProUGUI>("root/go_TimeMachine/Go_TimeDesc/Tx_TimeDesc1");
			tx_timeDesc2 = ViewRoot.FindByType<TextMeshProUGUI>("root/go_TimeMachine/Go_TimeDesc/Tx_TimeDesc2");
			img_timeItemIcon = ViewRoot.FindByType<Image>("root/go_TimeMachine/Go_TimeDesc/Tx_TimeDesc2/Img_TimeItemIcon");
			go_tweenCloseTx = ViewRoot.FindByPath("root/Go_TweenCloseTx");

			#endregion
		}
    }
}
