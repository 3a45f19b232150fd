using System.IO;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Path rules of the loader: relative asset paths to full paths and asset suffixes.
    /// </summary>
    public class GlobalConfig
    {
        public static GlobalConfig instance { get; } = new GlobalConfig();

        /// <summary>
        /// Full path of a package file given relative to the platform folder.
        /// </summary>
        public LocalCode TryPathToGlobalPath(FileConst.eAccessType accessType, string relPath, out string globalPath)
        {
            return MinigameOnlineAssetMgr.LocalFileFullPath(relPath, out globalPath);
        }

        /// <summary>
        /// The suffix the asset is stored with: its own extension.
        /// </summary>
        public static string GetSuggestUnityResourceSuffix(string assetPath)
        {
            return Path.GetExtension(assetPath);
        }

        /// <summary>
        /// Asset paths here are already the real file paths.
        /// </summary>
        public static string UpdateFileRealPath(string assetPath)
        {
            return assetPath;
        }
    }
}
