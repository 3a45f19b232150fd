using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Peldatia.FirmWare
{
    public static class BaseUtils
    {
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Milliseconds since the Unix epoch.
        /// </summary>
        public static long GetTimeStampLongWithMs()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public static bool IsHorizontal()
        {
            return Screen.width > Screen.height;
        }
    }

    public static class BaseInfo
    {
        /// <summary>
        /// Bits left free below a timestamp in a timer id for the running counter: a 41-bit
        /// millisecond timestamp shifted by 20 still fits in a long.
        /// </summary>
        public const int TimestampOffset = 20;
    }
}
