using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// 特殊线程类  包装
    /// </summary>
    public class WorkerThreadWrapper
    {
        /// <summary>
        ///创建实例对象
        /// </summary>
        /// <param name="priority">工作线程的优先级</param>
        public static IWorkerThread Creat(int keepFrameCount = 30, int capacity = 8, System.Threading.ThreadPriority priority = System.Threading.ThreadPriority.Lowest)
        {
#if UNITY_WEBGL
            return new WorkerThreadCoroutine();
#else
            return new WorkerThread(keepFrameCount,capacity, priority);
#endif
        }
    }
}
