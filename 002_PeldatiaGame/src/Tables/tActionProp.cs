/*
 * Serializable table types for tActionProp rows, plus two lookups from a character type and action
 * name to the row's prop string or its id. Each lookup builds its own nested dictionary from
 * Table<tActionProp>.TableValues on its first call and reuses it on every later call. Rows loaded
 * after that first call are not seen.
 */
using System;
using System.Collections.Generic;

namespace Peldatia.Game.Tables
{
    [Serializable]
    public class tActionPropSc : ScTable
    {
        public tActionProp[] items;
    }

    [Serializable]
    public class tActionProp : TableItem
    {
        public string act;
        public eCharacterType type;
        public string prop;
        public long[] time;
        public eState eState;
        public int where;

        /// <summary>
        /// Cache for GetActionPropPath, keyed first by character type and then by act. It stays
        /// null until the first call.
        /// </summary>
        private static Dictionary<eCharacterType, Dictionary<string, string>> _actToPath;
        /// <summary>
        /// Cache for GetActionPropID with the same keys, built separately from _actToPath.
        /// </summary>
        private static Dictionary<eCharacterType, Dictionary<string, uint>> _actToID;

        /// <summary>
        /// Given rows (A, "walk", "p1") and (A, "run", "p2"), _actToPath[A] becomes {walk: p1, run:
        /// p2}, and GetActionPropPath(A, "run") returns "p2". A repeated (type, act) pair makes Add
        /// throw while the cache is being built.
        /// </summary>
        public static string GetActionPropPath(eCharacterType type, string act)
        {
            if (_actToPath == null)
            {
                // Row count is used as the capacity, an upper bound on the number of distinct
                // types.
                _actToPath = new Dictionary<eCharacterType, Dictionary<string, string>>(Table<tActionProp>.Count);
                foreach (var item in Table<tActionProp>.TableValues)
                {
                    if (_actToPath.ContainsKey(item.type))
                    {
                        _actToPath[item.type].Add(item.act, item.prop);
                    }
                    else
                    {
                        _actToPath.Add(item.type, new Dictionary<string, string>(){
                            {item.act, item.prop}
                        });
                    }
                }
            }

            string result = string.Empty;
            // An unknown type leaves dic null, so the method returns string.Empty.
            _actToPath.TryGetValue(type, out var dic);
            if (dic != null)
            {
                // A known type with an unknown act gives null here, because TryGetValue writes
                // default on a miss.
                dic.TryGetValue(act, out result);
            }

            return result;
        }

        /// <summary>
        /// Builds the id cache in the same way as the path cache, so a repeated (type, act) pair
        /// throws here too.
        /// </summary>
        public static uint GetActionPropID(eCharacterType type, string act)
        {
            if (_actToID == null)
            {
                _actToID = new Dictionary<eCharacterType, Dictionary<string, uint>>(Table<tActionProp>.Count);
                foreach (var item in Table<tActionProp>.TableValues)
                {
                    if (_actToID.ContainsKey(item.type))
                    {
                        _actToID[item.type].Add(item.act, item.id);
                    }
                    else
                    {
                        _actToID.Add(item.type, new Dictionary<string, uint>(){
                            {item.act, item.id}
                        });
                    }
                }
            }

            // Returns 0 both for an unknown type and for an unknown act.
            uint result = 0;
            _actToID.TryGetValue(type, out var dic);
            if (dic != null)
            {
                dic.TryGetValue(act, out result);
            }

            return result;
        }
    }
}
