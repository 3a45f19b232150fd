/*
 * Defines two ScriptableObject types. AssetBundleFileConfig keeps the file names of the asset load
 * record and the asset-to-bundle table. Asset2BundleSc holds parallel string arrays that its Read
 * methods turn into dictionaries.
 */
using UnityEngine;
using UnityEngine.Networking;
namespace Peldatia.FirmWare
{
    [CreateAssetMenu(fileName = "AssetBundleFileConfig", menuName = "GameSetting/New AssetBundleFileConfig", order = 1)]
    public class AssetBundleFileConfig : ScriptableObject
    {
        /// <summary>
        /// 资源加载信息记录表
        /// </summary>
        public string assetbundleFileName;

        /// <summary>
        /// asset 到Bundle的映射表
        /// </summary>
        public string asset2bundleFileName;

        static AssetBundleFileConfig _instance;
        public static AssetBundleFileConfig Instance { get { return _instance; } }
    }

    public class Asset2BundleSc : ScriptableObject
    {
        public string[] assets;
        public string[] bundles;
        public string[] bundleNames;
        public string[] bundleHashNames;


        /// <summary>
        /// Pairs every second entry of assets (indexes 0, 2, 4 and so on) with consecutive entries
        /// of bundles: assets ["a","x","b","y"] and bundles ["A","B"] give a→A and b→B. bundles
        /// must hold at least half as many entries as assets, rounded up, or the loop throws. A
        /// repeated key keeps the later bundle.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> ReadAsset()
        {
            System.Collections.Generic.Dictionary<string, string> path = new System.Collections.Generic.Dictionary<string, string>();

            int index = 0;
            for(int i = 0; i < assets.Length; i += 2)
            {
                var key = assets[i];

                path[key] = bundles[index];
                index++;
            }

            return path;
        }

        /// <summary>
        /// Same even-index pairing, here from bundleNames to bundleHashNames.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> ReadBundle()
        {
            System.Collections.Generic.Dictionary<string, string> path = new System.Collections.Generic.Dictionary<string, string>();

            int index = 0;
            for (int i = 0; i < bundleNames.Length; i += 2)
            {
                var key = bundleNames[i];

                path[key] = bundleHashNames[index];
                index++;
            }

            return path;
        }

        /// <summary>
        /// After Clear, both Read methods throw on the null arrays until new ones are assigned.
        /// </summary>
        public void Clear()
        {
            this.assets = null;
            this.bundles = null;
            this.bundleHashNames = null;
            this.bundleNames = null;
        }
    }
}
