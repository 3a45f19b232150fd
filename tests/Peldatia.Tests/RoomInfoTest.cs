using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 9: Ward A's figures from a tap on it in the world, and a furniture upgrade.</summary>
    public class RoomInfoTest
    {
        const string RoomIncome = @"Go_Money/Tx_Money: (\d+)";
        const string FurIncome = @"Tran_Ability/ability_1/text: (\d+)";

        [Fact]
        public void UpgradingFurnitureSpendsItsCostAndRaisesTheFigures()
        {
            // A new game's guide talk blocks taps on the world until it ends; skip it if it is up.
            GameHost.Do("frames 60", "click SkipButton", "frames 30", "click SkipButton", "frames 30");
            var before = GameHost.Do("click Room_1101/room_1101_3(Clone)", "frames 30", "show UIRoomInfoView", "show UIHomePageView");
            Assert.Contains("Top/Tx_RoomName: Ward A", before);
            var cost = GameHost.Number(before, @"Btn_FurUpgrade/Tx_Value: ([\d,]+)");

            var cash = GameHost.Cash();
            GameHost.Do("click UIRoomInfoView/Go_InfoBg/Mid/Info/Btn_FurUpgrade");
            // Income may land in the same frame, so up to half the cost may come back.
            Assert.InRange(cash - GameHost.Cash(), cost / 2, cost);
            var after = GameHost.Do("frames 30", "show UIRoomInfoView");
            Assert.True(GameHost.Number(after, RoomIncome) > GameHost.Number(before, RoomIncome), "room income did not rise");
            Assert.True(GameHost.Number(after, FurIncome) > GameHost.Number(before, FurIncome), "furniture figure did not rise");

            var closed = GameHost.Do("click UIRoomInfoView/Btn_Close", "frames 30", "tree #Layer-FullScreen");
            Assert.DoesNotContain("UIRoomInfoView", closed);
        }
    }
}
