/*
 * Runs the return-from-offline flow. An open event leads to a sign-in panel, an offline-earnings
 * panel, or a close event with zero offline time. The offline panel shows income, patients and
 * offline time against a cap, and offers a base claim, an ad double, a diamond triple, or an ad to
 * clear debt. Every claim graduates offline patients, saves offline time and logs analytics. After
 * a sign award opened through the offline flow, CheckOffline moves on to the offline panel or
 * exits. The persistent handler stores _openType and _entrySystemOfflineTime, and CheckOffline
 * reads them later; OnExited forwards any remaining _offlineTime and tears both views down.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.EventSystems;
using OnEvent = Peldatia.Game.OnEvent;
using TimerMgr = Peldatia.FirmWare.TimerMgr;

namespace Peldatia.Game
{
    /// <summary>
    /// Opened and exited through ControllerManager with SystemEntry.OfflineViewController. One
    /// instance serves both the sign view and the offline view, and the open type arrives in
    /// OnStartup as startupParam.
    /// </summary>
    public class OfflineViewController : Controller
    {
        /// <summary>
        /// Created on the first OpenOfflineView and reused while it exists. OnExited destroys and
        /// nulls it when it is showing. InitOfflineView wires its buttons only at creation.
        /// </summary>
        private UIOfflineView   _uiOfflineView;
        private OfflineModel    _offlineModel;
        private SceneModel      _sceneModel;
        private InComeModel     _inComeModel;
        /// <summary>
        /// Offline time left after subtracting the threshold that opened the panel. Every income,
        /// patient and time-bar value is computed from it. OnExited forwards it in
        /// CloseOfflineSystemEvent and then zeroes it.
        /// </summary>
        private long            _offlineTime = 0;
        /// <summary>
        /// The current scene's offline income, read in OnStartup. Its sign decides which reward
        /// buttons RefreshInCome shows.
        /// </summary>
        private long            _inCome = 0;
        /// <summary>
        /// Starts at -1, and OnExited sets it to OfflineSystemOpenType.Invalid. When it equals
        /// Invalid, CheckSignClose exits right after claiming and GetSignAward queues no
        /// CheckOffline.
        /// </summary>
        private int             _openType = -1; // 0 - 登录打开离线系统，1 - 切出切入时打开离线系统
        // 背景条滚动
        private TickInfoBase    _bgTick;
        /// <summary>
        /// A separate ticker for the sign view's scrolling background, managed by StartSignRolling
        /// and StopSignRolling in the same way as _bgTick.
        /// </summary>
        private TickInfoBase    _signBgTick;
        // 离线系统打开需要的离线时间
        private long            _entrySystemOfflineTime;
        // 离线系统打开动效列表
        private Sequence        _offlinePanelTweenSeq;
        /// <summary>
        /// Set by DoGetAwardAnim after an ad or diamond claim, so the close button does not grant
        /// the base income again. Init resets it.
        /// </summary>
        private bool            _hasAward = false;
        /// <summary>
        /// Grows by 0.02 on each background tick. Once it passes 5, the entry tween starts if
        /// nothing else has started it.
        /// </summary>
        private float           _stateTime = 0;
        /// <summary>
        /// Set when the entry sequence is built and cleared by Init. It stops the background ticker
        /// from starting the tween a second time.
        /// </summary>
        private bool            _hasShowedOfflinePanel = false;
        /// <summary>
        /// Becomes true when the entry sequence starts, and only PreOpenOfflineView clears it. So
        /// DoOpenOfflineViewTween plays at most once per opening of the panel.
        /// </summary>
        private bool            _isOfflinePanelTweening = false;
       

        /// <summary>
        /// These handlers stay registered across open and exit, unlike the bag and view-done
        /// handlers added per session. That lets them open the system while it is closed and replay
        /// the entry tween when views above the panel go away.
        /// </summary>
        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
            EventEmitter.Register(typeof(OpenOfflineSystemEvent), 
                (OnEvent)NotifyOpenOfflineView);
            // 监听子界面任意打开方法
            EventEmitter.Register(typeof(SomeViewStatusChange),
                (OnEvent)NotifyDoOpenOfflineView);
        }

        void NotifyOpenOfflineView(Event @event)
        {
            // Sign-in takes priority over offline earnings. Otherwise the open type picks which
            // threshold the offline time must reach, and only the remainder above it becomes
            // _offlineTime.
            OpenOfflineSystemEvent evt = @event as OpenOfflineSystemEvent;
            if (evt == null)
            {
                return;
            }
            long minOfflineTime = Table<tGlobal>.FindItemByID((uint)EnumDefine.GlobalKey.离线系统离线时间需求).intValue;
            long offlineOneDayTime = Table<tGlobal>.FindItemByID((uint)EnumDefine.GlobalKey.离线签到离线需要时间1).intValue;
            long offlineSevenDayTime = Table<tGlobal>.FindItemByID((uint)EnumDefine.GlobalKey.离线签到离线需要时间2).intValue;
            // Stored before the sign-in branch returns, because CheckOffline reads both values
            // later to continue to the offline panel after the sign award.
            _openType = evt.openType;
            _entrySystemOfflineTime = evt.offlineTime;
            // 签到系统
            if (GamePlayer.GetModel<OfflineModel>().CanSignIn())
            {
                // Opening is skipped if the system is already open, but the return still happens,
                // so no offline handling runs here while a sign-in is pending.
                if (!ControllerManager.SystemIsOpened(SystemEntry.OfflineViewController))
                {
                    ControllerManager.OpenSystem(SystemEntry.OfflineViewController, 
                        (int)EnumDefine.OfflineSystemOpenType.签到系统);
                }
                return;
            }
            // 离线系统
            // 登录离线打开系统
            if (_openType == (int)EnumDefine.OfflineSystemOpenType.登录时打开离线系统)
            {
                // Below the login threshold no panel opens. Offline saving is re-enabled and
                // listeners get a close event carrying zero offline time.
                if (evt.offlineTime < minOfflineTime)
                {
                    // 离线时间不满足离线系统打开需求，发送无离线收益事件
                    GamePlayer.GetModel<SceneModel>().stopSavingOffline = false;
                    EventCollection.CloseOfflineSystemEvent.offlineTime = 0;
                    EventEmitter.Emit(EventCollection.CloseOfflineSystemEvent);
                    return;
                }
                // 离线系统没打开
                if(!ControllerManager.SystemIsOpened(SystemEntry.OfflineViewController))
                {
                    // Set before OpenSystem so it is in place for OnStartup and the refresh that
                    // read it. Example: offlineTime 5000 with minOfflineTime 600 gives 4400.
                    _offlineTime = evt.offlineTime - minOfflineTime;
                    ControllerManager.OpenSystem(SystemEntry.OfflineViewController, 
                        (int)EnumDefine.OfflineSystemOpenType.离线系统);
                }
            }
            // 切出切入离线打开系统
            else if (_openType == (int)EnumDefine.OfflineSystemOpenType.切出切入时打开离线系统)
            {
                // While any guide group is running, the panel is not shown and a zero-time close
                // event is sent instead.
                HashSet<uint> runningGroupIDs;
                runningGroupIDs = GamePlayer.GetModel<GuideModel>().GuideData.runningGuideGroupIds;
                // 引导中要先关闭离线系统
                if (runningGroupIDs != null && runningGroupIDs.Count > 0)
                {
                    EventCollection.CloseOfflineSystemEvent.offlineTime = 0;
                    EventEmitter.Emit(EventCollection.CloseOfflineSystemEvent);
                    return;
                }
                // 页面进入切后台后要重置离线系统
                if (GamePlayer.GetModel<CommonModel>().BaseData.onlineTime < offlineOneDayTime)
                {
                    // Unlike the other early exits, this one emits no close event.
                    return;
                }
                // 离线时间不满足离线系统打开需求，发送无离线收益事件
                if (evt.offlineTime < offlineSevenDayTime)
                {
                    // 离线时间不满足离线系统打开需求，发送无离线收益事件
                    EventCollection.CloseOfflineSystemEvent.offlineTime = 0;
                    EventEmitter.Emit(EventCollection.CloseOfflineSystemEvent);
                    return;
                }
                // 离线系统没打开
                if (!ControllerManager.SystemIsOpened(SystemEntry.OfflineViewController))
                {
                    // Same remainder rule as the login branch, but measured against
                    // offlineSevenDayTime.
                    _offlineTime = evt.offlineTime - offlineSevenDayTime;
                    ControllerManager.OpenSystem(SystemEntry.OfflineViewController, 
                        (int)EnumDefine.OfflineSystemOpenType.离线系统);
                }
            }
        }
        
        // 离线界面打开完成通知
        void NotifyOpenOfflineViewDone(Event @event)
        {
            // Only the offline view reaching Showed matters. It then eases the money slider
            // through SliderMoneyValueChange, using the same income formula as the panel text.
            SomeViewStatusChange evt = @event as SomeViewStatusChange;
            if (evt == null)
            {
                return;
            }
            if (evt.ViewId == eVIEW_ID.OFFLINE_VIEW && evt.status == SomeViewStatusChange.Status.Showed)
            { 
                if (_offlineModel == null)
                {
                    return;
                }
                var value = _offlineModel.GetOfflineIncome(_offlineTime, _inCome);
                SliderMoneyValueChange(value);
            }
        }

        /// <summary>
        /// Models and the income are fetched again on every startup. The view-done handler
        /// registered here is removed in OnExited, so each session holds one registration. A
        /// startupParam equal to 签到系统 opens the sign view; any other value opens the offline view.
        /// </summary>
        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            _sceneModel = GamePlayer.GetModel<SceneModel>();
            _offlineModel = GamePlayer.GetModel<OfflineModel>();
            _inComeModel = GamePlayer.GetModel<InComeModel>();
            _inCome = _sceneModel.GetCurrentSceneOfflineInCome();
            EventEmitter.Register(typeof(SomeViewStatusChange),
                (OnEvent)NotifyOpenOfflineViewDone);
            if(startupParam == (int)EnumDefine.OfflineSystemOpenType.签到系统)
            {
                OpenSignInView();
                return;
            }
            OpenOfflineView();
        }

        /// <summary>
        /// Resets the per-opening flags. It then either refreshes and re-shows the existing view,
        /// or asks UIManager to create it, with OnViewCreated doing the same refresh after wiring
        /// the buttons.
        /// </summary>
        void OpenOfflineView()
        {
            Init();
            if (_uiOfflineView != null)
            {
                RefreshOfflineView();
                PreOpenOfflineView();
                UIManager.ShowView(_uiOfflineView.Uuid);
                return;
            }

            UIManager.CreateView(eVIEW_ID.OFFLINE_VIEW, OnViewCreated);
        }

        // 同层级界面弹出/关闭都会发送此事件
        void NotifyDoOpenOfflineView(Event @event)
        {
            // Fires for any view's status change. It replays the entry tween only when the offline
            // view exists, is showing, and has no view showing on a layer above it.
            SomeViewStatusChange evt = @event as SomeViewStatusChange;
            if (evt == null)
            {
                return;
            }
            if (_uiOfflineView == null)
            {
                return;
            }
            if (!_uiOfflineView.IsShowed)
            {
                return;
            }
            if (UIManager.OverTargetLayerTypeHasViewShowed(_uiOfflineView.LayerType))
            {
                return;
            }
            DoOpenOfflineViewTween();
        }

        /// <summary>
        /// Hides the three content rows and the close button by alpha, and clears the tweening
        /// flag, so the next DoOpenOfflineViewTween can run from an invisible start.
        /// </summary>
        void PreOpenOfflineView()
        {
            if (_uiOfflineView == null)
            {
                return;
            }
            var dongkong = _uiOfflineView.rtran_tweenTop.GetComponent<CanvasGroup>();
            var jiangbei = _uiOfflineView.rtran_tweenMid.GetComponent<CanvasGroup>();
            var tipsText = _uiOfflineView.rtran_tweenBottom.GetComponent<CanvasGroup>();
            var button = _uiOfflineView.btn_close.GetComponent<CanvasGroup>();
            dongkong.alpha = 0;
            jiangbei.alpha = 0;
            tipsText.alpha = 0;
            button.alpha = 0;
            _isOfflinePanelTweening = false;
        }

        void DoOpenOfflineViewTween()
        {
            if (_isOfflinePanelTweening)
            {
                return;
            }
            
            // An older sequence is completed and killed first, so two sequences never drive the
            // same rows.
            if (_offlinePanelTweenSeq != null)
            {
                _offlinePanelTweenSeq.Kill(true);
                _offlinePanelTweenSeq = null;
            }
            
            // 将位置初始化到右边
            _uiOfflineView.rtran_tweenTop.DOLocalMoveX(650, 0);
            _uiOfflineView.rtran_tweenMid.DOLocalMoveX(650, 0);
            _uiOfflineView.rtran_tweenBottom.DOLocalMoveX(650, 0);

            // The rows stay invisible until OnStart raises them to 1, so the jump to x=650 is
            // never seen. The button stays at 0 for its own fade.
            var topCg = _uiOfflineView.rtran_tweenTop.GetComponent<CanvasGroup>();
            var midCg = _uiOfflineView.rtran_tweenMid.GetComponent<CanvasGroup>();
            var bottomCg = _uiOfflineView.rtran_tweenBottom.GetComponent<CanvasGroup>();
            var buttonCg = _uiOfflineView.btn_close.GetComponent<CanvasGroup>();
            topCg.alpha = 0;
            midCg.alpha = 0;
            bottomCg.alpha = 0;
            buttonCg.alpha = 0;

            // Timeline: the top row reaches -68 at 0.5s and settles at 0 by 0.7s. The mid row,
            // inserted at 0.2s, reaches -68 at 0.7s and settles at 0.9s. The bottom row, inserted
            // at 0.4s, reaches -68 at 0.9s and settles at 1.1s. The button then fades in until
            // 1.6s.
            _offlinePanelTweenSeq = DOTween.Sequence();
            // Input to the view is locked while the sequence plays and unlocked in OnComplete.
            _offlinePanelTweenSeq.OnStart(() =>
            {
                _isOfflinePanelTweening = true;
                topCg.alpha = 1;
                midCg.alpha = 1;
                bottomCg.alpha = 1;
                UIManager.LockInput(_uiOfflineView.ViewName);
            });
            _offlinePanelTweenSeq.Append(_uiOfflineView.rtran_tweenTop
                .DOLocalMoveX(-68, 0.5f).SetEase(Ease.InOutQuad));
            _offlinePanelTweenSeq.Append(_uiOfflineView.rtran_tweenTop
                .DOLocalMoveX(0, 0.2f).SetEase(Ease.InOutQuad));
            _offlinePanelTweenSeq.Insert(0.2f, _uiOfflineView.rtran_tweenMid
                .DOLocalMoveX(-68, 0.5f).SetEase(Ease.InOutQuad));
            _offlinePanelTweenSeq.Append(_uiOfflineView.rtran_tweenMid
                .DOLocalMoveX(0, 0.2f).SetEase(Ease.InOutQuad));
            _offlinePanelTweenSeq.Insert(0.4f, _uiOfflineView.rtran_tweenBottom
                .DOLocalMoveX(-68, 0.5f).SetEase(Ease.InOutQuad));
            _offlinePanelTweenSeq.Append(_uiOfflineView.rtran_tweenBottom
                .DOLocalMoveX(0, 0.2f).SetEase(Ease.InOutQuad));
            _offlinePanelTweenSeq.Append(buttonCg.DOFade(1, 0.5f));
            _offlinePanelTweenSeq.OnComplete(() => UIManager.UnlockInput(_uiOfflineView.ViewName));
            _offlinePanelTweenSeq.SetAutoKill();
            _offlinePanelTweenSeq.Play();
            // Marks the panel as shown so the background ticker does not start it again.
            _hasShowedOfflinePanel = true;
        }

        /// <summary>
        /// Called on every OpenOfflineView, so a reopened panel gets a fresh _stateTime count, an
        /// unclaimed reward and a replayable entry tween.
        /// </summary>
        void Init()
        {
            _stateTime = 0;
            _hasShowedOfflinePanel = false;
            _hasAward = false;
        }

        /// <summary>
        /// First-creation path: keeps the view, wires its buttons once, then runs the same refresh,
        /// fade reset and show as the reuse path.
        /// </summary>
        void OnViewCreated(View view)
        {
            _uiOfflineView = view as UIOfflineView;
            InitOfflineView();
            RefreshOfflineView();
            PreOpenOfflineView();
            UIManager.ShowView(_uiOfflineView.Uuid);
        }

        void InitOfflineView()
        {
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiOfflineView.btn_close);
            // Close both claims and exits. Without a prior ad or diamond claim it grants the base
            // income. A positive amount adds cash; a negative one deducts the debt, or all current
            // cash if the player is short. Example: income -500 with 300 cash deducts 300, leaving
            // 0.
            _uiOfflineView.btn_close.onPointerClick += (_, _) =>
            {
                // 领取收益
                if (!_hasAward)
                {
                    var income = _offlineModel.GetOfflineIncome(_offlineTime, _inCome);
                    if (income > 0)
                    {
                        AudioT.PlayGeneralAudio(5, AudioChannel.Ui, 1);
                        BagController.AddItem(ItemChangeWay.Offline, 
                            BagController.GetCashSourceId(), income, EShowType.FlyIcon);
                    }
                    else if (income < 0)
                    {
                        if (BagController.IsEnough(BagController.GetCashSourceId(), Math.Abs(income)))
                        {
                            BagController.TryPurchase(ItemChangeWay.Offline,
                                BagController.GetCashSourceId(), Math.Abs(income));
                        }
                        else
                        {
                            BagController.TryPurchase(ItemChangeWay.Offline,
                                BagController.GetCashSourceId(), BagController.GetCashNum());
                        }
                    }
                    // 离线时间处理
                    GetOfflinePatients();
                    // 派发离线事件
                    SetOfflineTime();
                    // The analytics payload is a JSON object holding the reward enum as times and
                    // the player's onlineTime.
                    GameAnalytics.NewBusinessEvent("offline_get"
                        , $"{{\"times\":{(int)EnumDefine.EOfflineReward.普通领取},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");
                }
                // Exit runs whether or not a reward was granted here, so OnExited always sends the
                // close event and tears down.
                ControllerManager.ExitSystem(SystemEntry.OfflineViewController);
            };
            // 广告双倍金钱
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiOfflineView.btn_moneyAd);
            _uiOfflineView.btn_moneyAd.onPointerClick += (_, _) =>
            {
                // The doubled amount is fixed before the ad plays. Cash is granted only if the
                // callback reports true. The panel stays open for the award animation, and
                // _hasAward stops the close button from granting again.
                var offlineInCome = _offlineModel.GetOfflineIncome(_offlineTime, _inCome) * 2;
                NativeExtension.PlayRewardAd("1003", "离线收益双倍", callBack =>
                {
                    if (callBack)
                    {
                        AudioT.PlayGeneralAudio(5, AudioChannel.Ui, 1);
                        BagController.AddItem(ItemChangeWay.Offline, 
                            BagController.GetCashSourceId(), offlineInCome, EShowType.FlyIcon);
                        // 离线时间处理
                        GetOfflinePatients();
                        // 派发离线事件
                        SetOfflineTime();
                        GameAnalytics.NewBusinessEvent("offline_get"
                            , $"{{\"times\":{(int)EnumDefine.EOfflineReward.广告双倍},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");
                        DoGetAwardAnim((int)EnumDefine.EOfflineReward.广告双倍, offlineInCome);
                    }
                });
            };
            // 钻石三倍金钱
            var diamondCount = Table<tGlobal>.FindItemByID((uint)EnumDefine.GlobalKey.离线系统钻石三倍需求钻石数).intValue;
            // The diamond cost is read from the global table once, when the view is wired, and is
            // also shown on tx_value.
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiOfflineView.btn_diamondAd);
            _uiOfflineView.btn_diamondAd.onPointerClick += (_, _) =>
            {
                var offlineInCome = _offlineModel.GetOfflineIncome(_offlineTime, _inCome) * 3;
                // TryPurchase both checks and spends the diamonds. Only on success is triple
                // income granted; otherwise a shortage tip shows and nothing is saved.
                if (BagController.TryPurchase(ItemChangeWay.Offline, BagController.GetDiamondSourceId(), diamondCount))
                {
                    AudioT.PlayGeneralAudio(5, AudioChannel.Ui, 1);
                    BagController.AddItem(ItemChangeWay.Offline, 
                        BagController.GetCashSourceId(), offlineInCome, EShowType.FlyIcon); 
                    // 离线时间处理
                    GetOfflinePatients();
                    // 派发离线事件
                    SetOfflineTime();
                    GameAnalytics.NewBusinessEvent("offline_get" 
                         , $"{{\"times\":{(int)EnumDefine.EOfflineReward.钻石三倍},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");
                    DoGetAwardAnim((int)EnumDefine.EOfflineReward.钻石三倍, offlineInCome);
                }
                else
                {
                    Tips.ShowTips((uint)EnumDefine.ETipsID.钻石不足);
                }
            };
            _uiOfflineView.tx_value.text = diamondCount.ToString();
            // 清除负债
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiOfflineView.btn_clearAd);
            _uiOfflineView.btn_clearAd.onPointerClick += (_, _) =>
            {
                // Clearing debt grants and deducts no cash. After a successful ad it only
                // graduates patients, saves time and exits.
                NativeExtension.PlayRewardAd("1004", "离线负债清除", callBack =>
                {
                    if (callBack)
                    {
                        AudioT.PlayGeneralAudio(5, AudioChannel.Ui, 1);
                        GetOfflinePatients();
                        SetOfflineTime();
                        GameAnalytics.NewBusinessEvent("offline_get" 
                            , $"{{\"times\":{(int)EnumDefine.EOfflineReward.清除负债},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");
                        ControllerManager.ExitSystem(SystemEntry.OfflineViewController);
                    }
                });
            };
            _uiOfflineView.slider_money.value = 0;
            // Both bag events share NotifyRefreshCurrency, which tells them apart by type.
            // OnExited removes both registrations.
            EventEmitter.Register(typeof(BagItemNumChangeEvent), NotifyRefreshCurrency);
            EventEmitter.Register(typeof(BagItemUpdateEvent), NotifyRefreshCurrency);
        }

        /// <summary>
        /// Fills every panel readout from _offlineTime and _inCome, then starts the scrolling
        /// background, whose ticker also times the fallback entry tween.
        /// </summary>
        void RefreshOfflineView()
        {
            RefreshMoney();
            RefreshDiamond();
            RefreshIncome();
            RefreshInCome();
            RefreshAllRankPatients();
            RefreshOfflineTime();
            StartRollingBg();
        }
        
        void StartRollingBg()
        {
            // ??= keeps one ticker at a time. Each tick scrolls the background by 0.002 and adds
            // 0.02 to _stateTime, so the tween fires about 250 ticks after Init (5 / 0.02), unless
            // a view change already ran it.
            _bgTick ??= TimerMgr.StartTimeTick(0, null, _ =>
            {
                _uiOfflineView.raw_bg.BgRawImageUpdate(0.002f);
                _stateTime += 0.02f;
                if (_stateTime > 5 && !_hasShowedOfflinePanel)
                {
                    DoOpenOfflineViewTween();
                }
            }, null, int.MaxValue);
        }

        /// <summary>
        /// Cancels by TickId and nulls the field, so StartRollingBg can create a fresh ticker
        /// later.
        /// </summary>
        void StopRollingBg()
        {
            if (_bgTick != null)
            {
                TimerMgr.CancelTicker(_bgTick.TickId);
                _bgTick = null;
            }
        }
        
        void StartSignRolling()
        {
            _signBgTick ??= TimerMgr.StartTimeTick(0, null, _ =>
            {
                _uiSignView.raw_bg.BgRawImageUpdate(0.002f);
            }, null, int.MaxValue);
        }
        
        void StopSignRolling()
        {
            if (_signBgTick != null)
            {
                TimerMgr.CancelTicker(_signBgTick.TickId);
                _signBgTick = null;
            }
        }

        void RefreshInCome()
        {
            // A positive income offers ad-double and diamond-triple. Zero or negative shows only
            // the clear-debt button, with a different description text.
            if (_inCome > 0)
            {
                _uiOfflineView.tx_inComeDesc.text = LanguageUtility.ToWords(80002);
                _uiOfflineView.btn_moneyAd.gameObject.SetActivate(true);
                _uiOfflineView.btn_diamondAd.gameObject.SetActivate(true);
                _uiOfflineView.btn_clearAd.gameObject.SetActivate(false);
            }
            else
            {
                _uiOfflineView.tx_inComeDesc.text = LanguageUtility.ToWords(80003);
                _uiOfflineView.btn_moneyAd.gameObject.SetActivate(false);
                _uiOfflineView.btn_diamondAd.gameObject.SetActivate(false);
                _uiOfflineView.btn_clearAd.gameObject.SetActivate(true);
            }
            var income = _offlineModel.GetOfflineIncome(_offlineTime, _inCome);
            _uiOfflineView.tx_offlineMoney.text = tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, income);
        }
        
        void SliderMoneyValueChange(float value)
        {
            // For any positive value the target is value/(value*3), which is always one third; for
            // example 900 gives 900/2700. Zero or negative drains the slider to 0 over one second.
            if (value > 0)
            {
                _uiOfflineView.slider_money.DOValue(value/(value*3), 1).SetAutoKill();
            }
            else
            {
                _uiOfflineView.slider_money.DOValue(0, 1).SetAutoKill();
            }
        }

        void RefreshAllRankPatients()
        {
            // Weights the three rank counts with the values from global row 20401, so ratio needs
            // at least three entries. Example: counts 10, 4, 1 with weights 1, 2, 5 give 23, shown
            // as +23. The bar shows 23 plus the current count against the next scene's cure_need,
            // which is 0 when there is no next scene.
            var patients = _offlineModel.GetOfflineAllRankPatients(_offlineTime);
            var nextCureMax = tScene.NextScene(_sceneModel.CurSceneData.sceneId)?.cure_need ?? 0;
            var curNum = _sceneModel.GetScenePatientRecordForMat(_sceneModel.CurSceneData.sceneId).Item4;
            int[] ratio = Table<tGlobal>.FindItemByID(20401).intArrValue; // 怪人升级比例
            long totalPatient = patients.Item1 * ratio[0] + patients.Item2 * ratio[1] + patients.Item3 * ratio[2];
            _uiOfflineView.tx_offlinePatient.text = $"+{totalPatient}";
            _uiOfflineView.tx_nextPatient.text = $"<color=#85ff64>{totalPatient+curNum}</color>/{nextCureMax}";
            _uiOfflineView.slider_patients.value = (float)(totalPatient+curNum) / nextCureMax;
        }

        void RefreshOfflineTime()
        {
            // The cap is the scene's offline_time plus the manager bonus. Above it, the text and
            // fill turn red and both values are shown. Example: 7200 against a cap of 3600 shows
            // the max marker and sets the bar value to 2.
            var maxOfflineTime = _sceneModel.CurSceneCfg.offline_time
                                 + GamePlayer.GetModel<StaffModel>().GetManagerOffline(); 
            if (_offlineTime > maxOfflineTime)
            {
                _uiOfflineView.go_maxTime.SetActivate(true);
                _uiOfflineView.tx_offlineValue.color = GameKits.GetColor("#ff3535");
                _uiOfflineView.img_offlineTimeFill.color = GameKits.GetColor("#b92121");
                _uiOfflineView.tx_offlineValue.text 
                    = string.Format(LanguageUtility.ToWords(80010), 
                        $"{DisaplyString.ToFormatCustomTimeString(_offlineTime)}", $"{DisaplyString.ToFormatCustomTimeString(maxOfflineTime)}");
            }
            else
            {
                _uiOfflineView.go_maxTime.SetActivate(false);
                _uiOfflineView.tx_offlineValue.color = GameKits.GetColor("#84aaf7");
                _uiOfflineView.img_offlineTimeFill.color = GameKits.GetColor("#6b9aff");
                _uiOfflineView.tx_offlineValue.text 
                    = string.Format(LanguageUtility.ToWords(80011), 
                        $"{DisaplyString.ToFormatCustomTimeString(_offlineTime)}");
            }
            _uiOfflineView.tx_offlineMax.text = string.Format(LanguageUtility.ToWords(80009), 
                $"{DisaplyString.ToFormatCustomTimeString(maxOfflineTime)}");
            _uiOfflineView.slider_offlineTime.value = (float)_offlineTime / maxOfflineTime;
        }

        void RefreshMoney()
        {
            _uiOfflineView.tx_money.text = tAttribute.AttributeValueConverToString(Attributes.AddCash, 
                BagController.GetCashNum());
        }

        void RefreshDiamond()
        {
            _uiOfflineView.tx_diamond.text = BagController.GetDiamondNum().ToString();
        }
        
        void RefreshIncome()
        {
            _uiOfflineView.tx_income.text = tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, _inCome);
        }

        void NotifyRefreshCurrency(Event @event)
        {
            // Update events animate from preCount to the current amount; count-change events set
            // the text directly. Each type is tested separately with as, so only the branch
            // matching the event's type runs.
            BagItemUpdateEvent evt = @event as BagItemUpdateEvent;
            if (evt!=null)
            {
                if (evt.itemId == BagController.GetCashSourceId())
                {
                    DoMoneyAnim(evt.preCount);
                } 
                if (evt.itemId == BagController.GetDiamondSourceId())
                {
                    DoDiamondAnim(evt.preCount);
                } 
            }

            BagItemNumChangeEvent evt1 = @event as BagItemNumChangeEvent;
            if (evt1 != null)
            {
                if (evt1.Items.Key == BagController.GetCashSourceId())
                {
                    RefreshMoney();
                } 
                if (evt1.Items.Key == BagController.GetDiamondSourceId())
                {
                    RefreshDiamond();
                } 
            }
        }

        void DoMoneyAnim(long preValue)
        {
            // Shows the old amount at once, then tweens the captured preValue to the current cash
            // over one second. OnComplete writes the final figure from BagController again.
            _uiOfflineView.tx_money.text 
                = tAttribute.AttributeValueConverToString(Attributes.AddCash, preValue);;
            DOTween.To(() => preValue, x =>
            {
                preValue = x;
                _uiOfflineView.tx_money.text 
                    = tAttribute.AttributeValueConverToString(Attributes.AddCash, preValue);
            }, BagController.GetCashNum(), 1).OnComplete(RefreshMoney);
        }

        void DoDiamondAnim(long preValue)
        {
            // Same pattern as DoMoneyAnim, for the diamond count.
            _uiOfflineView.tx_diamond.text = preValue.ToString();
            DOTween.To(() => preValue, x =>
            {
                preValue = x;
                _uiOfflineView.tx_diamond.text = preValue.ToString();
            }, BagController.GetDiamondNum(), 1).OnComplete(RefreshDiamond);
        }
        
        // 领取奖励动效播放
        private void DoGetAwardAnim(float value, long income)
        {
            // value is the reward enum cast to float, so the slider target is that enum's numeric
            // value times one third. The buttons are hidden and _hasAward is set, so no further
            // claim is offered. The income text counts up from 0 to the granted amount over 0.6s.
            _hasAward = true;
            _uiOfflineView.btn_moneyAd.gameObject.SetActivate(false);
            _uiOfflineView.btn_diamondAd.gameObject.SetActivate(false);
            _uiOfflineView.btn_clearAd.gameObject.SetActivate(false);
            _uiOfflineView.slider_money.DOValue(value * (1f / 3), 0.6f).SetEase(Ease.OutQuad).SetAutoKill();
            DOTween.To(() => 0, x =>
            {
                _uiOfflineView.tx_offlineMoney.text =
                    tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, x);
            }, income, 0.6f).SetAutoKill();
        }

        void GetOfflinePatients()
        {
            // Builds a Low/Medium/High map with the counts cast to int, graduates them in the
            // current scene, emits PatientCheckDoneEvent, then saves _offlineTime in the offline
            // model. Every claim path calls this before SetOfflineTime.
            var patients = _offlineModel.GetOfflineAllRankPatients(_offlineTime);
            var newPatient = new Dictionary<ERankLevel, int>();
            newPatient.Add(ERankLevel.Low, (int)patients.Item1);
            newPatient.Add(ERankLevel.Medium, (int)patients.Item2);
            newPatient.Add(ERankLevel.High, (int)patients.Item3);
            _sceneModel.PatientBatchGraduate(_sceneModel.CurSceneData.sceneId, newPatient);
            EventEmitter.Emit(EventCollection.PatientCheckDoneEvent);
            _offlineModel.SaveOfflineTime(_offlineTime);
        }

        void SetOfflineTime()
        {
            // Passes the income model's UnMultipleTotalInCome to SaveCurSceneOfflineTime for the
            // current scene.
            _sceneModel.SaveCurSceneOfflineTime(_inComeModel.UnMultipleTotalInCome);
        }

        public override void OnExited()
        {
            // Teardown covers both views. The close event carries _offlineTime only when it is
            // positive, then zeroes it, so a second exit sends nothing. Offline saving is
            // re-enabled either way. Views are destroyed only if showing, and the sign red point
            // is recomputed from CanSignIn.
            base.OnExited();
            EventEmitter.Unregister(typeof(BagItemNumChangeEvent), NotifyRefreshCurrency);
            EventEmitter.Unregister(typeof(BagItemUpdateEvent), NotifyRefreshCurrency);
            EventEmitter.Unregister(typeof(SomeViewStatusChange), NotifyOpenOfflineViewDone);

            // 有离线时间的话派发关闭离线系统事件
            if (_offlineTime > 0)
            {
                EventCollection.CloseOfflineSystemEvent.offlineTime = _offlineTime;
                EventEmitter.Emit(EventCollection.CloseOfflineSystemEvent);
                _offlineTime = 0;
            }
            // 允许存离线
            _sceneModel.stopSavingOffline = false;
            
            if (_offlinePanelTweenSeq != null)
            {
                _offlinePanelTweenSeq.Kill(true);
                _offlinePanelTweenSeq = null;
            }

            if (_uiSignView != null && _uiSignView.IsShowed)
            {
                StopSignRolling();
                UIManager.DestroyUI(_uiSignView.Uuid);
                _uiSignView = null;
            }
            
            if (_uiOfflineView != null && _uiOfflineView.IsShowed)
            {
                StopRollingBg();
                UIManager.DestroyUI(_uiOfflineView.Uuid);
                _uiOfflineView = null;
            }
            EventCollection.SignRedPointEvent.count = _offlineModel.CanSignIn() ? 1 : 0;
            EventEmitter.Emit(EventCollection.SignRedPointEvent);
            // After this, a sign view opened without the offline event exits right after its
            // claim.
            _openType = (int)EnumDefine.OfflineSystemOpenType.Invalid;
        }

        /// <summary>
        /// Sign view, created on the first OpenSignInView and destroyed in OnExited when it is
        /// showing.
        /// </summary>
        UISignView             _uiSignView;
        /// <summary>
        /// InitSignItems appends one wrapper per award, and ClearSignItem kills their tweens and
        /// empties the list.
        /// </summary>
        List<SignItem>         _signItems  = new List<SignItem>(8);
        /// <summary>
        /// Sign table row for the model's group index. RefreshSignItems and GetSignAward index its
        /// awards by day.
        /// </summary>
        tSign                  _tSign;

        /// <summary>
        /// Reuses an existing sign view by rebuilding its slots and refreshing it; otherwise it has
        /// UIManager create one with OnSignViewCreated as the callback.
        /// </summary>
        void OpenSignInView()
        {
            if (_uiSignView != null)
            {
                InitSignItems();
                RefreshSignView();
                UIManager.ShowView(_uiSignView.Uuid);
                return;
            }

            UIManager.CreateView(eVIEW_ID.SIGN_VIEW, OnSignViewCreated);
        }

        /// <summary>
        /// Both the close button and btn_lang route to CheckSignClose, so either one claims a
        /// pending award before closing.
        /// </summary>
        void InitSignView()
        {
            InitSignItems();
            
            _uiSignView.btn_close.onPointerClick += (_, _) =>
            {
                CheckSignClose();
            };
            _uiSignView.btn_lang.onPointerClick += (_, _) =>
            {
                CheckSignClose();
            };
        }
        
        void InitSignItems()
        {
            // Day slot i maps to child i of tran_signItemRoot, so the root needs at least as many
            // children as the row has awards. Each slot's old click handlers are cleared before
            // CheckSignClose is attached, and a row with no awards yields no slots.
            int signGroupIndex = _offlineModel.GetSignGroupIndex();
            _tSign = Table<tSign>.At(signGroupIndex);
            var count = _tSign.awards?.Length ?? 0;
            for (int i = 0; i < count; i++)
            {
                GameObject go = _uiSignView.tran_signItemRoot.GetChild(i).gameObject;
                go.SetActivate(true);
                SignItem signItem = new SignItem(go);
                signItem.btn.ClearEvent();
                signItem.btn.onPointerClick += (_, _) =>
                {
                    CheckSignClose();
                };
                _signItems.Add(signItem);
            }
        }

        void RefreshSignItems()
        {
            // Slots 4 and 6 always show the item name. The others show a count, with cash
            // converted for display, except time-machine items, which show their name. The icon
            // comes from the first item of each slot's drop group.
            int signInTimes = _offlineModel.GetSignInTimes();
            for (int i = 0; i < _signItems.Count; i++)
            {
                SignItem signItem = _signItems[i];
                var itemId = tDropGroup.GetItemIdGroups(_tSign.awards[i])[0];
                tItem tItem = Table<tItem>.FindItemByID(itemId);
                if (i == 4 || i == 6)
                {
                    signItem.itemName.text = LanguageUtility.ToWords(tItem.name);
                }
                else
                {
                    var num = DropGroupHelper.GetFirstRewardInfoById(_tSign.awards[i]).itemCount;
                    switch (tItem.itemType)
                    {
                        case EnumDefine.ItemType.Currency:
                            if (tItem.id == BagController.GetCashSourceId())
                            {
                                signItem.itemName.text =
                                    $"x{tAttribute.GetAttributeCovertedUiValue(Attributes.AddCash, num)}";
                            }
                            else
                            {
                                signItem.itemName.text = $"x{num}";
                            }
                            break;
                        case EnumDefine.ItemType.TimeMachine:
                            signItem.itemName.text = LanguageUtility.ToWords(tItem.name);
                            break;
                        default:
                            signItem.itemName.text = $"x{num}";
                            break;
                    }
                }
               
                signItem.itemIcon.sprite = AtlasMgr.GetSprite(_uiSignView.ViewName, tItem.icon);
                signItem.itemIcon.SetNativeSize();
                // Only Managers items show the speech bubble and get the larger 0.8 icon scale;
                // the rest use 0.7.
                signItem.dialog.SetActivate(tItem.itemType == EnumDefine.ItemType.Managers);
                signItem.itemIcon.transform.localScale =
                    tItem.itemType == EnumDefine.ItemType.Managers ? new Vector3(0.8f, 0.8f, 1f) : new Vector3(0.7f, 0.7f, 1f);
                signItem.dialogText.text = LanguageUtility.ToWords(40999);
                signItem.doneObj.SetActive(i < signInTimes);
                // The day label is 1-based. With signInTimes 3, slots 0–2 are green and disabled,
                // slot 3 is yellow and clickable only if CanSignIn, and later slots are blue.
                signItem.name.text = string.Format(LanguageUtility.ToWords(41415), (i + 1));
                if (i < signInTimes)
                {
                    signItem.btn.enabled = false;
                    signItem.itemBg.sprite = AtlasMgr.GetSprite(_uiSignView.ViewName, "ui_sign_bg_green");
                    signItem.name.color = GameKits.GetColor("#3ebcfd");
                    signItem.itemName.color = GameKits.GetColor("#3e73e8");
                }
                else if (i == signInTimes && _offlineModel.CanSignIn())
                {
                    signItem.btn.enabled = true;
                    signItem.itemBg.sprite = AtlasMgr.GetSprite(_uiSignView.ViewName, "ui_sign_bg_yellow");
                    signItem.name.color = Color.white;
                    signItem.itemName.color = GameKits.GetColor("#ffe718");
                }
                else
                {
                    signItem.btn.enabled = false;
                    signItem.itemBg.sprite = AtlasMgr.GetSprite(_uiSignView.ViewName, "ui_sign_bg_bule");
                    signItem.name.color = Color.white;
                    signItem.itemName.color = GameKits.GetColor("#3e73e8");
                }
            }
        }

        void RefreshSignView()
        {
            // Also starts the sign background ticker, and greys btn_lang's image according to
            // CanSignIn.
            RefreshSignItems();
            StartSignRolling();
            _uiSignView.btn_lang.GetComponent<UnityEngine.UI.Image>().ToGrey(_offlineModel.CanSignIn());
        }

        void OnSignViewCreated(View view)
        {
            // First-creation path for the sign view: wires the buttons and slots, refreshes, then
            // shows it.
            _uiSignView = view as UISignView;
            InitSignView();
            RefreshSignView();
            UIManager.ShowView(_uiSignView.Uuid);
        }
        
        void CheckSignClose()
        {
            // With a claim pending, it claims the slot at index signInTimes, the next unclaimed
            // day. It exits at once only when no offline flow opened the view, leaving the next
            // step to CheckOffline otherwise. With nothing to claim, it exits. The slot list is
            // always cleared at the end.
            if (_offlineModel.CanSignIn())
            {
                var signInTimes = _offlineModel.GetSignInTimes();
                GetSignAward(signInTimes); 
                // 非离线流程打开的签到系统，签到后直接退出
                if (_openType == (int)EnumDefine.OfflineSystemOpenType.Invalid)
                {
                    ControllerManager.ExitSystem(SystemEntry.OfflineViewController); 
                }
                else
                {
                    RefreshSignItems(); 
                }
            }
            else
            {
                ControllerManager.ExitSystem(SystemEntry.OfflineViewController);
            }
            ClearSignItem();
        }

        void CheckOffline()
        {
            // Repeats NotifyOpenOfflineView's threshold checks on the stored
            // _entrySystemOfflineTime. Instead of emitting a close event it exits the system, and
            // OnExited sends the event only if _offlineTime is positive. When the panel is due, it
            // hides the sign view and opens the offline view in the same session.
            var minSignTime = Table<tGlobal>.FindItemByID((uint)EnumDefine.GlobalKey.离线系统离线时间需求).intValue;
            var offlineOneDayTime = Table<tGlobal>.FindItemByID((uint)EnumDefine.GlobalKey.离线签到离线需要时间1).intValue;
            var offlineSevenDayTime = Table<tGlobal>.FindItemByID((uint)EnumDefine.GlobalKey.离线签到离线需要时间2).intValue;

            if (_openType == (int)EnumDefine.OfflineSystemOpenType.登录时打开离线系统)
            {
                // 登录时离线打开
                if (_entrySystemOfflineTime < minSignTime)
                {
                    ControllerManager.ExitSystem(SystemEntry.OfflineViewController);
                    return;
                }
            
                // Example: an entry time of 5000 with a threshold of 600 leaves 4400.
                _offlineTime = _entrySystemOfflineTime - minSignTime;
                // 需要再次打开离线界面
                UIManager.HideView(_uiSignView.Uuid);
                OpenOfflineView();
            }
            else if (_openType == (int)EnumDefine.OfflineSystemOpenType.切出切入时打开离线系统)
            {
                // 切出切入前台离线打开
                HashSet<uint> runningGroupIDs;
                runningGroupIDs = GamePlayer.GetModel<GuideModel>().GuideData.runningGuideGroupIds;
                // 引导中要先关闭离线系统
                if (runningGroupIDs != null && runningGroupIDs.Count > 0)
                {
                    ControllerManager.ExitSystem(SystemEntry.OfflineViewController);
                    return;
                }
                // 页面进入切后台后要重置离线系统
                if (GamePlayer.GetModel<CommonModel>().BaseData.onlineTime < offlineOneDayTime)
                {
                    ControllerManager.ExitSystem(SystemEntry.OfflineViewController);
                    return;
                }
                // 离线时间不满足离线系统打开需求，发送无离线收益事件
                if (_entrySystemOfflineTime < offlineSevenDayTime)
                {
                    ControllerManager.ExitSystem(SystemEntry.OfflineViewController);
                    return;
                }
                // 离线系统没打开
                if (_uiOfflineView == null || !_uiOfflineView.IsShowed)
                {
                    _offlineTime = _entrySystemOfflineTime - offlineSevenDayTime;
                    // 需要再次打开离线界面
                    UIManager.HideView(_uiSignView.Uuid);
                    OpenOfflineView();
                    return;
                }
                // 其他打开离线系统退出签到
                ControllerManager.ExitSystem(SystemEntry.OfflineViewController);
            }
            else
            {
                // 其他打开离线系统退出签到
                ControllerManager.ExitSystem(SystemEntry.OfflineViewController);
            }
        }

        void GetSignAward(int index)
        {
            // The model records the sign-in before the reward is granted. The change way is parsed
            // case-insensitively from signInday plus the 1-based day; index 2 gives signInday3,
            // and a failed parse leaves the enum's default value.
            _offlineModel.SignIn();
            var dropGroup = _tSign.awards[index];
            var array = new uint[]{dropGroup};
            int signInTheDay = index + 1;
            ItemChangeWay way;
            Enum.TryParse<ItemChangeWay>($"signInday{signInTheDay}", true, out way);
            // 登录签到时签到界面上层会有离线界面
            if (_openType != (int)EnumDefine.OfflineSystemOpenType.Invalid)
            {
                // CheckOffline is registered with BagController before the drop group is granted.
                BagController.AddRewardAction(CheckOffline);
            }

            BagController.AddItemByDropGroupIds(array, way);
        }
        
        void ClearSignItem()
        {
            // Kills each slot's tweens before the list is emptied. The slot GameObjects themselves
            // are left as they are.
            foreach (var signItem in _signItems)
            {
                signItem.ClearTween();
            }
            _signItems.Clear();
        }
    }
}
