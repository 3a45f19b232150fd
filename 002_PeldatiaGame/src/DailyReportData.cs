/*
 * Protobuf save record of the daily report. It keeps attribute values per Attributes key, a list
 * of keyword ids, mailbox records, a waiting count, the last event and message ids, and a long per
 * event id.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;
using ProtoBuf;
using System;
using System.Collections.Generic;
using static Peldatia.Game.EnumDefine;

namespace Peldatia.Game
{
    #region Data
    [ProtoContractAttribute]
    public class DailyReportData : DataTableBase
    {
        [ProtoMember(1)] public bool hasFirstRecord;
        /// <summary>
        /// New records start with empty collections rather than null.
        /// </summary>
        [ProtoMember(2)] public Dictionary<Attributes,long> lastAttributesRecord = new Dictionary<Attributes, long>();
        [ProtoMember(3)]public List<UInt32> last4Keywords = new List<UInt32>();
        [ProtoMember(4)]public Dictionary<Attributes, long> last3Attributes = new Dictionary<Attributes, long>();
        [ProtoMember(5)]public long waitingCheckoutCount;
        [ProtoMember(6)]public List<MailBoxRecord> mailBoxesRecord = new List<MailBoxRecord>();
        [ProtoMember(7)] public UInt32 lastTimeEventId;
        [ProtoMember(8)] public Dictionary<UInt32, long> eventTimesLast = new Dictionary<uint, long>();
        [ProtoMember(9)] public UInt32 lastTimeEventMessage;
    }

    /// <summary>
    /// One mailbox entry: a message id and whether it counts as good.
    /// </summary>
    [ProtoContractAttribute]
    public class MailBoxRecord
    {
        [ProtoMember(1)] public UInt32 messageId;
        [ProtoMember(2)] public bool isGood;
    }
    #endregion
}
