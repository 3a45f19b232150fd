/*
 * Declares the base type for events passed to EventEmitter, and RedPointEvent, which requires
 * red-point data preloading and exposes a published result list.
 */
using System;
using System.Collections.Generic;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    public abstract class Event
    {
    }

    public abstract class RedPointEvent : Event
    {
        /// <summary>
        /// 预加载可以第一时间处理的红点数据，
        /// 推荐使用GRedPointController.GetSingletonMatcher/GRedPointController.GetMatcher
        /// 避免后续刷新时再来dic.new
        /// </summary>
        public abstract void InitRedPointData();

        /// <summary>
        /// 最终上抛红点结果 KeyValuePair<matcher, count>
        /// 外部捞红点数据用 GetCurrentMatcherPairs
        /// </summary>
        public List<Tuple<List<Tuple<string,int,int>>, long>> CurrentMatcherPairs { get; protected set; }


        public void ClearData()
        {
            // Afterwards the result list reads as null until a subclass sets it again.
            CurrentMatcherPairs = null;
        }
    }
}
