/*
 * Keeps one shared instance of each game event type as a static member, so code that raises an
 * event and code that handles it both reach the same object through EventCollection rather than
 * through each other. Static initializers build every instance before the class is first used, and
 * nothing in the shown code assigns a new one. Members take three forms: getter-only properties,
 * properties with a private setter, and public fields that any code may overwrite. The payload
 * classes at the end derive from Event, and because only one instance of each is kept, their
 * fields hold whatever was written last.
 */
using Peldatia.Game.Tables;
using UnityEngine;

namespace Peldatia.Game
{
    /// <summary>
    /// 作为事件和处理方法之间的中介。
    /// </summary>
    public static class EventCollection
    {
        #region 引导系统
        /// <summary>
        /// Start of the guide-system group. A getter-only auto-property can't be reassigned after
        /// initialization, so a subscriber may cache this reference and it will always match what
        /// other code reads here.
        /// </summary>
        public static GuideLogicConditionEvent GuideLogicConditionEvent { get; } = new GuideLogicConditionEvent();
        /// <summary>
        /// A distinct type and instance from GuideLogicConditionEvent. Its payload adds a guide
        /// function and a view root to the condition flag, so handlers can tell which view the
        /// condition belongs to.
        /// </summary>
        public static GuideLogicConditionEventCleanPet GuideLogicConditionEventCleanPet { get; } = new GuideLogicConditionEventCleanPet();
        /// <summary>
        /// The payload names the view, the node inside it whose status changed, and the new status.
        /// A single shared instance means those three fields are overwritten together by each
        /// sender.
        /// </summary>
        public static GuiLogicUINodeStatusChangeEvent GuiLogicUINodeStatusChangeEvent { get; } = new GuiLogicUINodeStatusChangeEvent();
        /// <summary>
        /// GuideSceneClickEvent declares no payload fields, so the fact that it is raised is the
        /// whole message.
        /// </summary>
        public static GuideSceneClickEvent GuideSceneClickEvent { get; } = new GuideSceneClickEvent();
        /// <summary>
        /// The start event carries a target entity and a SceneEventType. The end event below
        /// carries only a SceneEventEndType, so a handler that needs the target at the end has to
        /// keep it from the start.
        /// </summary>
        public static GuideSceneStartEvent GuideSceneStartEvent { get; } = new GuideSceneStartEvent();
        /// <summary>
        /// Pairs with GuideSceneStartEvent but uses a different enum for its type field.
        /// </summary>
        public static GuideSceneEndEvent GuideSceneEndEvent { get; } = new GuideSceneEndEvent();
        /// <summary>
        /// EnterSceneEvent carries a scene id. It is a separate type and instance from
        /// SceneEnterEvent in the scene-switching group further down.
        /// </summary>
        public static EnterSceneEvent EnterSceneEvent { get; } = new EnterSceneEvent();
        /// <summary>
        /// EnoughToBuild has no Event suffix in its name but is exposed and shared like the others.
        /// Its payload is a single build id.
        /// </summary>
        public static EnoughToBuild EnoughToBuild { get; } = new EnoughToBuild();
        #endregion

        #region Home界面
        /// <summary>
        /// Home-screen group, with one shared getter-only instance as elsewhere in this class.
        /// </summary>
        public static PushAdWaitToShowEvent PushAdWaitToShowEvent { get; } = new PushAdWaitToShowEvent();
        /// <summary>
        /// A separate type from FurZoomAndNeedMoneyEvent in the camera group, although both names
        /// combine showing something with a money amount.
        /// </summary>
        public static OpenBuildViewAndNeedMoneyEvent OpenBuildViewAndNeedMoneyEvent { get; } = new OpenBuildViewAndNeedMoneyEvent();
        #endregion

        /// <summary>
        /// 背包道具发生变化
        /// </summary>
        public static BagItemUpdateEvent bagItemUpdateEvent = new BagItemUpdateEvent();

        /// <summary>
        /// 展示物品飞向指定UI
        /// </summary>
        public static DisplayFlyIconEvent displayFlyIconEvent { get; } = new DisplayFlyIconEvent();

        /// <summary>
        /// 解锁弹窗
        /// </summary>
        public static RewardShowEvent rewardShowEvent { get; } = new RewardShowEvent();
        /// <summary>
        /// Stands beside rewardShowEvent without a summary. It is its own type and instance, and
        /// the property's name keeps the type's capitalisation while its neighbours start
        /// lower-case.
        /// </summary>
        public static UseItemShowEvent UseItemShowEvent { get; } = new UseItemShowEvent();

