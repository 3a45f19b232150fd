using System.Collections.Generic;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Frame-based timer entry: Start is the absolute frame of the first call and FrameInterval the
    /// frames between calls. Reused through a static stack like TimeTickInfo.
    /// </summary>
    public class FrameTickInfo : TickInfoBase
    {
        private static Stack<FrameTickInfo> CachePool { get; } = new();

        public int Start { get; protected set; }

        public int FrameInterval { get; protected set; }

        private FrameTickInfo()
        {
        }

        internal static FrameTickInfo Alloc(long tickId, int start, int count, int intervalFrame, bool isLock)
        {
            var info = CachePool.Count > 0 ? CachePool.Pop() : new FrameTickInfo();
            info.TickId = tickId;
            info.Start = start;
            info.TotalCount = count;
            info.FrameInterval = intervalFrame;
            info.IsLock = isLock;
            return info;
        }

        internal override void Free()
        {
            TickId = 0;
            Start = 0;
            TotalCount = 0;
            FrameInterval = 0;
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
