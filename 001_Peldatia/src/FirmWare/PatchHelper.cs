using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Peldatia.FirmWare
{
    public static partial class Patcher
    {
        /// <summary>
        /// version.data of a patch: the extension (install kind) per platform, the name of its
        /// diff part and its files, relative to the patch's folder on the server.
        /// </summary>
        internal class PatchVersionData
        {
            public Dictionary<string, string> extensions;

            public string diffName;

            public string[] files;

            public string Extension(string platformName)
            {
                return extensions != null && extensions.TryGetValue(platformName, out var extension) ? extension : null;
            }
        }

        /// <summary>
        /// File steps of the patch flow. Downloads land in OnlineAssetMgr's cache folder; an
        /// installed patch folder holds a mark file and its files are copied to the hot-update
        /// folder that ABundlePath reads.
        /// </summary>
        internal static class PatchHelper
        {
            private const string InstalledMark = "patch.installed";

            private static string CachePath(string relPath)
            {
                return Path.Combine(PersistentDataPath.GetRootPath(), "files/assets/cache/download", relPath);
            }

            public static bool IsPatchIncomplete(string patchDir)
            {
                return !File.Exists(Path.Combine(patchDir, InstalledMark));
            }

            /// <summary>
            /// Waits for the download of version.data, downloads the files it lists and gathers
            /// them in the versioned folder files/patching/VERSION, then reports whether all arrived.
            /// </summary>
            public static void DownloadVersionData(OnlineAssetMgr.ForestallReq req, VersionBrief brief, int version, Action<bool> onDone)
            {
                EngineCoroutine.StartCo(WaitDownload(req, version, onDone));
            }

            private static IEnumerator WaitDownload(OnlineAssetMgr.ForestallReq req, int version, Action<bool> onDone)
            {
                yield return req;
                PatchVersionData data = req.code == 0 ? ReadVersionData(req) : null;
                string[] files = data?.files ?? new string[0];
                List<OnlineAssetMgr.ForestallReq> reqs = files.Select(file => OnlineAssetMgr.Forestall("patching_" + version + "/" + file)).ToList();
                foreach (OnlineAssetMgr.ForestallReq fileReq in reqs)
                    yield return fileReq;
                bool success = data != null && reqs.All(fileReq => fileReq.code == 0);
                string versionDir = Path.Combine(PersistentDataPath.GetRootPath(), "files/patching", version.ToString());
                for (int i = 0; success && i < files.Length; i++)
                {
                    string target = Path.Combine(versionDir, files[i]);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(CachePath(reqs[i].relPath), target, true);
                }
                onDone(success);
            }

            public static PatchVersionData ReadVersionData(OnlineAssetMgr.ForestallReq req)
            {
                string path = CachePath(req.relPath);
                return File.Exists(path) ? JsonConvert.DeserializeObject<PatchVersionData>(File.ReadAllText(path)) : null;
            }

            public static string ReadDiffName(string relPath)
            {
                string path = CachePath(relPath);
                return File.Exists(path) ? JsonConvert.DeserializeObject<PatchVersionData>(File.ReadAllText(path))?.diffName : null;
            }

            /// <summary>
            /// True once the diff part has been downloaded.
            /// </summary>
            public static bool DownloadDiffPart(OnlineAssetMgr.ForestallReq req)
            {
                return req.finish && req.code == 0;
            }

            public static void PrepareDiff(string patchDir, string diffDir)
            {
                Directory.CreateDirectory(patchDir);
                Directory.CreateDirectory(diffDir);
            }

            /// <summary>
            /// The diff's files replace those of the patch folder.
            /// </summary>
            public static void ApplyDiff(string patchDir, string diffDir)
            {
                CopyFiles(diffDir, patchDir);
            }

            public static void InstallPatchFrom(string fromDir, string patchDir, bool success, IPatcherUI ui)
            {
                if (Directory.Exists(fromDir))
                    CopyFiles(fromDir, patchDir);
                InstallPatch(patchDir, success, ui);
            }

            /// <summary>
            /// Copies the patch into the hot-update folder, marks it installed, writes the latest
            /// version into the version file and ends the patch run; success is passed on as the
            /// finish's hashUpdate.
            /// </summary>
            public static void InstallPatch(string patchDir, bool success, IPatcherUI ui)
            {
                CopyFiles(patchDir, ABundlePath.PatcherFolder);
                File.WriteAllText(Path.Combine(patchDir, InstalledMark), DateTime.UtcNow.ToString("o"));
                File.Delete(AssetLoadCtrlLib.VersionFile);
                OnlineAssetMgr.InitPatchVersion((uint)AssetLoadCtrlLib.OverrideVersionValue().latest, delegate
                {
                    ui.OnStageChange(Stage.UpdateCompleted);
                    OnPatchCompleted(new[] { FirPatchCompleteCode.UpdateSucc }, success);
                });
            }

            private static void CopyFiles(string fromDir, string toDir)
            {
                foreach (string file in Directory.GetFiles(fromDir, "*", SearchOption.AllDirectories))
                {
                    if (Path.GetFileName(file) == InstalledMark) continue;
                    string target = Path.Combine(toDir, Path.GetRelativePath(fromDir, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target, true);
                }
            }
        }
    }
}
