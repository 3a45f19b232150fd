using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 18: the day's sign-in reward is claimed once.</summary>
    public class SignInTest
    {
        /// <summary>Taps through whatever rewards are still on show (each needs two taps).</summary>
        internal static void CloseRewards()
        {
            for (int i = 0; i < 40 && GameHost.Do("tree UIRoot/#Layer-Tip").Contains("UIRewardShowView"); i++)
                GameHost.Do("click UIRewardShowView/Btn_Close", "frames 5");
        }

        [Fact]
        public void TheDaysRewardIsClaimedOnceAndASecondClaimIsRefused()
        {
            GameHost.Do("frames 100", "click Anchor/Agree", "frames 300");
            // Sign-in opens once the first task (hire a nurse) is done and its award taken.
            var dbg = GameHost.Do("tree UIHomePageView/Go_Top/Go_TopBtn");
            if (!dbg.Contains("Btn_Sign"))
                dbg += GameHost.Do("click Go_Bottom/Btn_Staff", "frames 30", "click Item0/Tween/btnAdd", "frames 10",
                    "click UIStaffManagerView/Btn_Close", "frames 60", "click RootFinish/Btn_Award", "frames 60");
            if (!GameHost.Do("tree UIRoot/#Layer-FullScreen").Contains("UISignView"))
                dbg += GameHost.Do("click Go_TopBtn/Btn_Sign", "frames 30");
            var x = GameHost.Do("show UISignView");
            Assert.True(x.Contains("Go_Day1/Desc: x500"), dbg + GameHost.Do("tree UIRoot"));
            CloseRewards();

            // Today's slot is claimed: its reward shows and the screen closes.
            var claimed = GameHost.Do("click UISignView/Content/Btn_Lang", "frames 10",
                "show UIRewardShowView", "tree UIRoot/#Layer-FullScreen");
            Assert.Matches(@"tx_commonDesc4: Cash +<color=#\w+>\+500</color>", claimed);
            Assert.DoesNotContain("UISignView", claimed);
            CloseRewards();

            // Opened again the same day, the slot is marked done and claiming again gives nothing.
            var again = GameHost.Do("click Go_TopBtn/Btn_Sign", "frames 30", "tree UISignView/Content/Tran_SignItemRoot/Go_Day1");
            Assert.Contains("Go_Day1/Done", again);
            var refused = GameHost.Do("click UISignView/Content/Btn_Lang", "frames 10", "tree UIRoot/#Layer-Tip", "tree UIRoot/#Layer-FullScreen");
            Assert.DoesNotContain("UIRewardShowView", refused);
            Assert.DoesNotContain("UISignView", refused);
        }
    }
}
