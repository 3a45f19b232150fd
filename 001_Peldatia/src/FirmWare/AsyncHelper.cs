/*
 * Chains callback-style tasks, either in sequence or in parallel, and reports one result code to a
 * final callback. Each entry point takes a Waterfaller or Paralleler from a static pool and stores
 * the task list, index and code in it. The worker pushes itself back onto the pool just before
 * final runs. A task receives the worker's completion delegate and is expected to call it once
 * with its code. With forceAsync, the step after a callback is scheduled through
 * TimerMgr.StartTimeTick instead of running on the caller's stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Peldatia.FirmWare
{

    /// <summary>
    /// Callback-based task chains. Each task gets a callback to call with a code, and final gets
    /// 0 (LocalCode.SUCCESS) when every task reported 0, else the first other code.
    /// </summary>
    public static class AsyncHelper
    {
        /// <summary>
        /// 瀑布流。
        /// </summary>
        public static int Waterfall(List<Action<Action<int>>> tasks, Action<int> final, bool forceAsync)
        {
            // The worker runs the whole chain and reports through final. The returned 0 only says
            // the chain was started, not how it ended.
            Waterfaller.Alloc().Waterfall(tasks, final, forceAsync);
            return 0;
        }

        /// <summary>
        /// 瀑布流。
        /// </summary>
        public static int Waterfall(List<Action<Action<int>>> tasks, Action<int> final)
        {
            // Same as the three-argument overload with forceAsync true, so every step after a
            // task's callback waits for TimerMgr.
            Waterfaller.Alloc().Waterfall(tasks, final, true);
            return 0;
        }

        /// <summary>
        /// 并发流。
        /// </summary>
        public static int Parallel(List<Action<Action<int>>> tasks, Action<int> final, bool forceAsync = true)
        {
            // Every task is started at once from inside this call, and final runs once all of them
            // have called back. The return value is always 0.
            Paralleler.Alloc().Parallel(tasks, final, forceAsync);
            return 0;
        }

        
        /// <summary>
        /// Shared state for both workers. One instance serves one run at a time and is reused from
        /// the pool afterwards.
        /// </summary>
        class TaskerBase
        {
            #region cache

            /// <summary>
            /// Holds one stack per concrete worker type, so Waterfaller.Alloc never pops a
            /// Paralleler.
            /// </summary>
            static readonly Dictionary<Type, Stack<TaskerBase>> s_allPools =
                new Dictionary<Type, Stack<TaskerBase>>();


            public TaskerBase()
            {
            }

            protected static Dictionary<Type, Stack<TaskerBase>> CachePool { get { return s_allPools; } }

            #endregion

            /// <summary>
            /// oneCallBack and timeCall are created once in each constructor and reused on every
            /// run, so a pooled worker hands out the same delegates again.
            /// </summary>
            protected Action<int> oneCallBack;
            protected Action<TickInfoBase> timeCall;
            protected List<Action<Action<int>>> tasks;
            protected bool finalExe;
            protected Action<int> final;
            protected int taskIndex;
            protected int returnCode;
            protected bool forceAsync;
        }

        class Waterfaller : TaskerBase
        {
            #region cache

            private Waterfaller() : base()
            {
                oneCallBack = OneTaskCallBack;
                timeCall = TimeCall;
            }

            /// <summary>
            /// Pops a pooled worker if one exists, otherwise builds one; fields from the previous
            /// run remain until Waterfall overwrites them.
            /// </summary>
            public static Waterfaller Alloc()
            {
                Stack<TaskerBase> objs;
                if (CachePool.TryGetValue(typeof(Waterfaller), out objs)
                    && objs.Count > 0)
                {
                    var t = objs.Pop();
                    return t as Waterfaller;
                }
                else
                {
                    return new Waterfaller();
                }
            }

            /// <summary>
            /// 回收
            /// </summary>
            void Free()
            {
                Stack<TaskerBase> objs;
                if (!CachePool.TryGetValue(typeof(Waterfaller), out objs))
                {
                    objs = new Stack<TaskerBase>();
                    CachePool.Add(typeof(Waterfaller), objs);
                }
                objs.Push(this);
            }

            #endregion

            /// <summary>
            /// The task list is held by reference, so it must not change while the chain runs.
            /// </summary>
            public void Waterfall(List<Action<Action<int>>> tasks, Action<int> final, bool forceAsync)
            {
                this.tasks = tasks;
                this.final = final;
                this.forceAsync = forceAsync;
                taskIndex = 0;
                returnCode = 0;


                // Starts the chain as if a task had completed with success.
                OneTaskCallBack(0);
            }


            /// <summary>
            /// Runs after each callback. It starts the next task, or, once the index has passed the
            /// end, returns the worker to the pool and calls final.
            /// </summary>
            void TimeCall(TickInfoBase tick)
            {
                if (taskIndex >= tasks.Count)
                {
                    // final and returnCode are copied to locals before Free, because once the
                    // worker is back in the pool a nested Alloc inside final could reuse it and
                    // overwrite them.
                    Action<int> finalc = final;
                    int returnc = returnCode;
                    Free();
                    if (finalExe && finalc != null)
                        finalc(returnc);
                }
                else
                {
                    var task = tasks[taskIndex++];
                    task(oneCallBack);
                }
            }

            void OneTaskCallBack(int code)
            {
                // Only the first failure code is kept; later tasks still run.
                if (returnCode == 0)
                    returnCode = code;
                // Trace with two tasks: the starting call sees index 0 and the first callback sees
                // 1, both false. The second callback sees 2, so finalExe is true and the following
                // TimeCall calls final. With an empty list the starting call already sets it, and
                // final gets 0.
                finalExe = taskIndex >= tasks.Count;
                // Without forceAsync, each task starts from inside the previous task's callback,
                // so a long chain of synchronous tasks nests deeper on the stack.
                if (forceAsync)
                    TimerMgr.StartTimeTick(0.1f, timeCall);
                else
                    TimeCall(null);
            }
        }

        /// <summary>
        /// 并发流
        /// </summary>
        class Paralleler : TaskerBase
        {
            #region cache

            int isCompletedTasks;

            private Paralleler() : base()
            {
                oneCallBack = OneCallBack;
                timeCall = TimeCall;
            }

            public static Paralleler Alloc()
            {
                Stack<TaskerBase> objs;
                if (CachePool.TryGetValue(typeof(Paralleler), out objs)
                    && objs.Count > 0)
                {
                    var t = objs.Pop();
                    return t as Paralleler;
                }
                else
                {
                    return new Paralleler();
                }
            }

            /// <summary>
            /// 回收
            /// </summary>
            void Free()
            {
                Stack<TaskerBase> objs;
                if (!CachePool.TryGetValue(typeof(Paralleler), out objs))
                {
                    objs = new Stack<TaskerBase>();
                    CachePool.Add(typeof(Paralleler), objs);
                }
                objs.Push(this);
            }

            #endregion

            /// <summary>
            /// finalExe is cleared here because a pooled worker may still hold true from its last
            /// run.
            /// </summary>
            public void Parallel(List<Action<Action<int>>> tasks, Action<int> final, bool forceAsync)
            {
                this.tasks = tasks;
                this.final = final;
                this.forceAsync = forceAsync;
                taskIndex = 0;
                returnCode = 0;
                isCompletedTasks = 0;
                finalExe = false;

                int count = tasks.Count;
                // If the list is empty, no task runs and no callback arrives, so final is never
                // called.
                for (int i = 0; i < count; ++i)
                {
                    var task = tasks[i];
                    task(oneCallBack);
                }
            }


          

            void TimeCall(TickInfoBase tick)
            {
                if (finalExe) //join
                {
                    Action<int> finalc = final;
                    int returnc = returnCode;
                    Free();
                    if (finalc != null)
                        finalc(returnc);
                }
                else
                { //do task
                    var task = tasks[taskIndex++];
                    task(oneCallBack);
                }
            }

            void OneCallBack(int code)
            {
                // The first failure code is kept; if every task gives 0, final receives 0.
                if (returnCode == 0)
                    returnCode = code;
                // Counts callbacks, not distinct tasks. With three tasks, the third callback
                // reaches 3 and triggers the join, and final then gets 0 or the first nonzero
                // code.
                var isComplete = ++isCompletedTasks >= tasks.Count;
                if (isComplete) //join
                {
                    finalExe = true;
                    // With forceAsync the join waits for TimerMgr with 0.02f; otherwise final runs
                    // inside the last task's callback.
                    if (forceAsync)
                        TimerMgr.StartTimeTick(0.02f, timeCall);
                    else
                        TimeCall(null);
                }
            }
        }
    }
}
