/*
 * Declares the game's shared enums, constants and small structs: npc and room kinds, action and
 * state codes, guide, UI and system ids, and fsm data keys. Many enums number their members
 * implicitly, so inserting a member shifts every later value. Some set explicit numbers that leave
 * gaps between ranges. Most types sit in Peldatia.Game, but CameraSizeInfo is in the global
 * namespace and BubblePos is in Peldatia.Framework.
 */
using UnityEngine;
using System;

namespace Peldatia.Game
{
//actionId
public enum eAction :int
{
    /// <summary>
    /// Counts up from 0, one per member, so End is 5.
    /// </summary>
    Wait = 0,
    Move,
    CheckStaff,
    Interact,
    CheckEndCondition,
    End

};
}


/// <summary>
/// Declared outside any namespace, so it is reachable without a using directive.
/// </summary>
public struct CameraSizeInfo
{
    public int step;
    public float process;
}

namespace Peldatia.Game
{
//段落类型
public enum eActType :int
{
    Normal = 0,//普通段落
    Special,//特殊段落
}

/// <summary>
/// Audio ids as uint constants 1 to 5. Const values are compiled into the code that uses them, so
/// other assemblies see a changed value only after they are rebuilt.
/// </summary>
public static class AudioIdConst
{
    // 游戏内设置中不要增加没有资源的Id,目前设置需要有声音资源
    public const uint Bgm = 1;
    public const uint InCome = 2;
    public const uint Built = 3;
    public const uint BtnClick = 4;
    public const uint CommonReward = 5;
}

public static class EffectIdConst
{
    /// <summary>
    /// Effect ids start at 5, so MoneyGet and AudioIdConst.CommonReward share the number 5 while
    /// belonging to different id sets.
    /// </summary>
    public const uint MoneyGet = 5;//金钱飞入
    public const uint FurnitureProgress = 6;//家具进度飞行特效
    public const uint Ad = 7;
    public const uint PatientMoney = 8;
    public const uint Monitor = 9;
}

//行动反馈
public enum eActionCode :int
{
    /// <summary>
    /// Null is 0, so a default-initialised field reads as Null rather than Running.
    /// </summary>
    Null = 0,
    Running,
    Finish,
    Failure,
    Interrupt
}

//状态机
public enum StateType :int
{
    None = 0,
    Sleep,
    Idle,
    Eat,
    Play
};

//状态码
public enum  eStateCode :int
{
    /// <summary>
    /// Running is 0 here, so a default eStateCode reads as Running, unlike eActionCode where 0 is
    /// Null.
    /// </summary>
    Running = 0,
    Finish,
    Failure,
    Pause,
    Interrupt
}

//refresh中的状态,其实是时间表
public enum eState :int
{
    /// <summary>
    /// Implicit numbering runs from None at 0 to PrisonFightGraduate at 28.
    /// </summary>
    None = 0,
    PrisonEat,//进食
    PrisonTakeShower,//洗澡
    PrisonJailing,//监禁
    PrisonSleep,//睡眠
    PrisonBasketball,//篮球
    PrisonGraduate,//毕业，未刑满释放
    PrisonCheckIn,//被护士点名
    PrisonTreat,//治疗
    PrisonFight,//打架
    PrisonRiot,//暴动
    StaffIdle,
    StaffCooking,
    StaffSendFood,
    StaffDispatchFood,
    CleanTrash,
    StaffWashClothes,
    StaffSendClothes,
    GuardIdle,
    GuardFight,
    GuardRiot,
    GuardGraduate,
    GuardCheckPrison,
    BuilderWork,
    NurseSendTo,//送病人
    PrisonLeave,//刑满释放
    FightBeAttack,//被打架
    PoliceTakePatient,//被警长带走打架
    PrisonFightGraduate,//打架顺便毕业了，后续的待处理
    /// <summary>
    /// Jumps to 120, so this run spans 120 to 131, ending at PrisonTreatDeath.
    /// </summary>
    PrisonWakeUp = 120,//唤醒
    PrisonEscapeWall,//搭梯子
    PrisonSeltHit,//自残
    PrisonDeathSleep,//死亡睡眠
    PrisonBeCure,//被帮助睡眠
    PrisonRunout,//冲出房间
    PrisonAlarmBlackHouse,//暴动中，被保安带走
    PrisonCrazy,//发疯
    PrisonJumpout,//跳窗
    PrisonEscapeJump,//翻窗
    PriosnAlarmBeAttack,//被打-激发
    PrisonTreatDeath,//被群医医疗过世
    /// <summary>
    /// Restarts at 29, right after PrisonFightGraduate at 28, so the run continues to
    /// FollowClamDown at 42. Declaration order and numeric order differ from here on.
    /// </summary>
    Death = 29,
    BlackHouse,
    PrisonRiotGraduate,//毕业病人在暴动的时候毕业了，可能死亡，可能睡觉
    WorkingInRoom,//诊断房子内直接工作
    CheckRoom,//诊断
    NurseFollow,//护士单独行动
    //专门给跟随护士出的一套状态机
    ClamDown,//镇定
    FollowCheckIn,//查房（执勤）
    FakeNurseWork,//冒牌护士工作
    DoctorWork,//医生工作
    FollowCheckInReturn,//执勤返回
    DoctorWorkIdle,//医生工作空闲
    ReturnBedroom,//回卧室睡觉
    FollowClamDown,//镇静

