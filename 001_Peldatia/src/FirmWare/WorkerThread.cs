/*
 * Runs blocking delegates one at a time on a background thread and hands each result back to a
 * Unity coroutine on the main thread. Work wraps a task and queues it. The thread loop polls that
 * queue and runs the task through PushOneTask, which records the code and any exception in a
 * ThreadOperation, then moves that record to a second queue. CheckTask, started by the
 * constructor, takes one record per pass, waits keepFrameCount frames, then calls its onFinish.
 * Stop halts CheckTask and queues a task that throws ThreadDoneException, which ends the loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// 特殊线程类，用来执行一些会造成主线程卡顿的同步操作，
    /// 注意不能在这个线程做创建Unity对象的操作
    /// 使用时首先要实例化对象，然后调用Work，传入对应的同步操作（使用委托或者lambda表达式），
    /// 线程会自动执行，如果执行完成则触发FinishTask事件，
    /// 在不需要使用这个线程时调用Stop可以分安全的结束这个线程
    /// </summary>
    public class WorkerThread : IWorkerThread
    {
        // 用来执行工作的线程
        private Thread Thread { get; }
        // 工作队列
        private Queue<Action<ThreadOperation>> Works { get; }
        // 供后台线程使用的操作队列
        private Queue<ThreadOperation> ThreadOpers { get; }
        // 供协程使用的操作队列
        private Queue<ThreadOperation> CoOpers { get; }
        // 确认后台线程是否执行完成的协程
        private Coroutine checker;
        // 需要保持的帧数
        private readonly int keepFrameCount;

        /// <summary>
        /// 构造，会自动创建后台线程，并创建一个回调主线程的更新任务
        /// </summary>
        /// <param name="keepFrameCount">
        ///     线程运行时最小保持的帧数，例如asset.LoadAtAsync方法会直接抛出异常不合法的UnityEngine.Object类型，
        ///     只能在0或1帧的时候调用。
        /// </param>
        /// <param name="capacity">队列的容量</param>
        /// <param name="priority">工作线程的优先级</param>
        public WorkerThread(int keepFrameCount = 30, int capacity = 8, System.Threading.ThreadPriority priority = System.Threading.ThreadPriority.Lowest)
        {
            // Each queue is locked on itself wherever it is touched; capacity only presizes the
            // queues and does not cap them.
            Works = new Queue<Action<ThreadOperation>>(capacity);
            ThreadOpers = new Queue<ThreadOperation>(capacity);
            CoOpers = new Queue<ThreadOperation>(capacity);
            this.keepFrameCount = keepFrameCount;

            // A background thread does not keep the process alive; it runs at the lowest priority
            // unless told otherwise.
            Thread = new Thread(ThreadLoop)
            {
                IsBackground = true,
                Priority = priority
            };
            Thread.Start();
            checker = EngineCoroutine.StartCo(CheckTask());
        }

        /// <summary>
        /// 执行一个耗时操作。
        /// </summary>
        /// <param name="task">指定任务</param>
        /// <param name="onFinish">任务执行完成后触发的回调</param>
        public void Work(Func<int> task, Action<int> onFinish)
        {
            lock (Works)
            {
                // The wrapper ignores its argument, and ThreadLoop always passes null.
                Works.Enqueue(_ => PushOneTask(task, onFinish));
            }
        }

        /// <summary>
        /// 停止线程
        /// </summary>
        public void Stop()
        {
            if (checker != null)
            {
                EngineCoroutine.StopCo(checker);
                checker = null;
            }
            Debug.Log("Try Stop");

            // The checker is halted first, so results still waiting in CoOpers never reach their
            // callbacks, while tasks queued before the stop marker still run on the thread.
            Work(() => throw new ThreadDoneException(), null);
        }

        private void PushOneTask(Func<int> task, Action<int> onFinish)
        {
            ThreadOperation thrOper = new ThreadOperation(onFinish);
            lock (ThreadOpers)
            {
                // Only the worker thread enqueues here, and ThreadLoop dequeues right after this
                // returns, so ThreadOpers holds at most this one record.
                ThreadOpers.Enqueue(thrOper);
            }
            try
            {
                var code = task();
                thrOper.Finish(code, null);
            }
            catch (Exception e)
            {
                // A throwing task reports code -1 and keeps its exception for CheckTask to log;
                // the stop marker's ThreadDoneException is caught here the same way.
                thrOper.Finish(-1, e);
            }
        }

        // 工作线程执行的代码
        private void ThreadLoop()
        {
            Debug.Log("WorkerThread Running");
            while (true)
            {
                // Polling every 10 ms means a newly queued task can wait up to that long before it
                // starts.
                Thread.Sleep(10);
                Action<ThreadOperation> oper = null;
                ThreadOperation batch = null;
                lock (Works)
                {
                    if (Works.Count > 0)
                    {
                        oper = Works.Dequeue();
                    }
                }

                if (oper != null)
                {
                    oper(null);
                    lock (ThreadOpers)
                    {
                        if (ThreadOpers.Count > 0)
                        {
                            batch = ThreadOpers.Dequeue();
                        }
                    }
                    if (batch == null)
                        continue;
                    // The stop record ends the loop without going to CoOpers.
                    if (batch.error is ThreadDoneException)
                        break;
                    lock (CoOpers)
                    {
                        CoOpers.Enqueue(batch);
                    }
                }
            }
            Debug.Log("WorkerThread done");
        }

        private IEnumerator CheckTask()
        {
            while (true)
            {
                ThreadOperation batch = null;
                lock (CoOpers)
                {
                    if (CoOpers.Count > 0)
                    {
                        batch = CoOpers.Dequeue();
                    }
                }
                // With keepFrameCount 30 and three results queued, the callbacks fire about 30, 61
                // and 92 frames after the first is dequeued; with 0, a callback runs in the frame
                // its record is taken.
                if (batch != null)
                {
                    // 为了保证当首次加载的任务开始前，有哪些引用对象还没被卸载，
                    // 我们这里统一保持至少1帧
                    for (var i = 0; i < keepFrameCount; ++i)
                        yield return null;

                    // A task given no onFinish has its error dropped without a log.
                    if (batch.onFinish != null)
                    {
                        if (batch.error != null)
                        {
                            Debug.LogError($"线程任务异常:{batch.error}");
                        }
                        batch.onFinish(batch.code);
                    }
                    // 首次加载的时候可能会在一个帧需要加载特别多的资源，
                    // 我们需要限制下调用的频度，让资源加载平缓点。
                    // 后续的加载中所有资源都已在内存中，可以忽略该限制
                    if (!Thread.IsAlive)
                        yield break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// 操作的回调。
        /// 当被Unity调用时，占位，判断是否工作完成。
        /// 当真正的工作线程调用后，作为任务工作完成后的回调。
        /// </summary>
        private class ThreadOperation : CustomYieldInstruction
        {
            private bool _waiting;

            public ThreadOperation(Action<int> onFinish) : base()
            {
                _waiting = true;
                this.onFinish = onFinish;
            }

            /// <summary>
            /// A coroutine that yields this object stays suspended until Finish clears the flag.
            /// </summary>
            public override bool keepWaiting => _waiting;

            public int code { get; private set; }
            public Exception error { get; private set; }
            public Action<int> onFinish { get; }

            public void Finish(int code, Exception error)
            {
                this.code = code;
                this.error = error;
                _waiting = false;
            }
        }

        private class ThreadStopFlag
        {
        }
    }
}
