using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
//================================================
//  游戏中常量枚举或表格结构
//  枚举与表格结构，最好一一对应,方便查找
//================================================
namespace Peldatia.Game
{
    //--------------------------
    //view id
    public enum eVIEW_ID
    {
        Null = 0,
        GM = 1,

        //debug---------------------------
        SDKSTARTUP_VIEW = 2,
        REALNAME_VIEW = 3,
        AGETIMEOUT_VIEW = 4,

        //Global*********************************
        FLYICON_VIEW = 5,
        TIPS_VIEW = 6,
        UI_PROPTIPS_VIEW = 7,
        FLYRES_VIEW = 8,//资源飞向可选中的UI
        RES_BRUST_VIEW = 9,//资源红包
        BTNTIPS_VIEW = 10,//UI上展示的提示框
        DOUBLE_VIEW = 11,//翻倍界面
        REWARDSHOW_VIEW = 12,//奖励
        GETAWARD_VIEW = 13,//奖励
        STAFFBUBBLE_VIEW = 14,
        //UI--------------------------
        LOGIN_VIEW = 15,
        HOMEPAGE_VIEW = 16,
        LOBBY_VIEW = 17,
        SETTING_VIEW = 18,
        OFFLINE_VIEW = 19,
        GIFT_VIEW = 20,
        DEMOGAME_VIEW = 21,
        ROOM_BUILDING_VIEW = 22,
        BUILD_FASTER_VIEW = 23,
        ROOM_INFO_VIEW = 24,
        TIME_BEHAVIOR_VIEW = 25,//开始执行TimeBehavior任务(行为链)几秒后
        STAFF_MANAGER_VIEW = 26,//招聘员工
        TASK_VIEW = 27,
        TASK_FINISH_VIEW = 28,//完成任务
        STATISTIC_VIEW = 29,
        PATIENTS_VIEW = 30,
        RIOT_VIEW=31,
        SPEEDUP_VIEW = 32,//快速收钱
        AD_VIEW = 33,
        DOUBLETIME_VIEW = 34,
        MAP_VIEW = 35,//地图界面
        TASK_TIPS_VIEW = 36,
        QQ_VIEW = 37,
		SCENE_LOAD_VIEW = 38,
        STATISTIC_SUB_VIEW = 39,
        STATISTIC_THIRD_VIEW = 40,
        PATIENTS_DETAIL_VIEW = 41,
        SIGN_VIEW = 42,
        SHOP_VIEW = 43,
        DAILYREPORT_VIEW = 44,
        CASHSTATION_VIEW = 45,
        BLACKHOUSEAD_VIEW = 46,
        CGMASK_VIEW = 47,

        /// <summary>
        /// VIEW_COUNT takes the next implicit value after the last view id, so it equals one past
        /// the highest id. New views must go above it, or the count no longer covers them.
        /// </summary>
        VIEW_COUNT,                         //界面数量
    }
}


namespace Peldatia.Game.Tables
{
    public enum ESystemJumpType
    {
        UI = 0,//UI界面
        Entity = 1,//点击物体
    }

    //guide
    public enum GuideBubbleType
    {
        None = 0,
        TextOnly = 1,
        LongText = 2,
    }

    //场景点击对象类型
    public enum SceneClickObjType
    {
        /// <summary>
        /// Only oldType has an explicit value (0), and the rest count up from it, so the member
        /// order fixes the numbers.
        /// </summary>
        oldType = 0,//老类型
        LotteryMachine,//抽奖机
        Hellicoter,//直升机
        RoomCanBuild,//可建设房间
        RoomProfit,  //房间收益
        Bubble,  //气泡引导
    }

    public enum SceneEventEndType
    {
        BusParked = 0,
        PatientReachFur = 1,//患者到达家具
        PatientInteractFinish = 2,//患者在家具交互结束
        PatientReachJail = 3,
        PatientReachNursingRoom = 4,
        NurseStartClamdown = 5,
        NurseEndClamdown = 6,
        NewspaperClick = 7,//点击场景中的报纸打开日报
    }

    public enum SceneEventType
    {
        BusEnter = 0,
        PatientDownCar = 1,
        PatientStartCheckIn = 2,
        PatientCheckInFinish = 3,
        PatientIntoJail = 4,
        PatientStartQueue = 5,
        /// <summary>
        /// The spelling PatintEndReturnBedroom is the member name that callers use, and renaming it
        /// breaks every reference to it.
        /// </summary>
        PatintEndReturnBedroom = 6,
        NurseEnterAlarm = 7,
        PatientStartClamdown = 8,
    }

