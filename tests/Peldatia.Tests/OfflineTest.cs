using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using ProtoBuf;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>Job 17: after time away the offline earnings show on the next start and are collected once.</summary>
    public class OfflineTest
    {
        /// <summary>The one part of the game's PlayerScenesData this test moves; the rest is kept as it was.</summary>
        [ProtoContract]
        public class SavedScenes : Extensible
        {
            [ProtoMember(3)] public System.Collections.Generic.Dictionary<uint, long> sceneOfflineTime = new();
        }

        /// <summary>
        /// Moves the time the game saved as "left the scene" back, as if the player had been away:
        /// the save is AES (IV first, then the visitor id and the protobuf), keyed by the SDK stand-in
        /// from the visitor id.
        /// </summary>
        static void BeAway(string data, long seconds)
        {
            var file = Path.Combine(data, "PlayerPrefs.json");
            var prefs = JsonNode.Parse(File.ReadAllText(file)).AsObject();
            var openId = Encoding.UTF8.GetBytes((string)prefs["NATIVE_OPEN_ID"]);
            using var aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(Convert.ToHexString(SHA256.HashData(openId)).Substring(0, 32));
            var saved = Convert.FromBase64String((string)prefs["PlayerScenesData10001_0"]);
            var plain = aes.DecryptCbc(saved.AsSpan(16), saved.AsSpan(0, 16));
            int head = 1 + plain[0];
            var scenes = Serializer.Deserialize<SavedScenes>(new MemoryStream(plain, head, plain.Length - head));
            scenes.sceneOfflineTime[101101] -= seconds;
            var body = new MemoryStream();
            body.Write(plain, 0, head);
            Serializer.Serialize(body, scenes);
            var iv = saved.AsSpan(0, 16).ToArray();
            prefs["PlayerScenesData10001_0"] = Convert.ToBase64String([.. iv, .. aes.EncryptCbc(body.ToArray(), iv)]);
            File.WriteAllText(file, prefs.ToJsonString());
        }

        [Fact]
        public void AnHourAwayPaysOnceAndAShortBreakPaysNothing()
        {
            var (data, assets) = GameHost.NewGame("{\"UseGuide\": false}");
            const string money = "show UIHomePageView/Go_Top/Go_MoneyBg/Tx_Money";

            GameHost.RunProcess(data, assets, "frames 100", "click Anchor/Agree", GameHost.LogIn, "frames 300");
            // Straight back: under the five minutes the game asks for, nothing is offered.
            var soon = GameHost.RunProcess(data, assets, "frames 200", "show UIOfflineView");
            BeAway(data, 3600);
            var back = GameHost.RunProcess(data, assets, "frames 200", "show UIOfflineView", money,
                "click UIOfflineView/Content/Btn_Close", "frames 60", money, "show UIOfflineView");
            var again = GameHost.RunProcess(data, assets, "frames 200", "show UIOfflineView");

            Assert.Contains("进入状态GameWorld", soon);
            Assert.DoesNotContain("UIOfflineView", soon);
            // An hour away, less the five minutes, is counted.
            Assert.Matches("Tx_OfflineValue: Away 5[5-9] min", back);
            Assert.Contains("Tx_OfflineMax: Max offline time 2 h", back);
            var reward = GameHost.Number(back, @"Tx_OfflineMoney: <color=#\w+>\+(\d+)<");
            Assert.True(reward > 0);
            var paid = Regex.Matches(back, @"Tx_Money: ([\d,]+)");
            int before = int.Parse(paid[1].Groups[1].Value.Replace(",", ""));
            int after = int.Parse(paid[2].Groups[1].Value.Replace(",", ""));
            Assert.InRange(after - before, reward, reward + 60);
            Assert.Equal(3, paid.Count);
            Assert.DoesNotContain("UIOfflineView", again);
        }
    }
}
