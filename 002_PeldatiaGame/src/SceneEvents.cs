/*
 * Data events for clicks on buildings and for region, room and building model state changes. The
 * region and room state events also carry a callback Action.
 */
using System;

namespace Peldatia.Game
{
    public class BuildingClickEvent : Event
    {
        public uint roomId;
        public uint regionId;
        public Entity.EntityType entityType;
    }

    public class RegionStateChangeEvent : Event
    {
        public uint regionId;
        public BuildStates state;
        public Action callBack;
    }
    
    public class RoomStateChangeEvent : Event
    {
        public uint roomId;
        /// <summary>
        /// Both the previous and the new state are sent, so one event describes the whole
        /// transition.
        /// </summary>
        public BuildStates stateBefore;
        public BuildStates state;
        public Action callBack;
    }

    public class BuildingModelChangeDoneEvent : Event
    {
        public uint buildingId;
        public Entity.EntityType entityType;
        public BuildStates state;
    }
}