    //任务类型
    public enum TaskType
    {
        UpgradeFur,//家具UID升级
        UpgradeFurInTypeRoom,//家具类型命中房间id合集中升级
        BuildRoom,//建造房间
        HireStaff,//雇佣员工
        UpgradeFurInIdRoom,//家具类型通过id升级 104
        BuyFur,//购买家具
        BuyFurInTypeRoom,//购买家具，命中房间类型
        ServePatients,//服务病人
        PatientDischarge,//病人出院    108
        BuildRegion,//建造区域
        BuildWard,//建造病房 110
        GetReceptionIncome,//获取前台收入
        GerTotalReceptionIncome,//获取前台累计收入  112
        CheckTotalIncome,//获取游戏中总收入
        TotalServePatients,//累计服务病人
        InteractWithStaff,//与员工交互		115
        RoomProduction,//房间产出
        PatientSpendingNight,//挂床获得医疗废弃物
        TotalPatientCheckIn,//病人累计入住
        PatientCheckIn,//病人入住
        CheckRoomProgress,//检测房间进度		120
        CheckTypeRoomProgress,//检测房间类型进度
        StaffCount,//员工数量
        //以上是需要看需求进行开发的任务类型

        CheckHoursIncome, //检测当堂收益(架设检测完成条件)      123
        CheckHoursIncomeTotal,//检测累计收益
        CheckTargetBuildingCost,//检测支出(建筑工程支出)
        CheckTargetBuildingCostTotal,//检测累计支出        126
        CheckSceneCost,//检测场景开销
        CheckSceneCostTotal,//检测巡游次数
        GetReputation,//检测当局声誉值   129
        GetReputationTotal,//检测累计声誉
        EventEnd,//检测随机事件   131
        EventEndTotal,//检测累计随机事件

        OpenView,//手动打开界面		133										
        OpenViewTotal,//累计手动打开界面
        OfflineTime,//离线时长	135											
        OfflineTimeTotal,//累计离线时长
        RiotTimes,//员工暴走每一局度假村游戏中 发生的次数137
        RiotTimesTotal,//员工暴走累积发生次数
           
        RoomUpgradeTimes,//房间升级次数
        TypeRoomContainerProgress,//检查房间类型集合进度		140
        EmotionRainCount,//3D引导点击气泡气泡次数
        PatientCountTotal,    //检查入住病人次数
        CureCount,    //当局治愈病人数量检测
        CureCountTotal,    //治愈病人次数检测
        UnLockScene,//解锁一个场景
        FinishScene,//完成一个场景
        RoomProductionRecord,          //房间产出统计,与RoomProduction区分记录
        InteractWithStaffRecord,      //与员工交互统计,与InteractWithStaff区分记录
    }

