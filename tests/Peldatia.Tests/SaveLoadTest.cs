using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Peldatia.FirmWare;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>
    /// Job 27: progress is saved encrypted through PlayerPrefs and comes back after a restart; a
    /// damaged save is replaced by the cloud copy.
    /// </summary>
    public class SaveLoadTest
    {
        const string Money = "UIHomePageView/Go_Top/Go_MoneyBg";
        const string Nurse = "Content/Item0";
        const int Open = 3; // BuildStates.Open

        [Fact]
        public void HiredStaffAndSpentMoneyComeBackAndADamagedSaveIsRestoredFromTheCloudCopy()
        {
            // A new game holds its saves until the first guide is done (GuideModel, DBLiteMgr.SetDontSave);
            // the system settings asset turns the guide off so this rests on saving alone.
            var (data, assets) = GameHost.NewGame("{\"UseGuide\": false}");

            var first = GameHost.RunProcess(data, assets, "frames 100", "click Anchor/Agree", GameHost.LogIn, "frames 300",
                "click Btn_Staff", "frames 30", "click Item0/Tween/btnAdd", "frames 30", "click Item0/Tween/btnAdd",
                "frames 30", "show " + Nurse, "click UIStaffManagerView/Btn_Close", "frames 60",
                // A purchase uploads the save: the cloud copy (ShopModel.PayResult).
                "click Go_Bottom/Btn_Shop", "frames 30", "click sale/temp_0/shopBtn/dBtn", "frames 10", "click UIShopView/Content/Btn_Close",
                "frames 60", "show " + Money);
            var again = GameHost.RunProcess(data, assets, "frames 90", "show " + Money,
                "click Btn_Staff", "frames 30", "show " + Nurse);

            var money = new Regex("Tx_Money: ([0-9,]+)");
            Assert.Contains("Item0/Tween/count: 2/4", first);
            Assert.NotEqual("2,000", money.Match(first).Groups[1].Value);
            Assert.Equal(money.Match(first).Groups[1].Value, money.Match(again).Groups[1].Value);
            Assert.Contains("Item0/Tween/count: 2/4", again);

            // Each table is stored as a random IV and AES blocks, never as its plain protobuf.
            var prefsFile = Path.Combine(data, "PlayerPrefs.json");
            var prefs = JsonNode.Parse(File.ReadAllText(prefsFile)).AsObject();
            var staff = Convert.FromBase64String((string)prefs["StaffData10001_101101"]);
            Assert.True(staff.Length >= 32 && staff.Length % 16 == 0);

            // Damaged settings: flipping the padding byte's source makes the table undecryptable.
            var setting = Convert.FromBase64String((string)prefs["SettingData10001_0"]);
            setting[setting.Length - 17] ^= 0xFF;
            prefs["SettingData10001_0"] = Convert.ToBase64String(setting);
            File.WriteAllText(prefsFile, prefs.ToJsonString());
            var damaged = GameHost.RunProcess(data, assets, "frames 90", "show GetBackTitleDialog", "click GetBackTitleDialog/Button");
            var restored = GameHost.RunProcess(data, assets, "frames 90", "click Btn_Staff", "frames 30", "show " + Nurse);

            Assert.Contains("GetBackTitleDialog/Content: Data error, please restart.", damaged);
            Assert.Contains("sdk：创建玩家 False", damaged);
            Assert.DoesNotContain("进入状态GameWorld", damaged);
            // Its OK asks for the cloud copy on the next start, which then plays on.
            Assert.Contains("sdk：将存档保存到本地成功", restored);
            Assert.Contains("进入状态GameWorld", restored);
            Assert.Contains("Item0/Tween/count: 2/4", restored);
        }

        [Fact]
        public void ARoomWhoseSaveLacksAFurnitureSlotStillLoads()
        {
            // The save takes this process's player id, so its key reads the tables here.
            var (data, assets) = GameHost.NewGame("{\"UseGuide\": false}");
            var prefsFile = Path.Combine(data, "PlayerPrefs.json");
            Directory.CreateDirectory(data);
            File.WriteAllText(prefsFile, new JsonObject { ["NATIVE_OPEN_ID"] = NativeMgr.Current._openId }.ToJsonString());
            GameHost.RunProcess(data, assets, "frames 100", "click Anchor/Agree", GameHost.LogIn, "frames 300");

            // The scene table is read and written with the game's own decryption and protobuf.
            var prefs = JsonNode.Parse(File.ReadAllText(prefsFile)).AsObject();
            var key = prefs.Select(pair => pair.Key).First(name => name.StartsWith("SceneData"));
            var crypt = Type.GetType("Peldatia.FirmWare.DataEncryExtension, game");
            var protobuf = Type.GetType("Peldatia.Game.JsonExtensions, game");
            var bytes = crypt.GetMethod("DecryData").Invoke(null, new object[] { (string)prefs[key] });
            dynamic scene = protobuf.GetMethod("ToObjectProtoBuf", new[] { typeof(byte[]) })
                .MakeGenericMethod(Type.GetType("Peldatia.Game.SceneData, game")).Invoke(null, new[] { bytes });
            bool moved = false;
            foreach (dynamic region in scene.regions.Values)
                foreach (dynamic room in region.rooms.Values)
                    if (!moved && (int)region.state == Open && (int)room.state == Open && room.listFurData?.Count > 1)
                    {
                        // Slot 0 moves to a key past the last slot: the count stays, slot 0 is missing.
                        room.listFurData[room.listFurData.Count] = room.listFurData[0];
                        room.listFurData.Remove(0);
                        moved = true;
                    }
            bytes = protobuf.GetMethods().First(method => method.Name == "ToProtobuf").MakeGenericMethod(typeof(object)).Invoke(null, new object[] { scene });
            prefs[key] = (string)crypt.GetMethod("EncryData").Invoke(null, new[] { bytes });
            File.WriteAllText(prefsFile, prefs.ToJsonString());
            var output = GameHost.RunProcess(data, assets, "frames 300", "show " + Money);

            Assert.Contains("Go_MoneyBg/Tx_Money", output);
        }
    }
}
