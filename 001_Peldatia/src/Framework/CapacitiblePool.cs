namespace Peldatia.Framework
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using FirmWare;
    using UnityEngine;

    #region  Container must override method Clear and inherited from ICapacitible
    public class CapQueue<T> : Queue<T>, ICapacitible
    {
        /// <summary>
        /// Rounds the request up to its pool level's size, never down: if the level holds 16, a
        /// request of 10 gets 16.
        /// </summary>
        static int realCapacity(int capacity, out int capLv)
        {
            // All three containers use CapList<int>'s level table, so they share one size scale.
            var realCap = CapacitiblePool<CapList<int>>.getCapacity(capLv = CapacitiblePool<CapList<int>>.GetCapacityLevel(capacity));
            if (realCap > capacity)
            {
                return realCap;
            }

            return capacity;
        }

        /// <summary>
        /// Set only at construction; the pool uses it to pick the bucket when the container is
        /// freed.
        /// </summary>
        public int capacityLevel { get; }

        /// <summary>
        /// Dispose returns the container to the pool rather than releasing it, so do not use it
        /// afterwards.
        /// </summary>
        public void Dispose() => CapacitiblePool<CapQueue<T>>.Free(this);
        void ICapacitible.Clear() => base.Clear();
    }

    public class CapList<T> : System.Collections.Generic.List<T>, ICapacitible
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

        public void Dispose() => CapacitiblePool<CapList<T>>.Free(this);
    }

    public class CapDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ICapacitible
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

        public void Dispose() => CapacitiblePool<CapDictionary<TKey, TValue>>.Free(this);
    }
    #endregion
}
