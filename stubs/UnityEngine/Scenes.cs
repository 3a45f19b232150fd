// Stands in for UnityEngine.SceneManagement: Scene and SceneManager. There are no scene files: loading a scene
// destroys the roots not kept by DontDestroyOnLoad and makes a new, empty scene active.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        internal SceneManager.Info Info => SceneManager.s_Scenes.TryGetValue(m_Handle, out var i) ? i : null;
        public bool isLoaded => Info != null;
        public int rootCount => GetRootGameObjects().Length;
        public bool IsValid() => Info != null;
        public GameObject[] GetRootGameObjects() { var h = m_Handle; return EngineLoop.SceneRoots().Where(g => g.m_Scene.m_Handle == h && !g.m_DontDestroy).ToArray(); }
    }

    public static class SceneManager
    {
        internal sealed class Info { public string name, path; }
        internal static readonly Dictionary<int, Info> s_Scenes = new Dictionary<int, Info> { { 1, new Info { name = "Main", path = "Assets/Scenes/Main.unity" } } };
        static int s_Active = 1, s_NextHandle = 2;

        public static Scene GetActiveScene() => new Scene(s_Active);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid()) return false;
            s_Active = scene.m_Handle;
            return true;
        }
        public static Scene GetSceneByName(string name) => new Scene(s_Scenes.FirstOrDefault(kv => kv.Value.name == name || kv.Value.path == name).Key);

        /// <summary>Loads (Single) at the start of the next frame: the roots not kept by DontDestroyOnLoad are destroyed
        /// and a new, empty scene named after the path becomes the active one.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            op.FinishNextFrame(() =>
            {
                foreach (var g in EngineLoop.SceneRoots().ToArray())
                    if (!g.m_DontDestroy) EngineLoop.DestroyNow(g);
                s_Scenes.Clear();
                var n = sceneName.Replace('\\', '/'); n = n.Substring(n.LastIndexOf('/') + 1);
                s_Scenes[s_Active = s_NextHandle++] = new Info { name = n.EndsWith(".unity") ? n.Substring(0, n.Length - 6) : n, path = sceneName };
            });
            return op;
        }
    }
}
