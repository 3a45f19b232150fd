/*
 * Runs time and frame timers for the whole game from one static service. On first use it builds
 * the id dictionary and the iteration list. It also creates a "TimerManager" object, passes it to
 * GlobalTools.DontDestroy, and gives its TimerMonoBehaviour Updating as FixedUpdateMethod and
 * OnApplicationPause as its pause handler. StartTimeTick and StartFrameTick allocate entries and
 * register them in both collections. Each Updating pass advances the counters, runs the start or
 * step callback of each due entry, then removes and frees the entries marked in WaitRemoveTicker.
 * Cancelling only marks an entry, so it leaves at the end of the next pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Profiling;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// 计时器
    /// </summary>
    public static class TimerMgr
    {
        /// <summary>
        /// Starts at -1 and rises once per Updating pass; StartFrameTick uses it, divided by four,
        /// as the high part of frame ids.
        /// </summary>
        private static int _tmpFrameUpdate = -1;

        #region UPdate
        /// <summary>
        /// 更新fps的间隔
        /// </summary>
        public static float UpdateFpsInterval { get; set; } = 0.5f;
        /// <summary>
        /// 开机以来的秒数（包含暂停）
        /// </summary>
        public static float RealtimeSinceStartup { get; private set; }

        /// <summary>
        /// 每帧的时间
        /// </summary>
        public static float PreFrameCoast { get; private set; }
        /// <summary>
        /// Fps
        /// </summary>
        public static float Fps { get; private set; }
        /// <summary>
        /// 记录最后一帧的Unity时间
        /// </summary>
        public static float LastFrameUpdateTime { get; private set; }
        /// <summary>
        /// 总帧数
        /// </summary>
        public static int TotalFrameCount { get; private set; }

        /// <summary>
        /// Passes and scaled seconds counted since the last fps sample.
        /// </summary>
        private static float _tempFpsTimer;
        private static float _tempFrameCount;
        #endregion

        #region Tick

        // 内容
        private static Dictionary<long, TickInfoBase> TickerDict { get; }
        /// <summary>
        /// Visit order of Updating, which is start order; entries leave it only in the removal step
        /// at the end of a pass.
        /// </summary>
        private static List<TickInfoBase> TickerList { get; }
        private static object TickListLocker { get; }

        // 方便缓冲中要删除的tick
        private static Dictionary<TickInfoBase, bool> WaitRemoveTicker { get; }

        /// <summary>
        /// Starts at 1 and grows by one per new timer; it forms the low bits of every id.
        /// </summary>
        private static long TempTickId { get; set; }

        #endregion

        #region OnApplicationPause

        /// <summary>
        /// Wall-clock time and RealtimeSinceStartup saved when the app pauses, used to rebuild the
        /// counter on resume.
        /// </summary>
        private static DateTime LossFocusDateTime { get; set; }

        private static float LossFocusSecond { get; set; }

        #endregion

        static TimerMgr()
        {
            TickerDict = new Dictionary<long, TickInfoBase>();
            TickerList = new List<TickInfoBase>();
            TickListLocker = new object();
            WaitRemoveTicker = new Dictionary<TickInfoBase, bool>(128);

            TempTickId = 1;
            LossFocusDateTime = DateTime.Now;

            var obj = new GameObject("TimerManager");
            GlobalTools.DontDestroy(obj);
            var helper = obj.AddComponent<TimerMonoBehaviour>();
            // Timers only advance while this component calls Updating.
            helper.FixedUpdateMethod = Updating;
            helper.OnApplicationPauseMethod = OnApplicationPause;
        }

        #region 启动
        /// <summary>
        /// 开启时间计时器
        /// </summary>
        /// <param name="delay">延迟时间,可以为0</param>
        /// <param name="callBack">回调,无参数用此回调接口</param>
        /// <param name="isRealTime"> 是否是真实时间 true 表示真实时间，即忽略unity timescale,一般用于UI计时 false 表示使用unity timestale</param>
        /// <returns>ticker</returns>
        public static TimeTickInfo StartTimeTick(float delay, Action<TickInfoBase> callBack, bool isRealTime = false)
        {
            // A single-run entry: count 1, no interval, no step or end callback; callBack becomes
            // the start callback.
            return StartTimeTick(delay, callBack, null, null, 1, 0f, isRealTime);
        }

        /// <summary>
        /// 开启时间计时器
        /// </summary>
        /// <param name="delay">延迟时间，可以为0</param>
        /// <param name="onFristCallback">第一次触发回调(第几次时触发，可以使用tickMgr.GetTicker(ticker.TickId).CurCount获取)</param>
        /// <param name="onStepCallBack">回调（每次触发回调）</param>
        /// <param name="onEndCallBack">结束时回调</param>
        /// <param name="count">指定执行次数</param>
        /// <param name="interval">循环执行间隔 遵循isrealtime</param>
        /// <param name="isRealTime">是否是真实时间 true 表示真实时间，即忽略unity timescale,一般用于UI计时 false 表示使用unity timestale</param>
        /// <param name="isLock"><param name="isLock">是否同步执行，true同步执行，false异步执行，一般使用异步执行，同步执行下如果回调出错，会导致其他回调卡死</param></param>
        /// <returns>ticker</returns>
        public static TimeTickInfo StartTimeTick(float delay, Action<TickInfoBase> onFristCallback, Action<TickInfoBase> onStepCallBack, Action<TickInfoBase> onEndCallBack, int count = 1, float interval = 0f, bool isRealTime = false, bool isLock = false)
        {
            // The shift binds before the OR, so the id is the millisecond time stamp moved up by
            // BaseInfo.TimestampOffset bits, with the counter in the low bits. An id already in
            // TickerDict makes StartTick throw.
            long id = BaseUtils.GetTimeStampLongWithMs() << BaseInfo.TimestampOffset | TempTickId++;
            // Start is absolute: with delay 0.3 and Time.time 10, a game-time entry is due at
            // 10.3. A real-time one adds the delay to RealtimeSinceStartup instead.
            TimeTickInfo timeTick = TimeTickInfo.Alloc(id, isRealTime ? RealtimeSinceStartup + delay : Time.time + delay, count, interval, isRealTime, isLock);
            timeTick.OnStartCallBack = onFristCallback;
            timeTick.OnStepCallBack = onStepCallBack;
            timeTick.OnEndCallBack = onEndCallBack;
            // StartTick returns the same object, so the cast always holds.
            return (TimeTickInfo)StartTick(timeTick);
        }

        /// <summary>
        /// 开启帧计时器
        /// </summary>
        /// <param name="delay">延迟帧数，可以为0</param>
        /// <param name="callback">回调</param>
        /// <returns>ticker</returns>
        public static FrameTickInfo StartFrameTick(int delay, Action<TickInfoBase> callback)
        {
            return StartFrameTick(delay, callback, null, null);
        }

        /// <summary>
        /// 开启帧计时器
        /// </summary>
        /// <param name="delay">延迟帧数，可以为0</param>
        /// <param name="onFristCallback">第一次触发回调(第几次时触发，可以使用tickMgr.GetTicker(ticker.TickId).CurCount获取)</param>
        /// <param name="onStepCallBack">回调（每次触发回调）</param>
        /// <param name="onEndCallBack">结束时回调</param>
        /// <param name="count">指定执行次数</param>
        /// <param name="intervalFrame">循环执行间隔</param>
        /// <param name="isLock"><param name="isLock">是否同步执行，true同步执行，false异步执行，一般使用异步执行，同步执行下如果回调出错，会导致其他回调卡死</param></param>
        /// <returns>ticker</returns>
        public static FrameTickInfo StartFrameTick(int delay, Action<TickInfoBase> onFristCallback, Action<TickInfoBase> onStepCallBack, Action<TickInfoBase> onEndCallBack, int count = 1, int intervalFrame = 0, bool isLock = false)
        {
            // Frame ids use the pass count divided by four as the high part instead of a time
            // stamp; before the first pass, -1 >> 2 is still -1.
            long id = (_tmpFrameUpdate >> 2) << BaseInfo.TimestampOffset | TempTickId++;
            // Start is the absolute frame: with 50 frames counted and delay 2 it is 52.
            FrameTickInfo frameTick = FrameTickInfo.Alloc(id, TotalFrameCount + delay, count, intervalFrame, isLock);
            frameTick.OnStartCallBack = onFristCallback;
            frameTick.OnStepCallBack = onStepCallBack;
            frameTick.OnEndCallBack = onEndCallBack;
            return (FrameTickInfo)StartTick(frameTick);
        }
        #endregion

        #region 操控

        /// <summary>
        /// 获取ticker
        /// </summary>
        /// <param name="tickId">tickId</param>
        /// <returns>ticker</returns>
        public static TickInfoBase GetTicker(long tickId)
        {
            // Unknown ids, including those of entries already removed and freed, give null.
            if (!TickerDict.TryGetValue(tickId, out TickInfoBase value))
            {
                return null;
            }

            return value;
        }

        /// <summary>
        /// 动态上锁
        /// 注意上锁会极大影响效率
        /// </summary>
        /// <param name="tickId">tickId</param>
        public static void LockTicker(long tickId)
        {
            // Lock, unlock, pause and recover need a registered id; a null from GetTicker throws
            // on the next line.
            var ticker = GetTicker(tickId);
            ticker.IsLock = true;
        }

        /// <summary>
        /// 动态解锁
        /// 注意上锁会极大影响效率
        /// </summary>
        /// <param name="tickId">tickId</param>
        /// <returns></returns>
        public static void UnlockTicker(long tickId)
        {
            var ticker = GetTicker(tickId);
            ticker.IsLock = false;
        }

        /// <summary>
        /// 注销ticker
        /// </summary>
        /// <param name="tickId">tickId</param>
        /// <param name="runEndCallBack">注销ticker时是否执行回调</param>
        /// <returns></returns>
        public static void CancelTicker(long tickId, bool runEndCallBack = false)
        {
            // An unknown id is ignored; marking the same entry twice only rewrites the same key.
            var ticker = TimerMgr.GetTicker(tickId);
            if (ticker == null)
            {
                return;
            }

            // 执行结束回调
            if (runEndCallBack)
            {
                // The end callback runs right away. The entry itself is removed only at the end of
                // the next Updating pass, which skips it.
                SafeCall(ticker, ticker.OnEndCallBack);
            }

            // 添加到待删列表
            WaitRemoveTicker[ticker] = false;
        }

        /// <summary>
        /// 注销所有ticker
        /// </summary>
        public static void CancelAllTicker()
        {
            // Works on a copy of the values; each entry is marked without its end callback and
            // leaves at the end of the next pass.
            var tickerList = new List<TickInfoBase>(TickerDict.Values);
            foreach (var ticker in tickerList)
            {
                CancelTicker(ticker.TickId);
            }
        }

        /// <summary>
        /// 暂停ticker
        /// </summary>
        /// <param name="tickId">tickId</param>
        public static void PauseTicker(long tickId)
        {
            // Paused entries stay registered and Updating skips them. Their Start does not move,
            // so paused time still counts toward their due time.
            var ticker = GetTicker(tickId);
            ticker.IsPause = true;
        }

        /// <summary>
        /// 暂停所有ticker
        /// </summary>
        public static void PauseAllTicker()
        {
            var tickerList = new List<TickInfoBase>(TickerDict.Values);
            foreach (var ticker in tickerList)
            {
                PauseTicker(ticker.TickId);
            }
        }

        /// <summary>
        /// 恢复ticker
        /// </summary>
        /// <param name="tickId">tickId</param>
        public static void RecoverTicker(long tickId)
        {
            var ticker = GetTicker(tickId);
            ticker.IsPause = false;
        }

        /// <summary>
        /// 恢复所有ticker
        /// </summary>
        public static void RecoverAllTicker()
        {
            var tickerList = new List<TickInfoBase>(TickerDict.Values);
            foreach (var ticker in tickerList)
            {
                RecoverTicker(ticker.TickId);
            }
        }

        #endregion

        #region Tick内部管理
        /// <summary>
        /// 开启计时器
        /// </summary>
        /// <param name="tickInfo">info</param>
        private static TickInfoBase StartTick(TickInfoBase tickInfo)
        {
            // The dictionary add comes first, so a duplicate id throws before the list changes and
            // the two collections stay in step.
            TickerDict.Add(tickInfo.TickId, tickInfo);
            TickerList.Add(tickInfo);
            return tickInfo;
        }
        #endregion

        #region Unity生命周期相关

        /// <summary>
        /// 程序暂停的关键处理
        /// </summary>
        /// <param name="isPause"></param>
        private static void OnApplicationPause(bool isPause)
        {
            // On pause the wall clock and the counter are saved. On resume the counter becomes the
            // saved value plus the wall-clock seconds that passed, so time in the background
            // counts for real-time entries. Paused at counter 100 and resumed 30 seconds later, it
            // reads 130, and a real-time entry due at 120 becomes due on the next pass.
            if (isPause)
            {
                LossFocusDateTime = DateTime.Now;
                LossFocusSecond = RealtimeSinceStartup;
            }
            else
            {
                var offSet = (DateTime.Now - LossFocusDateTime).TotalSeconds;
                RealtimeSinceStartup = LossFocusSecond + (float)offSet;
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        private static void Updating()
        {
            // Both clocks are read before this pass advances them; time entries are compared with
            // these earlier values.
            float tempNowTime = Time.time;
            float realtimeSinceStartup = RealtimeSinceStartup;

            _tempFrameCount++;
            _tempFpsTimer += Time.deltaTime;

            // Fps is passes divided by scaled seconds: 30 passes over 0.5 seconds give 60.
            if (_tempFpsTimer >= UpdateFpsInterval)
            {
                Fps = _tempFrameCount / _tempFpsTimer;
                _tempFrameCount = 0;
                _tempFpsTimer = 0;
            }

            // PreFrameCoast comes from Time.time and follows timescale. The real-time counter
            // advances by that step divided by timescale, so it keeps real time when the game is
            // slowed or sped up (at timescale 0 no step runs); real-time timers take that real
            // step as their frame.
            PreFrameCoast = tempNowTime - LastFrameUpdateTime;
            float realFrameCoast = Time.timeScale > 0f ? PreFrameCoast / Time.timeScale : 0f;
            RealtimeSinceStartup = realtimeSinceStartup + realFrameCoast;
            // LastFrameUpdateTime starts at 0, so on the first pass the step equals Time.time.
            LastFrameUpdateTime = tempNowTime;
            TotalFrameCount++;
            _tmpFrameUpdate++;

            // The count is reread on each turn, so an entry started from a callback in this pass
            // is visited in the same pass.
            for (int i = 0; i < TickerList.Count; i++)
            {
                var tickInfo = TickerList[i];
                // Skips paused entries and marked ones, including entries cancelled by an earlier
                // callback in this pass.
                if (tickInfo.IsPause || WaitRemoveTicker.ContainsKey(tickInfo))
                    continue;

                if (tickInfo is FrameTickInfo frameInfo)
                {
                    // Together these checks make a frame entry due from Start + FrameInterval,
                    // then every FrameInterval + 1 frames. With Start 100 and interval 2 it is due
                    // at frames 102, 105, 108; with interval 0, every frame from 100.
                    if (TotalFrameCount < frameInfo.Start - frameInfo.TotalCount)
                    {
                        continue;
                    }

                    if (TotalFrameCount < frameInfo.Start)
                    {
                        continue;
                    }

                    if (TotalFrameCount - frameInfo.Start - frameInfo.FrameInterval < 0)
                    {
                        continue;
                    }

                    if ((TotalFrameCount - frameInfo.Start - frameInfo.FrameInterval) % (frameInfo.FrameInterval + 1) != 0)
                    {
                        continue;
                    }

                    // 不是第一次目前又未达到
                    if (!frameInfo.FristCalled && frameInfo.CurCount > frameInfo.TotalCount)
                    {
                        continue;
                    }

                    // 不是第一次目前已达到
                    if (!frameInfo.FristCalled && frameInfo.CurCount == frameInfo.TotalCount)
                    {
                        // 跳出，待删
                        WaitRemoveTicker[frameInfo] = false;
                        // With count 1, the first due frame runs the start callback, and the next
                        // due frame is marked here. The entry is then removed at the end of that
                        // pass.
                        continue;
                    }
                }

                if (tickInfo is TimeTickInfo timeInfo)
                {
                    // The clock reading from before this pass's step, on the real or game clock as
                    // the entry uses.
                    timeInfo.CurrentRemainingTime = timeInfo.IsRealTime
                        ? realtimeSinceStartup
                        : tempNowTime;
                    // The step size on that same clock, which sets how wide each due window is.
                    float frameCoast = timeInfo.IsRealTime ? realFrameCoast : PreFrameCoast;

                    // 在开始之前
                    if (timeInfo.CurrentRemainingTime - timeInfo.Start < 0)
                    {
                        // continue
                        continue;
                    }

                    // 已过超过一帧开始时间的
                    if (timeInfo.CurrentRemainingTime - timeInfo.Start >= frameCoast)
                    {
                        // 已经达到次数的

                        // 非循环执行
                        if (timeInfo.IntervalSecond < float.Epsilon * 100)
                        {
                            // Here the entry has been due for at least one step. With no interval
                            // it goes on to the callbacks unless its first call is still pending
                            // with CurCount already at TotalCount, so a late first call still
                            // runs.
                            if (!timeInfo.FristCalled && timeInfo.CurCount > timeInfo.TotalCount)
                            {
                                continue;
                            }

                            if (!timeInfo.FristCalled && timeInfo.CurCount == timeInfo.TotalCount)
                            {
                                continue;
                            }

                        }
                        else
                        {
                            // 循环执行
                            if (!timeInfo.FristCalled && timeInfo.CurCount > timeInfo.TotalCount)
                            {
                                continue;
                            }

                            if (!timeInfo.FristCalled && timeInfo.CurCount == timeInfo.TotalCount)
                            {
                                continue;
                            }

                            // 计时器算下一时刻
                            float diffTime = timeInfo.CurrentRemainingTime - timeInfo.Start;
                            // With an interval, a step fires only in the pass just after an
                            // interval multiple is crossed. With Start 10, interval 1 and a step
                            // of 0.02, a reading of 12.01 leaves remainder 0.01 and fires, while
                            // 12.5 leaves 0.5 and waits.
                            int num = (int)(diffTime / timeInfo.IntervalSecond);
                            // A pending first call is skipped on both paths here, so a repeating
                            // entry makes its first call only in a pass where the elapsed time is
                            // below one step.
                            if (diffTime - num * timeInfo.IntervalSecond < frameCoast)
                            {
                                // 看下不是从第一次开始的
                                if (!timeInfo.FristCalled)
                                {
                                    // continue
                                    continue;
                                }
                            }
                            else
                            {
                                // continue
                                continue;
                            }

                        }
                    }
                }

                // The first call sets IsLock; the end step below clears it.
                if (!tickInfo.FristCalled)
                {
                    // 首回调，上锁
                    if (!tickInfo.IsLock)
                    {
                        // 启动时动态加锁
                        tickInfo.IsLock = true;
                    }

                    // A time entry goes on to its steps after this first call (OnStepCallBack at
                    // each interval, or each frame with none); a frame entry calls
                    // OnStartCallBack again on each due frame until CurCount reaches TotalCount.
                    if (tickInfo.CurCount == tickInfo.TotalCount || tickInfo is TimeTickInfo)
                    {
                        tickInfo.FristCalled = true;
                    }
                    // CurCount is raised before the callback, so the first call sees 1.
                    tickInfo.CurCount++;
                    SafeCall(tickInfo, tickInfo.OnStartCallBack);
                }
                else
                {
                    // With TotalCount 3, the first call leaves CurCount at 1. The next step raises
                    // it to 2, and as 2 + 1 equals 3, OnEndCallBack runs just before that step's
                    // OnStepCallBack.
                    tickInfo.CurCount++;
                    // onstep在onStart之前执行，所以加1
                    if (tickInfo.CurCount + 1 == tickInfo.TotalCount)
                    {
                        if (tickInfo.IsLock)
                        {
                            tickInfo.IsLock = false;
                        }
                        if (tickInfo.OnEndCallBack != null)
                        {
                            tickInfo.OnEndCallBack(tickInfo);
                        }
                    }


                    // 正式回调
                    SafeCall(tickInfo, tickInfo.OnStepCallBack);
                }
            }

            // Each marked entry leaves the dictionary and the list, then Free is called, which
            // puts time entries back in the pool. Entries cancelled by callbacks during this pass
            // are included.
            foreach (var kv in WaitRemoveTicker)
            {
                var ticker = kv.Key;
                if (ticker == null)
                {
                    continue;
                }

                Profiler.BeginSample("TimerMgr.  .Update.Remove");
                TickerDict.Remove(ticker.TickId);
                TickerList.Remove(ticker);
                Profiler.EndSample();
                ticker.Free();
            }

            // Marks are cleared after each removal step, so the set only holds one pass's
            // cancellations.
            if (WaitRemoveTicker.Count > 0)
                WaitRemoveTicker.Clear();
        }

        /// <summary>
        /// 安全回调
        /// </summary>
        /// <param name="tick">实体</param>
        /// <param name="action">动作</param>
        private static void SafeCall(TickInfoBase tick, Action<TickInfoBase> action)
        {
            // A throwing callback is logged and swallowed, so the rest of the pass and the other
            // entries still run.
            try
            {
                if (action != null)
                    action(tick);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message + e.StackTrace);
            }
        }
        #endregion
    }


}
