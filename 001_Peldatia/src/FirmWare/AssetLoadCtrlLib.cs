using System;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json;
using Peldatia.Base;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Version control of the patch flow. The patch server at PackageSetting.CDNAddress holds the
    /// client's version record (repository/VersionRepositoryID.json, a Repository) and the version
    /// file of its latest assets (PLATFORM/version.txt, a VersionInfo). With no address set, the
    /// record is the package itself: the installed version is the latest, so nothing is offered.
    /// </summary>
    public static class AssetLoadCtrlLib
    {
        /// <summary>
        /// Downloads allowed in flight at once.
        /// </summary>
        public const int MAX_PARKING_DOWNLOAD = 4;

        private static VersionBrief _current;

        /// <summary>
        /// Version of the base package (PackageSetting's 底包版本号).
        /// </summary>
        public static uint PATCH_VERSION => PackageSetting.Instance.PkgVersionCode;

        /// <summary>
        /// Asset version the installed files are at: the low half of the version file's header
        /// (see OnlineAssetMgr.InitPatchVersion) while its high half is this base version; with no
        /// patch installed, the base version.
        /// </summary>
        public static uint BENCHMARK_ASSET_UP_VERSION
        {
            get
            {
                uint header = File.Exists(VersionFile) && new FileInfo(VersionFile).Length >= 4 ? BitConverter.ToUInt32(File.ReadAllBytes(VersionFile), 0) : 0;
                return header >> 16 == (PATCH_VERSION & 0xFFFF) ? header & 0xFFFF : PATCH_VERSION;
            }
        }

        /// <summary>
        /// The version file OnlineAssetMgr.InitPatchVersion writes.
        /// </summary>
        internal static string VersionFile => PersistentDataPath.GetRootPath() + "/files/Breezeyard.config";

        private static VersionInfo _latestInfo;

        private static readonly HttpClient Http = new HttpClient();

        private static string CacheFolder => PersistentDataPath.GetRootPath() + "/files/assets/cache/download";

        /// <summary>
        /// The version record for the given base version, read from the patch server; a server
        /// that can't be read throws.
        /// </summary>
        internal static Repository OverrideVersionValue(uint patchVersion)
        {
            string root = PackageSetting.Instance.CDNAddress;
            if (string.IsNullOrEmpty(root))
            {
                return new Repository
                {
                    patchFrom = (int)patchVersion,
                    latest = (int)BENCHMARK_ASSET_UP_VERSION,
                    downloadRoot = root,
                    force = false,
                    errcode = 0
                };
            }
            _latestInfo = JsonConvert.DeserializeObject<VersionInfo>(Fetch(root + "/" + ABundlePath.PlatformString + "/" + PatchConfig.VERSION_FILENAME));
            return JsonConvert.DeserializeObject<Repository>(Fetch(root + "/repository/" + PackageSetting.Instance.VersionRepositoryID + ".json"));
        }

        /// <summary>
        /// A file of the patch server: over HTTP, or from disk for a file:// address or a plain path.
        /// </summary>
        private static string Fetch(string url)
        {
            if (url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                return Http.GetStringAsync(url).GetAwaiter().GetResult();
            return File.ReadAllText(url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url);
        }

        /// <summary>
        /// Builds the brief of a patch run from a version record and keeps it as the current one.
        /// </summary>
        internal static VersionBrief OverrideVersionValue(Repository repo)
        {
            _current = new VersionBrief
            {
                CurVersion = BENCHMARK_ASSET_UP_VERSION,
                buildIn = (int)PATCH_VERSION,
                version = (int)BENCHMARK_ASSET_UP_VERSION,
                latest = repo.latest,
                patchFrom = repo.patchFrom,
                downRoot = repo.downloadRoot,
                forceUpdate = repo.force,
                errcode = repo.errcode,
                PatchingInfo = _latestInfo
            };
            return _current;
        }

        /// <summary>
        /// The brief of the current patch run, null before one started.
        /// </summary>
        internal static VersionBrief OverrideVersionValue()
        {
            return _current;
        }

        /// <summary>
        /// True when the asset has been downloaded into the cache; size is its length in bytes.
        /// </summary>
        public static bool QueryPatchAssetCache(string relPath, out long size)
        {
            FileInfo file = new FileInfo(Path.Combine(CacheFolder, relPath));
            size = file.Exists ? file.Length : 0;
            return file.Exists;
        }

        /// <summary>
        /// True when the asset is in the cache with at least minSize bytes.
        /// </summary>
        public static bool QueryPatchAssetCache(string relPath, uint minSize)
        {
            return QueryPatchAssetCache(relPath, out long size) && size >= minSize;
        }

        /// <summary>
        /// Reports a finished patch when no one waits for it.
        /// </summary>
        public static void NotifyWhenDoneUpatch()
        {
            PlayerLog.Send("patch_done", BENCHMARK_ASSET_UP_VERSION.ToString());
        }
    }
}
