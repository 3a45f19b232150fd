using System.Collections.Generic;

namespace Peldatia.Framework
{
    /// <summary>
    /// Resources waiting to be released, grouped by layer and then by asset path; SceneMgr empties
    /// it when a scene is set up.
    /// </summary>
    public static class RecycleBin
    {
        internal static readonly Dictionary<int, List<KeyValuePair<string, List<UnityEngine.Object>>>> _resourcesGarbage =
            new Dictionary<int, List<KeyValuePair<string, List<UnityEngine.Object>>>>();
    }
}
