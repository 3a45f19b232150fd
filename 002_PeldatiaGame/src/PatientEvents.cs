/*
 * Event payload classes derived from Event, with data for patient lifecycle and counts. They cover
 * creation, destruction, graduation totals and changes, bus calls, staff and police dispatch,
 * police car fights, special check-ins and overnight stays. Several events carry no fields and
 * only signal that something happened.
 */
using System.Collections.Generic;
using Peldatia.Framework;
using UnityEngine;

namespace Peldatia.Game
{
    public class PrisonDestroyEvent : Event
    {
        public uint uid;
    }

    public class PrisonGraduateEvent : Event
    {
        public uint uid;
        public long total;
    }

    public class PrisonGraduateCountChangeEvent : Event
    {
        public long total;
    }

    public class PatientGraduateChange : Event
    {
        public long change;
    }

    public class PrisonCreatEvent : Event
    {
        /// <summary>
        /// Either bus field may be what brought the patients in; each is a plain reference that the
        /// sender fills in.
        /// </summary>
        public List<PrisonData> prisonData;
        public EntityBus byBus;
        public EntityAdBus byAdBus;
    }

    public class CallBusEvent : Event
    {
        public eBusType busType;
        public List<PrisonData> prisonData;
    }


    public class OpenPatientInfoEvent : Event
    {
    }

    /// <summary>
    /// Bundles what a staff request needs: the patient, the kind of event, the staff character
    /// type, the room and a priority.
    /// </summary>
    public class PatientStaffEventEvent : Event
    {
        public EntityPrison entityPrison;
        public eStaffEventType staffEventType;
        public eCharacterType characterType;
        public uint roomId;
        /// <summary>
        /// Stays false unless the sender sets it.
        /// </summary>
        public bool reSendOnBreak = false;
        public eEventPriority priority;
        public bool outofdate;
    }
    
    public class PatientPoliceEventEvent : Event
    {
        public EntityPrison entityPrison;
        public uint regionId;  //事件发生的监区ID
    }

    /// <summary>
    /// Carries the region, whether the fight counts as a riot, and a count; the reach event repeats
    /// region and count without the riot flag.
    /// </summary>
    public class FightPoliceCarEvent : Event
    {
        public uint minRegionId;
        public bool isRiot;
        public int count;
    }

    public class FightPoliceCarReachEvent : Event
    {
        public uint minRegionId;
        public int count;
    }

    public class SpPatientCheckInEvent : Event
    {
        public Entity entity;
    }

    public class PatientSleepDayChangeEvent : Event
    {
    }

    public class PatientSpendNightEvent : Event
    {
        public long count;
    }
}
