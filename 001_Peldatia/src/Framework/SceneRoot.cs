using UnityEngine;

namespace Peldatia.Framework
{
    public class SceneRoot : MonoBehaviour
    {
        /// <summary>
        /// The root of a map registers itself as the current scene root when the map is loaded.
        /// </summary>
        private void Awake()
        {
            SceneMgr.CurSceneRoot = this;
        }
    }
}
