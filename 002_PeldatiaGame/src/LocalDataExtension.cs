/*
 * Player save access with failure handling, key enumeration for all saved tables, and packing of
 * saved strings for remote storage. GetData reports an unreadable local save once per session and
 * steers the player toward exit, optionally forcing remote data. RemoteDataMgr serializes a
 * key-to-string dictionary with protobuf, encrypts it and wraps it in a small envelope whose
 * version string decides how it is read back.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using System.Collections.Generic;
using Peldatia.Game.Tables;
using ProtoBuf;

namespace Peldatia.Game
{
    public static class LocalDataExtension
    {

        /// <summary>
        /// Makes the failure dialog appear once per session, even if several tables fail to load.
        /// </summary>
        private static bool _firstTime = false;
        public static bool LoadFail { get; private set; }
        public static T GetData<T>(this uint playerID, int dataId = 0) where T : DataTableBase, new()
        {
            var data = DBLiteMgr.GetData<T>(playerID, dataId);

            ULogger.Log(0, string.Format("sdk：data is {0}",data == null));

            // Null only comes from a stored value that DecryData rejected; the null is still
            // returned, so callers need to handle it.
            if (data == null && !_firstTime)
            {
                LoadFail = true;
                GamePlayer.MainPlayer.SDKStartUpModel.SetAccountError();
                _firstTime = true;
                // Retry counter kept in PlayerPrefs; here it is only raised from 0 to 1. The
                // remote-data branch runs while the stored count is at most 2, and the exit-only
                // branch runs beyond that.
                var times = DBLiteMgr.GetInt("eRetryTimes");
                if (times == 0)
                {
                    times += 1;
                    DBLiteMgr.SetInt("eRetryTimes",times);
                }

                if (times <= 2)
                {
                    // Confirming locks input, switches to remote data and exits through
                    // NativeMgr.Exit(true).
                    SystemTips.ShowTips((4046).ToWords(), (839).ToWords(), (19).ToWords(),() => {
                        UIManager.LockInput(null,true);
                        GamePlayer.MainPlayer.SDKStartUpModel.ForceUseRemoteData();
                        NativeMgr.Exit(true);
                    });
                }
                else
                {
                    SystemTips.ShowTips((4046).ToWords(), (839).ToWords(), (19).ToWords(), () => {
                        NativeMgr.Exit();
                    });
                }
            }
            
            return data;
        }

        /// <summary>
        /// Lists every key GetData could use for any DataTableBase subclass in the assembly of the
        /// base class: data id 0 plus one key per tScene row. With 3 subclasses and 10 scenes that
        /// gives 3 × 11 = 33 keys. Keys in the suffix-less form of GetDataNormal are not included.
        /// </summary>
        public static List<string> GetAllGameDataKeys(uint playerId)
        {
            var allkeys = new List<string>(64);
            System.Type e = typeof(DataTableBase);
            var allTypes = e.Assembly.GetTypes();
            foreach (var t in allTypes)
            {
                if (t.IsSubclassOf(e))
                {
                    string key = DBLiteMgr.GetTableKey(playerId, t);
                    allkeys.Add(key);

                    foreach (var tScene in Table<tScene>.TableValues)
                    {
                        string key2 = DBLiteMgr.GetTableKey(playerId, t, (int) tScene.id);
                        allkeys.Add(key2);
                    }
                }
            }
            return allkeys;
        }
    }

    public class RemoteDataMgr
    {

        private static string _version = "2.0.0";
        [ProtoContract]
        private struct RemoteData_version100
        {
            [ProtoMember(1)]
            public string data;
            
            [ProtoMember(2)]
            public string version;
        }

        public static void SaveToRemote(Dictionary<string, string> data,string ver,long key, System.Action<LocalCode, long> callback)
        {
           // Uploads in the 2.0.0 format whatever ver holds; ver is passed on to NativeMgr
           // alongside the data.
           string save = SaveToRemote_version200(data,key);
           NativeMgr.Current.SaveData(save,ver,callback);
        }

        

        public static Dictionary<string, string> TryReadRemoteData(string data,ref long key)
        {
            return TryReadRemoteData_vers(data, ref key);
        }

        public static void ClearAll(System.Action<bool> onfinish)
        {
            NativeMgr.Current.DeleteRemoteData(onfinish);
        }

        /// <summary>
        /// 读取远程数据
        /// </summary>
        /// <param name="remoteString"></param>
        /// <param name="key"> -11 正常  -12 成功解密 -13 没解密丢弃  -15 老版本用了新数据</param>
        /// <returns></returns>
        private static Dictionary<string, string> TryReadRemoteData_vers(string remoteString,ref long key)
        {
            if (string.IsNullOrEmpty(remoteString))
            {
                return null;
            }

            
            // The same envelope struct carries both versions; only its version string tells them
            // apart, and an unknown version gives null.
            var remoteData = remoteString.ToObjectProtoBuf<RemoteData_version100>();
            
            if (string.IsNullOrEmpty(remoteData.data))
            {
                return null; //默认值 没有远程数据
            }

            if (remoteData.version == "1.0.0")
            {
                key = -11;
                return TryReadRemoteData_version100(remoteData.data);
            }
            else if(remoteData.version == "2.0.0")
            {
                return TryReadRemoteData_version200(remoteData.data, ref key);
            }
            else
            {
                return null;
            }
        }

        public static string SaveToRemote_version100(Dictionary<string, string> data)
        {
            string save = data.ToProtobufString();
            save = DataEncryExtension.EncryData(System.Convert.FromBase64String(save));
            return new RemoteData_version100
            {
                data = save,
                version = "1.0.0"
            }.ToProtobufString();
        }

        private static Dictionary<string, string> TryReadRemoteData_version100(string data)
        {
            byte[] temp = DataEncryExtension.DecryData(data);
            if (temp != null)
            {
                return System.Convert.ToBase64String(temp).ToObjectProtoBuf<Dictionary<string, string>>();
            }
            return null;
        }
        
        public static string SaveToRemote_version200(Dictionary<string, string> data,long key)
        {
            // ToProtobufString yields Base64 text, so it is decoded to bytes before EncryData200,
            // which also takes key. The envelope is still RemoteData_version100, tagged 2.0.0, and
            // reading reverses these steps with ToBase64String.
            string save = data.ToProtobufString();
            save = DataEncryExtension.EncryData200(System.Convert.FromBase64String(save),key);
            return new RemoteData_version100
            {
                data = save,
                version = "2.0.0",
            }.ToProtobufString();
        }

        private static Dictionary<string, string> TryReadRemoteData_version200(string data,ref long key)
        {
            // key is passed by ref so that DecryData200 can set the code that TryReadRemoteData
            // hands back to its caller.
            byte[] temp = DataEncryExtension.DecryData200(data, ref key);
            if (temp != null)
            {
                return System.Convert.ToBase64String(temp).ToObjectProtoBuf<Dictionary<string, string>>();
            }
            return null;
        }
    }
}
