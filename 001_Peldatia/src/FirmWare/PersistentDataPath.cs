using UnityEngine;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Root of the game's writable files (patch cache, downloads, config).
    /// </summary>
    public static class PersistentDataPath
    {
        public static string GetRootPath()
        {
            return Application.persistentDataPath;
        }
    }
}
