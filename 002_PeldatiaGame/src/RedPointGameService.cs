/*
 * Turns game events into red-point updates. Init registers DoRefreshPath with EventEmitter for
 * each event type in KeepEvents. When one of those events fires, the handler has the event rebuild
 * its matcher pairs and forwards them to RedPointMgr, keyed by the event's class name. Init
 * returns at once when isInit is already true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldatia.Framework;
using Peldatia.FirmWare;

namespace Peldatia.Game
{
    /// <summary>
    /// 红点服务
    /// 主要处理 保持注册的事件 需要转换为红点更新的情况
    /// 服务可以独立的在start之前初始化
    /// </summary>
    public static class RedPointGameService
    {
        /// <summary>
        /// 已经过初始化
        /// </summary>
        /// <remarks>
        /// 暴露红点服务的初始化状态，避免无法及时获知，导致红点创建后无法通过游戏内的事件更新状态，出现逻辑问题
        /// </remarks>
        public static bool isInit = false;

        /// <summary>
        /// 需要被动侦听的事件
        /// </summary>
        public static List<Type> KeepEvents
        {
            get;
        } = new List<Type>()
        {
            typeof(RedPointSample.SampleRedPointEvent),
            typeof(StaffManagerViewRedPointEvent),
            typeof(ShopTabRedPointEvent),
            typeof(PatientTypeListRedPointEvent),
            typeof(PatientsViewSpRedDotEvent),
            typeof(DailyReportRedPointEvent),
            typeof(SignRedPointEvent),
        };

        public static void Init()
        {
            // Checking isInit lets repeated calls to Init skip registration.
            if (isInit)
                return;
            int count = KeepEvents.Count;
            for (int i = 0; i < count; i++)
            {
                Type eventType = KeepEvents[i];
                // All listed types share the one handler, so adding a red-point event only needs
                // its type added to KeepEvents.
                EventEmitter.Register(eventType, DoRefreshPath);
            }
        }

        private static void DoRefreshPath(Event @event)
        {
            // A listed type that does not derive from RedPointEvent throws here each time it is
            // emitted.
            if(!(@event is RedPointEvent redPointEvent))
            {
                throw new ArgumentException("执行红点刷新异常，接收到非红点事件基类派生类事件");
            }
            else
            {
                // ClearData runs before InitRedPointData so that pairs from the previous emit are
                // not carried into the rebuilt CurrentMatcherPairs.
                redPointEvent.ClearData();
                redPointEvent.InitRedPointData();
                // A null or empty pair list sends nothing to RedPointMgr.
                if(redPointEvent.CurrentMatcherPairs?.Count > 0)
                {
                    // The manager takes each point as a path of ids; an event names one point, so
                    // its path holds just that id.
                    var pairs = redPointEvent.CurrentMatcherPairs.Select(pair => new Tuple<List<Tuple<List<string>, int, int>>, long>(
                        pair.Item1.Select(m => new Tuple<List<string>, int, int>(new List<string> { m.Item1 }, m.Item2, m.Item3)).ToList(), pair.Item2)).ToList();
                    // The key is the runtime class name, e.g. "SignRedPointEvent", so two events
                    // with the same class name feed the same entry.
                    RedPointMgr.AddRedpointEventData(new Tuple<string, List<Tuple<List<Tuple<List<string>, int, int>>, long>>>(redPointEvent.GetType().Name, pairs));
                }
            }
        }
    }
}
