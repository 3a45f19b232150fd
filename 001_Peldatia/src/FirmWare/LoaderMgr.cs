using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Peldatia.Base;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
#if UNITY_EDITOR
using UnityEditor;
using UnityEditor.SceneManagement;
#endif

#if KDEBUG
using Debug = Peldatia.Core.Apis.JReplacementDebugLogHelper.JReplacementDebugLog;
#endif

namespace Peldatia.FirmWare
{
    public static partial class LoaderMgr
    {
        /// <summary>
        /// 所有等待队列
        /// 第一个维度为优先级 第二个维度为通道
        /// </summary>
        private static LinkedListNode<LoadRequest>[,] WaitingQueue
        {
            get;
        }

        /// <summary>
        /// 资源信息
        /// 资源路径：【创建时，引用计数，经过资源创建的实例化计数】
        /// </summary>
        private static Dictionary<string, AssetInfo> AssetInfos
        {
            get;
            set;
        } = new Dictionary<string, AssetInfo>();

        /// <summary>
        /// 缓存中的资源列表
        /// </summary>
        private static Dictionary<string, UnityEngine.Object> LoaderCaches
        {
            get;
            set;
        } = new Dictionary<string, UnityEngine.Object>();

        /// <summary>
        /// 预制体哈希池 - 实例化使用
        /// </summary>
        private static Dictionary<int, string> PrefabHashWithPaths
        {
            get;
            set;
        } = new Dictionary<int, string>();

        /// <summary>
        /// 实例和预制体哈希 存储预制体实例化实体和预制体关系 当实体被销毁时 预制体也引用减一
        /// </summary>
        private static Dictionary<int, int> InsWithPrefabHashs
        {
            get;
            set;
        } = new Dictionary<int, int>();

        /// <summary>
        /// 每个优先级允许并发的数量
        /// </summary>
        private static int[] Parallel
        {
            get;
        }

        /// <summary>
        /// 每个优先级允许并发的数量限制
        /// </summary>
        private static int[] ParallelLimit
        {
            get;
        }

        static LoaderMgr()
        {
            Parallel = new int[(int)Priority.PRIORITY_COUNT * (int)Channel.channelCount];
            ParallelLimit = new int[(int)Priority.PRIORITY_COUNT * (int)Channel.channelCount];
            WaitingQueue = WaitingQueueInitualize();
        }

        /// <summary>
        /// 加载资源
        /// </summary>
        /// <param name="assetPath">资源路径</param>
        /// <param name="assetFrom">入口</param>
        /// <param name="channel">通道</param>
        /// <param name="prio">优先级</param>
        /// <param name="resident">是否常驻</param>
        /// <param name="onLoadFinishCallBack">加载完成回调</param>
        /// <param name="type">资源所属类型 无特殊可以传null</param>
        /// <param name="timeout">加载超时时间 默认3.4e38</param>
        public static void LoadAsync(string assetPath, AssetFrom assetFrom, Channel channel, Priority prio
            , bool resident, Action<int, UnityEngine.Object> onLoadFinishCallBack
            , Type type = null, float timeout = float.MaxValue)
        {
            AssetLoadRequest.Alloc(assetPath, assetFrom, resident, type, timeout, onLoadFinishCallBack).Load(prio, channel);
        }

        /// <summary>
        /// loadAsync 批量请求
        /// </summary>
        public static void LoadAsync(string[] assetPaths, AssetFrom assetFrom, Channel channel, Priority prio
            , bool resident, Action<int, UnityEngine.Object[]> onLoadFinishCallBack
            , float timeout = float.MaxValue)
        {
            BatchLoadRequest.Alloc(assetPaths, assetFrom, resident, timeout, onLoadFinishCallBack).Load(prio, channel);
        }

        /// <summary>
        /// 异步加载场景（不支持批量加载）
        /// </summary>
        /// <param name="sceneName">场景名</param>
        /// <param name="assetFrom">资源端</param>
        /// <param name="resident">是否常驻 目前不支持 - 默认不常驻</param>
        /// <param name="onLoadFinishCallBack">加载回调</param>
        public static void LoadSceneAsync(string sceneName, AssetFrom assetFrom, bool resident
            , Action<int> onLoadFinishCallBack)
        {
            // 目前资源系统暂不支持场景常驻
            resident = false; 
            SceneLoadRequest.Alloc(sceneName, assetFrom, resident, onLoadFinishCallBack).Load(Priority.SCENE_DATA, LoaderMgr.Channel.Scene);
        }

        #region sync loader

        /// <summary>
        /// 同步加载资源
        /// </summary>
        /// <param name="assetPath">资源路径</param>
        /// <param name="assetFrom">资源端</param>
        /// <param name="type">资源类型</param>
        /// <returns></returns>
        public static UnityEngine.Object LoadSync(string assetPath, AssetFrom assetFrom, Type type = null)
        {
            if (string.IsNullOrEmpty(assetPath)) return null;
            // 先从缓存中获取资源数据
            LoaderMgr.LoaderCaches.TryGetValue(assetPath, out UnityEngine.Object asset);
            LoaderMgr.AssetInfos.TryGetValue(assetPath, out AssetInfo info);
            // 如果存在缓存资源 且 缓存的端 不低于 资源的需求端 则返回缓存资源
            if (asset != null && info != null && (type == null || asset.GetType() == type) && info.Form >= assetFrom)
                return asset;
            // 当没有名相同的 或 缓存资源的端 小于 资源需求端 进行资源加载
            switch (assetFrom)
            {
                // ab包加载
                case AssetFrom.Bundle:
                    asset = ABundleLoader.LoadSync(assetPath, type);
                    break;
                // resource加载
                case AssetFrom.Resource:
                    asset = ResourcesLoader.LoadSync(assetPath, type);
                    break;
            }

            if (asset != null)
            {
                LoaderMgr.CreateAssetInfo(assetPath, assetFrom);
                LoaderMgr.AssetInfos[assetPath].reference++;
                LoaderMgr.LoaderCaches[assetPath] = asset;
                if (asset is GameObject)
                    LoaderMgr.PrefabHashWithPaths[asset.GetHashCode()] = assetPath;
            }

            return asset;
        }

        /// <summary>
        /// 同步加载资源当中的所有子对象
        /// </summary>
        /// <param name="assetPath">资源路径</param>
        /// <param name="assetFrom">资源端</param>
        /// <returns></returns>
        public static UnityEngine.Object[] LoadSyncAll(string assetPath, AssetFrom assetFrom)
        {
            switch (assetFrom)
            {
                case AssetFrom.Bundle:
                    return ABundleLoader.LoadSyncAll(assetPath);
                case AssetFrom.Resource:
                    return ResourcesLoader.LoadAll(assetPath);
            }

            return null;
        }

        /// <summary>
        /// 加载Shader
        /// </summary>
        /// <param name="shaderName"></param>
        public static Shader FindShader(string shaderName)
        {
            UnityEngine.Shader shader = ABundleLoader.LoadShader(shaderName);
            if (shader == null) shader = Shader.Find(shaderName);
            return shader;
        }

        /// <summary>
        /// 实例化预制体 已记录的预制体会同步加载并增加实例引用计数
        /// </summary>
        /// <param name="prefab"></param>
        /// <param name="parent">父类 默认不挂父类</param>
        /// <returns></returns>
        public static UnityEngine.Object InstanceSync(this UnityEngine.Object prefab, Transform parent = null)
        {
            int hashCode = prefab.GetHashCode();
            GameObject prefabIns;
            if (LoaderMgr.PrefabHashWithPaths.TryGetValue(hashCode, out var assetPath))
            {
                LoaderMgr.LoadSync(assetPath, AssetFrom.Bundle);
                LoaderMgr.AssetInfos[assetPath].insRefence++;
                prefabIns = UnityEngine.Object.Instantiate(prefab, parent) as GameObject;
                if (prefabIns != null)
                {
                    prefabIns.AddComponent<LoaderMgr.InstanceRefenceMonitor>();
                    InsWithPrefabHashs.Add(prefabIns.GetHashCode(), hashCode);
                }
            }
            else
            {
                prefabIns = UnityEngine.Object.Instantiate(prefab, parent) as GameObject;
                if (prefabIns != null)
                {
                    prefabIns.AddComponent<LoaderMgr.InstanceRefenceMonitor>();
                }
                #if KDEBUG
                Debug.LogError($"InstanceSync File - {assetPath} cant not find in prefabhashMap");
                #endif
            }

            return prefabIns;
        }

        /// <summary>
        /// 同步销毁构造预制体
        /// </summary>
        /// <param name="instanceObj">构造实例</param>
        /// <param name="delay">销毁延迟</param>
        public static void DestorySync(this UnityEngine.Object instanceObj, float delay = 0f)
        {
            UnityEngine.Object.Destroy(instanceObj, delay);
        }

        /// <summary>
        /// 检查资源是否存在
        /// </summary>
        /// <param name="assetPath"></param>
        /// <param name="from"></param>
        /// <returns></returns>
        public static bool AssetExists(string assetPath, AssetFrom from)
        {
            switch (from)
            {
                case AssetFrom.Bundle:
                    return ABundleLoader.AssetExists(assetPath);
                default:
                    return true;
            }
        }

        /// <summary>
        /// 减少资源的引用计数
        /// </summary>
        /// <param name="assetPath">资源路径</param>
        /// <returns></returns>
        public static void ReleaseAsset(string assetPath)
        {
            if (AssetInfos.TryGetValue(assetPath, out var af) && af.reference > 0)
                af.reference--;
            ABundleLoader.ReleaseAsset(assetPath);
#if KDEBUG
            if (!LoaderCaches.ContainsKey(assetPath))
                Debug.LogErrorFormat("LoaderMgr.ReleaseAsset: not found assetPath {0} in cache.", assetPath);
#endif
        }

        /// <summary>
        /// 检查资源是否存在
        /// </summary>
        /// <param name="assetPaths"></param>
        /// <param name="from"></param>
        /// <param name="missArray"></param>
        /// <returns></returns>
        public static bool AssetExists(string[] assetPaths, AssetFrom from, out string[] missArray)
        {
            switch (from)
            {
                case AssetFrom.Bundle:
                    return ABundleLoader.AssetExists(assetPaths, out missArray);
                default:
                    missArray = null;
                    return true;
            }
        }
        #endregion

        #region LoaderAPI
        // 清空资源缓存
        public static void ClearCache(ClearFlag clearFlag = ClearFlag.All)
        {
            if ((clearFlag & ClearFlag.UnuseAssets) != 0)
            {
                LoaderCaches.Clear();

                ClearFlag flag = clearFlag & ~ClearFlag.UnuseAssets;
                if (flag == ClearFlag.GC) GC.Collect();
            }

            ABundleLoader.ClearBundleCache();
        }

