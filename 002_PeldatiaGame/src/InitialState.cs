/*
 * Drives first-boot startup: constructing the state subscribes to the table-load event, sets
 * transitions to Login, GameWorld and Lobby, and enters at once. Enter starts shader, font,
 * language, table, registration, atlas and manager tasks through AsyncHelper.Parallel, raising
 * UIPatcherView.InitialProgressBar and logging timestamps, and the completion callback sets
 * _enterTaskExecuteFinish. OnUpdate, attached in Enter, runs each frame until that flag and the
 * three table flags are set, may JIT-prewarm, detaches itself and moves GameStateMgr to Login.
 * PrewarmApp sets object-pool parameters, and JitPrewarmCoroutine spreads type prewarming across
 * yields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Peldatia.Base;
using Peldatia.FirmWare;
using Peldatia.Framework.Common;
using Peldatia.Framework;
using Peldatia.Game;
using ParticleSystem = UnityEngine.ParticleSystem;
using TrailRenderer = UnityEngine.TrailRenderer;
using Animator = UnityEngine.Animator;
using UIVertex = UnityEngine.UIVertex;
using BoneWeight = UnityEngine.BoneWeight;
using Vector4 = UnityEngine.Vector4;

namespace Peldatia.Game
{
    public sealed class InitialState : GameStateMgr.State
    {
        /// <summary>
        /// Set false at the start of Enter and true only in the Parallel completion callback;
        /// OnUpdate returns early while it is false, so Login is never requested before the startup
        /// task list has reported back.
        /// </summary>
        private bool _enterTaskExecuteFinish;

        /// <summary>
        /// Static seed list for JitPrewarmCoroutine, which appends the RedPointEvent types and any
        /// extra types to it and then prewarms each entry in order.
        /// </summary>
        private static readonly List<Type> _jitPrewarmTypes = new List<Type>
        {
            typeof(HashSet<ulong>),
            typeof(Dictionary<int, float>),
            typeof(HashSet<ulong>),
        };

        /// <summary>
        /// The transition table and the event subscription are set up before Enter is called, so
        /// the AllTableLoadFinishEvent handler is already registered when the table loading that
        /// Enter starts can emit it; boot work begins as soon as the state is constructed.
        /// </summary>
        public InitialState() 
        {
            state = StateCode.Initial;

            // All three targets use the base Exit directly, with no teardown specific to this
            // state.
            toNext[(int)StateCode.Login] = Exit;
            toNext[(int)StateCode.GameWorld] = Exit;
            toNext[(int)StateCode.Lobby] = Exit;

            RegisterEvent();

            Enter();
        }

        private void RegisterEvent()
        {
            EventEmitter.Register(typeof(AllTableLoadFinishEvent), AllTableLoadFinishedEvent);
        }

        /// <summary>
        /// RedPointManager is initialised from this event, separately from the startup task list
        /// and its completion callback; the event argument is not read.
        /// </summary>
        private void AllTableLoadFinishedEvent(Event e)
        {
            RedPointManager.Initial();
        }
        
        /// <summary>
        /// Maps each SystemEntry key to a new controller instance. It runs once, in a startup task
        /// right after RegisterView, so later OpenSystem calls for GuideSystem, SceneController and
        /// SDKStartUp in the other states find the entries registered here.
        /// </summary>
        private void RegisterController()
        {
            ControllerManager.RegisterController(SystemEntry.TipsController, new TipsController());
            ControllerManager.RegisterController(SystemEntry.GuideSystem, new GuideController());
            ControllerManager.RegisterController(SystemEntry.GMController, new GMController());
            ControllerManager.RegisterController(SystemEntry.FlyRes, new FlyIconController());
            ControllerManager.RegisterController(SystemEntry.SettingController, new SettingController());
            ControllerManager.RegisterController(SystemEntry.SDKStartUp, new SDKStartUpController());
            ControllerManager.RegisterController(SystemEntry.BtnTips, new BtnTipsController());
            ControllerManager.RegisterController(SystemEntry.Gift, new GiftController());
            ControllerManager.RegisterController(SystemEntry.SceneController, new SceneController());
            ControllerManager.RegisterController(SystemEntry.RoomBuilding, new RoomBuildingController());
            ControllerManager.RegisterController(SystemEntry.BuildFaster, new BuildFasterController());
            ControllerManager.RegisterController(SystemEntry.RoomInfo, new RoomInfoController());
            ControllerManager.RegisterController(SystemEntry.HomePage, new HomePageController());
            ControllerManager.RegisterController(SystemEntry.PrisonController, new PrisonsController());
            ControllerManager.RegisterController(SystemEntry.TimeBehavior, new TimeBehaviorViewController());
            ControllerManager.RegisterController(SystemEntry.StaffController, new StaffController());
            ControllerManager.RegisterController(SystemEntry.StaffViewController, new StaffManagerViewController());
            ControllerManager.RegisterController(SystemEntry.TaskViewController, new TaskViewController());
            ControllerManager.RegisterController(SystemEntry.StatisticController, new StatisticController());
            ControllerManager.RegisterController(SystemEntry.PatientViewController, new PatientViewController());
            ControllerManager.RegisterController(SystemEntry.AdViewController, new AdViewController());
            ControllerManager.RegisterController(SystemEntry.DoubleTimeController, new DoubleTimeViewController());
            ControllerManager.RegisterController(SystemEntry.MapController, new MapController());
            ControllerManager.RegisterController(SystemEntry.LightController, new LightController());
            ControllerManager.RegisterController(SystemEntry.OfflineViewController, new OfflineViewController());
            ControllerManager.RegisterController(SystemEntry.SceneLoadingController, new SceneLoadingController());
            ControllerManager.RegisterController(SystemEntry.PatientDetailController, new PatientDetailController());
            ControllerManager.RegisterController(SystemEntry.RewardShow, new RewardShowController());
            ControllerManager.RegisterController(SystemEntry.ShopController, new ShopController());
            ControllerManager.RegisterController(SystemEntry.DailyReportController, new DailyReportController());
            ControllerManager.RegisterController(SystemEntry.BlackHouseAdController, new BlackHouseAdController());
            ControllerManager.RegisterController(SystemEntry.CgMaskController, new CGMaskController());
        }

        /// <summary>
        /// Binds each eVIEW_ID to its view type through the generic parameter; it runs in the same
        /// startup task as RegisterController, ahead of it.
        /// </summary>
        private void RegisterView()
        {
            UIManager.RegisterView<UIGMView>(eVIEW_ID.GM);
            UIManager.RegisterView<UITipsView>(eVIEW_ID.TIPS_VIEW);
            UIManager.RegisterView<UIPropTipsView>(eVIEW_ID.UI_PROPTIPS_VIEW);
            UIManager.RegisterView<UISettingView>(eVIEW_ID.SETTING_VIEW);
            UIManager.RegisterView<UISDKStartUpView>(eVIEW_ID.SDKSTARTUP_VIEW);
            UIManager.RegisterView<UIStaffBubbleView>(eVIEW_ID.STAFFBUBBLE_VIEW);
            UIManager.RegisterView<UIBtnTipsView>(eVIEW_ID.BTNTIPS_VIEW);
            UIManager.RegisterView<UIGiftView>(eVIEW_ID.GIFT_VIEW);
            UIManager.RegisterView<UIRewardShowView>(eVIEW_ID.REWARDSHOW_VIEW);
            UIManager.RegisterView<UIFlyIconView>(eVIEW_ID.FLYICON_VIEW);
            UIManager.RegisterView<UISDKRealNameView>(eVIEW_ID.REALNAME_VIEW);
            UIManager.RegisterView<UISDKTimeOutView>(eVIEW_ID.AGETIMEOUT_VIEW);
            UIManager.RegisterView<UIGetAwardView>(eVIEW_ID.GETAWARD_VIEW);
            UIManager.RegisterView<UILoginView>(eVIEW_ID.LOGIN_VIEW);
            UIManager.RegisterView<UIRoomBuildingView>(eVIEW_ID.ROOM_BUILDING_VIEW);
            UIManager.RegisterView<UIRoomInfoView>(eVIEW_ID.ROOM_INFO_VIEW);
            UIManager.RegisterView<UIBuildFasterView>(eVIEW_ID.BUILD_FASTER_VIEW);
            UIManager.RegisterView<UIHomePageView>(eVIEW_ID.HOMEPAGE_VIEW);
            UIManager.RegisterView<UITimeBehaviorView>(eVIEW_ID.TIME_BEHAVIOR_VIEW);
            UIManager.RegisterView<UIStaffManagerView>(eVIEW_ID.STAFF_MANAGER_VIEW);
            UIManager.RegisterView<UITaskView>(eVIEW_ID.TASK_VIEW);
            UIManager.RegisterView<UITaskFinishView>(eVIEW_ID.TASK_FINISH_VIEW);
            UIManager.RegisterView<UIStatisticsView>(eVIEW_ID.STATISTIC_VIEW);
            UIManager.RegisterView<UIPatientsView>(eVIEW_ID.PATIENTS_VIEW);
            UIManager.RegisterView<UIRiotView>(eVIEW_ID.RIOT_VIEW);
            UIManager.RegisterView<UISpeedUpView>(eVIEW_ID.SPEEDUP_VIEW);
            UIManager.RegisterView<UIAdView>(eVIEW_ID.AD_VIEW);
            UIManager.RegisterView<UIDoubleTimeView>(eVIEW_ID.DOUBLETIME_VIEW);
            UIManager.RegisterView<UIMapView>(eVIEW_ID.MAP_VIEW);
            UIManager.RegisterView<UITaskTipsView>(eVIEW_ID.TASK_TIPS_VIEW);
            UIManager.RegisterView<UIQQView>(eVIEW_ID.QQ_VIEW);
            UIManager.RegisterView<UIOfflineView>(eVIEW_ID.OFFLINE_VIEW);
            UIManager.RegisterView<UISceneLoadingView>(eVIEW_ID.SCENE_LOAD_VIEW);
            UIManager.RegisterView<UIStatsSecondaryView>(eVIEW_ID.STATISTIC_SUB_VIEW);
            UIManager.RegisterView<UIStatsThirdlyView>(eVIEW_ID.STATISTIC_THIRD_VIEW);
            UIManager.RegisterView<UIPatientDetailView>(eVIEW_ID.PATIENTS_DETAIL_VIEW);
            UIManager.RegisterView<UISignView>(eVIEW_ID.SIGN_VIEW);
            UIManager.RegisterView<UIShopView>(eVIEW_ID.SHOP_VIEW);
            UIManager.RegisterView<UIDailyReportView>(eVIEW_ID.DAILYREPORT_VIEW);
            UIManager.RegisterView<UICashStationView>(eVIEW_ID.CASHSTATION_VIEW);
            UIManager.RegisterView<UIBlackHouseAdView>(eVIEW_ID.BLACKHOUSEAD_VIEW);
            UIManager.RegisterView<UICgMaskView>(eVIEW_ID.CGMASK_VIEW);
        }

        protected override void Enter()
        {
            base.Enter();
            ULogger.Dbg(ULogModule.None, "启动时间，初始化状态开始 {0}", TimerMgr.RealtimeSinceStartup);
            // Reset before the update hook is attached, so OnUpdate cannot act on a true value
            // left over from an earlier entry.
            _enterTaskExecuteFinish = false;
            
            DBLiteMgr.StartUpdate();
            ChannelDefine.InitChannel();
            PlatformExtension.InitPhoneBenchLevel();
            // Progress starts at 0 and is raised by the steps below: 10 when table loading begins,
            // 20 after it, 25 after registration, 30 after manager setup, 35 in the completion
            // callback, and 40 in OnUpdate just before switching to Login.
            UIPatcherView.InitialProgressBar = 0;

            GameAnalytics.NewBusinessEvent("init", "{\"success\":\"0\"}");// 游戏启动
            
            // Attached before the tasks start; OnUpdate removes itself once it has requested
            // Login, so it is polled only while the boot is pending.
            GlobalAdaptor.Instance.monoAdaptor.update += OnUpdate;
            // Each task gets a callback that takes an int result code; the inline tasks report 0,
            // while the shader, font, language and atlas loaders receive the callback directly and
            // report their own code.
            var taskQuery = new List<Action<Action<int>>>
            {
                LoaderMgr.PreloadShaderBundle,
                DefaultFont.LoadDefaultFont,
                LanguageData.Init,
                (cb)=>
                {
                    ULogger.Dbg(ULogModule.None, "启动时间，表开始加载 {0}", TimerMgr.RealtimeSinceStartup);
                    UIPatcherView.InitialProgressBar = 10;
                    // cb(0) is called inside the load callback, so this task completes only after
                    // LoadScTable calls back, and it reports before the progress is raised to 20.
                    TableMgr.LoadScTable(() =>
                    {
                        cb(0);
                        UIPatcherView.InitialProgressBar = 20;
                        ULogger.Dbg(ULogModule.None, "启动时间，表加载完成 {0}", TimerMgr.RealtimeSinceStartup);
                    });
                },
                (cb) =>
                {
                    RegisterView();
                    RegisterController();
                    RedPointGameService.Init();
                    
                    ULogger.Dbg(ULogModule.None, "启动时间，红点初始化完成 {0}", TimerMgr.RealtimeSinceStartup);
                    UIPatcherView.InitialProgressBar = 25;
                    cb(0);
                },
                (cb) =>
                {
                    AtlasMgr.LoadCommonAtlas(cb, new[]{"common", "Icon", "Bubble", "Room"});
                },
                (cb) =>
                {
                    AudioManager.Init();
                    UIManager.InitLayerParent();
                    UIPatcherView.InitialProgressBar = 30;
                    
                    ULogger.Dbg(ULogModule.None, "启动时间，管理类初始化完成 {0}", TimerMgr.RealtimeSinceStartup);
                    cb(0);
                },
            };
            AsyncHelper.Parallel(taskQuery, code =>
            {
                // A nonzero code is only logged, as a LocalCode; _enterTaskExecuteFinish is still
                // set, so startup moves on to Login even when a task failed.
                if (code != 0)
                {
                    ULogger.Error(ULogModule.None, "Enter initial state not complete all tasks ,return code : {0}", (LocalCode)code);
                }

                ULogger.Dbg(ULogModule.None, "初始化状态结束 {0}", TimerMgr.RealtimeSinceStartup);
                _enterTaskExecuteFinish = true;
                UIPatcherView.InitialProgressBar = 35;
            }, true);
        }
        
        /// <summary>
        /// Polled each frame from the mono adaptor; it proceeds only when both the startup tasks
        /// and all three table flags are done, so neither one finishing alone is enough.
        /// </summary>
        private void OnUpdate(MonoAdaptor adaptor)
        {
            if (!_enterTaskExecuteFinish)
            {
                return;
            }
            
            // 等待配置表加载完成再进入登录界面
            if(!TableMgr.table1Loaded|| !TableMgr.table2Loaded || !TableMgr.tableNLoaded)
            {
                return;
            }

            if (!PackageSetting.Instance.RunWithHybridCLR)
            {
                Peldatia.Framework.Entry.JitPrewarm();
            }

            UIPatcherView.InitialProgressBar = 40;
            ULogger.Dbg(ULogModule.None, "启动时间，开始打开基础系统 {0}", TimerMgr.RealtimeSinceStartup);
            
            // Detaching before Next makes the transition request happen exactly once; otherwise
            // the same checks would pass again on the next frame and call Next repeatedly.
            GlobalAdaptor.Instance.monoAdaptor.update -= OnUpdate;
            
            GameStateMgr.Next(StateCode.Login);
        }
        
        // ========== 预设热点容器池参数 ==========
        private void PrewarmApp(List<Type> genericTypes)
        {
            // 集合池
            CapacitiblePool<CapList<Action<System.Action<int>>>>.SetPoolParam(0, new PoolParam(32, 512));

            // 动效 / 特效池
            CapacitiblePool<CapList<ParticleSystem>>.SetPoolParam(0, new PoolParam(128, 512));
            CapacitiblePool<CapList<TrailRenderer>>.SetPoolParam(0, new PoolParam(128, 512));
            CapacitiblePool<CapList<Animator>>.SetPoolParam(0, new PoolParam(128, 512));

            // UIVertex 四级池
            CapacitiblePool<CapList<UIVertex>>.SetPoolParam(0, new PoolParam(2, 8));
            // Indices 1 to 3 repeat index 0's parameters, so all four UIVertex pool slots are
            // configured alike; pools are keyed by the generic type and this index.
            CapacitiblePool<CapList<UIVertex>>.SetPoolParam(1, new PoolParam(2, 8));
            CapacitiblePool<CapList<UIVertex>>.SetPoolParam(2, new PoolParam(2, 8));
            CapacitiblePool<CapList<UIVertex>>.SetPoolParam(3, new PoolParam(2, 8));

            // 字典 + 列表池
            CapacitiblePool<CapList<uint>>.SetPoolParam(0, new PoolParam(64, 128));
            CapacitiblePool<CapDictionary<uint, long>>.SetPoolParam(0, new PoolParam(32, 128));
            // The same dictionary type at index 1 gets its own parameters, larger than those at
            // index 0, so slots of one type are configured independently.
            CapacitiblePool<CapDictionary<uint, long>>.SetPoolParam(1, new PoolParam(64, 256));
            CapacitiblePool<CapDictionary<uint, string>>.SetPoolParam(0, new PoolParam(64, 128));

            // 蒙皮网格池
            CapacitiblePool<CapList<BoneWeight>>.SetPoolParam(0, new PoolParam(8, 8));
            CapacitiblePool<CapList<Vector4>>.SetPoolParam(0, new PoolParam(8, 16));
            CapacitiblePool<CapList<Vector4>>.SetPoolParam(1, new PoolParam(8, 16));
            
            // Effect 列表池
            CapacitiblePool<CapList<Effect>>.SetPoolParam(0, new PoolParam(64, 256));

            // 排序列表池
            CapacitiblePool<CapList<CustomSortStruct>>.SetPoolParam(0, new PoolParam(16, 1024));
        }

        // 分帧预热：每帧 1-2 个类型，耗时均匀散开，避免启动帧 spike
        private static IEnumerator JitPrewarmCoroutine(List<Type> genericTypes)
        {
            // 反射枚举一次 Table 程序集，加入所有 RedPointEvent 子类。
            var tableTypes = typeof(Table).Assembly.GetTypes()
                .Where(t => typeof(RedPointEvent).IsAssignableFrom(t));
            // IsAssignableFrom also matches RedPointEvent itself if it is declared in that
            // assembly, as well as abstract and indirect subclasses, so every such type is
            // appended.
            _jitPrewarmTypes.AddRange(tableTypes);

            // A null genericTypes skips the extra types.
            if (genericTypes != null)
                _jitPrewarmTypes.AddRange(genericTypes);

            // The count is read once, after both appends, so the loop covers exactly the seed
            // types plus what was just added.
            int preCount = _jitPrewarmTypes.Count;
            for (int i = 0; i < preCount; i++)
            {
                Peldatia.Framework.Entry.JitPrewarm(_jitPrewarmTypes[i]);
                // Yields after even indices, so the first step prewarms one type and each later
                // step two: with 8 entries the indices split as 0 | 1,2 | 3,4 | 5,6 | 7, giving 1,
                // 2, 2, 2 and a final 1 with no trailing yield.
                if (i % 2 == 0) yield return 1; 
            }
        }
    }
}
