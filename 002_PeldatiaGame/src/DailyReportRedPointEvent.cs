/*
 * Builds the daily report red-dot data: one matcher keyed "DailyReportRedDot", paired with
 * whatever the public count field holds when InitRedPointData runs.
 */
using System;
using System.Collections.Generic;

namespace Peldatia.Game
{
    public class DailyReportRedPointEvent :RedPointEvent
    {
        /// <summary>
        /// Set this before InitRedPointData. The value is copied into the pair at that moment.
        /// </summary>
        public long count;
        public override void InitRedPointData()
        {
            CurrentMatcherPairs = new List<Tuple<List<Tuple<string, int, int>>, long>>();
            List<Tuple<string, int, int>> matchers = new List<Tuple<string, int, int>>()
            {
                new Tuple<string, int, int>("DailyReportRedDot",0 , 0),
            };
            CurrentMatcherPairs.Add(new Tuple<List<Tuple<string, int, int>>, long>(matchers, count));
        }
    }
}
