/*
 * An event carrying a queue id and its queue entity.
 */
namespace Peldatia.Game
{
    public class QueueIndexChangeEvent : Event
    {
 
        public ulong queueId;
        public EntityQueue entityQueue;
    }
}
