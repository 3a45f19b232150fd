/*
 * Save data for reputation collected by furniture, stored per room and then per furniture index,
 * plus a count of rewards claimed. FightRecord is a plain runtime counter set that Reset returns
 * to peace.
 */
using System.Collections.Generic;
using Peldatia.FirmWare;
using ProtoBuf;
namespace Peldatia.Game;
public class FightRecord
{
    public FightState fightState;
    public int        inFightCounter;
    public int        resolveCounter;

    public void Reset()
    {
        this.fightState     = FightState.Peace;
        this.inFightCounter = 0;
        this.resolveCounter = 0;
    }
}

[ProtoContract]
public class ReputationData : DataTableBase
{
    [ProtoMember(1)]
    public Dictionary<uint, Dictionary<int, ReputationFurniture>> reputationFurniture = new();
    [ProtoMember(2)]
    public long getReputationTimes;
}

[ProtoContract]
public class ReputationFurniture
{
    [ProtoMember(1)]
    public long totalReputation; //当前声望值
    [ProtoMember(2)]
    public long lastTimeAdd; //上一次添加的时间戳
    [ProtoMember(3)]
    public long reputationRecords; // 总记录
    [ProtoMember(4)]
    public long dailyReputation; // 当前日常量
    [ProtoMember(5)]
    public long reputationLimit; // 声望限制
    
    /// <summary>
    /// Example: limit 100 and total 90, then adding 25 leaves the total at 100 but raises the daily
    /// and record amounts by 25.
    /// </summary>
    public void AddReputation(long reputation, long time)
    {
        totalReputation      += reputation;
        dailyReputation      += reputation;
        reputationRecords    += reputation;
        lastTimeAdd          =  time;
        if (totalReputation > reputationLimit)
        {
            totalReputation = reputationLimit;   
        }
    }

    public void DailyReset()
    {
        dailyReputation      = 0;
    }

    /// <summary>
    /// Only the total is cleared; the daily and record amounts stay.
    /// </summary>
    public void CleanReputation()
    {
        totalReputation   = 0;
    }
}
