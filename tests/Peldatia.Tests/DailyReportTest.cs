using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 16: the daily report is drawn up when a game day ends and shows from the home page.</summary>
    public class DailyReportTest
    {
        [Fact]
        public void ADayLaterTheNewsTipOpensTheReportOfThatDay()
        {
            // Guide off; the settings' GM switch gives the GM screen, whose button moves the clock an hour.
            var (data, assets) = GameHost.NewGame("{\"UseGuide\": false, \"EnableGM\": true}");

            var commands = new List<string> { "frames 100", "click Anchor/Agree", GameHost.LogIn, "frames 300",
                // Before any day has ended the statistics' news button has no report to open.
                "click Go_TopBtn/Btn_InCome", "frames 10", "click BgRoot/Btn_News", "frames 10", "click UIDailyReportView/Btn_Close",
                "click UIStatisticsView/Btn_Close", "frames 10", "click Btn_Gm", "frames 10" };
            for (int hour = 0; hour < 24; hour++) commands.Add("click Content/BtnTimeAdd");
            commands.AddRange(new[] { "click UIGMView/BtnClose", "frames 10",
                "click Btn_NewsTipsBg", "frames 30", "show UIDailyReportView", "click UIDailyReportView/Btn_Close",
                // The tip stays for 8 seconds.
                "frames 300", "tree Go_InfoTips" });
            var output = GameHost.RunProcess(data, assets, commands.ToArray());

            Assert.Contains("no active object at UIDailyReportView/Btn_Close", output);
            Assert.Contains("DateTween/Tx_Days: <color=#FFDB4A>1</color> days", output);
            Assert.Contains("DateTween/Tx_Hospital: Green Hill Clinic daily news", output);
            Assert.Contains("Go_Keyword(Clone)/Keyword: Income rising", output);
            Assert.Contains("EventTween/Tx_News: A quiet day at the clinic.", output);
            Assert.Contains("Go_Mail(Clone)/TxMail: ", output);
            Assert.Contains("CheckOutTween/Tx_CheckOut: 0 went home", output);
            Assert.DoesNotContain("Go_InfoTips/Btn_NewsTipsBg", output);
        }
    }
}