    //UI匹配类型
    public enum UiMatchType
    {
        UiCompath,      //UI组件
        Employee,       //员工
        Company,        //公司
    }
}
//================================================
//  游戏中关于AI的常量
//================================================
namespace Peldatia.Game.Tables
{
// 行为类型
public enum eActionType
{
    Base = 0,          //基础行为类
    MoveTo,         //移动
    Queue,          //排队
    Interact,
    Idle,           //待机动作
    Consume,        //消耗物品
    CleanTrash,     //清理垃圾
    PlayAni,
    Attack,         //攻击
    ClamDown,
    /// <summary>
    /// Count takes the value after the last action, so it equals the number of action kinds, and
    /// new actions go above it.
    /// </summary>
    Count,          //数量
}

// 播放方式
public enum eAdCarAnimType
{
    None = 0,
    Path,       // 路点，用SWS插件
    Timeline,   // 时间轴动画
}

//警报结束条件
public enum eAlarmEventEndCondition
{
    pressFull,          //暴走值满
    healthToZero,            //健康值归零
}

//警报事件结果
public enum eAlarmEventResult
{
    none,
    clearPress,     //清除压力
    switchTo,       //切换到
}

// 警报类型
public enum eAlarmType
{
    Fight = 0,      // 争斗
    NightRedLight,  // 夜间禁光
    Escape,         // 越狱
    Crazy,          // 狂躁发疯
    /// <summary>
    /// All uses 99999, far outside the sequence 0 to 3, so growing the list of alarm kinds never
    /// collides with it.
    /// </summary>
    All = 99999,    // 全部
}

//buff清除
public enum eBuffClear
{
    none,
    byNurse,    //被护士安慰清除
    startAlarm, //警报开始时清除
}
//buff逻辑类型
public enum eBuffLogicType
{
    None,
    subAtts,    //削弱属性
    profits,    //影响数值
    addAtts,    //增强属性
}
//buff类型
public enum eBuffType
{
    none,       //无
    sad,        //伤心
    sleepless,  //失眠
    crazy,      //发疯
}
//精灵条件类型
public enum eConditionType
{
    Riot, //暴动
    ItemWarning, //同屋废品
    StaffWarning, //员工警报
    None,//无条件
    Alarm,//警铃
}
//掉落数量类型
public enum eDropCountType
{
    None,       //不使用
    Time,       //用时间决定数量
    Amount,     //计次
}
//结束条件类型
public enum eEndCondition
{
    None,       //没有结束
    NeedMsg,    //需要消息
}
//循环类型
public enum eLoopType
{
    /// <summary>
    /// Once starts at 1, so 0 is not a named loop type, and a zero read from data matches none of
    /// these members.
    /// </summary>
    Once = 1, // 只有一次
    Loop, // 总会循环直到被打断
    LoopAndFirst, // 循环,并依赖于第一次
}
//消息类型
public enum eMsgCode
{
    None = 0, //无消息
    EndFurInteract,//结束家具交互
    StartGraduate, // 开始作毕业倒计时
    StartFightGraduate, // 开始作毕业倒计时
    /// <summary>
    /// BeAttack is pinned to 5, so after StartFightGraduate (3) the value 4 is skipped.
    /// ReveicePatient and SendToTarget follow as 6 and 7, and stored or table values for these
    /// codes depend on that gap staying.
    /// </summary>
    BeAttack = 5, // 被其他病人攻击
    ReveicePatient,//病人收治入院
    SendToTarget, // 送到某个区域
}
//需要员工
public enum eNeedStaff
{
    NotNeed,        //不需要
    Need_Inqueue,   //需要并排队
    Need_Wait,      //需要并等待
    Need_X,          //玄学逻辑
}
//到达结束状态
public enum eOnReachEnd
{
    None,               //什么都不做
    SendMsg,            //发送到达消息到行为组，等待行为组下一步
    WaitMsg,            //等待行为组消息，再切换
    CheckPatient,       //检查是否达成前往情绪卧室的条件，符合切换到情绪卧室
}
//产出类型
public enum eProduct
{
    None,               // 不产出
    CheckIn,            // 病人入住
    /// <summary>
    /// SubRoomItem is pinned to 3, leaving 2 unused after CheckIn (1). The members after it run 4
    /// through 12, so inserting a member above it shifts none of them, but inserting one below
    /// shifts every later value.
    /// </summary>
    SubRoomItem = 3,             // 减少某种废物
    AddRoomItem,             // 增加某种废物
    CleanTrash,          // 清理垃圾
    GetRoomItem,              // 获取废物信息
    AddFurAtt,             // 家具属性提升
    SetRoomItem,           // 设置房间数值
    UseSelfItem,           // 使用房间本身的道具
    MoveItemTo,            // 在两个房间间移动道具
    EndMad,                // 结束病人发疯状态
    ResetAtt,           // 重置家具属性
}
//房间内关键点类型
public enum eRoomPoint
{
    /// <summary>
    /// EntryPoint starts at 1, so 0 is not a valid point kind.
    /// </summary>
    EntryPoint=1,       //入口位置
    EndPoint,           //终点位置
    ConsumePoint,       //消耗点位置
    CheckPoint,          //检查点位置
}
//搜索房间方法
public enum eSearch
{
    FullMap, //全图
    NearBedroom,
}
public enum eTargetType
{
    None,           //没有目标
    Room,           //往某个房间去
    Character,      //找到某个角色
    Garbage,        //找某个垃圾
    Fur,            //家具点
    FollowPatient,      //跟随病人
    RoomIdle,           //在房间内闲逛
    PoliceCar,            //终点，警车
    /// <summary>
    /// Bus is pinned to 9 while PoliceCar sits at 7 by counting, so 8 is unused. Adding a member
    /// after PoliceCar takes 8 without moving Bus.
    /// </summary>
    Bus = 9,                //终点，公交车
}
//任务类型
public enum eTaskType
{
    None,
    Main, //主线任务
    Sub1, // 分支任务1
    Sub2, // 分支任务2
    /// <summary>
    /// Count equals the number of task categories, including None, and stays last.
    /// </summary>
    Count,// 任务类型数量
}
}
