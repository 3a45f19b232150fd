using System;
using System.IO;
using Xunit;

namespace Peldatia.Tests
{
    public class PatchTest
    {
        [Fact]
        public void ANewerVersionIsOfferedAndAppliedThenTheSameVersionGoesStraightOn()
        {
            var dir = Path.Combine(Path.GetTempPath(), "peldatia-patch-" + Guid.NewGuid());
            var assets = Directory.CreateDirectory(Path.Combine(dir, "assets")).FullName;
            var data = Path.Combine(dir, "data");
            // The patch check is on, and the patch server is the folder that stands in for it.
            File.WriteAllText(Path.Combine(assets, "PackageSetting.json"),
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "PackageSetting.json"))
                    .Replace("\"DoPatcher\": false", "\"DoPatcher\": true")
                    .Replace("\"CDNAddress\": \"\"", "\"CDNAddress\": \"" + new Uri(Path.Combine(AppContext.BaseDirectory, "PatchServer")) + "\""));

            var first = GameHost.RunProcess(data, assets, "frames 60", "show GetBackTitleDialog", "click GetBackTitleDialog/Button", "frames 200");
            Assert.Contains("GetBackTitleDialog/Title: 版本更新", first);
            Assert.Contains("进入状态Initial", first);
            Assert.True(File.Exists(Path.Combine(data, "Resources", "Windows", "BundleAssets", "tables.ab")));

            var second = GameHost.RunProcess(data, assets, "frames 60", "show GetBackTitleDialog");
            Assert.DoesNotContain("GetBackTitleDialog/Title", second);
            Assert.Contains("进入状态Initial", second);
        }
    }
}
