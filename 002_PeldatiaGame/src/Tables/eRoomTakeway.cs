namespace Peldatia.Game.Tables
{
/// <summary>
/// tEventStep.room_takeway: how a step finds its room (EntityAction.Room). Numbered in the order
/// EntityAction handles them; 8 walks every room of the type, as EntityAction_Consume reads it.
/// </summary>
public enum eRoomTakeway
{
    OwnedRegion = 0,        //病人所在区域的该类房间
    All,                    //任意该类房间
    BindingBedRoom,         //病人绑定的卧室
    MinStaffRegion,         //病人最小区域的该类房间
    BelongingStaffProperty, //员工绑定的房间
    ReCheckStaffProperty,   //员工查房的区域
    MinIdleingStaffProperty,//闲置员工最少的房间
    HoldingItemRoom,        //携带道具的目标房间
    HoldingPropertyRoom,    //依次取该类的每个房间
    StateContextRoom,       //状态上下文的房间
}

/// <summary>
/// tEventStep.time_source: where EntityAction.GetInteractTime takes an interaction's length.
/// </summary>
public enum eInteractTimeSource
{
    Furniture = 0,          //家具的使用时间属性
    StaffClearSpeedAttr,    //员工的清理速度
    Infinite,               //无限
    Const,                  //配置的交互时间
}
}
