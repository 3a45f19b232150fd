using System;
using System.IO;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 20: choosing another map on the map screen loads it, once enough patients are cured.</summary>
    public class MapTest
    {
        [Fact]
        public void ALockedMapStaysShutAndOnceCuredTheNextMapLoads()
        {
            // The guide is off and the GM console on: its button cures a hundred patients at once.
            var (data, assets) = GameHost.NewGame("{\"UseGuide\": false, \"EnableGM\": true}");
            var output = GameHost.RunProcess(data, assets, "frames 60", "click Anchor/Agree", GameHost.LogIn, "frames 240",
                "click Go_TopBtn/Btn_Map", "frames 60", "show MapItem1",
                "click MapItem1/BtnOpen", "frames 60", "tree ScrollEx_Map", "click UIMapView/Content/Btn_Close", "frames 30",
                "click UIHomePageView/Btn_Gm", "frames 10", "click Content/BtnPetExp", "click UIGMView/BtnClose", "frames 30",
                "click Go_TopBtn/Btn_Map", "frames 60", "show UIMapView/Content/Tx_AllNum",
                "click MapItem1/BtnOpen", "frames 10", "show UISceneLoadingView/Content/Tx_Name", "frames 200",
                "tree #Layer-Announcement", "click Go_TopBtn/Btn_Map", "frames 60", "tree MapItem1");

            // River Hospital asks for 5 cured; with none its button opens nothing and the map stays.
            Assert.Contains("MapItem1/TxNumDesc: Cured to unlock", output);
            Assert.Contains("MapItem1/TxNum: 5", output);
            var cured = output.IndexOf("Tx_AllNum: 100", StringComparison.Ordinal);
            Assert.True(cured > 0);
            var locked = output.Substring(0, cured);
            Assert.Contains("ScrollEx_Map/Viewport/Content/MapItem1/BtnOpen", locked);
            Assert.DoesNotContain("开始初始化玩家主场景信息101102", locked);
            // Cured enough, the same button shows the loading screen and the new map starts.
            var loaded = output.Substring(cured);
            Assert.Contains("Tx_Name: River Hospital", loaded);
            Assert.Contains("开始初始化玩家主场景信息101102", loaded);
            Assert.DoesNotContain("UISceneLoadingView", loaded.Substring(loaded.LastIndexOf("Root/UIRoot/#Layer-Announcement", StringComparison.Ordinal)));
            // Back on the map, River Hospital is where the player is now.
            Assert.Contains("MapItem1/GoYourPos", loaded);
        }
    }
}
