using Xunit;

namespace Peldatia.Tests
{
    public class BootTest
    {
        [Fact]
        public void StartsThroughEntryPointIntoTheGame()
        {
            GameHost.Do("frames 120");
            var log = GameHost.Log;
            Assert.Contains("FirmWare start", log);
            Assert.Contains("Loading hotfix assembly HotFix/game.dll", log);
            Assert.Contains("Game--->Android--->Release", log);
            Assert.Contains("进入状态Initial", log);
        }
    }
}
