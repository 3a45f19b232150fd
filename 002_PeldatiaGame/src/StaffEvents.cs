/*
 * Data events for staff hiring, creation and firing, patient checks and camera follow, adding and
 * removing managers, the end of a staff–patient interaction, staff warnings, income changes, bus
 * tips and the start of time behaviour.
 */
using Peldatia.Framework;

namespace Peldatia.Game
{
    public class StaffHireEvent : Event
    {
        public uint npcId;
        public int num;
    }

    public class StaffCreateFinishEvent : Event
    {
        public uint npcId;
        public bool isInit;
        /// <summary>
        /// The created staff entity is sent directly alongside its npc id and the isInit flag.
        /// </summary>
        public EntityStaff entityStaff;
    }

    public class StaffFireEvent : Event
    {
        public uint npcId;
    }

    public class PatientCheckDoneEvent : Event
    {
        public long checkCount;
        public ERankLevel rankLevel;
    }

    public class FollowPatientEvent : Event
    {
        /// <summary>
        /// Carries the patient entity itself, plus an index and the zoom type to use.
        /// </summary>
        public EntityPrison patient;
        public int index;
        public CameraZoomType zoomType;
    }

    public class AddManagerEvent : Event
    {
        public uint managerId;
    }
    
    public class RemoveManagerEvent : Event
    {
        public uint managerId;
    }
    
    public class PatientEndInteractWithStaffEvent : Event
    {
        public eCharacterType staffType;
        public uint patientId;
    }

    public class StaffWarningEvent : Event
    {
        public eCharacterType staffType;
    }
    
    public class InComeChangeEvent : Event
    {
        
    }
    
    /// <summary>
    /// 显示巴士病人数量不足的提示
    /// </summary>
    public class ShowBusTipsEvent : Event
    {
        public bool isShow;
    }

    public class TimeBehaviourStartEvent : Event
    {
    }
}