    /// <summary>
    /// Set to 201, and NunCure to 501, apart from the earlier runs. A member added after either one
    /// takes the next number, such as 202 or 502.
    /// </summary>
    NurseAlarm = 201,//护士在工作中去警戒
    NunCure = 501,//修女治疗使用的状态机

}


//npc类型
public enum eCharacterType :int
{
    /// <summary>
    /// Patient starts at 1, so 0 names no member. Total is 10, one past FakeNurse at 9.
    /// </summary>
    Patient = 1,
    Nurse,
    Doctor,
    Cook,
    Surgeon,
    Builder,
    Police,
    OutsideDoctor,//医生大夫，暂时定义，没有实现
    FakeNurse,
    Total,
}
//例子状态
public enum eStateMode:int
{
    None,//日常状态
    Steps,//刑程
    Fight,//打架
    Riot,//暴动
}

// 供Reprot用的枚举
public enum eStatePriority :int
{
    /// <summary>
    /// 普通状态通知 未更新
    /// 生理状态
    /// 上报或者反馈状态
    /// </summary>
    Low = 0,
    /// <summary>
    /// 内部优先级状态 已更新
    /// 逃跑
    /// 治疗
    /// 去日常状态
    /// </summary>
    Mid = 3,
    /// <summary>
    /// 最高优先级 进允许打断的状态机 未更新
    /// 袭击玩家
    /// 袭击病人
    /// 抢车
    /// 抓护士
    /// 不能被病人打断的状态？
    /// </summary>
    High = 5
}

//时间行为
public enum eEventPriority :int
{
    /// <summary>
    /// Low, Mid and High are 0 to 2, and Total is 3, the count of members before it.
    /// </summary>
    Low = 0,
    Mid,
    High,
    Total
}

public enum eAdRewardType
{
    None,//无奖励
    Currency,//广告货币翻倍
    Patients,//刷监狱位置
    SkipNights,//跳过时间
    BlackHouse,//黑屋时间
}

public enum eAdPushType
{
    OpenBuildViewAndNeedMoney,//点开修建界面，并且我你的钱不足够
    ChangeFurnitureAndNeedMoney,//切换家具界面并且你的钱不足够
    PatientBusLeft,//病人公交即将离开
    GameTime,//游戏时间(分)
    TaskFinish,//任务完成
}

public enum EPatientType
{
    /// <summary>
    /// Starts at 1, so default(EPatientType) is 0, which matches no member.
    /// </summary>
    Normal = 1,
    Special = 2,
}

public enum AttributeAffectTarget :int
{
    Self = 1,
    Room,
    TargetFur,
}

public enum Attributes :int
{
    /// <summary>
    /// Sanity is 1 and each next member adds one, so Press is 16.
    /// </summary>
    Sanity = 1,
    Mood,
    Faith,
    Hunger,
    Safety,
    Comfortable,
    Health,
    SpeedWalk,
    Damage,
    GuardRange,
    CleanTime,
    UseTime,
    AddCash,
    SpeedRun,
    AttackRange,
    Press,
}

public enum BuildStates :int
{
    Lock = 0,
    UnBuilt,
    Building,
    Open,
}

public enum BuildViewOpenWay :int
{
    Region = 0,
    Room,
}

public enum CameraZoomType :int
{
    NormalZoom = 0,
    MinZoom,
    MidZoom,
}

/// <summary>
/// Pack produces a string from the object and UnPack takes such a string back in; each implementer
/// chooses the format.
/// </summary>
public interface DBObject
{
    string Pack();

