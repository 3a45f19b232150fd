using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 12: a riot started from the GM console (on through SystemSetting.EnableGM) is put down with darts.</summary>
    public class RiotTest
    {
        static int Diamonds(string output) =>
            int.Parse(Regex.Matches(output, @"Tx_Diamond: ([\d,]+)").Last().Groups[1].Value.Replace(",", ""));

        [Fact]
        public void DartsPutDownARiotAndItsPatientsGoToTheBlackHouse()
        {
            var (data, assets) = GameHost.NewGame("{ \"EnableGM\": true }");
            var darts = Enumerable.Repeat(new[] { "click Tran_Skill/Child00/Btn", "frames 50" }, 6).SelectMany(c => c);
            var output = GameHost.RunProcess(data, assets, new[]
            {
                // The guide's two talks, then the first bus brings patients to their beds.
                "frames 60", "click Anchor/Agree", "frames 240", "click MaskRoot", "frames 90", "click MaskRoot", "frames 3000",
                "show Go_DiamondBg", "click UIHomePageView/Btn_Gm", "frames 10", "click Content/BtnRiot", "click UIGMView/BtnClose",
                "frames 30", "show UIRiotView", "show Go_RiotTimeTipBg",
            }.Concat(darts).Concat(new[]
            {
                "frames 30", "show UIRiotView", "show Go_DiamondBg", "click UIRiotView/Btn_Close", "frames 30",
                "show Go_Riot3xTipBg", "tree #Layer-FullScreen",
            }).ToArray());

            // The riot screen shows the rioters and the dart skill; the home page counts down.
            var rioters = int.Parse(Regex.Match(output, @"Go_InRiot/Tx_Right: x(\d+)").Groups[1].Value);
            Assert.True(rioters > 0);
            Assert.Contains("Tran_Skill/Child00/Name: Tranquilizer dart", output);
            Assert.Matches(@"Tx_RiotTime: 00d 00h 00m \d\ds", output);
            // Each dart (2 diamonds) knocks one rioter out into the black house; with all of them down the riot is won.
            Assert.Equal(rioters, Regex.Matches(output, @"状态:BlackHouse 开始").Count);
            Assert.Contains("Go_Success/Image/Tx_SuccessNum", output);
            var spent = Diamonds(output.Substring(0, output.IndexOf("Go_InRiot", StringComparison.Ordinal))) - Diamonds(output);
            Assert.True(spent >= 2 * rioters, $"{spent} diamonds for {rioters} rioters");
            // Closing the result ends the riot: the screen goes and the won riot's income boost runs.
            Assert.Matches(@"Tx_Riot3xTime: 00d 00h 0\dm \d\ds", output);
            Assert.DoesNotContain("#Layer-FullScreen/UIRiotView", output.Substring(output.LastIndexOf("Root/UIRoot/#Layer-FullScreen", StringComparison.Ordinal)));
        }
    }
}
