using UnityEngine;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Asset side of the LeHCC net SDK: it records download error kinds for minors' play-time
    /// reports. No SDK runs here, so the kind is only logged.
    /// </summary>
    public static class LeHCCNetSDKAssetIfImpl
    {
        public static void LogErrorType(int type)
        {
            Debug.LogWarning($"[LeHCCNetSDK] asset error type {type}");
        }
    }
}
