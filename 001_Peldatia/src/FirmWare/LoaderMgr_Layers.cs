using System;
using System.Collections.Generic;
using System.IO;
using Peldatia.Base;
using UnityEngine;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Layer side of the loader: assets loaded for a layer (scene, model show, UI) are kept in the
    /// cache and grouped by that layer until they are removed or cleared.
    /// </summary>
    public static partial class LoaderMgr
    {
        private static readonly Dictionary<int, Dictionary<string, UnityEngine.Object>> LayerAssets =
            new Dictionary<int, Dictionary<string, UnityEngine.Object>>();

        public static void LoadAsync<T>(string assetPath, AssetFrom assetFrom, Channel channel, Priority prio
            , bool resident, Action<int, UnityEngine.Object> onLoadFinishCallBack) where T : UnityEngine.Object
        {
            LoadAsync(assetPath, assetFrom, channel, prio, resident, onLoadFinishCallBack, typeof(T));
        }

        public static void LoadAssetAsyn(string assetPath, int layer, Priority prio, bool resident, Action<int> onLoadFinish)
        {
            LoadAssetAsyn(assetPath, layer, prio, resident, null, onLoadFinish);
        }

        public static void LoadAssetAsyn(string assetPath, int layer, Priority prio, bool resident, Action onLoaded)
        {
            LoadAssetAsyn(assetPath, layer, prio, resident, onLoaded, null);
        }

        /// <summary>
        /// Loads the asset into the cache under layer; onLoaded runs once it is cached (read it with
        /// LoadAssetFromCache), then onLoadFinish gets the code.
        /// </summary>
        public static void LoadAssetAsyn(string assetPath, int layer, Priority prio, bool resident, Action onLoaded, Action<int> onLoadFinish)
        {
            LoadAsync(assetPath, LoadingSetting.Instance.GetLoadScene, Channel.Generic, prio, resident, (code, asset) =>
            {
                if (code == 0 && asset != null)
                {
                    LoaderCaches[assetPath] = asset;
                    if (!LayerAssets.TryGetValue(layer, out var assets))
                        LayerAssets[layer] = assets = new Dictionary<string, UnityEngine.Object>();
                    assets[assetPath] = asset;
                    onLoaded?.Invoke();
                }
                onLoadFinish?.Invoke(code);
            });
        }

        public static T LoadAssetFromCache<T>(string assetPath) where T : UnityEngine.Object
        {
            LoaderCaches.TryGetValue(assetPath, out var asset);
            return asset as T;
        }

        /// <summary>
        /// Cached assets of a layer by path; empty when the layer holds none.
        /// </summary>
        public static Dictionary<string, UnityEngine.Object> GetAssetByLayer(int layer)
        {
            return LayerAssets.TryGetValue(layer, out var assets) ? assets : new Dictionary<string, UnityEngine.Object>();
        }

        /// <summary>
        /// Takes the asset out of its layer, so clearing the layer's assets leaves it cached.
        /// </summary>
        public static void RemoveDependParent(string assetPath)
        {
            foreach (var assets in LayerAssets.Values)
                assets.Remove(assetPath);
        }

        /// <summary>
        /// Drops the asset with this name (its file name without extension) from the cache and
        /// its layer.
        /// </summary>
        public static void RemoveAsset(string assetName)
        {
            var paths = new List<string>();
            foreach (var path in LoaderCaches.Keys)
                if (Path.GetFileNameWithoutExtension(path) == assetName)
                    paths.Add(path);
            foreach (var path in paths)
            {
                LoaderCaches.Remove(path);
                RemoveDependParent(path);
                ReleaseAsset(path);
            }
        }

        /// <summary>
        /// Forgets the layer groups, then clears the cache as ClearCache does.
        /// </summary>
        public static void ClearAssets(ClearFlag clearFlag)
        {
            LayerAssets.Clear();
            ClearCache(clearFlag);
        }

        /// <summary>
        /// Starts the waiting load requests every frame, within each channel's parallel limit.
        /// </summary>
        private class LoaderMgrMono : MonoBehaviour
        {
            private void Update()
            {
                CheckWaitingQueues();
            }
        }

        /// <summary>
        /// Unloads assets nothing uses any more when the application is paused.
        /// </summary>
        private class RUMono : MonoBehaviour
        {
            private void OnApplicationPause(bool pause)
            {
                if (pause) Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// Parent of objects that live for the whole run, hidden and kept across scenes.
        /// </summary>
        private class NoDestroyObjectHolderMono : MonoBehaviour
        {
        }
    }
}