        /// <summary>
        /// 清理等待队列的资源
        /// </summary>
        /// <param name="excluded">该优先级不清理</param>
        /// <param name="channel"></param>
        public static void ClearLoadingQueue(bool[] excluded, Channel channel = Channel.Generic)
        {
            var channelInt = (int)channel;
            for (int i = 0; i < (int)Priority.PRIORITY_COUNT; i++)
            {
                if (WaitingQueue[i, channelInt] == null) continue;
                if (!excluded[i])
                {
                    LinkedListNode<LoadRequest> node = WaitingQueue[i, channelInt];
                    while (node != null)
                    {
                        var str = node.Value.GetType().ToString();
                        if (node.Value is AssetLoadRequest assetLoadRequest) str = assetLoadRequest.AssetPath;
                        else if (node.Value is SceneLoadRequest sceneLoadRequest) str = sceneLoadRequest.SceneName;
                        else if (node.Value is BatchLoadRequest batchLoadRequest) str = string.Join("_", batchLoadRequest.AssetPaths);
#if KDEBUG
                        Debug.LogWarningFormat("LoaderMgr: cancel loading request [priority:{0}, channel:{1}, path:{2}]", i, channel, str);
#endif
                        var next = node.Next;
                        node.Value.Cancel();
                        node = next;
                    }

                    WaitingQueue[i, channelInt] = null;
                }
            }
        }

        /// <summary>
        /// 预热资源 把资源所在的ab包加载进缓存
        /// </summary>
        public static void StartPrewarm(List<string> prewarms)
        {
            foreach (var item in prewarms)
            {
                ABundleLoader.Prewarm(item, delegate (int code)
                {
                    if (code != 0) Debug.LogErrorFormat("LoaderMgr.Prewarm, bundle stay in cache error code:{0}", code);
                });
            }
        }

        /// <summary>
        /// 加载Shader预热
        /// </summary>
        /// <param name="finishCallback">完成的回调</param>
        public static void PreloadShaderBundle(Action<int> finishCallback)
        {
            // Shaders loaded from Resources come through Shader.Find (FindShader): no bundle to preload.
            if (LoadingSetting.Instance.GetLoadShader == AssetFrom.Resource)
            {
                finishCallback?.Invoke(0);
                return;
            }
            ABundleLoader.PreloadShaderBundle(finishCallback);
        }

        /// <summary>
        /// 设置特定通道同时允许的加载数量
        /// </summary>
        /// <param name="limit"></param>
        /// <param name="channel"></param>
        public static void SetParallelLimit(int limit, Channel channel = Channel.Generic)
        {
            for (int i = 0; i < (int)Priority.PRIORITY_COUNT; i++)
            {
                ParallelLimit[i * (int)Channel.channelCount + (int)channel] = limit;
            }
        }

        /// <summary>
        /// 输出加载等待队列
        /// </summary>
        public static void LoadWaitingCountLog()
        {
#if KDEBUG
            for (int i = 0; i < 3; i++)
            {
                LinkedListNode<LoadRequest> num = WaitingQueue[i, (int)Channel.Data];
                for (; num != null; num = num.Next)
                {
                    string str = (num.Value.GetType() == typeof(AssetLoadRequest))
                        ? ((AssetLoadRequest)num.Value).AssetPath
                        : ((BatchLoadRequest)num.Value).AssetPaths[0];
                    Debug.LogFormat("LoaderMgr waiting [priority:{0}, path:{1}]", i, str);
                }
            }
#endif
        }

        /// <summary>
        /// 输出特定类型资源的数量和引用
        /// </summary>
        /// <param name="type">0 prefab 1 texture 2 material 3 shader 4 mesh</param>
        /// <returns></returns>
        public static string PrintAssetRefCount(int type)
        {
            return null;
        }

        #endregion

        public static void Init(Action<int> callback)
        {
            GameObject loaderObj = new GameObject("LoaderMgr.MonoBehaviour");
            loaderObj.AddComponent(typeof(LoaderMgrMono));
            UnityEngine.Object.DontDestroyOnLoad(loaderObj);
            GameObject unloaderObj = new GameObject("ResUnloader.MonoBehaviour");
            unloaderObj.AddComponent(typeof(RUMono));
            UnityEngine.Object.DontDestroyOnLoad(unloaderObj);
            GameObject holderObj = new GameObject("NoDestroyObjectHolder.MonoBehaviour");
            holderObj.AddComponent(typeof(NoDestroyObjectHolderMono));
            holderObj.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(holderObj);

            Application.backgroundLoadingPriority = ThreadPriority.High;

            MinigameOnlineAssetMgr.LoadTextAssetFileByPath("CommonData/bag_ranged_clear.txt",
                delegate (MinigameOnlineAssetMgr.MinigameForestallReq req)
                {
                    TextAsset text = req.text;
                    if (text != null) MinigameOnlineAssetMgr.PreHandleZipTextAsset(text.bytes);
                    LoaderMgr.ABundleLoader.ABundleHolder.ClearCache();
                    callback?.Invoke(text == null || string.IsNullOrEmpty(text.text) ? -1 : 0);
                });
        }

        internal static class ABundleLoader
        {
            /// <summary>
            /// 查找bundle包 缓存 key - 资源名 value - ab包名
            /// </summary>
            private static Dictionary<string, string> _asset2bundle = new Dictionary<string, string>();

            /// <summary>
            /// ab包名和哈希名
            /// </summary>
            private static Dictionary<string, string> _aBName2HashName = new Dictionary<string, string>();

            /// <summary>
            /// 初始化失败次数
            /// </summary>
            private static int _retryTimes;

            /// <summary>
            /// 初始化完成回调
            /// </summary>
            private static Action _initCallback;

            /// <summary>
            /// shader名和shader包内资源名
            /// </summary>
            private static Dictionary<string, string> ShaderMap
            {
                get;
                set;
            }

            /// <summary>
            /// 来自ShaderBundle 的shader包
            /// </summary>
            private static UnityEngine.AssetBundle ShaderBundle
            {
                get;
                set;
            }

            /// <summary>
            /// 是否允许从ab包加载资源（资源清单初始化完成）
            /// </summary>
            /// <value></value>
            public static bool AsyncAssetFromBundle
            {
                private get;
                set;
            }

            /// <summary>
            /// ab包依赖包管理
            /// </summary>
            internal static AssetBundleManifest Mainfest
            {
                get;
                private set;
            }

            /// <summary>
            /// 异步加载ab资源
            /// </summary>
            /// <param name="assetPath">资源路径</param>
            /// <param name="type">资源类型</param>
            /// <param name="resident">是否常驻</param>
            /// <param name="onLoadFinishCallBack">资源完成的回调</param>
            public static void LoadAsync(string assetPath, Type type, bool resident
                , Action<int, UnityEngine.Object> onLoadFinishCallBack)
            {
#if DEBUG
                if (ABundleLoader.AsyncAssetFromBundle == false)
                {
                    Debug.LogError("exception assets ladding, 禁止从bundle加载，use resource" + assetPath);
                    onLoadFinishCallBack?.Invoke(-1, null);
                    return;
                }
#endif
                string assetName = Path.GetFileNameWithoutExtension(assetPath);
                string bundlePath;
                if (!GetAssetInBundle(assetPath, out bundlePath)) { onLoadFinishCallBack?.Invoke(-1, null); return; }
                MinigameOnlineAssetMgr.MonoBehaviourInstance.StartCoroutine(LoadAssetByCoroutine(bundlePath
                    , assetName, type, resident, onLoadFinishCallBack));
            }

            /// <summary>
            /// 异步批量加载资源
            /// </summary>
            /// <param name="assetPaths">资源路径组</param>
            /// <param name="resident">是否常驻</param>
            /// <param name="onLoadFinishCallBack">完成回调</param>
            public static void LoadAsync(string[] assetPaths, bool resident, Action<int, UnityEngine.Object[]> onLoadFinishCallBack)
            {
                GetAssetInBundle(assetPaths, out _, out var array);
                if (array.Count > 0)
                    Debug.LogErrorFormat("====miss==={0}", string.Join("\r\n", array));

                UnityEngine.Object[] arr = new UnityEngine.Object[assetPaths.Length];
                // 按ab包分组 记录资源在结果中的位置
                Dictionary<string, List<int>> bundleIndices = new Dictionary<string, List<int>>();
                for (int i = 0; i < assetPaths.Length; i++)
                {
                    if (!GetAssetInBundle(assetPaths[i], out string itemBundlePath)) continue;
                    if (!bundleIndices.TryGetValue(itemBundlePath, out var indexList))
                    {
                        indexList = new List<int>();
                        bundleIndices.Add(itemBundlePath, indexList);
                    }
                    indexList.Add(i);
                }

                int count = bundleIndices.Count;
                bool hasError = false;
                if (count == 0)
                {
                    onLoadFinishCallBack?.Invoke(-1, arr);
                    return;
                }

                foreach (KeyValuePair<string, List<int>> pair in bundleIndices)
                {
                    string bundlePathItem = pair.Key;
                    List<int> indices = pair.Value;
                    string[] assetNames = new string[indices.Count];
                    for (int i = 0; i < indices.Count; i++)
                        assetNames[i] = Path.GetFileNameWithoutExtension(assetPaths[indices[i]]);

                    MinigameOnlineAssetMgr.MonoBehaviourInstance.StartCoroutine(LoadAssetByCoroutine(bundlePathItem
                                , assetNames, resident, delegate (int code, UnityEngine.Object[] assets)
                                {
                                    if (code == 0)
                                    {
                                        for (int i = 0; i < assets.Length; i++)
                                        {
                                            if (assets[i] == null)
                                            {
                                                Debug.LogErrorFormat("EMPTY ASSET {0} BUNDLE {1}", assetNames[i], bundlePathItem);
                                                continue;
                                            }

                                            arr[indices[i]] = assets[i];
                                        }
                                    }
                                    else
                                        hasError = true;
                                    if (--count == 0)
                                        onLoadFinishCallBack?.Invoke(hasError ? -1 : 0, arr);
                                }));
                }
            }

            /// <summary>
            /// 异步加载场景资源
            /// </summary>
            /// <param name="sceneName">场景资源名（资源名称）</param>
            /// <param name="resident">是否常驻</param>
            /// <param name="onLoadFinishCallBack">加载完成回调</param>
            public static void LoadSceneAsync(string sceneName, bool resident, Action<int> onLoadFinishCallBack)
            {
                if (!GetAssetInBundle(sceneName, out var bundlePath)) { onLoadFinishCallBack?.Invoke(-1); return; }
                MinigameOnlineAssetMgr.MonoBehaviourInstance.StartCoroutine(LoadSceneByCoroutine(bundlePath
                    , sceneName, resident, onLoadFinishCallBack));
            }

