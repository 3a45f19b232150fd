using System;
using System.IO;
using UnityEngine;

namespace Peldatia.FirmWare
{
    public static class SimpleAsset
    {
        /// <summary>
        /// Loads one asset from the package bundle named by the path's folder, then unloads the
        /// bundle; the loaded asset stays. onLoaded, when given, gets the asset too.
        /// </summary>
        public static T LoadFromAssetBundleOneStep<T>(string assetPath, AssetBundleManifest manifest, string variant, Action<T> onLoaded) where T : UnityEngine.Object
        {
            string bundlePath = Path.Combine(ABundlePath.StreammingFolder, ABundlePath.StreamingFolderNameInPlatform, Path.GetDirectoryName(assetPath));
            AssetBundle bundle = AssetBundleLoader.LoadFromFile(bundlePath);
            T asset = bundle == null ? null : bundle.LoadAsset<T>(Path.GetFileName(assetPath));
            if (bundle != null) bundle.Unload(false);
            onLoaded?.Invoke(asset);
            return asset;
        }
    }
}
