using System;
using System.IO;
using UnityEngine;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Local file side of MinigameOnlineAssetMgr that LoaderMgr uses: package files live under
    /// the platform folder of StreamingAssets, downloaded ones under the persistent data root.
    /// </summary>
    public static partial class MinigameOnlineAssetMgr
    {
        /// <summary>
        /// Runs the loader's coroutines.
        /// </summary>
        public static MonoBehaviour MonoBehaviourInstance => EngineCoroutine.Instance;

        /// <summary>
        /// Loader coroutines wait on it before touching assets.
        /// </summary>
        internal static readonly WaitForEndOfFrame wt = new WaitForEndOfFrame();

        public static LocalCode LocalFileFullPath(string relPath, out string fullPath)
        {
            fullPath = Path.Combine(ABundlePath.StreammingFolder, ABundlePath.StreamingFolderNameInPlatform, relPath);
            return LocalCode.SUCCESS;
        }

        public static LocalCode PersistentDataFileFullPath(FileConst.eAccessType accessType, string relPath, out string fullPath)
        {
            fullPath = Path.Combine(PersistentDataPath.GetRootPath(), relPath);
            return LocalCode.SUCCESS;
        }

        /// <summary>
        /// The file's downloaded copy, when it has one: the file of the same relative path in the
        /// download cache.
        /// </summary>
        public static bool TryGetFootprint(string path, out string versionPath)
        {
            string packageRoot = Path.Combine(ABundlePath.StreammingFolder, ABundlePath.StreamingFolderNameInPlatform);
            versionPath = path.StartsWith(packageRoot) ? CacheFolder + path.Substring(packageRoot.Length) : null;
            return versionPath != null && File.Exists(versionPath);
        }

        /// <summary>
        /// Loads a bundle at once from its package or downloaded file and returns a finished
        /// request; the bundle comes out through bundle, the request's abundle and onLoaded.
        /// </summary>
        public static MinigameForestallReq MinigameForestallRequestCreateAndBegin(string relPath, out AssetBundle bundle, Action<LocalCode, AssetBundle> onLoaded, bool dontCache)
        {
            MinigameForestallReq req = new MinigameForestallReq();
            LocalFileFullPath(relPath, out string fullPath);
            if (!File.Exists(fullPath))
                PersistentDataFileFullPath(FileConst.eAccessType.e_readonly, relPath, out fullPath);
            req.relPath = relPath;
            req.url = fullPath;
            bundle = AssetBundleLoader.LoadFromFile(fullPath);
            LocalCode code = bundle != null ? LocalCode.SUCCESS : LocalCode.FILE_FAILED;
            if (bundle != null)
                req.abundle = LoaderMgr.ABundleLoader.ABundleHolder.ABundleCache.Alloc(relPath, true, bundle);
            req.CallBack((int)code);
            onLoaded?.Invoke(code, bundle);
            return req;
        }

        /// <summary>
        /// Reads a text file of the package (or its downloaded copy) into the request's text; the
        /// text stays null when neither exists.
        /// </summary>
        public static void LoadTextAssetFileByPath(string relPath, Action<MinigameForestallReq> onLoaded)
        {
            MinigameForestallReq req = new MinigameForestallReq();
            LocalFileFullPath(relPath, out string fullPath);
            if (!File.Exists(fullPath))
                PersistentDataFileFullPath(FileConst.eAccessType.e_readonly, relPath, out fullPath);
            req.relPath = relPath;
            req.url = fullPath;
            if (File.Exists(fullPath))
                req.text = new TextAsset(File.ReadAllText(fullPath));
            req.CallBack(req.text != null ? (int)LocalCode.SUCCESS : (int)LocalCode.PATH_NOT_FOUND);
            onLoaded?.Invoke(req);
        }

        /// <summary>
        /// Takes the packed list of bundle ranges to clear. Its format is not described in the
        /// files and nothing here reads it, so it is left as it is.
        /// </summary>
        public static void PreHandleZipTextAsset(byte[] bytes)
        {
        }

        public static void LogErrorWithWarnType(string message, LocalCode code, int errorCode, string category)
        {
            Debug.LogError($"{message} ({code})");
            ReportInstance.ReportErrorCode(errorCode, category);
        }
    }
}
