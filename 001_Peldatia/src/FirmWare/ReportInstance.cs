using UnityEngine;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Error reports of the loader. No report server is reachable here, so reports go to the log.
    /// </summary>
    public static class ReportInstance
    {
        public const string ReportCategoryAssets = "assets";

        /// <summary>
        /// A resource that the config names is missing.
        /// </summary>
        public const int ReportErrorConfigEmptyResource = 1;

        public static void ReportErrorCode(int errorCode, string category)
        {
            Debug.LogWarning($"[Report] {category} error {errorCode}");
        }

        public static void ReportWarning(string code, string message)
        {
            Debug.LogWarning($"[Report] {code} {message}");
        }

        /// <summary>
        /// Reports whether a source (the bundle manifest) came up, with its step code.
        /// </summary>
        public static void ReportHaoSource(bool ok, string code, int step)
        {
            Debug.LogWarning($"[Report] {code} source ok:{ok} step:{step}");
        }
    }
}