            /// <summary>
            /// 同步加载ab资源
            /// </summary>
            /// <param name="assetPath">资源路径</param>
            /// <param name="type">资源类型</param>
            /// <returns></returns>
            public static UnityEngine.Object LoadSync(string assetPath, Type type)
            {
                // 获取资源名
                string assetName = Path.GetFileNameWithoutExtension(assetPath);
                // 获取ab包
                if (!GetAssetInBundle(assetPath, out string bundlePath)) return null;

                // 获取资源包 ab包
                var content = ABundleHolder.GetBundle(bundlePath, false, false);
                if (content.Bundle == null) return null;
                UnityEngine.Object asset = content.Bundle.LoadAsset(assetName, type ?? typeof(UnityEngine.Object));
#if KDEBUG
                if (!asset)
                    Debug.LogError(content.BundlePath + " -- " + assetName);
#endif
                return asset;
            }

            /// <summary>
            /// 同步加载资源包里的全部子资源
            /// </summary>
            /// <param name="assetPath">资源路径</param>
            /// <returns></returns>
            public static UnityEngine.Object[] LoadSyncAll(string assetPath)
            {
                // 获取ab包
                if (!GetAssetInBundle(assetPath, out string bundlePath)) return null;
                var content = ABundleHolder.GetBundle(bundlePath, false, false);
                if (content.Bundle == null) return null;
                UnityEngine.Object[] assets = content.Bundle.LoadAllAssets();
                return assets;
            }

            /// <summary>
            /// 预热
            /// </summary>
            /// <param name="assetPath">资源路径</param>
            /// <param name="onLoadFinishCallBack">加载回调</param>
            public static void Prewarm(string assetPath, Action<int> onLoadFinishCallBack)
            {
                if (!GetAssetInBundle(assetPath, out string bundlePath)) return;
                MinigameOnlineAssetMgr.MonoBehaviourInstance.StartCoroutine(PrewarmAssetByCoroutine(bundlePath, onLoadFinishCallBack));
            }

            /// <summary>
            /// 资源是否存在
            /// </summary>
            /// <param name="assetPath">资源路径</param>
            /// <returns></returns>
            public static bool AssetExists(string assetPath)
            {
                return GetAssetInBundle(assetPath, out string _);
            }

            /// <summary>
            /// 资源是否存在
            /// </summary>
            /// <param name="assetPaths">资源路径组</param>
            /// <param name="missAssets">未命中的资源路径组</param>
            /// <returns></returns>
            public static bool AssetExists(string[] assetPaths, out string[] missAssets)
            {
                GetAssetInBundle(assetPaths, out _, out var missBundleAssets);
                missAssets = missBundleAssets.ToArray();
                return missAssets.Length == 0;
            }

            /// <summary>
            /// 资源是否在ab包中
            /// </summary>
            /// <param name="relAssetPath">资源相对路径</param>
            /// <param name="bundlePath">ab包路径</param>
            /// <returns></returns>
            public static bool GetAssetInBundle(string relAssetPath, out string bundlePath)
            {
                string assetName = Path.GetFileNameWithoutExtension(relAssetPath).ToLower();
#if KDEBUG
                if (string.IsNullOrEmpty(assetName)) Debug.LogError("cant find asset name " + relAssetPath);
#endif
                // 查找资源所在的ab包
                if (!_asset2bundle.TryGetValue(assetName, out bundlePath))
                {
#if KDEBUG
                    Debug.LogWarningFormat("=======miss {0} =======", assetName);
#endif
                    return false;
                }
                // ab包是否存在
                if (!_aBName2HashName.ContainsKey(bundlePath)) return false;
                return true;
            }

            #region ShaderBundle Load
            /// <summary>
            /// 通过shaderName 加载shader
            /// </summary>
            /// <param name="shaderName"></param>
            /// <returns></returns>
            public static Shader LoadShader(string shaderName)
            {
                Shader shader = null;
                if (ShaderMap == null || ShaderMap.TryGetValue(shaderName, out string assetName) == false)
                    return shader;
                if (ShaderBundle != null)
                    shader = ShaderBundle.LoadAsset<Shader>(assetName);
                return shader;
            }
            /// <summary>
            /// 释放shader
            /// </summary>
            public static void ClearBundleCache()
            {
                Resources.UnloadUnusedAssets();
                if (LoaderMgr.ABundleLoader.ShaderBundle != null)
                {
                    LoaderMgr.ABundleLoader.ShaderBundle.Unload(false);
                    LoaderMgr.ABundleLoader.ShaderBundle = null;
                }
            }
            public static void PreloadShaderBundle(Action<int> finishCallback)
            {
                if (ShaderBundle == null)
                {
                    MinigameOnlineAssetMgr.MonoBehaviourInstance.StartCoroutine(LoadShaderBundleByCoroutine(finishCallback));
                }
                else
                {
                    finishCallback?.Invoke(0);
                }
            }
            private static IEnumerator LoadShaderBundleByCoroutine(Action<int> finish)
            {
                string shaderbundlePath;
                LocalCode code = GlobalConfig.instance.TryPathToGlobalPath(FileConst.eAccessType.e_readonly, FileConst.u3d_type_follow_folder + FileConst.shader_ab_name, out shaderbundlePath);
                if (code != LocalCode.SUCCESS)
                {
                    finish?.Invoke((int)code);
                    yield break;
                }
                ABundleHolder.ABundleCache content = ABundleHolder.GetBundle(shaderbundlePath, false);
                yield return content;
                if (content.Failed || content.Bundle == null)
                {
                    finish?.Invoke((int)content.Code);
                    yield break;
                }
                ShaderBundle = content.Bundle;
                if (ShaderMap == null)
                    ShaderMap = new Dictionary<string, string>();
                foreach (string assetName in ShaderBundle.GetAllAssetNames())
                {
                    Shader shader = ShaderBundle.LoadAsset<Shader>(assetName);
                    if (shader != null)
                        ShaderMap[shader.name] = assetName;
                }
                finish?.Invoke(0);
            }
            internal static void ReleaseAsset(string assetPath)
            {
                // A bundle loaded for a non-resident asset is released when its load finishes; the
                // asset keeps its lookup entry so it can be loaded again.
            }
            internal static void ClearInit()
            {
                ABundleLoader.ShaderMap = null;
                ABundleLoader.ShaderBundle = null;
                ABundleLoader.AsyncAssetFromBundle = false;
                ABundleLoader.Mainfest = null;
            }

            /// <summary>
            /// 尝试初始化
            /// </summary>
            /// <param name="onFinish">初始化完成</param>
            public static void TryInit(Action onFinish)
            {
                if (ABundleLoader.AsyncAssetFromBundle)
                {
                    DoInit();
                    onFinish?.Invoke();
                }
                else
                {
                    if (ABundleLoader._asset2bundle == null)
                        ABundleLoader._asset2bundle = new Dictionary<string, string>();
                    if (ABundleLoader._aBName2HashName == null)
                        ABundleLoader._aBName2HashName = new Dictionary<string, string>();
                    ABundleLoader._initCallback = onFinish;
                    MinigameOnlineAssetMgr.MonoBehaviourInstance.StartCoroutine(LoadAssetData(delegate (LocalCode localCode)
                    {
                        ABundleLoader.AsyncAssetFromBundle = false;
                        if (localCode != LocalCode.SUCCESS)
                        {
                            ABundleLoader._retryTimes++;
                            Debug.LogError("Get manifest from online failed");
                            ReportInstance.ReportWarning("R02", string.Format("ManifestAsset check fail,errorCode:{0}", localCode));
                            return;
                        }
                        ReportInstance.ReportWarning("R02", string.Format("ManifestAsset check success:{0}", ABundleLoader.Mainfest != null));
                        ABundleLoader.AsyncAssetFromBundle = true;
                        DoInit();
                        ABundleLoader._initCallback = null;
                        onFinish?.Invoke();
                    }));
                }
            }
            /// <summary>
            /// 初始化
            /// </summary>
            private static void DoInit()
            {
                if (ABundleLoader.ShaderMap == null)
                    ABundleLoader.ShaderMap = new Dictionary<string, string>();
            }

            /// <summary>
            /// 加载资源清单协程
            /// </summary>
            /// <param name="cb"></param>
            /// <returns></returns>
            private static IEnumerator LoadAssetData(Action<LocalCode> cb)
            {
                UnityEngine.AssetBundle bundle;

                MinigameOnlineAssetMgr.MinigameForestallReq req =
                    MinigameOnlineAssetMgr.MinigameForestallRequestCreateAndBegin(FileConst.ConfigBundleFilePath
                        , out bundle, delegate (LocalCode code, UnityEngine.AssetBundle bd)
                        { }, false);
                yield return req;
                yield return new WaitForEndOfFrame();

                if ((LocalCode)req.code != LocalCode.SUCCESS)
                {
                    cb?.Invoke((LocalCode)req.code);
                    yield break;
                }

                if (req.abundle == null || req.abundle.Bundle == null)
                {
                    cb?.Invoke(LocalCode.FAILED);
                    yield break;
                }
                {
                    AssetBundleManifest manifest = req.abundle.Bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
                    ABundleLoader.Mainfest = manifest;
                    req.abundle.Release();
                    ReportInstance.ReportWarning("R02", string.Format("load abundle finish:{0}", manifest));
                }
                if (ABundleLoader.Mainfest == null)
                {
                    ReportInstance.ReportHaoSource(false, "R02", -4);
                }
                else
                {
                    foreach (string assetBundleName in ABundleLoader.Mainfest.GetAllAssetBundles())
                    {
                        // 如果是非独立包则跳过
                        if (!MinigameOnlinePatchDependManager.IsAssetBundleExist(assetBundleName)) continue;
                        string assetName = Path.GetFileNameWithoutExtension(assetBundleName).ToLower();
                        ABundleLoader._asset2bundle[assetName] = assetBundleName;
                        ABundleLoader._aBName2HashName[assetBundleName] = ABundleLoader.Mainfest.GetAssetBundleHash(assetBundleName).ToString();
                    }
                }

                cb?.Invoke(LocalCode.SUCCESS);
            }

            /// <summary>
            /// 资源名处理
            /// </summary>
            /// <param name="assetPath"></param>
            /// <returns></returns>
            private static string ProcessAssetName(string assetPath)
            {
                string assetName = Path.GetFileNameWithoutExtension(assetPath).ToLower() + GlobalConfig.GetSuggestUnityResourceSuffix(assetPath);
                return assetName;
            }

