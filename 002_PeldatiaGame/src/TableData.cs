/*
 * Stores one data table of row type T and answers lookups on it. TableData<T> keeps the rows by
 * id, optionally also as an array, plus an index string that becomes a lookup structure on first
 * use. Table<T> holds a single static TableData<T> per row type, set when its load result arrives.
 * Every Table<T> instance and every static lookup for the same T therefore share that data.
 * FinItemsByMatch uses the index to find rows that match several field values at once by
 * intersecting id lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;

namespace Peldatia.Game
{
    [Serializable]
    public class TableData<T> where T : TableItem
    {
        /// <summary>
        /// Rows by id; when DicToArray or At builds the array, it follows this dictionary's value
        /// order.
        /// </summary>
        public Dictionary<uint, T> Table;
        public T[] ItemArrays;
        private string _indexString;
        /// <summary>
        /// Index shape: field name, then field value, then the ids of the rows holding that value.
        /// </summary>
        public Dictionary<string,Dictionary<long,List<uint>>> Indexs;

        public TableData()
        {
        }

        public void DicToArray()
        {
            ItemArrays = Table.Values.ToArray();
        }

        public TableData(T[] items ,string s)
        {
            ItemArrays = items;
            _indexString = s;
            // Add throws on a repeated id, so every row id must be unique.
            Table = new Dictionary<uint, T>(items.Length);
            foreach (var t in items)
            {
                Table.Add(t.id, t);
            }
        }

        public void LoadIndex()
        {
            if (!string.IsNullOrEmpty(_indexString))
            {
               
                // Parsed only once; clearing the string makes later calls do nothing.
                Indexs = _indexString.ToObject<Dictionary<string, Dictionary<long, List<uint>>>>();
                _indexString = null;
            }
        }
    }

    public sealed class Table<T> : Table where T : TableItem
    {
        /// <summary>
        /// Static, so there is one per closed type T rather than per instance; each load result
        /// replaces it.
        /// </summary>
        private static TableData<T> TableData { get; set; }
        public static int Count
        {
            get
            {
                // Logs an error and returns 0 until the data has loaded.
                if (TableData?.Table != null)
                    return TableData.Table.Count;
                
                ULogger.Error(0, "Table [{0}] Total Count Can't Access,because Data is Null", typeof(T).Name);
                return 0;
                
            }
        }

        public static Dictionary<string, Dictionary<long, List<uint>>> Indexs
        {
            get
            {
                if (TableData != null)
                {
                    // Called on every access, but only the first call parses.
                    TableData.LoadIndex();
                    return TableData.Indexs;
                }

                return null;
            }
        }
        /// <summary>
        /// These have no null check, so reading them before the table has loaded throws.
        /// </summary>
        public static IEnumerable<uint> TableKeys => TableData.Table.Keys;
        public static IEnumerable<T> TableValues => TableData.Table.Values;
        
        public override string TableFileName { get; } = typeof(T).Name;

        public override Type TableType { get; } = typeof(T);
        
        public override Type TableDataType { get; } = typeof(TableData<T>);
        
        public override bool IsLoadDone => TableData?.Table != null;

        /// <summary>
        /// Reused by the single-pair overload and cleared before each call.
        /// </summary>
        private static readonly Dictionary<string, long> _matchParam = new Dictionary<string, long>(8);

        public Table()
        {
        }

        public void OnGetData(object result)
        {
            TableData = (TableData<T>)result;
        }

        protected override void OnTableResult(object result)
        {
            TableData = (TableData<T>)result;

        }

        public static T At(int i)
        {
            var tableData = TableData;
            if (tableData == null)
            {
                ULogger.Error(0, "Table [{0}] Data is Null,Can't Access.", typeof(T).Name);
                return default;
            }

            // Built lazily from the dictionary's values when no array was provided.
            if (tableData.ItemArrays == null)
            {
                var count = tableData.Table.Values.Count;
                tableData.ItemArrays = new T[count];
                tableData.Table.Values.CopyTo(tableData.ItemArrays, 0);
            }

            // For example, with 5 rows At(4) returns the last row, while At(5) logs out of bounds
            // and returns null.
            if (tableData.ItemArrays.Length > i)
            {
                return tableData.ItemArrays[i];
            }

            ULogger.Error(0, "Table [{0}] Index At {1} out of bounds", typeof(T).Name, i);
            return null;
        }

        public static bool ContainsID(uint itemId)
        {
            var tableData = TableData;
            if (tableData?.Table == null)
            {
                ULogger.Error(0, "Table [{0}] Data is Null,Can't FindItemByID {1}", typeof(T).Name, itemId);
                return false;
            }

            return tableData.Table.ContainsKey(itemId);
        }

        public static T FindItemByID(uint itemId)
        {
            var tableData = TableData;
            if (tableData?.Table == null)
            {
                ULogger.Error(0, "Table [{0}] Data is Null,Can't FindItemByID {1}", typeof(T).Name, itemId);
                return null;
            }

            // An unknown id leaves result at its default, so the method returns null.
            tableData.Table.TryGetValue(itemId, out T result);
            return result;
        }

        public static T[] FinItemsByMatch(Dictionary<string, long> matchs)
        {
            if (Indexs == null)
            {
                ULogger.Error(0, "Table [{0}] have not Indexs Data,Can't Run Function:FinItemsByMatch",typeof(T).Name);
                return null;
            }

            // Pooled list with room for 1024 ids; every list taken here is returned to the pool.
            var findAll = CapacitiblePool<CapList<uint>>.Alloc(1024);
            using (var emur = matchs.GetEmuratorObject())
            {
                while (emur.MoveNext())
                {
                    var key = emur.Key;
                    var value = emur.Value;
                    // A pair missing from the index means no row can match all pairs, so the
                    // search ends with an empty result.
                    if (!Indexs.ContainsKey(key) || !Indexs[key].ContainsKey(value))
                    {
                        findAll.Clear();
                        break;
                    }

                    if (findAll.Count <= 0)
                    {
                        findAll.AddRange(Indexs[key][value]);
                    }
                    else
                    {
                        // Keeps only the ids present in both lists; for example,
                        // {"type":2,"level":3} with type 2 → [1,4,7] and level 3 → [4,7,9] leaves
                        // [4,7]. The old list goes back to the pool, and an empty result stops the
                        // loop early.
                        var temp = Indexs[key][value].Intersect(findAll);
                        var lastFindAll = findAll;
                        findAll = CapacitiblePool<CapList<uint>>.Alloc(1024);
                        findAll.AddRange(temp);
                        CapacitiblePool<CapList<uint>>.Free(lastFindAll);
                        if (findAll.Count <= 0)
                        {
                            break;
                        }
                    }
                }
            }

            // Duplicate ids are removed before rows are fetched, so each row appears once in the
            // result.
            var distinctResult = findAll.Distinct().ToList();
            CapacitiblePool<CapList<uint>>.Free(findAll);
            var size = distinctResult.Count;
            var result = new T[size];
            for (var i = 0; i < size; i++)
            {
                result[i] = FindItemByID(distinctResult[i]);
            }

            return result;
        }
        
        public static T[] FinItemsByMatch(string keyName, long value)
        {
            _matchParam.Clear();
            _matchParam.Add(keyName, value);
            return FinItemsByMatch(_matchParam);
        }
    }
}