        /// <summary>
        /// 小时收入
        /// </summary>
        public static HoursIncomeEvent hoursIncomeEvent = new HoursIncomeEvent();

        /// <summary>
        /// 把Income添加到任务里面
        /// </summary>
        public static AddIncomeToTaskEvent addIncomeToTaskEvent = new AddIncomeToTaskEvent();

        /// <summary>
        /// Getter-only and shared. Its name suggests a loading display, but no state is set on it
        /// here.
        /// </summary>
        public static ShowLoadingEvent ShowLoadingEvent { get; } = new ShowLoadingEvent();

        /// <summary>
        /// 游戏状态改变开始事件
        /// </summary>
        public static GameStateChangeStartEvent GameStateChangeStartEvent { get; } = new GameStateChangeStartEvent();

        /// <summary>
        /// 游戏状态改变结束事件
        /// </summary>
        public static GameStateChangedFinishEvent GameStateChangedFinishEvent { get; } = new GameStateChangedFinishEvent();


        /// <summary>
        /// Table文件全部加载完成
        /// </summary>
        public static AllTableLoadFinishEvent AllTableLoadFinishEvent { get; } = new AllTableLoadFinishEvent();


        /// <summary>
        /// 地形的射线检测事件
        /// </summary>
        public static RayTerrainEvent RayTerrainEvent { get; } = new RayTerrainEvent();

        //***********************网络相关**************************
        /// <summary>
        /// 玩家主动断开连接
        /// </summary>
        public static InitiativeDisconnectEvent InitiativeDisconnectEvent { get; } = new InitiativeDisconnectEvent();

        /// <summary>
        /// 选角
        /// </summary>
        public static SelectPlayerFinished SelectPlayerFinished { get; } = new SelectPlayerFinished();

        /// <summary>
        /// 调用中文提示的表格
        /// </summary>
        public static TipsEvent TipsEvent { get; } = new TipsEvent();

        /// <summary>
        /// 按钮Id提示
        /// </summary>
        public static BtnTipsEvent BtnTipsEvent { get; } = new BtnTipsEvent();

        /// <summary>
        /// 赚取金币物体提示
        /// </summary>
        public static EarnTipsEvent EarnTipsEvent { get; } = new EarnTipsEvent();

        /// <summary>
        /// 跳转到主页的大厅
        /// </summary>
        public static ShowLobbyEvent ShowLobbyEvent { get; } = new ShowLobbyEvent();
        /// <summary>
        /// reload lobby
        /// </summary>
        public static ShowLobbyRefreshEvent ShowLobbyRefreshEvent { get; } = new ShowLobbyRefreshEvent();
        /// <summary>
        /// 医院等级发生了改变
        /// </summary>
        public static ParkLevelChangeEvent ParkLevelChangeEvent { get; } = new ParkLevelChangeEvent();

        /// <summary>
        /// 道具改变的事件
        /// </summary>
        public static BagItemNumChangeEvent BagItemNumChangeEvent { get; } = new BagItemNumChangeEvent();

        /// <summary>
        /// 星星改变的事件
        /// </summary>
        public static StarChangeEvent StarChangeEvent { get; } = new StarChangeEvent();

        /// <summary>
        /// 钻石改变的事件
        /// </summary>
        public static DiamondChangeEvent DiamondChangeEvent { get; } = new DiamondChangeEvent();

        /// <summary>
        /// GM界面
        /// </summary>
        public static GMEvent GMEvent { get; } = new GMEvent();

        /// <summary>
        /// 播放飞行动画
        /// </summary>
        public static DisPlayExpAniEvent DisPlayExpAniEvent { get; } = new DisPlayExpAniEvent();

        /// <summary>
        /// 当前货币不足
        /// </summary>
        public static DisCurrencyAniEvent DisCurrencyAniEvent { get; } = new DisCurrencyAniEvent();


        /// <summary>
        /// 播放飞行动画
        /// </summary>
        public static DisPlayFlyResEvent DisPlayFlyResEvent { get; } = new DisPlayFlyResEvent();

        /// <summary>
        /// CG动画完成触发事件
        /// </summary>
        public static CGFinishEvent CGFinishEvent { get; } = new CGFinishEvent();

        /// <summary>
        /// 播放赚取金币特效
        /// </summary>
        public static DisplayEarnEvent displayEarnEvent = new DisplayEarnEvent();
        
        /// <summary>
        /// refreshCashEarn is a public field, not a property. Any code can assign a new instance to
        /// it, and code that kept the earlier object would then hold a different one from later
        /// readers.
        /// </summary>
        public static RefreshCashEarn refreshCashEarn = new RefreshCashEarn();

