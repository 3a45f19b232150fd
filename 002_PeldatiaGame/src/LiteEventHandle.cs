/*
 * Queues events in three priority buckets and returns them highest numeric priority first, and in
 * arrival order within a bucket. Enqueue appends and increments EventCount, Dequeue removes and
 * decrements it, Peek reads without removing, and Clear empties every list and zeroes the count.
 */
using System.Collections.Generic;
namespace Peldatia.Game
{
    public class LiteEventHandle
    {
        Dictionary<eEventPriority, List<PatientStaffEventEvent>> _events;
        public int EventCount { get; private set; }
        public LiteEventHandle()
        {
            // Only keys 0 to 2 exist, so an event whose priority falls outside them makes
            // Enqueue's indexer throw; each list starts null and is built on first use.
            _events = new Dictionary<eEventPriority, List<PatientStaffEventEvent>>(4);
            for (int i = 0; i < 3; i++)
            {
                _events.Add((eEventPriority)i, null);
            }
        }
        public PatientStaffEventEvent Dequeue()
        {
            // Scanning from 2 down means a priority-0 event waits while any priority-2 event
            // remains; null is returned when every bucket is empty.
            for (int i = 2; i >= 0; i--)
            {
                eEventPriority priority = (eEventPriority)i;
                if (_events[priority] != null && _events[priority].Count > 0)
                {
                    PatientStaffEventEvent temp = _events[priority][0];
                    _events[priority].RemoveAt(0);
                    EventCount--;
                    return temp;
                }
            }
            return null;
        }
        public PatientStaffEventEvent Peek()
        {
            for (int i = 2; i >= 0; i--)
            {
                eEventPriority priority = (eEventPriority)i;
                if (_events[priority] != null && _events[priority].Count > 0)
                {
                    return _events[priority][0];
                }
            }
            return null;
        }
        public void Enqueue(PatientStaffEventEvent @event)
        {
            if (_events[@event.priority] == null)
            {
                _events[@event.priority] = new List<PatientStaffEventEvent>(4);
            }
            _events[@event.priority].Add(@event);
            EventCount++;
        }
        public void Clear()
        {
            EventCount = 0;
            foreach (List<PatientStaffEventEvent> list in _events.Values)
            {
                if (list != null)
                {
                    list.Clear();
                }
            }
        }
    }
}
