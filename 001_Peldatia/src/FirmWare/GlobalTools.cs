using UnityEngine;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Object lifetime helpers; a missing (null or destroyed) object is skipped.
    /// </summary>
    public static class GlobalTools
    {
        public static void DontDestroy(Object obj)
        {
            if (obj) Object.DontDestroyOnLoad(obj);
        }

        public static void DestroyObject(Object obj)
        {
            if (obj) Object.Destroy(obj);
        }
    }
}