        /// <summary>
        /// displayButtonAnimEvent is also a plain public field, so it can be replaced from outside
        /// this class in the same way as refreshCashEarn.
        /// </summary>
        public static DisplayButtonAnimEvent displayButtonAnimEvent = new DisplayButtonAnimEvent();

        /// <summary>
        /// 新手引导阶段目标完成
        /// </summary>
        public static GuideGroupFinishEvent GuideGroupFinishEvent { get; } = new GuideGroupFinishEvent();

        /// <summary>
        /// 移动建筑的事件
        /// </summary>
        public static MoveBuildingEvent MoveBuildingEvent { get; } = new MoveBuildingEvent();

        /// <summary>
        /// 游戏时间的事件
        /// </summary>
        public static GameTimeHourChangeEvent GameTimeHourChangeEvent { get; } = new GameTimeHourChangeEvent();

        /// <summary>
        /// 一天开始了
        /// </summary>
        public static GameTimeNewDayEvent GameTimeNewDayEvent { get; } = new GameTimeNewDayEvent();

        /// <summary>
        /// 请求某个资源加载成功的事件
        /// </summary>
        public static SomeAssetLoadEvent SomeAssetLoadEvent { get; } = new SomeAssetLoadEvent();

        /// <summary>
        /// 雇佣了一个员工
        /// </summary>
        public static StaffHireEvent StaffHireEvent { get; } = new StaffHireEvent();
        /// <summary>
        /// 员工创建完成
        /// </summary>
        public static StaffCreateFinishEvent StaffCreateFinishEvent { get; } = new StaffCreateFinishEvent();

        /// <summary>
        /// 解雇了一个员工
        /// </summary>
        public static StaffFireEvent StaffFireEvent { get; } = new StaffFireEvent();

        /// <summary>
        /// 把某个病人的某个状态检查一遍
        /// </summary>
        public static PatientCheckDoneEvent PatientCheckDoneEvent { get; } = new PatientCheckDoneEvent();

        /// <summary>
        /// 让某个病人去跟随经理
        /// </summary>
        public static FollowPatientEvent FollowPatientEvent { get; } = new FollowPatientEvent();

        /// <summary>
        /// 让某个经理去跟随
        /// </summary>
        public static AddManagerEvent AddManagerEvent { get; } = new AddManagerEvent();

        /// <summary>
        /// The counterpart of AddManagerEvent. The two are separate types and instances, so adding
        /// and removing are never delivered through the same object.
        /// </summary>
        public static RemoveManagerEvent RemoveManagerEvent { get; } = new RemoveManagerEvent();

        /// <summary>
        /// 病人结束了与员工的互动
        /// </summary>
        public static PatientEndInteractWithStaffEvent PatientEndInteractWithStaffEvent { get; } = new PatientEndInteractWithStaffEvent();

        /// <summary>
        /// 员工脱离正轨
        /// </summary>
        public static StaffWarningEvent StaffWarningEvent { get; } = new StaffWarningEvent();

        /// <summary>
        /// 物品收益改变
        /// </summary>
        public static InComeChangeEvent InComeChangeEvent { get; } = new InComeChangeEvent();

        /// <summary>
        /// 病人请求舍友查看病情
        /// </summary>
        public static ShowBusTipsEvent ShowBusTipsEvent { get; } = new ShowBusTipsEvent();

        /// <summary>
        /// 时间行为开始
        /// </summary>
        public static TimeBehaviourStartEvent TimeBehaviourStartEvent { get; } = new TimeBehaviourStartEvent();

        /// <summary>
        /// 打开快速领取界面
        /// </summary>
        public static ShowSpeedUpViewEvent ShowSpeedUpViewEvent { get; } = new ShowSpeedUpViewEvent();

        /// <summary>
        /// 广告按钮显示
        /// </summary>
        public static ShowAdItemEvent ShowAdItemEvent { get; } = new ShowAdItemEvent();
        /// <summary>
        /// 广告按钮隐藏
        /// </summary>
        public static HideAdItemEvent HideAdItemEvent { get; } = new HideAdItemEvent();

        /// <summary>
        /// 主场景状态切换通知
        /// </summary>
        public static HomepageStateChangeEvent HomepageStateChangeEvent { get; } = new HomepageStateChangeEvent();

        /// <summary>
        /// 收集已安装但没有使用的背包道具，默认使用倍收道具，当没有则关闭
        /// </summary>
        public static NoItemEvent NoItemEvent { get; } = new NoItemEvent();

        /// <summary>
        /// 开启离线收益系统
        /// </summary>
        public static OpenOfflineSystemEvent OpenOfflineSystemEvent { get; } = new OpenOfflineSystemEvent();

