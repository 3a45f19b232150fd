/*
 * Holds one static set of Type objects, created by the static constructor and exposed internally.
 * Being a set, it records each type at most once.
 */
using System;
using System.Collections.Generic;

namespace Peldatia.Framework
{
    public static class PoolStatistic
    {
        private static readonly HashSet<Type> _poolTypes;
        
        internal static HashSet<Type> poolTypes
        {
            get { return _poolTypes; }
        }

        public static void PrintStatistic()
        {
            
        }

        static PoolStatistic()
        {
            _poolTypes = new HashSet<Type>();
        }
    }
}
