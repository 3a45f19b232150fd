/*
 * Checks on the shared game that the home page prints its money, income and patient counts. It
 * then clicks each home-page button in a table, lists the full-screen layer to find that button's
 * screen, and closes the screen again before the next row.
 */
using System;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 6: the home page shows the money and income, and its buttons open their screens.</summary>
    public class HomePageTest
    {
        [Fact]
        public void ShowsMoneyAndIncomeAndEachButtonOpensItsScreen()
        {
            var home = GameHost.Do("frames 100", "click Anchor/Agree", "frames 300", "show UIHomePageView/Go_Top");
            Assert.Matches(@"Go_MoneyBg/Tx_Money: [\d,]+", home);
            // Income is printed inside a colour tag with its sign, so both gains and losses match.
            Assert.Matches(@"Go_MoneyBg/Tx_Income: <color=#\w+>[+-][\d,]+</color>", home);
            Assert.Matches(@"Go_PatientBg/Tx_Patient: \d+/\d+", home);

            // Button on the home page, the screen it opens and that screen's close button.
            var buttons = new[]
            {
                ("Go_Top/Slider_BehaviorBg/Btn_Behavior", "UITimeBehaviorView", "UITimeBehaviorView/ContentBg/Btn_Close"),
                ("Go_Top/Go_TopBtn/Btn_Task", "UITaskView", "UITaskView/Btn_Close"),
                ("Go_Top/Go_TopBtn/Btn_InCome", "UIStatisticsView", "UIStatisticsView/Btn_Close"),
                ("Go_Top/Go_TopBtn/Btn_Map", "UIMapView", "UIMapView/Content/Btn_Close"),
                ("Go_Bottom/Btn_Staff", "UIStaffManagerView", "UIStaffManagerView/Btn_Close"),
                ("Go_Bottom/Btn_Patinets", "UIPatientsView", "UIPatientsView/Btn_Close"),
                ("Go_Bottom/Btn_Ad", "UIDoubleTimeView", "UIDoubleTimeView/Content/Btn_Close"),
                ("Go_Top/Go_MoneyBg/Btn_Money", "UICashStationView", "UICashStationView/Content/Btn_Close"),
            };
            foreach (var (button, view, close) in buttons)
            {
                var opened = GameHost.Do("click UIHomePageView/" + button, "frames 30", "tree UIRoot/#Layer-FullScreen");
                // The line break after the view's name matches only the view's own node, not a
                // deeper path such as its close button.
                Assert.True(opened.Contains("#Layer-FullScreen/" + view + Environment.NewLine), button + " opens no " + view);
                // Each screen must be gone before the next row, or the next check could see a
                // screen left open by this one.
                var closed = GameHost.Do("click " + close, "frames 30", "tree UIRoot/#Layer-FullScreen");
                Assert.False(closed.Contains("#Layer-FullScreen/" + view + Environment.NewLine), close + " leaves " + view + " open");
            }
        }
    }
}