            /// <summary>
            /// 资源是否在ab包中
            /// </summary>
            /// <param name="relAssetPaths">资源路径组</param>
            /// <param name="bundlePaths">命中的ab包</param>
            /// <param name="missBundleAssets">不存在资源组</param>
            private static void GetAssetInBundle(string[] relAssetPaths, out HashSet<string> bundlePaths, out HashSet<string> missBundleAssets)
            {
                bundlePaths = new HashSet<string>();
                missBundleAssets = new HashSet<string>();

                int i = 0;
                int len = relAssetPaths.Length;
                while (i < len)
                {
                    string relAssetPath = relAssetPaths[i];
                    string assetName = Path.GetFileNameWithoutExtension(relAssetPath).ToLower();
                    if (!_asset2bundle.TryGetValue(assetName, out var bundlePath))
                    {
                        missBundleAssets.Add(relAssetPath);
                        break;
                    }

                    if (!_aBName2HashName.ContainsKey(bundlePath))
                    {
                        missBundleAssets.Add(relAssetPath);
                        break;
                    }

                    bundlePaths.Add(bundlePath);
                    i++;
                }
            }
            #endregion
            private static IEnumerator PrewarmAssetByCoroutine(string bundlePath, Action<int> onLoadFinishCallBack)
            {
                ABundleHolder.ABundleCache content = ABundleHolder.GetBundle(bundlePath, false, true);
                yield return content;
                onLoadFinishCallBack?.Invoke((int)content.Code);
            }

            private static IEnumerator LoadAssetByCoroutine(string bundlePath, string assetName, Type type
            , bool needUnload, Action<int, UnityEngine.Object> onLoadFinishCallBack)
            {
                ABundleHolder.ABundleCache content = ABundleHolder.GetBundle(bundlePath, false);
                yield return content;
                if (content.Failed)
                {
                    int failCode = (int)content.Code;
                    content.Release();
                    onLoadFinishCallBack?.Invoke(failCode, null);
                    yield break;
                }
                if (content.Deps != null)
                {
                    for (int i = 0; i < content.Deps.Length;)
                    {
                        yield return content.Deps[i];
                        if (content.Deps[i].Failed)
                        {
                            onLoadFinishCallBack?.Invoke((int)content.Deps[i].Code, null);
                            yield break;
                        }

                        i++;
                    }
                }

                UnityEngine.Object asset;
                // 优先取动画资源
                if (content.Bundle.Contains(assetName + ".anim"))
                {
                    asset = content.Bundle.LoadAsset(assetName + ".anim");
                }
                else
                {
                    AssetBundleRequest card = content.Bundle.LoadAssetAsync(assetName, type ?? typeof(UnityEngine.Object));
                    yield return card;
                    asset = card.asset;
                }

                if (needUnload)
                    ABundleHolder.InsertBundle(bundlePath, false);
                else
                    content.Release();

                onLoadFinishCallBack?.Invoke(0, asset);
            }

            private static IEnumerator LoadAssetByCoroutine(string bundlePath, string[] assetNames, bool needUnload
            , Action<int, UnityEngine.Object[]> onLoadFinishCallBack)
            {
                ABundleHolder.ABundleCache content = ABundleHolder.GetBundle(bundlePath, false);
                yield return content;
                if (content.Failed)
                {
                    int failCode = (int)content.Code;
                    content.Release();
                    onLoadFinishCallBack?.Invoke(failCode, null);
                    yield break;
                }
                if (content.Deps != null)
                {
                    for (int i = 0; i < content.Deps.Length;)
                    {
                        yield return content.Deps[i];
                        if (content.Deps[i].Failed)
                        {
                            onLoadFinishCallBack?.Invoke((int)content.Deps[i].Code, null);
                            yield break;
                        }
                        i++;
                    }
                }

                int pos = 0;
                int count = assetNames.Length;
                UnityEngine.Object[] assets = new UnityEngine.Object[count];
                while (pos < count)
                {
                    AssetBundleRequest card = content.Bundle.LoadAssetAsync(assetNames[pos]);
                    yield return card;
                    assets[pos] = card.asset;
                    pos++;
                }

                if (needUnload)
                    ABundleHolder.InsertBundle(bundlePath, false);
                else
                    content.Release();
                onLoadFinishCallBack?.Invoke(0, assets);
            }
            private static IEnumerator LoadSceneByCoroutine(string bundlePath, string sceneName, bool needUnload
            , Action<int> onLoadFinishCallBack)
            {
                // 此code是加载ab包的code 非加载场景的code
                ABundleHolder.ABundleCache content = ABundleHolder.GetBundle(bundlePath, false);
                yield return content;
                if (content.Failed)
                {
                    int failCode = (int)content.Code;
                    content.Release();
                    onLoadFinishCallBack?.Invoke(failCode);
                    yield break;
                }
                if (content.Deps != null)
                {
                    for (int i = 0; i < content.Deps.Length;)
                    {
                        yield return content.Deps[i];
                        if (content.Deps[i].Failed)
                        {
                            onLoadFinishCallBack?.Invoke((int)content.Deps[i].Code);
                            yield break;
                        }
                        i++;
                    }
                }

                AsyncOperation card = SceneManager.LoadSceneAsync(sceneName);
                while (!card.isDone)
                {
                    yield return null;
                }

                if (needUnload)
                    ABundleHolder.InsertBundle(bundlePath, false);
                else
                    content.Release();
                onLoadFinishCallBack?.Invoke(0);
            }

            /// <summary>
            /// ab包加载器
            /// </summary>
            public static class ABundleHolder
            {
                /// <summary>
                /// ab包资源内部字典
                /// </summary>
                private static readonly Dictionary<string, ABundleCache> bundleCaches = new Dictionary<string, ABundleCache>();

                /// <summary>
                /// 获取缓存的bundle
                /// </summary>
                /// <param name="bundlePath">bundle包名</param>
                /// <param name="dontCache">缓存管理</param>
                /// <param name="obtain">是否增加引用计数</param>
                /// <returns></returns>
                public static ABundleCache GetBundle(string bundlePath, bool dontCache, bool obtain = true)
                {
                    bundlePath = bundlePath.ToStdPath();
                    if (!bundleCaches.TryGetValue(bundlePath, out var ac))
                    {
                        ac = ABundleCache.Alloc(bundlePath, dontCache);
                        // 不缓存的包不放入缓存表
                        if (ac.DontCache == false)
                            bundleCaches.Add(bundlePath, ac);
                    }
                    // 增加引用计数 
                    if (obtain)
                        ac.Obtain();
                    return ac;
                }

                /// <summary>
                /// 插入或更新缓存的bundle包
                /// </summary>
                /// <param name="bundlePath">包名</param>
                /// <param name="dontCache">缓存管理</param>
                /// <param name="bundle">加载出来的ab包</param>
                /// <returns></returns>
                public static ABundleCache InsertBundle(string bundlePath, bool dontCache, UnityEngine.AssetBundle bundle = null)
                {
                    bundlePath = bundlePath.ToStdPath();
                    if (!bundleCaches.TryGetValue(bundlePath, out var ac))
                    {
                        ac = ABundleCache.Alloc(bundlePath, dontCache, bundle);
                        if (ac.DontCache == false)
                            bundleCaches.Add(bundlePath, ac);
                    }

                    ac.Obtain();
                    return ac;
                }

                /// <summary>
                /// 清空缓存
                /// </summary>
                public static void ClearCache()
                {
                    var removeList = new List<string>();
                    foreach (KeyValuePair<string, ABundleCache> keyValuePair in bundleCaches)
                    {
                        if (keyValuePair.Value.RefCount == 0U)
                        {
                            removeList.Add(keyValuePair.Key);
                            keyValuePair.Value.Free();
                        }
                    }
#if KDEBUG
                    Debug.LogWarningFormat("abundle ClearCache   {0}  {1}", bundleCaches.Count, removeList.Count);
                    foreach (KeyValuePair<string, ABundleCache> keyValuePair in bundleCaches)
                    {
                        Debug.LogWarning("abundle ClearCache __ " + keyValuePair.Key);
                    }
#endif
                    for (int i = 0; i < removeList.Count; i++)
                    {
                        bundleCaches.Remove(removeList[i]);
                    }

                    Resources.UnloadUnusedAssets();
                }

                internal static Dictionary<string, ABundleCache> Caches
                {
                    get
                    {
                        return bundleCaches;
                    }
                }

                /// <summary>
                /// ab包加载器缓存
                /// </summary>
                public class ABundleCache : CustomYieldInstruction
                {
                    private static readonly List<ABundleCache> _pool = new List<ABundleCache>();

                    /// <summary>
                    /// ab包名
                    /// </summary>
                    public string BundlePath
                    {
                        get;
                        private set;
                    }

                    /// <summary>
                    /// 资源加载成功状态
                    /// </summary>
                    public bool Loaded
                    {
                        get;
                        private set;
                    }

                    /// <summary>
                    /// 资源加载失败状态
                    /// </summary>
                    public bool Failed
                    {
                        get;
                        private set;
                    }

                    /// <summary>
                    /// 资源加载执行状态
                    /// </summary>
                    public LocalCode Code
                    {
                        get;
                        private set;
                    }

                    /// <summary>
                    /// 引用计数
                    /// </summary>
                    /// <value></value>
                    public uint RefCount
                    {
                        get;
                        private set;
                    }

                    /// <summary>
                    /// bundle包缓存管理
                    /// </summary>
                    /// <value></value>
                    public bool DontCache
                    {
                        get;
                        internal set;
                    }

                    /// <summary>
                    /// ab包依赖
                    /// </summary>
                    public ABundleCache[] Deps
                    {
                        get;
                        private set;
                    }

                    /// <summary>
                    /// 协程过程表现
                    /// </summary>
                    public override bool keepWaiting
                    {
                        get
                        {
                            return !this.Loaded && !this.Failed;
                        }
                    }

                    /// <summary>
                    /// ab包
                    /// </summary>
                    public UnityEngine.AssetBundle Bundle
                    {
                        get;
                        private set;
                    }

                    private ABundleCache()
                    {
                    }

