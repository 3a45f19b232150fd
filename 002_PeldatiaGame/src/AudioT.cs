using UnityEngine;
using Random = UnityEngine.Random;
using Peldatia.Framework;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    public static class AudioT
    {
        public static ulong PlayGeneralAudio(uint id, AudioChannel channel = AudioChannel.SceneEffect, int loop = 1)
        {
            var audioRes = Table<tAudioRes>.FindItemByID(id);
            // 0 is returned when the id is not found in the table.
            ulong handle = 0;
            if (audioRes != null)
            {
                handle = AudioManager.PlaySound(audioRes.path, channel, loop);
            }

            return handle;
        }

        public static void PlayGeneralAudio(tAudioRes cfg, AudioChannel channel = AudioChannel.SceneEffect)
        {
            AudioManager.PlaySound(cfg.path, channel);
        }

        /// <summary>
        /// 同步游戏设置界面背景音乐和游戏内音效的开关状态
        /// </summary>
        /// <param name="bgstate"> 确认要同步背景音乐开关，1代表开启，0代表关闭</param>
        /// <param name="effectstate"> 确认要同步游戏内音效开关，1代表开启，0代表关闭</param>
        public static void CheckSetPlayAudio(int bgstate, int effectstate)
        {
            SetBgChannelState(bgstate == 1);
            SetEffectChannelState(effectstate == 1);
        }

        /// <summary>
        /// 修改游戏内音效的开启状态，传值为true 是开启游戏内音效，传值为false 是关闭游戏内音效
        /// </summary>
        /// <param name="state"> 游戏内音效的开启状态，传值为true 是开启游戏内音效，传值为false 是关闭游戏内音效</param>
        public static void SetEffectChannelState(bool state)
        {
            // Every channel except Background counts as sound effects, so channels added to the enum
            // later are included too.
            foreach (AudioChannel channel in System.Enum.GetValues(typeof(AudioChannel)))
            {
                if (channel != AudioChannel.Background)
                {
                    AudioManager.SetChannelActivate(channel, state);
                }
            }
        }

        /// <summary>
        /// 修改背景音乐的开启状态，传值为true 是开启背景音乐，传值为false 是关闭背景音乐
        /// </summary>
        /// <param name="state">背景音乐的开启状态，传值为true 是开启背景音乐，传值为false 是关闭背景音乐</param>
        public static void SetBgChannelState(bool state)
        {
            AudioManager.SetChannelActivate(AudioChannel.Background, state);
        }

        public static void PlayBGM(uint id)
        {
            AudioManager.StopChannel(AudioChannel.Background);
            // When playback ends, the callback calls PlayBGM again with the same id, so the music
            // loops until the channel is stopped.
            AudioManager.PlaySound(Table<tAudioRes>.FindItemByID(id).path, AudioChannel.Background, 1, () =>
            {
                PlayBGM(id);
            });
        }
    }
}
