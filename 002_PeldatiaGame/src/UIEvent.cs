/*
 * Event payloads for the alarm UI: count updates with a click callback, a patient's alarm ending,
 * alarm start and end by type, a no-nurse notice, and a room release by id.
 */
using System;
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    public class AlarmUpdateEvent : Event
    {
        public int count;
        /// <summary>
        /// The handler the sender supplies, to be run when the alarm display is clicked.
        /// </summary>
        public Action onClick;
    }
    public class AlarmPrisonEndEvent : Event
    {
        public uint indexId;
        public EntityPrison entity;
    }

    public class AlarmNoNurseEvent : Event
    {

    }

    public class ReleaseBlackHousePatient : Event
    {
        public uint blackRoomId;
    }

    public class AlarmEndEvent : Event
    {
        public eAlarmType alarmType;
    }

    public class AlarmStartEvent : Event
    {
        public eAlarmType alarmType;
    }
}
