/*
 * Wraps the player's SettingData for the settings screen and passes each set call through to the
 * data object, which saves it. On the first load both audio values are switched on if both are
 * still off, before the channels and language are applied.
 */
using Peldatia.Framework;

namespace Peldatia.Game
{
    /// <summary>
    /// Loads the player's settings and applies the saved audio state to the channels and the saved
    /// language to the texts when it is created.
    /// </summary>
    public class SettingModel : Model
    {
        public SettingData SettingData { get; private set; }

        public SettingModel(GamePlayer player) : base(player)
        {
            SettingData = LocalDataExtension.GetData<SettingData>(player.playerID, 0);
            // With no stored data the constructor returns before touching audio or language, and
            // SettingData stays null.
            if (SettingData == null)
            {
                return;
            }
            int sound = SettingData.sound;
            int bgm = SettingData.bgm;

            // For example, a fresh record with bgm 0 and sound 0 gets both set to 1, but if either
            // is already 1 neither changes. isFrist is set to 1 first, so this block runs only
            // once.
            if (SettingData.isFrist == 0)
            {
                SettingData.SetFirst(1);

                if (sound == 0 && bgm == 0)
                {
                    SettingData.SetBGM(1);
                    SettingData.SetSound(1);
                    // The values are read again so that the channel calls below use the stored
                    // values.
                    sound = SettingData.sound;
                    bgm = SettingData.bgm;
                }
            }

            AudioT.SetEffectChannelState(sound == 1);
            AudioT.SetBgChannelState(bgm == 1);
            LanguageData.ChangeLanguage(SettingData.languageId);
        }

        public void SetBgmState(int state)
        {
            SettingData.SetBGM(state);
        }

        public void SetSoundState(int state)
        {
            SettingData.SetSound(state);
        }

        public void SetLanguageIndex(int index)
        {
            SettingData.SetLanguage(index);
        }

        public int GetLang()
        {
            return SettingData.languageId;
        }
    }
}
