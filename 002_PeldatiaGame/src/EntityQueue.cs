/*
 * Keeps an ordered list of entities as a queue. Entities join at the back, or at the front when
 * asked. Every enqueue and dequeue broadcasts a queue-change event that carries this queue.
 * Callers can read an entity's slot from its list index, and subclasses turn a slot into a world
 * position.
 */
using System.Collections.Generic;
using Peldatia.Framework;
using Peldatia.FirmWare;
using UnityEngine;
using ULogger = Peldatia.FirmWare.ULogger;

namespace Peldatia.Game
{
    public class EntityQueue : Entity
    {
        private List<Entity> _entities = new List<Entity>();


        /// <summary>
        /// Returns the slot the entity now holds. A back insert gets Count - 1, so the third entity
        /// gets 2. A front insert gets 0 and moves every other entity back one slot.
        /// </summary>
        public int Enqueue(Entity entity, bool insertToFirst = false)
        {
            if (!insertToFirst)
            {
                _entities.Add(entity);
                SendQueueChangeEvent();
                return _entities.Count - 1;
            }
            else
            {
                _entities.Insert(0, entity);
                SendQueueChangeEvent();
                return 0;
            }
            
        }    
        
        public void Dequeue(Entity entity)
        {
            // Requires a non-empty queue, because indexing element 0 of an empty list throws.
            // Removing any entity other than the head is allowed but logs a warning.
            var firstEntity = _entities[0];
            if (firstEntity != entity)
            {
                ULogger.Warn(1, "出队列"+entity.GameObject.name+entity.ObjectId+"的不是队列首个角色"+firstEntity.GameObject.name+firstEntity.ObjectId);
            }
            // Removes only the first match. If the entity is absent nothing is removed, but the
            // change event is still sent.
            _entities.Remove(entity);
            SendQueueChangeEvent();
        }

        protected void SendQueueChangeEvent()
        {
            // Uses one shared event object, overwriting its fields before each emit, so listeners
            // must read them during the emit.
            EventCollection.QueueIndexChangeEvent.queueId = this.ObjectId;
            EventCollection.QueueIndexChangeEvent.entityQueue = this;
            EventEmitter.Emit(EventCollection.QueueIndexChangeEvent);
        }

        public int GetIndex(Entity entity)
        {
            return _entities.IndexOf(entity);
        }

        public int PreGetIndex()
        {
            // Gives the slot an entity would get if appended now: Count, since the next back
            // insert lands at index Count.
            return _entities.Count;
        }

        public virtual Vector3 GetPosition(int index, float dis)
        {
            // Returns the origin here; subclasses override it to place an entity at a slot index
            // with a distance value.
            return Vector3.zero;
        }
    }
}
