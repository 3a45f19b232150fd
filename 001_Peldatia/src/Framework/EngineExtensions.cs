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
        /// <summary>
        /// Pausing stops game time and mutes every audio channel, saving whether each was on;
        /// resuming restores time and those saved states. A repeated call does nothing.
        /// </summary>
        public static void SetPauseGame(bool pause)
        {
            if (_isPause == pause)
                return;
            _isPause = pause;
            UnityEngine.Time.timeScale = pause ? 0f : 1f;
            foreach (AudioChannel channel in System.Enum.GetValues(typeof(AudioChannel)))
            {
                if (pause)
                {
                    _audioChannelStatus.Enqueue(AudioManager.ChannelIsActivated(channel));
                    AudioManager.SetChannelActivate(channel, false);
                }
                else
                {
                    AudioManager.SetChannelActivate(channel, _audioChannelStatus.Dequeue());
                }
            }
        }
    }
}
