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
                "click Anchor/Agree", GameHost.LogIn, "frames 100");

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
        public void LogInOffersTheSdksPlatformsAndARestartUsesTheStoredOne()
        {
            // A visitor is asked again on the next start, where Google is chosen; Google is kept.
            var data = FreshData();
            var visitor = GameHost.RunProcess(data, null, "frames 100", "click Anchor/Agree", "click part-1",
                "click UILoginView/Content/Visitor", "frames 100").Split("no active object at part-");
            var google = GameHost.RunProcess(data, null, "frames 100", "click Anchor/Agree", "click UILoginView/Content/Google", "frames 100");
            var again = GameHost.RunProcess(data, null, "frames 100", "click UILoginView/Content/Google");

            // The screen waits for a choice; each button logs in with its platform and leads into the game.
            Assert.Contains("sdk：选择登陆方式", visitor[0]);
            Assert.DoesNotContain("sdk：调用登陆", visitor[0]);
            Assert.Contains("sdk：调用登陆Visitor", visitor[1]);
            Assert.Contains("进入状态GameWorld", visitor[1]);
            Assert.Contains("no active object at Anchor/Agree", google);
            Assert.Contains("sdk：选择登陆方式", google);
            Assert.Contains("sdk：调用登陆Google", google);
            Assert.Contains("进入状态GameWorld", google);
            // The stored Google log-in goes straight in, as the same player.
            Assert.Contains("no active object at UILoginView/Content/Google", again);
            Assert.Contains("sdk：调用登陆Google", again);
            var openId = new Regex("sdk：初始化data (\\w+)");
            Assert.Equal(openId.Match(visitor[1]).Groups[1].Value, openId.Match(again).Groups[1].Value);
            Assert.Contains("进入状态GameWorld", again);
        }
    }
}
