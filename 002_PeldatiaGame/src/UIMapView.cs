/*
 * Binds the map view to its nodes. The overridden properties give the framework its cache
 * priority, id, full-screen layer and the single "Map" atlas. OnInited assigns each public field
 * from a path under ViewRoot. The nodes split into two branches: Content holds the scrolling map,
 * the close and tips buttons and the total count, while the tips panel sits under
 * Btn_TipsClose/TweenRoot.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Peldatia.FirmWare;
using Peldatia.Framework;


namespace Peldatia.Game
{
#region 界面-小地图
public class UIMapView:View
{
		public override eCachePriority CachePriority => eCachePriority.GAME;
		public override eVIEW_ID ViewId => eVIEW_ID.MAP_VIEW;
		public override eUILayerType LayerType => eUILayerType.FullScreen;
		public override string[] UGUIAtalsNames => new[] { "Map" }; // 资源列表


		public ScrollRectEx scrollex_map;
		public EventAdaptor btn_close;
		public EventAdaptor btn_tips;
		public TextMeshProUGUI tx_allNum;
		public EventAdaptor btn_tipsClose;
		public GameObject go_all;
		public TextMeshProUGUI tx_allTips;
		public LanguageText langtx_allDesc;
		public RawImage raw_map;
		public TextMeshProUGUI tx_sceneName;
		public LanguageText langtx_sceneDesc;
		public TextMeshProUGUI tx_lowReal;
		public TextMeshProUGUI tx_lowMultiple;
		public TextMeshProUGUI tx_lowShow;
		public TextMeshProUGUI tx_midReal;
		public TextMeshProUGUI tx_midMultiple;
		public TextMeshProUGUI tx_midShow;
		public TextMeshProUGUI tx_highReal;
		public TextMeshProUGUI tx_highMultiple;
		public TextMeshProUGUI tx_highShow;
		public TextMeshProUGUI tx_allReal;
		public TextMeshProUGUI tx_allShow;
		/// <summary>
		/// Content and TweenRoot have no fields of their own and appear only as path segments.
		/// Renaming either one means editing every path that passes through it.
		/// </summary>
		public override void OnInited()
		{
	      	base.OnInited();

			scrollex_map = ViewRoot.FindByType<ScrollRectEx>("Content/ScrollEx_Map");
			btn_close = ViewRoot.FindByType<EventAdaptor>("Content/Btn_Close");
			btn_tips = ViewRoot.FindByType<EventAdaptor>("Content/Btn_Tips");
			tx_allNum = ViewRoot.FindByType<TextMeshProUGUI>("Content/Tx_AllNum");
			// Btn_TipsClose is a root-level node, and the whole tips panel is nested beneath it.
			// That is why every tips path below starts with "Btn_TipsClose/TweenRoot".
			btn_tipsClose = ViewRoot.FindByType<EventAdaptor>("Btn_TipsClose");
			go_all = ViewRoot.FindByPath("Btn_TipsClose/TweenRoot/Go_All");
			tx_allTips = ViewRoot.FindByType<TextMeshProUGUI>("Btn_TipsClose/TweenRoot/Go_All/Tx_AllTips");
			langtx_allDesc = ViewRoot.FindByType<LanguageText>("Btn_TipsClose/TweenRoot/Go_All/LangTx_AllDesc");
			raw_map = ViewRoot.FindByType<RawImage>("Btn_TipsClose/TweenRoot/Raw_Map");
			tx_sceneName = ViewRoot.FindByType<TextMeshProUGUI>("Btn_TipsClose/TweenRoot/Raw_Map/Tx_SceneName");
			langtx_sceneDesc = ViewRoot.FindByType<LanguageText>("Btn_TipsClose/TweenRoot/Raw_Map/LangTx_SceneDesc");
			// The low, mid and high rows each get three texts: Real, Multiple and Show. The all
			// row further down gets only Real and Show.
			tx_lowReal = ViewRoot.FindByType<TextMeshProUGUI>("Btn_TipsClose/TweenRoot/Tx_LowReal");
			tx_lowMultiple = ViewRoot.FindByType<TextMeshProUGUI>("Btn_TipsClose/TweenRoot/Tx_LowMultiple");
			tx_lowShow = ViewRoot.FindByType<TextMeshProUGUI>("Btn_TipsClose/TweenRoot/Tx_LowShow");
			tx_midReal = ViewRoot.FindByType<TextMeshProUGUI>("Btn_TipsClose/TweenRoot/Tx_MidReal");
			tx_midMultiple = ViewRoot.FindByType<TextMeshProUGUI>("Btn_TipsClose/TweenRoot/Tx_MidMultiple");
			tx_midShow = ViewRoot.FindByType<TextMeshProUGUI>("Btn_TipsClose/TweenRoot/Tx_MidShow");
			tx_highReal = ViewRoot.FindByType<TextMeshProUGUI>("Btn_TipsClose/TweenRoot/Tx_HighReal");
			tx_highMultiple = ViewRoot.FindByType<TextMeshProUGUI>("Btn_TipsClose/TweenRoot/Tx_HighMultiple");
			tx_highShow = ViewRoot.FindByType<TextMeshProUGUI>("Btn_TipsClose/TweenRoot/Tx_HighShow");
			tx_allReal = ViewRoot.FindByType<TextMeshProUGUI>("Btn_TipsClose/TweenRoot/Tx_AllReal");
			tx_allShow = ViewRoot.FindByType<TextMeshProUGUI>("Btn_TipsClose/TweenRoot/Tx_AllShow");
		}
	};
#endregion
}
