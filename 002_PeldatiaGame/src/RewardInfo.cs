/*
 * Turns a drop-group table row into a list of item id and count pairs, merging repeated item ids
 * by summing their counts. Both public lookups share the same internal builder; the first-reward
 * variant returns null when the group is missing or yields no entries.
 */
using System.Collections.Generic;
using UnityEngine;
using Peldatia.FirmWare;
using Peldatia.Framework;

namespace Peldatia.Game
{
    public class DropGroupInfo
    {
        public uint itemId;
        public long itemCount;
    }

    public class DropGroupHelper
    {
        public static List<DropGroupInfo> GetRewardInfoById(uint id)
        {
            return GetRewardInfoByIdInternal(id);
        }
        
        // 只返回第一个奖励
        public static DropGroupInfo GetFirstRewardInfoById(uint id)
        {
            var rewardInfos = GetRewardInfoByIdInternal(id);
            return rewardInfos != null && rewardInfos.Count > 0 ? rewardInfos[0] : null;
        }
        
        /// <summary>
        /// Reads itemIdGroups and itemsCount at the same index, so the two arrays are paired by
        /// position; a missing row logs an error and returns null. For example, ids [5,7,5] with
        /// counts [1,2,3] give [(5,4),(7,2)] in first-seen order.
        /// </summary>
        private static List<DropGroupInfo> GetRewardInfoByIdInternal(uint id, bool isSubDrop = false)
        {
            var drop = Table<Game.Tables.tDropGroup>.FindItemByID(id);
            if (drop == null)
            {
                ULogger.Error(2, "DropGroupHelper: 空掉落组: " + id);
                return null;
            }

            List<DropGroupInfo> rewardInfos = new();
            for (int i = 0; i < drop.itemIdGroups.Length; i++)
            {
                uint itemId = drop.itemIdGroups[i];
                long itemCount = drop.itemsCount[i];
                DropGroupInfo info = new DropGroupInfo
                {
                    itemId = itemId,
                    itemCount = itemCount,
                };
                CombineRewardInfos(ref rewardInfos, info);
            }
            return rewardInfos;
        }

        /// <summary>
        /// A linear search by item id either adds to the existing entry's count or appends the new
        /// entry, so each id appears at most once.
        /// </summary>
        private static void CombineRewardInfos(ref List<DropGroupInfo> existInfos, DropGroupInfo newInfo)
        {
            var existInfo = existInfos.Find(info => info.itemId == newInfo.itemId);
            if (existInfo != null)
            {
                existInfo.itemCount += newInfo.itemCount;
            }
            else
            {
                existInfos.Add(newInfo);
            }
        }
    }
}
