/*
 * Batches NPC attribute changes and publishes them at most once per 0.2 seconds of game time. Add
 * queues each change into a current list. Emit swaps that list into the published list and raises
 * the shared NpcAttributeChanged event.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Peldatia.Game
{
    /// <summary>
    /// 属性变化的合并事件,改用发布订阅模式
    /// </summary>
    public class NpcAttributeChangedEvent : Event
    {
        private readonly float _minInterval = 0.2f;
        private float _lastTriggerTime = -1f;

        private List<NpcAttributeChanged> _currentList = new List<NpcAttributeChanged>(256);
        private List<NpcAttributeChanged> _publishedList = new List<NpcAttributeChanged>(256);

        public IReadOnlyList<NpcAttributeChanged> PublishedAttributes => _publishedList;

        public void Add(uint id, eCharacterType type, Attributes attribute, long value)
        {
            _currentList.Add(new NpcAttributeChanged
            {
                npcId = id, 
                characterType = type,
                attribute = attribute,
                value = value
            });
        }
        
        /// <summary>
        /// Returns early when the last publish was less than 0.2 s ago or nothing is queued, and
        /// the queued changes wait for a later call. Example: after a publish at 1.0, a call at 1.1
        /// waits and a call at 1.25 publishes. Swapping the two lists reuses their storage.
        /// PublishedAttributes then holds this batch until the next successful Emit.
        /// </summary>
        public void Emit()
        {
            if (_lastTriggerTime > 0 && Time.time - _lastTriggerTime < _minInterval)
            {
                return;
            }

            if (_currentList.Count == 0)
            {
                return;
            }
            
            var temp = _publishedList;
            _publishedList = _currentList;
            _currentList = temp;
            _currentList.Clear();

            EventEmitter.Emit(EventCollection.NpcAttributeChanged);
            _lastTriggerTime = Time.time;
        }
    }
}
