using System.Threading;

namespace Peldatia.Game
{
    /// <summary>
    /// Debug settings read by the game code. The main thread id is the thread that first reads
    /// Instance, which is the game's start on the main thread.
    /// </summary>
    public class DebugSetting
    {
        public static DebugSetting Instance { get; } = new DebugSetting();

        /// <summary>
        /// JsonExtensions picks its main-thread buffer by this id.
        /// </summary>
        public int MainThreadID = Thread.CurrentThread.ManagedThreadId;

        /// <summary>
        /// EventEmitter logs an error when one event has more reactors than this.
        /// </summary>
        public int ReactorPerEvent = 100;
    }
}
