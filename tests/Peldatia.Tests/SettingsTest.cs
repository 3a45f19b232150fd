using System;
using System.IO;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 22: music, sound and language switched on the settings screen, and kept after a restart.</summary>
    public class SettingsTest
    {
        [Fact]
        public void MusicSoundAndLanguageSwitchAndAreKept()
        {
            // Nothing is saved before the first guide is done; the system settings asset turns it off.
            var (data, assets) = GameHost.NewGame("{\"UseGuide\": false}");
            var first = GameHost.RunProcess(data, assets, "frames 60", "click Anchor/Agree", GameHost.LogIn, "frames 240",
                "click UIHomePageView/Go_Mid/Btn_Setting", "frames 30", "tree AudioGroup",
                // Asking to wipe the game and then saying no leaves it be.
                "click Go_Reset/Btn_Reset", "click Go_ResetTips/Btn_CloseReset",
                "click Go_Music/Btn_Music", "click Go_Sound/Btn_Sound", "click Go_Language/Btn_Language", "frames 10",
                "click UISettingView/Btn_Close", "frames 30",
                "click Slider_BehaviorBg/Btn_Behavior", "frames 30", "show UITimeBehaviorView/ContentBg/Tx_EventName");
            var again = GameHost.RunProcess(data, assets, "frames 300", "show Go_Mid/Btn_MainTask",
                "click Slider_BehaviorBg/Btn_Behavior", "frames 30", "show UITimeBehaviorView/ContentBg/Tx_EventName", "tree AudioGroup",
                // Saying yes wipes the game, its cloud copy included.
                "click UIHomePageView/Go_Mid/Btn_Setting", "frames 30", "click Go_Reset/Btn_Reset", "click Go_ResetTips/Btn_SureReset", "frames 30", "show Go_MoneyBg");

            // Music and click sounds played before the switches.
            Assert.Contains("Audio/bgm_hospital", first);
            Assert.Contains("Audio/sfx_click", first);
            // The next screen opened speaks the other language.
            Assert.Contains("Tx_EventName: 在病房休息", first);
            // After a restart: no music, no sound, and the home page in that language from the start.
            Assert.Contains("进入状态GameWorld", again);
            Assert.DoesNotContain("Audio/", again);
            Assert.Matches(@"Btn_MainTask/Tx_Task: \p{IsCJKUnifiedIdeographs}", again);
            Assert.Contains("Tx_EventName: 在病房休息", again);
            // Then the game leaves (to restart) and takes no more commands.
            Assert.DoesNotContain("Tx_Money", again);
            Assert.Equal("{}", File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")).Trim());
        }
    }
}
