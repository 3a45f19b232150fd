using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 25: tips from the cash station's diamond button, in a new game of its own.</summary>
    public class TipsTest
    {
        [Fact]
        public void ATipShowsAndFadesAndTheNotEnoughDialogCloses()
        {
            var data = Path.Combine(Path.GetTempPath(), "peldatia-tips-" + Guid.NewGuid().ToString("N"));
            var buy = new[] { "click Btn_Patient", "frames 20", "click UICashStationView/Content/Btn_Diamond", "frames 10" };
            var commands = new List<string> { "frames 60", "click Anchor/Agree", GameHost.LogIn, "frames 240" };
            commands.AddRange(buy);
            commands.AddRange(new[] { "show #Layer-Tip", "frames 150", "show #Layer-Tip", "show Go_DiamondBg" });
            // A new game's 50 diamonds pay for ten buses at 5 each; the eleventh is one too many.
            for (int i = 0; i < 10; i++) commands.AddRange(buy);
            commands.AddRange(new[] { "show #Layer-Tip", "click UIBtnTipsView/Content/tips/BottomPanel/CancelBtn", "frames 20", "tree #Layer-Tip" });
            var output = GameHost.RunProcess(data, null, commands.ToArray());

            var parts = output.Split("Go_DiamondBg/Tx_Diamond: 45");
            Assert.Equal(2, parts.Length);
            // The tip shows what the diamonds bought, and five seconds later it has faded away.
            Assert.Single(Regex.Matches(parts[0], @"UITipsView/Content/tip_item\S*/content: Got \d+!"));
            // Without enough diamonds the dialog offers the shop; its cancel button closes it.
            Assert.Contains("UIBtnTipsView/Content/tips/HeadPanel/title: Not enough", parts[1]);
            Assert.Contains("UIBtnTipsView/Content/tips/BottomPanel/YesBtn/txt: Go to shop", parts[1]);
            Assert.DoesNotContain("UIBtnTipsView", parts[1].Substring(parts[1].LastIndexOf("Root/UIRoot/#Layer-Tip\n", StringComparison.Ordinal)));
        }
    }
}
