using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 26: a cut-scene under its mask plays through the Timeline stand-in, ends, and the game goes on.</summary>
    public class CutSceneTest
    {
        static int Diamonds(Match m) => int.Parse(m.Groups[1].Value.Replace(",", ""));

        [Fact]
        public void TheFountainCutScenePlaysOnceEndsAndPays()
        {
            // The GM console's CG button plays the fountain cut-scene; its end pays 2 diamonds.
            var (data, assets) = GameHost.NewGame("{\"UseGuide\": false, \"EnableGM\": true}");
            var output = GameHost.RunProcess(data, assets, "frames 60", "click Anchor/Agree", GameHost.LogIn, "frames 240",
                "show Go_DiamondBg/Tx_Diamond", "click UIHomePageView/Btn_Gm", "frames 10",
                // A second tap while it plays starts no second one.
                "click Content/BtnCG", "click Content/BtnCG", "frames 2", "tree UICgMaskView",
                "frames 120", "tree #Layer-Tip", "show Go_DiamondBg/Tx_Diamond",
                "click UIGMView/BtnClose", "frames 30", "click Slider_BehaviorBg/Btn_Behavior", "frames 30", "tree #Layer-FullScreen");

            Assert.Contains("UICgMaskView/MaskRoot/Btn_Skip", output);
            var diamonds = Regex.Matches(output, @"Tx_Diamond: ([\d,]+)");
            Assert.Equal(2, diamonds.Count);
            Assert.Equal(Diamonds(diamonds[0]) + 2, Diamonds(diamonds[1]));
            // The mask closes with the end and the home page's buttons work again.
            var tip = output.Substring(output.LastIndexOf("Root/UIRoot/#Layer-Tip", StringComparison.Ordinal));
            Assert.DoesNotContain("UICgMaskView", tip);
            Assert.Contains("#Layer-FullScreen/UITimeBehaviorView", output);
        }
    }
}