                    /// <summary>
                    /// 协程加载缓存
                    /// </summary>
                    /// <returns></returns>
                    private IEnumerator LoadByCoroutine()
                    {
                        if (string.IsNullOrEmpty(this.BundlePath))
                        {
                            this.Code = LocalCode.FAILED;
                            this.Failed = true;
                            Debug.LogError("[LoaderMgr] bundle path is empty");
                            yield break;
                        }

                        if (!_aBName2HashName.ContainsKey(this.BundlePath))
                        {
                            this.Code = MinigameOnlineAssetMgr.LocalFileFullPath(BundlePath, out string fullPath);
                            if (this.Code != LocalCode.SUCCESS || File.Exists(fullPath) == false)
                            {
                                this.Code = MinigameOnlineAssetMgr.PersistentDataFileFullPath(FileConst.eAccessType.e_readonly, BundlePath, out fullPath);
                                if (this.Code != LocalCode.SUCCESS || File.Exists(fullPath) == false)
                                {
                                    if (this.Code == LocalCode.SUCCESS)
                                        this.Code = LocalCode.PATH_NOT_FOUND;
                                    this.Failed = true;
                                    Debug.LogWarning($"[LoaderMgr.bundle] cant not find abundle at local \r\n path:{this.BundlePath}");
                                    yield break;
                                }
                            }
                        }

                        string[] dependencies = Mainfest != null ? Mainfest.GetAllDependencies(this.BundlePath) : null;
                        if (dependencies != null && dependencies.Length > 0)
                        {
                            Deps = new ABundleCache[dependencies.Length];
                            for (int i = 0; i < dependencies.Length; i++)
                            {
                                Deps[i] = ABundleHolder.GetBundle(dependencies[i], false);
                            }
                        }
                        else
                        {
                            Deps = null;
                        }

                        MinigameOnlineAssetMgr.MinigameForestallReq req = MinigameOnlineAssetMgr.MinigameForestallRequestCreateAndBegin(BundlePath
                            , out UnityEngine.AssetBundle bundle, delegate (LocalCode code, UnityEngine.AssetBundle bd)
                            { }, this.DontCache);
                        yield return req;

                        if (req.abundle != null)
                        {
                            this.Bundle = req.abundle.Bundle;
                            this.Loaded = req.abundle.Loaded;
                            this.Failed = req.abundle.Failed;
                            this.Code = req.abundle.Code;
                        }
                        else
                        {
                            this.Failed = false;
                            if ((LocalCode)req.code == LocalCode.SUCCESS)
                            {
                                this.Loaded = true;
                                this.Failed = false;
                                this.Bundle = bundle;
                                this.Code = LocalCode.SUCCESS;
                            }
                            else
                            {
                                Debug.LogError($"load bundle  error :{req.code} {req.url}");
                                this.Code = (LocalCode)req.code;
                                this.Failed = true;
                            }
                        }
                    }

                    /// <summary>
                    /// 引用管理
                    /// </summary>
                    public void Obtain()
                    {
                        this.RefCount++;
                    }

                    /// <summary>
                    /// 引用释放
                    /// </summary>
                    /// <returns></returns>
                    public void Release()
                    {
                        if (this.RefCount == 0U)
                        {
                        #if KDEBUG
                            Debug.LogErrorFormat("LoaderMgr.ABundleCache: ref count of request is already:{0}. {1}", this.RefCount, this.BundlePath);
                        #endif
                            return;
                        }

                        if (--this.RefCount != 0U) return;

                        if (this.Deps != null)
                        {
                            ABundleCache[] array = this.Deps;
                            for (int i = 0; i < array.Length; i++)
                                array[i].Release();
                            this.Deps = null;
                        }

                        if (this.BundlePath != null && bundleCaches.TryGetValue(this.BundlePath, out var cached) && cached == this)
                            bundleCaches.Remove(this.BundlePath);

                        this.Free();
                    }

                    internal void Free()
                    {
                        if (this.Bundle != null)
                        {
                            this.Bundle.Unload(false);
                        }
                        this.BundlePath = null;
                        this.Bundle = null;
                        this.Loaded = false;
                        this.Failed = false;
                        this.Code = LocalCode.SUCCESS;
                        this.DontCache = false;
                        this.RefCount = 0U;
                        if (this.Deps != null)
                        {
                            ABundleCache[] array = this.Deps;
                            for (int i = 0; i < array.Length; i++)
                                array[i].Release();
                            this.Deps = null;
                        }
#if KDEBUG
                        Debug.LogWarning("abundle ClearCache  " + this.BundlePath);
#endif
                        _pool.Add(this);
                    }

                    public static ABundleCache Alloc(string bundlePath, bool dontCache, UnityEngine.AssetBundle bundle = null)
                    {
                        // 从对象池中获取ABundleCache
                        ABundleCache result;
                        if (ABundleCache._pool.Count > 0)
                        {
                            result = ABundleCache._pool[ABundleCache._pool.Count - 1];
                            ABundleCache._pool.RemoveAt(ABundleCache._pool.Count - 1);
                        }
                        else
                        {
                            result = new ABundleCache();
                        }

                        result.BundlePath = bundlePath;
                        result.DontCache = dontCache;
                        if (bundle != null)
                        {
                            result.Bundle = bundle;
                            result.Loaded = true;
                            result.Code = LocalCode.SUCCESS;
                        }
                        else
                        {
                            MinigameOnlineAssetMgr.MonoBehaviourInstance.StartCoroutine(result.LoadByCoroutine());
                        }
                        return result;
                    }
                }
            }
        }

        private class AssetInfo
        {
            public readonly Peldatia.Base.AssetFrom Form;
            public readonly string assetPath;
            public ulong reference;
            public ulong insRefence;

            public AssetInfo(string assetPath, Peldatia.Base.AssetFrom form)
            {
                this.assetPath = assetPath;
                this.Form = form;
                reference = 0uL;
                insRefence = 0uL;
            }
        }

        private class AssetLoadRequest : LoaderMgr.LoadRequest
        {
            private static readonly List<LoaderMgr.AssetLoadRequest> _cachePool = new List<LoaderMgr.AssetLoadRequest>();

            private LoaderMgr.Priority Priority
            {
                get;
                set;
            }

            private LoaderMgr.Channel Channel
            {
                get;
                set;
            }

            private System.Type Type
            {
                get;
                set;
            }

            public string AssetPath
            {
                get;
                private set;
            }

            private Peldatia.Base.AssetFrom AssetFrom
            {
                get;
                set;
            }

            private Action<int, UnityEngine.Object> OnLoadFinishCallback
            {
                get;
                set;
            }

            public override void Cancel()
            {
                base.Cancel();
                this.OnFinish((int)LocalCode.CANCELED, null);
            }

            private void OnFinish(int code, UnityEngine.Object asset)
            {
                if (asset == null && code == 0)
                    Debug.LogError("load ok but assert null:" + this.AssetPath); 
                Action<int, UnityEngine.Object> onLoadFinishCallback = this.OnLoadFinishCallback;
                this.OnLoadFinishCallback = null;
                if (onLoadFinishCallback != null)
                    onLoadFinishCallback(code, asset);
                _cachePool.Add(this);
            }

            public override bool Load(LoaderMgr.Priority priority, LoaderMgr.Channel channel)
            {
                this.Priority = priority;
                this.Channel = channel;
                switch (this.AssetFrom)
                {
                    case Peldatia.Base.AssetFrom.Resource:
                        ResourcesLoader.LoadAsync(this.AssetPath, this.Type
                        , (int code, UnityEngine.Object assetResource) => {
                            if (code != 0)
                                Debug.LogWarningFormat("异步加载({0})资源失败code:{1} from:{2} to{3} Type:{4}",
                                    this.AssetPath, code, AssetFrom, Peldatia.Base.AssetFrom.Resource, Type);
                            this.OnFinish((int)code == 0 ? 0 : -1, assetResource);
                        });
                        break;
                     case Peldatia.Base.AssetFrom.Bundle:
                        #region async load asset
                        ABundleLoader.LoadAsync(this.AssetPath, this.Type, this.Resident
                        , (int code, UnityEngine.Object asset) => {
                            if (code != 0)
                                Debug.LogWarningFormat("异步加载({0})资源失败code:{1} from:{2}",
                                    this.AssetPath, code, AssetFrom);
                            this.OnFinish((int)code == 0 ? 0 : -1, asset);
                        });
                        #endregion
                        break;
                    default:
                        Debug.LogErrorFormat("AssetLoadRequest.Load error, undefine type: id={0}  AssetPath ={1}", this.AssetFrom, this.AssetPath);
                        this.OnFinish(-1, null);
                        break;
                }
                return true;
            }

            public static LoaderMgr.AssetLoadRequest Alloc(string assetPath, Peldatia.Base.AssetFrom assetFrom, bool resident, System.Type type, float timeout, Action<int, UnityEngine.Object> callback)
            {
                LoaderMgr.AssetLoadRequest assetLoadRequest;
                if (LoaderMgr.AssetLoadRequest._cachePool.Count > 0)
                {
                    assetLoadRequest = LoaderMgr.AssetLoadRequest._cachePool[LoaderMgr.AssetLoadRequest._cachePool.Count - 1];
                    LoaderMgr.AssetLoadRequest._cachePool.RemoveAt(LoaderMgr.AssetLoadRequest._cachePool.Count - 1);
                }
                else
                {
                    assetLoadRequest = new LoaderMgr.AssetLoadRequest();
                }

                assetLoadRequest.AssetPath = assetPath;
                assetLoadRequest.AssetFrom = assetFrom;
                assetLoadRequest.OnLoadFinishCallback = callback;
                assetLoadRequest.Type = type;
                assetLoadRequest.Timeout = timeout;
                assetLoadRequest.Resident = resident;

                return assetLoadRequest;
            }
        }

        private class BatchLoadRequest : LoaderMgr.LoadRequest
        {
            private static readonly List<LoaderMgr.BatchLoadRequest> _cachePool = new List<LoaderMgr.BatchLoadRequest>();

            private Peldatia.Base.AssetFrom AssetFrom
            {
                get;
                set;
            }

            /// <summary>
            /// 批量资源路径
            /// </summary>
            public string[] AssetPaths
            {
                get;
                private set;
            }

            /// <summary>
            /// 加载完成回调
            /// </summary>
            private Action<int, UnityEngine.Object[]> OnLoadFinishCallback
            {
                get;
                set;
            }

            public override void Cancel()
            {
                // 调用请求类型的cancel方法
                base.Cancel();
                this.OnFinish((int)LocalCode.CANCELED, null);
            }

            private void OnFinish(int code, UnityEngine.Object[] assets)
            {
                if (code == 0 && assets != null)
                    for (int i = 0; i < assets.Length; i++)
                    {
                        if (assets[i] == null)
                            Debug.LogErrorFormat("BatchLoadRequest: result={0} asset is null:{1}", code, this.AssetPaths[i]);
                    }

                Action<int, UnityEngine.Object[]> batchLoadFinish = this.OnLoadFinishCallback;
                this.OnLoadFinishCallback = null;
                batchLoadFinish?.Invoke(code, assets);
                _cachePool.Add(this);
            }

