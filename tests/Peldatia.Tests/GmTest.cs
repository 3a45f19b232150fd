using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 24: the GM console, shown on the home page when SystemSetting.EnableGM is on.</summary>
    public class GmTest
    {
        static long Diamonds(string output) => GameHost.Number(output, @"Tx_Diamond: ([\d,]+)");

        [Fact]
        public void TypedCommandsChangeTheGameAndUnknownOnesAreReported()
        {
            // Off by default: the shared game has no GM button.
            Assert.DoesNotContain("UIHomePageView/Btn_Gm", GameHost.Do("tree UIHomePageView"));

            var (data, assets) = GameHost.NewGame("{ \"EnableGM\": true }");
            var output = GameHost.RunProcess(data, assets, "frames 60", "click Anchor/Agree", GameHost.LogIn, "frames 240",
                "show Go_DiamondBg", "click UIHomePageView/Btn_Gm", "frames 10",
                "type UIGMView/ItemInput 2,100", "click UIGMView/BtnSure", "frames 30", "show Go_DiamondBg",
                "type UIGMView/ItemInput 0,5", "click UIGMView/BtnSure",
                "type UIGMView/ItemInput closenode Btn_Shop", "click UIGMView/BtnSure",
                "type UIGMView/ItemInput frobnicate 3", "click UIGMView/BtnSure",
                // `openview 10` opens the gift-code screen (job 18); its code goes through the SDK's text check.
                "type UIGMView/ItemInput openview 10", "click UIGMView/BtnSure", "frames 10",
                "type MidPanel/input PELDATIA1", "click SelectPanel/btn_Confirm", "frames 10", "show UITipsView", "tree UIRoot/UISystemLoadingView(Clone)",
                "click SelectPanel/btn_Quit",
                "tree Go_Bottom", "click UIGMView/BtnClose", "frames 30", "tree #Layer-GM");

            // "id,count" adds that many of the item (2 is diamonds); a zero is refused.
            var shown = Regex.Matches(output, @"Tx_Diamond: [\d,]+");
            Assert.Equal(2, shown.Count);
            Assert.Equal(Diamonds(shown[0].Value) + 100, Diamonds(shown[1].Value));
            Assert.Contains("id或数量不能为0", output);
            // Any other line goes to the parser: closenode hides the named node, an unknown word is reported.
            Assert.Contains("UIHomePageView/Go_Bottom/Btn_Staff", output);
            Assert.DoesNotContain("Go_Bottom/Btn_Shop", output);
            Assert.Contains("未知GM命令:frobnicate", output);
            // The checked code goes on to the exchange, whose answer shows as a tip, and input is unlocked.
            Assert.Contains("content: " + Peldatia.FirmWare.Language.InvalidExchangeCode, output);
            Assert.DoesNotContain("UISystemLoadingView(Clone)/Content", output);
            Assert.DoesNotContain("#Layer-GM/UIGMView", output.Substring(output.LastIndexOf("Root/UIRoot/#Layer-GM", StringComparison.Ordinal)));
        }
    }
}
