/*
 * Checks that the asset loader builds the game's content. The shared running game's tree must hold
 * the map, a room model instanced under its point root, and the home view under the default UI
 * layer. A fresh game set to read its tables from a bundle must log that bundle's path and reach a
 * home page showing 2,000 money.
 */
using System;
using System.IO;
using Xunit;

namespace Peldatia.Tests
{
    public class AssetLoadingTest
    {
        [Fact]
        public void TheMapItsRoomsAndTheViewsLoadThroughTheLoader()
        {
            var tree = GameHost.Do("tree");
            // The map through SceneMgr, its regions and rooms as the tables name them, and a view.
            Assert.Contains("Scene_101101(Clone)/Map/A*", tree);
            Assert.Contains("Scene_101101(Clone)/Point_root/Room_1101/room_1101_3(Clone)", tree);
            Assert.Contains("Root/UIRoot/#Layer-Default/UIHomePageView", tree);
        }

        [Fact]
        public void WithTablesFromBundlesTheGameLoadsThemFromThePackageBundle()
        {
            // A fresh data and assets folder pair with empty settings, run by RunProcess on its
            // own rather than through the shared game that Do drives.
            var (data, assets) = GameHost.NewGame("{}");
            GameHost.TablesFromBundle(assets);
            var output = GameHost.RunProcess(data, assets, "frames 60", "click Anchor/Agree", GameHost.LogIn, "frames 300", "show UIHomePageView/Go_Top/Go_MoneyBg");
            // The expected path is built from the test's base directory, so the log must name the
            // table bundle file under StreamingAssets/Windows/BundleAssets exactly.
            Assert.Contains("[assets] bundle " + Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets", "Windows", "BundleAssets", "ttableroot.ab"), output);
            Assert.Contains("Go_MoneyBg/Tx_Money: 2,000", output);
        }
    }
}
