/*
 * Loads maps and common scenes through LoaderMgr and tracks the current map. LoadScene clears
 * assets according to the given flag, records the name, then loads the map asset on the Scene
 * layer. When the map is instantiated, its SceneRoot registers itself as CurSceneRoot.
 * _InitSceneImpl then runs as a coroutine on EffectRoot's instance: it makes that root's scene
 * active, raises OnSceneChanged and reports the result. LoadCommonScene starts several loads at
 * once and reports them as one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Peldatia.FirmWare;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Peldatia.Framework
{
    public static class SceneMgr
    {
        private static string _curSceneName;
        private static SceneRoot _curSceneRoot;
        private static Action _onSceneChanged;
        private static Map<string, Scene, SceneRoot, LightRenderRoot> _commonScenes;
        private static readonly IWorkerThread _workThread = WorkerThreadWrapper.Creat();

        static SceneMgr()
        {
            // A common scene's key is the name of its first root GameObject, and its SceneRoot,
            // the third item, is the value.
            CommonScenes = new Map<string, Scene, SceneRoot, LightRenderRoot>(item =>
            {
                item.Item2.rootCount.AssertError();
                var ret = item.Item2.GetRootGameObjects()[0].name;
                return ret;
            }, item => item.Item3);
        }

        /// <summary>
        /// 缓存当前场景名
        /// </summary>
        public static string CurSceneName
        {
            get { return _curSceneName; }
            private set { _curSceneName = value; }
        }

        /// <summary>
        /// 当前场景 Root GameObject
        /// </summary>
        public static SceneRoot CurSceneRoot
        {
            get { return _curSceneRoot; }
            set { _curSceneRoot = value; }
        }

        internal static Action OnSceneChanged
        {
            get { return _onSceneChanged; }
            set { _onSceneChanged = value; }
        }

        public static Map<string, Scene, SceneRoot, LightRenderRoot> CommonScenes
        {
            get { return _commonScenes; }
            private set { _commonScenes = value; }
        }

        private static IWorkerThread WorkThread => _workThread;

        /// <summary>
        /// 清除当前场景数据
        /// </summary>
        public static void ClearScene()
        { 
        
        }


        /// <summary>
        /// 载入指定地图场景
        /// </summary>
        /// <param name="sceneName"></param>
        /// <param name="sceneDatas"></param>
        /// <param name="onLoadDone"></param>
        public static void LoadScene(string sceneName, string[] sceneDatas, MatQuality quality,
            LoaderMgr.ClearFlag clearFlag, Action<int> onLoadDone)
        {
            if (sceneName == CurSceneName)
            {
                onLoadDone?.Invoke(0);
                LogProxy.LogWarning("要加载的地图名相同，可能存在问题,这里先不处理-->", sceneName, CurSceneName);
            }

            // Assets are cleared according to clearFlag before CurSceneName changes and before any
            // new load starts.
            LoaderMgr.ClearAssets(clearFlag);
            // 有可能重新进同一张地图 这里不需要记录CurSceneName
            CurSceneName = sceneName;

            // Each scene data path is read from the loader's cache, and a null array counts as
            // empty. The map load begins from SceneBytes's callback.
            SceneBytes(Array.ConvertAll(sceneDatas ?? new string[0], path => LoaderMgr.LoadAssetFromCache<UnityEngine.Object>(path)),
                (data) => { LoadSceneAsset(sceneName, quality, onLoadDone); });
            
        }
        private static void SceneBytes(IReadOnlyList<UnityEngine.Object> datas, Action<int> CB)
        {
            // The callback receives 0 in both cases; the empty case only adds a warning.
            if (datas == null || datas.Count == 0)
            {
                LogProxy.LogWarning("场景数据为空，不加载-->");
                CB?.Invoke(0);
                return;
            }

            CB?.Invoke(0);
        }

        private static void LoadSceneAsset(string sceneName, MatQuality quality, Action<int> CB)
        {
            var assetPath = AssetPathProxy.GetMapPath(sceneName);

            LoaderMgr.LoadAssetAsyn(assetPath, LayerDefine.Scene, LoaderMgr.Priority.HIGHT_PRIORITY, true, code =>
            {
                // A non-zero load code goes straight to the caller, and scene setup is skipped.
                if (code != 0)
                {
                    CB?.Invoke(code);
                    return;
                }
                // The map goes into the world; its SceneRoot registers it, and the scene is set up.
                ((GameObject)LoaderMgr.LoadAssetFromCache<GameObject>(assetPath).InstanceSync()).GetComponent<SceneRoot>();
                EffectRoot.Instance.StartCoroutine(_InitSceneImpl(quality, CB));
            });
        }

        /// <summary>
        /// 加载公共场景
        /// </summary>
        /// <param name="commonSceneNames"></param>
        /// <param name="onFinish"></param>
        public static void LoadCommonScene(string[] commonSceneNames, Action<int> onFinish)
        {
            // sum counts the loads still outstanding and is shared by every _Broadcaster call. A
            // failing load reports its code at once without counting down, and onFinish(0) comes
            // only when every load has succeeded. With three names, success is reported on the
            // third successful callback.
            int sum = commonSceneNames.Length;
            if (sum == 0)
            {
                onFinish?.Invoke(0);
                return;
            }

            void _Broadcaster(int errorCode)
            {
                if (errorCode != 0 || (--sum == 0))
                {
                    onFinish?.Invoke(errorCode);
                }
            }

            foreach (var commonSceneName in commonSceneNames)
            {
                string sceneAssetName = AssetPathProxy.GetMapPath(commonSceneName);
                LoaderMgr.LoadAssetAsyn(sceneAssetName, LayerDefine.Scene, LoaderMgr.Priority.HIGHT_PRIORITY, true,_Broadcaster);
            }
        }

        private static IEnumerator _InitSceneImpl(MatQuality quality, Action<int> onInitScene)
        {
            // Takes a snapshot of every asset on the Scene layer at this point.
            var assets = LoaderMgr.GetAssetByLayer(LayerDefine.Scene).Values.ToArray();
         
            // The worker's task holds the assets until it comes back to the main thread, so they
            // stay loaded meanwhile.
            WorkThread.Work(() => assets.Length, _ => GC.KeepAlive(assets));
            // Waits one frame before cleanup and scene activation.
            yield return null;
            CheckRecycleBin();

            int errorCode = 0;
            // A null root means no SceneRoot has registered itself. The caller gets -1, and no
            // scene is activated.
            if (CurSceneRoot == null)
            {
                LogProxy.LogError("主场景Root 没有找到!");
                errorCode = -1;
                onInitScene?.Invoke(errorCode);
            }
            else
            {
                // The root's scene is made active before OnSceneChanged is raised, so listeners
                // already see the new active scene.
                SceneManager.SetActiveScene(CurSceneRoot.gameObject.scene);

                OnSceneChanged?.Invoke();
                onInitScene?.Invoke(errorCode);

                var delta = 0f;
                var t = 0f;
                
                while (delta <= 4f)
                {
                    delta = Time.realtimeSinceStartup - t;
                    t = Time.realtimeSinceStartup;
                    yield return null;
                }
            }
        }

        private static void CheckRecycleBin()
        {
            // Clears each entry's inner values, then the entry's own list, then the whole
            // container, which leaves it empty.
            if (RecycleBin._resourcesGarbage.Count > 0)
            {
                var trav = RecycleBin._resourcesGarbage.GetEnumerator();
                while (trav.MoveNext())
                {
                    trav.Current.Value.ForEach(item => item.Value.Clear());
                    trav.Current.Value.Clear();
                }

                RecycleBin._resourcesGarbage.Clear();
            }
        }

        private static void OnDestroy(MonoAdaptor adp)
        {
        }
    }
}