            public override bool Load(LoaderMgr.Priority priority, LoaderMgr.Channel channel)
            {
                switch (this.AssetFrom)
                {
                    case Peldatia.Base.AssetFrom.Resource:
                        ResourcesLoader.LoadAsync(this.AssetPaths
                        , (int code, UnityEngine.Object[] assets) => {
                            if (code != 0)
                                Debug.LogWarningFormat("异步加载({0})资源失败code:{1} from:{2} ",
                                    string.Join(";", AssetPaths), code, AssetFrom);
                            this.OnFinish(code == 0 ? 0 : -1, assets);
                        });
                        break;
                    case Peldatia.Base.AssetFrom.Bundle:
                        ABundleLoader.LoadAsync(this.AssetPaths, this.Resident
                        , (int code, UnityEngine.Object[] assets) => {
                            if (code != 0)
                                Debug.LogWarningFormat("异步加载({0})资源失败code:{1} from:{2} ",
                                    string.Join(";", AssetPaths), code, AssetFrom);
                            this.OnFinish(code == 0 ? 0 : -1, assets);
                        });
                        break;
                    default:
                        Debug.LogErrorFormat("undefine type: id={0}  AssetPaths.Length ={1}", this.AssetFrom, this.AssetPaths.Length);
                        this.OnFinish(-1, null);
                        break;
                }

                return true;
            }

            public static LoaderMgr.BatchLoadRequest Alloc(string[] assetPaths, Peldatia.Base.AssetFrom assetFrom, bool resident, float timeout, Action<int, UnityEngine.Object[]> callback)
            {
                LoaderMgr.BatchLoadRequest batchLoadRequest;
                if (LoaderMgr.BatchLoadRequest._cachePool.Count > 0)
                {
                    batchLoadRequest = LoaderMgr.BatchLoadRequest._cachePool[LoaderMgr.BatchLoadRequest._cachePool.Count - 1];
                    LoaderMgr.BatchLoadRequest._cachePool.RemoveAt(LoaderMgr.BatchLoadRequest._cachePool.Count - 1);
                }
                else
                {
                    batchLoadRequest = new LoaderMgr.BatchLoadRequest();
                }

                batchLoadRequest.AssetPaths = assetPaths;
                batchLoadRequest.AssetFrom = assetFrom;
                batchLoadRequest.OnLoadFinishCallback = callback;
                batchLoadRequest.Timeout = timeout;
                batchLoadRequest.Resident = resident;
                return batchLoadRequest;
            }
        }

        public enum Channel
        {
            /// <summary>
            /// 普通通道
            /// </summary>
            Generic,

            /// <summary>
            /// 场景通道
            /// </summary>
            Scene,

            /// <summary>
            /// 数据通道
            /// </summary>
            Data,

            /// <summary>
            /// 特效通道
            /// </summary>
            Effect,

            /// <summary>
            /// 外观通道
            /// </summary>
            Appearence,

            /// <summary>
            /// UI通道
            /// </summary>
            UI,

            /// <summary>
            /// 音乐通道
            /// </summary>
            Sound,

            channelCount
        }

        [Flags]
        public enum ClearFlag
        {
            None = 0,
            GC = 1,
            UnuseAssets = 2,
            All = 3
        }

        public static class FileLoader
        {
            /// <summary>
            /// 读取文件字节
            /// </summary>
            /// <param name="filePath"></param>
            /// <param name="callback"></param>
            public static void ReadFileAsync(string filePath, Action<byte[]> callback)
            {
                filePath = ProcessPath(filePath);
                MinigameOnlineAssetMgr.MonoBehaviourInstance.StartCoroutine(ReadBufferWebAsyncIE(filePath, callback));
            }

            /// <summary>
            /// 读取AudioClip文件
            /// </summary>
            /// <param name="aboPath"></param>
            /// <param name="callback"></param>
            public static void ReadFileAsync(string aboPath, Action<UnityEngine.AudioClip> callback)
            {
                aboPath = ProcessPath(aboPath);
                MinigameOnlineAssetMgr.MonoBehaviourInstance.StartCoroutine(ReadFileWebAsyncIE(aboPath, callback));
            }

            /// <summary>
            /// 读取AudioClip协程操作
            /// </summary>
            /// <param name="aboPath"></param>
            /// <param name="callback"></param>
            /// <returns></returns>
            private static IEnumerator ReadFileWebAsyncIE(string aboPath, Action<UnityEngine.AudioClip> callback)
            {
                AudioType audioType = AudioType.UNKNOWN;
                string text = aboPath.Substring(aboPath.LastIndexOf('.') + 1).ToLower();
                if (text != null && text == "mp3")
                {
                    audioType = AudioType.MPEG;
                }

                if (audioType == AudioType.UNKNOWN)
                {
                    Debug.LogErrorFormat("{0} unknown audio clip type id: {1}", aboPath, aboPath.Substring(aboPath.LastIndexOf('.') + 1));
                    callback?.Invoke(null);
                    yield break;
                }

                // 地址处理
                string path = aboPath.Replace("file:///", "");
                if (MinigameOnlineAssetMgr.TryGetFootprint(path, out var versionPath))
                {
                    aboPath = $"file:///{versionPath}";
                }

                UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(aboPath, audioType);
                yield return www.SendWebRequest();

                if (www.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogWarningFormat("web www read file error:{0}  from:{1}", www.error, aboPath);
                    callback?.Invoke(null);
                    www.Dispose();

                    yield break;
                }

                callback?.Invoke(DownloadHandlerAudioClip.GetContent(www));

                www.Dispose();
            }


            /// <summary>
            /// 读取Texture文件 读完转成Texture2D
            /// </summary>
            /// <param name="aboPath"></param>
            /// <param name="callback"></param>
            public static void ReadTextureAsync(string aboPath, Action<UnityEngine.Texture2D> callback)
            {
                aboPath = ProcessPath(aboPath);
                MinigameOnlineAssetMgr.MonoBehaviourInstance.StartCoroutine(ReadTextureWebAsyncIE(aboPath, callback));
            }

            /// <summary>
            /// 读取Texture文件协程操作
            /// </summary>
            /// <param name="aboPath"></param>
            /// <param name="callback"></param>
            /// <returns></returns>
            private static IEnumerator ReadTextureWebAsyncIE(string aboPath, Action<UnityEngine.Texture2D> callback)
            {
                UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(aboPath);

                UnityWebRequestAsyncOperation op = uwr.SendWebRequest();
                op.completed += delegate (AsyncOperation ao)
                {
                    if (uwr.result != UnityWebRequest.Result.Success)
                    {
                        Debug.LogWarningFormat("web www read file error:{0}  from:{1}", uwr.error, aboPath);
                        callback?.Invoke(null);
                        uwr.Dispose();
                        return;
                    }

                    callback?.Invoke(DownloadHandlerTexture.GetContent(uwr));
                    uwr.Dispose();
                };

                yield return op;
            }

            /// <summary>
            /// 读取Buffer文件
            /// </summary>
            /// <param name="aboPath"></param>
            /// <param name="callback"></param>
            public static void ReadBufferAsync(string aboPath, Action<byte[]> callback)
            {
                //如果不是本地，需要特殊处理
                aboPath = ProcessPath(aboPath);
                MinigameOnlineAssetMgr.MonoBehaviourInstance.StartCoroutine(ReadBufferWebAsyncIE(aboPath, callback));
            }

            /// <summary>
            /// 读取Buffer文件协程操作
            /// </summary>
            /// <param name="aboPath"></param>
            /// <param name="callback"></param>
            private static IEnumerator ReadBufferWebAsyncIE(string aboPath, Action<byte[]> callback)
            {
                UnityWebRequest uwr = new UnityWebRequest(aboPath);
                uwr.downloadHandler = new DownloadHandlerBuffer();

                UnityWebRequestAsyncOperation op = uwr.SendWebRequest();
                op.completed += delegate (AsyncOperation ao)
                {
                    if (uwr.result != UnityWebRequest.Result.Success)
                    {
                        Debug.LogWarningFormat("web www read file error:{0}  from:{1}", uwr.error, aboPath);
                        callback?.Invoke(null);
                        uwr.Dispose();
                        return;
                    }

                    var uh = uwr.downloadHandler.data;
                    callback?.Invoke(uh);
                    uwr.Dispose();
                };

                yield return op;
            }

            /// <summary>
            /// 读取ab包文件
            /// </summary>
            /// <param name="aboPath"></param>
            /// <param name="callback"></param>
            public static void ReadFileAsync(string aboPath, Action<UnityEngine.AssetBundle> callback)
            {
                aboPath = ProcessPath(aboPath);
                MinigameOnlineAssetMgr.MonoBehaviourInstance.StartCoroutine(ReadFileWebAsyncIE(aboPath, callback));
            }

            /// <summary>
            /// 读取ab包文件协程操作
            /// </summary>
            /// <param name="aboPath"></param>
            /// <param name="callback"></param>
            /// <returns></returns>
            private static IEnumerator ReadFileWebAsyncIE(string aboPath, Action<UnityEngine.AssetBundle> callback)
            {
                UnityWebRequest uwr = UnityWebRequest.Get(aboPath);
                uwr.downloadHandler = new DownloadHandlerAssetBundle(uwr.url, 0U);
                UnityWebRequestAsyncOperation op = uwr.SendWebRequest();
                op.completed += delegate (AsyncOperation ao)
                {
                    if (uwr.result != UnityWebRequest.Result.Success)
                    {
                        Debug.LogWarningFormat("web read file error:{0}  from:{1}", uwr.error, aboPath);
                        callback?.Invoke(null);
                        uwr.Dispose();
                        return;
                    }

                    callback?.Invoke(DownloadHandlerAssetBundle.GetContent(uwr));
                    uwr.Dispose();
                };

                yield return op;
            }

            /// <summary>
            /// 加载器路径处理
            /// </summary>
            /// <param name="aboPath"></param>
            /// <returns></returns>
            private static string ProcessPath(string aboPath)
            {
                if (!aboPath.ToLower().StartsWith("file:///"))
                    return "file:///" + aboPath;
                return aboPath;
            }
        }

        private class InstanceRefenceMonitor : MonoBehaviour
        {
            private int HashCode
            {
                get;
                set;
            }

            private void Start()
            {
                this.HashCode = this.gameObject.GetHashCode();
            }

            private void OnDestroy()
            {
                if (!LoaderMgr.InsWithPrefabHashs.TryGetValue(this.HashCode, out var hashCode)) return;
                if (!LoaderMgr.PrefabHashWithPaths.TryGetValue(hashCode, out var assetPath)) return;
                LoaderMgr.ReleaseAsset(assetPath);
                if (LoaderMgr.AssetInfos.TryGetValue(assetPath, out var info) && info.insRefence > 0)
                    info.insRefence--;
                LoaderMgr.InsWithPrefabHashs.Remove(this.HashCode);
            }
        }

