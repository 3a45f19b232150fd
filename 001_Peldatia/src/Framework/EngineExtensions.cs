//-------------------------------------------------------------------------------
namespace Peldatia.Framework
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    public static partial class EngineExtensions
    {
        /// <summary>
        /// Static pause state, shared by every caller of SetPauseGame.
        /// </summary>
        static bool _isPause;
        /// <summary>
        /// Stored as a queue, so saved states come back in the order they were saved.
        /// </summary>
        static Queue<bool> _audioChannelStatus;
        public static extern void SetPauseGame(bool pause);
    }
}
