using System.Linq;
using UnityEngine;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Which bundles of the manifest are independent: those no other bundle depends on.
    /// </summary>
    public static class MinigameOnlinePatchDependManager
    {
        public static bool IsAssetBundleExist(string bundleName)
        {
            AssetBundleManifest manifest = LoaderMgr.ABundleLoader.Mainfest;
            return !manifest.GetAllAssetBundles().Any(bundle => manifest.GetAllDependencies(bundle).Contains(bundleName));
        }
    }
}
