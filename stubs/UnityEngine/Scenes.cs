// Stands in for UnityEngine.SceneManagement: Scene, SceneManager, LoadSceneMode. There are no scene files:
// loading a scene (Single) destroys the roots not kept by DontDestroyOnLoad and makes the new scene active.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; }
    }

    public struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        internal SceneManager.Info Info => SceneManager.s_Scenes.TryGetValue(m_Handle, out var i) ? i : null;
        public int handle => m_Handle;
        public string name => Info?.name;
        public string path => Info?.path;
        public int buildIndex => Info?.buildIndex ?? -1;
        public bool isLoaded => Info != null;
        public int rootCount => GetRootGameObjects().Length;
        public bool IsValid() => Info != null;
        public GameObject[] GetRootGameObjects() { var h = m_Handle; return EngineLoop.SceneRoots().Where(g => g.m_Scene.m_Handle == h && !g.m_DontDestroy).ToArray(); }
        public void GetRootGameObjects(List<GameObject> roots) { roots.Clear(); roots.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene o) => m_Handle == o.m_Handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        internal sealed class Info { public string name, path; public int buildIndex; }
        internal static readonly Dictionary<int, Info> s_Scenes = new Dictionary<int, Info> { { 1, new Info { name = "Main", path = "Assets/Scenes/Main.unity", buildIndex = 0 } } };
        static int s_Active = 1, s_NextHandle = 2;

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => new Scene(s_Active);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid()) return false;
            var old = GetActiveScene(); s_Active = scene.m_Handle;
            if (old != scene) activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneByName(string name) => new Scene(s_Scenes.FirstOrDefault(kv => kv.Value.name == name || kv.Value.path == name).Key);
        public static Scene GetSceneByBuildIndex(int index) => new Scene(s_Scenes.FirstOrDefault(kv => kv.Value.buildIndex == index).Key);

        static string NameOf(string sceneName) { var n = sceneName.Replace('\\', '/'); n = n.Substring(n.LastIndexOf('/') + 1); return n.EndsWith(".unity") ? n.Substring(0, n.Length - 6) : n; }

        static Scene DoLoad(string sceneName, int buildIndex, LoadSceneMode mode)
        {
            var old = GetActiveScene();
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in EngineLoop.SceneRoots().ToArray())
                    if (!g.m_DontDestroy) EngineLoop.DestroyNow(g);
                foreach (var h in s_Scenes.Keys.ToArray())
                {
                    var s = new Scene(h); s_Scenes.Remove(h); sceneUnloaded?.Invoke(s);
                }
            }
            var handle = s_NextHandle++;
            s_Scenes[handle] = new Info { name = sceneName == null ? "Scene" + buildIndex : NameOf(sceneName), path = sceneName ?? "", buildIndex = buildIndex };
            var scene = new Scene(handle);
            if (mode == LoadSceneMode.Single)
            {
                s_Active = handle;
                Time.s_LevelLoadTime = Time.time;
                activeSceneChanged?.Invoke(old, scene);
            }
            sceneLoaded?.Invoke(scene, mode);
            return scene;
        }

        public static void LoadScene(string sceneName) => DoLoad(sceneName, -1, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => DoLoad(sceneName, -1, mode);
        public static void LoadScene(int sceneBuildIndex) => DoLoad(null, sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => DoLoad(null, sceneBuildIndex, mode);
        public static Scene LoadScene(string sceneName, LoadSceneParameters p) => DoLoad(sceneName, -1, p.loadSceneMode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation(); op.FinishNextFrame(() => DoLoad(sceneName, -1, mode)); return op;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters p) => LoadSceneAsync(sceneName, p.loadSceneMode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            var op = new AsyncOperation(); op.FinishNextFrame(() => DoLoad(null, sceneBuildIndex, mode)); return op;
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            op.FinishNextFrame(() =>
            {
                foreach (var g in scene.GetRootGameObjects()) EngineLoop.DestroyNow(g);
                if (s_Scenes.Remove(scene.m_Handle)) sceneUnloaded?.Invoke(scene);
            });
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(NameOf(sceneName)));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
    }
}
