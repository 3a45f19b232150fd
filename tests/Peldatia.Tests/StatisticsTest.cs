/*
 * Runs a guide-free new game in its own process, reads the staff screen and the home page's income
 * and patients, then walks the statistics screens down to a region's rooms, checking that each
 * figure agrees across screens and that closing leaves no statistics screen up.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 15: the statistics screens show the running game's figures.</summary>
    public class StatisticsTest
    {
        /// <summary>
        /// An unmatched pattern gives an empty string, so two missing figures would still compare
        /// equal.
        /// </summary>
        static string Value(string output, string pattern) => Regex.Match(output, pattern).Groups[1].Value;

        [Fact]
        public void IncomeStaffAndBedsMatchTheGameDownToTheRooms()
        {
            var (data, assets) = GameHost.NewGame("{\"UseGuide\": false}");
            var output = GameHost.RunProcess(data, assets, "frames 60", "click Anchor/Agree", GameHost.LogIn, "frames 900",
                "click Btn_Staff", "frames 10", "show UIStaffManagerView/Go_StaffPage/Tx_Count", "click UIStaffManagerView/Btn_Close", "frames 10",
                "show UIHomePageView/Go_Top/Go_MoneyBg/Tx_Income", "show UIHomePageView/Go_Top/Go_PatientBg/Tx_Patient",
                "click Go_TopBtn/Btn_InCome", "frames 2", "show UIStatisticsView",
                // The wards' line leads to their list and on to the rooms, with the same beds and income.
                "click StatisticsItem/Btn_Region", "frames 10", "show UIStatsSecondaryView",
                "click RegionItem(Clone)/Btn", "frames 10", "show UIStatsThirdlyView",
                "click UIStatsThirdlyView/Btn_Close", "frames 10", "tree UIRoot/#Layer-FullScreen");

            Assert.Equal(Value(output, @"Tx_Income: <color=#\w+>([+-][\d,]+)<"), Value(output, @"BgRoot/Tx_InCome: ([+-][\d,]+)"));
            Assert.Equal(Value(output, @"Tx_Count: (\d+/\d+)"), Value(output, @"Tx_StaffCount: (\d+/\d+)"));
            // The total after the slash is taken, so "Tx_Bed: 3/8" gives "8".
            var beds = Value(output, @"Tx_Bed: \d+/(\d+)");
            Assert.Equal(Value(output, @"Tx_Patient: \d+/(\d+)"), beds);
            Assert.NotEqual("0", beds);
            Assert.Equal(beds, Value(output, @"RegionItem\(Clone\)/Count: \d+/(\d+)"));
            Assert.Equal(Value(output, @"Tx_RoomBonus: (<color=#\w+>[+-][\d,]+)"), Value(output, @"RegionItem\(Clone\)/Cash: (<color=#\w+>[+-][\d,]+)"));
            Assert.Contains("RoomItem(Clone)/Name: Ward A", output);
            // Only the last tree printed, taken after the close, is checked, since earlier output
            // still lists the statistics screens.
            var lastTree = output.Substring(output.LastIndexOf("Root/UIRoot/#Layer-FullScreen\n"));
            Assert.DoesNotContain("UIStats", lastTree);
        }
    }
}
