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
    }
}
