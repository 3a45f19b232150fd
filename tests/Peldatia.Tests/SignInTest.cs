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
            GameHost.Do("frames 100", "click Anchor/Agree", "frames 300");
            // Sign-in opens once the first task (hire a nurse) is done and its award taken.
            if (!GameHost.Do("tree UIHomePageView/Go_Top/Go_TopBtn").Contains("Btn_Sign"))
                GameHost.Do("click Go_Bottom/Btn_Staff", "frames 30", "click Item0/Tween/btnAdd", "frames 10",
                    "click UIStaffManagerView/Btn_Close", "frames 60", "click RootFinish/Btn_Award", "frames 60");
            if (!GameHost.Do("tree UIRoot/#Layer-FullScreen").Contains("UISignView"))
                GameHost.Do("click Go_TopBtn/Btn_Sign", "frames 30");
            Assert.Contains("Go_Day1/Desc: x500", GameHost.Do("show UISignView"));
            CloseRewards();

            // Today's slot is claimed: its reward shows and the screen closes.
            var claimed = GameHost.Do("click UISignView/Content/Btn_Lang", "frames 10",
                "show UIRewardShowView", "tree UIRoot/#Layer-FullScreen");
            Assert.Contains("tx_commonName: Sign-in day 1", claimed);
            Assert.Matches(@"tx_commonDesc4: Cash +<color=#\w+>\+500</color>", claimed);
            Assert.DoesNotContain("UISignView", claimed);
            CloseRewards();

            // Opened again the same day, the slot is marked done; claiming again gives nothing,
            // and the next day's slot stays open.
            var again = GameHost.Do("click Go_TopBtn/Btn_Sign", "frames 30", "tree UISignView/Content/Tran_SignItemRoot");
            Assert.Contains("Go_Day1/Done", again);
            var refused = GameHost.Do("click UISignView/Content/Btn_Lang", "frames 10", "show UIRewardShowView", "tree UIRoot/#Layer-FullScreen");
            Assert.DoesNotContain("Sign-in day 2", refused);
            Assert.DoesNotContain("UISignView", refused);
            var after = GameHost.Do("click Go_TopBtn/Btn_Sign", "frames 30", "tree UISignView/Content/Tran_SignItemRoot", "click UISignView/Btn_Close", "frames 10");
            Assert.Contains("Go_Day1/Done", after);
            Assert.DoesNotContain("Go_Day2/Done", after);
        }
    }
}
