using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 12: a riot started from the GM console (on through SystemSetting.EnableGM), won with darts or lost.</summary>
    public class RiotTest
    {
        static int Diamonds(string output) =>
            int.Parse(Regex.Matches(output, @"Tx_Diamond: ([\d,]+)").Last().Groups[1].Value.Replace(",", ""));

        /// <summary>A new game's riot, started once the first bus has brought patients, then the given commands.</summary>
        static string Riot(IEnumerable<string> then)
        {
            var (data, assets) = GameHost.NewGame("{ \"EnableGM\": true }");
            return GameHost.RunProcess(data, assets, new[]
            {
                // The guide's two talks, then the first bus brings patients to their beds.
                "frames 60", "click Anchor/Agree", GameHost.LogIn, "frames 240", "click MaskRoot", "frames 90", "click MaskRoot", "frames 3000",
                "show Go_DiamondBg", "click UIHomePageView/Btn_Gm", "frames 10", "click Content/BtnRiot", "click UIGMView/BtnClose",
                "frames 30", "show UIRiotView", "show Go_RiotTimeTipBg",
            }.Concat(then).ToArray());
        }

        static int Rioters(string output) => int.Parse(Regex.Match(output, @"Go_InRiot/Tx_Right: x(\d+)").Groups[1].Value);

        [Fact]
        public void DartsPutDownARiotAndItsPatientsGoToTheBlackHouse()
        {
            var darts = Enumerable.Repeat(new[] { "click Tran_Skill/Child00/Btn", "frames 50" }, 6).SelectMany(c => c);
            var output = Riot(darts.Concat(new[]
            {
                "frames 30", "show UIRiotView", "show Go_DiamondBg", "click UIRiotView/Btn_Close", "frames 30",
                "show Go_Riot3xTipBg", "tree #Layer-FullScreen",
            }));

            // The riot screen shows the rioters and the dart skill; the home page counts down.
            var rioters = Rioters(output);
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

        [Fact]
        public void ALostRiotsRiotersAreTakenAwayByThePoliceWhoThenLeave()
        {
            // No dart: the riot runs out and is lost; closing its result calls the police car.
            var parts = Riot(new[] { "frames 1000", "show UIRiotView", "click UIRiotView/Btn_Close", "frames 30",
                "tree UISpeedUpView", "click part-1", "frames 300", "tree UISpeedUpView" }).Split("no active object at part-");

            Assert.Contains("Go_Fail/Image/Tx_FailNum", parts[0]);
            Assert.Contains("#Layer-Tip/UISpeedUpView/Btn_SpeedUp", parts[0]);
            // The rioters wait for the police; an officer takes each, and with all taken the car
            // leaves and its speed-up button goes.
            Assert.Equal(Rioters(parts[0]), Regex.Matches(parts[0] + parts[1], @"状态:PoliceTakePatient 开始").Count);
            Assert.DoesNotContain("不支处理的病人事件状态", parts[0] + parts[1]);
            Assert.DoesNotContain("UISpeedUpView", parts[1]);
        }
    }
}
