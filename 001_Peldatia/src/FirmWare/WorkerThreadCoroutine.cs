using System;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// 特殊线程类 的替代类
    /// 用来执行一些会造成主线程卡顿的同步操作，
    /// 使用时首先要实例化对象，然后调用Work，传入对应的同步操作（使用委托或者lambda表达式），
    /// 协程会自动执行，如果执行完成则触发FinishTask事件，
    /// 在不需要使用这个线程时调用Stop可以分安全的结束这个线程
    /// </summary>
    public class WorkerThreadCoroutine : IWorkerThread
    {
        /// <summary>
        /// 构造
        /// </summary>
        public WorkerThreadCoroutine() : base()
        {
        }

        /// <summary>
        /// 执行一个耗时操作。
        /// </summary>
        /// <param name="task">对应的同步操作的委托</param>
        /// <param name="onFinish">任务执行完成后触发的回调</param>
        public void Work(Func<int> task, Action<int> onFinish)
        {
            // Runs the task at once on the calling thread. onFinish fires before Work returns,
            // with -1 if the task threw.
            int code;
            try
            {
                code = task();
            }
            catch (Exception e)
            {
                Debug.LogError($"任务异常:{e}");
                code = -1;
            }
            onFinish?.Invoke(code);
        }

        /// <summary>
        /// 停止线程
        /// </summary>
        public void Stop()
        {
        }
    }
}
