using System;
using System.IO;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// File-system helpers of the patch flow.
    /// </summary>
    public static class IO
    {
        /// <summary>
        /// Deletes the folder with everything in it, if it exists, then calls onDone.
        /// </summary>
        public static void DeleteFolder(string path, Action onDone)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            onDone?.Invoke();
        }
    }
}
