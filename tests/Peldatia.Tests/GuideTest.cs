using System;
using System.IO;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 23: a new game's guide talks on the home page, each waiting for a tap.</summary>
    public class GuideTest
    {
        [Fact]
        public void NewGameRunsItsTalksOneTapEachAndNeverAgain()
        {
            var data = Path.Combine(Path.GetTempPath(), "peldatia-guide-" + Guid.NewGuid().ToString("N"));
            var first = GameHost.RunProcess(data, null, "frames 60", "click Anchor/Agree", GameHost.LogIn, "frames 240",
                "show #Layer-Guide", "frames 60", "show #Layer-Guide",
                "click MaskRoot", "frames 90", "show #Layer-Guide", "click MaskRoot", "frames 90", "tree #Layer-Guide");
            var again = GameHost.RunProcess(data, null, "frames 300", "tree #Layer-Guide");

            Assert.Contains("guide run :1001", first);
            // The first talk stays until it is tapped, then the second takes its place.
            var welcome = "BubbleText: Welcome, doctor! Patients will come to our clinic soon.";
            var tap = "BubbleText: Tap a room to build it or upgrade its furniture.";
            var talks = first.Split("GuideGroup 1001 Finish")[0];
            Assert.Equal(2, talks.Split(welcome).Length - 1);
            Assert.Equal(1, talks.Split(tap).Length - 1);
            Assert.True(talks.LastIndexOf(welcome, StringComparison.Ordinal) < talks.IndexOf(tap, StringComparison.Ordinal));
            // The second tap ends the guide and takes the talk away.
            Assert.Contains("GuideGroup 1001 Finish Code :SUCCESS", first);
            Assert.DoesNotContain("#Layer-Guide/GuideLogic", first.Substring(first.LastIndexOf("Root/UIRoot/#Layer-Guide", StringComparison.Ordinal)));
            // A finished guide is kept: the next start shows none.
            Assert.Contains("进入状态GameWorld", again);
            Assert.DoesNotContain("guide run", again);
            Assert.DoesNotContain("#Layer-Guide/", again);
        }

        [Fact]
        public void ATalkWithoutARoleStillMovesOnAtATap()
        {
            // The first talk names no role (an empty bubbleRoleId).
            var (data, assets) = GameHost.NewGame("{}");
            Directory.CreateDirectory(Path.Combine(assets, "Table"));
            var table = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "Table", "tTableRoot.json"));
            var role = "\"bubbleRoleId\": [1]";
            var first = table.IndexOf(role, StringComparison.Ordinal);
            File.WriteAllText(Path.Combine(assets, "Table", "tTableRoot.json"), table.Remove(first, role.Length).Insert(first, "\"bubbleRoleId\": []"));
            var output = GameHost.RunProcess(data, assets, "frames 60", "click Anchor/Agree", GameHost.LogIn, "frames 240",
                "click MaskRoot", "frames 90", "show #Layer-Guide");

            Assert.Contains("BubbleText: Tap a room to build it or upgrade its furniture.", output);
        }
    }
}
