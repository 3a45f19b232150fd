using System.IO;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Which bundles of the manifest are present on their own, in the package or downloaded.
    /// </summary>
    public static class MinigameOnlinePatchDependManager
    {
        public static bool IsAssetBundleExist(string bundleName)
        {
            return File.Exists(MinigameOnlineAssetMgr.PackageOrPersistentPath(bundleName));
        }
    }
}
