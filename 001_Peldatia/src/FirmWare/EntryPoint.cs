using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Peldatia.Base;
using Peldatia.Framework;
using UnityEngine;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// The first object of the program. Runs the splash and the patch check where PackageSetting
    /// asks for them, then loads the game assembly named in HybridCLRSetting and starts the game.
    /// </summary>
    public class EntryPoint : MonoBehaviour
    {
        static EntryPoint _instance;

        public static EntryPoint GetInstance => _instance ? _instance : new GameObject(nameof(EntryPoint)).AddComponent<EntryPoint>();

        void Awake()
        {
            _instance = this;
        }

        void Start()
        {
            Debug.Log("FirmWare start " + PackageSetting.Instance.CurrentVersionName);
            if (PackageSetting.Instance.DoSplash)
            {
                SplashManager.LoadSplash(SplashManager.StartGameStartSplash);
            }
            if (PackageSetting.Instance.DoPatcher)
            {
                Patcher.DoPatcher(codes => StartGame(), new UIPatcherView());
            }
            else
            {
                StartGame();
            }
        }

        /// <summary>
        /// Starts the loader (and, where some assets come from bundles, reads their manifest) before
        /// the game; a missing list of bundles to clear leaves the cache as it is.
        /// </summary>
        static void StartGame()
        {
            LoaderMgr.Init(code =>
            {
                if (LoadingSetting.Instance.IsAllResources())
                    StartGameAssembly();
                else
                    LoaderMgr.ABundleLoader.TryInit(StartGameAssembly);
            });
        }

        static void StartGameAssembly()
        {
            Framework.Entry.Start(
                (name, dll, pdb) => AssemblyLoadContext.Default.LoadFromStream(new MemoryStream(dll), pdb == null ? null : new MemoryStream(pdb)),
                (assembly, type, method) => assembly.GetType(type).GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
            Assembly game = null;
            foreach (var path in Resources.Load<HybridCLRSetting>(nameof(HybridCLRSetting)).hotfixDllPath)
            {
                Debug.Log("Loading hotfix assembly " + path);
                game = HybridCLR.LoadAssembly(Path.GetFileNameWithoutExtension(path), Resources.Load<TextAsset>(path).bytes, Resources.Load<TextAsset>(Path.ChangeExtension(path, "pdb"))?.bytes);
            }
            HybridCLR.InvokeMethod(game, "Peldatia.Game.Entry", "Start");
        }
    }
}
