using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 8: building Ward B from a tap on it in the world, and speeding the build up.</summary>
    public class RoomBuildingTest
    {
        const string Diamonds = @"Go_DiamondBg/Tx_Diamond: ([\d,]+)";

        [Fact]
        public void BuildingWardBSpendsItsCostAndSpeedingUpOpensIt()
        {
            // A new game's guide talk blocks taps on the world until it ends; skip it if it is up.
            GameHost.Do("frames 60", "click SkipButton", "frames 30", "click SkipButton", "frames 30");
            var offer = GameHost.Do("click Room_1102/room_1102_1(Clone)", "frames 30", "show UIRoomBuildingView", "show UIHomePageView");
            Assert.Contains("ContentBg/Tx_Name: Ward B", offer);
            Assert.Contains("Tran_Requires/Tx_Time: 5 min", offer);
            var cost = GameHost.Number(offer, @"Btn_Build/Tx_Value: ([\d,]+)");
            Assert.Equal(500, cost);

            var cash = GameHost.Cash();
            GameHost.Do("click UIRoomBuildingView/ContentBg/Btn_Build");
            // Income may land in the same frame, so up to half the cost may come back.
            Assert.InRange(cash - GameHost.Cash(), cost / 2, cost);
            var built = GameHost.Do("show UIHomePageView", "frames 30", "tree Room_1102", "show UIBuildFasterView");
            Assert.Contains("Room_1102/room_1102_2(Clone)", built);
            Assert.DoesNotContain("room_1102_1(Clone)", built);
            Assert.Contains("UIBuildFasterView/ContentBg/Tx_Name: Ward B", built);

            var price = GameHost.Number(built, @"UIBuildFasterView/ContentBg/Btn_Build/Tx_Value: (\d+)");
            var open = GameHost.Do("click UIBuildFasterView/ContentBg/Btn_Build", "frames 30", "tree Room_1102", "show UIHomePageView");
            Assert.Equal(GameHost.Number(built, Diamonds) - price, GameHost.Number(open, Diamonds));
            Assert.Contains("Room_1102/room_1102_3(Clone)", open);
            Assert.Contains("Room_1102/FurPoint_0/fur_2001(Clone)", open);
            Assert.DoesNotContain("room_1102_2(Clone)", open);
        }
    }
}
