using System;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Timer helper of the native and download layers; Self hosts their coroutines.
    /// </summary>
    public class GameTimer : SingletonBehaviour<GameTimer>
    {
        public static GameTimer Self => Instance;

        /// <summary>
        /// Returns a call that, when made, runs action after delay seconds through TimerMgr.
        /// </summary>
        public static Action AddTimer(float delay, int count, Action action)
        {
            return () => TimerMgr.StartTimeTick(delay, _ => action(), null, null, count);
        }
    }
}
