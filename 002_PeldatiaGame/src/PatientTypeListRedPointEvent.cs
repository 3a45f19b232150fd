/*
 * Computes the red dot for one patient type list. The count is 1 when PrisonModel reports a
 * low-attribute patient in that type. UpdatePatientTypeListRedPoint refreshes types 0 to 3 by
 * re-emitting one shared event once per type.
 */
using System;
using System.Collections.Generic;

namespace Peldatia.Game
{
    public class PatientTypeListRedPointEvent : RedPointEvent
    {
        public   int        type;
        
        public override void InitRedPointData()
        {
            CurrentMatcherPairs =
                new List<Tuple<List<Tuple<string, int, int>>, long>>();
            List<Tuple<string, int, int>> matchers = new List<Tuple<string, int, int>>();
            matchers.Add(new Tuple<string, int, int>(RedPointID.PatientTypeListRedDot(type),0,0));
            long count = GamePlayer.GetModel<PrisonModel>().HasPatientLowAttributeInType(type)?1:0;
            CurrentMatcherPairs.Add(new Tuple<List<Tuple<string, int, int>>, long>(matchers, count));
        }

        public void UpdatePatientTypeListRedPoint()
        {
            int length = 4;
            for (int i = 0; i < length; i++)
            {
                // This changes the shared instance in EventCollection, not this object, so each
                // Emit carries the type set just before it.
                EventCollection.PatientTypeListRedPointEvent.type = i;
                EventEmitter.Emit(EventCollection.PatientTypeListRedPointEvent);
            }
        }
    }
}
