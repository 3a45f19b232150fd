namespace Peldatia.Framework
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// 需要使用using 以保证调用iDisposeable
    /// &#64;param K key类型
    ///  * @param V value类型
    ///  */
    ///<code>
    ///using (var em = node.nameDict.GetEmuratorObject())
    ///{
    ///     using (CapList<uint> containerKeyList = CapacitiblePool<CapList<uint>>.Alloc(node.nameDict.Count))
    ///     {
    ///         if (em.MoveNext())
    ///         {
    ///             containerKeyList.Add(em.Key);
    ///         }
    ///     }
    ///}
    ///</code>
    public sealed class DictionaryEmuratorClass<K, V> : IDisposable
    {
        /// <summary>
        /// Holds a copy of the struct enumerator; the dictionary must not change while it is being
        /// iterated.
        /// </summary>
        Dictionary<K, V>.Enumerator emurator;
        /// <summary>
        /// Valid only after MoveNext has returned true.
        /// </summary>
        public K Key => emurator.Current.Key;
        public V Value => emurator.Current.Value;

        /// <summary>
        /// Returns this wrapper to the pool; any use after Dispose may see another caller's
        /// enumerator.
        /// </summary>
        public void Dispose()
        {
            emurator.Dispose();
            ObjectPool<DictionaryEmuratorClass<K, V>>.Free(this);
        }

        internal static DictionaryEmuratorClass<K, V> Alloc(Dictionary<K, V>.Enumerator e)
        {
            var retVal = ObjectPool<DictionaryEmuratorClass<K, V>>.Alloc();
            // Overwrites whatever enumerator the pooled instance held before.
            retVal.emurator = e;
            return retVal;
        }

        public bool MoveNext() => emurator.MoveNext();
    }
}
