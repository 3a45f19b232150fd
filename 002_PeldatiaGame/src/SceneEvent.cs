/*
 * Data events for furniture level-ups and upgrades, remaining power and water, attribute and
 * building changes, closing the building view, and curing.
 */
namespace Peldatia.Game
{
    public class FurLvUpEvent : Event
    {
        public uint roomId;
        public int index;
        public uint furTypeId;
    }
    
    public class EnergyChangeEvent : Event
    {
        public long leftPower;
        public long leftWater;
    }
    
    public class AttributesChangeEvent:Event
    {
    }

    public class BuildingEvent : Event
    {
    }

    public class FurUpgradedEvent : Event
    {
        public uint roomId;
        public uint furTypeId;
        public uint curLv;
    }
    
    public class CloseBuildingViewEvent:Event
    {
        public uint buildingId;
    }

    public class CureEvent : Event
    {
    }
}
