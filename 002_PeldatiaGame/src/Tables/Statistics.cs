/*
 * Defines rows linking a rank level to a head icon, colour strings and a message id, and finds the
 * row for one rank.
 */
using System;
using System.Collections.Generic;
using Peldatia.FirmWare;
using UnityEngine.Scripting;
namespace Peldatia.Game.Tables
{
    [Serializable]
    public class tStatisticsSc : ScTable
    {
        public tStatistics[] items;
    }

    [Serializable]
    public class tStatistics : TableItem
    {
        public ERankLevel eventName;
        public string headIcon;
        public String titleColor;
        public String Color;
        public uint message; //最后的总结文本

        #region TABLE_EXTEND_CODE
        public static tStatistics GetItemByRegionRank(ERankLevel rank)
        {
            // The rank enum is cast to long to fit the match dictionary. A null or empty result
            // yields null; otherwise the first row wins.
            var cols = new Dictionary<string, long>();
            cols.Add("eventName", (long) rank);
            var itemList = Table<tStatistics>.FinItemsByMatch(cols);
            if (itemList == null || itemList.Length == 0)
            {
                return null;
            }

            return itemList[0];
        }
        #endregion
    }
}
