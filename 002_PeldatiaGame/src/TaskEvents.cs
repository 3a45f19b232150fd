/*
 * Task events: a data-free change signal, a status change with a completion flag, and a finish
 * carrying the task id.
 */
namespace Peldatia.Game
{
    public class TaskChangeEvent : Event
    { }
    public class TaskStatusChangeEvent : Event
    {
        public uint taskId;
        public bool isCompleted;
    }
    
    public class TaskFinishEvent : Event
    {
        public uint taskId;
    }
}
