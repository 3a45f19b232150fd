/*
 * Holds the state TimerMgr keeps for each timer entry: its id, the number of runs wanted and done,
 * pause and lock flags, whether the first-call phase is over, and three callbacks. Setters are
 * protected or internal, so code outside the assembly can only read them. ToString serializes the
 * entry to JSON through BaseUtils.ToJson, and JsonIgnore keeps the delegates out. Subclasses
 * override Free to reset and pool the entry.
 */
using Newtonsoft.Json;
using System;


namespace Peldatia.FirmWare
{
    public class TickInfoBase
    {
        // 基本信息
        private long id;
        public long TickId
        {
            get => id;
            protected set => id = value;
        }
        private int count;
        public int TotalCount
        {
            get => count;
            protected set => count = value;
        }
        private int curCount;
        /// <summary>
        /// TimerMgr raises this before each start or step callback runs.
        /// </summary>
        public int CurCount
        {
            get => curCount;
            internal set => curCount = value;
        }
        private bool pause;
        public bool IsPause
        {
            get => pause;
            internal set => pause = value;
        }

        private bool isLock;
        public bool IsLock
        {
            get => isLock;
            internal set => isLock = value;
        }

        private bool firstCalled;
        public bool FristCalled
        {
            get => firstCalled;
            internal set => firstCalled = value;
        }

        // 事件
        private Action<TickInfoBase> onStartCallBack;

        [JsonIgnore]
        public Action<TickInfoBase> OnStartCallBack
        {
            get => onStartCallBack;
            internal set => onStartCallBack = value;
        }
        private Action<TickInfoBase> onStepCallBack;

        [JsonIgnore]
        public Action<TickInfoBase> OnStepCallBack
        {
            get => onStepCallBack;
            internal set => onStepCallBack = value;
        }
        private Action<TickInfoBase> onEndCallBack;

        [JsonIgnore]
        public Action<TickInfoBase> OnEndCallBack
        {
            get => onEndCallBack;
            internal set => onEndCallBack = value;
        }


        public override string ToString()
        {
            return BaseUtils.ToJson(this);
        }

        /// <summary>
        /// Empty here; TimerMgr calls it after removing the entry.
        /// </summary>
        internal virtual void Free()
        {
        }
    }
}
