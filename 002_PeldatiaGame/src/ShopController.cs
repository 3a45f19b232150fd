/*
 * Drives the in-game shop screen. It creates or reuses the shop view, takes the list of shelves
 * (frames) the shop model marks for display, groups them into tag tabs, and fills a virtual scroll
 * list whose item count, template name, size and per-item update are all supplied as callbacks.
 * Each shelf is drawn by a private method found by reflection from the shelf's interface type.
 * Each product's buy button is set up by pay type: real money, an in-game item or diamonds, or an
 * ad. Bag, income and purchase events trigger a currency refresh or a full rebuild, and a
 * per-frame hook drives ad cooldown countdowns and a one-time jump to a requested shelf once the
 * scroll data has loaded. OnStartup must run first to fetch the models and register events;
 * OnExited stops the tickers, releases textures, emits red-point events and unregisters, but keeps
 * the view for the next open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using Peldatia.Base;
using Peldatia.Framework;
using Peldatia.Framework.Common;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MonoBehaviour = UnityEngine.MonoBehaviour;
using Vector3 = UnityEngine.Vector3;

namespace Peldatia.Game {
    /// <summary>
    /// Holds per-open state: tab grouping, cached sizes, banner textures and ad cooldown
    /// bookkeeping are rebuilt or cleared on each open and exit, while the view object is created
    /// once and reused.
    /// </summary>
    public class ShopController : Controller {
        // UI View
        private UIShopView _uiShopView;
        private ShopModel _shopModel;
        private StaffModel _staffModel;
        private SceneModel _sceneModel;
        private BagModel _bagModel;
        
        /// <summary>
        /// Cache from a shelf interface type to its Update&lt;type&gt; method found by reflection;
        /// only successful lookups are stored, so a missing method is searched for again on every
        /// render.
        /// </summary>
        private Dictionary<string, MethodInfo> _updateFrameAction = new Dictionary<string, MethodInfo>(16);
        // 标签列表[TagId，货架Id列表]
        private Dictionary<uint, List<uint>> _tabList = new Dictionary<uint, List<uint>>(8);
        // tag索引-》tagid
        private List<uint> _tabIds = new List<uint>(8);
        /// <summary>
        /// Red dot images of the visible tab buttons, in tab display order; its count also tells
        /// ClearMallTabRedPoint how many red-point ids were bound, so it is emptied only after
        /// those binds are cancelled.
        /// </summary>
        private List<Image> _tabRedDots = new List<Image>(8);
        // 货架顶部货币
        private Dictionary<uint, ShopRes> _shopRes = new Dictionary<uint, ShopRes>(4);
        // 货架项尺寸缓存
        private List<Vector2> _frameItemSize;
        /// <summary>
        /// Display index of the last programmatic jump, written by DoJumpToTab and DoJumpToIndex.
        /// </summary>
        private int _jumpIndex = 0;
        
        // 需要定时刷新的货架列表 [FramId,indexInFrame]
        private Dictionary<uint, int> _updateTimerInFrameIndex = new Dictionary<uint, int>(8);
        /// <summary>
        /// Shop items whose ad purchase is on cooldown, keyed by shop item id, with the owning
        /// frame id and that frame's display index; FrameDurationTimer polls it every frame and
        /// triggers a rebuild when one expires.
        /// </summary>
        private Dictionary<uint, (uint, int)> _payAdList = new Dictionary<uint, (uint, int)>(8);
        /// <summary>
        /// Loaded banner textures by asset path; a null value marks a load that has started but not
        /// finished, which stops SetTempPackage from requesting the same path twice.
        /// </summary>
        private Dictionary<string, Texture2D> _packageTexture2Ds = new Dictionary<string, Texture2D>(8);
        /// <summary>
        /// Raw images showing package banners, by shop item id, so their textures can be detached
        /// before the assets are released on exit.
        /// </summary>
        private Dictionary<uint, RawImage> _packageRawImages = new Dictionary<uint, RawImage>(8);
        
        /// <summary>
        /// Per-frame flags set by FrameDurationTimer: _timerUpdate redraws cooldown shelves,
        /// _mallUpdate rebuilds the whole shop after a cooldown ends.
        /// </summary>
        private bool _timerUpdate = false;
        private bool _mallUpdate = false;

        private TickInfoBase _bgTick = null;
        
        // 子窗口动画
        private Sequence _subWindowSequence = null;

        /// <summary>
        /// Display index of the shelf to scroll to once the opening data update has finished; -1
        /// means the pending jump has already been done.
        /// </summary>
        private int _jumpInShopIndex = 0;
        private bool _scrollUpdated = false;
        
        /// <summary>
        /// True only while the view is showing, a jump is pending and the scroll list has reported
        /// its data update done, so ShopViewTick never scrolls before the list has items to scroll
        /// to.
        /// </summary>
        private bool _needJump => _uiShopView != null && _uiShopView.IsShowed && _jumpInShopIndex != -1 && _scrollUpdated;
        
        /// <summary>
        /// Purchase results and in-shop jump requests stay registered for the controller's whole
        /// lifetime, so both handlers check that the view is showing before acting.
        /// </summary>
        public override void OnRegisterPersistentEvent() {
            base.OnRegisterPersistentEvent();
            EventEmitter.Register(typeof(ShopPurchaseResultEvent), OnPurchaseCallback);
            EventEmitter.Register(typeof(InShopJumpEvent), NotifyJumpToFrameId);
        }

        /// <summary>
        /// Events that only matter while the shop is open: bag changes refresh the top currency
        /// counters and income changes rebuild the shelves. UnregisterEvent removes the same three
        /// in OnExited.
        /// </summary>
        private void RegisterEvent() {
            EventEmitter.Register(typeof(BagItemUpdateEvent), NotifyShopRes);
            EventEmitter.Register(typeof(BagItemNumChangeEvent), NotifyShopRes);
            EventEmitter.Register(typeof(InComeChangeEvent), OnRefreshShopView);
        }

        private void UnregisterEvent() {
            EventEmitter.Unregister(typeof(BagItemUpdateEvent), NotifyShopRes);
            EventEmitter.Unregister(typeof(BagItemNumChangeEvent), NotifyShopRes);
            EventEmitter.Unregister(typeof(InComeChangeEvent), OnRefreshShopView);
        }


        /// <summary>
        /// The startup parameter is read as a frame id to jump to, and 0 means open at the top. The
        /// models must be fetched before OpenShopView, since every refresh path reads them.
        /// </summary>
        public override void OnStartup(int startupParam) {
            base.OnStartup(startupParam);
            _shopModel = GamePlayer.GetModel<ShopModel>();
            _staffModel = GamePlayer.GetModel<StaffModel>();
            _sceneModel = GamePlayer.GetModel<SceneModel>();
            _bagModel = GamePlayer.GetModel<BagModel>();
            RegisterEvent();

            OpenShopView((uint)startupParam);
        }

        /// <summary>
        /// Teardown order: tickers stop first so no update runs against half-cleared state, then
        /// textures are released, then a red-point event is emitted for every tag in the table,
        /// then events are removed. The view is hidden but kept for reuse.
        /// </summary>
        public override void OnExited() {
            base.OnExited();
            StopBgTick();
            StopFrameTimerTick();
            ClearPackageTexture2Ds();
            AllTagUpdateRedPoint();
            UnregisterEvent();
            _frameItemSize.Clear();
            if (_subWindowSequence != null)
            {
                 _subWindowSequence.Kill();
                _subWindowSequence = null;
            }

            if (_uiShopView != null && _uiShopView.IsShowed) {
                UIManager.HideView(_uiShopView.Uuid);
            }
            
        }
        
        /// <summary>
        /// Textures are detached from the raw images before release so no image keeps pointing at a
        /// freed asset. Entries that are still null are loads in flight and are not released here;
        /// their load callback releases the asset itself once it sees the shop closed.
        /// </summary>
        private void ClearPackageTexture2Ds() {
            foreach (var image in _packageRawImages) {
                if (image.Value != null) {
                    image.Value.texture = null;
                }
            }
            _packageRawImages.Clear();
            
            foreach (var texture in _packageTexture2Ds) {
                if (texture.Value != null) {
                    LoaderMgr.ReleaseAsset(texture.Key);
                }
            }
            _packageTexture2Ds.Clear();
        }

        /// <summary>
        /// Only a successful purchase rebuilds the shop; failed results and a hidden view leave it
        /// unchanged.
        /// </summary>
        private void OnPurchaseCallback(Event @event) {
            ShopPurchaseResultEvent ev = @event as ShopPurchaseResultEvent;
            if (ev == null) {
                return;
            }
            if (ev.result != LocalCode.SUCCESS) {
                return;
            }
            if (_uiShopView != null && _uiShopView.IsShowed) {
                RefreshShopView();
            }
        }

        private void OnRefreshShopView(Event @event) {
            if (_uiShopView != null && _uiShopView.IsShowed) {
                RefreshShopView();
            }
        }

        #region 界面初始化
        /// <summary>
        /// There are two paths. If the view already exists, as on a reopen after OnExited, its
        /// tickers restart and the shelves are rebuilt with a scroll back to the top. Otherwise the
        /// view is created and wired up once in InitView. In both, _scrollUpdated stays false until
        /// RefreshShopView's data update calls back, and the jump index is set before that, so
        /// ShopViewTick performs the jump exactly once afterwards.
        /// </summary>
        private void OpenShopView(uint jumpFrame = 0) {
            _scrollUpdated = false;
            if (_uiShopView != null) {
                
                StartBgTick();
                NewDisplayMall();
                RefreshShopRes();
                _jumpInShopIndex = 0;
                if (jumpFrame != 0) {
                    // A frame id that is not currently displayed maps to index 0, so the shop
                    // simply opens at the top.
                    _jumpInShopIndex = GetIndexByFrameId(jumpFrame);
                }
                RefreshShopView(() => _scrollUpdated = true);
                
                UIManager.ShowView(_uiShopView.Uuid);
                StartFrameTimerTick();
                return;
            }
            // Runs once the view is created; every later open takes the reuse branch above.
            UIManager.CreateView(eVIEW_ID.SHOP_VIEW, view => {
                _uiShopView = view as UIShopView;

                InitView(jumpFrame);
                _jumpInShopIndex = 0;
                if (jumpFrame != 0) {
                    _jumpInShopIndex = GetIndexByFrameId(jumpFrame);
                }
                RefreshShopView(()=>_scrollUpdated = true);
                StartBgTick();
                UIManager.ShowView(_uiShopView.Uuid);
                StartFrameTimerTick();
            });
            
        }

        /// <summary>
        /// One-time wiring of the view: close buttons, tabs, top currency and the scroll callbacks.
        /// SelectTab(0) runs after InitIndexButtons because it reads the tab lists and the tab
        /// children that call builds.
        /// </summary>
        private void InitView(uint jumpFrame = 0) {
            _shopModel.InitDisplayMall();
            
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiShopView.btn_close);
            _uiShopView.btn_close.onPointerClick += (x, y) =>
            {
                AudioT.PlayGeneralAudio(AudioIdConst.BtnClick);
                ControllerManager.ExitSystem(SystemEntry.ShopController);
            };
            _uiShopView.btn_closeTips.onPointerClick += (x, y) =>
            {
                AudioT.PlayGeneralAudio(AudioIdConst.BtnClick);
                _uiShopView.go_timeMachineTips.SetActivate(false);
            };
            InitIndexButtons();
            
            SelectTab(0);
            InitShopRes();
            InitFrames();
            RefreshShopRes();
        }

        /// <summary>
        /// Rebuilds without resetting the scroll position, then rebuilds the tabs because the set
        /// of displayed frames may have changed. It then reloads the scroll data, handing the
        /// optional callback to the scroll list's UpdateData, and re-emits the tab red points.
        /// </summary>
        private void RefreshShopView(Action callback = null) {
            NewDisplayMall(true);
            InitIndexButtons();
            _uiShopView.scrollex_shop.UpdateData(true, true, callback);
            AllShopTabRedDot();
        }

        /// <summary>
        /// Groups displayed frames by tag, in shop tag table order. A tag gets a tab only if at
        /// least one of its frames is displayed. _tabIds records tags in first-seen order, and
        /// _tabList holds each tag's displayed frames in the tag's own listing order. Example: tag
        /// A lists frames 1, 2, 3 and only 1 and 3 are displayed, so A maps to [1, 3]. A frame
        /// listed by two tags is counted in both.
        /// </summary>
        private void GetTabList() {
            //消除所有页签红点注册
           ClearMallTabRedPoint();
            // The red-point binds are cancelled above before _tabRedDots is emptied here, since
            // the cancel loop uses its count.
            _tabList.Clear();
            _tabIds.Clear();
            _tabRedDots.Clear();
            List<uint> displayFrames = _shopModel.displayShopFrame;
            // 排除重复Tag
            //遍历tag
            for (int i = 0; i < Table<tShopTag>.Count; i++) {
                tShopTag tShopTag = Table<tShopTag>.At(i);
                // 遍历货架
                for (int j = 0; j < tShopTag.ShopFrame.Length; j++) {
                    // 获取货架id
                    if (displayFrames.Contains(tShopTag.ShopFrame[j])) {
                        // TryAdd creates the tag's list holding this first frame; when the tag
                        // already has a list, the frame is appended instead.
                        if (!_tabList.TryAdd(tShopTag.id, new List<uint>() { tShopTag.ShopFrame[j] })) {
                            _tabList[tShopTag.id].Add(tShopTag.ShopFrame[j]);
                        }
                        if (!_tabIds.Contains(tShopTag.id)) {
                            _tabIds.Add(tShopTag.id);
                        }
                    }
                }
            }
  
        }
        
        /// <summary>
        /// Child 0 of the index panel is the template and is never hidden. The other children are
        /// hidden, then the first tabCount are reactivated, and the template is cloned for any tab
        /// beyond the existing children. The next loop reads child i for every tab, so it relies on
        /// those clones being added under the same panel.
        /// </summary>
        private void InitIndexButtons() {
            GetTabList();

            // 隐藏其他想
            for (int i = 1; i < _uiShopView.tran_indexPanel.childCount; i++) {
                _uiShopView.tran_indexPanel.GetChild(i).gameObject.SetActivate(false);
            }
            var template = _uiShopView.tran_indexPanel.GetChild(0).gameObject;
            int tabCount = _tabList.Count;
            for (int i = 0; i < tabCount; i++) {
                if (i < _uiShopView.tran_indexPanel.childCount) {
                    _uiShopView.tran_indexPanel.GetChild(i).gameObject.SetActivate(true);
                }
                else {
                    template.Clone();
                }
            }
            // 反查对应表格
            for (int i = 0; i < tabCount; i++) {
                // Child i shows tab i: its name is the tab index, its red dot is stored at the
                // same index in _tabRedDots, and its sprites come from the tag row.
                var tran = _uiShopView.tran_indexPanel.GetChild(i);
                tShopTag tShopTag = Table<tShopTag>.FindItemByID(_tabIds[i]);
                
                tran.name = i.ToString();
                
                Image redDot = tran.gameObject.FindByType<Image>("RedPoint");
                _tabRedDots.Add(redDot);
                
                tran.GetComponent<Image>().sprite = AtlasMgr.GetSprite(_uiShopView.ViewName,tShopTag.tabIcon);
                tran.gameObject.FindByType<Image>("select").sprite = AtlasMgr.GetSprite(_uiShopView.ViewName,tShopTag.selectIcon);
                // Copied into a local so each click handler keeps its own tab index rather than
                // the loop variable.
                var group = i;
                var btn = tran.GetComponent<EventAdaptor>();
                // Handlers are cleared first because the same children are reused on every
                // rebuild; without this, each refresh would add another click handler.
                btn.ClearEvent();
                UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(btn);
                btn.onPointerClick += (x, y) =>
                {
                    AudioT.PlayGeneralAudio(AudioIdConst.BtnClick);
                    DoJumpToTab(group, 3.0f);
                };
                
            }
            // 构建红点
            InitMallTabRedPoint();
            AllShopTabRedDot();
        }

        /// <summary>
        /// Creates one counter per displayed resource id from a cloned template. Clicking the cash
        /// or diamond counter jumps to a fixed frame id, and DoJumpByFrame does nothing if that
        /// frame isn't displayed. Other resources ignore clicks.
        /// </summary>
        private void InitShopRes() {
            foreach (uint id in _shopModel.displayResource) {
                ShopRes shopRes = new ShopRes(_uiShopView.go_tempRes.Clone());
                shopRes.root.SetActivate(true);
                var resItemCfg = Table<tItem>.FindItemByID(id);
                shopRes.icon.sprite = AtlasMgr.GetSprite(_uiShopView.ViewName,resItemCfg.icon);
                _shopRes.Add(id, shopRes);
                shopRes.resBtn.onPointerClick += (x,y) => {
                    // 跳转到充值界面
                    if (resItemCfg.id == BagController.GetCashSourceId())
                    {
                        DoJumpByFrame(42100);
                        return;
                    }
                    if (resItemCfg.id == BagController.GetDiamondSourceId())
                    {
                        DoJumpByFrame(42200);
                        return;
                    }
                };
            }
        }

        /// <summary>
        /// Refreshes every counter; the single-id overload below ignores ids without a counter, so
        /// bag events for other items cost only a lookup.
        /// </summary>
        private void RefreshShopRes() {
            foreach (var shopRes in _shopRes) {
                RefreshShopRes(shopRes.Key);
            }
        }

        private void RefreshShopRes(uint id) {
            if (_shopRes.ContainsKey(id)) {
                _shopRes[id].Refresh(id);
            }
        }

        /// <summary>
        /// Maps both bag events to the changed item id; BagItemNumChangeEvent carries it as the key
        /// of Items.
        /// </summary>
        private void NotifyShopRes(Event @event) {
            if (@event is BagItemUpdateEvent bagItemUpdateEvent) {
                RefreshShopRes(bagItemUpdateEvent.itemId);
            }

            if (@event is BagItemNumChangeEvent bagItemNumChangeEvent) {
                RefreshShopRes(bagItemNumChangeEvent.Items.Key);
            }
        }

        /// <summary>
        /// Starts one repeating ticker that shifts the background image by 0.002 per tick. The null
        /// check keeps a reopen from starting a second ticker, and the body skips while the view is
        /// hidden.
        /// </summary>
        private void StartBgTick() {
            if (_bgTick == null) {
                _bgTick = TimerMgr.StartTimeTick(0, null, _ => {
                    if (_uiShopView == null || !_uiShopView.IsShowed) {
                        return;
                    }
                    GameExtension.BgRawImageUpdate(_uiShopView.raw_bg, 0.002f);
                }, null, int.MaxValue, 0.02f);
            }
        } 
        
        /// <summary>
        /// Cancels by tick id and clears the field so the next StartBgTick creates a fresh ticker.
        /// </summary>
        private void StopBgTick() {
            if (_bgTick != null) {
                TimerMgr.CancelTicker(_bgTick.TickId);
                _bgTick = null;
            }
        }

        #endregion
        
        #region 商店刷新，页签计算
        /// <summary>
        /// Clears the displayed frames, size cache, ad cooldown list and timer indices before the
        /// model rebuilds its display list, because all of them are keyed by display index, which
        /// may shift. Ad cooldowns are registered again as the ad buttons are drawn. Only a
        /// non-refresh call scrolls back to the top.
        /// </summary>
        private void NewDisplayMall(bool isRefresh = false) {
            _shopModel.displayShopFrame.Clear();
            _frameItemSize.Clear();
            _payAdList.Clear();
            _updateTimerInFrameIndex.Clear();
            _shopModel.InitDisplayMall();
            // InitFrames replaces the size cache with a new empty list and re-registers the scroll
            // callbacks against the rebuilt list.
            InitFrames();
            if (!isRefresh) {
                _uiShopView.scrollex_shop.ScrollTo(0);
            }
            
        }

        /// <summary>
        /// Emits one red-point event per tag row, using the table row index rather than the
        /// displayed tab index, with the count the model reports for that tag.
        /// </summary>
        private void AllTagUpdateRedPoint() {
            for (int i = 0; i < Table<tShopTag>.Count; i++) {
                var tagId = Table<tShopTag>.At(i).id;
                EventCollection.ShopTabRedPointEvent.index = i;
                EventCollection.ShopTabRedPointEvent.count = _shopModel.CheckMallTabRedDot(tagId);
                EventEmitter.Emit(EventCollection.ShopTabRedPointEvent);
            }
        }

        /// <summary>
        /// Emits an event for each displayed tab; EventCollection's single event object is
        /// overwritten and emitted in turn for each index.
        /// </summary>
        private void AllShopTabRedDot() {
            for (int i = 0; i < _tabRedDots.Count; i++) {
                ShopTabRedDotEvent(i);
            }
        }

        /// <summary>
        /// The index is the displayed tab position, matching RedPointID.ShopTabRedPoint(index) used
        /// by InitMallTabRedPoint.
        /// </summary>
        private void ShopTabRedDotEvent(int index) {
            var tagId = _tabIds[index];
            EventCollection.ShopTabRedPointEvent.index = index;
            EventCollection.ShopTabRedPointEvent.count = _shopModel.CheckMallTabRedDot(tagId);
            EventEmitter.Emit(EventCollection.ShopTabRedPointEvent);
        }

        #endregion
        
        #region 货架刷新方法
        /// <summary>
        /// Feeds the virtual scroll list through callbacks. Item count and template name come from
        /// the displayed frame list, each item's template is named by the frame's interface type,
        /// and UpdateFrameItem draws each item when asked. Ending a drag selects the tab for the
        /// current view index plus one.
        /// </summary>
        private void InitFrames() {
            _frameItemSize = new List<Vector2>(Table<tShopFrame>.Count);
            _uiShopView.scrollex_shop.SetEndDragFunc(() => {
                // Example: with tab counts [2, 3] and ViewIndex 1, SelectTab gets 2; the first
                // cumulative total above 2 is 5, so tab 1 lights.
                int index = _uiShopView.scrollex_shop.ViewIndex;
                SelectTab(index + 1);
            });
            // 货架数量
            _uiShopView.scrollex_shop.SetItemCountFunc(() => {
                return _shopModel.displayShopFrame.Count;
            });
            // 货架名称
            _uiShopView.scrollex_shop.SetItemNameFunc(index => {
                return Table<tShopFrame>.FindItemByID(_shopModel.displayShopFrame[index]).interfaceType;
            });
            // 货架尺寸
            _uiShopView.scrollex_shop.SetItemSizeFunc(index => {
                // Sizes are computed lazily from the item template and cached by display index.
                if (Table<tShopFrame>.Count == 0) {
                    return Vector2.zero;
                }
                // Entries are appended at the end, so slot k holds display index k when sizes are
                // requested from 0 upward; other requests reach the range check below, which
                // returns zero.
                if (index >= _frameItemSize.Count) {
                    tShopFrame tShopFrame = Table<tShopFrame>.FindItemByID(_shopModel.displayShopFrame[index]);
                    GameObject template = _uiShopView.scrollex_shop.GetItemTemplate(tShopFrame.interfaceType);
                    if (template == null) {
                        ULogger.Error(ULogModule.None,$"货架模板{tShopFrame.interfaceType}不存在");
                        return Vector2.zero;
                    }

                    RectTransform item = template.GetComponent<RectTransform>();
                    // The 'sale' child holds the product cells. Subtracting its anchored y adds
                    // its offset from the item's top when it sits lower with a negative y.
                    RectTransform temp = template.FindByType<RectTransform>("sale");
                    var itemSize = item.rect;
                    // Extra space added under every shelf.
                    float naturalPadding = 20;

                    GridLayoutGroupEx grid = temp.GetComponent<GridLayoutGroupEx>();
                    if (grid != null) {
                        int showItems = GetShowItems(tShopFrame);
                        // Rows are the product count divided by the grid's constraint count,
                        // rounded up. Example: 5 products with constraint 3 give ceil(1.67) = 2
                        // rows; if the grid reports height 600 and 'sale' sits at y = -120, the
                        // shelf is 600 + 120 + 20 = 740 tall.
                        var itemRealHeight = grid.GetSize(Mathf.CeilToInt(showItems / (float)grid.GetConstraintCount()), 1);
                        _frameItemSize.Add(new Vector2(itemSize.width, itemRealHeight.y - temp.anchoredPosition.y + naturalPadding));
                    }
                    else {
                        var tempRect = temp.rect;

                        // Without a grid, the 'sale' rect height is used if positive; otherwise
                        // the whole template height is used, plus padding in both cases.
                        if (tempRect.height > 0) {
                            _frameItemSize.Add(new Vector2(itemSize.width,
                                tempRect.height - temp.anchoredPosition.y + naturalPadding));
                        } else {
                            _frameItemSize.Add(new Vector2(itemSize.width, itemSize.height + naturalPadding));
                        }
                    }
                }

                if (index >= _frameItemSize.Count) {
                    ULogger.Error(ULogModule.None,$"货架尺寸缓存{index}越界");
                    return Vector2.zero;
                }
                return _frameItemSize[index];
            });
            // 货架间距
            _uiShopView.scrollex_shop.SetItemPadding(Vector2.one * 30.0f);
            _uiShopView.scrollex_shop.SetUpdateFunc(UpdateFrameItem);
        }
        
        /// <summary>
        /// Returns the number of product ids, with a floor of 1 so a frame without products still
        /// reserves one row: an empty list gives 1, three products give 3.
        /// </summary>
        private int GetShowItems(tShopFrame tShopFrame) {
            int showItems = 0;
                    foreach (var t in tShopFrame.product) {
                        Table<tShopItem>.FindItemByID(t);
                        showItems++;
                    }

                    if (showItems == 0) {
                        showItems = 1;
                    }

                    return showItems;
        }

        /// <summary>
        /// Dispatch by reflection: interface type 'frame3' resolves to the private instance method
        /// Updateframe3, which must take (int, tShopFrame, RectTransform) in that order. Renaming
        /// such a method or the table value shows up only at runtime, through the log below.
        /// Exceptions thrown inside the method arrive wrapped in TargetInvocationException; only
        /// the inner message is logged, and the scroll list goes on with other items.
        /// </summary>
        private void UpdateFrameItem(int index, RectTransform rect) {
            tShopFrame tShopFrame = Table<tShopFrame>.FindItemByID(_shopModel.displayShopFrame[index]);
            if (!_updateFrameAction.ContainsKey(tShopFrame.interfaceType)) {
                string methodName = "Update" + tShopFrame.interfaceType;
                MethodInfo method = typeof(ShopController).GetMethod(methodName,
                    BindingFlags.NonPublic | BindingFlags.Instance);
                if (method != null) {
                    _updateFrameAction.Add(tShopFrame.interfaceType, method);
                }
            }

            if (_updateFrameAction.TryGetValue(tShopFrame.interfaceType, out MethodInfo action)) {
                try {
                    action.Invoke(this, new object[] { index, tShopFrame, rect });
                }
                catch (TargetInvocationException ex) {
                    Exception exception = ex.InnerException;
                    ULogger.Error(ULogModule.None,"调用方法" + tShopFrame.interfaceType + "时发生异常: " + exception.Message);
                    ULogger.Error(ULogModule.None, $"Method: {action}, Index: {index}, tShopFrame: {tShopFrame}, rect: {rect}");
                }
            }
            else {
                ULogger.Error(ULogModule.None,"对应的刷新方法" + tShopFrame.interfaceType + "不存在");
            }
        }
        #region 货架1
        /// <summary>
        /// Package shelf: each product becomes a clone of 'sale/temp' showing its banner, discount
        /// and name; clones past the product count are then hidden.
        /// </summary>
        private void Updateframe1(int index, tShopFrame tShopFrame, RectTransform rect) {
            GameObject temp = rect.gameObject.FindByPath("sale/temp");
            var bg = rect.gameObject.FindByType<Image>("bg");
            rect.gameObject.FindByType<TextMeshProUGUI>("title/txt").text = LanguageUtility.ToWords(tShopFrame.name);

            for (int i = 0, len = tShopFrame.product.Length; i < len; i++) {
                tShopItem tShopItem = Table<tShopItem>.FindItemByID(tShopFrame.product[i]);
                GameObject item = CheckDataAndGameObject(temp, tShopItem, i);
                SetTempItemBaseDetails(item, tShopFrame, tShopItem);
                SetTempPackage(index, item, tShopFrame, tShopItem);
            }
            // 对应ID为空的temp的进行隐藏
            HideOverflowGameObject(temp, tShopFrame);
        }
        #endregion
        
        #region 货架2
        /// <summary>
        /// Prop shelf: same clone handling, with each product's icon and granted item amount.
        /// </summary>
        private void Updateframe2(int index, tShopFrame tShopFrame, RectTransform rect) {
            GameObject temp = rect.gameObject.FindByPath("sale/temp");
            var bg = rect.gameObject.FindByType<Image>("bg");
            rect.gameObject.FindByType<TextMeshProUGUI>("title/txt").text = LanguageUtility.ToWords(tShopFrame.name);

            for (int i = 0, len = tShopFrame.product.Length; i < len; i++) {
                tShopItem tShopItem = Table<tShopItem>.FindItemByID(tShopFrame.product[i]);
                GameObject item = CheckDataAndGameObject(temp, tShopItem, i);
                SetTempItemBaseDetails(item, tShopFrame, tShopItem);
                SetTempProp(item, tShopFrame, tShopItem);
            }
            // 对应ID为空的temp的进行隐藏
            HideOverflowGameObject(temp, tShopFrame);
        }
        #endregion
        
        #region 货架3
        /// <summary>
        /// Time machine shelf: each product shows the reward amount computed in SetTimeMachine.
        /// </summary>
        private void Updateframe3(int index, tShopFrame tShopFrame, RectTransform rect) {
            GameObject temp = rect.gameObject.FindByPath("sale/temp");
            var bg = rect.gameObject.FindByType<Image>("bg");
            rect.gameObject.FindByType<TextMeshProUGUI>("title/txt").text = LanguageUtility.ToWords(tShopFrame.name);

            for (int i = 0, len = tShopFrame.product.Length; i < len; i++) {
                tShopItem tShopItem = Table<tShopItem>.FindItemByID(tShopFrame.product[i]);
                GameObject item = CheckDataAndGameObject(temp, tShopItem, i);
                SetTempItemBaseDetails(item, tShopFrame, tShopItem);
                SetTimeMachine(item, tShopFrame, tShopItem);
            }
            // 对应ID为空的temp的进行隐藏
            HideOverflowGameObject(temp, tShopFrame);
        }
        #endregion
        
        #region 货架4
        private void Updateframe4(int index, tShopFrame tShopFrame, RectTransform rect) {
            GameObject temp = rect.gameObject.FindByPath("sale/temp");
            var bg = rect.gameObject.FindByType<Image>("bg");
            rect.gameObject.FindByType<TextMeshProUGUI>("title/txt").text = LanguageUtility.ToWords(tShopFrame.name);
            // Offline time is in seconds and shown in whole hours: 7200 + 3600 gives 3, while 5400
            // truncates to 1.
            long offlineTime = _sceneModel.CurSceneCfg.offline_time + _staffModel.GetManagerOffline();
            rect.gameObject.FindByType<TextMeshProUGUI>("desc/txt").text =string.Format(LanguageUtility.ToWords(tShopFrame.desc), offlineTime/3600);

            for (int i = 0, len = tShopFrame.product.Length; i < len; i++) {
                tShopItem tShopItem = Table<tShopItem>.FindItemByID(tShopFrame.product[i]);
                GameObject item = CheckDataAndGameObject(temp, tShopItem, i);
                SetTempItemBaseDetails(item, tShopFrame, tShopItem);
                SetManager(item, tShopFrame, tShopItem);
            }
        }
        #endregion
        
        #region 货架5
        private void Updateframe5(int index, tShopFrame tShopFrame, RectTransform rect) {
            GameObject temp = rect.gameObject.FindByPath("sale/temp");
            var bg = rect.gameObject.FindByType<Image>("bg");
            rect.gameObject.FindByType<TextMeshProUGUI>("title/txt").text = LanguageUtility.ToWords(tShopFrame.name);
            // The income multiplier is shown as a percent bonus: a value of 1.5 gives (1.5 - 1) *
            // 100 = 50.
            rect.gameObject.FindByType<TextMeshProUGUI>("desc/txt").text =string.Format(LanguageUtility.ToWords(tShopFrame.desc), (_staffModel.GetManagerInCome() - 1) * 100);

            for (int i = 0, len = tShopFrame.product.Length; i < len; i++) {
                tShopItem tShopItem = Table<tShopItem>.FindItemByID(tShopFrame.product[i]);
                GameObject item = CheckDataAndGameObject(temp, tShopItem, i);
                SetTempItemBaseDetails(item, tShopFrame, tShopItem);
                SetManager(item, tShopFrame, tShopItem);
            }
        }
        #endregion
        
        /// <summary>
        /// 如果数据为空则隐藏对应项
        /// 否则获取已有项，不存在时从模板克隆
        /// </summary>
        /// <param name="temp"></param>
        /// <param name="data"></param>
        /// <param name="index"></param>
        private GameObject CheckDataAndGameObject(GameObject temp, tShopItem data, int index) {
            //根据名字获取已克隆的项
            GameObject content = temp.transform.parent.gameObject.FindByPath("temp_" + index);
            // The template itself always stays hidden. Only the named clones temp_0, temp_1 and so
            // on are shown, and an existing clone is reused so refreshes don't duplicate objects.
            temp.SetActivate(false);
            if (data != null) {
                if (content == null) {
                    content = temp.Clone();
                    content.name = "temp_" + index;
                }
                content.SetActivate(true);
                return content;
            }
            // With no table row, the clone at this position is hidden and null is returned.
            content.SetActivate(false);
            return null;
        }

        /// <summary>
        /// Hides clones whose position is at or beyond the product count. Example: with 2 products
        /// and children template plus temp_0 to temp_3, i runs from 0 to 4; temp_2 and temp_3 are
        /// hidden, and the lookup for temp_4 finds nothing. The bound childCount includes the
        /// template, so it covers every clone.
        /// </summary>
        private void HideOverflowGameObject(GameObject temp, tShopFrame tShopFrame) {
            Transform tempParent = temp.transform.parent;
            GameObject tip = tempParent.gameObject;
            for (int i = 0; i < tempParent.childCount; i++) {
                if (i >= tShopFrame.product.Length) {
                     GameObject gobj = tip.FindByPath("temp_" + i);
                     if (gobj != null) {
                         gobj.SetActivate(false);
                     }
                }
            }
        }
        
        /// <summary>
        /// 设置商品基础信息与购买按钮
        /// </summary>
        /// <param name="item"></param>
        /// <param name="tShopFrame"></param>
        /// <param name="tShopItem"></param>
        private void SetTempItemBaseDetails(GameObject item, tShopFrame tShopFrame, tShopItem tShopItem) {
            
            // The pay info decides which buy button appears. Package items keep their background
            // colour; other goods are tinted with goodsColor.
            PayInfo payInfo = _shopModel.CheckPayType(tShopItem);

            if (tShopItem.goodsType != EnumDefine.ShopItemType.Package) {
                item.FindByType<Image>("bg").color = GameKits.GetColor(tShopItem.goodsColor);
            }
            
            SetTempItemBuyBtn(item, tShopFrame, tShopItem, payInfo);
        }

        /// <summary>
        /// Exactly one of five buttons is shown: uBtn for an in-game item other than diamonds, dBtn
        /// for diamonds, mBtn for real money, aBtn for ads, and nullBtn when the model says the
        /// item can't be bought. For GameProp, payNum[0] is the currency item id and payNum[1] the
        /// amount; for Money, payNum[0] is the price row id. With isSubWnd true, the button belongs
        /// to the time machine tips window.
        /// </summary>
        private void SetTempItemBuyBtn(GameObject item, tShopFrame tShopFrame, tShopItem tShopItem, PayInfo payInfo, bool isSubWnd = false) {
            //商品购买按钮设置
            EventAdaptor btn;
            var ubtn = item.FindByType<EventAdaptor>("shopBtn/uBtn");
            var dbtn = item.FindByType<EventAdaptor>("shopBtn/dBtn");
            var mbtn = item.FindByType<EventAdaptor>("shopBtn/mBtn");
            var abtn = item.FindByType<EventAdaptor>("shopBtn/aBtn");
            var nbtn = item.FindByType<EventAdaptor>("shopBtn/nullBtn");
            var btnLight = item.FindByPath("shopBtn/lightMask");

            EnumDefine.PayType payType = payInfo.payType;
            
            long[] payNums = payInfo.payNum;
            long payNum = 0;
            
            ubtn.gameObject.SetActivate(payType == EnumDefine.PayType.GameProp &&
                                            payInfo.payNum[0] != BagController.GetDiamondSourceId() && _shopModel.CheckShopItemEnable(tShopItem.id));
            dbtn.gameObject.SetActivate(payType == EnumDefine.PayType.GameProp &&
                                            payInfo.payNum[0] == BagController.GetDiamondSourceId() && _shopModel.CheckShopItemEnable(tShopItem.id));
            mbtn.gameObject.SetActivate(payType == EnumDefine.PayType.Money &&
                                            _shopModel.CheckShopItemEnable(tShopItem.id));
            abtn.gameObject.SetActivate(payType == EnumDefine.PayType.Ad && _shopModel.CheckShopItemEnable(tShopItem.id));
            nbtn.gameObject.SetActivate(!_shopModel.CheckShopItemEnable(tShopItem.id));
            var noText = nbtn.gameObject.FindByType<TextMeshProUGUI>("text");
            // The unavailable button's text picks one of two language keys depending on whether
            // the item's numLimit is 0.
            if (tShopItem.numLimit == 0)
            {
                noText.text = LanguageUtility.ToWords(40608);
            }
            else
            {
                noText.text = LanguageUtility.ToWords(40606);
            }
            
            // The highlight starts off and is turned on only by the paths below that leave the
            // button clickable.
            btnLight.SetActivate(false);

            if (_shopModel.CheckShopItemEnable(tShopItem.id)) {
                // The local functions below read btn and payNum, so each case assigns them before
                // calling its function.
                switch (payType) {
                    case EnumDefine.PayType.Money:
                        btn = mbtn;
                        payNum = payNums[0];
                        //商品购买按钮-内购
                        InitTmText();
                        break;
                    case EnumDefine.PayType.GameProp:
                        btn = payNums[0] == BagController.GetDiamondSourceId() ? dbtn: ubtn;
                        payNum = payNums[1];

                        if (payInfo.payNum[0] != BagController.GetDiamondSourceId())
                        {
                            // 道具额外显示
                            InitProText();
                            break;
                        }

                        InitBtnText(); //商品购买按钮-钻石
                        break;
                    case EnumDefine.PayType.Ad:
                        btn = abtn;
                        InitAdBtn(); //商品购买按钮-广告
                        break;
                    default:
                        btn = null;
                        break;
                }
                //商品购买按钮-内购
                void InitTmText()
                {
                    // The price text comes from the price table row; while it is empty, "Loading"
                    // is shown.
                    string priceShow = Table<tShopPrice>.FindItemByID((uint)payNum).GetPriceShow();
                    if (string.IsNullOrEmpty(priceShow))
                    {
                        priceShow = "Loading";
                    }
                    btn.gameObject.FindByType<TextMeshProUGUI>("text").text = LanguageUtility.ToFontNumber(priceShow);
                    btn.enabled = true;
                    // Handlers are cleared before adding one because these items are re-rendered
                    // on every scroll update.
                    btn.ClearEvent();
                    UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(btn);
                    btn.onPointerClick += (x, y) =>
                    {
                        AudioT.PlayGeneralAudio(AudioIdConst.BtnClick);
                        // The money button is disabled on tap so repeated taps do not start more
                        // purchases; the shelf's next refresh enables it again.
                        btn.enabled = false;
                        _shopModel.BuyShopItem(tShopItem.id, payInfo);
                    };
                    btnLight.SetActivate(true);
                }
                
                //商品购买按钮-道具额外显示
                void InitProText()
                {
                    // Item-paid goods show the player's current count of the paying item on the
                    // button.
                    btn.gameObject.FindByType<TextMeshProUGUI>("count").text =
                        LanguageUtility.ToFontNumber(BagController.GetItemCount((uint)payInfo.payNum[0]).ToString());
                    btn.ClearEvent();
                    UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(btn);
                    btn.onPointerClick += (x, y) =>
                    {
                        AudioT.PlayGeneralAudio(AudioIdConst.BtnClick);
                        _shopModel.BuyShopItem(tShopItem.id, payInfo);
                    };
                    btnLight.SetActivate(true);
                }

                //商品购买按钮-钻石
                void InitBtnText() {
                    long nums = payNum;
                    // The item is affordable when the bag holds at least the price. Example: 120
                    // diamonds against a price of 100 lights the button and uses the brown text
                    // colour, while 80 turns the text red. The click handler is attached in both
                    // cases.
                    bool canBayNums = _bagModel.GetItemCount((uint)payInfo.payNum[0]) >= payNum;
                    btnLight.SetActivate(canBayNums);
                    btn.gameObject.FindByType<TextMeshProUGUI>("text").color =
                        canBayNums ? GameKits.GetColor("#7B4000") : GameKits.GetColor("#f94444");
                    btn.gameObject.FindByType<TextMeshProUGUI>("text").text =
                        LanguageUtility.ToFontNumber(nums.ToDisplayString(false));
                    tItem itemCfg =  Table<tItem>.FindItemByID((uint)payNums[0]);
                    btn.gameObject.FindByType<Image>("text/icon").sprite = AtlasMgr.GetSprite(_uiShopView.ViewName, itemCfg.icon);

                    btn.ClearEvent();
                    UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(btn);
                    btn.onPointerClick += (x, y) =>
                    {
                        AudioT.PlayGeneralAudio(AudioIdConst.BtnClick);
                        // From the shelf, props go through OpenPropInfo and time machines open the
                        // tips window instead of buying. Inside the tips window (isSubWnd), the
                        // purchase is made and the window holding the item is hidden.
                        if (tShopItem.goodsType == EnumDefine.ShopItemType.Prop && !isSubWnd) {
                            OpenPropInfo(tShopItem, payInfo);
                            return;
                        }

                        if (tShopItem.goodsType == EnumDefine.ShopItemType.TimeMachine && !isSubWnd) {
                            OpenTimeMachineInfo(tShopFrame,tShopItem, payInfo);
                            return;
                        }
                        ULogger.Log(1, "调起购买");
                        _shopModel.BuyShopItem(tShopItem.id, payInfo);
                        if (isSubWnd) {
                            item.transform.parent.gameObject.SetActivate(false);
                        }

                    };
                }

                //商品购买按钮-广告
                void InitAdBtn() {
                    //是否可购买次数有限的商品
                    if (tShopItem.dayLimit > 0) {
                        // While on cooldown, the item is registered in _payAdList so
                        // FrameDurationTimer redraws this shelf every frame; the remaining time is
                        // shown and the button is disabled.
                        long payByAdCooldown = _shopModel.GetPayByAdCooldown(tShopItem.id);
                        if (payByAdCooldown > 0) {
                            var textBla = btn.gameObject.FindByType<TextMeshProUGUI>("text");
                            AddPayAdList(tShopItem.id, tShopFrame.id);
                            textBla.text = LanguageUtility.ToFontNumber(payByAdCooldown.FormatNumM() ?? "");
                            textBla.lineSpacing = 0;
                            btn.enabled = false;
                            btnLight.SetActivate(false);
                        }
                        else { 
                            var textBla = btn.gameObject.FindByType<TextMeshProUGUI>("text");
                            var adTimes = _shopModel.GetDailyAdTimes(tShopItem.id);
                            // Shows uses as (count/limit) in smaller type on a second line. The
                            // negative line spacing pulls the two lines together, and the other
                            // branches reset it to 0 because the text object is reused.
                            string adTimesTmp = LanguageUtility.ToFontNumber($"<size=60%>({adTimes}/{tShopItem.dayLimit})</size>");
                            textBla.text = LanguageUtility.ToWords(40605) + "\n" + adTimesTmp;
                            textBla.lineSpacing = -30;
                            btn.enabled = true;
                            btnLight.SetActivate(true);
                        }
                    }
                    else {
                        btn = abtn;
                        var textBla = btn.gameObject.FindByType<TextMeshProUGUI>("text");
                        textBla.text = LanguageUtility.ToWords(40605);
                        textBla.lineSpacing = 0;
                        btn.enabled = true;
                        btnLight.SetActivate(true);
                    }
                    
                    // Sprite, text colour and red dot all follow btn.enabled, so a cooling-down
                    // button shows blue with white text and no red dot.
                    btn.gameObject.SetActivate(true);
                    btn.ClearEvent();
                    btn.gameObject.FindByType<Image>("RedPoint").enabled = btn.enabled;
                    btn.GetComponent<Image>().sprite = AtlasMgr.GetSprite(_uiShopView.ViewName,btn.enabled ? "ui_shop_btn_yellow": "ui_shop_btn_blue");
                    btn.gameObject.FindByType<TextMeshProUGUI>("text").color =
                        GameKits.GetColor(btn.enabled ? "#7B4000" : "#ffffff");
                    UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(btn);
                    btn.onPointerClick += (x, y) =>
                    {
                        AudioT.PlayGeneralAudio(AudioIdConst.BtnClick);
                        ULogger.Log(1, "调起购买");
                        _shopModel.BuyShopItem(tShopItem.id, payInfo);
                    };
                }
            }

        }

        /// <summary>
        /// Banner textures are loaded once per asset path and shared. The first time a path is
        /// seen, a null placeholder is stored and an async load starts. When the load finishes, the
        /// texture is cached and this shelf index is redrawn, which now takes the cached branch. If
        /// the shop has closed by then, the asset is released at once.
        /// </summary>
        private void SetTempPackage(int index,GameObject item, tShopFrame tShopFrame, tShopItem tShopItem) {
            //礼包背景图设置
            var icon = item.FindByType<RawImage>("icon");
            // The first raw image seen for a shop item is kept so it can be cleared on exit.
            if (!_packageRawImages.ContainsKey(tShopItem.id)) {
                _packageRawImages.Add(tShopItem.id, icon);
            }
            //礼包展板设置
            if (_packageTexture2Ds.ContainsKey(tShopItem.inBanner)) {
                icon.texture = _packageTexture2Ds[tShopItem.inBanner];
            }
            else {
                // The display index is copied for the load callback, which redraws that shelf.
                int frameIndex = index;
                _packageTexture2Ds.Add(tShopItem.inBanner, null);
                LoaderMgr.LoadAsync(tShopItem.inBanner, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI, LoaderMgr.Priority.UI,false,
                    (code, obj) => {
                        if (obj != null) {
                            if (!_uiShopView.IsShowed || !ControllerManager.SystemIsOpened(SystemEntry.ShopController)) {
                                LoaderMgr.ReleaseAsset(tShopItem.inBanner);
                                return;
                            }
                            var texture = obj as Texture2D;
                            _packageTexture2Ds[tShopItem.inBanner] = texture;
                            _uiShopView.scrollex_shop.UpdateItem(frameIndex);
                        }
                    });
            }
            // The discount tag shows only for a non-zero value; a value of 30 displays as "30%".
            item.FindByPath("offTag").SetActivate(tShopItem.value != 0);
            item.FindByType<TextMeshProUGUI>("offTag/offNum").text = string.Format("{0}%",tShopItem.value);
            item.FindByType<TextMeshProUGUI>("tmpName").text = LanguageUtility.ToWords(tShopItem.desc);
            // The countdown text appears only for frames with a positive time.
            item.FindByType<TextMeshProUGUI>("tmpTimer").gameObject.SetActivate(tShopFrame.time>0);
        }

        /// <summary>
        /// Shows the first granted item from the model's value collection, with its icon and
        /// amount.
        /// </summary>
        private void SetTempProp(GameObject item, tShopFrame tShopFrame, tShopItem tShopItem) {
            //原价
            ShopItemValueCollect shopItemValueCollect = _shopModel.GetShopItemValue(tShopItem.id);
            item.FindByType<Image>("icon").sprite =  AtlasMgr.GetSprite(_uiShopView.ViewName,tShopItem.icon);
            item.FindByPath("offTag").SetActivate(false);
            var shopItemValue = shopItemValueCollect.itemNums.ElementAt(0);
            uint itemId = shopItemValue.Key;
            long itemNum = shopItemValue.Value;
            tItem itemCfg = Table<tItem>.FindItemByID(itemId);
            item.FindByType<Image>("itemIcon").sprite =  AtlasMgr.GetSprite(_uiShopView.ViewName,itemCfg.icon);
            item.FindByType<TextMeshProUGUI>("tmpName").text = LanguageUtility.ToFontNumber(itemNum.ToString());
            item.FindByType<Image>("bg").color = GameKits.GetColor(tShopItem.goodsColor);
           
        }

        /// <summary>
        /// The item's drop group id is repeated itemNum times, and the model is asked for the
        /// combined value of those groups. The shown amount is the first result amount times
        /// itemNum: itemNum 3 and a first amount of 100 give 300. Cash amounts go through the
        /// attribute formatter, and patient-count items are converted for the current scene and
        /// scaled by a global parameter. Anything else is shown raw.
        /// </summary>
        private void SetTimeMachine(GameObject item, tShopFrame tShopFrame, tShopItem tShopItem) {
            ShopItemValueCollect shopItemValueCollect = _shopModel.GetShopItemValue(tShopItem.id);
            item.FindByType<Image>("icon").sprite = AtlasMgr.GetSprite(_uiShopView.ViewName,tShopItem.icon);
            item.FindByPath("offTag").SetActivate(false);
            KeyValuePair<uint, long> shopItemValue = shopItemValueCollect.itemNums.ElementAt(0);
            uint itemId = shopItemValue.Key;
            long itemNum = shopItemValue.Value;
            uint groupId = Table<tItem>.FindItemByID(itemId).dropGroup;
            List<uint> dropGroupIds = new List<uint>();
            for (int i = 0; i < itemNum; i++) {
                dropGroupIds.Add(groupId);
            }
            ShopItemValueCollect tempItemsValue = _shopModel.GetShopItemValueByGroupId(dropGroupIds.ToArray(),false);
            uint dropGroupId = tempItemsValue.GetFirstIdValue();
            long dropValue =  itemNum * tempItemsValue.GetFirstNumValue();
            
            tItem itemCfg = Table<tItem>.FindItemByID(dropGroupId);

            if (dropGroupId == BagController.GetCashSourceId()) {
                item.FindByType<TextMeshProUGUI>("count").text = LanguageUtility.ToFontNumber(tAttribute.AttributeValueConverToString(Attributes.AddCash, dropValue));
            } else if (itemCfg.itemType == EnumDefine.ItemType.PatientNum) {
                var patientsNum =Table<tGlobal>.FindItemByID((uint)EnumDefine.ShopGlobalId.PatientsNumParam).intArrValue[0];
                long count = tGlobal.GetShopPatientsNum(dropValue, _sceneModel.CurSceneData.sceneId) * patientsNum;
                item.FindByType<TextMeshProUGUI>("count").text = LanguageUtility.ToFontNumber(count.ToString());
            }
            else {
                item.FindByType<TextMeshProUGUI>("count").text = LanguageUtility.ToFontNumber(dropValue.ToString());
            }
            item.FindByType<Image>("count/itemIcon").sprite = AtlasMgr.GetSprite(_uiShopView.ViewName,itemCfg.icon);
            item.FindByType<TextMeshProUGUI>("tmpName").text = LanguageUtility.ToWords(tShopItem.name);
            item.FindByType<Image>("bg").color = GameKits.GetColor(tShopItem.goodsColor);
        }

        /// <summary>
        /// Shows the manager granted by the first reward of the item's first drop id. Without a
        /// matching employee row, only the icon is set, and the name and description keep their
        /// previous text.
        /// </summary>
        private void SetManager(GameObject item, tShopFrame tShopFrame, tShopItem tShopItem) {
            DropGroupInfo rewardInfo = DropGroupHelper.GetRewardInfoById(tShopItem.dropId[0])[0];
            uint uiItemId = rewardInfo.itemId;
            long uiItemCount = rewardInfo.itemCount;
            item.FindByType<Image>("icon").sprite = AtlasMgr.GetSprite(_uiShopView.ViewName,tShopItem.icon);
            tShopEmployee tShopEmployee =  tShopEmployee.GetShopEmployeeByItemId(uiItemId);
            if (tShopEmployee == null) {
                return;
            }
            item.FindByType<TextMeshProUGUI>("tmpName").text = LanguageUtility.ToWords(tShopEmployee.name);
            if (tShopEmployee.type == eManagerType.InComeManger) {
                item.FindByType<TextMeshProUGUI>("tmpDesc").text =string.Format(LanguageUtility.ToWords(tShopItem.desc), tShopEmployee.propertyNum);
            }
            else {
                item.FindByType<TextMeshProUGUI>("tmpDesc").text =string.Format(LanguageUtility.ToWords(tShopItem.desc), tShopEmployee.propertyNum);
            }
        }
        #endregion

        /// <summary>
        /// Buys the prop directly.
        /// </summary>
        private void OpenPropInfo(tShopItem tShopItem, PayInfo payInfo) {
            AudioT.PlayGeneralAudio(AudioIdConst.BtnClick);
            ULogger.Log(1, "调起购买");
            _shopModel.BuyShopItem(tShopItem.id, payInfo);
        }

        /// <summary>
        /// Fills the time machine tips window using the same reward lookup as SetTimeMachine. Here
        /// the amount is the first result amount without multiplying by itemNum, and the time text
        /// uses the drop group's first count. It then shows the window and wires its buy button
        /// with isSubWnd true.
        /// </summary>
        private void OpenTimeMachineInfo(tShopFrame tShopFrame, tShopItem tShopItem, PayInfo payInfo) {
            KeyValuePair<uint, long> shopItemValue = _shopModel.GetShopItemValue(tShopItem.id).itemNums.ElementAt(0);
            uint itemId = shopItemValue.Key;
            long itemNum = shopItemValue.Value;
            uint groupId = Table<tItem>.FindItemByID(itemId).dropGroup;
            long tiem = Table<tDropGroup>.FindItemByID(groupId).itemsCount[0];
            List<uint> dropGroupIds = new List<uint>();
            for (int i = 0; i < itemNum; i++) {
                dropGroupIds.Add(groupId);
            }
            ShopItemValueCollect tempItemsValue = _shopModel.GetShopItemValueByGroupId(dropGroupIds.ToArray(), false);
            uint dropGroupId = tempItemsValue.GetFirstIdValue();
            long dropValue =  tempItemsValue.GetFirstNumValue();
            
            tItem itemCfg = Table<tItem>.FindItemByID(dropGroupId);

            _uiShopView.tx_tipsName.text =LanguageUtility.ToWords(itemCfg.name);
            _uiShopView.tx_tipsTime.text =string.Format("<color=#3df929>{0}</color>{1}",tiem,LanguageUtility.ToWords(6));
            _uiShopView.img_tipsIcon.sprite =  AtlasMgr.GetSprite(_uiShopView.ViewName,tShopItem.icon);
            _uiShopView.img_tipsItemIcon.sprite = AtlasMgr.GetSprite(_uiShopView.ViewName,itemCfg.icon);
            if (dropGroupId == BagController.GetCashSourceId()) {
                _uiShopView.tx_tipsCount.text = tAttribute.AttributeValueConverToString(Attributes.AddCash, dropValue);
            } else if (itemCfg.itemType == EnumDefine.ItemType.PatientNum) {
                var patientsNum = Table<tGlobal>.FindItemByID((uint)EnumDefine.ShopGlobalId.PatientsNumParam).intArrValue[0];
                long count =tGlobal.GetShopPatientsNum(dropValue, _sceneModel.CurSceneData.sceneId) * patientsNum;
                _uiShopView.tx_tipsCount.text = count.ToString();
            }
            else {
                // For other items, this shows the item count from the shop value rather than
                // dropValue.
                _uiShopView.tx_tipsCount.text = shopItemValue.Value.ToString();
            }
            _uiShopView.go_timeMachineTips.SetActivate(true);
            SetTempItemBuyBtn(_uiShopView.go_tmTween, tShopFrame, tShopItem, payInfo, true);
        }

        /// <summary>
        /// Pops the tips window open vertically: scale y goes from 0 to 1.02, 1, 1.02, 1 over 0.15
        /// + 0.1 + 0.1 + 0.1 = 0.45 seconds. A running sequence is killed first so two don't fight
        /// over the scale, and OnComplete forces the final scale to exactly one.
        /// </summary>
        private void DoTimeMachineWindowsTween() {
            var tmRect = _uiShopView.go_tmTween.GetComponent<RectTransform>();
            tmRect.localScale = new Vector3(1, 0, 1);

            if (_subWindowSequence != null)
            {
                _subWindowSequence.Kill();
                _subWindowSequence = null;
            }
            //纵向扩放
            Vector3 vector3 = new Vector3(1, 1.02f, 1);
            _subWindowSequence = DOTween.Sequence();
 
            _subWindowSequence.Append(tmRect.DOScale(vector3, 0.15f));
            _subWindowSequence.Append(tmRect.DOScale(Vector3.one, 0.1f));
            _subWindowSequence.Append(tmRect.DOScale(vector3, 0.1f));
            _subWindowSequence.Append(tmRect.DOScale(Vector3.one, 0.1f));
            _subWindowSequence.OnComplete(() =>
            {
                tmRect.localScale = Vector3.one;
            });

            _subWindowSequence.SetAutoKill();
            _subWindowSequence.Play();
        }

        /// <summary>
        /// Subscribes ShopViewTick to the global per-frame update; StopFrameTimerTick in OnExited
        /// removes it.
        /// </summary>
        private void StartFrameTimerTick() {
            GlobalAdaptor.Instance.monoAdaptor.update += ShopViewTick;
        }

        private void StopFrameTimerTick() { 
            GlobalAdaptor.Instance.monoAdaptor.update -= ShopViewTick;
        }
        /// <summary>
        ///刷新购物界面的
        /// 1.倒计时
        /// </summary>
        private void ShopViewTick(MonoBehaviour mono) {
            if (_uiShopView == null || !_uiShopView.IsShowed) {
                return;
            }
            FrameDurationTimer(Time.deltaTime,Time.unscaledDeltaTime);

            // Runs the pending jump once: index 0 scrolls instantly, any other index scrolls with
            // speed 1, and -1 then marks the jump done.
            if (_needJump) {
                if (_jumpInShopIndex == 0) {
                    DoJumpToIndex(_jumpInShopIndex,0);
                }
                else {
                    DoJumpToIndex(_jumpInShopIndex,1);
                }
                _jumpInShopIndex = -1;
            }
        }
        
        /// <summary>
        /// Duration的刷新
        /// </summary>
        private void FrameDurationTimer(float deltaTime,float unscaledDeltaTime) {
            // While cooldowns are pending, each cooldown's shelf index is added to the redraw set
            // every frame, and all those shelves are redrawn. When one cooldown reaches 0, it is
            // removed and the shop is rebuilt.
            _timerUpdate = false;
            _mallUpdate = false;
            if (_payAdList.Count > 0) {
                foreach (var payAdCooldownDic in _payAdList) {
                    _updateTimerInFrameIndex.TryAdd(payAdCooldownDic.Value.Item1, payAdCooldownDic.Value.Item2);
                    
                    if (_shopModel.GetPayByAdCooldown(payAdCooldownDic.Key) <= 0) {
                        _payAdList.Remove(payAdCooldownDic.Key);
                        _mallUpdate = true;
                        // The loop stops right after the removal so the enumerator isn't advanced
                        // over a changed dictionary. At most one expired cooldown is handled per
                        // frame, and the rest on later frames.
                        break;
                    }
                }
                _timerUpdate = true;
            }
            if (_timerUpdate) {
                foreach (var updateTimerInFarmes in _updateTimerInFrameIndex) {
                    _uiShopView.scrollex_shop.UpdateItem(updateTimerInFarmes.Value);
                    ULogger.DbgWithColor(ULogModule.None, Color.green, $"FrameID{updateTimerInFarmes.Key} 倒计时更新");
                }
            }
            if (_mallUpdate) {
                // Rebuilding clears _payAdList and _updateTimerInFrameIndex; remaining cooldowns
                // register again as their buttons redraw.
                NewDisplayMall(true);
                InitIndexButtons();
            }
        }

        /// <summary>
        /// Records only the first registration; the index is the frame's current display position,
        /// or -1 if it isn't displayed.
        /// </summary>
        private void AddPayAdList(uint shopItemId, uint frameId) {
            if (_payAdList.ContainsKey(shopItemId)) {
                return;
            }
            int index = _shopModel.displayShopFrame.IndexOf(frameId);
            _payAdList.Add(shopItemId, (frameId, index));
        }

        /// <summary>
        /// Scrolls to the first shelf of a tab, whose index is the total shelf count of all earlier
        /// tabs. Example: with counts [2, 3, 1] and tabIndex 2, the loop adds 0, 2 and 3, giving 5.
        /// SelectTab(5) then finds cumulative totals 2, 5, 6 and lights tab 2. A speed of 0 jumps
        /// without animation.
        /// </summary>
        private void DoJumpToTab(int tabIndex, float speed = 0.0f) {
            if (tabIndex == 0) {
                if (speed > 0) {
                    _uiShopView.scrollex_shop.ScrollTo(0,speed);
                }
                else {
                    _uiShopView.scrollex_shop.ScrollTo(0);

                }
                SelectTab(0);
                _jumpIndex = 0;
                return;
            }
            // 标签界面跳转
            int index = 0;
            for (int i = 0; i <= tabIndex; i++) {
                if (i == 0) {
                    index += index;
                }
                else {
                    var tabId = _tabIds[i - 1];
                    int count = _tabList[tabId].Count;
                    index += count;
                }
            }
            if (speed > 0) {
                _uiShopView.scrollex_shop.ScrollTo(index,speed);
            }
            else {
                _uiShopView.scrollex_shop.ScrollTo(index);
            }
            _jumpIndex = index;
            SelectTab(index);
        }

        /// <summary>
        /// Scrolls to a display index and lights the tab containing it; speed 0 jumps instantly.
        /// </summary>
        private void DoJumpToIndex(int index, float speed = 0) {
            if (index == 0) {
                if (speed > 0) {
                    _uiShopView.scrollex_shop.ScrollTo(0,speed);
                }
                else {
                    _uiShopView.scrollex_shop.ScrollTo(0);
                }
                SelectTab(0);
            }
            else {
                if (speed > 0) {
                     _uiShopView.scrollex_shop.ScrollTo(index, speed);
                }
                else {
                    _uiShopView.scrollex_shop.ScrollTo(index);
                }
                SelectTab(index);
            }

            _jumpIndex = index;
        }
        
        /// <summary>
        /// Lights the tab containing display index lenght, which is the first tab whose cumulative
        /// shelf count exceeds it. Example: with counts [2, 3], indexes 0 and 1 give tab 0 and
        /// indexes 2 to 4 give tab 1; an index past the end falls back to tab 0. The selected tab
        /// shows its 'select' image and hides its base image.
        /// </summary>
        private void SelectTab(int lenght) {
            int index = 0;
            int count = 0;
            for (int i = 0; i < _tabList.Count; i++) {
                var tabId = _tabIds[i];
                count += _tabList[tabId].Count;
                if (lenght < count) {
                    index = i;
                    break;
                }
            }
            for (int i = 0; i < _tabIds.Count; i++) {
                var tran = _uiShopView.tran_indexPanel.GetChild(i).gameObject;
                var unselectImage = tran.GetComponent<Image>();
                tran.FindByType<Image>("select").enabled = i == index ;
                unselectImage.enabled = i != index;
            }
        }

        #region 跳转并且超时退出，当成window界面的特殊处理

        /// <summary>
        /// Frames not in the displayed list map to 0, the top.
        /// </summary>
        private int GetIndexByFrameId(uint frameId) {
            var index = _shopModel.displayShopFrame.IndexOf(frameId);
            if (index >= 0) {
                return index;
            }
            return 0;
        }

        /// <summary>
        /// Frames not in the displayed list are ignored; otherwise the jump is instant.
        /// </summary>
        private void DoJumpByFrame(uint frameId) {
            var index = _shopModel.displayShopFrame.IndexOf(frameId);
            if (index == -1) //不在展示列表必不展示
            {
                return;
            }
            DoJumpToIndex(index);
        }
        
        /// <summary>
        /// Jump requests are dropped while the shop is hidden; the opening jump uses the startup
        /// parameter instead.
        /// </summary>
        private void NotifyJumpToFrameId(Event @event) {
            if (@event is not InShopJumpEvent ev) {
                return;
            }
            
            if (_uiShopView == null || !_uiShopView.IsShowed) { return; }

            DoJumpByFrame(ev.frameId);
        }
        #endregion

        #region 红点刷新
        
        /// <summary>
        /// Binds tab i's red dot to red-point id ShopTabRedPoint(i) and sets its initial visibility
        /// from the current status.
        /// </summary>
        private void InitMallTabRedPoint() {
            // 按照table刷新红点
            for (int i = 0; i < _tabRedDots.Count; i++) {
                RedPointMgr.Bind(RedPointID.ShopTabRedPoint(i),_tabRedDots[i]);
                _tabRedDots[i].enabled = RedPointMgr.GetPointStatusByID(RedPointID.ShopTabRedPoint(i));
            }
        }

        /// <summary>
        /// Cancels the binds for the tabs still in _tabRedDots; GetTabList calls it before emptying
        /// that list.
        /// </summary>
        private void ClearMallTabRedPoint() {
            // 按照table刷新红点
            for (int i = 0; i < _tabRedDots.Count; i++) {
                RedPointMgr.CancelBind(RedPointID.ShopTabRedPoint(i));
            }
        }
        #endregion
    }
}
