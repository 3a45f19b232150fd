using System;
using System.Collections;
using System.IO;
using Peldatia.Base;
using UnityEngine;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Local file side of MinigameOnlineAssetMgr that LoaderMgr uses: package files live under
    /// the platform folder of StreamingAssets, patched ones under the same folder of the hot-update
    /// folder (ABundlePath.PatcherFolder).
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
            fullPath = Path.Combine(ABundlePath.PatcherFolder, ABundlePath.StreamingFolderNameInPlatform, relPath);
            return LocalCode.SUCCESS;
        }

        /// <summary>
        /// The file's full path where a patch brought it, else in the package (which may not hold
        /// it either).
        /// </summary>
        internal static string PatchedOrPackagePath(string relPath)
        {
            PersistentDataFileFullPath(FileConst.eAccessType.e_readonly, relPath, out string fullPath);
            if (!File.Exists(fullPath))
                LocalFileFullPath(relPath, out fullPath);
            return fullPath;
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
        /// Loads a bundle from its patched or package file and returns a finished request; a
        /// mini-game (WebGL) has no such files and downloads the bundle from its platform's CDN
        /// (PackageSetting.BytegameCDN), finishing the request then. The bundle comes out through
        /// bundle (local files only), the request's abundle and onLoaded.
        /// </summary>
        public static MinigameForestallReq MinigameForestallRequestCreateAndBegin(string relPath, out AssetBundle bundle, Action<LocalCode, AssetBundle> onLoaded, bool dontCache)
        {
            MinigameForestallReq req = new MinigameForestallReq();
            string fullPath = PatchedOrPackagePath(relPath);
            req.relPath = relPath;
            req.url = fullPath;
            Action<int, AssetBundle> finish = delegate (int responseCode, AssetBundle loaded)
            {
                LocalCode code = loaded != null ? LocalCode.SUCCESS : LocalCode.FILE_FAILED;
                if (loaded != null)
                    req.abundle = LoaderMgr.ABundleLoader.ABundleHolder.ABundleCache.Alloc(relPath, true, loaded);
                req.CallBack((int)code);
                onLoaded?.Invoke(code, loaded);
            };
            bundle = null;
            if (!File.Exists(fullPath) && CommonUtility.IsWebGL)
            {
                req.url = PackageSetting.Instance.BytegameCDN + "/" + relPath;
#if UNITY_WEBGL && WEIXINMINIGAME
                WechatABDownload.DownloadFile(req, finish);
#else
                TiktokAssetDownload.DownloadFile(req.url, finish);
#endif
                return req;
            }
            bundle = AssetBundleLoader.LoadFromFile(fullPath);
            finish(0, bundle);
            return req;
        }

        /// <summary>
        /// Reads a text file of a patch or the package into the request's text; the
        /// text stays null when neither exists. A mini-game (WebGL) first downloads the file into
        /// the download cache.
        /// </summary>
        public static void LoadTextAssetFileByPath(string relPath, Action<MinigameForestallReq> onLoaded)
        {
            string fullPath = PatchedOrPackagePath(relPath);
            if (!File.Exists(fullPath) && CommonUtility.IsWebGL)
            {
                MonoBehaviourInstance.StartCoroutine(ReadDownloadedText(Forestall(relPath), onLoaded));
                return;
            }
            MinigameForestallReq req = new MinigameForestallReq();
            req.relPath = relPath;
            req.url = fullPath;
            ReadText(req, onLoaded);
        }

        /// <summary>
        /// Waits for the download; the request's relPath is the file's full path in the cache.
        /// </summary>
        private static IEnumerator ReadDownloadedText(MinigameForestallReq req, Action<MinigameForestallReq> onLoaded)
        {
            yield return req;
            req.url = req.relPath;
            ReadText(req, onLoaded);
        }

        private static void ReadText(MinigameForestallReq req, Action<MinigameForestallReq> onLoaded)
        {
            if (File.Exists(req.url))
                req.text = new TextAsset(File.ReadAllText(req.url));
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
