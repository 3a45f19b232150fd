/*
 * Binds a dialog on the Tip layer: title, description, icon, quit, cancel and confirm buttons, and
 * the confirm label, all found under one tips node. It only holds references and leaves the
 * content and click handling to its users.
 */
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
	public class UIBtnTipsView : View
	{
		public override eCachePriority CachePriority => eCachePriority.GAME;

		public override eVIEW_ID ViewId => eVIEW_ID.BTNTIPS_VIEW;

		public override eUILayerType LayerType => eUILayerType.Tip;

        /// <summary>
        /// 根目录
        /// </summary>
        public GameObject root { get; set; }
        /// <summary>
        /// 按钮目录
        /// </summary>
        public GameObject btnRoot { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public TextMeshProUGUI tipsTitle { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public TextMeshProUGUI tipsDesc { get; set; }
        /// <summary>
        /// icon
        /// </summary>
        public Image tipsIcon { get; set; }

        /// <summary>
        /// 取消
        /// </summary>
        public EventAdaptor btnCancel { get; set; }    
        /// <summary>
        /// 退出
        /// </summary>
        public EventAdaptor btnQuit { get; set; }      
        /// <summary>
        /// 确认
        /// </summary>
        public EventAdaptor btnYes { get; set; }
        /// <summary>
        /// Label inside the confirm button, kept so the button's text can be changed for each
        /// dialog.
        /// </summary>
        public TextMeshProUGUI btnYesText { get; set; }
        /// <summary>
        /// root is found first and every later lookup goes through it. btnRoot is found too, but
        /// the bottom-panel buttons are still looked up from root with their full paths.
        /// </summary>
        public override void OnInited()
		{
			base.OnInited();

            root = this.ViewRoot.FindByPath("Content/tips");
            btnRoot = root.FindByPath("BottomPanel");
            btnQuit = root.FindByType<EventAdaptor>("QuitBtn");
            tipsTitle = root.FindByType<TextMeshProUGUI>("HeadPanel/title");
            tipsDesc =  root.FindByType<TextMeshProUGUI>("HeadPanel/desc");
            tipsIcon =  root.FindByType<Image>("HeadPanel/icon");
            btnCancel = root.FindByType<EventAdaptor>("BottomPanel/CancelBtn");
            btnYes =  root.FindByType<EventAdaptor>("BottomPanel/YesBtn");
            btnYesText = root.FindByType<TextMeshProUGUI>("BottomPanel/YesBtn/txt");
        }
    }
}
