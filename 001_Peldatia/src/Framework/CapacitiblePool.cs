using Peldatia.FirmWare;
using Peldatia.Framework.Common;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Peldatia.Framework
{
    public static class CapacitiblePool<T> where T : ICapacitible
    {
        /// <summary>
        /// Sizes must stay ascending because GetCapacityLevel binary-searches them. This array is
        /// declared first because the arrays below take their length from it during static
        /// initialisation.
        /// </summary>
        private static int[] capacitys = new[] { 8, 32, 128, 256, 1024, 4096, 16384, 32768 };

        private static List<T>[] pools = new List<T>[capacitys.Length];

        public static int capacityCount => capacitys.Length;

        public static int getCapacity(int level)
        {
            return capacitys[level];
        }
        private static PoolParam[] poolParams = new PoolParam[capacitys.Length];
        
        /// <summary>
        /// Every level starts with an empty list and a default PoolParam, so Alloc and Free never
        /// meet a null slot.
        /// </summary>
        static CapacitiblePool()
        {
            for (int i = 0; i < pools.Length; ++i)
            {
                pools[i] = new List<T>();
                SetPoolParam(i, new PoolParam(0, 256));
            }
        }

        private static object[] capParam = new object[1];

        /// <summary>
        /// Replaces the level's settings and tops the cache up to preAlloc instances. A cache
        /// already holding more is left as is and is never trimmed.
        /// </summary>
        public static void SetPoolParam(int idx,PoolParam param)
        {
            poolParams[idx] = param;
            if (pools[idx].Count < param.preAlloc)
            {
                if (pools[idx].Capacity < param.preAlloc)
                {
                    pools[idx].Capacity = param.preAlloc;
                }
                for (int i = pools[idx].Count; i < param.preAlloc; ++i)
                {
                    capParam[0] = capacitys[idx];
                    // T needs a non-public instance constructor that takes one int, the level's
                    // capacity.
                    pools[idx].Add((T)Activator.CreateInstance(typeof(T),
                        BindingFlags.NonPublic | BindingFlags.Instance, null,
                        capParam, null));
                }
            }
        }

        /// <summary>
        /// Unlike SetPoolParam, preAlloc accumulates here: adding 4 to a level already at 8
        /// pre-allocates up to 12.
        /// </summary>
        public static void AddPoolParam(int idx,PoolParam param)
        {
            param.preAlloc += poolParams[idx].preAlloc;
            poolParams[idx] = param;
            if (pools[idx].Count < param.preAlloc)
            {
                if (pools[idx].Capacity < param.preAlloc)
                {
                    pools[idx].Capacity = param.preAlloc;
                }

                for (int i = pools[idx].Count; i < param.preAlloc; ++i)
                {
                    capParam[0] = capacitys[idx];
                    pools[idx].Add((T)Activator.CreateInstance(typeof(T),
                        BindingFlags.NonPublic | BindingFlags.Instance, null,
                        capParam, null));
                }
            }
        }

        public static T Alloc(int capacity)
        {
            var idx = GetCapacityLevel(capacity);
                if (idx >= 0)
                {
                    // The unlocked count check skips the lock when the cache is empty. It is
                    // repeated under the lock because another thread may have taken the last item
                    // in between.
                    if (pools[idx].Count > 0)
                    {
                        lock (pools[idx])
                        {
                            if (pools[idx].Count > 0)
                            {
                                // Taking from the end means the removal doesn't shift the list.
                                var res = pools[idx][pools[idx].Count - 1];
                                pools[idx].RemoveAt(pools[idx].Count - 1);
                                return res;
                            }
                        }
                    }

                    // The capacity is rounded up to the level size, so a request for 100 gets a
                    // 128-capacity object.
                    capParam[0] = capacitys[idx];
                    return (T)Activator.CreateInstance(typeof(T),
                        BindingFlags.NonPublic | BindingFlags.Instance, null,
                        capParam, null);
                }
                else
                {
                    capParam[0] = capacity;
                    return (T)Activator.CreateInstance(typeof(T),
                        BindingFlags.NonPublic | BindingFlags.Instance, null,
                        capParam, null);
                }
        }

        public static void Free(T tofree)
        {
            // A negative level marks an object that belongs to no pool, and it is dropped.
            int level = tofree.capacityLevel;
            if (level < 0)
                return;
            // Once the cache reaches hightWaterLine, further objects are not kept.
            if (poolParams[level].hightWaterLine <= pools[level].Count)
                return;
            lock (pools[level])
            {
                tofree.Clear();
                pools[level].Add(tofree);
            }
        }

        /// <summary>
        /// Returns the smallest level whose size is at least capacity. For example, 8 or less gives
        /// 0, 100 gives 2 (128) and 256 gives 3. Anything above 32768 gives the last level.
        /// </summary>
        internal static int GetCapacityLevel(int capacity)
        {
            int low = 0;
            int high = capacitys.Length - 1;
            if (capacity <= capacitys[low])
                return low;
            if (capacity > capacitys[high])
                return high;
            while (high - low > 1)
            {
                if (capacity == capacitys[high])
                    return high;
                int middle = (low + high) >> 1;
                if (capacity > capacitys[middle])
                    low = middle;
                else
                    high = middle;
            }

            return high;
        }

        internal static void PrintPool()
        {
            int i = 0;
            for (; i < pools.Length; ++i)
            {
                ULogger.Log(ULogModule.None, "{0} capacity [{1}] cache[{2}]", typeof(CapacitiblePool<T>), capacitys[i], pools[i].Count);
            }
        }
    }
}
