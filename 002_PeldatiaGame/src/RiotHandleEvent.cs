/*
 * Data events for riots: state changes per region, deaths during a riot, healing the lowest-health
 * character of a type, entering the black room, and a riot-or-alarm signal.
 */
using Peldatia.Framework;

namespace Peldatia.Game
{
    public class RiotTypeChangeEvent : Event
    {
        public RiotState riotState;
        public uint regionId;
    }

    public class DeathInRiotEvent : Event
    {
        /// <summary>
        /// isPatient is sent alongside both the prison and the staff reference.
        /// </summary>
        public bool isPatient;
        public EntityPrison prison;
        public EntityStaff staff;
    }

    /// <summary>
    /// 治疗员治疗指定类型最低血量的角色
    /// </summary>
    public class HealingLowestHpStaffEvent : Event
    {
        public eCharacterType characterType;
        public float healingPercent;
        public uint effectId;
        public uint soundId;
    }

    /// <summary>
    /// 发生骚动后地震隔离后进入单人黑房间事件
    /// </summary>
    public class EntryBlackRoomEvent : Event
    {
        public int changeNum;
        public uint roomId;
    }

    public class RiotOrAlarmEvent : Event
    {
    }
}
