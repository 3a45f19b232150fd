namespace Peldatia.Framework
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using FirmWare;

    /// <summary>
    /// 对象池工具类，注意：线程是否安全
    /// </summary>
    //-----------------------------------------------------------------------
    //下面的new约束使外部代码必须用此new函数分配，而不是new空间，
    //因为池要求外部必须使用可以缓存的对象，统一由该池分配。
    internal static class ObjectPool<T>
        where T : new()
    {
        /// <summary>
        /// One cache per T, shared by every caller.
        /// </summary>
        private static readonly List<T> freeCache = new List<T>(64);
        static PoolParam allocParam;
        /// <summary>
        /// 初始化对象池参数，预加载资源
        /// 主要为了加载期池子本身大小需要增加时候预加载足够的空间，避免
        /// 频繁添加增删操作,相当于减少扩展连接数组的及其复制操作
        /// 迭代器中总是使用threaded==true
        /// </summary>
        /// <param name="param">   </param>
        //-------------------------------------------------------------------
        public static void Init(PoolParam param, bool threadSafe)
        {
            // Sets the locking mode for every later Alloc and Free of this T.
            threaded = threadSafe;
            if (null != param)
            {
                allocParam = param;
                // Only fills up to preAlloc; calling again never shrinks the cache.
                if (freeCache.Count < param.preAlloc)
                {
                    if (freeCache.Capacity < param.preAlloc)
                    {
                        freeCache.Capacity = param.preAlloc;
                    }
                    for (int i = freeCache.Count; i < allocParam.preAlloc; ++i)
                        freeCache.Add(new T());
                }
            }
        }

        /// <summary>
        /// 从池中分配一个对象，一般不建议使用
        /// </summary>
        /// <returns></returns>
        public static T Alloc()
        {
            // Checked without a lock and checked again inside it, because another thread may empty
            // the cache in between.
            if (freeCache.Count > 0)
            {
                if (threaded)
                {
                    lock (freeCache)
                    {
                        if (freeCache.Count > 0)
                        {
                            T last = freeCache[freeCache.Count - 1];
                            freeCache.RemoveAt(freeCache.Count - 1);
                            return last;
                        }
                    }
                }
                else
                {
                    T last = freeCache[freeCache.Count - 1];
                    freeCache.RemoveAt(freeCache.Count - 1);
                    return last;
                }// 否则重新分配一个新对象
            }

            // When the cache is empty a new instance is made, so Alloc never returns null.
            return new T();
        }

        /// <summary>
        /// 归还一个对象到池中
        /// 一般不建议使用
        /// </summary>
        /// <param name="obj"></param>
        public static void Free(T obj)
        {
            // Null is ignored. A freed object is not reset, so the caller must clear its state.
            if (obj == null)
                return;

            //超过池最大数量
            if (null == allocParam || allocParam.hightWaterLine > freeCache.Count)
            {
                if (threaded)
                {
                    lock (freeCache)
                    {
                        freeCache.Add(obj);
                    }
                }
                else
                {
                    freeCache.Add(obj);
                }
            }
        }

        /// <summary>
        /// 清空对象池
        /// </summary>
        public static void ClearCache()
        {
            // Not locked, even in threaded mode.
            freeCache.Clear();
        }

        //-------------------------------------------------------------------
        internal static void PrintPool()
        {
            ULogger.Log(Common.ULogModule.None, "{0} cache[{1}]", typeof(ObjectPool<T>), freeCache.Count);
        }

        /// <summary>
        /// Off by default, so before Init runs with threadSafe true, access is never locked.
        /// </summary>
        static bool threaded;
    }
}
