/*
 * Drives the game's main HUD: it builds the home view once, wires its buttons to open other
 * systems, and keeps currency, income, patients, the bus countdown, the riot and bonus timers,
 * ads, red dots and task prompts in step with game events. OnStartup caches the models and calls
 * OpenHomePage. That either creates the view asynchronously and initialises it, or reuses the
 * existing view; both paths register event handlers and attach OnUpdate to the global per-frame
 * update. OnUpdate runs a one-second tick, a game-time tick and per-frame ad and income ticks that
 * read the shared timer fields. OnExited undoes this in reverse: it unregisters handlers,
 * deactivates ad items, frees scene entities, cancels tip timers, detaches OnUpdate and hides the
 * view.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Peldatia.Game
{
    /// <summary>
    /// The view reference and the pooled UI items are kept after OnExited. If OnStartup runs again
    /// on the same instance, OpenHomePage takes its reuse branch and skips the one-time button and
    /// red-dot binding.
    /// </summary>
    public class HomePageController:Controller
    {
        private UIHomePageView _uiHomePageView;
        private HomePageModel _homePageModel;
        private TaskModel _taskModel;
        private SceneModel _sceneModel;
        private PrisonModel _prisonModel;
        private InComeModel _inComeModel;
        private AdModel _adModel;
        private GuideModel _guideModel;
        private ShopModel _shopModel;

        //计时器
        private float _1sTimer;
        /// <summary>
        /// Seconds left until the next bus. While the bus slider is visible it is recomputed from
        /// game time on each game-time pass, and a value of zero or less hides the slider.
        /// </summary>
        private long _busTimer;
        /// <summary>
        /// Span the current bus countdown started from. The slider shows the elapsed share
        /// (_busMaxTime - _busTimer) / _busMaxTime, so it starts at 0 and fills towards 1.
        /// </summary>
        private float _busMaxTime;
        /// <summary>
        /// Last sampled game time of day in seconds, feeding both the behavior clock text and the
        /// behavior progress slider.
        /// </summary>
        private long _gameTime;
        /// <summary>
        /// Riot countdown, loaded from global config 20201 when a riot starts and decreased by one
        /// on each one-second tick while the riot panel is visible.
        /// </summary>
        private float _riotTime;
        /// <summary>
        /// Accumulates frame time until it reaches GameTimerManager.TimeScale, which is when
        /// RefreshGameTime and RefreshBusComing run.
        /// </summary>
        private float _gameTimer;
        /// <summary>
        /// Its day value is compared with the current real time's day in RealTimeTick to gate the
        /// sign red-dot refresh.
        /// </summary>
        private long _lastRealTime;
        /// <summary>
        /// Handles for the delayed hide callbacks of the tips, kept so that Release can cancel any
        /// still pending when the controller exits.
        /// </summary>
        private TickInfoBase _noFoodTick;
        private TickInfoBase _noMedicineTick;
        private TickInfoBase _showNewsTick;
        private TickInfoBase _roomTipsTick;
        /// <summary>
        /// Game-life time at which the need-room tip last appeared. Release resets it to 0, so the
        /// throttle in NotifyNeedRoomEvent starts over on the next entry.
        /// </summary>
        private long _lastTimeRoomTips = 0;

        /// <summary>
        /// Becomes false once the no-food tip has shown. Only NotifyNoFoodTime sets it back, when a
        /// patient moves to an event whose state is not PrisonEat, so NoItemEvents in between show
        /// nothing.
        /// </summary>
        private bool _canFoodTipsShow = true;
        /// <summary>
        /// Same latch for the healing tip. It is re-armed by a patient behavior change to an event
        /// whose state is not PrisonTakeShower.
        /// </summary>
        private bool _canMedicineTipsShow = true;
        /// <summary>
        /// Bus-slider visibility remembered while the room info view covers the home page;
        /// NotifyRoomInfoViewStatusChange applies it when that view hides.
        /// </summary>
        private bool _cacheBusTipsShow;
        /// <summary>
        /// Per-transform CanvasGroup cache filled by GetCanvasGroup and cleared in Release, so each
        /// transform is looked up with GetComponent only once per session.
        /// </summary>
        private Dictionary<Transform, CanvasGroup> _canvasGroups = new Dictionary<Transform, CanvasGroup>();
        /// <summary>
        /// One AdItem per ad id, cloned from the go_adItem template the first time that ad is shown
        /// and afterwards only toggled through IsActive.
        /// </summary>
        private Dictionary<uint,AdItem> adItems = new Dictionary<uint, AdItem>();
        //收益提示框缓存
        private List<InComeItem> _incomeItems = new List<InComeItem>(4);
        //收益提示缓存
        private List<InComeItemCache> _incomeItemCache = new List<InComeItemCache>(4);
        /// <summary>
        /// Reception income prop, created hidden on first entry or on demand by
        /// ShowReceptionInCome; freed and set to null on exit.
        /// </summary>
        private EntityMoney _entityMoney;
        /// <summary>
        /// Director character entity, created lazily by ShowDirectorEffect and freed on exit.
        /// </summary>
        private EntityDirector _director;
        //广告层tick
        private float _adTick;
        //小怪测试面板
        private UIQQView _uiQQView;
        /// <summary>
        /// Attributes scanned by GetPatientAttributesLowCount against the prison model's low-value
        /// threshold.
        /// </summary>
        private List<Attributes> attributesList = new List<Attributes>();

        //加速模式
        private UISpeedUpView _uiSpeedUpView;
        /// <summary>
        /// Current speed-up multiplier. The speed-up button toggles it between 1 and 3, and it is
        /// applied to both game time and Unity's Time.timeScale.
        /// </summary>
        private int _speed;
        //任务提示界面
        private UITaskFinishView _finishTaskView;
        /// <summary>
        /// Id of the task shown in the finish view. RefreshView sets it to the head of
        /// waitingTasks, and ClickFinish completes that same id.
        /// </summary>
        private uint _curTaskId;
        /// <summary>
        /// Set before the finish view is created or shown and cleared only when ClickFinish empties
        /// the waiting list, so UpdateInTask cannot open the view a second time meanwhile.
        /// </summary>
        private bool _inFinishView;
        
        //任务提示框
        private UITaskTipsView _uiTaskTipsView;
        /// <summary>
        /// Pool of task tip items. GetTaskTipsItem hands out one that is not showing and clones a
        /// new one only when all are in use.
        /// </summary>
        private List<TaskTipsItem> _taskTipsItems = new List<TaskTipsItem>(4);


        /// <summary>
        /// Adds no persistent handlers of its own; home page events are registered on each entry in
        /// OpenHomePage instead.
        /// </summary>
        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
        }
        

        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);

            // Models are cached before OpenHomePage because both of its branches, including the
            // asynchronous view-creation callback, read them.
            _homePageModel = GamePlayer.GetModel<HomePageModel>();
            _taskModel = GamePlayer.GetModel<TaskModel>();
            _sceneModel = GamePlayer.GetModel<SceneModel>();
            _prisonModel = GamePlayer.GetModel<PrisonModel>();
            _inComeModel = GamePlayer.GetModel<InComeModel>();
            _adModel = GamePlayer.GetModel<AdModel>();
            _guideModel = GamePlayer.GetModel<GuideModel>();
            _shopModel = GamePlayer.GetModel<ShopModel>();
            GamePlayer.GetModel<ShopModel>().StartUpShop();
            OpenHomePage();
        }

        /// <summary>
        /// Called on every entry to the home page. UnregisterHomepageEvent removes exactly the same
        /// pairs on exit, so any handler added here needs a matching removal there to keep
        /// subscriptions paired across re-entries.
        /// </summary>
        private void RegisterHomepageEvent()
        {
            EventEmitter.Register(typeof(BagItemUpdateEvent),NotifyRefreshCurrency);
            EventEmitter.Register(typeof(BagItemNumChangeEvent),NotifyRefreshCurrency);
            EventEmitter.Register(typeof(EnergyChangeEvent),NotifyRefreshEnergy);
            EventEmitter.Register(typeof(HoursIncomeEvent),NotifyInCome);
            EventEmitter.Register(typeof(ShowInComeCacheEvent),NotifyShowInComeCache);
            EventEmitter.Register(typeof(InComeChangeEvent),NotifyRefreshInCome);
            EventEmitter.Register(typeof(StaffHireEvent),NotifyRefreshInCome);
            EventEmitter.Register(typeof(StaffFireEvent),NotifyRefreshInCome);

            EventEmitter.Register(typeof(PatientCheckDoneEvent),RefreshPatient);
            EventEmitter.Register(typeof(PrisonGraduateEvent),RefreshPatient);
            EventEmitter.Register(typeof(RoomStateChangeEvent),RefreshPatient);

            EventEmitter.Register(typeof(ShowBusTipsEvent),NotifyShowBusTips);
            // Both handlers receive every NoItemEvent; each filters the item type itself, Food for
            // the food tip and Temp for the healing tip.
            EventEmitter.Register(typeof(NoItemEvent),NotifyNoFoodEvent);
            EventEmitter.Register(typeof(NoItemEvent),NotifyNoMedicineEvent);
            
            EventEmitter.Register(typeof(RiotTypeChangeEvent),NotifyRiotStateChange);

            EventEmitter.Register(typeof(ShowSpeedUpViewEvent),NotifyShowSpeedUpView);

            EventEmitter.Register(typeof(ShowAdItemEvent),NotifySetAdItemActive);
            EventEmitter.Register(typeof(HideAdItemEvent),HideAdItem);
            // InComeChangeEvent is also handled by NotifyRefreshInCome above, so an income change
            // refreshes both the income text and the visible ad rewards.
            EventEmitter.Register(typeof(InComeChangeEvent),NotifyRefreshAdItems);
            EventEmitter.Register(typeof(GameTimeHourChangeEvent),NotifyRefreshAdItems);
            EventEmitter.Register(typeof(CallBusEvent),NotifyRefreshAdItems);
            EventEmitter.Register(typeof(RefreshAdItemEvent),NotifyRefreshAdItems);

            // GameTimeHourChangeEvent has three subscribers here: ad refresh, the sun/moon icon
            // and, further down, the need-room check.
            EventEmitter.Register(typeof(GameTimeHourChangeEvent),NotifyRefreshTimeIcon);

            EventEmitter.Register(typeof(HomepageStateChangeEvent),NotifyChangeHomePageState);
            EventEmitter.Register(typeof(BehaviorChangeEvent),NotifyNoFoodTime);
            EventEmitter.Register(typeof(BehaviorChangeEvent),NotifyNoMedicineTime);
            
            EventEmitter.Register(typeof(PrisonGraduateCountChangeEvent),NotifyShowQQBtn);
            
            //签到按钮展示
            EventEmitter.Register(typeof(TaskFinishEvent),NotifyShowSignBtn);
            //变更主界面下minigame状态
            EventEmitter.Register(typeof(SomeViewStatusChange),NotifyRoomInfoViewStatusChange);
            EventEmitter.Register(typeof(OpenDailyReportEvent),NotifyOpenDailyReport);
            //以下任务系统
            RegisterTaskEvent();
            //红点系统
            RegisterRedDotEvent();
            //警报器
            EventEmitter.Register(typeof(AlarmUpdateEvent),NotifyShowAlarmEvent);
            EventEmitter.Register(typeof(AlarmNoNurseEvent),NotifyNoNurseEvent);
            
            // The need-room tip is checked on every game hour and after a time skip;
            // NotifyNeedRoomEvent throttles it itself.
            EventEmitter.Register(typeof(GameTimeHourChangeEvent),NotifyNeedRoomEvent);
            EventEmitter.Register(typeof(SkipGameTimeEvent),NotifyNeedRoomEvent);

        }

        /// <summary>
        /// Mirror of RegisterHomepageEvent, called from OnExited. Each pair removed here must match
        /// one added there.
        /// </summary>
        private void UnregisterHomepageEvent()
        {
            EventEmitter.Unregister(typeof(BagItemUpdateEvent),NotifyRefreshCurrency);
            EventEmitter.Unregister(typeof(BagItemNumChangeEvent),NotifyRefreshCurrency);
            EventEmitter.Unregister(typeof(EnergyChangeEvent),NotifyRefreshEnergy);
            EventEmitter.Unregister(typeof(HoursIncomeEvent),NotifyInCome);
            EventEmitter.Unregister(typeof(ShowInComeCacheEvent),NotifyShowInComeCache);
            EventEmitter.Unregister(typeof(InComeChangeEvent),NotifyRefreshInCome);
            EventEmitter.Unregister(typeof(StaffHireEvent),NotifyRefreshInCome);
            EventEmitter.Unregister(typeof(StaffFireEvent),NotifyRefreshInCome);
            
            EventEmitter.Unregister(typeof(PatientCheckDoneEvent),RefreshPatient);
            EventEmitter.Unregister(typeof(PrisonGraduateEvent),RefreshPatient);
            EventEmitter.Unregister(typeof(RoomStateChangeEvent),RefreshPatient);

            EventEmitter.Unregister(typeof(ShowBusTipsEvent),NotifyShowBusTips);
            EventEmitter.Unregister(typeof(NoItemEvent),NotifyNoFoodEvent);
            EventEmitter.Unregister(typeof(NoItemEvent),NotifyNoMedicineEvent);
            
            EventEmitter.Unregister(typeof(RiotTypeChangeEvent),NotifyRiotStateChange);

            EventEmitter.Unregister(typeof(ShowSpeedUpViewEvent),NotifyShowSpeedUpView);


            EventEmitter.Unregister(typeof(ShowAdItemEvent),NotifySetAdItemActive);
            EventEmitter.Unregister(typeof(HideAdItemEvent),HideAdItem);
            EventEmitter.Unregister(typeof(InComeChangeEvent),NotifyRefreshAdItems);
            EventEmitter.Unregister(typeof(GameTimeHourChangeEvent),NotifyRefreshAdItems);
            EventEmitter.Unregister(typeof(CallBusEvent),NotifyRefreshAdItems);
            EventEmitter.Unregister(typeof(RefreshAdItemEvent),NotifyRefreshAdItems);

            EventEmitter.Unregister(typeof(GameTimeHourChangeEvent),NotifyRefreshTimeIcon);

            EventEmitter.Unregister(typeof(HomepageStateChangeEvent),NotifyChangeHomePageState);
            EventEmitter.Unregister(typeof(BehaviorChangeEvent),NotifyNoFoodTime);
            EventEmitter.Unregister(typeof(BehaviorChangeEvent),NotifyNoMedicineTime);
            
            EventEmitter.Unregister(typeof(PrisonGraduateCountChangeEvent),NotifyShowQQBtn);
            //签到按钮展示
            EventEmitter.Unregister(typeof(TaskFinishEvent),NotifyShowSignBtn);
            EventEmitter.Unregister(typeof(SomeViewStatusChange),NotifyRoomInfoViewStatusChange);
            EventEmitter.Unregister(typeof(OpenDailyReportEvent),NotifyOpenDailyReport);
            //以下任务系统
            UnregisterTaskEvent();
            //红点系统
            UnregisterRedDotEvent();
            //警报器
            EventEmitter.Unregister(typeof(AlarmUpdateEvent),NotifyShowAlarmEvent);
            EventEmitter.Unregister(typeof(AlarmNoNurseEvent),NotifyNoNurseEvent);
            
            EventEmitter.Unregister(typeof(GameTimeHourChangeEvent),NotifyNeedRoomEvent);
            EventEmitter.Unregister(typeof(SkipGameTimeEvent),NotifyNeedRoomEvent);
        }

        /// <summary>
        /// Task events: a status change both queues the finish view check and refreshes the main
        /// task button, and any hidden view re-triggers the finish check.
        /// </summary>
        private void RegisterTaskEvent()
        {
            EventEmitter.Register(typeof(TaskStatusChangeEvent),CheckFinishTask);
            EventEmitter.Register(typeof(SomeViewStatusChange),CloseOtherViews);
            EventEmitter.Register(typeof(TaskStatusChangeEvent),NotifyHomePageTaskUpdate);
            EventEmitter.Register(typeof(TaskFinishEvent),NotifyHomePageTaskUpdate);
            EventEmitter.Register(typeof(TaskChangeEvent),NotifyHomePageTaskUpdate);
            //任务提示框
            EventEmitter.Register(typeof(TaskAdd2WaitingListEvent),ShowTaskTips);
        }

        private void UnregisterTaskEvent()
        {
            EventEmitter.Unregister(typeof(TaskStatusChangeEvent),CheckFinishTask);
            EventEmitter.Unregister(typeof(SomeViewStatusChange),CloseOtherViews);
            EventEmitter.Unregister(typeof(TaskStatusChangeEvent),NotifyHomePageTaskUpdate);
            EventEmitter.Unregister(typeof(TaskFinishEvent),NotifyHomePageTaskUpdate);
            EventEmitter.Unregister(typeof(TaskChangeEvent),NotifyHomePageTaskUpdate);
            //任务提示框
            EventEmitter.Unregister(typeof(TaskAdd2WaitingListEvent),ShowTaskTips);
        }

        /// <summary>
        /// Staff hire and fire also refresh income through RegisterHomepageEvent; here they
        /// recompute the staff red dot.
        /// </summary>
        private void RegisterRedDotEvent()
        {
            EventEmitter.Register(typeof(StaffHireEvent),NotifyRefreshStaffRedPoint);
            EventEmitter.Register(typeof(StaffFireEvent),NotifyRefreshStaffRedPoint);
            EventEmitter.Register(typeof(NpcAttributeChangedEvent), NotifyRefreshPatientsRedPoint);
        }

        private void UnregisterRedDotEvent()
        {
            EventEmitter.Unregister(typeof(StaffHireEvent),NotifyRefreshStaffRedPoint);
            EventEmitter.Unregister(typeof(StaffFireEvent),NotifyRefreshStaffRedPoint);
            EventEmitter.Unregister(typeof(NpcAttributeChangedEvent), NotifyRefreshPatientsRedPoint);
        }

        /// <summary>
        /// 打开首页界面
        /// </summary>
        private void OpenHomePage()
        {
            // Reuse branch, taken when the view survives from an earlier entry. InitHomePage and
            // InitRedDot are skipped so button handlers and red-dot bindings are not added again;
            // RefreshRedDot only recomputes the staff and news dots.
            if (_uiHomePageView != null)
            {
                RegisterHomepageEvent();
                RefreshRedDot();
                RefreshHomePageTask();
                ShowHomePage();
                UIPatcherView.InitialProgressBar = 100;
                // OnUpdate is attached only once a view exists, because every tick method reads
                // it. OnExited detaches it again under the same non-null check.
                SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update += OnUpdate;
            }
            else
            {
                // First entry: the view is created asynchronously, so every step that touches the
                // view runs inside the callback, in this order.
                UIManager.CreateView(eVIEW_ID.HOMEPAGE_VIEW, view =>
                {
                    _uiHomePageView = view as UIHomePageView;
                    InitHomePage();
                    InitRedDot();
                    RefreshHomePageTask();
                    RegisterHomepageEvent();
                    ShowHomePage();
                    // Creates the reception income prop hidden; ShowReceptionInCome reveals it
                    // when income is ready.
                    InitReceptionInCome();
                    // SceneEnterEvent is emitted only on first creation, after the handlers are
                    // registered; the reuse branch does not emit it.
                    EventCollection.SceneEnterEvent.sceneId = _sceneModel.CurSceneData.sceneId;
                    EventEmitter.Emit(EventCollection.SceneEnterEvent);
                    UIPatcherView.InitialProgressBar = 100;
                    SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update += OnUpdate;
                });
            }
        }

        /// <summary>
        /// 初始化首页界面
        /// </summary>
        private void InitHomePage()
        {
            //GM测试按钮
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_gm);
            // GM button: plays the click sound and opens the GM system unless it is already open.
            _uiHomePageView.btn_gm.onPointerClick += (_,_) =>
            {
                AudioT.PlayGeneralAudio(4U);
                if (!ControllerManager.SystemIsOpened(SystemEntry.GMController))
                {
                    ControllerManager.OpenSystem(SystemEntry.GMController);
                }
            };
            
            // The GM button is kept only when the cloud parameter gm is set. In that case a
            // Reporter prefab is also instantiated from Resources and renamed @Reporter.
            if(!NativeMgr.Current.cloubParams.gm)
                _uiHomePageView.btn_gm.gameObject.SetActivate(false);
            else
            {
                var reporter = Object.Instantiate(Resources.Load("Reporter"));
                reporter.name = "@Reporter";
            }
            
            //生活习惯按钮
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_behavior);
            // System buttons share one pattern: play UI sound 4, then open the system only if
            // SystemIsOpened reports it closed, so repeated taps do not open it twice.
            _uiHomePageView.btn_behavior.onPointerClick += (_,_) =>
            {
                AudioT.PlayGeneralAudio(4U);
                if (!ControllerManager.SystemIsOpened(SystemEntry.TimeBehavior))
                {
                    ControllerManager.OpenSystem(SystemEntry.TimeBehavior);
                }
            };

            //员工按钮
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_staff);
            _uiHomePageView.btn_staff.onPointerClick += (_,_) =>
            {
                AudioT.PlayGeneralAudio(4U);
                if (!ControllerManager.SystemIsOpened(SystemEntry.StaffViewController))
                {
                    ControllerManager.OpenSystem(SystemEntry.StaffViewController);
                }
            };

            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_mainTask);
            // The main task banner plays no sound here; ClickHomePageTask decides whether the tap
            // jumps anywhere.
            _uiHomePageView.btn_mainTask.onPointerClick += (_, _) =>
            {
                ClickHomePageTask();
            };

            //任务按钮
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_task);
            _uiHomePageView.btn_task.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4U);
                if (!ControllerManager.SystemIsOpened(SystemEntry.TaskViewController))
                {
                    // The task red dot is cleared as the task list opens; InitHomePage sets it
                    // from the in-list task count.
                    _uiHomePageView.img_taskRd.enabled = false;
                    ControllerManager.OpenSystem(SystemEntry.TaskViewController);
                }
            };

            //数据展示按钮
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_inCome);
            _uiHomePageView.btn_inCome.onPointerClick += (_,_) =>
            {
                AudioT.PlayGeneralAudio(4U);
                if (!ControllerManager.SystemIsOpened(SystemEntry.StatisticController))
                {
                    ControllerManager.OpenSystem(SystemEntry.StatisticController);
                }
            };

            // The income icon and the income button open the same statistics system.
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_inComeIcon);
            _uiHomePageView.btn_inComeIcon.onPointerClick += (_,_) =>
            {
                AudioT.PlayGeneralAudio(4U);
                if (!ControllerManager.SystemIsOpened(SystemEntry.StatisticController))
                {
                    ControllerManager.OpenSystem(SystemEntry.StatisticController);
                }
            };

            //在押人按钮
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_patinets);
            _uiHomePageView.btn_patinets.onPointerClick += (_,_) =>
            {
                AudioT.PlayGeneralAudio(4U);
                if (!ControllerManager.SystemIsOpened(SystemEntry.PatientViewController))
                {
                    ControllerManager.OpenSystem(SystemEntry.PatientViewController);
                }
            };

            //跳转到发电机制
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_power);
            _uiHomePageView.btn_power.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4U);
                // Jumps by function name, passing the room type argument through as given. The
                // water button below makes the same call with a different value.
                SystemJump.JumpByFuncName("Jump2RoomByType", new object[] { 12 });
            };
            
            //跳转到水源机制
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_water);
            _uiHomePageView.btn_water.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4U);
                SystemJump.JumpByFuncName("Jump2RoomByType", new object[] { 11 });
            };
            
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_money);
            _uiHomePageView.btn_money.onPointerClick += (_,_) =>
            {
                AudioT.PlayGeneralAudio(4U);
                // Asks the ad model for the permanent money ad rather than opening a system.
                GamePlayer.GetModel<AdModel>().GetPermanentMoneyAd();
            };

            //商城界面
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_diamond);
            _uiHomePageView.btn_diamond.onPointerClick += (_,_) =>
            {
                AudioT.PlayGeneralAudio(4U);
                if (!ControllerManager.SystemIsOpened(SystemEntry.ShopController))
                {
                    // Opens the shop with the extra parameter 42200, unlike btn_shop below, which
                    // opens it without one.
                    ControllerManager.OpenSystem(SystemEntry.ShopController, 42200);
                }
            };

            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_patient);
            _uiHomePageView.btn_patient.onPointerClick += (_,_) =>
            {
                AudioT.PlayGeneralAudio(4U);
                // Goes through the ad model for the patient station ad instead of opening a
                // system.
                _adModel.GetPatientStationAd();

            };
            
            //设置界面按钮
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_setting);
            _uiHomePageView.btn_setting.onPointerClick += (_,_) =>
            {
                AudioT.PlayGeneralAudio(4U);
                if (!ControllerManager.SystemIsOpened(SystemEntry.SettingController))
                {
                    ControllerManager.OpenSystem(SystemEntry.SettingController);
                }
            };
            
            //商城界面
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_shop);
            _uiHomePageView.btn_shop.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4U);
                if (!ControllerManager.SystemIsOpened(SystemEntry.ShopController))
                {
                    ControllerManager.OpenSystem(SystemEntry.ShopController);
                }
            };
            
            //一键福利
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_ad);
            _uiHomePageView.btn_ad.onPointerClick += (_,_) =>
            {
                AudioT.PlayGeneralAudio(4U);
                if (!ControllerManager.SystemIsOpened(SystemEntry.DoubleTimeController))
                {
                    ControllerManager.OpenSystem(SystemEntry.DoubleTimeController);
                }
                // The analytics event is sent on every tap, even when the double-time system is
                // already open.
                GameAnalytics.NewBusinessEvent("show_button", "{\"view_reason\":\"双倍收益\"}");
            };
            // Background hit area that repeats btn_ad's action; unlike btn_ad, it is given no
            // scale/image animation.
            _uiHomePageView.btn_adBg.onPointerClick += (_,_) =>
            {
                AudioT.PlayGeneralAudio(4U);
                if (!ControllerManager.SystemIsOpened(SystemEntry.DoubleTimeController))
                {
                    ControllerManager.OpenSystem(SystemEntry.DoubleTimeController);
                }
                GameAnalytics.NewBusinessEvent("show_button", "{\"view_reason\":\"双倍收益\"}");
            };

            //地图页面
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_map);
            _uiHomePageView.btn_map.onPointerClick += (_,_) =>
            {
                AudioT.PlayGeneralAudio(4U);
                if (!ControllerManager.SystemIsOpened(SystemEntry.MapController))
                {
                    ControllerManager.OpenSystem(SystemEntry.MapController);
                }
            };
            
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_test);
            _uiHomePageView.btn_test.onPointerClick += (_,_) =>
            {
                AudioT.PlayGeneralAudio(4U);
                // Opens the test panel view, which OpenQQ creates on first use.
                OpenQQ();
            };
            
            //点击报纸按钮显示当日概览界面
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_newsTipsBg);
            _uiHomePageView.btn_newsTipsBg.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4U);
                if (!ControllerManager.SystemIsOpened(SystemEntry.DailyReportController))
                {
                    ControllerManager.OpenSystem(SystemEntry.DailyReportController);
                }
            };
            
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_sign);
            _uiHomePageView.btn_sign.onPointerClick += (_,_) =>
            {
                AudioT.PlayGeneralAudio(4U);
                if (!ControllerManager.SystemIsOpened(SystemEntry.OfflineViewController))
                {
                    ControllerManager.OpenSystem(SystemEntry.OfflineViewController);
                }
            };
            // Global config 21000 holds the task id whose completion reveals the sign button;
            // NotifyShowSignBtn handles that completion when it happens later.
            var signTaskId = Table<tGlobal>.FindItemByID(21000).intValue;
            _uiHomePageView.btn_sign.gameObject.SetActivate(_taskModel.IsFinishTask(signTaskId));
            
            //小怪测试按钮控制
            var specialPatientTaskId = Table<tGlobal>.FindItemByID(10004).intValue;
            // The test button needs a graduate count of at least global config 10004 and
            // GameSettingMain.showQQ. NotifyShowQQBtn can later turn it on but not off.
            _uiHomePageView.btn_test.gameObject.SetActivate(_prisonModel.CurPrisonsData.graduatePatientCount>=specialPatientTaskId && GameSettingMain.Instance.showQQ);
           
            // The task list is initialised before reading GetInListTaskCount, so the task red dot
            // reflects the freshly built list.
            _taskModel.InitTaskList();
            _uiHomePageView.img_taskRd.enabled = _taskModel.GetInListTaskCount() > 0;
            // Also creates the director entity on first entry, with clicking and its effect off.
            ShowDirectorEffect(false);
            _uiHomePageView.btn_alarm.gameObject.SetActivate(false);
            
            // Applies the current shared AlarmUpdateEvent directly, so the alarm count is set
            // before any new alarm event arrives.
            NotifyShowAlarmEvent(EventCollection.AlarmUpdateEvent);
        }

        

        /// <summary>
        /// 展示首页界面
        /// </summary>
        private void ShowHomePage()
        {
            // Refreshes the icon and numbers before the view is shown, so it does not appear with
            // stale values; the bus slider is restored afterwards.
            RefreshBehaviorIcon();
            RefreshHomepage();
            UIManager.ShowView(_uiHomePageView.Uuid);
            
            //初始化，当巴士提示框显示的时候缓存巴士提示框下下次巴士刷新时间
            CheckBusTipsByInit();
        }

        /// <summary>
        /// Per-frame hook from the global adaptor. Time.deltaTime is scaled by Time.timeScale, so
        /// at speed-up 3 the one-second block runs about every third of a real second.
        /// </summary>
        private void OnUpdate(MonoBehaviour mono)
        {
            //以秒为单位更新数值
            if (_1sTimer >= 1f)
            {
                // Work done roughly once per second: the finish view check, riot and bonus
                // countdowns, shop red dots and the half-hour sign check.
                UpdateInTask();
                RefreshRiotTime();
                RefreshDoubleTime();
                RefreshRiot3xTime();
                CheckShopRedPoint();
                RealTimeTick();
                // Resets to 0 instead of subtracting 1, dropping any overshoot; for example, 1.02
                // accumulated becomes 0.
                _1sTimer = 0;
            }
            else
            {
                _1sTimer += Time.deltaTime;
            }
            
            // Game-time refreshes run when the accumulated frame time reaches
            // GameTimerManager.TimeScale.
            if (_gameTimer >= GameTimerManager.Instance.TimeScale)
            {
                RefreshGameTime();
                RefreshBusComing();
            }
            else
            {
                _gameTimer += Time.deltaTime;
            }
            
            // Income and ad ticks take the raw frame delta every frame; their own timers live in
            // the models.
            ReceptionInComeTick(Time.deltaTime);
            HomePageAdTick(Time.deltaTime);
        }

        /// <summary>
        /// 刷新游戏内展示时间
        /// </summary>
        private void RefreshGameTime()
        {
            // Guard for updates that arrive before the asynchronous view creation finishes.
            if(_uiHomePageView == null )
                return;
            
            _homePageModel.CheckCurrTimeBehavior();
            _gameTime = GameTimerManager.Instance.GetGameTimeInSeconds();
            _uiHomePageView.tx_behaviorTime.text = _gameTime.FormatNumHM();
            // The current behavior's time range is read in the same seconds as _gameTime. For
            // example, with min 28800, max 43200 and game time 36000, the slider is
            // (36000-28800)/(43200-28800) = 0.5.
            var minTime = (float)_homePageModel.currTimeBehavior.time[0];
            var maxTime = (float)_homePageModel.currTimeBehavior.time[1];
            var cacheSliderValue =  _uiHomePageView.slider_behaviorBg.value;
            var sliderValue = (_gameTime - minTime) / (maxTime - minTime);
            _uiHomePageView.slider_behaviorBg.value = sliderValue;
            // A fraction lower than the previous one is taken as the start of a new behavior
            // period, so the icon is reloaded only then instead of every pass.
            if (cacheSliderValue > sliderValue)
            {
                RefreshBehaviorIcon();
            }
        }
        
        /// <summary>
        /// 刷新图标
        /// </summary>
        private void RefreshBehaviorIcon()
        {
            // Re-evaluates the current behavior first, so the sprite name comes from the behavior
            // that matches the present game time.
            _homePageModel.CheckCurrTimeBehavior();
            var currentBehavior = _homePageModel.currTimeBehavior;
            _uiHomePageView.img_behaviorIcon.SetSprite(AtlasMgr.GetSprite(_uiHomePageView.ViewName,currentBehavior.icon));
        }

        /// <summary>
        /// 刷新首页数字
        /// </summary>
        private void RefreshHomepage()
        {
            RefreshMoney();
            RefreshDiamond();
            RefreshPower();
            RefreshWater();
            RefreshIncome();
            RefreshPatient();
            // Time spans whose integer value is at most 2 get the sun icon and later ones the
            // moon; NotifyRefreshTimeIcon repeats this rule on each game hour.
            var isSun = (int)GameTimerManager.Instance.GetCurrentTimeSpan() <= 2;
            _uiHomePageView.img_gameTimeIcon.sprite = AtlasMgr.GetSprite(_uiHomePageView.ViewName, isSun? "ui_mian_icon_sun" : "ui_mian_icon_moon");
            // The alarm button is hidden here and reappears on the next AlarmUpdateEvent with a
            // positive count.
            _uiHomePageView.btn_alarm.gameObject.SetActivate(false);
        }

        /// <summary>
        /// 刷新现金
        /// </summary>
        private void RefreshMoney()
        {
            //剩余钱小于10000显示XXXX，大于10W显示万为单位,大约1亿显示1亿或者以上
            _uiHomePageView.tx_money.text = tAttribute.AttributeValueConverToString(Attributes.AddCash,BagController.GetCashNum());
        }
        
        /// <summary>
        /// 刷新钻石
        /// </summary>
        private void RefreshDiamond()
        {
            // Diamonds are shown as a plain integer, while cash goes through the attribute
            // formatter.
            _uiHomePageView.tx_diamond.text = BagController.GetDiamondNum().ToString();
        }

        /// <summary>
        /// 刷新供电
        /// </summary>
        private void RefreshPower()
        {
            _uiHomePageView.tx_power.text = _sceneModel.LeftPower.ToString();
        }

        /// <summary>
        /// 刷新供水
        /// </summary>
        private void RefreshWater()
        {
            _uiHomePageView.tx_water.text = _sceneModel.LeftWater.ToString();
        }
        
        /// <summary>
        /// 刷新总体收益
        /// </summary>
        private void RefreshIncome()
        {
            //剩余钱小于10000显示XXXX，大于10W显示万为单位,大约1亿显示1亿或者以上
            _uiHomePageView.tx_income.text = tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash,_inComeModel.TotalInCome);
            // Multiplier badges: double shows for a multiple of 2 and triple for 3; any other
            // multiple hides both.
            _uiHomePageView.go_double.SetActivate(_inComeModel.CurrentIncomeMultiple==2);
            _uiHomePageView.go_triple.SetActivate(_inComeModel.CurrentIncomeMultiple==3);
        }

        

        /// <summary>
        /// 刷新单次巴士进站
        /// </summary>
        private void RefreshBusComing()
        {
            // Skipped while the view is missing or hidden, so the countdown does not advance on
            // screen then; it is recomputed from game time when updates resume.
            if(_uiHomePageView ==null || !_uiHomePageView.IsShowed)
                return;
            if (_uiHomePageView.slider_busTipsBg.gameObject.activeSelf)
            {
                // Uses the timer from the previous pass before recomputing it; with max 14400 and
                // 3600 left, the slider reads 0.75.
                _uiHomePageView.slider_busTipsBg.value = (_busMaxTime - _busTimer) / _busMaxTime;
                if (_busTimer > 0)
                {
                    // Example: NextCarHour 2 gives 7200. At 23:00 (82800) with a 14400 span, 7200
                    // + 86400 - 82800 = 10800 ≤ 14400, so the target becomes 93600 and 10800
                    // seconds remain.
                    long nextCarTime = _prisonModel.NextCarHour * 60 * 60;
                    var nowTime = GameTimerManager.Instance.GetGameTimeInSeconds();
                    // A countdown started after today's bus hour targets the same hour tomorrow.
                    if (nextCarTime < nowTime && nextCarTime + 24 * 60 * 60 - nowTime <= _busMaxTime)
                    {
                        nextCarTime += 24 * 60 * 60;
                    }
                    _busTimer = nextCarTime - nowTime;
                }
                else
                {
                    // Once the countdown reaches zero the slider hides, and it stays hidden until
                    // a ShowBusTipsEvent or CheckBusTipsByInit turns it on again.
                    _busTimer = 0;
                    _uiHomePageView.slider_busTipsBg.gameObject.SetActivate(false);
                }
            }
        }

        /// <summary>
        /// 计算巴士倒计时
        /// </summary>
        private void CalculateBusTimer()
        {
            // Both timer and span start at the same remaining time, so the slider begins empty.
            // Example: bus hour 8 (28800) at 10:00 (36000) has passed, so the target is tomorrow
            // at 115200 and 79200 seconds remain.
            var nextCarTime = _prisonModel.NextCarHour * 60 * 60;
            if (nextCarTime < GameTimerManager.Instance.GetGameTimeInSeconds())
            {
                var nextBus = nextCarTime + 24 * 60 * 60;
                _busTimer =  nextBus- GameTimerManager.Instance.GetGameTimeInSeconds();
                _busMaxTime = nextBus - GameTimerManager.Instance.GetGameTimeInSeconds();
            }
            else
            {
                _busTimer = nextCarTime - GameTimerManager.Instance.GetGameTimeInSeconds(); 
                _busMaxTime = nextCarTime - GameTimerManager.Instance.GetGameTimeInSeconds(); 
            }
        }

        private void CheckBusTipsByInit()
        {
            // When the model says bus tips are showing, the countdown restarts from full and the
            // slider is shown, because the slider state is not kept across view hides.
            if(_prisonModel.showingBusTips)
            {
                CalculateBusTimer();
                _uiHomePageView.slider_busTipsBg.gameObject.SetActivate(true);
            }
        }

        /// <summary>
        /// 刷新在押
        /// </summary>
        /// <param name="event"></param>
        private void RefreshPatient(Event @event = null)
        {
            // Shows occupied/total beds, for example 12/20, and the graduation count from the
            // fourth item of the scene's patient record.
            var staircase = _prisonModel.GetTotalPrisonCount();        
            _uiHomePageView.tx_patient.text = string.Format("{0}/{1}", staircase, _sceneModel.GetBedCount());
            _uiHomePageView.tx_graduation.text = _sceneModel.GetScenePatientRecordForMat(_sceneModel.CurSceneCfg.id).Item4.ToString();
        }

        /// <summary>
        /// 刷新暴动倒计时
        /// </summary>
        private void RefreshRiotTime()
        {
            // The countdown only advances while the view is shown and the controller is not
            // paused, so time spent elsewhere is not subtracted.
            if (_uiHomePageView == null||!_uiHomePageView.IsShowed||IsPause)
                return;
            if (_uiHomePageView.go_riotTimeTipBg.activeSelf)
            {
                // One decrement per one-second tick; the text floors the value and formats it as
                // minutes.
                _riotTime--;
                _uiHomePageView.tx_riotTime.text = ((long)Mathf.FloorToInt(_riotTime)).FormatNumM();
            }
        }
        
        /// <summary>
        /// 刷新双倍时长
        /// </summary>
        private void RefreshDoubleTime()
        {
            // While the model still holds double time, the remaining time from GetDoubleIncomeTime
            // is shown.
            if (_inComeModel.leftDoubleTime > 0)
            {
                _uiHomePageView.tx_doubleTime.text = _inComeModel.GetDoubleIncomeTime().FormatNumM();
                _uiHomePageView.tx_doubleTime.gameObject.SetActivate(true);
            }

            // On expiry the income is rechecked before leftDoubleTime is zeroed and the label
            // hidden; zeroing stops this block from running again next second.
            if (_inComeModel.leftDoubleTime > 0 && _inComeModel.GetDoubleIncomeTime() <= 0)
            {
                _inComeModel.CheckIncomeChange();
                _inComeModel.leftDoubleTime = 0;
                _uiHomePageView.tx_doubleTime.gameObject.SetActivate(false);
            }
        }
        
        /// <summary>
        /// 刷新3倍时间
        /// </summary>
        private void RefreshRiot3xTime()
        {
            // The panel's active state doubles as a flag: CheckIncomeChange runs only on the first
            // tick after the triple time ends, while the panel is still visible.
            if ( _inComeModel.GetRiot3xIncomeTime()> 0)
            {
                _uiHomePageView.tx_riot3xTime.text = _inComeModel.GetRiot3xIncomeTime().FormatNumM();
                _uiHomePageView.go_riot3xTipBg.gameObject.SetActivate(true);
            } 
            else if (_uiHomePageView.go_riot3xTipBg.activeSelf)
            {
                _inComeModel.CheckIncomeChange();
                _uiHomePageView.go_riot3xTipBg.gameObject.SetActivate(false);
            }
        }

        /// <summary>
        /// 刷新首页显示状态
        /// </summary>
        /// <param name="state"></param>
        private void RefreshHomePageShowState(HomePageState state)
        {
            // States only change CanvasGroup alpha; objects stay active. HideChild zeroes every
            // child of a section so that selected children can then be raised back to 1 on their
            // own.
            var topCanvasGroup = GetCanvasGroup(_uiHomePageView.go_top.transform);
            var midCanvasGroup = GetCanvasGroup(_uiHomePageView.go_mid.transform);
            var bottomCanvasGroup = GetCanvasGroup(_uiHomePageView.go_bottom.transform);
            switch (state)
            {
                case HomePageState.ShowAll:
                    topCanvasGroup.alpha = 1;
                    midCanvasGroup.alpha = 1;
                    bottomCanvasGroup.alpha = 1;
                    ShowChild(_uiHomePageView.go_top.transform);
                    ShowChild(_uiHomePageView.go_mid.transform);
                    ShowChild(_uiHomePageView.go_bottom.transform);
                    break;
                // HideAll leaves the children's alphas as they were; later ShowAll states restore
                // them through ShowChild.
                case HomePageState.HideAll:
                    topCanvasGroup.alpha = 0;
                    midCanvasGroup.alpha = 0;
                    bottomCanvasGroup.alpha = 0;
                    break;
                case HomePageState.ShowInCome:
                    topCanvasGroup.alpha = 1;
                    // The top bar stays visible but all its children are hidden, then only the
                    // money panel is raised back to full alpha.
                    HideChild(_uiHomePageView.go_top.transform);
                    GetCanvasGroup(_uiHomePageView.go_moneyBg.transform).alpha = 1;
                    midCanvasGroup.alpha = 0;
                    bottomCanvasGroup.alpha = 0;
                    break;
                case HomePageState.ShowInComeBottom:
                    topCanvasGroup.alpha = 1;
                    HideChild(_uiHomePageView.go_top.transform);
                    GetCanvasGroup(_uiHomePageView.go_moneyBg.transform).alpha = 1;
                    midCanvasGroup.alpha = 0;
                    bottomCanvasGroup.alpha = 1;
                    ShowChild(_uiHomePageView.go_bottom.transform);
                    break;
                case HomePageState.ShowInComeTimerBottom:
                    topCanvasGroup.alpha = 1;
                    HideChild(_uiHomePageView.go_top.transform);
                    GetCanvasGroup(_uiHomePageView.go_moneyBg.transform).alpha = 1;
                    GetCanvasGroup(_uiHomePageView.slider_behaviorBg.transform).alpha = 1;
                    midCanvasGroup.alpha = 0;
                    bottomCanvasGroup.alpha = 1;
                    ShowChild(_uiHomePageView.go_bottom.transform);
                    break;
                case HomePageState.ShowInComeTimerBottomTask:
                    topCanvasGroup.alpha = 1;
                    HideChild(_uiHomePageView.go_top.transform);
                    GetCanvasGroup(_uiHomePageView.go_moneyBg.transform).alpha = 1;
                    GetCanvasGroup(_uiHomePageView.slider_behaviorBg.transform).alpha = 1;
                    midCanvasGroup.alpha = 1;
                    HideChild(_uiHomePageView.go_mid.transform);
                    GetCanvasGroup(_uiHomePageView.btn_mainTask.transform).alpha = 1;
                    bottomCanvasGroup.alpha = 1;
                    ShowChild(_uiHomePageView.go_bottom.transform);
                    break;
                case HomePageState.ShowInComeTimerPowerWater:
                    topCanvasGroup.alpha = 1;
                    HideChild(_uiHomePageView.go_top.transform);
                    GetCanvasGroup(_uiHomePageView.go_moneyBg.transform).alpha = 1;
                    GetCanvasGroup(_uiHomePageView.slider_behaviorBg.transform).alpha = 1;
                    GetCanvasGroup(_uiHomePageView.go_powerWaterBg.transform).alpha = 1;
                    midCanvasGroup.alpha = 0;
                    bottomCanvasGroup.alpha = 0;
                    break;
                case HomePageState.ShowInComeTimerPowerWaterBottomTask:
                    topCanvasGroup.alpha = 1;
                    HideChild(_uiHomePageView.go_top.transform);
                    GetCanvasGroup(_uiHomePageView.go_moneyBg.transform).alpha = 1;
                    GetCanvasGroup(_uiHomePageView.slider_behaviorBg.transform).alpha = 1;
                    GetCanvasGroup(_uiHomePageView.go_powerWaterBg.transform).alpha = 1;
                    midCanvasGroup.alpha = 1;
                    HideChild(_uiHomePageView.go_mid.transform);
                    GetCanvasGroup(_uiHomePageView.btn_mainTask.transform).alpha = 1;
                    bottomCanvasGroup.alpha = 1;
                    ShowChild(_uiHomePageView.go_bottom.transform);
                    break;
                case HomePageState.HideTopBtnAndAdAndAlarm:
                    topCanvasGroup.alpha = 1;
                    midCanvasGroup.alpha = 1;
                    bottomCanvasGroup.alpha = 1;
                    ShowChild(_uiHomePageView.go_top.transform);
                    // These three fade out over 0.2 seconds with DOTween instead of switching off
                    // at once; the rest of the page is fully shown.
                    GetCanvasGroup(_uiHomePageView.go_topBtn.transform).DOFade(0, 0.2f).SetAutoKill();
                    GetCanvasGroup(_uiHomePageView.tran_adList.transform).DOFade(0, 0.2f).SetAutoKill();
                    ShowChild(_uiHomePageView.go_mid.transform);
                    GetCanvasGroup(_uiHomePageView.btn_alarm.transform).DOFade(0, 0.2f).SetAutoKill();
                    ShowChild(_uiHomePageView.go_bottom.transform);
                    break;
                case HomePageState.HideMidAndBottom:
                    topCanvasGroup.alpha = 1;
                    midCanvasGroup.alpha = 0;
                    bottomCanvasGroup.alpha = 0;
                    ShowChild(_uiHomePageView.go_top.transform);
                    break;
            }
        }

        private CanvasGroup GetCanvasGroup(Transform parent)
        {
            // The result is cached per transform even when no CanvasGroup is found, so the error
            // is logged only on the first lookup.
            if (_canvasGroups.ContainsKey(parent))
            {
                return _canvasGroups[parent];
            }
            var canvasGroup = parent.GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                ULogger.Error(0, $"Canvas group not found for parent {parent.name}");
            }
            _canvasGroups.Add(parent,canvasGroup);
            return canvasGroup;
        }

        private void HideChild(Transform parent)
        {
            // Works on direct children only; deeper descendants keep their own CanvasGroup alpha.
            for (int i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                GetCanvasGroup(child).alpha = 0;
            }
        }

        private void ShowChild(Transform parent)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                GetCanvasGroup(child).alpha = 1;
            }
        }

        /// <summary>
        /// 整点和半点检查签到红点
        /// </summary>
        private void RealTimeTick()
        {
            // Checks the sign red dot at real-time minute 0 or 30, second 0, and only when the
            // stored day is earlier than today's.
            long nowSeconds = DateTimeExtensions.NowSeconds();
            if (nowSeconds.Minute() == 0 || nowSeconds.Minute() == 30)
            {
                if (nowSeconds.Second() == 0 && _lastRealTime.Day() < nowSeconds.Day())
                {
                    //小红点
                    RefreshSignRedDot();
                }
            }
        }

        private void NotifyRefreshCurrency(Event @event)
        {
            // An update event carries the previous count, so cash and diamonds animate from the
            // old value instead of jumping.
            if (@event is BagItemUpdateEvent evt1)
            {
                if (evt1.itemId == BagController.GetCashSourceId())
                {
                    DoMoneyAnim(evt1.preCount);
                }

                if (evt1.itemId == BagController.GetDiamondSourceId())
                {
                    DoDiamondAnim(evt1.preCount);
                }
            }
            
            // Count-change events refresh the text immediately with no animation.
            if (@event is BagItemNumChangeEvent evt2)
            {
                if (evt2.Items.Key == BagController.GetCashSourceId())
                {
                    RefreshMoney();
                }

                if (evt2.Items.Key == BagController.GetDiamondSourceId())
                {
                    RefreshDiamond();
                }
            }
        }

        /// <summary>
        /// 钱金钱动画
        /// </summary>
        /// <param name="preValue"></param>
        private void DoMoneyAnim(long preValue)
        {
            // Shows the old value at once, then DOTween moves a local copy towards the current
            // cash over 1 second and rewrites the text on each step; OnComplete writes the exact
            // final value.
            _uiHomePageView.tx_money.text = tAttribute.AttributeValueConverToString(Attributes.AddCash,preValue);
            DOTween.To(()=> preValue, x=>
            {
                preValue = x;
                _uiHomePageView.tx_money.text = tAttribute.AttributeValueConverToString(Attributes.AddCash,preValue);
            }, BagController.GetCashNum(), 1).OnComplete(RefreshMoney);
        }
        
        /// <summary>
        /// 钻石金钱动画
        /// </summary>
        /// <param name="preValue"></param>
        private void DoDiamondAnim(long preValue)
        {
            // Same one-second count-up as the money animation, but with plain integer text.
            _uiHomePageView.tx_diamond.text = preValue.ToString();
            DOTween.To(()=> preValue, x=>
            {
                preValue = x;
                _uiHomePageView.tx_diamond.text = preValue.ToString();
            }, BagController.GetDiamondNum(), 1).OnComplete(RefreshDiamond);
        }

        private void NotifyRefreshEnergy(Event @event)
        {
            RefreshPower();
            RefreshWater();
        }
        
        private void NotifyRefreshInCome(Event @event)
        {
            RefreshIncome();
        }

        private void NotifyShowBusTips(Event @event)
        {
            if (@event is ShowBusTipsEvent evt)
            {
                // Showing restarts the countdown from full; hiding leaves the timer as it is.
                if (evt.isShow)
                {
                    CalculateBusTimer();
                }
                // While the room info view is up, the requested state is only remembered;
                // NotifyRoomInfoViewStatusChange applies it when that view hides.
                View view = UIManager.GetView(eVIEW_ID.ROOM_INFO_VIEW);
                if (view != null && view.IsShowed)
                {
                    _cacheBusTipsShow = evt.isShow;
                }
                else
                {
                    _uiHomePageView.slider_busTipsBg.gameObject.SetActivate(evt.isShow);
                }
            }
        }
        
        private void NotifyRoomInfoViewStatusChange(Event @event)
        {
            if(!(@event is SomeViewStatusChange evt))
                return;
            if(evt.ViewId != eVIEW_ID.ROOM_INFO_VIEW)
                return;
            // On show, the current slider state is saved and the slider hidden; on hide, the saved
            // state is restored, including any change cached by NotifyShowBusTips meanwhile.
            if (evt.status == SomeViewStatusChange.Status.Showed)
            {
                _cacheBusTipsShow = _uiHomePageView.slider_busTipsBg.gameObject.activeSelf;
                _uiHomePageView.slider_busTipsBg.gameObject.SetActivate(false);
            }

            if (evt.status == SomeViewStatusChange.Status.Hided)
            {
                _uiHomePageView.slider_busTipsBg.gameObject.SetActivate(_cacheBusTipsShow);
            }
        }

        /// <summary>
        /// 事件：没有食物
        /// </summary>
        /// <param name="event"></param>
        private void NotifyNoFoodEvent(Event @event)
        {
            if (@event is NoItemEvent evt)
            {
                // Shows the tip only for Food and only while the latch is open, reports analytics
                // with online time, and schedules a hide after a timer of 8.
                if (_canFoodTipsShow && evt.itemType == EnumDefine.ItemType.Food)
                {
                    _uiHomePageView.go_foodTipsBg.SetActivate(true);
                    GameAnalytics.NewBusinessEvent("noFood",$"{{\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");
                    _noFoodTick = TimerMgr.StartTimeTick(8, x =>
                    {
                        _uiHomePageView.go_foodTipsBg.SetActivate(false);
                    });
                    _canFoodTipsShow = false;
                }
            }
        }
        
        private void NotifyNoFoodTime(Event @event)
        {
            if (@event is BehaviorChangeEvent evt)
            {
                // Re-arms the food tip when a patient's new event is not PrisonEat, so the next
                // shortage during a later meal can show it again.
                if (evt.npc == eCharacterType.Patient
                    &&!_canFoodTipsShow 
                    && Table<tEvent>.FindItemByID(evt.now.events).eState != eState.PrisonEat)
                {
                    _canFoodTipsShow = true;
                }
            }
        }

        /// <summary>
        /// 事件：没有药品
        /// </summary>
        /// <param name="event"></param>
        private void NotifyNoMedicineEvent(Event @event)
        {
            if (@event is NoItemEvent evt)
            {
                // Item type Temp drives the healing tip, which hides after a timer of 3 and uses
                // its own latch.
                if (_canMedicineTipsShow && evt.itemType == EnumDefine.ItemType.Temp)
                {
                    _uiHomePageView.go_healingTipsBg.SetActivate(true);
                    _noMedicineTick = TimerMgr.StartTimeTick(3, x =>
                    {
                        _uiHomePageView.go_healingTipsBg.SetActivate(false);
                    });
                    _canMedicineTipsShow = false;
                }
            }
        }
        
        private void NotifyNoMedicineTime(Event @event)
        {
            if (@event is BehaviorChangeEvent evt)
            {
                // Re-arms the healing tip when a patient's new event is not PrisonTakeShower.
                if (evt.npc == eCharacterType.Patient
                    &&!_canMedicineTipsShow 
                    && Table<tEvent>.FindItemByID(evt.now.events).eState != eState.PrisonTakeShower)
                {
                    _canMedicineTipsShow = true;
                }
            }
        }
        
        /// <summary>
        /// 事件：没有护士
        /// </summary>
        /// <param name="event"></param>
        private void NotifyNoNurseEvent(Event @event)
        {
            // The activeSelf check keeps a second alarm from restarting the hide timer while the
            // nurse tip is already up.
            if (!_uiHomePageView.go_nurseTipsBg.activeSelf)
            {
                _uiHomePageView.go_nurseTipsBg.SetActivate(true);
                _noMedicineTick = TimerMgr.StartTimeTick(5, x =>
                {
                    _uiHomePageView.go_nurseTipsBg.SetActivate(false);
                });
            }
        }
        
        /// <summary>
        /// 事件：需要房间
        /// </summary>
        /// <param name="event"></param>
        private void NotifyNeedRoomEvent(Event @event)
        {
            // Only the game-hour and time-skip events it is registered for get past this guard.
            if (!(@event is GameTimeHourChangeEvent) && !(@event is SkipGameTimeEvent))
                return;
            // Throttled to once per 8*60*60 = 28800 game-life units. With _lastTimeRoomTips at 0
            // after Release, the first tip can show once game-life time reaches 28800.
            if (GameTimerManager.Instance.GetGameTimeInGameLife() - _lastTimeRoomTips < 8*60*60)
                return;
            if(_prisonModel.WaitedPatientCount() + _prisonModel.WaitedSPPatientCount() <= 0)
                return;
            var bedCount = _sceneModel.GetBedCount();
            // The tip appears only when waiting plus checked-in patients exceed the beds; for
            // example, 12 patients for 10 beds shows it, and 10 for 10 does not.
            if(_prisonModel.GetWaitedAndCheckInPatientCount() <= bedCount)
                return;
            // The throttle time is stamped only when the tip actually appears, not when an already
            // visible tip blocks it.
            if (!_uiHomePageView.go_roomTipsBg.activeSelf)
            {
                _lastTimeRoomTips = GameTimerManager.Instance.GetGameTimeInGameLife();
                _uiHomePageView.go_roomTipsBg.SetActivate(true);
                _roomTipsTick = TimerMgr.StartTimeTick(5, x =>
                {
                    _uiHomePageView.go_roomTipsBg.SetActivate(false);
                });
            }
        }

        /// <summary>
        /// 暴动状态变化
        /// </summary>
        /// <param name="event"></param>
        private void NotifyRiotStateChange(Event @event)
        {
            if(@event is not RiotTypeChangeEvent evt)
                return;
            // The countdown is reloaded only on entering Riot. Any other state just hides the
            // panel and leaves _riotTime as it was.
            if (evt.riotState == RiotState.Riot)
            {
                _riotTime = Table<tGlobal>.FindItemByID(20201).intValue;
            }
            _uiHomePageView.go_riotTimeTipBg.SetActivate(evt.riotState == RiotState.Riot);
        }
        
        /// <summary>
        /// 刷新时间小图标
        /// </summary>
        /// <param name="event"></param>
        private void NotifyRefreshTimeIcon(Event @event)
        {
            // Same sun/moon rule as RefreshHomepage, applied on each game hour.
            var isSun = (int)GameTimerManager.Instance.GetCurrentTimeSpan() <= 2;
            _uiHomePageView.img_gameTimeIcon.sprite = AtlasMgr.GetSprite(_uiHomePageView.ViewName, isSun? "ui_mian_icon_sun" : "ui_mian_icon_moon");
        }
        
        /// <summary>
        /// 当首页显示状态
        /// </summary>
        /// <param name="event"></param>
        private void NotifyChangeHomePageState(Event @event)
        {
            if(@event is not HomepageStateChangeEvent evt)
                return;
            // State changes that arrive before the view exists are dropped, not queued.
            if (_uiHomePageView == null)
                return;
            RefreshHomePageShowState(evt.state);
        }

        /// <summary>
        /// 毕业人数变化时显示小怪测试按钮
        /// </summary>
        /// <param name="event"></param>
        private void NotifyShowQQBtn(Event @event)
        {
            if(!(@event is PrisonGraduateCountChangeEvent evt))
                return;
            var specialPatientTaskId = Table<tGlobal>.FindItemByID(10004).intValue;
            // Checked only while the button is hidden, so once shown it stays on even if a later
            // total drops below the threshold.
            if (!_uiHomePageView.btn_test.gameObject.activeSelf)
            {
                _uiHomePageView.btn_test.gameObject.SetActivate(evt.total >= specialPatientTaskId && GameSettingMain.Instance.showQQ);
            }
        }

        /// <summary>
        /// 完成指定任务后显示签到按钮
        /// </summary>
        /// <param name="event"></param>
        private void NotifyShowSignBtn(Event @event)
        {
            if(!(@event is TaskFinishEvent evt))
                return;
            // Returns early if the sign button is already visible, so the offline view opens
            // automatically at most once per button reveal.
            if(_uiHomePageView.btn_sign.gameObject.activeSelf)
                return;
            var signTaskId = Table<tGlobal>.FindItemByID(21000).intValue;
            if (evt.taskId == signTaskId)
            {
                _uiHomePageView.btn_sign.gameObject.SetActivate(true);
                // On completing the sign task, the offline view opens by itself if signing in is
                // possible now.
                if (GamePlayer.GetModel<OfflineModel>().CanSignIn() && !ControllerManager.SystemIsOpened(SystemEntry.OfflineViewController))
                {
                    ControllerManager.OpenSystem(SystemEntry.OfflineViewController);
                }
                RefreshSignRedDot();
            }
        }

        /// <summary>
        /// 警报器显示
        /// </summary>
        /// <param name="event"></param>
        private void NotifyShowAlarmEvent(Event @event)
        {
            // Shared handler for alarm events and the direct call from InitHomePage; it sets the
            // count text before deciding visibility.
            var evt = @event as AlarmUpdateEvent;
            _uiHomePageView.tx_alarmCount.text = evt.count.ToString();
            if (evt.count > 0)
            {
                // The slide-in and the UI node notification happen only when the button goes from
                // hidden to shown: it starts at x 130, y 384 and eases to x -105 over 0.3 seconds.
                if (!_uiHomePageView.btn_alarm.gameObject.activeSelf)
                {
                    var rect = _uiHomePageView.btn_alarm.GetComponent<RectTransform>();
                    rect.anchoredPosition = new Vector2(130f, 384f);
                    rect.DOAnchorPosX(-105f, 0.3f).SetEase(Ease.InSine);
                    _uiHomePageView.btn_alarm.gameObject.SetActivate(true);
                    EventCollection.GuiLogicUINodeStatusChangeEvent.changedUINode = _uiHomePageView.btn_alarm.gameObject;
                    EventCollection.GuiLogicUINodeStatusChangeEvent.viewId = _uiHomePageView.ViewId;
                    EventCollection.GuiLogicUINodeStatusChangeEvent.status = true;
                    EventEmitter.Emit(EventCollection.GuiLogicUINodeStatusChangeEvent);
                }
                // Handlers are cleared and rebound on each update, so a tap invokes only the
                // latest event's onClick and handlers do not pile up.
                _uiHomePageView.btn_alarm.ClearEvent();
                UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiHomePageView.btn_alarm);
                _uiHomePageView.btn_alarm.onPointerClick += (x, y) =>
                {
                    evt.onClick?.Invoke();
                };
                return;
            }
            // A count of zero or less hides the button.
            _uiHomePageView.btn_alarm.gameObject.SetActivate(false);
        }

        /// <summary>
        /// Exit cleanup of per-session state: the room-tip throttle, the CanvasGroup cache, pending
        /// tip timers and the two scene entities.
        /// </summary>
        private void Release()
        {
            _lastTimeRoomTips = 0;
            _canvasGroups.Clear();
            if (_noFoodTick != null)
            {
                TimerMgr.CancelTicker(_noFoodTick.TickId, false);
            }
            if (_noMedicineTick != null)
            {
                TimerMgr.CancelTicker(_noMedicineTick.TickId, false);
            }
            if (_roomTipsTick != null)
            {
                TimerMgr.CancelTicker(_roomTipsTick.TickId, false);
            }
            if (_showNewsTick != null)
            {
                TimerMgr.CancelTicker(_showNewsTick.TickId, false);
            }
            if (_entityMoney != null)
            {
                _entityMoney.Free();
                _entityMoney = null;
            }
            if (_director != null)
            {
                _director.Free();
                _director = null;
            }
        }

        /// <summary>
        /// Order on exit: stop event delivery first, then deactivate ad items and free entities,
        /// then cancel timers, and finally detach the frame hook and hide the view.
        /// </summary>
        public override void OnExited()
        {
            base.OnExited();
            UnregisterHomepageEvent();
            HideAllAdItem();
            ClearInComeEntities();
            Release();
            if (_uiHomePageView != null)
            {
                // Uses the same non-null condition as the attach in OpenHomePage, so the frame
                // hook is removed only when it could have been added.
                SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update -= OnUpdate;
                UIManager.HideView(_uiHomePageView.Uuid);
            }
        }
        
        
        #region 广告位置显示

        /// <summary>
        /// 刷新广告状态
        /// </summary>
        /// <param name="event"></param>
        private void NotifyRefreshAdItems(Event @event)
        {
            // Ad refreshes that arrive before the view exists are ignored.
            if(_uiHomePageView == null)
                return;
            // Each game hour re-checks skip-night, currency and patient ads, whose rewards or
            // expiry can depend on the hour.
            if (@event is GameTimeHourChangeEvent  || @event is SkipGameTimeEvent)
            {
                RefreshAllAdItems(eAdRewardType.SkipNights);
                RefreshAllAdItems(eAdRewardType.Currency);
                RefreshAllAdItems(eAdRewardType.Patients);
            }
            if (@event is CallBusEvent des)
            {
                // A bus type of 0 does not touch patient ads; any other type re-checks them.
                if ((int)des.busType == 0)
                    return;
                RefreshAllAdItems(eAdRewardType.Patients);
            }
            
            // A targeted refresh re-checks only the reward type named in the event.
            if (@event is RefreshAdItemEvent ad)
            {
                RefreshAllAdItems(ad.type);
            }
        }
        /// <summary>
        /// 指示性按钮主界面刷新
        /// </summary>
        /// <param name="dt"></param>
        private void HomePageAdTick(float dt)
        {
            if(_uiHomePageView == null)
                return;
            
            // Ads stay off during the guide until the guide group in global config 40006 is
            // finished, and only when the guide is enabled.
            var firstFinish = Table<tGlobal>.FindItemByID(40006).intValue;
            if(Peldatia.Framework.SystemSetting.Instance.UseGuide && !_guideModel.GuideData.finishedGuideGroupIds.Contains(firstFinish))
            {
                return;
            }

            // First pass: each ad in the scene that is not showing advances its model timer. On
            // reaching its interval it is queued to show and its timer restarts from 0.
            foreach ( var id in _adModel.adInCurScene )
            {
                if(adItems.ContainsKey(id))
                {
                    if(adItems[id].IsActive)
                        continue;
                }

                if (!_adModel.adTimer.ContainsKey(id) || !_adModel.adInterval.ContainsKey(id))
                    continue;

                if (_adModel.adTimer[id] >= _adModel.adInterval[id])
                {
                    _adModel.AddAdWaite2ShowByAdId(id);
                    _adModel.adTimer[id] = 0;
                }
                else
                {
                    _adModel.adTimer[id] += dt;
                }

                
            }
            
            // Second pass: one shared counter, advanced by dt for each inactive ad visited, gates
            // promotion. When it reaches 1, the ad being visited gets its chance and the counter
            // resets.
            foreach ( var id in _adModel.adInCurScene )
            {
                if(adItems.ContainsKey(id))
                {
                    if(adItems[id].IsActive)
                        continue;
                }
                
                var config = Table<tAD>.FindItemByID(id);
                
                //1s刷新1个
                if (_adTick >= 1)
                {
                    // A queued ad is removed from the queue and shown only if both the ad and its
                    // push id allow it now.
                    if(_adModel.AdIsWait2Show(id))
                    {
                        var pushId = _adModel.RemoveAdWait2Show(id);
                        // A zero push id skips this ad with the counter still at or above 1, so
                        // the next inactive ad is tried in the same pass.
                        if (pushId == 0) continue;
                        if(_adModel.CanShowAd(id) && _adModel.CanShowByPushId(pushId))
                        {
                            SetAdItemActive(id,pushId,true);
                        }
                    }

                    _adTick = 0;
                }
                else
                {
                    _adTick += dt;
                }
            }
        }
        

        /// <summary>
        /// 接收&激活广告实体
        /// </summary>
        /// <param name="adId"></param>
        /// <param name="isActive"></param>
        private void SetAdItemActive(uint adId,uint adPushId, bool isActive)
        {
            // To activate, the model is asked to bring in the ad's scene entity, which shows the
            // home item in its callback. If it declines, the item is shown at once through
            // ShowAdItemEvent.
            if (isActive)
            {
                if (!_adModel.CallAdEntity(adId,adPushId, () => { SetHomepageItemActive(adId,adPushId,true); })) 
                {
                    CallShowAdItem(adId,adPushId,true); 
                }
            }
            else
            {
                //首先结束广告功能和移除电视机
                uint adPush = 0;
                // The push id comes from the existing item when there is one, otherwise 0, and is
                // passed to FinishAdInGameDay.
                if(adItems.TryGetValue(adId, out var value))
                {
                    adPush = value.PushId;
                }
                // Deactivation order: finish the ad for the game day, hide the icon (which unlocks
                // its push), then send the ad entity away.
                _adModel.FinishAdInGameDay(adPush);
                
                CallShowAdItem(adId,adPushId,false);
                
                //其次离开广告位置
                _adModel.AdEntityLeft(adId);
            }
            
            // Both paths announce the change through the shared HomepageAdItemChangeEvent.
            EventCollection.HomepageAdItemChangeEvent.adId = adId;
            EventCollection.HomepageAdItemChangeEvent.isShow = isActive;
            EventEmitter.Emit(EventCollection.HomepageAdItemChangeEvent);
        }
        
        /// <summary>
        /// Routed through an event rather than a direct call, so NotifySetAdItemActive and any
        /// other listeners on ShowAdItemEvent all receive it.
        /// </summary>
        private void CallShowAdItem(uint adId,uint adPushId, bool isActive)
        {
            EventCollection.ShowAdItemEvent.adId = adId;
            EventCollection.ShowAdItemEvent.adPushId = adPushId;
            EventCollection.ShowAdItemEvent.isShow = isActive;
            EventEmitter.Emit(EventCollection.ShowAdItemEvent);
        }
        
        
        /// <summary>
        /// 显示&隐藏广告图标
        /// </summary>
        /// <param name="event"></param>
        private void NotifySetAdItemActive(Event @event)
        {
            if(@event is not ShowAdItemEvent evt)
                return;
            SetHomepageItemActive(evt.adId,evt.adPushId,evt.isShow);
        }
        
        /// <summary>
        /// 显示 & 隐藏广告图标
        /// </summary>
        /// <param name="adId"></param>
        /// <param name="isActive"></param>
        private void SetHomepageItemActive(uint adId,uint adPushId, bool isActive)
        {
            // Known ads are only toggled. Unknown ones are cloned from the template first, which
            // also lets a deactivation for a never-shown ad create its item.
            if (adItems.ContainsKey(adId))
            {
                adItems[adId].IsActive = isActive;
            }
            else
            {
                var item = new AdItem(_uiHomePageView.go_adItem.Clone());
                // The ad id is captured as the system parameter, so the click opens the ad view
                // for this specific ad.
                var systemParam = (int)adId;
                item.adBtn.ClearEvent();
                item.adBtn.onPointerClick += (_, _) =>
                {
                    AudioT.PlayGeneralAudio(4U);
                    if (!ControllerManager.SystemIsOpened(SystemEntry.AdViewController))
                    {
                        ControllerManager.OpenSystem(SystemEntry.AdViewController,systemParam);
                    }
                    GameAnalytics.NewBusinessEvent("show_button", $"{{\"view_reason\":\"广告id：{adId}\"}}");
                };
                adItems.Add(adId,item);
                item.IsActive = isActive;
            }

            
            // Activation fills the bubble from the ad config: background, reward icon and text,
            // expiry, colour and small icon; it then brings the item to the front and locks its
            // push.
            if (isActive)
            {
                var rate = _adModel.GetAdReward(adId);
                var config = Table<tAD>.FindItemByID(adId);
                adItems[adId].rootBg.sprite = AtlasMgr.GetSprite(_uiHomePageView.ViewName,config.messageBox);

                // Skip-night rewards are formatted as cash and patient rewards as a plain +n.
                // Other rewards are formatted as cash when the reward item is cash, otherwise +n.
                if(config.rewardType == eAdRewardType.SkipNights)
                {
                    var skipNightsItem =  Table<tItem>.FindItemByID(config.rewardId);
                    adItems[adId].rewardIcon.sprite = AtlasMgr.GetSprite(skipNightsItem.icon);
                    adItems[adId].rewardValue.text = tAttribute.AttributeValueConverToOperatorString(Attributes.AddCash, rate.Item2);
                }
                else if (config.rewardType == eAdRewardType.Patients)
                {
                    var patientItem = Table<tItem>.FindItemByID(config.rewardId);
                    adItems[adId].rewardIcon.sprite = AtlasMgr.GetSprite(patientItem.icon);
                    adItems[adId].rewardValue.text = $"+{rate.Item2}";
                }
                else
                {
                    var item =  Table<tItem>.FindItemByID(config.rewardId);
                    adItems[adId].rewardIcon.sprite = AtlasMgr.GetSprite(item.icon);
                    if (rate.Item1 == BagController.GetCashSourceId())
                        adItems[adId].rewardValue.text = tAttribute.AttributeValueConverToOperatorString(Attributes.AddCash, rate.Item2);
                    else
                        adItems[adId].rewardValue.text = "+" + rate.Item2; 
                }

                //时间结束提示
                var time = config.GetAdExistTime(_sceneModel.CurSceneData.sceneId);
                // An exist time of -1 means the ad does not expire; RefreshAllAdItems then skips
                // the day/hour check for it.
                if (time == -1)
                {
                    adItems[adId].SetHide(-1,time);
                }
                else
                {
                    var dayTime = GameTimerManager.Instance.GetGameTime().day;
                    var hourTime = GameTimerManager.Instance.GetGameTime().hour;
                    var endDay = dayTime;
                    // The end hour wraps once into the next day; for example, day 3, hour 20 and
                    // an exist time of 6 give 26, which becomes day 4, hour 2.
                    var endHour = hourTime + time;
                    if (endHour >= 24)
                    {
                        endHour -= 24;
                        endDay += 1;
                    }
                    adItems[adId].SetHide(endDay,endHour);
                }
                
                adItems[adId].rewardValue.color = GameKits.GetColor(config.messageBoxColor);
                adItems[adId].icon.sprite = AtlasMgr.GetSprite(_uiHomePageView.ViewName, config.smallIcon);
                adItems[adId].icon.SetNativeSize();
                // SetAsLastSibling draws the newest ad over earlier ones in the list.
                adItems[adId].root.transform.SetAsLastSibling();
                
                //解除推送锁定&解除可见限制
                adItems[adId].SetPushId(adPushId);
                // A push id of 0 means no push, so nothing is locked.
                if (adPushId != 0)
                {
                    _adModel.LockAdPush(adPushId);
                }
            }
            else
            {
                //解除推送锁定
                if (adItems[adId].PushId != 0)
                {
                    // The old push id is unlocked before SetPushId overwrites it; HideAdItem
                    // passes 0, so a hidden item ends up holding no push.
                    _adModel.UnLockAdPush(adItems[adId].PushId);
                }
                adItems[adId].SetPushId(adPushId);
            }
        }

        /// <summary>
        /// 离开看广告点
        /// </summary>
        /// <param name="event"></param>
        private void HideAdItem(Event @event)
        {
            if(_uiHomePageView == null)
                return;
            if (@event is not HideAdItemEvent evt)
                return;
            // Leaving the ad spot always deactivates with push id 0.
            SetAdItemActive(evt.adId,0,false);
        }

        /// <summary>
        /// 刷新广告图标
        /// </summary>
        private void RefreshAllAdItems(eAdRewardType type = eAdRewardType.None)
        {
            // Day and hour are read once, so every item in this pass is judged against the same
            // moment.
            var day = GameTimerManager.Instance.GetGameTime().day;
            var hour = GameTimerManager.Instance.GetGameTime().hour;

            foreach (var (key, value) in adItems)
            {
                // Items that are not showing are left alone; only visible ads can expire or have
                // their reward updated here.
                if(!value.IsActive)
                    continue;
                
                var adId = key;
                var config = Table<tAD>.FindItemByID(adId);
                var pushId = value.PushId;
                tAdPush pushInfo = null;
                // None refreshes every visible ad, and any other type refreshes only ads of that
                // reward type.
                if (type == eAdRewardType.None || config.rewardType == type)
                {
                    if (pushId != 0)
                    {
                        pushInfo = Table<tAdPush>.FindItemByID(pushId);
                    }

                    // A patient ad is withdrawn when its bus entity exists, has finished creating
                    // and the ad can no longer be shown.
                    if (config.rewardType == eAdRewardType.Patients)
                    {
                        var bus = _adModel.GetAdCarByType<EntityAdBus>();
                        if(bus != null && !bus.IsCreating && !_adModel.CanShowAd(adId))
                        {
                            SetAdItemActive(adId,0,false);
                            continue;
                        }
                    }

                    // Expiry example: with an end of day 4, hour 2, the ad hides on day 4 at hour
                    // 2 or later, or on any day after 4.
                    var hide = value.GetHide();
                    if(hide.Item1 != -1)
                    {
                        //有结束时间的广告，到时即隐藏
                        if(hide.Item1 == day)
                        {
                            if (hour >= hide.Item2)
                            {
                                SetAdItemActive(adId,0,false);
                                continue;
                            }
                        }
                        else if (hide.Item1 < day)
                        {
                            SetAdItemActive(adId,0,false);
                            continue;
                        }
                    }
                    else if (pushInfo != null)
                    {
                        // An ad without an end time but with a game-time push is shown only within
                        // hours [parameter[0], parameter[1]); for a window of 8 to 20, it hides at
                        // hour 20.
                        if (pushInfo.type == eAdPushType.GameTime)
                        {
                            var now = GameTimerManager.Instance.GetGameTime();
                            if (now.hour < pushInfo.parameter[0] || now.hour >=  pushInfo.parameter[1])
                            {
                                SetAdItemActive(adId,0,false);
                                continue;
                            }
                        }
                    }
                    

                    // A final availability check from the ad model applies to every visible ad
                    // that passed the expiry rules.
                    if (!_adModel.CanShowAd(adId))
                    {
                        SetAdItemActive(adId,0,false);
                        continue;
                    }
                    
                    // Surviving ads get their reward text recomputed, since rewards can change
                    // with income or time.
                    var rate = _adModel.GetAdReward(adId);
                    if (rate.Item1 == BagController.GetCashSourceId())
                        adItems[adId].rewardValue.text = tAttribute.AttributeValueConverToOperatorString(Attributes.AddCash, rate.Item2);
                    else
                        adItems[adId].rewardValue.text = "+" + rate.Item2;
                }
            }
        }
        #endregion


        private void ShowDirectorEffect(bool isEffectShow)
        {
            // The entity is created asynchronously; its callback applies the flag captured at call
            // time, clicking and effect together.
            if (_director == null)
            {
                EntityManager.CreatEntity(Entity.EntityType.Director, "Model/Character/Prefabs/role_director001_skin001.prefab",0, (code, e) =>
                {
                    if (code == LocalCode.SUCCESS)
                    {
                        _director = e as EntityDirector;
                        _director.AttachTo(SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>("Point/Director"));
                        _director.clickable = isEffectShow;
                        _director.EffectActive(isEffectShow);
                    }
                });
            }
            else
            {
                _director.clickable = isEffectShow;
                _director.EffectActive(isEffectShow);
            }
        }

        /// <summary>
        /// 显示&关闭当日概览
        /// </summary>
        /// <param name="event"></param>
        private void NotifyOpenDailyReport(Event @event)
        {
            if(@event is not OpenDailyReportEvent evt)
                return;
            // The director's clickability and effect, and the news red dot, follow the open flag.
            ShowDirectorEffect(evt.open);
            CheckNewsRedPoint(evt.open);
            if (evt.open)
            {
                _uiHomePageView.btn_newsTipsBg.gameObject.SetActivate(true);
                // Opening shows the newspaper button, which hides after a timer of 8. Closing
                // leaves the button as it is.
                _showNewsTick = TimerMgr.StartTimeTick(8, x =>
                {
                    _uiHomePageView.btn_newsTipsBg.gameObject.SetActivate(false);
                });
            }
        }

        /// <summary>
        /// Only flips IsActive off; it does not unlock pushes, emit events or send ad entities
        /// away.
        /// </summary>
        private void HideAllAdItem()
        {
            foreach (var itemKV in adItems )
            {
                itemKV.Value.IsActive = false;
            }
        }

        private void NotifyInCome(Event @event)
        {
            if (@event is HoursIncomeEvent evt)
            {
                // While the room info view is up, hourly income is queued; NotifyShowInComeCache
                // replays the queue later.
                View view = UIManager.GetView(eVIEW_ID.ROOM_INFO_VIEW);
                if (view != null && view.IsShowed)
                {
                    var itemCache = new InComeItemCache(evt.value, evt.incomeType, evt.multiple);
                    _incomeItemCache.Add(itemCache);
                }
                else
                {
                    DoShowInCome(evt.value, evt.incomeType, evt.multiple);
                }
            }
        }
        
        private void NotifyShowInComeCache(Event @event)
        {
            if(!(@event is ShowInComeCacheEvent))
                return;
            // Replays queued income in arrival order, then empties the queue so nothing shows
            // twice.
            foreach (var itemCache in _incomeItemCache)
            {
                DoShowInCome(itemCache.value,itemCache.incomeType,false);
            }
            _incomeItemCache.Clear();
        }
        
        
        #region RemoveAds?
        /// <summary>
        /// The value is formatted as cash in both branches. Only the background, tint and label
        /// differ between hourly income and check-in/check-out income.
        /// </summary>
        private void DoShowInCome(long totalInCome, InComeType type = InComeType.Hour, bool multriple = false)
        {
            InComeItem item = CreateInComeItem();
            if (type == InComeType.Hour)
            {
                item.inComeValue.text = tAttribute.AttributeValueConverToOperatorString(Attributes.AddCash,totalInCome);
                // Multiplied, non-negative income gets the green background with the multiplier
                // label appended.
                if (multriple && totalInCome >= 0)
                {
                    item.bg.sprite = AtlasMgr.GetSprite("ui_common_bg_green03");
                    item.bg.color = Color.white;
                    item.inComeType.text = LanguageUtility.ToWords(31000) + LanguageUtility.ToWords(31103);
                    item.inComeType.color = GameKits.GetColor("#12611A");
                }
                else
                {
                    item.bg.sprite = AtlasMgr.GetSprite("ui_common_bg_white02");
                    // Otherwise the white background is tinted green above zero and red at zero or
                    // below; for example, 0 shows red with the loss label for hourly income.
                    item.bg.color = GameKits.GetColor(totalInCome > 0 ? "#20b92f" : "#ff4e4e");
                    item.inComeType.text = totalInCome > 0 ? LanguageUtility.ToWords(31000) : LanguageUtility.ToWords(31002);
                    item.inComeType.color = totalInCome > 0 ? GameKits.GetColor("#12611A") : Color.white;
                }
            }
            else
            {
                item.inComeValue.text = tAttribute.AttributeValueConverToOperatorString(Attributes.AddCash,totalInCome);
                if (multriple && totalInCome >= 0)
                {
                    item.bg.sprite = AtlasMgr.GetSprite("ui_common_bg_green03");
                    item.bg.color = Color.white;
                    // Types other than CheckIn and CheckOut get an empty label.
                    item.inComeType.text = type == InComeType.CheckIn ? (LanguageUtility.ToWords(31005) + LanguageUtility.ToWords(31103)) :
                        type == InComeType.CheckOut ? (LanguageUtility.ToWords(31004) + LanguageUtility.ToWords(31103)) : string.Empty;
                }
                else
                {
                    item.bg.sprite = AtlasMgr.GetSprite("ui_common_bg_white02");
                    item.bg.color = GameKits.GetColor(totalInCome > 0 ? "#20b92f" : "#ff4e4e");
                    item.inComeType.text = type == InComeType.CheckIn ? LanguageUtility.ToWords(31005) :
                        type == InComeType.CheckOut ? LanguageUtility.ToWords(31004) : string.Empty;
                }
            }
        }
        
        /// <summary>
        /// Reuses the first inactive popup from the pool; a clone of the template is added only
        /// when all of them are active.
        /// </summary>
        private InComeItem CreateInComeItem()
        {
            foreach (var inComeItem in _incomeItems)
            {
                if (!inComeItem.IsActive)
                {
                    inComeItem.OnShowInComeItem();
                    return inComeItem;
                }
            }

            var ret = new InComeItem(_uiHomePageView.go_inComeItemBg.Clone());
            _incomeItems.Add(ret);
            ret.OnShowInComeItem();
            return ret;
        }

        /// <summary>
        /// 金钱tick
        /// </summary>
        /// <param name="dt"></param>
        private void ReceptionInComeTick(float dt)
        {
            // Income ticking is off while the model's interval is 0.
            if (_inComeModel.nextIncomeInterval == 0)
                return;
            // The timer pauses while ReceptionInCome is nonzero.
            if (_inComeModel.ReceptionInCome != 0)
                return;
            // The timer resets after each interval whether or not CheckAddReceptionInCome adds
            // income; the prop is shown only when it does.
            if (_inComeModel.incomeTimer >= _inComeModel.nextIncomeInterval)
            {
                if (_inComeModel.CheckAddReceptionInCome())
                {
                    ShowReceptionInCome();
                }
                _inComeModel.incomeTimer = 0;
            }
            else
            {
                _inComeModel.incomeTimer += dt;
            }
        }
        
        private void ShowReceptionInCome()
        {
            // If the prop was not created yet, for example after a re-entry where
            // InitReceptionInCome does not run, it is created here asynchronously.
            if (_entityMoney == null)
            {
                EntityManager.CreatEntity(Entity.EntityType.Money, "Model/Prop/Prefabs/InCome.prefab", 0, (code, e) =>
                {
                    if (code == LocalCode.SUCCESS)
                    {
                        _entityMoney = e as EntityMoney;
                        _entityMoney.AttachTo(SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>("Point/Money"));
                    }
                });
            }
            else
            {
                // An existing prop is shown only if currently hidden.
                if(!_entityMoney.IsVisible)
                    _entityMoney.ShowEntityMoney();
            }
        }

        /// <summary>
        /// On first entry the prop is created and hidden at once, so it exists before any income is
        /// ready.
        /// </summary>
        private void InitReceptionInCome()
        {
            if (_entityMoney == null)
            {
                EntityManager.CreatEntity(Entity.EntityType.Money, "Model/Prop/Prefabs/InCome.prefab", 0, (code, e) =>
                {
                    if (code == LocalCode.SUCCESS)
                    {
                        _entityMoney = e as EntityMoney;
                        _entityMoney.AttachTo(SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>("Point/Money"));
                        _entityMoney.HideEntityMoney();
                    }
                });
            }
        }
        
        /// <summary>
        /// Frees the prop and director entities and nulls them, so Release, which runs after this
        /// in OnExited, finds nothing left to free there.
        /// </summary>
        private void ClearInComeEntities()
        {
            if (_entityMoney != null)
            {
                _entityMoney.Free();
                _entityMoney = null;
            }

            if (_director != null)
            {
                _director.Free();
                _director = null;
            }
            // Also asks the ad model to destroy its ad entity.
            _adModel.DestroyAdEntity();
        }

        /// <summary>
        /// The test view is created on first use and bound once; later opens only show it.
        /// </summary>
        private void OpenQQ()
        {
            if (_uiQQView == null)
            {
                UIManager.CreateView(eVIEW_ID.QQ_VIEW, view =>
                {
                    _uiQQView = view as UIQQView;
                    // Both the close button and the language button hide the view.
                    _uiQQView.btn_close.onPointerClick += CloseQQ;
                    UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiQQView.btn_lang);
                    _uiQQView.btn_lang.onPointerClick += CloseQQ;
                    UIManager.ShowView(_uiQQView.Uuid);
                });
            }
            else
            {
                UIManager.ShowView(_uiQQView.Uuid);
            }
        }
        
        private void CloseQQ(EventAdaptor e, UnityEngine.EventSystems.PointerEventData p)
        {
            if(_uiQQView != null && _uiQQView.IsShowed)
                UIManager.HideView(_uiQQView.Uuid);
        }

        /// <summary>
        /// 红点初始化
        /// </summary>
        private void InitRedDot()
        {
            // Binds each red-dot image to its RedPointMgr id and sets its initial visibility from
            // the current status.
            InitHomepagePatientRedPoint();
            InitStaffRedPoint();
            InitPatientsRedPoint();
            InitShopRedPoint();
            InitIncomeRedPoint();
            InitSignRedPoint();
        }

        /// <summary>
        /// Used on re-entry, where bindings already exist; it recomputes only the staff and news
        /// dots.
        /// </summary>
        private void RefreshRedDot()
        {
            RefreshStaffRedPoint();
            CheckNewsRedPoint(false);
        }
        
        private void InitHomepagePatientRedPoint()
        {
            // The image is bound to the id, then set to match the current status, because binding
            // alone may not apply it yet.
            RedPointMgr.Bind("HomepagePatientsRedPoint",_uiHomePageView.img_patientRd);
            _uiHomePageView.img_patientRd.gameObject.SetActive(RedPointMgr.GetPointStatusByID("HomepagePatientsRedPoint"));
        }

        private void InitStaffRedPoint()
        {
            RedPointMgr.Bind("StaffManagerViewRedPoint",_uiHomePageView.img_staffRd);
            _uiHomePageView.img_staffRd.gameObject.SetActive(RedPointMgr.GetPointStatusByID("StaffManagerViewRedPoint"));
            // Recomputes the staff status right after binding, so the dot reflects the current
            // scene's staffing.
            RefreshStaffRedPoint();
        }

        /// <summary>
        /// 初始化在押人员红点自动控制
        /// </summary>
        private void InitPatientsRedPoint()
        {
            InitPatientListTypeRedDot();
        }

        private void RefreshPatientTypeRedPoint(int type)
        {
            EventCollection.PatientTypeListRedPointEvent.type = type;
            EventEmitter.Emit(EventCollection.PatientTypeListRedPointEvent);
        }

        private void NotifyRefreshPatientsRedPoint(Event @event)
        {
            if (@event is NpcAttributeChangedEvent npcAttributeChangedEvent)
            {
                // Counts changed patients per list type. Special patients are counted under key 1
                // and others under their rank, so special and rank-1 patients share a key.
                Dictionary<int,int> changeCount = new Dictionary<int, int>();

                foreach (var changed in npcAttributeChangedEvent.PublishedAttributes)
                {
                    if (changed.characterType == eCharacterType.Patient)
                    {
                        var npc = Table<tPatient>.FindItemByID(changed.npcId);
                        if (npc != null)
                        {
                            int rank = 0;
                            // Example: two rank-2 patients and one special patient give {2:2,
                            // 1:1}, and types 2 and 1 are refreshed.
                            if (npc.patient_type == EPatientType.Special)
                            {
                                changeCount.TryAdd(1,0);
                                changeCount[1]++;
                            }
                            else
                            {
                                rank = (int)npc.rank;
                                changeCount.TryAdd(rank,0);
                                changeCount[rank]++;
                            }
                            
                            
                        }
                    }
                }

                // When no patient changes are counted, all four type lists, 0 to 3, are refreshed.
                if (changeCount.Count == 0 || changeCount.Sum(x => x.Value) == 0)
                {
                    for (int i = 0,length = 4; i < length; i++)
                    {
                        RefreshPatientTypeRedPoint(i);
                    }
                    return;
                }

                foreach (var kv in changeCount)
                {
                    if (kv.Value >= 1)
                    {
                        RefreshPatientTypeRedPoint(kv.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Stops at the first attribute whose value/default ratio is below lowAttrTips, so the
        /// result is 0 or 1. For example, 20/100 = 0.2 against 0.3 returns 1.
        /// </summary>
        private int GetPatientAttributesLowCount()
        {
            var lowAttrCount = 0;
            foreach (var item in attributesList)
            {
                var ret =  _prisonModel.GetAttribute(item);
                
                var lowAttrTips = _prisonModel.lowAttrTips;
                float defaultValue = ret.Item2;

                if (ret.Item1 / defaultValue < lowAttrTips)
                {
                    lowAttrCount++;
                    break;
                }
            }

            return lowAttrCount;
        }

        public void InitPatientListTypeRedDot()
        {
            EventCollection.PatientTypeListRedPointEvent.UpdatePatientTypeListRedPoint();
        }
        
        /// <summary>
        /// 初始化记录商店红点
        /// </summary>
        public void InitShopRedPoint()
        {
            RedPointMgr.Bind("HomePageShopRedPoint",_uiHomePageView.img_shopRd);
            _uiHomePageView.img_shopRd.gameObject.SetActive(RedPointMgr.GetPointStatusByID("HomePageShopRedPoint"));

            // Emits one event per shop tag, with the tag's table index and its red-dot count from
            // the shop model.
            for (int i = 0; i < Table<tShopTag>.Count; i++)
            {
                var tab = Table<tShopTag>.At(i).id;
                EventCollection.ShopTabRedPointEvent.index = i;
                EventCollection.ShopTabRedPointEvent.count = _shopModel.CheckMallTabRedDot(tab);
                EventEmitter.Emit(EventCollection.ShopTabRedPointEvent);
            }
        }

        private void CheckShopRedPoint()
        {
            if(_uiHomePageView == null || !_uiHomePageView.IsShowed)
                return;
            // Skipped while the shop itself is shown, presumably so the shop's own tab state is
            // not overridden mid-view.
            var shopView = UIManager.GetView<UIShopView>();
            if(shopView != null && shopView.IsShowed)
                return;
            for (int i = 0; i < Table<tShopTag>.Count; i++)
            {
                var tab = Table<tShopTag>.At(i).id;
                EventCollection.ShopTabRedPointEvent.index = i;
                EventCollection.ShopTabRedPointEvent.count = _shopModel.CheckMallTabRedDot(tab);
                EventEmitter.Emit(EventCollection.ShopTabRedPointEvent);
            }
        }
        
        private void InitIncomeRedPoint()
        {
            RedPointMgr.Bind("HomePageIncomeRedPoint",_uiHomePageView.img_inComeRd);
            _uiHomePageView.img_inComeRd.gameObject.SetActive(RedPointMgr.GetPointStatusByID("HomePageIncomeRedPoint"));
        }

        private void CheckNewsRedPoint(bool showNews)
        {
            // The news dot count is 1 only while a daily report is open, otherwise 0.
            EventCollection.DailyReportRedPointEvent.count = showNews ? 1 : 0;
            EventEmitter.Emit(EventCollection.DailyReportRedPointEvent);
        }

        private void InitSignRedPoint()
        {
            // The sign status is emitted before binding, so GetPointStatusByID returns the
            // up-to-date value.
            RefreshSignRedDot();
            RedPointMgr.Bind("HomePageBtnSignRePoint",_uiHomePageView.img_signRd);
            _uiHomePageView.img_signRd.gameObject.SetActive(RedPointMgr.GetPointStatusByID("HomePageBtnSignRePoint"));
        }
        
        private void RefreshSignRedDot()
        {
            EventCollection.SignRedPointEvent.count = GamePlayer.GetModel<OfflineModel>().CanSignIn() ? 1 : 0;
            EventEmitter.Emit(EventCollection.SignRedPointEvent);
        }
        private void NotifyRefreshStaffRedPoint(Event @event)
        {
            RefreshStaffRedPoint();
        }

        private void RefreshStaffRedPoint()
        {
            // The staff dot count is 1 when the staff model reports an empty staff slot in the
            // current scene.
            EventCollection.StaffManagerViewRedPointEvent.count = 
                GamePlayer.GetModel<StaffModel>().HasStaffNull(_sceneModel.CurSceneData.sceneId) ? 1 : 0;
            EventEmitter.Emit(EventCollection.StaffManagerViewRedPointEvent);
        }
        #endregion
        
        #region 加速展示按钮
        private void NotifyShowSpeedUpView(Event @event)
        {
            if (@event is ShowSpeedUpViewEvent evt)
            {
                if (evt.active)
                {
                    OpenSpeedUpView();
                }
                else
                {
                    HideSpeedUpView();
                }
            }
        }

        private void OpenSpeedUpView()
        {
            // Opening resets the toggle state to 1, so the first tap after opening switches to 3.
            _speed = 1;
            if (_uiSpeedUpView != null)
            {
                UIManager.ShowView(_uiSpeedUpView.Uuid);
            }
            else
            {
                UIManager.CreateView(eVIEW_ID.SPEEDUP_VIEW, view =>
                {
                    _uiSpeedUpView = view as UISpeedUpView;
                    UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiSpeedUpView.btn_speedUp);
                    _uiSpeedUpView.btn_speedUp.onPointerClick += (_, _) =>
                    {
                        // Toggles between 1 and 3 on each tap.
                        if (_speed == 1)
                        {
                            _speed = 3;
                        }
                        else
                        {
                            _speed = 1;
                        }
                        GameTimerManager.Instance.SetSpeed(_speed);
                        // Time.timeScale is set along with game speed, so frame-time-driven timers
                        // here, such as the one-second tick and ad timers, run faster too.
                        Time.timeScale = _speed;
                        // Resets the scale first so the 0.2-second squeeze towards 0.9 starts from
                        // the same size on each tap.
                        _uiSpeedUpView.btn_speedUp.transform.localScale = Vector3.one;
                        _uiSpeedUpView.btn_speedUp.transform.DOScale(new Vector3(0.9f, 0.9f, 1.0f), 0.2f);
                    };
                
                    UIManager.ShowView(_uiSpeedUpView.Uuid);
                });
            }
        }

        private void HideSpeedUpView()
        {
            if (_uiSpeedUpView != null && _uiSpeedUpView.IsShowed)
            {
                // Hiding resets both speeds to 1, but only if the view was showing.
                GameTimerManager.Instance.SetSpeed(1);
                Time.timeScale = 1;
                UIManager.HideView(_uiSpeedUpView.Uuid);
            }
        }

        #endregion

        #region 免费任务完成界面
        /// <summary>
        /// 定时显示需要显示的任务+在列表中
        /// </summary>
        private void UpdateInTask()
        {
            // The finish view is offered only while the home view is the only one shown, so it
            // does not appear over another screen.
            if (!UIManager.OnlyTargetViewShowed(eVIEW_ID.HOMEPAGE_VIEW))
            {
                return;
            }
            if (_taskModel.waitingTasks.Count <= 0)
            {
                return;
            }

            // Skipped while the finish view is already up or being created.
            if (_inFinishView)
            {
                return;
            }
            //有任务完成了，关闭了之前的东西，弹出完成界面
            ShowFinishTaskView();
        }

        //展示特殊任务完成界面
        private void ShowFinishTaskView()
        {
            // The flag is set before the asynchronous create, so one-second ticks during creation
            // do not request the view again.
            _inFinishView = true;
            if (_finishTaskView != null)
            {
                RefreshView();
                UIManager.ShowView(_finishTaskView.Uuid);
            }
            else
            {
                UIManager.CreateView(eVIEW_ID.TASK_FINISH_VIEW, view =>
                {
                    _finishTaskView = view as UITaskFinishView;
                    RefreshView();
                    UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_finishTaskView.btn_award);
                    _finishTaskView.btn_award.onPointerClick += (_, _) =>
                    {
                        AudioT.PlayGeneralAudio(4U);
                        ClickFinish();
                    };
                    UIManager.ShowView(_finishTaskView.Uuid);
                });
            }
        }

        private void RefreshView()
        {
            // Always shows the head of the waiting list; ClickFinish advances it.
            _curTaskId = _taskModel.waitingTasks[0];
            var taskData = _taskModel.GetTaskById(_curTaskId);
            _finishTaskView.tx_desc.text = TaskInfo.FormatTaskName(taskData);
            var itemCfg = Table<tItem>.FindItemByID(taskData.Config.currencyType);
            // Diamond rewards show as a plain number and other currencies through the cash
            // formatter; the icon comes from the reward item's config.
            if (itemCfg.id != BagController.GetDiamondSourceId())
            {
                _finishTaskView.tx_reward.text = tAttribute.AttributeValueConverToString(Attributes.AddCash,taskData.Config.reward);
            }
            else
            {
                _finishTaskView.tx_reward.text = taskData.Config.reward.ToString();
            }
            _finishTaskView.img_reward.sprite = AtlasMgr.GetSprite(_finishTaskView.ViewName,itemCfg.icon);
        }

        private void ClickFinish()
        {
            AudioT.PlayGeneralAudio(5u);
            var taskData = _taskModel.GetTaskById(_curTaskId);
            var taskType = Table<tTask>.FindItemByID(_curTaskId);
            // Finishes the task within the list of its configured sort, then lets the model queue
            // the next waiting task before the reward is granted.
            _taskModel.FinishTask(_taskModel.GetTaskListByType(taskType.taskSort),_curTaskId);
            _taskModel.CheckAddWaitingTask();
            BagController.AddItem(ItemChangeWay.Task,taskData.Config.currencyType,taskData.Config.reward, EShowType.FlyIcon, Input.mousePosition);
            GameAnalytics.NewBusinessEvent("task_reward",$"{{\"ID\":{taskData.Config.id},\"money\":{BagController.GetCashNum()},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");
            // The view closes and the flag clears only when no waiting tasks remain; otherwise it
            // moves on to the next task without closing.
            if (_taskModel.waitingTasks.Count <= 0)
            {
                _inFinishView = false;
                UIManager.HideView(_finishTaskView.Uuid);
            }
            else
            {
                RefreshView();
            }
        }
        /// <summary>
        /// 检查完成任务 展示 免费任务完成界面
        /// </summary>
        /// <param name="event"></param>
        private void CheckFinishTask(Event @event)
        {
            if(!(@event is TaskStatusChangeEvent))
                return;
            // Only asks the model to prepare the finish view; UpdateInTask shows it on a later
            // tick or when a view closes.
            _taskModel.PreStartFinishView();
        }
        
        /// <summary>
        /// 关闭了其他显示界面，检查任务是否可以弹出任务完成界面
        /// </summary>
        /// <param name="event"></param>
        private void CloseOtherViews(Event @event)
        {
            if (@event is SomeViewStatusChange evt)
            {
                // Any view being hidden re-runs the finish check, so a task waiting behind another
                // screen appears once that screen closes.
                if (evt.status == SomeViewStatusChange.Status.Hided)
                {
                    UpdateInTask();
                }
            }
        }
        #endregion
        

        private void NotifyHomePageTaskUpdate(Event @event)
        {
            RefreshHomePageTask();
        }

        private void RefreshHomePageTask()
        {
            if (_uiHomePageView == null)
                return;
            // A missing or empty main task list hides the banner; otherwise the first task's
            // formatted name is shown.
            if (_taskModel.GetTaskListByType(eTaskType.Main) == null)
            {
                _uiHomePageView.btn_mainTask.gameObject.SetActivate(false);
                return;
            }
            if (_taskModel.GetTaskListByType(eTaskType.Main).Count <= 0)
            {
                _uiHomePageView.btn_mainTask.gameObject.SetActivate(false);
                return;
            }
            var task = _taskModel.GetTaskListByType(eTaskType.Main)[0];
            _uiHomePageView.btn_mainTask.gameObject.SetActivate(true);
            _uiHomePageView.tx_task.text = TaskInfo.FormatTaskName(task);
        }

        private void ClickHomePageTask()
        {
            // Tapping does nothing when there are no main tasks or the first one is already
            // finished.
            if (_taskModel.GetTaskListByType(eTaskType.Main).Count <= 0)
            {
                return ;
            }
            var task = _taskModel.GetTaskListByType(eTaskType.Main)[0];
            if (task.IsFinish())
            { 
                return;
            }
            // Only tasks configured with ifIndex 1 jump anywhere when tapped.
            if (task.Config.ifIndex != 1) return;
            TaskInfo.DoJump(task);
        }
        
        #region 金币任务提示
        /// <summary>
        /// 通知：任务加入列表提示框
        /// </summary>
        /// <param name="event"></param>
        private void ShowTaskTips(Event @event)
        {
            if(!(@event is TaskAdd2WaitingListEvent evt))
                return;
            // The registered handler is this Event overload; it forwards the task id to the
            // view-level method.
            ShowTaskTipsView(evt.taskId);
        }

        private void ShowTaskTipsView(uint taskId)
        {
            // The tips view is created on first use and the tip is shown inside the callback;
            // after that, tips go straight to the pool.
            if (_uiTaskTipsView == null)
            {
                UIManager.CreateView(eVIEW_ID.TASK_TIPS_VIEW, view =>
                {
                    _uiTaskTipsView = view as UITaskTipsView;
                    UIManager.ShowView(_uiTaskTipsView.Uuid);
                    ShowTaskTips(taskId);
                });
            }
            else
            {
                ShowTaskTips(taskId);
            }
        }

        private void ShowTaskTips(uint taskId)
        {
            var view = UIManager.GetView(eVIEW_ID.TASK_FINISH_VIEW);
            // Tips are suppressed while the task finish view is shown, and the analytics event is
            // then skipped as well.
            if (view != null && view.IsShowed)
                return;

            GetTaskTipsItem().Show(taskId);
            GameAnalytics.NewBusinessEvent("task_finish",$"{{\"ID\":{taskId},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");
        }
        
        private TaskTipsItem GetTaskTipsItem()
        {
            foreach (var item in _taskTipsItems)
            {
                if (!item.IsShowed)
                {
                    return item;
                }
            }

            // A new tip is cloned from the template and deactivated before Show, so Show starts
            // from a hidden item.
            var newItem = new TaskTipsItem(_uiTaskTipsView.go_taskTips.Clone());
            _taskTipsItems.Add(newItem);
            newItem.root.SetActivate(false);
            return newItem;
        }
        #endregion
    }
}
