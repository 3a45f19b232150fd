using UnityEngine;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Player event log. No log server is reachable here, so events go to the local log.
    /// </summary>
    public static class PlayerLog
    {
        public static void Send(string eventName, string value)
        {
            Debug.Log($"[PlayerLog] {eventName}: {value}");
        }

        /// <summary>
        /// Sends the fault log gathered so far; with no server it is only noted.
        /// </summary>
        public static void UploadFaultLog()
        {
            Debug.Log("[PlayerLog] fault log upload");
        }
    }
}
