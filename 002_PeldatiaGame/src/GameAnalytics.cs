/*
 * Thin static wrappers that forward business events, optionally with a JSON string payload, and
 * timing events to NativeMgr.Current.
 */
using Peldatia.FirmWare;
using Newtonsoft.Json.Linq;

namespace Peldatia.Game
{
    public class GameAnalytics
    {
        public static void NewBusinessEvent(string current)
        {
            NativeMgr.Current.BusinessEvent(current);
        }
        public static void NewBusinessEvent(string eventName, string jsonVal)
        {
            NativeMgr.Current.BusinessEvent(eventName, jsonVal);
        }

        public static void NewTimeEvent(string eventName)
        {
            NativeMgr.Current.TimeEvent(eventName);
        }
    }
}
