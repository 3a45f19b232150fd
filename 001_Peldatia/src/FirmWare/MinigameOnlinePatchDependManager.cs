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
            return MinigameOnlineAssetMgr.LocalFileFullPath(bundleName, out string localPath) == LocalCode.SUCCESS && File.Exists(localPath)
                || MinigameOnlineAssetMgr.PersistentDataFileFullPath(FileConst.eAccessType.e_readonly, bundleName, out string dataPath) == LocalCode.SUCCESS && File.Exists(dataPath);
        }
    }
}