        /// <summary>
        ///关闭离线收益系统
        /// </summary>
        public static CloseOfflineSystemEvent CloseOfflineSystemEvent { get; } = new CloseOfflineSystemEvent();

        /// <summary>
        /// show income start
        /// </summary>
        public static ShowInComeCacheEvent ShowInComeCacheEvent { get; } = new ShowInComeCacheEvent();

        /// <summary>
        /// 打开日报
        /// </summary>
        public static OpenDailyReportEvent OpenDailyReportEvent { get; } = new OpenDailyReportEvent();

        /// <summary>
        /// 增加日报的统计
        /// </summary>
        public static AddDailyReportEventCount AddDailyReportEventCount { get; } = new AddDailyReportEventCount();

        /// <summary>
        /// 广告界面按钮变化
        /// </summary>
        public static HomepageAdItemChangeEvent HomepageAdItemChangeEvent { get; } = new HomepageAdItemChangeEvent();

        /// <summary>
        /// 收获离线收益事件
        /// </summary>
        public static TakeOfflineEvent TakeOfflineEvent { get; } = new TakeOfflineEvent();
        /// <summary>
        /// 重新加载广告界面按钮
        /// </summary>
        public static RefreshAdItemEvent RefreshAdItemEvent { get; } = new RefreshAdItemEvent();

        /// <summary>
        /// SDK 回调Unity
        /// </summary>
        public static SdkCallUnityEvent SdkCallUnityEvent { get; } = new SdkCallUnityEvent();

        /// <summary>
        /// 客户端通知SDK登录
        /// </summary>
        public static Game2SdkLoginEvent Game2SdkLoginEvent { get; } = new Game2SdkLoginEvent();

        /// <summary>
        /// 客户端通知SDK登出
        /// </summary>
        public static Game2SdkLogoutEvent Game2SdkLogoutEvent { get; } = new Game2SdkLogoutEvent();

        /// <summary>
        /// 客户端通知SDK退出
        /// </summary>
        public static Game2SdkExitEvent Game2SdkExitEvent { get; } = new Game2SdkExitEvent();

        /// <summary>
        /// 客户端通知SDK下单购买
        /// </summary>
        public static Game2SDKOderBuyEvent Game2SdkOderBuyEvent { get; } = new Game2SDKOderBuyEvent();

        /// <summary>
        /// 客户端通知SDK内购
        /// </summary>
        public static Game2SDKPayEvent Game2SdkPayEvent { get; } = new Game2SDKPayEvent();

        /// <summary>
        /// 解锁员工
        /// </summary>
        public static UnlockManagerEvent unlockManagerEvent { get; } = new UnlockManagerEvent();

        /// <summary>
        /// 打开统计
        /// </summary>
        public static OpenStatisticsEvent openStatisticsEvent { get; } = new OpenStatisticsEvent();

        /// <summary>
        /// 跳转到人员-病人
        /// </summary>
        public static JumpToStaffPatientViewEvent jumpToStaffPatientViewEvent { get; } = new JumpToStaffPatientViewEvent();
        /// <summary>
        /// 更新聊天内容
        /// </summary>
        public static SendChatEvent sendChatEvent = new SendChatEvent();
        
        /// <summary>
        /// 点击家具后界面开关和购买状态变更
        /// </summary>
        public static SelectRoomUIInfoEvent selectRoomUIInfoEvent { get; } = new SelectRoomUIInfoEvent();

        /// <summary>
        /// show cg mask
        /// </summary>
        public static ShowCgMaskEvent ShowCgMaskEvent { get; } = new ShowCgMaskEvent();
        /// <summary>
        /// Npc属性被改
        /// </summary>
        public static NpcAttributeChangedEvent NpcAttributeChanged { get; } = new NpcAttributeChangedEvent();
        /// <summary>
        /// 暴乱类型改变
        /// </summary>
        public static RiotTypeChangeEvent RiotTypeChange { get; } = new RiotTypeChangeEvent();
        /// <summary>
        /// 暴乱中死亡了
        /// </summary>
        public static DeathInRiotEvent DeathInRiot { get; } = new DeathInRiotEvent();

        /// <summary>
        /// 护士治疗血量最低的
        /// </summary>
        public static HealingLowestHpStaffEvent HealingLowestHpStaff { get; } = new HealingLowestHpStaffEvent();

        /// <summary>
        /// 进入黑房间
        /// </summary>
        public static EntryBlackRoomEvent EntryBlackRoom { get; } = new EntryBlackRoomEvent();
        /// <summary>
        /// 暴乱警报
        /// </summary>
        public static RiotOrAlarmEvent RiotOrAlarmEvent { get; } = new RiotOrAlarmEvent();
        /// <summary>
        /// 区域收入改变
        /// </summary>
        public static RegionStateChangeEvent RegionStateChangeEvent { get; } = new RegionStateChangeEvent();

