/*
 * Protobuf save records of ad viewing, each dictionary keyed by a uint id. lastTimeFinishAdDay
 * nests a second uint key down to an AdInfo, which holds a game day and a count within that day.
 */
using System.Collections.Generic;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ProtoBuf;
using UnityEngine;

namespace Peldatia.Game
{
    [ProtoContract]
    public class AdData : DataTableBase
    {
        //看次数
        [ProtoMember(1)]
        public Dictionary<uint, long> showAdTimes = new Dictionary<uint, long>();
        //看次数剩余多少秒
        [ProtoMember(2)]
        public Dictionary<uint, long> showAdTimesLeft = new Dictionary<uint, long>();
        //上次播放广告的时间
        [ProtoMember(3)]
        public Dictionary<uint, long> lastTimeShowAd = new Dictionary<uint, long>();
        //上次完成广告的时间
        [ProtoMember(4)]
        public Dictionary<uint, Dictionary<uint, AdInfo>> lastTimeFinishAdDay = new Dictionary<uint, Dictionary<uint, AdInfo>>();
    }

    /// <summary>
    /// The ProtoMember numbers fix the wire form, so saved data reads back only while they are not
    /// reused or renumbered.
    /// </summary>
    [ProtoContract]
    public class AdInfo
    {
        // 游戏天数（从1开始）
        [ProtoMember(1)]
        public long lastDayInGame = 0;
        //同一天第几次
        [ProtoMember(2)]
        public long time = 0;
    }

}
