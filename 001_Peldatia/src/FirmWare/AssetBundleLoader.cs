/*
 * Forwards a file path to Unity's AssetBundle.LoadFromFileAsync or AssetBundle.LoadFromFile and
 * returns Unity's request or bundle unchanged.
 */
using UnityEngine;

namespace Peldatia.FirmWare
{
    public static class AssetBundleLoader
    {
        public static AssetBundleCreateRequest LoadFromFileAsync(string path )
        {
            AssetBundleCreateRequest assetBundleCreateRequest = default(AssetBundleCreateRequest);
            assetBundleCreateRequest = AssetBundle.LoadFromFileAsync(path);
            return assetBundleCreateRequest;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            AssetBundle result = AssetBundle.LoadFromFile(path);
            return result;
        }
    }
}
