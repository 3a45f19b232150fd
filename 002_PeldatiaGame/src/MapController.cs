/*
 * Drives the map screen. It opens or reuses the map view and fills a scrolling list with one row
 * per tScene table entry. Row buttons either load a scene or open a statistics panel. A row's
 * state comes from comparing the model's overall Item4 count with the scene's cure_need, and a
 * negative order forces Waiting; that state selects a tMapStatus row for colors. Visited scenes
 * with a running offline countdown are tracked by scene id and row index, so a per-frame hook can
 * refresh them until they expire. Exiting hides the view and undoes the session's texture, tick,
 * hook and tracking.
 */
namespace Peldatia.Game
{
    using System;
    using System.Collections.Generic;
    using DG.Tweening;
    using Framework;
    using Peldatia.Base;
    using Peldatia.Framework;
    using Peldatia.FirmWare;
    using Peldatia.Game.Tables;
    using UnityEngine;

    /// <summary>
    /// 地图
    /// </summary>
    public class MapController : Controller
    {
        /// <summary>
        /// Maps scene id to scroll row index for visited scenes whose offline countdown is still
        /// running. SetMapArt fills it and UpdateScrollItem drains it as countdowns reach zero.
        /// </summary>
        private Dictionary<uint, int> _updateScrollItems = new Dictionary<uint, int>(8);
        /// <summary>
        /// Scratch list of expired scene ids. They are gathered while _updateScrollItems is being
        /// enumerated, because removing from a Dictionary during its enumeration throws.
        /// </summary>
        private List<uint> _waitToRemoveScrollItems = new List<uint>(8);
        
        // Map模块View
        private UIMapView _uiMapView;

        /// <summary>
        /// Every row, countdown and tips panel reads from this model.
        /// </summary>
        private SceneModel _sceneModel;

        //刷新滚动缩放动画
        private TickInfoBase _scrollItemShowTick;

