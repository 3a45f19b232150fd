/*
 * Time-based timer entry with a static pool. Alloc reuses a pooled entry only when the stack holds
 * more than 16; otherwise it builds a new one inside a profiler sample. Free clears every field,
 * callbacks included, and pushes the entry back. Start is the absolute clock reading at which the
 * entry becomes due, on the clock IsRealTime selects. IntervalSecond is the spacing of repeated
 * steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Profiling;

namespace Peldatia.FirmWare
{
    public class TimeTickInfo : TickInfoBase
    {
        // 缓存池
        private static Stack<TimeTickInfo> CachePool { get; } = new();

        // 定时器信息
        private float start;
        public float Start
        {
            get => start;
            protected set => start = value;
        }
        private float intervalSecond;
        public float IntervalSecond
        {
            get => intervalSecond;
            protected set => intervalSecond = value;
        }
        private bool isRealTime;
        public bool IsRealTime
        {
            get => isRealTime;
            protected set => isRealTime = value;
        }

        // 当前剩余秒数
        private float currentRemainingTime;
        /// <summary>
        /// TimerMgr writes here the clock reading it compares with Start, on each pass that checks
        /// the entry.
        /// </summary>
        public float CurrentRemainingTime
        {
            get => currentRemainingTime;
            internal set => currentRemainingTime = value;
        }

        private TimeTickInfo()
        {
        }

        internal static TimeTickInfo Alloc(long tickId, float start, int count, float interval, bool isRealTime,
            bool isLock)
        {
            int poolCount = CachePool.Count;
            // With 16 pooled a new entry is built; with 17, one is popped and 16 remain.
            if (poolCount > 16)
            {
                var info = CachePool.Pop();
                info.TickId = tickId;
                info.Start = start;
                info.TotalCount = count;
                info.IntervalSecond = interval;
                info.IsRealTime = isRealTime;
                info.IsLock = isLock;
                return info;
            }

            Profiler.BeginSample("TimeTickInfo.Alloc");
            var newInfo = new TimeTickInfo
            {
                TickId = tickId,
                Start = start,
                TotalCount = count,
                IntervalSecond = interval,
                IsRealTime = isRealTime,
                IsLock = isLock
            };
            Profiler.EndSample();
            return newInfo;
        }

        /// <summary>
        /// A freed entry can be handed out again by Alloc, so a reference kept after removal may
        /// later show another timer's values.
        /// </summary>
        internal override void Free()
        {
            TickId = 0;
            Start = 0;
            TotalCount = 0;
            IntervalSecond = 0;
            IsRealTime = false;

            CurrentRemainingTime = 0;

            CurCount = 0;
            IsPause = false;
            IsLock = false;
            FristCalled = false;
            OnStartCallBack = null;
            OnStepCallBack = null;
            OnEndCallBack = null;
            CachePool.Push(this);
        }
    }
}
