using System.Linq;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 18: the day's sign-in reward is claimed once.</summary>
    public class SignInTest
    {
        /// <summary>Taps through the rewards still on show (each takes two taps).</summary>
        internal static void CloseRewards()
        {
            for (int i = 0; i < 8 && GameHost.Do("tree UIRoot/#Layer-Tip").Contains("UIRewardShowView"); i++)
                GameHost.Do("click UIRewardShowView/Btn_Close", "frames 5");
        }

        [Fact]
        public void TheDaysRewardIsClaimedOnceAndASecondClaimIsRefused()
        {
            // A new game of its own: sign-in opens once the first task (hire a nurse) is done and
            // its award taken. Each part's output ends where the host answers `click part-N`.
            var (data, assets) = GameHost.NewGame("{\"UseGuide\": false}");
            var closeRewards = new[] { "click UIRewardShowView/Btn_Close", "frames 5", "click UIRewardShowView/Btn_Close", "frames 5",
                "click UIRewardShowView/Btn_Close", "frames 5", "click UIRewardShowView/Btn_Close", "frames 5" };
            var parts = GameHost.RunProcess(data, assets, new[] { "frames 60", "click Anchor/Agree", GameHost.LogIn, "frames 240",
                    "click Go_Bottom/Btn_Staff", "frames 30", "click Item0/Tween/btnAdd", "frames 10",
                    "click UIStaffManagerView/Btn_Close", "frames 60", "click RootFinish/Btn_Award", "frames 60",
                    "show UISignView", "click part-1" }
                .Concat(closeRewards)
                // Today's slot is claimed: its reward shows and the screen closes.
                .Concat(new[] { "click UISignView/Content/Btn_Lang", "frames 10", "show UIRewardShowView", "tree UIRoot/#Layer-FullScreen", "click part-2" })
                .Concat(closeRewards)
                // Opened again the same day, the slot is marked done; claiming again gives nothing,
                // and the next day's slot stays open.
                .Concat(new[] { "click Go_TopBtn/Btn_Sign", "frames 30", "tree UISignView/Content/Tran_SignItemRoot", "click part-3",
                    "click UISignView/Content/Btn_Lang", "frames 10", "show UIRewardShowView", "tree UIRoot/#Layer-FullScreen", "click part-4",
                    "click Go_TopBtn/Btn_Sign", "frames 30", "tree UISignView/Content/Tran_SignItemRoot", "click UISignView/Btn_Close", "frames 10" })
                .ToArray()).Split("no active object at part-");

            Assert.Contains("Go_Day1/Desc: x500", parts[0]);
            var claimed = parts[1];
            Assert.Contains("tx_commonName: Sign-in day 1", claimed);
            Assert.Matches(@"tx_commonDesc4: Cash +<color=#\w+>\+500</color>", claimed);
            Assert.DoesNotContain("UISignView", claimed);
            Assert.Contains("Go_Day1/Done", parts[2]);
            var refused = parts[3];
            Assert.DoesNotContain("Sign-in day 2", refused);
            Assert.DoesNotContain("UISignView", refused);
            var after = parts[4];
            Assert.Contains("Go_Day1/Done", after);
            Assert.DoesNotContain("Go_Day2/Done", after);
        }
    }
}
