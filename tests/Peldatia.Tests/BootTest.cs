using Xunit;

namespace Peldatia.Tests
{
    public class BootTest
    {
        [Fact]
        public void StartsThroughEntryPointIntoTheGameWorld()
        {
            GameHost.Do("frames 30");
            var log = GameHost.Log;
            Assert.Contains("FirmWare start", log);
            Assert.Contains("Loading hotfix assembly HotFix/game.dll", log);
            Assert.Contains("Game--->Android--->Release", log);
            Assert.Contains("进入状态Initial", log);
            Assert.Contains("表加载完成", log);
            Assert.Contains("进入状态GameWorld", log);
            var home = GameHost.Do("show UIHomePageView");
            Assert.Contains("Go_MoneyBg/Tx_Money: ", home);
            Assert.Contains("Go_MoneyBg/Tx_Income: ", home);
        }
    }
}
