/*
 * Queue, list and dictionary types that a CapacitiblePool creates at a rounded-up capacity and
 * takes back on Dispose through Free, filed by the capacityLevel each one carries. All three
 * compute that level and capacity from CapacitiblePool<CapList<int>>'s table, so a request maps to
 * the same level whichever type asks. Lists and dictionaries built through their public
 * constructors get level -1.
 */
namespace Peldatia.Framework
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using FirmWare;
    using UnityEngine;

    #region  Container must override method Clear and inherited from ICapacitible
    public class CapQueue<T> : Queue<T>, ICapacitible, System.IDisposable
    {
        /// <summary>
        /// Gives the base constructor the larger of the request and its level's capacity. If a
        /// request of 10 falls in a level holding 16, the collection starts at 16; a request above
        /// its level's figure keeps its own size. capLv receives the level either way.
        /// </summary>
        static int realCapacity(int capacity, out int capLv)
        {
            var realCap = CapacitiblePool<CapList<int>>.getCapacity(capLv = CapacitiblePool<CapList<int>>.GetCapacityLevel(capacity));
            if (realCap > capacity)
            {
                return realCap;
            }

            return capacity;
        }

        /// <summary>
        /// Set once at construction; Free reads it to find where to file this queue.
        /// </summary>
        public int capacityLevel { get; }

        /// <summary>
        /// The pool's constructor: the capacity is rounded up to its level, which Free files it
        /// under.
        /// </summary>
        internal CapQueue(int capacity) : base(realCapacity(capacity, out int capLv)) => capacityLevel = capLv;

        public void Dispose() => CapacitiblePool<CapQueue<T>>.Free(this);
        /// <summary>
        /// Explicit because Queue&lt;T&gt;.Clear is not virtual; it lets the pool empty the queue
        /// through ICapacitible.
        /// </summary>
        void ICapacitible.Clear() => base.Clear();
    }

    public class CapList<T> : System.Collections.Generic.List<T>, ICapacitible, System.IDisposable
    {
        static int realCapacity(int capacity, out int capLv)
        {
            var realCap = CapacitiblePool<CapList<int>>.getCapacity(capLv = CapacitiblePool<CapList<int>>.GetCapacityLevel(capacity));
            if (realCap > capacity)
            {
                return realCap;
            }

            return capacity;
        }

        public int capacityLevel { get; }

        internal CapList(int capacity) : base(realCapacity(capacity, out int capLv)) => capacityLevel = capLv;
        /// <summary>
        /// A list made directly belongs to no pool (level -1), so Free drops it.
        /// </summary>
        public CapList() => capacityLevel = -1;
        public CapList(IEnumerable<T> collection) : base(collection) => capacityLevel = -1;

        /// <summary>
        /// Walks backwards by index, so the action may remove the item it is given.
        /// </summary>
        public void SafeForEach(System.Action<T> action)
        {
            for (int i = Count - 1; i >= 0; --i)
            {
                // Re-checks the index because the action may remove more than one item, which can
                // leave i past the end.
                if (i < Count)
                    action(this[i]);
            }
        }

        public void Dispose() => CapacitiblePool<CapList<T>>.Free(this);
    }

    public class CapDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ICapacitible, System.IDisposable
    {
        static int realCapacity(int capacity, out int capLv)
        {
            var realCap = CapacitiblePool<CapList<int>>.getCapacity(capLv = CapacitiblePool<CapList<int>>.GetCapacityLevel(capacity));
            if (realCap > capacity)
            {
                return realCap;
            }

            return capacity;
        }

        public int capacityLevel { get; }

        internal CapDictionary(int capacity) : base(realCapacity(capacity, out int capLv)) => capacityLevel = capLv;
        public CapDictionary() => capacityLevel = -1;

        public void Dispose() => CapacitiblePool<CapDictionary<TKey, TValue>>.Free(this);
    }
    #endregion
}
