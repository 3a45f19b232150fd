/*
 * Type-keyed event bus. Emit finds the handlers registered for the exact runtime type of the event
 * and calls them in registration order. Each Emitter keeps a stack of cursors, one per dispatch in
 * progress, so handlers may emit again, register or unregister during a dispatch without skipping
 * or repeating anyone.
 */
using Peldatia.FirmWare;
using Peldatia.Framework.Common;
using System;
using System.Collections.Generic;

namespace Peldatia.Game
{
    public static class EventEmitter
    {
        private class Emitter
        {
            public int Count { get { return events.Count; } }
            private readonly List<OnEvent> events = new List<OnEvent>();
            private readonly List<int> cursors = new List<int>();
            public event OnEvent reactor
            {
                add { events.Add(value); }
                remove
                {
                    // Removes every matching entry. Any cursor at or past the removed index moves
                    // back one, so the increment in its loop lands on the next unvisited handler:
                    // a handler at index 2 that removes itself leaves the cursor at 1, and the
                    // loop resumes at what was index 3.
                    for (int j = events.Count - 1; j >= 0; j--)
                    {
                        if (!Equals(events[j], value)) continue;
                        events.RemoveAt(j);
                        for (int k = 0; k < cursors.Count; k++)
                        {
                            if (j <= cursors[k]) cursors[k]--;
                        }
                    }
                }
            }
            public void Call(Event ev)
            {
                int depth = cursors.Count;
                cursors.Add(0);
                try
                {
                    // Count is re-read at each step, so handlers added during a dispatch run in
                    // the same pass; an exception stops the rest, and finally still pops the
                    // cursor for this depth.
                    for (; cursors[depth] < events.Count; cursors[depth]++)
                    {
                        events[cursors[depth]](ev);
                    }
                }
                finally
                {
                    cursors.RemoveAt(depth);
                }
            }
        }
        private static Dictionary<Type, Emitter> Type2Emitter => _emmitter;
        private static Dictionary<Type, Emitter> _emmitter = new Dictionary<Type, Emitter>();

        public static void Register(Type t, OnEvent reactor)
        {
            if (Type2Emitter.TryGetValue(t, out Emitter emitter))
            {
                emitter.reactor += reactor;
                if (emitter.Count > DebugSetting.Instance.ReactorPerEvent)
                {
                    ULogger.Error(ULogModule.None, "Event[{0}] reactor[{1}] to much", t.FullName, emitter.Count);
                }
            }
            else
            {
                emitter = new Emitter();
                emitter.reactor += reactor;
                Type2Emitter[t] = emitter;
            }
        }

        public static void Unregister(Type t, OnEvent reactor)
        {
            if (Type2Emitter.TryGetValue(t, out Emitter emitter))
            {
                emitter.reactor -= reactor;
            }
        }

        public static void Emit(Event ev)
        {
            // Handlers registered for a base type are not called for derived events.
            if (Type2Emitter.TryGetValue(ev.GetType(), out Emitter emitter))
            {
                emitter.Call(ev);
            }
        }
    }
}
