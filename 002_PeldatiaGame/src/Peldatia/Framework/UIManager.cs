/*
 * Central static registry and lifecycle controller for UI views. InitLayerParent must run first:
 * it builds one full-screen canvas per layer enum value under the UI root and starts loading the
 * input-blocking overlay. Views are registered as id-to-type pairs and created with CreateView,
 * which caches them by uuid and records the latest instance per id and per type. They are then
 * shown, hidden and destroyed by uuid. ShowView can push a uuid onto an open-view stack that
 * HideView pops to return to the previous view. LockInput and UnlockInput toggle the global
 * overlay content or per-name clones of it, and the overlay root stays up while any of them is
 * active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Peldatia.Base;
using Peldatia.FirmWare;
using Peldatia.Game;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace Peldatia.Framework
{
    public static class UIManager
    {
        /// <summary>
        /// Loading overlay root; it stays null until its async load succeeds, and until then
        /// LockInput and UnlockInput do nothing.
        /// </summary>
        private static GameObject _systemLoading;
        /// <summary>
        /// Content node of the overlay, used both as the global lock and as the template cloned for
        /// per-name locks.
        /// </summary>
        private static GameObject _loadingTemplate;
        private static Transform _loadingTransform;
        private static Dictionary<string, SystemLoadingItem> _systemLoadingItems;
        /// <summary>
        /// Reusable buffer for GetComponentsInChildren, so toggling a layer does not allocate a new
        /// list each time.
        /// </summary>
        private static List<Effect> _layerEffects { get; set; } = new List<Effect>(32);

        /// <summary>
        /// Keys are gathered here first because DestroyUI removes from CachedView, which cannot
        /// change while it is being enumerated.
        /// </summary>
        private static List<ulong> _waitDestoryList = new List<ulong>();
        /// <summary>
        /// Stack of uuids pushed by ShowView when recordViewList is set; the last entry is the view
        /// HideView returns to.
        /// </summary>
        private static readonly List<ulong> _openList = new List<ulong>(16);

        static UIManager()
        {
            _systemLoadingItems = new Dictionary<string, SystemLoadingItem>(8);
        }

        private static CapDictionary<eVIEW_ID, Type> RegisteredView { get; set; } =
            CapacitiblePool<CapDictionary<eVIEW_ID, Type>>.Alloc(32);

        /// <summary>
        /// Every created view, keyed by uuid; entries are added before Init runs and removed only
        /// by DestroyUI.
        /// </summary>
        private static CapDictionary<ulong, View> CachedView { get; set; } =
            CapacitiblePool<CapDictionary<ulong, View>>.Alloc(32);
        
        /// <summary>
        /// 指定View打开时候记录在此
        /// </summary>
        private static CapDictionary<eVIEW_ID, View> LastOpenViewsForViewID { get; set; } =
            CapacitiblePool<CapDictionary<eVIEW_ID, View>>.Alloc(16);

        /// <summary>
        /// Latest instance per concrete view type, keyed by the registered type; GetView&lt;T&gt;
        /// falls back to it.
        /// </summary>
        private static CapDictionary<Type, View> LastOpenViewsForType { get; set; } =
            CapacitiblePool<CapDictionary<Type, View>>.Alloc(16);
        
        public static CapDictionary<eUILayerType, Transform> UILayerRoot { get; private set; } //不同的UI层的父节点

        private static Transform[] LayerTransforms { get; set; }
        /// <summary>
        /// Top of the open-view stack, or 0 when the stack is empty; callers treat 0 as no previous
        /// view.
        /// </summary>
        public static ulong LastView
        {
            get
            {
                if (_openList.Count <= 0)
                    return 0UL;
                return _openList.Last();
            }
        }

        private static DynamicImage DefaultBg { get; set; }

        /// <summary>
        /// Must run before the layer accessors, which index LayerTransforms directly; only
        /// SetUILayerUnderActive returns early when it is unset.
        /// </summary>
        public static void InitLayerParent()
        {
            DefaultBg = new GameObject("@DefaultBg").AddComponent<DynamicImage>();
            DefaultBg.gameObject.SetLayerRecursive(LayerDefine.UI);
            DefaultBg.transform.Attach(UINode.UiRoot.transform);
            // The default background is created hidden.
            DefaultBg.gameObject.SetActivate(false);
            var elementValues = Enum.GetValues(typeof(eUILayerType));
            // Both LayerTransforms and UILayerRoot are indexed by the enum's numeric value, so
            // indexing works only when the values run from 0 to count minus one.
            LayerTransforms = new Transform[elementValues.Length];
            UILayerRoot = CapacitiblePool<CapDictionary<eUILayerType, Transform>>.Alloc(elementValues.Length);
            for (int i = 0, imax = elementValues.Length; i < imax; i++)
            {
                var elemvalue = elementValues.GetValue(i);
                var go = new GameObject("#Layer-" + Enum.GetName(typeof(eUILayerType),
                    (eUILayerType)elemvalue));
                go.layer = LayerDefine.UI;
                var rectTransform = go.AddComponent<RectTransform>();
                // Corner anchors with zero offsets stretch each layer over the whole UI root.
                rectTransform.anchorMin = Vector2.zero;
                rectTransform.anchorMax = Vector2.one;
                rectTransform.offsetMin = Vector2.zero;
                rectTransform.offsetMax = Vector2.zero;
                go.transform.Attach(UINode.UiRoot.transform);
                LayerTransforms[(int)elemvalue] = go.transform;
                UILayerRoot[(eUILayerType)elemvalue] = go.transform;
                // GraphicRaycaster requires a Canvas, so adding it also adds the Canvas fetched on
                // the next line.
                go.AddComponent<GraphicRaycaster>();
                var canvas = go.GetComponent<Canvas>();
                go.AddComponent<CanvasGroup>();
                canvas.overrideSorting = true;
                // Each layer sorts 256 above the previous one, leaving room for ordering within a
                // layer; for example, the third value (i = 2) gets order 512.
                canvas.sortingOrder = i * 256;
            }

            // The overlay loads asynchronously; on failure the fields stay null and input locking
            // is skipped.
            LoaderMgr.LoadAsync("UI/View/UISystemLoadingView.prefab", LoadingSetting.Instance.GetLoadUi,
                LoaderMgr.Channel.UI,
                LoaderMgr.Priority.CODE, false, (x, o) =>
                {
                    if (x == (int)LocalCode.SUCCESS)
                    {
                        _systemLoading = LoaderMgr.InstanceSync(o, UINode.UiRoot) as GameObject;
                        _loadingTemplate = _systemLoading.FindByPath("Content");
                        _loadingTransform = _loadingTemplate.FindByType<Transform>("loading");
                        // Kept hidden until LockInput is called.
                        _systemLoading.SetActivate(false);
                    }
                });
        }

        //设置UI层级下面的所有层级激活状态
        public static void SetUILayerUnderActive(eUILayerType type, bool active)
        {
            // Layers below type are those with a smaller numeric value; for example, a type value
            // of 3 toggles layers 0, 1 and 2 but not 3 itself.
            int intType = (int)type;
            if (LayerTransforms == null)
            {
                // Does nothing before InitLayerParent has built the layers.
                return;
            }

            for (int i = 0; i < intType; i++)
            {
                // Unity's bool conversion skips slots whose transform has been destroyed.
                if (LayerTransforms[i])
                {
                    SetUILayerActive((eUILayerType)i, active);
                }
            }
        }

        //设置UI层级 激活状态
        public static void SetUILayerActive(eUILayerType type, bool active)
        {
            var lt = LayerTransforms[(int)type];
            _layerEffects.Clear();
            // includeInactive is true, so effects on inactive children are switched as well.
            lt.GetComponentsInChildren<Effect>(true, _layerEffects);
            for (int j = _layerEffects.Count, i = 0; i < j; i++)
            {
                _layerEffects[i].QuickShow(active);
            }

            // The layer is hidden through alpha rather than deactivation, so its objects and views
            // stay alive.
            lt.GetComponent<CanvasGroup>().alpha = active ? 1 : 0;
        }

        //获取某一层的UI父节点
        public static Transform GetUILayerParent(eUILayerType type)
        {
            return LayerTransforms[(int)type];
        }

        public static void SetAdditionalShaderChannels(eUILayerType type, AdditionalCanvasShaderChannels channels)
        {
            LayerTransforms[(int)type].GetComponent<Canvas>().additionalShaderChannels = channels;
        }

        //注册View，在游戏启动的时候初始化，加入字典，后续需要View时直接创建
        public static void RegisterView<T>(eVIEW_ID id) where T : View
        {
            // Only the type is stored; CreateView makes the instance later through
            // Activator.CreateInstance, which needs a public parameterless constructor.
            RegisteredView.Add(id, typeof(T));
        }

        #region Fsm

        /// <summary>
        /// 创建一个UIView, 需要先初始化相应的UI并存在LastOpenViewsForViewID，然后再打开新的UI
        /// </summary>
        /// <param name="id">注册时ids</param>
        /// <param name="callback">创建UI成功后的回调</param>
        public static void CreateView(eVIEW_ID id, Action<View> callback)
        {
            // Input is blocked by the overlay without a spinner while the view is built; every
            // exit path below calls UnlockInput.
            LockInput(null, false);
            if (!RegisteredView.TryGetValue(id, out var viewType))
            {
                ULogger.Error(0, "View: {0} is UnRegister", id);
                UnlockInput();
                // An unregistered id yields a null view in the callback.
                callback?.Invoke(null);
                return;
            }

            var view = Activator.CreateInstance(viewType) as View;

            if (!view.AssetsIsEnough())
            {
                ULogger.Error(0, "View: {0} asset is no enough", id);
                UnlockInput();
                // Here the callback receives a view that was never cached, so it cannot be found
                // by uuid and ShowView on it fails.
                callback?.Invoke(view);
                return;
            }

            // Cached before Init, so the uuid resolves even during asynchronous initialisation.
            CachedView.Add(view.Uuid, view);

            void OnInit(int code)
            {
                if (code != (int)LocalCode.SUCCESS)
                {
                    ULogger.Error(0, "View {0} Create Faild, {1}", id, (LocalCode)code);
                }

                // The latest-instance maps are updated even when Init reports failure; a failure
                // is only logged.
                LastOpenViewsForViewID[view.ViewId] = view;
                LastOpenViewsForType[viewType] = view;

                UnlockInput();
                callback.Invoke(view);
            }

            // An already initialised view completes synchronously.
            if (!view.IsInit)
                view.Init(OnInit);
            else
                OnInit((int)LocalCode.SUCCESS);
        }

        public static void ShowView(ulong viewUuid, Action<int> callback = null, bool recordViewList = false)
        {
            // Views must come from CreateView; an unknown uuid is reported as a failure through
            // the callback.
            if (!CachedView.TryGetValue(viewUuid, out var view))
            {
                ULogger.Error(0,
                    "Try ShowView for uuid: {0}  " +
                    "but is not instance,please check init this view", (eVIEW_ID)viewUuid);
                callback?.Invoke((int)LocalCode.FAILED);
                return;
            }

            // Showing a view that is already shown is reported as a failure instead of being
            // repeated.
            if (view.IsShowed)
            {
                ULogger.Error(0, "View: {0} is already showed", view.ViewId);
                callback?.Invoke((int)LocalCode.FAILED);
                return;
            }

            view.OnShow(cb =>
            {
                // Pushed only after OnShow completes, so a view whose show never finishes stays
                // off the stack.
                if (recordViewList)
                    _openList.Add(viewUuid);

                callback?.Invoke((int)LocalCode.SUCCESS);
            });
        }

        /// <summary>
        /// 一次隐藏一个界面
        /// </summary>
        /// <param name="viewUuid"></param>
        /// <param name="callback"></param>
        /// <param name="fallbackLastView">是否需要返回栈顶的界面.必须是Show的时候recordViewList添加了界面. 打开界面时候调用了fsm</param>
        public static void HideView(ulong viewUuid, Action<int> callback = null, bool fallbackLastView = false)
        {
            View view = null;
            // The steps run in sequence through AsyncHelper.Waterfall: first validate the uuid and
            // shown state, then hide; the first step captures view for the second step and the
            // final callback.
            var waterfall = new List<Action<Action<int>>>();
            waterfall.Add((cb) =>
            {
                if (!CachedView.TryGetValue(viewUuid, out view))
                {
                    ULogger.Error(0, "Try HideView for uuid: {0} but " +
                                     "is not instance,please check init this view", viewUuid);
                    cb((int)LocalCode.FAILED);
                    return;
                }

                if (!view.IsShowed)
                {
                    ULogger.Error(0, "View: {0} is already hided", view.ViewId);
                    cb((int)LocalCode.FAILED);
                    return;
                }

                cb((int)LocalCode.SUCCESS);
            });
            waterfall.Add((cb) => { view.OnHide(cb); });
            AsyncHelper.Waterfall(waterfall, code =>
            {
                if (code == (int)LocalCode.SUCCESS)
                {
                    // Removed from the stack whether or not it was recorded when shown.
                    if (_openList.Contains(view.Uuid))
                        _openList.Remove(view.Uuid);
                    if (fallbackLastView)
                    {
                        // Example: with stack [A, B], HideView(B, fallbackLastView: true) removes
                        // B, leaving [A]; it then pops A to empty the stack and re-shows A with
                        // recording on, so A is pushed back once shown.
                        if (LastView != ulong.MinValue)
                        {
                            var uuid = LastView;
                            _openList.Remove(uuid);
                            ShowView(uuid, null, true);
                        }
                    }
                }
                else
                {
                    ULogger.Error(0, "View uuid {0} Hide Faild, {1}", (eVIEW_ID)viewUuid, (LocalCode)code);
                }

                callback?.Invoke(code);
            });
        }

        #endregion

        public static View GetView(ulong viewUuid)
        {
            if (CachedView.TryGetValue(viewUuid, out var view))
                return view;

            ULogger.Error(0, "Try GetView for uuid: {0} " +
                             "but is not found instance,please check init this view", (eVIEW_ID)viewUuid);

            return null;
        }

        public static View GetView(eVIEW_ID viewId)
        {
            // Logs each id in the latest-instance map at debug level before the lookup.
            foreach (var it in LastOpenViewsForViewID)
            {
                ULogger.Dbg(0, "当前打开的界面:" + it.Key.ToString());
            }

            // Returns the last instance created for the id, whether shown or not, or null.
            LastOpenViewsForViewID.TryGetValue(viewId, out var view);

            return view;
        }

        public static T GetView<T>(ulong viewUuid = 0) where T : View, new()
        {
            var view = default(T);
            // A positive uuid is tried first; a uuid of 0 or a failed lookup falls back to the
            // latest instance of exactly type T.
            if (viewUuid > 0)
                view = GetView(viewUuid) as T;

            if (view == null && LastOpenViewsForType.TryGetValue(typeof(T), out var _view))
                view = _view as T;

            return view;
        }

        public static bool OnlyTargetViewShowed(eVIEW_ID eViewID)
        {
            foreach (var viewKV in LastOpenViewsForViewID)
            {
                if (viewKV.Key != eViewID)
                {
                    // Only shown full-screen views of other ids count; a shown view on any other
                    // layer does not stop this from returning true.
                    if (viewKV.Value.LayerType == eUILayerType.FullScreen && viewKV.Value.IsShowed)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 判断某一层级以上是否有界面在展示
        /// </summary>
        /// <param name="layerType"></param>
        /// <returns></returns>
        public static bool OverTargetLayerTypeHasViewShowed(eUILayerType layerType)
        {
            foreach (var viewKV in LastOpenViewsForViewID)
            {
                // Tip views are ignored and the comparison is strict, so a view on layerType
                // itself does not count.
                if ((int)viewKV.Value.LayerType != (int)eUILayerType.Tip
                    && (int)viewKV.Value.LayerType > (int)layerType
                    && viewKV.Value.IsShowed)
                {
                    return true;
                }
            }

            return false;
        }

        public static void DestroyUI(ulong viewUuid)
        {
            if (!CachedView.TryGetValue(viewUuid, out var view))
            {
                ULogger.Error(0, "Try DestroyUI for uuid: {0} but " +
                                 "is not found instance,please check " +
                                 "init this view", viewUuid);
                return;
            }

            // The view receives OnDestory before its entries are removed from the maps and from
            // the open-view stack.
            view.OnDestory();
            if (LastOpenViewsForViewID.ContainsKey(view.ViewId))
            {
                LastOpenViewsForViewID.Remove(view.ViewId);
            }

            if (LastOpenViewsForType.ContainsKey(view.GetType()))
            {
                LastOpenViewsForType.Remove(view.GetType());
            }

            CachedView.Remove(viewUuid);
            _openList.Remove(viewUuid);
        }

        public static void DestroyUIWithout(eCachePriority stet)
        {
            // FOREVER is always added to the keep mask, so those views survive every call; a view
            // is destroyed only when its priority shares no bit with the mask.
            stet |= eCachePriority.FOREVER;
            using (var viewEmu = CachedView.GetEmuratorObject())
            {
                while (viewEmu.MoveNext())
                {
                    if ((viewEmu.Value.CachePriority & stet) == 0)
                        _waitDestoryList.Add(viewEmu.Key);
                }
            }

            // Views are destroyed after enumeration ends, since DestroyUI removes entries from
            // CachedView.
            for (int i = 0; i < _waitDestoryList.Count; i++)
            {
                DestroyUI(_waitDestoryList[i]);
            }

            _waitDestoryList.Clear();
        }

        /// <summary>
        /// 根据层级关闭
        /// </summary>
        /// <param name="type"></param>
        public static void HideViewWith(eUILayerType type)
        {
            using (var viewEmu = CachedView.GetEmuratorObject())
            {
                while (viewEmu.MoveNext())
                {
                    if (viewEmu.Value.LayerType == type)
                    {
                        // Each matching view is hidden without a callback or fallback; HideView
                        // does not alter CachedView, so the enumeration stays valid.
                        HideView(viewEmu.Key);
                    }
                }
            }
        }

        public static void LockInput(string viewName = null, bool isShowLoading = true)
        {
            if (_systemLoading != null)
            {
                _systemLoading.SetActivate(true);

                // A null name uses the shared content node; any other name uses its own cloned
                // item.
                if (viewName == null)
                {
                    _loadingTemplate.SetActivate(true);
                    _loadingTransform.gameObject.SetActivate(isShowLoading);
                    if (isShowLoading)
                    {
                        // A duration of 0 sets the alpha at once; the spinner turns 360 degrees
                        // every 2 seconds and loops endlessly (-1) until UnlockInput kills the
                        // tween.
                        _loadingTemplate.GetComponent<Image>().CrossFadeAlpha(1, 0, false);
                        _loadingTransform.DOLocalRotate(new Vector3(0, 0, 360), 2, RotateMode.LocalAxisAdd)
                            .SetLoops(-1);
                    }
                    else
                    {
                        // Without the spinner the content becomes transparent but stays active, so
                        // it still counts as locked.
                        _loadingTemplate.GetComponent<Image>().CrossFadeAlpha(0, 0, false);
                    }
                }
                else
                {
                    var systemLoadingItem = GetSystemLoadingItem(viewName);
                    systemLoadingItem.IsActive = true;
                    systemLoadingItem.ShowLoading(isShowLoading);
                }
            }
        }

        public static SystemLoadingItem GetSystemLoadingItem(string viewName)
        {
            SystemLoadingItem systemLoadingItem = null;
            // Items are cloned from the template on the first use of a name and reused afterwards.
            if (!_systemLoadingItems.ContainsKey(viewName))
            {
                GameObject go = _loadingTemplate.Clone();
                go.name = viewName;
                systemLoadingItem = new SystemLoadingItem(go);
                _systemLoadingItems.Add(viewName, systemLoadingItem);
            }
            else
            {
                systemLoadingItem = _systemLoadingItems[viewName];
            }

            return systemLoadingItem;
        }

        public static void UnlockInput(string viewName = null)
        {
            if (_systemLoading != null)
            {
                if (viewName == null)
                {
                    _loadingTemplate.SetActivate(false);
                    // DOKill(true) completes the tween before killing it.
                    _loadingTransform.DOKill(true);
                    _loadingTransform.gameObject.SetActivate(false);
                }
                else
                {
                    // Checked first so that unlocking an unknown name does not clone a new item.
                    if (_systemLoadingItems.ContainsKey(viewName))
                    {
                        var systemLoadingItem = GetSystemLoadingItem(viewName);
                        systemLoadingItem.IsActive = false;
                        systemLoadingItem.ShowLoading(false);
                    }
                }

                // The overlay root stays active while the global lock or any named item is still
                // active.
                _systemLoading.SetActivate(CheckSystemInLoading());
            }
        }

        /// <summary>
        /// Reports a lock when the global content node is active or any named item is active;
        /// transparency does not matter.
        /// </summary>
        private static bool CheckSystemInLoading()
        {
            //外侧菊花
            if (_loadingTemplate.activeSelf)
            {
                return true;
            }
            //使用的如果是内侧菊花
            if (_systemLoadingItems == null || _systemLoadingItems.Count == 0)
            {
                return false;
            }
            foreach (var kv in _systemLoadingItems)
            {
                if (kv.Value.IsActive)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsUILocked()
        {
            return CheckSystemInLoading();
        }
    }

    /// <summary>
    /// Per-name lock built from a clone of the loading content; the clone's active state serves as
    /// the lock flag.
    /// </summary>
    public class SystemLoadingItem
    {
        public GameObject content;
        public Transform loading;

        public SystemLoadingItem(GameObject go)
        {
            content = go;
            loading = go.FindByType<Transform>("loading");
        }

        public bool IsActive
        {
            get { return content.activeSelf; }
            set { content.SetActivate(value); }
        }

        /// <summary>
        /// Shows or hides the spinner; hiding also makes the content transparent and completes and
        /// kills the rotation tween, but leaves IsActive unchanged.
        /// </summary>
        public void ShowLoading(bool showLoading)
        {
            if (showLoading)
            {
                content.GetComponent<Image>().CrossFadeAlpha(1, 0, false);
                loading.gameObject.SetActivate(true);
                loading.DOLocalRotate(new Vector3(0, 0, 360), 2, RotateMode.LocalAxisAdd)
                    .SetLoops(-1);
            }
            else
            {
                content.GetComponent<Image>().CrossFadeAlpha(0, 0, false);
                loading.gameObject.SetActivate(false);
                loading.DOKill(true);
            }
        }
    }
}
