/*
 * Hands out 64-bit ids from two static 32-bit counters. Each read of newID returns the current
 * pair, low counter in the low bits, then advances the low counter. When it wraps to zero, it
 * skips zero and raises the high counter, so after low 4294967295 comes high 1, low 1.
 * GetLocalUUID returns 0 for any input.
 */
namespace Peldatia.FirmWare
{
    public static class UUID
    {
        /// <summary> 小端顺序，第一个是低位index </summary>
        private static uint lowIndex;
        /// <summary> 小端顺序，第二个是高位index </summary>
        private static uint highIndex;

        public static ulong newID
        {
            get
            {
                uint h, l;
                h = highIndex;
                l = lowIndex;
                ++lowIndex;
                if (0 == lowIndex)
                {
                    ++lowIndex;
                    ++highIndex;
                }
                return ((ulong)l) | ((ulong)h << 32);
            }
        }

        public static ulong GetLocalUUID(ulong serverUUID)
        {
            return 0;
        }
    }
}