        /// <summary>
        /// 房间状态改变
        /// </summary>
        public static RoomStateChangeEvent RoomStateChangeEvent { get; } = new RoomStateChangeEvent();

        /// <summary>
        /// 家具升级
        /// </summary>
        public static FurLvUpEvent FurLvUpEvent { get; } = new FurLvUpEvent();

        /// <summary>
        /// 物体状态改变
        /// </summary>
        public static EnergyChangeEvent EnergyChangeEvent { get; } = new EnergyChangeEvent();

        /// <summary>
        /// AttributesChangeEvent is a different type from NpcAttributeChangedEvent, which is
        /// exposed as NpcAttributeChanged. Each has its own instance.
        /// </summary>
        public static AttributesChangeEvent AttributesChangeEvent { get; } = new AttributesChangeEvent();

        /// <summary>
        /// FurUpgradedEvent and FurLvUpEvent are two separate types. Code that reacts to a
        /// furniture upgrade must use the one its sender raises.
        /// </summary>
        public static FurUpgradedEvent FurUpgradedEvent { get; } = new FurUpgradedEvent();

        /// <summary>
        /// Separate from BuildingUpgradeEvent further down. Each building-related notice has its
        /// own type and instance.
        /// </summary>
        public static BuildingModelChangeDoneEvent BuildingModelChangeDoneEvent { get; } = new BuildingModelChangeDoneEvent();

        /// <summary>
        /// Getter-only with no summary. Like the rest, it is created once and shared.
        /// </summary>
        public static CloseBuildingViewEvent CloseBuildingViewEvent { get; } = new CloseBuildingViewEvent();

        #region CrimeCity 罪恶之城
        /// <summary>
        /// CureEvent is the only member in the CrimeCity region.
        /// </summary>
        public static CureEvent CureEvent { get; } = new CureEvent();
        #endregion

        #region 场景切换
        /// <summary>
        /// 进入场景
        /// </summary>
        public static SceneEnterEvent SceneEnterEvent { get; } = new SceneEnterEvent();

        /// <summary>
        /// 场景开始加载
        /// </summary>
        public static SceneLoadStart SceneLoadStart { get; } = new SceneLoadStart();

        /// <summary>
        /// 场景加载结束
        /// </summary>
        public static SceneLoadFinish SceneLoadFinish { get; } = new SceneLoadFinish();
        #endregion


        #region 相机
        /// <summary>
        /// 相机缩放至目标
        /// </summary>
        public static CameraZoomTargetEvent CameraZoomTargetEvent { get; } = new CameraZoomTargetEvent();

        /// <summary>
        /// 相机跟随目标
        /// </summary>
        public static CameraFollowTargetEvent CameraFollowTargetEvent { get; } = new CameraFollowTargetEvent();

        /// <summary>
        /// 相机恢复
        /// </summary>
        public static CameraResumeEvent CameraResumeEvent { get; } = new CameraResumeEvent();

        /// <summary>
        /// 相机抖动
        /// </summary>
        public static CameraShakeEvent CameraShakeEvent { get; } = new CameraShakeEvent();

        /// <summary>
        /// 家具被放大
        /// </summary>
        public static FurZoomEvent FurZoomEvent { get; } = new FurZoomEvent();

        /// <summary>
        /// 家具被放大,并需要主界面显示特定数值
        /// </summary>
        public static FurZoomAndNeedMoneyEvent FurZoomAndNeedMoneyEvent { get; } = new FurZoomAndNeedMoneyEvent();

        /// <summary>
        /// Sits in the camera group beside FurZoomEvent. Zooming on a room and zooming on a region
        /// use separate event types.
        /// </summary>
        public static RoomZoomEvent RoomZoomEvent { get; } = new RoomZoomEvent();

        /// <summary>
        /// The region-level counterpart of RoomZoomEvent, with its own instance.
        /// </summary>
        public static RegionZoomEvent RegionZoomEvent { get; } = new RegionZoomEvent();

        /// <summary>
        /// A single event covers clicks on either a region or a room, unlike the zoom events, which
        /// have one type per target.
        /// </summary>
        public static ClickRegionOrRoomEvent ClickRegionOrRoomEvent { get; } = new ClickRegionOrRoomEvent();

        /// <summary>
        /// 垃圾被移除	
        /// </summary>
        public static CreateTrashEvent CreateTrashEvent { get; } = new CreateTrashEvent();

