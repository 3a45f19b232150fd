/*
 * Parses table text assets into container data, either on the calling thread or on a pool of
 * worker threads. Workers are created on first use, one per processor minus one. Each worker
 * tracks a load, which is the summed ParseTickCount of the jobs queued to it and not yet finished.
 * A job is sent to an idle worker, and its result reaches onFinish with the container ID. Turning
 * multiThread off runs StopThread.
 */
using System;
using System.Collections.Generic;
using Peldatia.FirmWare;
using UnityEngine;

namespace Peldatia.Framework
{
    public static class TableParser
    {
        // 基本ThreadCount为CPU最大线程去掉主线程就是预设值
        // 后续如果有需要再进行开启更多的线程处理
        // -1为当前可开启的最大线程数
        
        public static int ProcessorCount => SystemInfo.processorCount;

        /// <summary>
        /// Setting true only re-enables dispatch; the workers are created on the first access to
        /// WorkThread.
        /// </summary>
        public static bool multiThread
        {
            get { return TableParser._multiThread; }
            set
            {
                TableParser._multiThread = value;
                if (TableParser._multiThread == false) 
                    TableParser.StopThread();
            }
        }

        /// <summary>
        /// Pairs a worker with its outstanding load. The load is raised when a job is queued and
        /// lowered in that job's completion callback.
        /// </summary>
        class ThreadAndLoad
        {
            public IWorkerThread thread;
            public int load;
        }

        private static List<TableParser.ThreadAndLoad> _workThread;

        private static bool _multiThread = true;

        /// <summary>
        /// With 8 processors this creates 7 workers, using Capacity as the loop bound. A
        /// single-core device gets an empty list, which makes ParseTable parse on the caller.
        /// </summary>
        private static List<TableParser.ThreadAndLoad> WorkThread
        {
            get
            {
                if(_workThread == null)
                    if (SystemInfo.processorCount > 1)
                    {
                        // 主线程留出 剩下CPU分给线程池 
                        _workThread = new List<ThreadAndLoad>(SystemInfo.processorCount - 1);
                        for (int i = 0; i < _workThread.Capacity; i++)
                        {
                            ThreadAndLoad tal = new ThreadAndLoad();
                            tal.thread = WorkerThreadWrapper.Creat();
                            tal.load = 0;
                            _workThread.Add(tal);
                        }
                    }
                    else
                        _workThread = new List<ThreadAndLoad>();

                return _workThread;
            }
        }

        /// <summary>
        /// In the synchronous branch, onFinish runs before ParseTable returns. In the worker
        /// branch, it runs from the worker's completion callback.
        /// </summary>
        public static void ParseTable(Type itemType, TextAsset asset, Type dataType, Action<int, object> onFinish)
        {
            // 如果为0或当前不启动多线程
            // 把工作交给主线程直接干
            if (WorkThread.Count == 0 || _multiThread == false)
            {
                var d = TableContainerData.CreateTableContainerData(itemType, asset, dataType);
                int id = d.ContainerID;
                d.Parse();
                onFinish?.Invoke(id, d.Data);
            }
            else
            {
                // With load 0, LightestLoadThread returns the first idle worker, or worker 0 when
                // all are busy. The -1 case cannot occur here because the list is known to be
                // non-empty.
                int selectIdx = LightestLoadThread(0);
                if(selectIdx == -1)
                    throw new Exception("LogicError：代码有逻辑错误");
                
                var tal = WorkThread[selectIdx];
                var d = TableContainerData.CreateTableContainerData(itemType, asset, dataType);
                int id = d.ContainerID;
                // Load is added before the job is queued, so a parse that runs right after this
                // one already sees this worker as busy.
                tal.load += d.ParseTickCount;
                
                tal.thread.Work(() =>
                {
                    d.Parse();
                    return 0;
                }, _ =>
                {
                    tal.load -= d.ParseTickCount;
                    onFinish?.Invoke(id, d.Data);
                }); 
            }
        }

        /// <summary>
        /// The total is capped at processorCount - 1. For example, with 8 processors, 4 current
        /// workers and count 5, only 3 are added. The first WorkThread access already fills the
        /// list to that cap, so this usually returns early. A zero or negative count adds nothing.
        /// </summary>
        public static void AppendThread(int count)
        {
            int cur = WorkThread.Count;
            if (cur == SystemInfo.processorCount - 1)
                return;

            if (cur + count > SystemInfo.processorCount - 1)
                count = SystemInfo.processorCount - 1 - cur;

            for (int i = 0; i < count; i++)
            {
                ThreadAndLoad tal = new ThreadAndLoad();
                tal.thread = WorkerThreadWrapper.Creat();
                tal.load = 0;
                WorkThread.Add(tal);
            }
        }

        /// <summary>
        /// Given [3, 0, 5] and load 2, the sums are 5, 2 and 7, so index 1 is returned. Ties keep
        /// the earlier index.
        /// </summary>
        static int LightestLoadThread(int load)
        {
            if (WorkThread.Count == 0)
                return -1;

            if (load == 0)
            {
                for (int i = 0; i < TableParser.WorkThread.Count; i++)
                {
                    if (TableParser.WorkThread[i].load == 0)
                        return i;
                }

                return 0;
            }

            int th = 0;
            int min = TableParser.WorkThread[0].load + load;
            for (int i = 1; i < TableParser.WorkThread.Count; i++)
            {
                int v = TableParser.WorkThread[i].load + load;

                if (v < min)
                {
                    min = v;
                    th = i;
                }
                else if (min == 0)
                    break;
            }

            return th;
        }

        /// <summary>
        /// For each worker, a signal is sent first, then 0.05 tick jobs are queued in a loop until
        /// the worker's load reaches zero. This runs on the calling thread. If no workers exist
        /// yet, reading WorkThread creates them first.
        /// </summary>
        public static void StopThread()
        {
            for (int i = 0; i < TableParser.WorkThread.Count; i++)
            {
                var tal = TableParser.WorkThread[i];
                tal.thread.SendSingal();
                while (tal.load > 0)
                {
                    tal.thread.Work(() =>
                    {
                        TableContainerData.TimeCostTick(0.05f);
                        return 0;
                    }, null);
                }
            }
        }
    }
}
