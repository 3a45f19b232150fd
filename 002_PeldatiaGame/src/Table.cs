/*
 * Loads a group of table assets from one folder, feeds each parsed result to its own Table through
 * OnTableResult, then calls the group callback. ReadTables turns the group's tables into parallel
 * arrays by position. ParseTables pairs the i-th loaded asset with the i-th entry of each array,
 * so the order in which tables were added fixes the pairing. A failed load, a missing asset and a
 * parse error each still deliver a result, null or whatever the parser returned, to their table.
 */
using System;
using System.Collections.Generic;
using Peldatia.Base;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;

namespace Peldatia.Game
{
    /// <summary>
    /// 数据表
    /// </summary>
    public abstract class Table
    {
        public abstract string TableFileName { get; }

        public abstract Type TableDataType { get; }

        public abstract Type TableType { get; }

        public abstract bool IsLoadDone { get; }

        /// <summary>
        /// Receives the parsed data object, or null when loading failed.
        /// </summary>
        protected abstract void OnTableResult(object result);

        /// <summary>
        /// 读取多张表
        /// </summary>
        public static void ReadTables(LoadTableGroup group, Action callback)
        {
            var groupCount = group.GetTableCount();
            var loadPath = new string[groupCount];
            var onFinishes = new Action<object>[groupCount];
            var readTypes = new Type[groupCount];
            var types = new Type[groupCount];
            const string tableEndName = "_bson.bytes";
            for (var i = 0; i < groupCount; i++)
            {
                // For example, group path "Config" and a table named "ItemCfg" give
                // "Config/ItemCfg_bson.bytes".
                loadPath[i] = group.GetPath() + "/" + group.GetTableList()[i].TableFileName + tableEndName;
                onFinishes[i] = group.GetTableList()[i].OnTableResult;
                readTypes[i] = group.GetTableList()[i].TableType;
                types[i] = group.GetTableList()[i].TableDataType;
            }

            LoaderMgr.LoadAsync(loadPath, LoadingSetting.Instance.GetLoadTable, LoaderMgr.Channel.Data, LoaderMgr.Priority.TABLE, false, (code, tDatas) =>
            {
                // On a nonzero load code nothing is parsed; every table gets a null result.
                if (code == 0)
                {
                    ParseTables(tDatas, readTypes, types, onFinishes, callback);
                }
                else
                {
                    ULogger.Error(0, "Load table group error!!! errorCode:{0}", code);
                    for (var i = 0; i < onFinishes.Length; i++)
                    {
                        onFinishes[i](null);
                    }

                    callback();
                }
            }, float.MaxValue);
        }

        /// <summary>
        /// 解析表数据
        /// </summary>
        private static void ParseTables(IReadOnlyList<UnityEngine.Object> tDatas, Type[] types, Type[] dataTypes, Action<object>[] cbs, Action allFinish)
        {
            ULogger.Dbg(0,
                $"启动时间{Time.realtimeSinceStartup}源表加载完成开始转换");

            // Shared by all parse callbacks, so allFinish runs once, when the last of tDatas.Count
            // results arrives, in whatever order the parser completes. With no assets the loop
            // doesn't run and allFinish isn't called here.
            var finishCount = 0;
            for (var i = 0; i < tDatas.Count; ++i)
            {
                var t = types[i];
                // A table that failed to load gets a null result and still counts toward
                // finishCount.
                if (tDatas[i] == null)
                {
                    ULogger.Error(0, "Load table[{0}] from disk error!!!", t.FullName);
                    cbs[i](null);
                    if (++finishCount == tDatas.Count)
                    {
                        allFinish();
                    }
                }
                else
                {
                    var cb = cbs[i];
                    // types[i] is the row type and dataTypes[i] the TableData<T> type, in the
                    // order ReadTables passed them.
                    TableParser.ParseTable(types[i], tDatas[i] as TextAsset, dataTypes[i], (code, o) =>
                    {
                        if (o == null || code != 0)
                        {
                            ULogger.Log(0, "Parse table[{0}] error!!!  errorCode:{1} o==null:{2}", t.FullName, code, o == null);
                        }



                        // The result is forwarded even after a logged error, so a table can
                        // receive null here.
                        cb(o);

                        if (++finishCount == tDatas.Count)
                        {
                            allFinish();
                        }
                    });
                }
            }
        }

    }

    /// <summary>
    /// 表分组
    /// </summary>
    public class LoadTableGroup
    {
        /// <summary>
        /// Tables in the order they were added; this order becomes each table's index in the
        /// ReadTables arrays.
        /// </summary>
        private readonly List<Table> tableList;
        private readonly string path;

        public LoadTableGroup(string loadPath)
        {
            tableList = new List<Table>();
            path = loadPath;
        }

        public void AddTable(Table t)
        {
            tableList.Add(t);
        }

        public string GetPath()
        {
            return path;
        }

        public int GetTableCount()
        {
            return tableList.Count;
        }

        public List<Table> GetTableList()
        {
            // Returns the live list, not a copy.
            return tableList;
        }
    }
}
