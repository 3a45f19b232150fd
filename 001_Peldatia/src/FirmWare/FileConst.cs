namespace Peldatia.FirmWare
{
    /// <summary>
    /// File names and folders of the bundle layout under the platform folder.
    /// </summary>
    public static class FileConst
    {
        /// <summary>
        /// How a file is reached: read-only files ship inside the package.
        /// </summary>
        public enum eAccessType
        {
            e_readonly
        }

        /// <summary>
        /// Folder of the bundles built by Unity type; they sit at the root of the platform folder.
        /// </summary>
        public const string u3d_type_follow_folder = "";

        public const string shader_ab_name = "shaders";

        /// <summary>
        /// Unity names the manifest bundle after the platform folder it builds into.
        /// </summary>
        public static string ConfigBundleFilePath => ABundlePath.StreamingFolderNameInPlatform;
    }
}
