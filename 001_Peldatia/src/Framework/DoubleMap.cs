namespace Peldatia.Framework
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// 双向映射表，可由键查值，也可由值查键
    /// </summary>
    public class DoubleMap<TK, TV> : IEnumerable
    {
        /// <summary>
        /// Both dictionaries must hold the same pairs in reverse; every mutation must touch both.
        /// </summary>
        readonly Dictionary<TK, TV> _kv;
        readonly Dictionary<TV, TK> _vk;

        /// <summary>
        /// Keys and Values copy the whole dictionary on every access, so read them once outside
        /// loops.
        /// </summary>
        public List<TK> Keys => new List<TK>(_kv.Keys);
        public List<TV> Values => new List<TV>(_vk.Keys);
        /// <summary>
        /// Count also builds a fresh list each time.
        /// </summary>
        public int Count => Keys.Count;

        public DoubleMap()
        {
            _kv = new Dictionary<TK, TV>();
            _vk = new Dictionary<TV, TK>();
        }

        public DoubleMap(int capacity)
        {
            _kv = new Dictionary<TK, TV>(capacity);
            _vk = new Dictionary<TV, TK>(capacity);
        }

        public DoubleMap(Dictionary<TK, TV> dict)
        {
            _kv = new Dictionary<TK, TV>();
            _vk = new Dictionary<TV, TK>();
            foreach (var pair in dict)
            {
                Add(pair.Key, pair.Value);
            }
        }

        public void Add(TK key, TV value)
        {
            // Throws on a duplicate key before the value is recorded; a duplicate value throws
            // after _kv was already changed, leaving the two maps out of step.
            _kv.Add(key, value);
            _vk.Add(value, key);
        }

        public TK this[TV val]
        {
            get => _vk[val];
            set
            {
                // Setting through the value indexer first removes the value's old key and the
                // key's old value from the other map.
                TK oldKey;
                if (_vk.TryGetValue(val, out oldKey))
                    _kv.Remove(oldKey);
                TV oldVal;
                if (_kv.TryGetValue(value, out oldVal))
                    _vk.Remove(oldVal);
                _vk[val] = value;
                _kv[value] = val;
            }
        }

        public TV this[TK key]
        {
            get => _kv[key];
            set
            {
                // Overwriting a key first removes its previous value from _vk and the value's
                // previous key from _kv.
                TV oldVal;
                if (_kv.TryGetValue(key, out oldVal))
                    _vk.Remove(oldVal);
                TK oldKey;
                if (_vk.TryGetValue(value, out oldKey))
                    _kv.Remove(oldKey);
                _kv[key] = value;
                _vk[value] = key;
            }
        }

        public bool TryGetKey(TV value, out TK key) => _vk.TryGetValue(value, out key);

        public bool TryGetValue(TK key, out TV result) => _kv.TryGetValue(key, out result);

        public void RemoveByKey(TK key)
        {
            // Throws KeyNotFoundException if the key is absent, before either map changes.
            _vk.Remove(_kv[key]);
            _kv.Remove(key);
        }

        public void RemoveByValue(TV value)
        {
            // Throws if the value is absent; the key is looked up before removing anything.
            _kv.Remove(_vk[value]);
            _vk.Remove(value);
        }

        public void Clear()
        {
            _kv.Clear();
            _vk.Clear();
        }

        public bool ContainsKey(TK key) => _kv.ContainsKey(key);

        public bool ContainsValue(TV value) => _vk.ContainsKey(value);

        public bool ContainsKey(Func<TK, bool> match) => Keys.Any(match);

        public bool ContainsKey(Func<TV, bool> match) => Values.Any(match);

        /// <summary>
        /// Checks each side separately, so it is true even when key and value belong to different
        /// pairs.
        /// </summary>
        public bool Contains(TK key, TV value) => _kv.ContainsKey(key) && _vk.ContainsKey(value);

        public TK FindKey(Func<TK, bool> match)
        {
            foreach (var key in Keys)
            {
                if (match(key))
                    return key;
            }
            // Returns default when nothing matches, which cannot be told apart from a real default
            // key.
            return default(TK);
        }

        public TV FindValue(Func<TV, bool> match)
        {
            foreach (var value in Values)
            {
                if (match(value))
                    return value;
            }
            return default(TV);
        }

        /// <summary>
        /// The returned object comes from a pool and must be disposed, preferably with using.
        /// </summary>
        public DictionaryEmuratorClass<TK, TV> GetEnumer() => _kv.GetEmuratorObject();

        /// <summary>
        /// Yields KeyValuePair&lt;TK, TV&gt; entries from the key-to-value side.
        /// </summary>
        public IEnumerator GetEnumerator() => _kv.GetEnumerator();
    }
}