        /// <summary>
        /// 家具退出闪光状态
        /// </summary>
        public static FurnitureExitFlashEvent FurnitureExitFlashEvent { get; } = new FurnitureExitFlashEvent();

        /// <summary>
        /// 显示家具的升级特效
        /// </summary>
        public static ShowFurUpgradeEffectEvent ShowFurUpgradeEffectEvent { get; } = new ShowFurUpgradeEffectEvent();

        /// <summary>
        /// 开始暴乱(播放暴乱动画)
        /// </summary>
        public static StartRiotEvent StartRiotEvent { get; } = new StartRiotEvent();

        /// <summary>
        /// Still inside the camera region, which continues through the shop, task and red-point
        /// members up to GetAdRewardEvent before it closes.
        /// </summary>
        public static NurseUpgradedEvent NurseUpgradedEvent { get; } = new NurseUpgradedEvent();

        /// <summary>
        /// A separate type from GameTimeHourChangeEvent and GameTimeNewDayEvent, so skipping time
        /// is announced through its own object.
        /// </summary>
        public static SkipGameTimeEvent SkipGameTimeEvent { get; } = new SkipGameTimeEvent();

        /// <summary>
        /// Getter-only and shared, with no summary, like its neighbours here.
        /// </summary>
        public static TakeReceptionIncomeEvent TakeReceptionIncomeEvent { get; } = new TakeReceptionIncomeEvent();

        /// <summary>
        /// Getter-only and shared. It is distinct from CallBusEvent in the police group.
        /// </summary>
        public static PatientBusLeftEvent PatientBusLeftEvent { get; } = new PatientBusLeftEvent();

        /// <summary>
        /// Distinct from BuildingModelChangeDoneEvent above, so an upgrade and a finished model
        /// change are separate notices.
        /// </summary>
        public static BuildingUpgradeEvent BuildingUpgradeEvent { get; } = new BuildingUpgradeEvent();

        /// <summary>
        /// 家具上显示修复动画
        /// </summary>
        public static FurnitureShowReputationEvent FurnitureShowReputationEvent { get; } = new FurnitureShowReputationEvent();

        /// <summary>
        /// 设置主相机开关
        /// </summary>
        public static MainCamEnableEvent MainCamEnableEvent { get; } = new MainCamEnableEvent();

        /// <summary>
        /// set time map
        /// </summary>
        public static TimeDayChangeEvent TimeDayChangeEvent { get; } = new TimeDayChangeEvent();

        /// <summary>
        /// limi login
        /// </summary>
        public static LimitLoginEvent LimitLoginEvent { get; } = new LimitLoginEvent();

        /// <summary>
        /// limit login tip
        /// </summary>
        public static LimitLoginTipsEvent LimitLoginTipsEvent { get; } = new LimitLoginTipsEvent();

        /// <summary>
        /// shop
        /// </summary>
        public static NewShopEmployeeEvent NewShopEmployeeEvent { get; } = new NewShopEmployeeEvent();

        /// <summary>
        /// shop
        /// </summary>
        public static ShopPurchaseResultEvent ShopPurchaseResultEvent { get; } = new ShopPurchaseResultEvent();
        /// <summary>
        /// shop
        /// </summary>
        public static ShopCheckOrderEvent ShopCheckOrderEvent { get; } = new ShopCheckOrderEvent();

        /// <summary>
        /// go to bonus tab
        /// </summary>
        public static InShopJumpEvent InShopJumpEvent { get; } = new InShopJumpEvent();

        /// <summary>
        /// update task
        /// </summary>
        public static TaskChangeEvent TaskChangeEvent { get; } = new TaskChangeEvent();

        /// <summary>
        /// task state change
        /// </summary>
        public static TaskStatusChangeEvent TaskStatusChangeEvent { get; } = new TaskStatusChangeEvent();

        /// <summary>
        /// task finish
        /// </summary>
        public static TaskFinishEvent TaskFinishEvent { get; } = new TaskFinishEvent();

        /// <summary>
        /// add task into list
        /// </summary>
        public static TaskAdd2WaitingListEvent TaskAdd2WaitingListEvent { get; } = new TaskAdd2WaitingListEvent();

        /// <summary>
        /// param
        /// </summary>
        public static QueueIndexChangeEvent QueueIndexChangeEvent { get; private set; } = new QueueIndexChangeEvent();

        /// <summary>
        /// The private setter lets only EventCollection replace this instance, and no member of the
        /// class does, so in practice it stays the initial object like a getter-only property.
        /// </summary>
        public static RoomItemChangeEvent RoomItemChangeEvent { get; private set; } = new RoomItemChangeEvent();
        
