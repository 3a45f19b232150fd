using System;
using System.Collections.Generic;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// A worker that runs blocking work off the main thread: WorkerThread on a background thread,
    /// WorkerThreadCoroutine inline where threads are not available.
    /// </summary>
    public interface IWorkerThread
    {
        /// <summary>
        /// Runs task on the worker, then calls onFinish with its code.
        /// </summary>
        void Work(Func<int> task, Action<int> onFinish);

        /// <summary>
        /// Queues each task in order; a task reports its code through the callback it is given.
        /// </summary>
        void AddTask(List<Action<Action<int>>> tasks)
        {
            foreach (var task in tasks)
            {
                Work(() =>
                {
                    int code = 0;
                    task(c => code = c);
                    return code;
                }, null);
            }
        }

        /// <summary>
        /// Wakes the worker by queuing an empty task.
        /// </summary>
        void SendSingal()
        {
            Work(() => 0, null);
        }
    }

    /// <summary>
    /// Thrown by the task WorkerThread.Stop queues; the worker loop ends when it sees it.
    /// </summary>
    public class ThreadDoneException : Exception
    {
    }
}
