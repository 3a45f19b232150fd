/*
 * An event carrying a room's old, current and maximum item counts.
 */
namespace Peldatia.Game
{
    public class RoomItemChangeEvent : Event
    {
        public int oldCount;
        public int curCount;
        public uint roomId;
        public bool isPatientGet;
        public int max;
    }
}
