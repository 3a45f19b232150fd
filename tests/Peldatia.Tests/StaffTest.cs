using System.Text.RegularExpressions;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 10: hiring staff from the home page's staff button.</summary>
    public class StaffTest
    {
        [Fact]
        public void HiringANurseAddsOneChargesItsPriceAndGivesHerABubble()
        {
            GameHost.Do("frames 100", "click Anchor/Agree", "frames 300", "click Btn_Staff", "frames 10");
            // At the limit the hire button is gone; dismissing one makes room.
            if (GameHost.Do("show Item0/Tween/count").Contains("4/4"))
                GameHost.Do("click Item0/Tween/btnReduce", "frames 10");
            var before = GameHost.Do("show Item0");
            var nurses = GameHost.Number(before, @"Item0/Tween/count: (\d+)/4");
            var price = GameHost.Number(before, @"Item0/Tween/btnAdd/value: ([\d,]+)");
            var money = GameHost.Cash();

            GameHost.Do("click Item0/Tween/btnAdd");
            // The price is shown rounded to whole coins, so the difference may be one off.
            Assert.InRange(GameHost.Cash(), money - price - 1, money - price + 1);
            var after = GameHost.Do("frames 10", "show UIStaffManagerView");
            Assert.Equal(nurses + 1, GameHost.Number(after, @"Item0/Tween/count: (\d+)/4"));
            // Every hired member of staff walks the world with a bubble on the bubble layer.
            var staff = GameHost.Number(after, @"Tx_Count: (\d+)/");
            var bubbles = Regex.Matches(GameHost.Do("tree UIStaffBubbleView/Content"), @"Content/[^/\r\n]+\r?$", RegexOptions.Multiline).Count;
            Assert.True(bubbles >= staff, $"{bubbles} bubbles for {staff} staff");
            GameHost.Do("click UIStaffManagerView/Btn_Close", "frames 10");
        }
    }
}