    void UnPack(string content);
}

public enum DoorOpenType :int
{
    Horizontal = 0,
    RotateForward,
    RotateBack,
    RotateUp,
}

public enum DoorSideType :int
{
    Inside = 0,
    Outside,
}

public enum EItemType :int
{
    None = 0,
    Cash,
    Diamond,
}

/// <summary>
/// Count is 4, one past High. tStatistics finds rows by casting a rank to long.
/// </summary>
public enum ERankLevel :int
{
    None = 0,
    Low,
    Medium,
    High,
    Count,
}

public enum EShowType :int
{
    None = 0,
    FlyIcon,
    Popup,
}

/// <summary>
/// Used as tSkill.effectType, where None is 0.
/// </summary>
public enum EffectType :int
{
    None = 0,
    HireStaff,
    HealStaff,
    AttackPatient,
    AoeAttackPatients,
}

public enum ExitSide :int
{
    Front = 0,
    Back,
}

public enum FightState :int
{
    Peace = 0,
    Fight,
    Clean,
}

/// <summary>
/// String keys suitable as the name parameter of IFsm's HasData, GetData, SetData and RemoveData.
/// </summary>
public static class FsmData
{
    public const string NextRoomId = "NextRoomId";
    public const string NextFurId = "NextFurId";
    public const string NextPosIndex = "NextPosIndex";
    public const string InteractiveId = "InteractiveId";
    public const string NextEvent = "NextEvent";
}

public enum FurInteractPointStates :int
{
    Idle = 0,
    Taking,
    CallStaff,
    InUse,
    WaitStaff,
}

public enum FurnitureSize :int
{
    None = 0,
    Small,
    Medium,
    Large,
}

public enum GuideEvent :int
{
    OnOpenView = 0,
    OnCloseView,
    OpenUINode,
    CloseUINode,
    SceneEvent,
    BuildFinish,
    EnterScene,
    SpecailPatient,
    GraduatePatientCount,
    /// <summary>
    /// The members before this count 0 to 8; this one jumps to 17, so FinishTask is 19 and 9 to 16
    /// are unnamed.
    /// </summary>
    EnoughMoneyToMove = 17,
    EnoughMoneyToBuild,
    FinishTask,
}

public enum GuideFunc :int
{
    UIComponentClik = 0,
    UIComponentDrag,
    SceneClick,
    FreeSelect,
    SceneCg,
    UITalk,
    UILongPress,
    Follow,
    /// <summary>
    /// Count is 8, the number of members before it.
    /// </summary>
    Count,
}

public enum GuideLogicOperationConditionType :int
{
    Let = 0,
    Never,
    SceneClicked,
}

public enum HomePageState :int
{
    ShowAll = 0,
    HideAll,
    ShowInCome,
    ShowInComeBottom,
    ShowInComeTimerBottom,
    ShowInComeTimerBottomTask,
    ShowInComeTimerPowerWater,
    ShowInComeTimerPowerWaterBottomTask,
    HideTopBtnAndAdAndAlarm,
    HideMidAndBottom,
    /// <summary>
    /// None is 99, not 0, so default(HomePageState) is ShowAll.
    /// </summary>
    None = 99,
}

public enum InComeType :int
{
    Hour = 0,
    CheckIn,
    CheckOut,
}

public enum ItemChangeWay :int
{
    None = 0,
    GM,
    Earn10,
    Ad,
    Task,
    GuideLimit,
    GiftCode,
    ShopPay,
    UnlockRegion,
    UnlockRoom,
    UpgradeFur,
    PrisonGraduate,
    BuyStaff,
    Product,
    Offline,
    UseItem,
    /// <summary>
    /// The eight frame values run 16 to 23 and the seven sign-in days 24 to 30, so inserting a
    /// member above them shifts every later number.
    /// </summary>
    tShopFrame1,
    tShopFrame2,
    tShopFrame3,
    tShopFrame4,
    tShopFrame5,
    tShopFrame6,
    tShopFrame7,
    tShopFrame8,
    signInday1,
    signInday2,
    signInday3,
    signInday4,
    signInday5,
    signInday6,
    signInday7,
    Reputation,
}

public enum MapColorStatus :int
{
    Lock = 1,
    UnLock,
    Waiting,
}

public enum MapState :int
{
    Lock = 0,
    UnLock,
    Current,
    Finished,
    Waiting,
}

public enum MoveType :int
{
    Walk = 1,
    Run,
    Transfer,
    PushCar,
    Follow,
    BeSendTo,
    SendTo,
}

public struct NpcAttributeChanged
{
    public uint npcId;
    public eCharacterType characterType;
    public Attributes attribute;
    public long value;
}

/// <summary>
/// The @ prefix lets the parameter use the keyword event as its name.
/// </summary>
public delegate void OnEvent(Event @event);

public enum RegionFunc :int
{
    LowDangerous = 1,
    MidDangerous,
    HighDangerous,
    Public,
}

public enum RegionType :int
{
    RegionContainer = 1,
    RoomContainer,
}

public enum RiotState :int
{
    Peace = 0,
    WaitEnter,
    Riot,
    RiotSuccess,
    RiotFail,
    BlackRoom,
}

/// <summary>
/// Read from tSenceDayNight.type; DayBreak is 0 and MidNight is 4.
/// </summary>
public enum SceneLightType :int
{
    DayBreak = 0,
    Noon,
    Sunset,
    Night,
    MidNight,
}

public enum StateCode :int
{
    Initial = 0,
    Login,
    Lobby,
    GameWorld,
}

public enum StatisticType :int
{
    Room = 0,
    Service,
    Staff,
    Patient,
}

public enum SubRegionFunc :int
{
    ActivityArea = 1,
    CabinArea,
    PublicArea,
}

public enum SystemEntry :int
{
    LoginModule = 0,
    GMController,
    SDKStartUp,
    GuideSystem,
    MainGameController,
    SettingController,
    TipsController,
    FlyRes,
    BtnTips,
    DoubleReward,
    Gift,
    RewardShow,
    SceneController,
    RoomBuilding,
    BuildFaster,
    RoomInfo,
    HomePage,
    PrisonController,
    TimeBehavior,
    StaffController,
    StaffViewController,
    TaskViewController,
    StatisticController,
    PatientViewController,
    AdViewController,
    DoubleTimeController,
    MapController,
    LightController,
    OfflineViewController,
    SceneLoadingController,
    PatientDetailController,
    ShopController,
    DailyReportController,
    BlackHouseAdController,
    CgMaskController,
    /// <summary>
    /// EntryCount is 35, the number of entries before it, and stays equal to that count only while
    /// new entries are added above it.
    /// </summary>
    EntryCount,
}

public enum eBusType :int
{
    None = 0,
    Normal,
    StationBus,
}

/// <summary>
/// Each value is a single bit, so they can be OR-ed; LOGIN | GAME is 5. FOREVER is int.MinValue,
/// the sign bit alone, so it overlaps no other flag.
/// </summary>
[Flags]
public enum eCachePriority :int
{
    LOGIN = 1,
    Lobby = 2,
    GAME = 4,
    NORMAL = 8,
    FOREVER = int.MinValue,
}

public enum eManagerType :int
{
    /// <summary>
    /// Read from tShopEmployee.type; None is 0.
    /// </summary>
    None = 0,
    InComeManger,
    OfflineManger,
}

public enum eNetDisconnectReason :int
{
    eEnetDisconnectReasonNormal = 0,
    eEnetDisconnectReasonKickByInvalidAction,
    eEnetDisconnectReasonKickByPHP,
    eEnetDisconnectReasonCloseServer,
    eEnetDisconnectReasonReplaceLogin,
    eDisconnectReasonDataError,
    eDisconnectReasonSDKFailed,
    eDisconnectReasonSpeedUp,
    eDisconnectReasonServerUpdate,
    /// <summary>
    /// Set to 12, leaving 9 to 11 unnamed. An int in that range cast to this enum keeps its number
    /// but matches no member.
    /// </summary>
    eDisconnectReasonUnderAge = 12,
}

public enum eRoomCheckState :int
{
    uncheck = 0,
    check,
}

public enum eRoomType :int
{
    /// <summary>
    /// Read from tTimeBehavior.roomtype; members run from None at 0 to NurseStation at 16.
    /// </summary>
    None = 0,
    BedRoom,
    Restaurant,
    Reception,
    Kitchen,
    Park,
    BathRoom,
    Laundry,
    SecurityRoom,
    DoctorOffice,
    Church,
    WaterRoom,
    PowerRoom,
    BuilderRoom,
    CourtyardRoom,
    BlackHouse,
    NurseStation,
}

public enum eSYSTEM_ID :int
{
    Null = 0,
    GM,
    /// <summary>
    /// SYSTEM_COUNT is 2, the count of the members before it.
    /// </summary>
    SYSTEM_COUNT,
}

public enum eStaffEventType :int
{
    Default = 0,
    Alarm,
}

public enum eUILayerType :int
{
    Scene = 0,
    Default,
    FullScreen,
    Tip,
    Announcement,
    Loading,
    Guide,
    ScreenCAP,
    GM,
}
}

namespace Peldatia.Framework
{
/// <summary>
/// Sits in Peldatia.Framework, unlike the other types here, and starts at 1, so 0 names no member.
/// </summary>
public enum BubblePos :int
{
    FurSatisfy = 1,
    FurDissatisfy,
    RoomFloat,
    InteractFloat,
    QueueFloat,
}
}
