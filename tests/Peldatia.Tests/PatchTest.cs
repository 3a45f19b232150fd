using System;
using System.IO;
using Xunit;

namespace Peldatia.Tests
{
    public class PatchTest
    {
        /// <summary>
        /// An assets folder whose PackageSetting turns the patch check on, with the patch server at
        /// the given folder, and whose tables load from their bundle.
        /// </summary>
        static string PatchSettings(string dir, string server)
        {
            var assets = Directory.CreateDirectory(Path.Combine(dir, "assets")).FullName;
            File.WriteAllText(Path.Combine(assets, "PackageSetting.json"),
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "PackageSetting.json"))
                    .Replace("\"DoPatcher\": false", "\"DoPatcher\": true")
                    .Replace("\"CDNAddress\": \"\"", "\"CDNAddress\": \"" + new Uri(server) + "\""));
            GameHost.TablesFromBundle(assets);
            return assets;
        }

        [Fact]
        public void ANewerVersionIsOfferedAndAppliedThenTheSameVersionGoesStraightOn()
        {
            var dir = Path.Combine(Path.GetTempPath(), "peldatia-patch-" + Guid.NewGuid());
            // The patch server is the folder that stands in for it.
            var assets = PatchSettings(dir, Path.Combine(AppContext.BaseDirectory, "PatchServer"));
            var data = Path.Combine(dir, "data");

            var first = GameHost.RunProcess(data, assets, "frames 60", "show GetBackTitleDialog", "click GetBackTitleDialog/Button", "frames 200");
            Assert.Contains("GetBackTitleDialog/Title: 版本更新", first);
            Assert.Contains("进入状态Initial", first);
            // The patched table bundle is the one loaded.
            Assert.Contains("[assets] bundle " + Path.Combine(data, "Resources", "Windows", "BundleAssets", "ttableroot.ab"), first);

            var second = GameHost.RunProcess(data, assets, "frames 60", "show GetBackTitleDialog");
            Assert.DoesNotContain("GetBackTitleDialog/Title", second);
            Assert.Contains("进入状态Initial", second);
        }

        [Fact]
        public void APatchTheServerCannotGiveShowsTheRetryPath()
        {
            var dir = Path.Combine(Path.GetTempPath(), "peldatia-patch-" + Guid.NewGuid());
            // A server that offers version 2 but holds none of its files.
            var server = Path.Combine(dir, "server");
            foreach (var file in new[] { "Windows/version.txt", "repository/1.json" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(server, file)));
                File.Copy(Path.Combine(AppContext.BaseDirectory, "PatchServer", file), Path.Combine(server, file));
            }

            var output = GameHost.RunProcess(Path.Combine(dir, "data"), PatchSettings(dir, server), "frames 60", "click GetBackTitleDialog/Button", "frames 100",
                "show GetBackTitleDialog", "click GetBackTitleDialog/Button1", "frames 60", "show GetBackTitleDialog");
            var failed = output.IndexOf("GetBackTitleDialog/Title: 网络异常", StringComparison.Ordinal);
            Assert.True(failed >= 0, output);
            // Retrying runs the check again, which offers the update again.
            Assert.Contains("GetBackTitleDialog/Title: 版本更新", output.Substring(failed));
            Assert.DoesNotContain("进入状态Initial", output);
        }
    }
}
