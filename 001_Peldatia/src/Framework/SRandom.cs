/*
 * A seeded 32-bit linear congruential generator shared by the whole program through static state;
 * Count records how many numbers have been drawn.
 */
using System;

namespace Peldatia.Framework
{
    public class SRandom
    {
        private static ulong _randSeed;

        public static int Count;

        static SRandom()
        {
            // Taking the tick count modulo int.MaxValue and adding 1 keeps the seed between 1 and
            // int.MaxValue.
            var time = DateTime.Now.Ticks % int.MaxValue + 1;
            SetRandomSeed((uint)time);
        }

        public static void SetRandomSeed(uint seed)
        {
            _randSeed = (ulong)seed;
        }

        public static uint Next()
        {
            Count++;
            
            // The seed stays below 2^32, so the product fits in a ulong, and the modulo keeps the
            // low 32 bits.
            var rand = (164603309 * _randSeed + 1376312589) % 0x100000000;
  
            _randSeed = (uint)rand;
 
            return (uint)rand;
        }

        public static uint Next(uint max)
        {
            var nextRand = Next();
            // Scales the 32-bit draw into [0, max): a draw of 2^31 with max 100 gives 50.
            return (uint)(nextRand * (ulong)max / 0x100000000);
        }

        public static uint Range(uint min, uint max)
        {
            var range = max - min;
            var nextRand = Next(range);
            return nextRand + (uint)min;
        }

        public static int Next(int max)
        {
            return (int)Next((uint)max);
        }

        public static int Range(int min, int max)
        {
            return (int)Range((uint)min, (uint)max);
        }
    }
}