        /// <summary>
        /// 请求类型
        /// </summary>
        private class LoadRequest
        {
            /// <summary>
            /// 请求超时
            /// </summary>
            /// <value></value>
            protected float Timeout
            {
                get;
                set;
            }

            /// <summary>
            /// 资源常驻
            /// </summary>
            /// <value></value>
            protected bool Resident
            {
                get;
                set;
            }

            /// <summary>
            /// 请求加载
            /// </summary>
            /// <param name="priority">优先级</param>
            /// <param name="channel">通道</param>
            /// <returns></returns>
            public virtual bool Load(LoaderMgr.Priority priority, LoaderMgr.Channel channel)
            {
                return false;
            }

            /// <summary>
            /// 取消请求
            /// </summary>
            public virtual void Cancel()
            {
            }

            protected bool IsTimeout()
            {
                if (this.Timeout > 0f && this.Timeout < float.MaxValue)
                    return Time.realtimeSinceStartup >= this.Timeout;
                return false;
            }
        }

        /// <summary>
        /// 加载优先级
        /// </summary>
        public enum Priority
        {
            /// <summary>
            /// 代码优先级
            /// </summary>
            CODE,

            /// <summary>
            /// 高优先级
            /// </summary>
            HIGHT_PRIORITY,

            /// <summary>
            /// 场景数据
            /// </summary>
            SCENE_DATA = 1,

            /// <summary>
            /// 表格
            /// </summary>
            TABLE,

            /// <summary>
            /// ui界面
            /// </summary>
            UI,

            /// <summary>
            /// 英雄
            /// </summary>
            HERO,

            /// <summary>
            /// 怪物
            /// </summary>
            MONSTER,

            /// <summary>
            /// 实体模型
            /// </summary>
            ENTITY,

            /// <summary>
            /// 低优先级
            /// </summary>
            LOW_PRIORITY,

            /// <summary>
            /// 音乐
            /// </summary>
            MUSIC = 7,

            /// <summary>
            /// 特效模型
            /// </summary>
            EFFECT,

            /// <summary>
            /// 优先级数量
            /// </summary>
            PRIORITY_COUNT
        }

        /// <summary>
        /// ResourcesLoader 采用同步的方式进行加载 异步使用协程处理
        /// </summary>
        private static class ResourcesLoader
        {
            private static string ProcessAssetNameResources(string assetPath)
            {
                assetPath = Path.ChangeExtension(assetPath, null);

                assetPath = assetPath.Replace("res/resources/", "");
                return assetPath;
            }

            /// <summary>
            /// 同步 加载资源
            /// </summary>
            /// <param name="assetPath">资源路径</param>
            /// <param name="type">资源类型</param>
            /// <returns>加载的资源</returns>
            public static UnityEngine.Object LoadSync(string assetPath, System.Type type)
            {
                #region 资源加载
                UnityEngine.Object result;
#if UNITY_EDITOR
                // 基于Editor加载
                if (ODIN.CheckAssetAtlas(assetPath, false))
                    return ODIN.LoadSpriteFromAsset(assetPath, type);

                if (ODIN.CheckUIAssetAtlas(assetPath, false))
                    return ODIN.LoadSpriteFromUIAsset(assetPath, type);

                result = ResourcesLoader.LoadAssetByDataBase(assetPath, type);
#else
                result = Resources.Load(ResourcesLoader.ProcessAssetNameResources(assetPath), type ?? typeof(UnityEngine.Object));
#endif
                #endregion

#if !FINAL_RELEASE
                if (result == null)
                {
                    ReportInstance.ReportErrorCode(ReportInstance.ReportErrorConfigEmptyResource, ReportInstance.ReportCategoryAssets);
                    Debug.LogWarningFormat("=====ResourcesLoader.LoadSync cant not load asset {0}.", assetPath);
                }
#endif
                return result;
            }

            /// <summary>
            /// 同步 加载资源 包含资源当中的子资源 子资源加载 go下的sprite
            /// </summary>
            /// <param name="assetPath">资源路径</param>
            /// <returns>加载的资源</returns>
            public static UnityEngine.Object[] LoadAll(string assetPath)
            {
                if (string.IsNullOrEmpty(assetPath)) return null;
                UnityEngine.Object[] assets;
                #region 资源加载
#if UNITY_EDITOR
                if (GlobalConfig.instance.runPlatformType == RunPlatformType.e_is_edit_play)
                    assets = LoadAssetAllByDataBase(assetPath);
                else
                    assets = Resources.LoadAll(ResourcesLoader.ProcessAssetNameResources(assetPath));
#else
                assets = Resources.LoadAll(ResourcesLoader.ProcessAssetNameResources(assetPath));
#endif
                #endregion
                return assets;
            }

            /// <summary>
            /// 异步加载资源
            /// </summary>
            /// <param name="assetPath">资源路径</param>
            /// <param name="type">资源类型</param>
            /// <param name="onLoadFinishCallBack">加载完成回调</param>
            /// <returns></returns>
            public static void LoadAsync(string assetPath, System.Type type, Action<int, UnityEngine.Object> onLoadFinishCallBack)
            {
                MinigameOnlineAssetMgr.MonoBehaviourInstance.StartCoroutine(LoadByCoroutine(assetPath, type, onLoadFinishCallBack));

            }

            /// <summary>
            /// 异步批量加载资源
            /// </summary>
            /// <param name="assetPaths">资源路径</param>
            /// <param name="onLoadFinishCallBack">加载完成的回调行为</param>
            public static void LoadAsync(string[] assetPaths, Action<int, UnityEngine.Object[]> onLoadFinishCallBack)
            {
                MinigameOnlineAssetMgr.MonoBehaviourInstance.StartCoroutine(LoadByCoroutine(assetPaths, onLoadFinishCallBack));

            }

            /// <summary>
            /// 异步加载场景
            /// </summary>
            /// <param name="scenePath">场景路径 场景名</param>
            /// <param name="onLoadFinishCallBack">资源加载完成回调行为</param>
            /// <returns></returns>
            public static void LoadSceneAsync(string scenePath, Action<int> onLoadFinishCallBack)
            {
                MinigameOnlineAssetMgr.MonoBehaviourInstance.StartCoroutine(LoadSceneByCoroutine(scenePath, onLoadFinishCallBack));
            }

            #region 协程异步加载
            /// <summary>
            /// 异步加载资源
            /// </summary>
            /// <param name="assetPath">资源路径</param>
            /// <param name="type">资源类型</param>
            /// <param name="onLoadFinishCallBack">加载完成回调</param>
            /// <returns></returns>
            private static IEnumerator LoadByCoroutine(string assetPath, System.Type type, Action<int, UnityEngine.Object> onLoadFinishCallBack)
            {
                yield return MinigameOnlineAssetMgr.wt;
                UnityEngine.Object asset = null;
#if UNITY_EDITOR
                // 基于Editor加载
                if (ODIN.CheckAssetAtlas(assetPath, false)) asset = ODIN.LoadSpriteFromAsset(assetPath, type);
                else if (ODIN.CheckUIAssetAtlas(assetPath, false)) asset = ODIN.LoadSpriteFromUIAssetSpritesOnly(assetPath);
                else asset = ResourcesLoader.LoadAssetByDataBase(assetPath, type);
#else
                asset = Resources.Load(ResourcesLoader.ProcessAssetNameResources(assetPath), type ?? typeof(UnityEngine.Object));
#endif

                if (asset == null)
                {
                    ReportInstance.ReportErrorCode(ReportInstance.ReportErrorConfigEmptyResource, ReportInstance.ReportCategoryAssets);
                    Debug.LogWarningFormat("=====ResourcesLoader.LoadAsync cant not load  asset  {0}.", assetPath);
                }
                onLoadFinishCallBack?.Invoke(asset == null ? -1 : 0, asset);
            }

            /// <summary>
            /// 异步加载多个资源
            /// </summary>
            /// <param name="assetPaths">资源路径组</param>
            /// <param name="onLoadFinishCallBack">加载完成回调</param>
            /// <returns></returns>
            private static IEnumerator LoadByCoroutine(string[] assetPaths, Action<int, UnityEngine.Object[]> onLoadFinishCallBack)
            {
                yield return MinigameOnlineAssetMgr.wt;
                UnityEngine.Object[] assets = new UnityEngine.Object[assetPaths.Length];
                bool hasMissAsset = false;
                for (int i = 0; i < assetPaths.Length; i++)
                {
                #if UNITY_EDITOR
                    // 基于Editor加载
                    if (ODIN.CheckAssetAtlas(assetPaths[i], false)) assets[i] = ODIN.LoadSpriteFromAsset(assetPaths[i]);
                    else if (ODIN.CheckUIAssetAtlas(assetPaths[i], false)) assets[i] = ODIN.LoadSpriteFromUIAssetSpritesOnly(assetPaths[i]);
                    else assets[i] = ResourcesLoader.LoadAssetByDataBase(assetPaths[i], null);
                #else
                    assets[i] = Resources.Load(ResourcesLoader.ProcessAssetNameResources(assetPaths[i]));
                #endif

                    if (assets[i] == null)
                    {
                        hasMissAsset = true;
                        MinigameOnlineAssetMgr.LogErrorWithWarnType(string.Format("ResourcesLoader.LoadAsync cant not load all asset {0}.", string.Join(";", assetPaths)), LocalCode.FAILED, ReportInstance.ReportErrorConfigEmptyResource, ReportInstance.ReportCategoryAssets);
                    }
                }
                onLoadFinishCallBack?.Invoke(hasMissAsset ? -1 : 0, assets);
            }

            /// <summary>
            /// 异步加载场景资源
            /// </summary>
            /// <param name="scenePath">场景资源名</param>
            /// <param name="onLoadFinishCallBack">资源加载完成回调</param>
            /// <returns></returns>
            private static IEnumerator LoadSceneByCoroutine(string scenePath, Action<int> onLoadFinishCallBack)
            {
                yield return MinigameOnlineAssetMgr.wt;

                UnityEngine.SceneManagement.Scene scene = ResourcesLoader.LoadSceneByDataBase(scenePath);
                while (scene.IsValid() && scene.isLoaded == false)
                {
                    yield return null;
                }

                onLoadFinishCallBack?.Invoke(!scene.isLoaded ? -1 : 0);
            }

            #endregion

            #region AssetDataBase的加载API
#if UNITY_EDITOR
            /// <summary>
            /// 编辑器加载API 指定编辑器资源加载
            /// </summary>
            /// <param name="path">资源路径</param>
            /// <param name="type">资源类型</param>
            /// <returns></returns>
            private static UnityEngine.Object LoadAssetByDataBase(string path, System.Type type)
            {
                path = ResourcesLoader.ProcessAssetNameAssetdataBase(path);
                UnityEngine.Object asset = AssetDatabase.LoadAssetAtPath(path, type ?? typeof(UnityEngine.Object));
#if KDEBUG
                if (asset == null)
                    Debug.LogErrorFormat("LoadAssetByDataBase:ResourceLoader load asset error:{0} type:{1}", path, type);
#endif
                return asset;
            }

