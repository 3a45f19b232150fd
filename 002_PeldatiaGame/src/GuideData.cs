/*
 * Protobuf-serialized record of tutorial progress. It holds sets of accepted, running and finished
 * guide group ids, plus a map from group id to the logic id in progress. Each mutator changes one
 * collection and then calls SaveData(false). Methods with a save flag let a caller make several
 * changes and save once. Because the ids are kept in sets, a duplicate add changes nothing and
 * removing an absent id is harmless.
 */
using System.Collections.Generic;
using Peldatia.FirmWare;
using Peldatia.Framework;
using ProtoBuf;

namespace Peldatia.Game
{

    /// 新手引导数据
    [ProtoContract]
    public class GuideData : DataTableBase
    {
        // 已接取新手引导组
        [ProtoMember(1)]
        public HashSet<uint> acceptedGuideGroupIds = new HashSet<uint>();

        // 正在进行新手引导组
        [ProtoMember(2)]
        public HashSet<uint> runningGuideGroupIds = new HashSet<uint>();

        // 已完成新手引导组
        [ProtoMember(3)]
        public HashSet<uint> finishedGuideGroupIds = new HashSet<uint>();

        //正在引导的逻辑ID
        [ProtoMember(4)]
        public Dictionary<uint, int> runningGuideLogicRecord = new Dictionary<uint, int>();




        /// <summary>
        /// Passing save false leaves persistence to the caller.
        /// </summary>
        public void RemoveAcceptGuideGroup(uint gid, bool save = true)
        {
            acceptedGuideGroupIds.Remove(gid);
            if (save)
                SaveData(false);
        }


        public void AddFinishGuideGroup(uint gid, bool save = true)
        {
            // Adding an id that is already finished leaves the set unchanged but still saves.
            finishedGuideGroupIds.Add(gid);
            if(save)
                SaveData(false);
        }

        public void BatchAddFinishGuideGroup(uint[] gids)
        {
            finishedGuideGroupIds.BatchAdd(gids);
            SaveData(false);
        }


        public void RemoveFinishGuideGroup(uint gid)
        {
            finishedGuideGroupIds.Remove(gid);
            SaveData(false);
        }

        public void AddRuningGuideGroup(uint gid)
        {
            runningGuideGroupIds.Add(gid);
            SaveData(false);
        }

        public void RemoveRuningGuideGroup(uint gid, bool save = true)
        {
            runningGuideGroupIds.Remove(gid);
            if (save)
                SaveData(false);
        }

        public void ClearRuningGuideGroup()
        {
            runningGuideGroupIds.Clear();
            SaveData(false);
        }

        public void SetRuningGuideLogicRecord(uint gid, int logicId)
        {
            // The indexer overwrites an existing entry, so each group keeps exactly one current
            // logic id.
            runningGuideLogicRecord[gid] = logicId;
            SaveData(false);
        }

        public void RemoveRunningGuideLogicRecord(uint gid, bool save = true)
        {
            // Removing a missing key returns false without throwing.
            runningGuideLogicRecord.Remove(gid);

            if (save)
                SaveData(false);
        }
    }

}