        /// <summary>
        /// 每日签到红点
        /// </summary>
        public static SignRedPointEvent SignRedPointEvent = new SignRedPointEvent();

        /// <summary>
        /// A public field like SignRedPointEvent just above, so code outside this class can assign
        /// a new instance.
        /// </summary>
        public static PatientsViewSpRedDotEvent PatientsViewSpRedDotEvent = new PatientsViewSpRedDotEvent();
        
        /// <summary>
        /// Also has a private setter that nothing here uses, so the instance created here is the
        /// one every reader gets.
        /// </summary>
        public static GetAdRewardEvent GetAdRewardEvent { get; private set; } = new GetAdRewardEvent();
        #endregion
        #region 警局

        /// <summary>
        /// 地扣某个位置被玩家摧毁,该位置可以重建
        /// </summary>
        public static PrisonDestroyEvent PrisonDestroyEvent { get; private set; } = new PrisonDestroyEvent();

        /// <summary>
        /// 玩家在某个地扣重新建了监狱,该位置不可以重建
        /// </summary>
        public static PrisonCreatEvent PrisonCreatEvent { get; private set; } = new PrisonCreatEvent();

        /// <summary>
        /// 呼叫送囚犯警察车
        /// </summary>
        public static CallBusEvent CallBusEvent { get; private set; } = new CallBusEvent();

        /// <summary>
        /// 打开病人信息
        /// </summary>
        public static OpenPatientInfoEvent OpenPatientInfoEvent { get; private set; } = new OpenPatientInfoEvent();

        /// <summary>
        /// 囚犯在某个监狱毕业了	
        /// </summary>
        public static PrisonGraduateEvent PrisonGraduateEvent { get; private set; } = new PrisonGraduateEvent();

        /// <summary>
        /// 监狱的囚犯数量改变了
        /// </summary>
        public static PrisonGraduateCountChangeEvent PrisonGraduateCountChangeEvent { get; private set; } = new PrisonGraduateCountChangeEvent();

        /// <summary>
        /// 击退警车
        /// </summary>
        public static FightPoliceCarEvent FightPoliceCarEvent { get; private set; } = new FightPoliceCarEvent();

        /// <summary>
        /// 击退警车成功
        /// </summary>
        public static FightPoliceCarReachEvent FightPoliceCarReachEvent { get; private set; } = new FightPoliceCarReachEvent();

        /// <summary>
        /// 病人获得警局补贴或罚款
        /// </summary>
        public static PatientPoliceEventEvent PatientPoliceEventEvent { get; private set; } = new PatientPoliceEventEvent();

        /// <summary>
        /// Like most members of the police region, it has a private setter that is never called, so
        /// the initial instance stays.
        /// </summary>
        public static SpPatientCheckInEvent SpPatientCheckInEvent { get; private set; } = new SpPatientCheckInEvent();

        /// <summary>
        /// 睡觉天数变化
        /// </summary>
        public static PatientSleepDayChangeEvent PatientSleepDayChangeEvent { get; private set; } = new PatientSleepDayChangeEvent();

        /// <summary>
        /// 病人过夜
        /// </summary>
        public static PatientSpendNightEvent PatientSpendNightEvent { get; private set; } = new PatientSpendNightEvent();

        /// <summary>
        /// One of five separate types whose names begin with Alarm (update, start, prison end, no
        /// nurse, end). Each has its own instance.
        /// </summary>
        public static AlarmUpdateEvent AlarmUpdateEvent { get; private set; } = new AlarmUpdateEvent();

        /// <summary>
        /// The alarm start event. It is a separate object from RiotOrAlarmEvent in the main list
        /// above.
        /// </summary>
        public static AlarmStartEvent AlarmStartEvent { get; private set; } = new AlarmStartEvent();

        /// <summary>
        /// alarm press end
        /// </summary>
        public static AlarmPrisonEndEvent AlarmPrisonEndEvent { get; private set; } = new AlarmPrisonEndEvent();

        /// <summary>
        /// Another alarm type with its own private-set instance and no summary.
        /// </summary>
        public static AlarmNoNurseEvent AlarmNoNurseEvent { get; private set; } = new AlarmNoNurseEvent();

        /// <summary>
        /// release disease patient from black house
        /// </summary>
        public static ReleaseBlackHousePatient ReleaseBlackHousePatient { get; private set; } = new ReleaseBlackHousePatient();
        
        /// <summary>
        /// A separate type from AlarmPrisonEndEvent, so ending the alarm as a whole and ending it
        /// for a prison are different notices.
        /// </summary>
        public static AlarmEndEvent AlarmEndEvent { get; private set; } = new AlarmEndEvent();

