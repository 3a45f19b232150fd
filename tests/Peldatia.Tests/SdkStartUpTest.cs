using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Jobs 4 (SDK start-up) and 5 (log-in), each on a first start in a process of its own.</summary>
    public class SdkStartUpTest
    {
        static string FreshData() => Path.Combine(Path.GetTempPath(), "peldatia-sdk-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void FirstStartShowsAgeAndPrivacyScreensAndDecliningOnceComesBack()
        {
            var output = GameHost.RunProcess(FreshData(), null,
                "frames 100", "tree UISDKStartUpView",
                "click AgeInfo/Content/BtnClose", "frames 5", "click AgeInfo/Content/BtnClose",
                "click Anchor/DisAgree", "frames 10", "show GetBackTitleDialog",
                "click GetBackTitleDialog/Button", "frames 10", "click GetBackTitleDialog/Button",
                "click Anchor/Agree", "frames 100");

            Assert.Contains("UISDKStartUpView/AgeInfo/Content/BtnClose", output);
            Assert.Contains("UISDKStartUpView/Anchor/Agree", output);
            Assert.Contains("no active object at AgeInfo/Content/BtnClose", output);
            // Declining shows the notice; its button closes it and leaves the terms to agree to.
            var declined = output.IndexOf("GetBackTitleDialog/Content: Please agree", StringComparison.Ordinal);
            Assert.True(declined >= 0);
            Assert.Contains("no active object at GetBackTitleDialog/Button", output);
            // The SDK starts only once the person agrees, and the game goes on into the world.
            Assert.True(output.IndexOf("sdk：初始化", StringComparison.Ordinal) > declined);
            Assert.Contains("进入状态GameWorld", output);
        }

        [Fact]
        public void LogInLeadsIntoTheGameAndIsRememberedOnRestart()
        {
            var data = FreshData();
            var first = GameHost.RunProcess(data, null, "frames 100", "click Anchor/Agree", "frames 100");
            var again = GameHost.RunProcess(data, null, "frames 100", "click Anchor/Agree");

            var openId = new Regex("sdk：初始化data (\\w+)");
            Assert.Contains("sdk：登陆结果 True 1", first);
            Assert.Contains("进入状态GameWorld", first);
            // The second start logs the same visitor straight in, with no terms to agree to.
            Assert.Contains("no active object at Anchor/Agree", again);
            Assert.Equal(openId.Match(first).Groups[1].Value, openId.Match(again).Groups[1].Value);
            Assert.Contains("进入状态GameWorld", again);
        }
    }
}
