using System.Text.RegularExpressions;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 15: the statistics screens show the running game's figures.</summary>
    public class StatisticsTest
    {
        static string Value(string output, string pattern) => Regex.Match(output, pattern).Groups[1].Value;

        [Fact]
        public void IncomeStaffAndBedsMatchTheGameDownToTheRooms()
        {
            GameHost.Do("frames 100", "click Anchor/Agree", "frames 300", "click Btn_Staff", "frames 10");
            var staff = Value(GameHost.Do("show UIStaffManagerView/Go_StaffPage/Tx_Count"), @"Tx_Count: (\d+/\d+)");
            GameHost.Do("click UIStaffManagerView/Btn_Close", "frames 10");

            var main = GameHost.Do("show UIHomePageView/Go_Top/Go_MoneyBg/Tx_Income", "show UIHomePageView/Go_Top/Go_PatientBg/Tx_Patient",
                "click Go_TopBtn/Btn_InCome", "frames 2", "show UIStatisticsView");
            Assert.Equal(Value(main, @"Tx_Income: <color=#\w+>([+-][\d,]+)<"), Value(main, @"BgRoot/Tx_InCome: ([+-][\d,]+)"));
            Assert.Equal(staff, Value(main, @"Tx_StaffCount: (\d+/\d+)"));
            var beds = Value(main, @"Tx_Bed: \d+/(\d+)");
            Assert.Equal(Value(main, @"Tx_Patient: \d+/(\d+)"), beds);
            Assert.NotEqual("0", beds);

            // The wards' line leads to their list and on to the rooms, with the same beds and income.
            var regions = GameHost.Do("click StatisticsItem/Btn_Region", "frames 10", "show UIStatsSecondaryView");
            Assert.Equal(beds, Value(regions, @"RegionItem\(Clone\)/Count: \d+/(\d+)"));
            Assert.Equal(Value(main, @"Tx_RoomBonus: (<color=#\w+>[+-][\d,]+)"), Value(regions, @"RegionItem\(Clone\)/Cash: (<color=#\w+>[+-][\d,]+)"));
            var rooms = GameHost.Do("click RegionItem(Clone)/Btn", "frames 10", "show UIStatsThirdlyView");
            Assert.Contains("RoomItem(Clone)/Name: Ward A", rooms);
            GameHost.Do("click UIStatsThirdlyView/Btn_Close", "frames 10");
            Assert.DoesNotContain("UIStats", GameHost.Do("tree UIRoot/#Layer-FullScreen"));
        }
    }
}