        /// <summary>
        /// patient graduate NUM Change
        /// </summary>
        public static PatientGraduateChange PatientGraduateChange { get; private set; } = new PatientGraduateChange();

        /// <summary>
        /// These four red-point members mix forms. ShopTabRedPointEvent,
        /// PatientTypeListRedPointEvent and DailyReportRedPointEvent are public fields that can be
        /// reassigned, and StaffManagerViewRedPointEvent is getter-only.
        /// </summary>
        public static ShopTabRedPointEvent ShopTabRedPointEvent = new ShopTabRedPointEvent();
        /// <summary>
        /// The only getter-only member among the four red-point events, so its reference can't
        /// change.
        /// </summary>
        public static StaffManagerViewRedPointEvent StaffManagerViewRedPointEvent { get; } = new StaffManagerViewRedPointEvent();
        /// <summary>
        /// A public field, so any code can overwrite it with a new instance.
        /// </summary>
        public static PatientTypeListRedPointEvent PatientTypeListRedPointEvent = new PatientTypeListRedPointEvent();
        /// <summary>
        /// A public field like ShopTabRedPointEvent, open to reassignment from outside.
        /// </summary>
        public static DailyReportRedPointEvent DailyReportRedPointEvent = new DailyReportRedPointEvent();

        
        #endregion

        
        
        #region Monster

        /// <summary>
        /// behavior change
        /// </summary>
        public static BehaviorChangeEvent BehaviorChangeEvent { get; private set; } = new BehaviorChangeEvent();

        #endregion

        
    }

    /// <summary>
    /// Payload for a guide condition. Because EventCollection keeps one instance, type and
    /// condition hold the last values any sender wrote until the next write.
    /// </summary>
    public class GuideLogicConditionEvent : Event
    {
        /// <summary>
        /// The operation condition this notice is about.
        /// </summary>
        public GuideLogicOperationConditionType type;
        /// <summary>
        /// Whether that condition currently holds.
        /// </summary>
        public bool condition;
    }

    /// <summary>
    /// Condition payload tied to a guide function and a view root. It is kept apart from
    /// GuideLogicConditionEvent even though both carry a condition flag.
    /// </summary>
    public class GuideLogicConditionEventCleanPet : Event
    {
        /// <summary>
        /// The guide function the condition belongs to.
        /// </summary>
        public GuideFunc guideFunc;
        /// <summary>
        /// Root GameObject of the view involved. It is stored as a reference, so it stays on the
        /// shared instance until overwritten.
        /// </summary>
        public GameObject viewRoot;
        /// <summary>
        /// Whether the condition holds.
        /// </summary>
        public bool condition;
    }

    /// <summary>
    /// Payload for a UI node turning on or off inside a view.
    /// </summary>
    public class GuiLogicUINodeStatusChangeEvent : Event
    {
        /// <summary>
        /// Which view the node belongs to.
        /// </summary>
        public eVIEW_ID viewId;
        /// <summary>
        /// The node whose status changed, stored as a reference on the shared instance.
        /// </summary>
        public GameObject changedUINode;
        /// <summary>
        /// The node's new status.
        /// </summary>
        public bool status;
    }

    /// <summary>
    /// Declares no fields. Raising it is the whole message.
    /// </summary>
    public class GuideSceneClickEvent : Event
    {
    }

    /// <summary>
    /// Payload for the start of a guide scene event.
    /// </summary>
    public class GuideSceneStartEvent : Event
    {
        /// <summary>
        /// The entity the scene event is aimed at. It is kept on the shared instance until the next
        /// start overwrites it.
        /// </summary>
        public Entity target;
        /// <summary>
        /// Kind of scene event that starts.
        /// </summary>
        public SceneEventType sceneEventType;
    }

    /// <summary>
    /// Payload for the end of a guide scene event, carrying only an end type.
    /// </summary>
    public class GuideSceneEndEvent : Event
    {
        /// <summary>
        /// Typed as SceneEventEndType even though the field name matches the start event's
        /// SceneEventType field.
        /// </summary>
        public SceneEventEndType sceneEventType;
    }

    /// <summary>
    /// Payload for entering a scene, holding just the target scene id.
    /// </summary>
    public class EnterSceneEvent : Event
    {
        //直接跳转到某一景
        public uint sceneId;
    }

    /// <summary>
    /// Payload naming which build the notice is about.
    /// </summary>
    public class EnoughToBuild : Event
    {
        /// <summary>
        /// Id of the build this notice refers to.
        /// </summary>
        public uint buildId;
    }
}