        //地图名称
        private string _mapName;

        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
        }

        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            // This must be set before OpenMapView, since the creation callback and ShowMapView
            // read it straight away.
            _sceneModel = GamePlayer.GetModel<SceneModel>();
            OpenMapView();
        }
        
        #region UI

        private void OpenMapView()
        {
            // A view kept from an earlier session is only shown again. Button and list setup run
            // once, inside the creation callback, so handlers are not bound a second time.
            if (_uiMapView != null)
            {
                ShowMapView();
                return;
            }

            // Creation is asynchronous, so _uiMapView stays null until the callback runs.
            // MapViewUpdate and LockMapViewInput both check for that.
            UIManager.CreateView(eVIEW_ID.MAP_VIEW, view =>
            {
                _uiMapView = view as UIMapView;
                InitMapView();
                InitMap();
                ShowMapView();
            });
        }


        private void InitMapView()
        {
            //关闭按钮
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiMapView.btn_close, true);
            _uiMapView.btn_close.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4);
                // Exiting the system leads to OnExited, which hides the view and calls Clear.
                ControllerManager.ExitSystem(SystemEntry.MapController);
            };
            
            //tips按钮
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiMapView.btn_tips, true);
            _uiMapView.btn_tips.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4);
                OpenTips(0);
            };
            // Turning btn_tipsClose off is how the tips panel is dismissed; OpenTips turns it back
            // on.
            _uiMapView.btn_tipsClose.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4);
                _uiMapView.btn_tipsClose.gameObject.SetActivate(false);
            };
        }

        private void ShowMapView()
        {
            _sceneModel.CheckSceneVisited();
            // The header shows the same overall Item4 count that RefreshMapItem compares against
            // cure_need.
            _uiMapView.tx_allNum.text = _sceneModel.GetAllPatientGraduateForMat().Item4.ToString();
            // Rebuilds the rows and then runs DoMapStartShow to slide them in.
            _uiMapView.scrollex_map.UpdateData(true, true, DoMapStartShow);
            UIManager.ShowView(_uiMapView.Uuid);
            // The hook is added on every show and removed in Clear on exit, so the per-frame
            // countdown refresh only runs between show and exit.
            SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update += MapViewUpdate;
        }


        private void InitMap()
        {
            // There is one row per tScene entry, and the row index equals the table index.
            // RefreshMapItem relies on this when it calls Table<tScene>.At(index).
            _uiMapView.scrollex_map.SetItemCountFunc(() => Table<tScene>.Count);
            _uiMapView.scrollex_map.SetItemNameFunc((index) => "MapItem");
            _uiMapView.scrollex_map.SetItemPadding(new Vector2(0, 20));
            _uiMapView.scrollex_map.SetUpdateFunc(RefreshMapItem);
        }

        private void LockMapViewInput(bool isLocked)
        {
            if (_uiMapView == null) return;
            if (isLocked)
            {
                UIManager.LockInput(_uiMapView.ViewName);
                return;
            }

            UIManager.UnlockInput(_uiMapView.ViewName);
        }

        /// <summary>
        /// 刷新地图
        /// </summary>
        private void RefreshMapItem(int index, RectTransform rect)
        {
            // Row names follow the index; for example, index 3 becomes MapItem3.
            rect.gameObject.name = "MapItem" + index;
            var sceneCfg = Table<tScene>.At(index);
            // A scene is unlocked once the overall Item4 count reaches cure_need. With a total of
            // 150, a cure_need of 100 gives UnLock and 200 gives Lock.
            var mapColorStatus = (MapColorStatus)(_sceneModel.GetAllPatientGraduateForMat().Item4 >= sceneCfg.cure_need
                ? MapColorStatus.UnLock
                : MapColorStatus.Lock);
            // A negative order overrides both results, so such a scene shows as Waiting whatever
            // the count.
            mapColorStatus = sceneCfg.order < 0 ? MapColorStatus.Waiting : mapColorStatus;
            // The status enum value doubles as the tMapStatus row id, so that table needs a row
            // for each of the three states.
            var mapStatus = Table<tMapStatus>.FindItemByID((uint)mapColorStatus);
            SetMapArt(sceneCfg, mapColorStatus, mapStatus, rect, index);
            SetMapMessage(sceneCfg, mapColorStatus, mapStatus, rect);
        }

        /// <summary>
        /// 滚动缩放动画
        /// </summary>
        private void DoMapStartShow()
        {
            // The array is captured once; the callbacks below share it and the index counter.
            var items = _uiMapView.scrollex_map.GetScrollItemsComp<RectTransform>();
            var index = 0;
            // The tick is only created when none exists and is only cleared in Clear. So the
            // slide-in plays once per opening of the map, and later list refreshes do not replay
            // it.
            if (_scrollItemShowTick == null)
            {
                _scrollItemShowTick = TimerMgr.StartTimeTick(0, _ =>
                {
                    // Input stays locked from this first callback until the last one unlocks it,
                    // so rows cannot be clicked mid-slide. Every row is first parked at x = -680.
                    LockMapViewInput(true);
                    foreach (var item in items)
                    {
                        if (item != null)
                        {
                            item.SetLocalPositionX(-680);
                        }
                    }
                }, _ =>
                {
                    // Each step slides the next row to x = 20 over 0.3 s and then back to 0 over
                    // 0.2 s, giving a small overshoot. Steps past the last row do nothing.
                    if (index < items.Length)
                    {
                        var item = items[index];
                        if (item != null)
                        {
                            item.DOLocalMoveX(20, 0.3f).OnComplete(() => { item.DOLocalMoveX(0, 0.2f).SetAutoKill(true); }).SetAutoKill();
                        }
                        index++;
                    }
                }, _ =>
                {
                    LockMapViewInput(false);
                }, items.Length, 0.1f);
            }
        }

        /// <summary>
        /// 地图美术设置
        /// </summary>
        private void SetMapArt(tScene sceneCfg, MapColorStatus mapColorStatus, tMapStatus mapStatus, Transform rect, int index)
        {
            // Child elements are looked up by name on every refresh, so the row prefab must
            // contain children with exactly these names.
            var txName = rect.gameObject.FindByType<TMPro.TextMeshProUGUI>("TxName");
            var imgDesc = rect.gameObject.FindByType<UnityEngine.UI.Image>("ImgDesc");
            var txDesc = rect.gameObject.FindByType<TMPro.TextMeshProUGUI>("TxDesc");
            var txNumDesc = rect.gameObject.FindByType<TMPro.TextMeshProUGUI>("TxNumDesc");
            var txNum = rect.gameObject.FindByType<TMPro.TextMeshProUGUI>("TxNum");
            var imgProgress = rect.gameObject.FindByType<UnityEngine.UI.Image>("ImgProgress");
            var imgColor = rect.gameObject.FindByType<UnityEngine.UI.Image>("ImgColor");
            var mapIcon = rect.gameObject.FindByType<UnityEngine.UI.Image>("MapIcon");
            // Colors come from the tMapStatus row chosen for the current state.
            txName.color = mapStatus.name_color.GetColor();
            imgDesc.color = mapStatus.bg_color.GetColor();
            txDesc.color = mapStatus.desc1_color.GetColor();
            txNumDesc.color = mapStatus.desc2_color.GetColor();
            imgProgress.color = mapStatus.progress_color.GetColor();

            mapIcon.sprite = AtlasMgr.GetSprite(_uiMapView.ViewName, sceneCfg.picture);
            imgColor.SetSprite(AtlasMgr.GetSprite(_uiMapView.ViewName, mapStatus.mapBg));
            var btnOpen = rect.gameObject.FindByType<EventAdaptor>("BtnOpen");
            var btnOpenImg = rect.gameObject.FindByType<UnityEngine.UI.Image>("BtnOpen");
            var btnMove = rect.gameObject.FindByType<EventAdaptor>("BtnMove");
            var btnMoveImg = rect.gameObject.FindByType<UnityEngine.UI.Image>("BtnMove");
            var btnTips = rect.gameObject.FindByType<EventAdaptor>("BtnTips");
            var goDone = rect.gameObject.FindByPath("GoDone");
            var goOffline = rect.gameObject.FindByPath("GoOffLine");
            var goYourPos = rect.gameObject.FindByPath("GoYourPos");
            var goComing = rect.gameObject.FindByPath("GoComing");
            var redDot = rect.gameObject.FindByPath("RedDot");
            // In the UnLock branch below, the current scene takes precedence over the visited
            // check.
            var isCurScene = _sceneModel.CurSceneData.sceneId == (ulong)sceneCfg.id;
            var isMapVisited = _sceneModel.HasVisited(sceneCfg.id);
            switch (mapColorStatus)
            {
                // Locked rows get a gray open button, a red required count and a grey icon.
                case MapColorStatus.Lock:
                    btnOpen.gameObject.SetActivate(true);
                    btnMove.gameObject.SetActivate(false);
                    goYourPos.SetActivate(false);
                    btnTips.gameObject.SetActivate(false);
                    goDone.SetActivate(false);
                    imgProgress.gameObject.SetActivate(true);
                    txNum.gameObject.SetActivate(true);
                    btnOpenImg.SetSprite(AtlasMgr.GetSprite(_uiMapView.ViewName, "ui_common_btn_gray01"));
                    txNum.color = "#ed3e3e".GetColor();
                    txNumDesc.gameObject.SetActivate(true);
                    mapIcon.ToGrey(true);
                    goComing.SetActivate(false);
                    redDot.SetActivate(false);
                    goOffline.SetActivate(false);
                    break;
                case MapColorStatus.UnLock:
                    // Three unlocked variants are tested in order. The scene the player is in
                    // shows tips and the your-position marker. A visited scene shows the move
                    // button plus the offline countdown. A never-visited scene shows the yellow
                    // open button, with a red dot when CanOpen allows.
                    if (isCurScene)
                    {
                        btnTips.gameObject.SetActivate(true);
                        goDone.SetActivate(false);
                        btnOpen.gameObject.SetActivate(false);
                        btnMove.gameObject.SetActivate(false);
                        goYourPos.SetActivate(true);
                        goOffline.SetActivate(false);
                        redDot.SetActivate(false);
                    }
                    else if (isMapVisited)
                    {
                        btnTips.gameObject.SetActivate(true);
                        goDone.SetActivate(false);
                        btnOpen.gameObject.SetActivate(false);
                        btnMove.gameObject.SetActivate(true);
                        goYourPos.SetActivate(false);
                        goOffline.SetActivate(true);

                        // Remaining time is the global limit minus the seconds since the recorded
                        // time. A limit of 3600 with a record 1000 s old leaves 2600, shown as a
                        // running countdown. At 0 or below, the row shows lock01, red text and a
                        // red dot.
                        var offlineTime = Table<tGlobal>.FindItemByID(20404).intValue;
                        var recordTime = _sceneModel.GetOfflineTime(sceneCfg.id);
                        var leftOfflineTime = offlineTime - (DateTimeExtensions.NowSeconds() - recordTime);
                        var imgLock = goOffline.FindByType<UnityEngine.UI.Image>("ImgLock");
                        imgLock.sprite = AtlasMgr.GetSprite(_uiMapView.ViewName,
                            leftOfflineTime <= 0 ? "ui_map_icon_lock01" : "ui_map_icon_lock02");
                        imgLock.SetNativeSize();
                        var txOfflineTime = goOffline.FindByType<TMPro.TextMeshProUGUI>("OfflineTime");
                        if (leftOfflineTime > 0)
                        {
                            txOfflineTime.color = Color.white;
                            txOfflineTime.text = leftOfflineTime.FormatNumM();
                            // Only running countdowns are registered, so UpdateScrollItem keeps
                            // refreshing this row each frame until it expires.
                            AddUpdateScrollItem(sceneCfg.id, index);
                            redDot.SetActivate(false);
                        }
                        else
                        {
                            txOfflineTime.color = "#f53333".GetColor();
                            txOfflineTime.text = LanguageUtility.ToWords(60016);
                            redDot.SetActivate(true);
                        }
                    }
                    else
                    {
                        btnTips.gameObject.SetActivate(false);
                        goDone.SetActivate(true);
                        btnOpen.gameObject.SetActivate(true);
                        btnMove.gameObject.SetActivate(false);
                        goYourPos.SetActivate(false);
                        btnOpenImg.SetSprite(AtlasMgr.GetSprite(_uiMapView.ViewName, "ui_common_btn_yellow01"));
                        goOffline.SetActivate(false);
                        redDot.SetActivate(_sceneModel.CanOpen(sceneCfg.id));
                    }

                    // These settings are shared by all three unlocked variants.
                    imgProgress.gameObject.SetActivate(true);
                    txNum.gameObject.SetActivate(true);
                    txNum.color = "#48ff1e".GetColor();
                    txNumDesc.gameObject.SetActivate(true);
                    mapIcon.ToGrey(true);
                    goComing.SetActivate(false);
                    break;
                // Waiting rows hide buttons and progress, show the coming-soon marker, and leave
                // the icon in color.
                case MapColorStatus.Waiting:
                    btnOpen.gameObject.SetActivate(false);
                    btnMove.gameObject.SetActivate(false);
                    btnTips.gameObject.SetActivate(false);
                    goDone.SetActivate(false);
                    goYourPos.SetActivate(false);
                    imgProgress.gameObject.SetActivate(false);
                    txNum.gameObject.SetActivate(false);
                    txNum.color = "#ed3e3e".GetColor();
                    txNumDesc.gameObject.SetActivate(false);
                    btnOpenImg.SetSprite(AtlasMgr.GetSprite(_uiMapView.ViewName, "ui_common_btn_gray01"));
                    mapIcon.ToGrey(false);
                    goComing.SetActivate(true);
                    redDot.SetActivate(false);
                    goOffline.SetActivate(false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 地图文本
        /// </summary>
        private void SetMapMessage(tScene sceneCfg, MapColorStatus mapColorStatus, tMapStatus mapStatus, Transform rect)
        {
            var txName = rect.gameObject.FindByType<TMPro.TextMeshProUGUI>("TxName");
            txName.text = LanguageUtility.ToWords(sceneCfg.name);
            var txDesc = rect.gameObject.FindByType<TMPro.TextMeshProUGUI>("TxDesc");
            txDesc.text = LanguageUtility.ToWords(sceneCfg.desc);
            var txNum = rect.gameObject.FindByType<TMPro.TextMeshProUGUI>("TxNum");
            var txNumDesc = rect.gameObject.FindByType<TMPro.TextMeshProUGUI>("TxNumDesc");
            var btnOpen = rect.gameObject.FindByType<EventAdaptor>("BtnOpen");
            var btnOpenImg = rect.gameObject.FindByType<UnityEngine.UI.Image>("BtnOpen");
            
            var btnMove = rect.gameObject.FindByType<EventAdaptor>("BtnMove");
            var btnMoveImg = rect.gameObject.FindByType<UnityEngine.UI.Image>("BtnMove");
            
            var isCurScene = _sceneModel.CurSceneData.sceneId == (uint)sceneCfg.id;
            var isMapVisited = _sceneModel.HasVisited(sceneCfg.id);
            switch (mapColorStatus)
            {
                // Locked and waiting rows show the required count. Rows for the current or a
                // visited scene show that scene's own Item4 record.
                case MapColorStatus.Lock:
                    txNumDesc.text = LanguageUtility.ToWords(60006);
                    txNum.text = sceneCfg.cure_need.ToString();
                    break;
                case MapColorStatus.UnLock:
                    if (isCurScene)
                    {
                        txNumDesc.text = LanguageUtility.ToWords(60001);
                        txNum.text = _sceneModel.GetScenePatientRecordForMat(sceneCfg.id).Item4.ToString();
                        btnOpen.enabled = false;
                        btnMove.enabled = false;
                    }
                    else if (isMapVisited)
                    {
                        txNumDesc.text = LanguageUtility.ToWords(60001);
                        txNum.text = _sceneModel.GetScenePatientRecordForMat(sceneCfg.id).Item4.ToString();
                        btnMove.enabled = true;
                        btnOpen.enabled = false;
                    }
                    else
                    {
                        txNumDesc.text = LanguageUtility.ToWords(60006);
                        txNum.text = sceneCfg.cure_need.ToString();
                        btnMove.enabled = false;
                        btnOpen.enabled = true;
                    }

                    // Handlers are cleared before rebinding because this method runs on every
                    // refresh of a row, including the per-frame refreshes of counting rows.
                    // Without clearing, one click would fire once for each past refresh.
                    btnMove.ClearEvent();
                    btnOpen.ClearEvent();
                    UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(btnMove, true);
                    UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(btnOpen, true);
                    
                    // The id is copied for the closures. Both buttons load the scene; which one is
                    // visible and enabled is decided above and in SetMapArt.
                    var sceneId = sceneCfg.id;
                    btnMove.onPointerClick += (_, _) =>
                    {
                        AudioT.PlayGeneralAudio(4);
                        //切换场景
                        LoadScene(sceneId);
                    };
                    btnOpen.onPointerClick += (_, _) =>
                    {
                        AudioT.PlayGeneralAudio(4);
                        //解锁场景
                        LoadScene(sceneId);
                    };
                    break;
                case MapColorStatus.Waiting:
                    txNumDesc.text = LanguageUtility.ToWords(60006);
                    txNum.text = sceneCfg.cure_need.ToString();
                    break;
            }

            // The tips button is rebound in every state, though SetMapArt only shows it for the
            // current or a visited scene.
            var btnTips = rect.gameObject.FindByType<EventAdaptor>("BtnTips");
            btnTips.ClearEvent();
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(btnTips, true);
            btnTips.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4);
                OpenTips(sceneCfg.id);
            };
        }

        private void LoadScene(uint sceneId)
        {
            // A scene without a scene_name cannot be entered: a tip is shown and the map stays
            // open.
            if (string.IsNullOrEmpty(Table<tScene>.FindItemByID(sceneId).scene_name))
            {
                Tips.ShowTips(LanguageUtility.ToWords(60005));
                return;
            }

            // The map closes before loading starts. The loading system is opened only if it is not
            // already running, and it receives the scene id as its int startup parameter.
            ControllerManager.ExitSystem(SystemEntry.MapController);
            if (!ControllerManager.SystemIsOpened(SystemEntry.SceneLoadingController))
            {
                ControllerManager.OpenSystem(SystemEntry.SceneLoadingController, (int)sceneId);
            }
            // For scene 3 the payload is {"map":"3"}.
            GameAnalytics.NewBusinessEvent("transfer", $"{{\"map\":\"{sceneId}\"}}");
        }
        
        #endregion

        #region 方法

        private void AddUpdateScrollItem(uint sceneId, int index)
        {
            // Duplicates are ignored, so the first index registered for a scene is kept. If a row
            // refresh re-registers a scene while the dictionary is being enumerated, this guard
            // leaves the dictionary unchanged.
            if (_updateScrollItems.ContainsKey(sceneId))
            {
                return;
            }

            _updateScrollItems.Add(sceneId, index);
        }

        private void UpdateScrollItem(float deltaTime, float unscaledDeltaTime)
        {
            // With no countdown running there is nothing to do, and the table lookup is skipped
            // too.
            if (_updateScrollItems.Count <= 0)
            {
                return;
            }

            var offlineTime = Table<tGlobal>.FindItemByID(20404).intValue;
            // Expired ids are only collected here, because the dictionary cannot be changed while
            // it is being enumerated.
            foreach (var pair in _updateScrollItems)
            {
                var recordTime = _sceneModel.GetOfflineTime(pair.Key);
                var leftOfflineTime = offlineTime - (DateTimeExtensions.NowSeconds() - recordTime);
                if (leftOfflineTime <= 0 && !_waitToRemoveScrollItems.Contains(pair.Key))
                {
                    _waitToRemoveScrollItems.Add(pair.Key);
                }
            }

            // Each expired row gets one last refresh so it can draw its expired state, and is then
            // dropped from tracking.
            foreach (var key in _waitToRemoveScrollItems)
            {
                _uiMapView.scrollex_map.UpdateItem(_updateScrollItems[key]);
                _updateScrollItems.Remove(key);
            }
            _waitToRemoveScrollItems.Clear();
            // The remaining rows are refreshed every frame to redraw their countdown text.
            foreach (var scrollItem in _updateScrollItems)
            {
                _uiMapView.scrollex_map.UpdateItem(scrollItem.Value);
            }
        }

        private void MapViewUpdate(MonoBehaviour mono)
        {
            // Skips frames while the view is still being created or is hidden.
            if (_uiMapView == null || !_uiMapView.IsShowed)
            {
                return;
            }
            UpdateScrollItem(Time.deltaTime, Time.unscaledDeltaTime);
        }

        private void OpenTips(uint sceneId)
        {
            // Global entry 20401 is read as an int array. Indices 0 to 2 are shown as the low, mid
            // and high multipliers, so the array must hold at least three values.
            var showFactor = Table<tGlobal>.FindItemByID(20401).intArrValue;
            // Scene id 0 selects the all-scenes summary. Any other id shows that scene's name,
            // description key and detail image.
            _uiMapView.go_all.SetActivate(sceneId == 0);
            _uiMapView.raw_map.gameObject.SetActivate(sceneId != 0);
            (long, long, long, long) record;
            (long, long, long, long) recordMat;
            if (sceneId == 0)
            {
                record = _sceneModel.GetAllPatientGraduate();
                recordMat = _sceneModel.GetAllPatientGraduateForMat();
                _uiMapView.tx_allTips.text = LanguageUtility.ToWords(60013);
                _uiMapView.langtx_allDesc.lang = 60014;
            }
            else
            {
                record = _sceneModel.GetScenePatientRecord(sceneId);
                recordMat = _sceneModel.GetScenePatientRecordForMat(sceneId);
                var scene = Table<tScene>.FindItemByID(sceneId);
                _uiMapView.tx_sceneName.text = LanguageUtility.ToWords(scene.name);
                _uiMapView.langtx_sceneDesc.lang = 60008;
                SetMapRawImg(scene.detailTexture);
            }
            // Each tuple is shown field by field: Item1 to Item3 fill the low, mid and high rows
            // and Item4 the total. The plain record goes in the Real column and the ForMat record
            // in the Show column.
            _uiMapView.tx_lowReal.text = record.Item1.ToString();
            _uiMapView.tx_lowMultiple.text = $"{showFactor[0]}";
            _uiMapView.tx_lowShow.text = recordMat.Item1.ToString();
            _uiMapView.tx_midReal.text = record.Item2.ToString();
            _uiMapView.tx_midMultiple.text = $"{showFactor[1]}";
            _uiMapView.tx_midShow.text = recordMat.Item2.ToString();
            _uiMapView.tx_highReal.text = record.Item3.ToString();
            _uiMapView.tx_highMultiple.text = $"{showFactor[2]}";
            _uiMapView.tx_highShow.text = recordMat.Item3.ToString();
            _uiMapView.tx_allReal.text = record.Item4.ToString();
            _uiMapView.tx_allShow.text = recordMat.Item4.ToString();
            // Showing the close button is what opens the panel; its click handler hides it again.
            _uiMapView.btn_tipsClose.gameObject.SetActivate(true);
        }

        private void SetMapRawImg(string imgName)
        {
            // The previous detail texture is detached from the RawImage and released before the
            // next load, so only one is held at a time.
            if (!string.IsNullOrEmpty(_mapName))
            {
                _uiMapView.raw_map.texture = null;
                LoaderMgr.ReleaseAsset(_mapName);
                _mapName = string.Empty;
            }

            LoaderMgr.LoadAsync(imgName, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI, LoaderMgr.Priority.UI,
                false, (_, obj) =>
                {
                    // _mapName is set only when a texture arrives, so Clear and the next call only
                    // release what was actually loaded.
                    if (obj != null)
                    {
                        _mapName = imgName;
                        _uiMapView.raw_map.texture = obj as Texture2D;
                    }
                });
        }

        #endregion


        /// <summary>
        /// Undoes what a show session set up: the detail texture, the intro tick, the per-frame
        /// hook and countdown tracking. Nulling the tick lets DoMapStartShow play again on the next
        /// opening.
        /// </summary>
        private void Clear()
        {
            if (!string.IsNullOrEmpty(_mapName))
            {
                _uiMapView.raw_map.texture = null;
                LoaderMgr.ReleaseAsset(_mapName);
                _mapName = string.Empty;
            }

            if (_scrollItemShowTick != null)
            {
                TimerMgr.CancelTicker(_scrollItemShowTick.TickId);
                _scrollItemShowTick = null;
            }
            SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update -= MapViewUpdate;
            _updateScrollItems.Clear();
            _waitToRemoveScrollItems.Clear();
        }
        

        public override void OnExited()
        {
            base.OnExited();
            // The list scrolls back to the top before hiding, so a later ShowMapView starts from
            // the first row. The view object is kept and reused by OpenMapView.
            if (_uiMapView != null && _uiMapView.IsShowed)
            {
                _uiMapView.scrollex_map.ScrollToPos(Vector2.zero);
                UIManager.HideView(_uiMapView.Uuid);
            }

            // Clear runs even if the view was never shown, so its null checks on _mapName and the
            // tick matter.
            Clear();
        }
    }
}
