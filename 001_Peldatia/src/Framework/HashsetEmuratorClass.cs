namespace Peldatia.Framework
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// 需要使用using 以保证调用iDisposeable
    /// &#64;param V value类型
    ///  */
    ///<code>
    ///using (var em = node.nameSet.GetEmuratorObject())
    ///{
    ///     using (CapList<uint> containerKeyList = CapacitiblePool<CapList<uint>>.Alloc(node.nameSet.Count))
    ///     {
    ///         if (em.MoveNext())
    ///         {
    ///             containerKeyList.Add(em.Current);
    ///         }
    ///     }
    ///}
    ///</code>
    public sealed class HashsetEmuratorClass<V> : IDisposable
    {
        HashSet<V>.Enumerator emurator;
        public V Current => emurator.Current;

        /// <summary>
        /// Only reachable through IDisposable, for example by using.
        /// </summary>
        void IDisposable.Dispose()
        {
            emurator.Dispose();
            ObjectPool<HashsetEmuratorClass<V>>.Free(this);
        }

        internal static HashsetEmuratorClass<V> Alloc(HashSet<V>.Enumerator e)
        {
            var retVal = ObjectPool<HashsetEmuratorClass<V>>.Alloc();
            // Reused instances take the new enumerator here; no other state is reset.
            retVal.emurator = e;
            return retVal;
        }

        public bool MoveNext() => emurator.MoveNext();
    }
}
