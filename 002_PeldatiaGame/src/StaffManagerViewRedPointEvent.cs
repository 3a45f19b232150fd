/*
 * Builds the staff manager red point's one matcher, the "StaffManagerStaffRedPoint" entry with 0
 * and 0, paired with count.
 */
using System;
using System.Collections.Generic;

namespace Peldatia.Game
{
    
    public class StaffManagerViewRedPointEvent: RedPointEvent
    {
        public int count;
        /// <summary>
        /// count is copied into the tuple when this runs, so a later change to count only takes
        /// effect after another call.
        /// </summary>
        public override void InitRedPointData()
        {
            CurrentMatcherPairs = new List<Tuple<List<Tuple<string, int, int>>, long>>()
            {
                new(new List<Tuple<string, int, int>>()
                {
                    new("StaffManagerStaffRedPoint", 0, 0),
                }, count),
            };
        }
    }
}
