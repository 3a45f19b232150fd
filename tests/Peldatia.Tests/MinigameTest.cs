/*
 * Runs the host as its own process playing the WebGLPlayer build, with its CDN addresses pointing
 * at a local folder and its tables loaded from their bundle. StartMinigame makes a fresh folder,
 * rewrites the shipped PackageSetting into it, and passes the save folder and commands on. One
 * test serves the shipped PatchServer folder and expects the files, manifest and table bundle to
 * be fetched before play. The other serves an empty folder and expects an asset fault that ends
 * the run.
 */
using System;
using System.IO;
using Xunit;

namespace Peldatia.Tests
{
    public class MinigameTest
    {
        /// <summary>
        /// A mini-game (WebGL) start whose CDN and bundle CDN are the given folders, with its tables
        /// from their bundle; returns the save folder and what the host printed.
        /// </summary>
        static (string data, string output) StartMinigame(string cdn, params string[] commands)
        {
            var dir = Path.Combine(Path.GetTempPath(), "peldatia-minigame-" + Guid.NewGuid());
            var assets = Directory.CreateDirectory(Path.Combine(dir, "assets")).FullName;
            var shipped = Path.Combine(AppContext.BaseDirectory, "Assets");
            // new Uri turns each folder path into a file URI, and the Replace calls only take
            // effect where the shipped file holds an empty CDNAddress and BytegameCDN.
            File.WriteAllText(Path.Combine(assets, "PackageSetting.json"), File.ReadAllText(Path.Combine(shipped, "PackageSetting.json"))
                .Replace("\"CDNAddress\": \"\"", "\"CDNAddress\": \"" + new Uri(cdn) + "\"")
                .Replace("\"BytegameCDN\": \"\"", "\"BytegameCDN\": \"" + new Uri(Path.Combine(cdn, "bytegame")) + "\""));
            GameHost.TablesFromBundle(assets);
            var data = Path.Combine(dir, "data");
            return (data, GameHost.RunProcess(data, assets, "WebGLPlayer", commands));
        }

        [Fact]
        public void TheMinigameDownloadsItsFilesBundleManifestAndTableBundleAndPlays()
        {
            var (data, output) = StartMinigame(Path.Combine(AppContext.BaseDirectory, "PatchServer"),
                "frames 300", "click Anchor/Agree", "frames 300", "show UIHomePageView/Go_Top/Go_MoneyBg");
            Assert.True(File.Exists(Path.Combine(data, "files", "assets", "cache", "download", "CommonData", "bag_ranged_clear.txt")));
            // Expected URLs are built with new Uri as well, so they print in the same form as the
            // addresses written into the settings.
            Assert.Contains("The download url is " + new Uri(Path.Combine(AppContext.BaseDirectory, "PatchServer", "bytegame", "Windows")), output);
            Assert.Contains("ManifestAsset check success:True", output);
            Assert.Contains("The download url is " + new Uri(Path.Combine(AppContext.BaseDirectory, "PatchServer", "bytegame", "BundleAssets", "ttableroot.ab")), output);
            Assert.Contains("Go_MoneyBg/Tx_Money: 2,000", output);
        }

        [Fact]
        public void AFileTheCdnLacksIsAnAssetFaultAndTheGameQuits()
        {
            var (_, output) = StartMinigame(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "peldatia-emptycdn-" + Guid.NewGuid())).FullName,
                "frames 300", "tree Root");
            Assert.Contains("[PlayerLog] assetFault", output);
            // Nothing of the game runs once it has quit, and the host stops taking commands.
            Assert.DoesNotContain("进入状态Initial", output);
            Assert.DoesNotContain("Root/UICamera", output);
        }
    }
}
