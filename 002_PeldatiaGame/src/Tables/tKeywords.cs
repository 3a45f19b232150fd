/*
 * Keyword table rows and two static queries over them. GetForcedDisplay collects the ids of rows
 * flagged forcedDisplay. GetTKeywords finds the row matching a type and judgment pair through
 * Table<tKeywords>.FinItemsByMatch.
 */
using System.Collections.Generic;
using Peldatia.FirmWare;
using UnityEngine;

namespace Peldatia.Game.Tables
{
    [System.Serializable]
    public class tKeywordsSc:ScTable
    {
        public tKeywords[] items;
    }
    
    /// <summary>
    /// 关键字表
    /// </summary>
    [System.Serializable]
    public class tKeywords : TableItem<tKeywords>
    {
        public uint name; // 关键字
        public int judgment;
        public uint type; // 关键字类型
        public string icon; // 关键字图标
        // 强制匹配
        public bool forcedDisplay;  
        public int priority;  // 叠加优先级
        
        public static List<uint> GetForcedDisplay()
        {
            var tKeywords = Table<tKeywords>.TableValues;
            List<uint> res = new List<uint>();

            // Scans every row on each call without caching. Ids come back in TableValues order,
            // and the list is empty when no row is flagged.
            foreach (var item in tKeywords)
            {
                if (item.forcedDisplay)
                {
                    res.Add(item.id);
                }
            }
            return res;
        }

        /// <summary>
        /// 对关键字进行判定
        /// </summary>
        /// <param name="type"></param>
        /// <param name="judgment"></param>
        /// <returns></returns>
        public static tKeywords GetTKeywords(uint type,int judgment)
        {
            // The keys "type" and "judgment" are spelled as this class's field names; both values
            // widen to long for the dictionary.
            var dic = new Dictionary<string, long>();
            dic.Add("type",type);
            dic.Add("judgment",judgment);

            var arr = Table<tKeywords>.FinItemsByMatch(dic);
            if (arr == null || arr.Length == 0)
            {
                ULogger.DbgWithColor(2,Color.red,string.Format("No keywords found for type {0} and judgment {1}", type, judgment));
            }
            // A null or empty result is logged above and yields null; when several rows match, the
            // first one is returned.
            return arr == null || arr.Length <= 0 ? null : arr[0];
        }
    }
}
