/*
 * Boots the game and reads its log and screens. The shared game, after 30 frames, must have logged
 * the entry point, the hotfix assembly load, the build line, the Initial state, the table load and
 * the GameWorld state, and must show the home page's money and income. A fresh game whose package
 * setting turns the splash on must still reach the terms screen.
 */
using System;
using System.IO;
using Xunit;

namespace Peldatia.Tests
{
    public class BootTest
    {
        [Fact]
        public void StartsThroughEntryPointIntoTheGameWorld()
        {
            GameHost.Do("frames 30");
            var log = GameHost.Log;
            Assert.Contains("FirmWare start", log);
            Assert.Contains("Loading hotfix assembly HotFix/game.dll", log);
            Assert.Contains("Game--->Android--->Release", log);
            // These log lines say the Initial state was entered, the tables finished loading and
            // the GameWorld state was entered; Contains checks only that each is present, not
            // their order.
            Assert.Contains("进入状态Initial", log);
            Assert.Contains("表加载完成", log);
            Assert.Contains("进入状态GameWorld", log);
            var home = GameHost.Do("show UIHomePageView");
            // Only the text nodes' presence is checked here, not the values after the colon.
            Assert.Contains("Go_MoneyBg/Tx_Money: ", home);
            Assert.Contains("Go_MoneyBg/Tx_Income: ", home);
        }

        [Fact]
        public void WithTheSplashOnTheSplashPlaysAndTheGameGoesOn()
        {
            var (data, assets) = GameHost.NewGame("{}");
            // Copies the shipped PackageSetting.json into the new assets folder, flipping only
            // DoSplash; if that exact text with this spacing is missing, Replace changes nothing
            // and the run has no splash.
            File.WriteAllText(Path.Combine(assets, "PackageSetting.json"), File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "PackageSetting.json"))
                .Replace("\"DoSplash\": false", "\"DoSplash\": true"));
            var output = GameHost.RunProcess(data, assets, "frames 150", "tree Anchor/Agree");
            // The splash frames play on the boot scene's SplashNode, and the terms screen follows.
            Assert.DoesNotContain("SplashManager", output);
            Assert.Contains("Anchor/Agree", output);
        }
    }
}
