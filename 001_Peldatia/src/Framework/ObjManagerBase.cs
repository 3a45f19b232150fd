using System;
using Peldatia.FirmWare;

namespace Peldatia.Framework
{
    /// <summary>
    /// Why a call is put off; the value is the number of frames it waits.
    /// </summary>
    public enum DelayInvokeType
    {
        SoundEffect = 1,
    }

    /// <summary>
    /// Runs a call some frames later through TimerMgr's frame ticks; isLock runs it the way
    /// TimerMgr runs locked tickers.
    /// </summary>
    public static class ObjManagerBase
    {
        public static void InvokeDelayed(DelayInvokeType type, Action action, bool isLock)
        {
            TimerMgr.StartFrameTick((int)type, _ => action(), null, null, 1, 0, isLock);
        }
    }
}