            /// <summary>
            /// 编辑器加载多个子资源 指定编辑器资源加载 GameObject下的子Sprite需要指定加载
            /// </summary>
            /// <param name="path">资源路径</param>
            /// <returns></returns>
            private static UnityEngine.Object[] LoadAssetAllByDataBase(string path)
            {
                path = ResourcesLoader.ProcessAssetNameAssetdataBase(path);

                if (path.ToLower().EndsWith(".spriteatlas"))
                {
                    HashSet<UnityEngine.Object> sps = new HashSet<UnityEngine.Object>();
                    UnityEngine.Object[] dps = AssetDatabase.LoadAllAssetsAtPath(path);
                    int pos = 0;
                    int count = dps.Length;
                    UnityEngine.Object d;
                    while (pos < count)
                    {
                        d = dps[pos];
                        // 自动打包的图片导致资源中包含两个重复sprite，需要处理 - 两个重复sprite都存活 也不报错
                        if (d is UnityEngine.Sprite && d.name.EndsWith("(Clone)")) sps.Add(d);
                        pos++;
                    }
                    return sps.ToArray();
                }

                UnityEngine.Object[] assets = AssetDatabase.LoadAllAssetsAtPath(path);
                if (assets == null || assets.Length == 0)
                    Debug.LogErrorFormat("LoadAllAssetDataBase:ResourceLoader load from:{0} error paths:{1} ", 0, path);
                return assets;
            }
#endif

            /// <summary>
            /// 场景资源加载 编辑器下通过编辑器接口加载
            /// </summary>
            /// <param name="path">资源路径</param>
            /// <returns></returns>
            private static UnityEngine.SceneManagement.Scene LoadSceneByDataBase(string path)
            {
#if UNITY_EDITOR
                return EditorSceneManager.LoadSceneInPlayMode(path, default);
#else
                SceneManager.LoadSceneAsync(path);
                return SceneManager.GetSceneByName(Path.GetFileNameWithoutExtension(path));
#endif
            }

            /// <summary>
            /// 编辑器资源加载API 用于AssetDataBase的资源路径处理
            /// </summary>
            /// <param name="assetPath"></param>
            /// <returns></returns>
            private static string ProcessAssetNameAssetdataBase(string assetPath)
            {
                string extension = Path.GetExtension(assetPath);
                assetPath = assetPath.Replace("res/resources/", "res/");
                assetPath = assetPath.Substring(0, assetPath.Length - (extension?.Length ?? 0));
                assetPath = assetPath + GlobalConfig.GetSuggestUnityResourceSuffix(assetPath);

                return GlobalConfig.UpdateFileRealPath(assetPath);
            }
            #endregion
        }

        /// <summary>
        /// 场景加载请求
        /// </summary>
        private class SceneLoadRequest : LoaderMgr.LoadRequest
        {
            private static readonly List<LoaderMgr.SceneLoadRequest> _cachePool = new List<LoaderMgr.SceneLoadRequest>();

            /// <summary>
            /// 场景名
            /// </summary>
            /// <value></value>
            public string SceneName
            {
                get;
                private set;
            }

            /// <summary>
            /// 资源入口
            /// </summary>
            /// <value></value>
            private Peldatia.Base.AssetFrom AssetFrom
            {
                get;
                set;
            }

            /// <summary>
            /// 完成处理的回调
            /// </summary>
            /// <value></value>
            private Action<int> onLoadFinishCallback
            {
                get;
                set;
            }

            private SceneLoadRequest()
            {
            }

            /// <summary>
            /// 加载资源 加载器请求的入口
            /// </summary>
            /// <param name="priority">优先级</param>
            /// <param name="channel">通道类型</param>
            /// <returns></returns>
            public override bool Load(LoaderMgr.Priority priority, LoaderMgr.Channel channel)
            {
                switch (this.AssetFrom)
                {
                    case Peldatia.Base.AssetFrom.Resource:
                        ResourcesLoader.LoadSceneAsync(SceneName
                        , (int code) => {
                            if (code != 0)
                                Debug.LogWarningFormat("异步加载({0})资源失败{1} IdRegisterFrom:{2} to{3} Type:{4}",
                                    SceneName, code, AssetFrom, Peldatia.Base.AssetFrom.Resource, "SceneLoading");
                            this.onLoadFinishCallback?.Invoke(code == 0 ? 0 : (int)LocalCode.FAILED);
                            this.Free();
                        });
                        break;
                    case Peldatia.Base.AssetFrom.Bundle:
                        ABundleLoader.LoadSceneAsync(SceneName, true, delegate (int code)
                        {
                            if (code != 0)
                                Debug.LogWarningFormat("异步加载({0})资源失败{1} IdRegisterFrom:{2} to{3} Type:{4}",
                                    SceneName, code, AssetFrom, Peldatia.Base.AssetFrom.Resource, "SceneLoading");
                            this.onLoadFinishCallback?.Invoke(code == 0 ? 0 : (int)LocalCode.FAILED);
                            this.Free();
                        });
                        break;
                    default:
                        Debug.LogErrorFormat("SceneLoadRequest.Load error undefine type:{0}  sceneName:{1}", this.AssetFrom, this.SceneName);
                        // 该场景资源没有找到
                        this.onLoadFinishCallback?.Invoke((int)LocalCode.PATH_NOT_FOUND);
                        // 释放请求
                        this.Free();
                        break;
                }

                return true;
            }

            /// <summary>
            /// 释放场景请求
            /// </summary>
            private void Free()
            {
                // 添加进对象池
                _cachePool.Add(this);
            }
            /// <summary>
            /// 分配请求 发布一个场景加载的请求
            /// </summary>
            /// <param name="sceneName">场景的名字</param>
            /// <param name="assetFrom">加载资源入口类型</param>
            /// <param name="resident">常驻说明</param>
            /// <param name="onLoadFinishCallback">加载完成回调</param>
            /// <returns></returns>
            public static LoaderMgr.SceneLoadRequest Alloc(string sceneName, Peldatia.Base.AssetFrom assetFrom
            , bool resident, Action<int> onLoadFinishCallback)
            {
                LoaderMgr.SceneLoadRequest sceneLoadRequest;
                // 从对象池中获取请求
                if (LoaderMgr.SceneLoadRequest._cachePool.Count > 0)
                {
                    sceneLoadRequest = LoaderMgr.SceneLoadRequest._cachePool[LoaderMgr.SceneLoadRequest._cachePool.Count - 1];
                    LoaderMgr.SceneLoadRequest._cachePool.RemoveAt(LoaderMgr.SceneLoadRequest._cachePool.Count - 1);
                }
                else
                {
                    sceneLoadRequest = new LoaderMgr.SceneLoadRequest();
                }

                // 赋场景名
                sceneLoadRequest.SceneName = sceneName;
                // 赋资源入口
                sceneLoadRequest.AssetFrom = assetFrom;
                // 加载完成回调任务
                sceneLoadRequest.onLoadFinishCallback = onLoadFinishCallback;

                sceneLoadRequest.Resident = resident;
                return sceneLoadRequest;
            }
        }

        /// <summary>
        /// 根据资源路径创建资源信息
        /// </summary>
        /// <param name="assetPath">资源路径</param>
        /// <param name="assetFrom">资源端</param>
        private static void CreateAssetInfo(string assetPath, AssetFrom assetFrom)
        {
            if (!AssetInfos.TryGetValue(assetPath, out var info))
            {
                info = new AssetInfo(assetPath, assetFrom);
                AssetInfos[assetPath] = info;
            }
        }

        /// <summary>
        /// 从等待队列中移除节点 返回下一个节点
        /// </summary>
        private static LinkedListNode<LoaderMgr.LoadRequest> RemoveQNode(LinkedListNode<LoaderMgr.LoadRequest> node)
        {
            var next = node.Next;
            for (int i = 0; i < (int)Priority.PRIORITY_COUNT; i++)
            {
                for (int j = 0; j < (int)Channel.channelCount; j++)
                {
                    if (WaitingQueue[i, j] != node) continue;
                    int num = (int)Channel.channelCount * i + j;
                    WaitingQueue[i, j] = next;
                    Parallel[num] = Math.Max(Parallel[num] - 1, 0);
                }
            }
            node.List?.Remove(node);
            return next;
        }

        /// <summary>
        /// 检查等待队列
        /// </summary>
        private static void CheckWaitingQueues()
        {
            for (int i = 0; i < (int)Priority.PRIORITY_COUNT; i++)
            {
                for (int j = 0; j < (int)Channel.channelCount; j++)
                {
                    int limitAmount = (int)Channel.channelCount * i + j;
                    LinkedListNode<LoadRequest> waitingNode = WaitingQueue[i, j];
                    while (waitingNode != null && Parallel[limitAmount] < ParallelLimit[limitAmount])
                    {
                        LoadRequest request = waitingNode.Value;
                        waitingNode = RemoveQNode(waitingNode);
                        if (request.Load((Priority)i, (Channel)j))
                            Parallel[limitAmount]++;
                    }
                }
            }
        }

        /// <summary>
        /// 加载器初始化 队列和队列限制数量
        /// </summary>
        /// <returns></returns>
        private static LinkedListNode<LoadRequest>[,] WaitingQueueInitualize()
        {
            // 队列集合初始化
            LinkedListNode<LoadRequest>[,] result = new LinkedListNode<LoadRequest>[(int)Priority.PRIORITY_COUNT, (int)Channel.channelCount];
            // 限制数初始化
            for (int i = 0; i < (int)Priority.PRIORITY_COUNT; i++)
            {
                for (int j = 0; j < (int)Channel.channelCount; j++)
                {
                    int index = (int)Channel.channelCount * i + j;
                    ParallelLimit[index] = 2;
                    Parallel[index] = 0;
                }
            }
            SetParallelLimit(3, Channel.Scene);
            SetParallelLimit(5, Channel.Generic);
            SetParallelLimit(5, Channel.Data);
            SetParallelLimit(5, Channel.Effect);
            SetParallelLimit(5, Channel.Appearence);
            SetParallelLimit(5, Channel.UI);
            SetParallelLimit(5, Channel.Sound);

            return result;
        }

        /// <summary>
        /// 处理资源路径 统一路径分隔符
        /// </summary>
        /// <param name="self">资源路径</param>
        /// <returns></returns>
        private static string ToStdPath(this string self)
        {
            return string.IsNullOrEmpty(self) ? self : self.Replace('\\', '/');
        }
    }
}
