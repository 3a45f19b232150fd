//---------------------------------------------------------------
using System.Collections.Concurrent;

namespace Peldatia.Framework
{
    using System.Collections.Generic;

    /// <summary>
    /// Each key holds two values packed into one KeyValuePair, so an update replaces both values at
    /// once.
    /// </summary>
    [System.Serializable]
    public class Map<K, V1, V2> : ConcurrentDictionary<K, KeyValuePair<V1, V2>>
    {
        public Map() { }

        /// <summary>
        /// keyOf tells the key an entry's values belong under, valueOf the value it stands for.
        /// </summary>
        public Map(System.Func<KeyValuePair<V1, V2>, K> keyOf, System.Func<KeyValuePair<V1, V2>, V2> valueOf)
        {
            KeyOf = keyOf;
            ValueOf = valueOf;
        }

        public System.Func<KeyValuePair<V1, V2>, K> KeyOf { get; }
        public System.Func<KeyValuePair<V1, V2>, V2> ValueOf { get; }

        public Map(Map<K, V1, V2> map)
        {
            // The source is enumerated live; a concurrent map's enumerator allows writes during
            // the loop, so the copy need not be a single snapshot.
            var enu = map.GetEnumerator();
            using (enu)
            {
                while (enu.MoveNext())
                {
                    var curNode = enu.Current;
                    // A key is added at most once; later duplicates are dropped without an error.
                    this.Add(curNode.Key, curNode.Value.Key, curNode.Value.Value);
                }
            }
        }

        public bool TryAdd(K key, V1 value1, V2 value2)
        {
            var item = new KeyValuePair<V1, V2>(value1, value2);
            return base.TryAdd(key, item);
        }
        /// <summary>
        /// Same as TryAdd: an existing key is left unchanged and false is returned, never an
        /// exception.
        /// </summary>
        public bool Add(K key, V1 value1, V2 value2)
        {
            var item = new KeyValuePair<V1, V2>(value1, value2);
            return base.TryAdd(key, item);
        }
    }

    /// <summary>
    /// Three values per key, nested as V1 paired with a (V2, V3) pair.
    /// </summary>
    [System.Serializable]
    public class Map<K, V1, V2, V3> : ConcurrentDictionary<K, KeyValuePair<V1, KeyValuePair<V2, V3>>>
    {
        public Map() { }

        /// <summary>
        /// keyOf tells the key an entry's values belong under (the tuple is key and values),
        /// valueOf the value it stands for.
        /// </summary>
        public Map(System.Func<System.Tuple<K, V1, V2, V3>, K> keyOf, System.Func<System.Tuple<K, V1, V2, V3>, V2> valueOf)
        {
            KeyOf = keyOf;
            ValueOf = valueOf;
        }

        public System.Func<System.Tuple<K, V1, V2, V3>, K> KeyOf { get; }
        public System.Func<System.Tuple<K, V1, V2, V3>, V2> ValueOf { get; }

        public Map(Map<K, V1, V2, V3> map)
        {
            var enu = map.GetEnumerator();
            using (enu)
            {
                while (enu.MoveNext())
                {
                    var curNode = enu.Current;
                    this.Add(curNode.Key, curNode.Value.Key, curNode.Value.Value.Key, curNode.Value.Value.Value);
                }
            }
        }

        public bool TryAdd(K key, V1 value1, V2 value2, V3 value3)
        {
            // Reading the third value back needs Value.Value.Value.
            var item = new KeyValuePair<V1, KeyValuePair<V2, V3>>(value1, new KeyValuePair<V2, V3>(value2, value3));
            return base.TryAdd(key, item);
        }
        public bool Add(K key, V1 value1, V2 value2, V3 value3)
        {
            var item = new KeyValuePair<V1, KeyValuePair<V2, V3>>(value1, new KeyValuePair<V2, V3>(value2, value3));
            return base.TryAdd(key, item);
        }
    }
}
