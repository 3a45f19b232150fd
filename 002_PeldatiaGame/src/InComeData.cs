/*
 * Holds the player's income state, serialized with protobuf-net under member numbers 1 to 7. It
 * covers per-id ad counters and timestamps, the end time of double income, reception collection
 * counts and a running income total per source id. InComeModel loads it through LocalDataExtension
 * and calls SaveData after some of its changes.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Peldatia.Game
{
    [ProtoContract]
    public class InComeData: DataTableBase
    {
        /// <summary>
        /// 业务员界面-看广告-额外收入每日次数
        /// </summary>
        [ProtoMember(1)] 
        public Dictionary<uint, long> showAdTimes = new Dictionary<uint, long>();

        /// <summary>
        /// 业务员界面-看广告-额外收入时机
        /// </summary>
        [ProtoMember(2)] 
        public Dictionary<uint, long> showAdTimesLeft = new Dictionary<uint, long>();

        /// <summary>
        /// 上次点击按钮的时间
        /// </summary>
        [ProtoMember(3)]
        public Dictionary<uint, long> lastTimeShowAd = new Dictionary<uint, long>();

        /// <summary>
        /// 双倍收入哦截至时间
        /// </summary>
        [ProtoMember(4)]
        public long doubleFinishTime;
        
        /// <summary>
        /// 接待员6小时领取收益的次数
        /// </summary>
        [ProtoMember(5)]
        public long receptionInComeTimes;
        
        /// <summary>
        /// 记录接待处在not open也有存储的收益的场景编号，累加6小时领取of次数
        /// </summary>
        [ProtoMember(6)]
        public Dictionary<uint, long> receptionInComeTimesDict = new Dictionary<uint, long>();

        /// <summary>
        /// Running income per source id. AddHoursAndPatientsIncome seeds a 0 entry before adding,
        /// and GetHoursAndPatientsIncome returns 0 for an id that is not present.
        /// </summary>
        [ProtoMember(7)]
        public Dictionary<uint, long> hoursAndPatientsIncome = new Dictionary<uint, long>();
    }
    
}
