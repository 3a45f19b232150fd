/*
 * Holds startup state: the stored row with login platform, game version and save priority, plus
 * the version, time and priority parsed from the cloud save. The controller compares these values
 * to decide which save wins. GetNewRemoteVersion builds the next version string from them.
 */
using System;
using System.Numerics;
namespace Peldatia.Game
{
    public class SDKStartUpModel
    {
        public SDKStartUpData SDKStartUpData { get; private set; }

        public bool AccountNormal { get; private set; } = true;

        public long RemoteGameVersion { get; private set; }

        public long RemoteDataTime { get; private set; }

        public long RemoteDataPriority { get; private set; }

        public long RemoteDataVersion { get; private set; }

        public bool NewUser { get; private set; }

        public string UserID { get; private set; }
        
        /// <summary>
        /// Loads row 0 of the stored startup table.
        /// </summary>
        public SDKStartUpModel()
        {
            SDKStartUpData = DBLiteMgr.GetDataNormal<SDKStartUpData>((uint) 0);
        }

        

        public void SetIsNewUser()
        {
            NewUser = true;
        }

        

        public void SetUserID(string userID)
        {
            UserID = userID;
        }

        

        public void SetLoginPlatform(int pid)
        {
            SDKStartUpData.loginPlaform = pid;
            SDKStartUpData.SaveDataNormal();
        }

        /// <summary>
        /// Parses a "game.version.priority" string; for example, "12.40.3" gives game version 12,
        /// data version 40 and priority 3. An empty string returns with all fields unchanged. A
        /// string with fewer than three parts or with non-numeric parts throws. The local copies
        /// are saved only when saveToLocal is true.
        /// </summary>
        public void ReadRemoteData(string dataVersion, long dataTime, bool saveToLocal)
        {
            if (string.IsNullOrEmpty(dataVersion))
            {
                return;
            }
            
            var ver = dataVersion.Split('.');
            var gameVersion = long.Parse(ver[0]);
            var version = long.Parse(ver[1]);
            var priority = long.Parse(ver[2]);
            RemoteGameVersion = gameVersion;
            RemoteDataTime = dataTime;
            RemoteDataPriority = priority;
            RemoteDataVersion = version;

            if (saveToLocal)
            {
                SDKStartUpData.gameVersion = RemoteGameVersion;
                SDKStartUpData.dataPriority = RemoteDataPriority;
                SDKStartUpData.SaveDataNormal();
            }
        }

        /// <summary>
        /// Example: data version 40, priority 3, gameVersion 13 and addPriority true give
        /// "13.41.4".
        /// </summary>
        public string GetNewRemoteVersion(int gameVersion, bool addPriority = false)
        {
            var newPriority = addPriority ? RemoteDataPriority + 1 : RemoteDataPriority;
            var newVersion = RemoteDataVersion + 1;
            return $"{gameVersion}.{newVersion}.{newPriority}";
        }

        /// <summary>
        /// A local priority of -1 lets any cloud save with priority 0 or more outrank it in the
        /// controller's comparison.
        /// </summary>
        public void ForceUseRemoteData()
        {
            SDKStartUpData.dataPriority = -1;
            SDKStartUpData.SaveDataNormal();
        }

        public void SetAccountError()
        {
            AccountNormal = false;
        }
    }
}
