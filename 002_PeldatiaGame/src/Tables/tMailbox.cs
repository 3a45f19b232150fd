/*
 * Mailbox rows plus two static helpers. GetRandomMessage picks one entry of a row's message array.
 * IsGoodMail decides a row's result from judgmentType, looking up the keyword or event row named
 * by relationId when needed.
 */
using System;
using Peldatia.FirmWare;
using UnityEngine;

namespace Peldatia.Game.Tables
{
    [System.Serializable]
    public class tMailboxSc:ScTable
    {
        public tMailbox[] items;
    }
    
    /// <summary>
    /// 邮箱表
    /// </summary>
    [System.Serializable]
    public class tMailbox : TableItem<tMailbox>
    {
        public int priority;      //冲突优先级
        public int judgmentType;     //是否为好信,分为关键字,事件(专属),9宫格选择,直接寄放
        public uint relationId; // 映射id 可以是 关键字id 也可以是事件id
        public int selectType; //选择答案
        public int[] select1;
        public uint[] message; // 邮信内容
        
        /// <summary>
        /// 随机一封内容
        /// </summary>
        /// <returns></returns>
        public static uint GetRandomMessage(tMailbox mailbox)
        {
            var messages = mailbox.message;
            // The maximum is exclusive, so every message index can be chosen; an empty message
            // array makes the indexing throw.
            var index = UnityEngine.Random.Range(0, messages.Length);
            return messages[index];
        }

        public static bool IsGoodMail(tMailbox mailbox)
        {
            var result = false;
            // Type 1 is good when the linked keyword's judgment is 1, type 2 when the linked
            // event's conditionType is None, and type 3 when selectType is 1. Any other type
            // leaves the result false.
            switch (mailbox.judgmentType)
            {
                case 1:
                    var keywords = Table<tKeywords>.FindItemByID(mailbox.relationId);
                    result = keywords.judgment == 1;
                    break;
                case 2:
                    var events = Table<tEvents>.FindItemByID(mailbox.relationId);
                    result = events.conditionType == eConditionType.None;
                    break;
                case 3:
                    result = mailbox.selectType == 1;
                    break;
            }
            return result;
        }
    }
}
