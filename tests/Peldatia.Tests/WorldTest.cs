using System.Text.RegularExpressions;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 7: the world runs over frames: buses bring patients, they check in and money grows.</summary>
    public class WorldTest
    {
        static long Money(string output) => long.Parse(Regex.Match(output, @"Tx_Money: ([\d,]+)").Groups[1].Value.Replace(",", ""));

        [Fact]
        public void ABusBringsPatientsWhoCheckInAndMoneyGrowsOverFrames()
        {
            // A new game's guide talks first; the first bus comes when it ends.
            GameHost.Do("frames 100", "click Anchor/Agree", "frames 300", "click MaskRoot", "frames 90", "click MaskRoot", "frames 90");
            var before = Money(GameHost.Do("show Go_MoneyBg/Tx_Money"));
            var home = "";
            for (var i = 0; i < 10 && !Regex.IsMatch(home, @"Tx_Patient: [1-9]"); i++)
                home = GameHost.Do("frames 600", "show Go_PatientBg/Tx_Patient");
            Assert.Matches(@"Tx_Patient: [1-9]\d*/[1-9]", home);

            // They got off the bus with a nurse, checked in at the reception and went to their ward;
            // the nurse then went back to the bus.
            Assert.Contains("状态:PrisonCheckIn 开始", GameHost.Log);
            Assert.Contains("状态:ReturnBedroom 开始", GameHost.Log);
            Assert.Contains("nurse(Clone)状态:FollowCheckInReturn 开始", GameHost.Log);

            // A game hour later at the most, the hour's income has been paid.
            var after = Money(GameHost.Do("frames 1900", "show Go_MoneyBg/Tx_Money"));
            Assert.True(after > before, $"money {before} -> {after}");
        }
    }
}
