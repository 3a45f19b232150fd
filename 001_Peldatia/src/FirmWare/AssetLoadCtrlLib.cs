using System.IO;
using Peldatia.Base;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Version control of the patch flow. With no version server reachable, the server's record
    /// is the package itself: its base version is the latest, so nothing is offered for download.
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
        /// Asset version the installed files are at; with no patch installed, the base version.
        /// </summary>
        public static uint BENCHMARK_ASSET_UP_VERSION => PATCH_VERSION;

        private static string CacheFolder => PersistentDataPath.GetRootPath() + "/files/assets/cache/download";

        /// <summary>
        /// The version record for the given base version.
        /// </summary>
        internal static Repository OverrideVersionValue(uint patchVersion)
        {
            return new Repository
            {
                patchFrom = (int)patchVersion,
                latest = (int)patchVersion,
                downloadRoot = PackageSetting.Instance.CDNAddress,
                force = false,
                errcode = 0
            };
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
                errcode = repo.errcode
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
