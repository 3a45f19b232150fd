/*
 * Event carrying the id of a task added to the waiting list.
 */
namespace Peldatia.Game
{
    public class TaskAdd2WaitingListEvent : Event
    {
        public uint taskId;
    }
}
