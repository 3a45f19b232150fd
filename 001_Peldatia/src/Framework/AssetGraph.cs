using UnityEngine;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// The asset-bundle graph of the package: builtInManifest is the manifest of the bundles
    /// shipped inside it, null until one is set.
    /// </summary>
    public static class AssetGraph
    {
        public static AssetBundleManifest builtInManifest;
    }
}
