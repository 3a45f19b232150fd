using System.Reflection;
using System.Text.RegularExpressions;
using Peldatia.FirmWare;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 13: the shop sells for diamonds; a paid item meets the billing stand-in.</summary>
    public class ShopTest
    {
        const string Diamonds = "UIHomePageView/Go_Top/Go_DiamondBg/Tx_Diamond";
        const string CashCrate = "sale/temp_0/shopBtn/dBtn";   // the cash shelf's crate, 20 diamonds
        const string DiamondPack = "sale/temp_0/shopBtn/mBtn"; // the diamond shelf's pack, paid money

        static int DiamondCount() =>
            int.Parse(Regex.Match(GameHost.Do("show " + Diamonds), @"Tx_Diamond: (\d+)").Groups[1].Value);

        [Fact]
        public void DiamondsBuyCashUntilTooFewAndBillingAnswersUnpaid()
        {
            GameHost.Do("frames 100", "click Anchor/Agree", "frames 300", "click Go_Bottom/Btn_Shop", "frames 30");
            Assert.Contains("/sale/temp_0/shopBtn/dBtn/text: <font=\"font_number\">20</font>", GameHost.Do("show UIShopView"));

            // Each crate takes 20 diamonds and shows the cash it gave, until too few are left.
            int diamonds = DiamondCount(), bought = 0;
            for (; diamonds >= 20 && bought < 10; bought++)
            {
                var shown = GameHost.Do("click " + CashCrate, "frames 10", "show UIRewardShowView", "tree UIRoot/UISystemLoadingView(Clone)");
                Assert.Matches(@"tx_commonDesc4: Cash +<color=#\w+>\+[\d,]+</color>", shown);
                // Bought while the last crate's reward still shows, no loading spinner is left on screen.
                Assert.DoesNotContain("UISystemLoadingView", shown);
                Assert.Equal(diamonds - 20, DiamondCount());
                diamonds -= 20;
            }
            Assert.True(bought > 0);
            var refused = GameHost.Do("click " + CashCrate, "frames 10", "show UIBtnTipsView");
            Assert.Contains("HeadPanel/title: Not enough", refused);
            Assert.Equal(diamonds, DiamondCount());
            GameHost.Do("click UIBtnTipsView/Content/tips/BottomPanel/CancelBtn", "frames 10");

            // The paid pack goes to billing, which answers unpaid: nothing is granted.
            var unpaid = GameHost.Do("click " + DiamondPack, "frames 10", "show UITipsView");
            Assert.Contains("content: Purchase failed", unpaid);
            Assert.Equal(diamonds, DiamondCount());

            // Only when billing answers paid does the same button, back after the shop is opened
            // again, grant the pack's 100 diamonds.
            GameHost.Do("click UIShopView/Content/Btn_Close", "frames 30", "click Go_Bottom/Btn_Shop", "frames 30");
            var answerPaid = typeof(NativeMgr).Assembly.GetType("Peldatia.FirmWare.DefaultNativeImpl")
                .GetField("AnswerPaid", BindingFlags.NonPublic | BindingFlags.Static);
            answerPaid.SetValue(null, true);
            try { GameHost.Do("click " + DiamondPack, "frames 60"); }
            finally { answerPaid.SetValue(null, false); }
            Assert.Equal(diamonds + 100, DiamondCount());

            SignInTest.CloseRewards();
            GameHost.Do("click UIShopView/Content/Btn_Close", "frames 30");
        }
    }
}
