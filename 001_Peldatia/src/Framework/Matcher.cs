/*
 * Checks long values against a list of (target, operator) pairs, one pair per index, and records
 * the last result for each index in a parallel bool array. Callers such as RedPoint choose the
 * pair by index through IsMatch, and ClearStatus resets the recorded results.
 */
using System.Collections.Generic;

namespace Peldatia.Framework
{
    public enum OpType : byte
    {
        /// <summary>
        /// = 等于
        /// </summary>
        Equal,
        /// <summary>
        /// ≠ 不等于
        /// </summary>
        NotEqual,
        /// <summary>
        /// &gt; 大于
        /// </summary>
        LargerThan,
        /// <summary>
        /// &lt; 小于
        /// </summary>
        SmallThan,
        /// <summary>
        /// ≥ 大于等于
        /// </summary>
        LargerThanOrEqual,
        /// <summary>
        /// ≤ 小于等于
        /// </summary>
        SmallThanOrEqual
    }
    
    public class Matcher
    {
        /// <summary>
        /// Each entry is a (target value, operator) pair. The constructor keeps the caller's list
        /// by reference.
        /// </summary>
        private readonly List<System.Tuple<long, OpType>> _matchPairs;
        private bool _status;
        private bool[] _matchLogs;

        public List<System.Tuple<long, OpType>> MatchPairs
        {
            get { return _matchPairs; }
        }

        public bool Status
        {
            get { return _status; }
            private set { _status = value; }
        }

        private bool[] MatchLogs
        {
            get { return _matchLogs; }
            set { _matchLogs = value; }
        }

        public Matcher(long taregetValue, OpType opType)
            : this(new List<System.Tuple<long, OpType>>()
            {
                new System.Tuple<long, OpType>(taregetValue,opType)
            })
        {

        }

        /// <summary>
        /// A null or empty list leaves MatchLogs null, so IsMatch and ClearStatus need at least one
        /// pair to work on.
        /// </summary>
        public Matcher(List<System.Tuple<long, OpType>> matchDic)
        {
            _matchPairs = matchDic;
            _status = false;

            if (_matchPairs == null || _matchPairs.Count == 0)
            {
                Status = false;
                return;
            }

            MatchLogs = new bool[_matchPairs.Count];
            for (int i = 0; i < _matchPairs.Count; i++) MatchLogs[i] = false;
        }

        /// <summary>
        /// Compares curValue with the pair at index using that pair's operator, and stores the
        /// outcome in the log for that index. Example: the pair (10, LargerThanOrEqual) with
        /// curValue 12 gives true. index must lie within the pair list.
        /// </summary>
        public bool IsMatch(long curValue, int index)
        {
            _status = false;
            _matchLogs[index] = IsMatch(_matchPairs[index].Item1, _matchPairs[index].Item2, curValue);
            return _matchLogs[index];
        }

        public void ClearStatus()
        {
            for (int i = 0; i < MatchLogs.Length; i++)
            {
                MatchLogs[i] = false;
            }
        }
        
        /// <summary>
        /// The current value is the left operand, so LargerThan means curValue &gt; targetValue. An
        /// OpType outside the six cases yields false.
        /// </summary>
        private bool IsMatch(long targetValue, OpType op, long curValue)
        {
            switch (op)
            {
                case OpType.Equal:
                    return curValue == targetValue;
                case OpType.NotEqual:
                    return curValue != targetValue;
                case OpType.LargerThan:
                    return curValue > targetValue;
                case OpType.SmallThan:
                    return curValue < targetValue;
                case OpType.LargerThanOrEqual:
                    return curValue >= targetValue;
                case OpType.SmallThanOrEqual:
                    return curValue <= targetValue;
            }
            return false;
        }
    }
}
