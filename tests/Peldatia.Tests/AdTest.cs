using System;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 19: an ad on the ad stand-in plays to its end and its boost or reward applies.</summary>
    public class AdTest
    {
        [Fact]
        public void AdsDoubleIncomeForHalfAnHourAndPayTheCashStationsReward()
        {
            GameHost.Do("frames 100", "click Anchor/Agree", "frames 300");
            // The first start's home page shows the ad button's glow without a fault.
            Assert.DoesNotContain("at Peldatia.Framework.Effect.OnEnable", GameHost.Log);

            // The cash station: the watched ad pays the reward it shows, at once.
            GameHost.Do("click Go_MoneyBg/Btn_Money", "frames 30");
            var offer = GameHost.Do("show UICashStationView/Content/Tx_LoanValue", "show UIHomePageView/Go_Top/Go_MoneyBg");
            var reward = GameHost.Number(offer, @"Tx_LoanValue: \+([\d,]+)");
            var money = GameHost.Number(offer, @"Tx_Money: ([\d,]+)");
            var income = GameHost.Number(offer, @"Tx_Income: <color=#\w+>\+?(-?[\d,]+)");
            var paid = GameHost.Do("click UICashStationView/Content/Btn_IconLang", "frames 35",
                "tree UIRoot/#Layer-FullScreen", "show UIHomePageView/Go_Top/Go_MoneyBg/Tx_Money");
            Assert.DoesNotContain("UICashStationView", paid);
            // The count-up takes a second, in which an hour's income and patients' payments may
            // also come in.
            var gained = GameHost.Number(paid, @"Tx_Money: ([\d,]+)") - money;
            Assert.InRange(gained, reward, reward + Math.Max(income, 0) + 200);

            // Double income: the ad adds half an hour, the home page marks income x2 and counts down.
            static int Left(string output)
            {
                var m = Regex.Match(output, @"Tx_DoubleTime: 00d (\d\d)h (\d\d)m (\d\d)s");
                Assert.True(m.Success, output);
                return int.Parse(m.Groups[1].Value) * 3600 + int.Parse(m.Groups[2].Value) * 60 + int.Parse(m.Groups[3].Value);
            }
            GameHost.Do("click Go_Bottom/Btn_Ad", "frames 30");
            var boosted = GameHost.Do("click UIDoubleTimeView/Content/Btn_IconLang", "frames 5",
                "click UIDoubleTimeView/Content/Btn_Close", "frames 40", "show Btn_AdBg/Tx_DoubleTime", "tree UIHomePageView/Go_Top/Go_MoneyBg");
            Assert.Contains("Go_MoneyBg/Go_Double", boosted);
            var seconds = Left(boosted);
            Assert.InRange(seconds, 1790, 2 * 3600);
            Thread.Sleep(1500);
            Assert.True(Left(GameHost.Do("frames 31", "show Btn_AdBg/Tx_DoubleTime")) < seconds);
        }
    }
}
