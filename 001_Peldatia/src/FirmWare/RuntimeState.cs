using Newtonsoft.Json;
using UnityEngine;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Kind of game the package is; a single-side game plays in landscape.
    /// </summary>
    public enum GameType
    {
        None,
        SingleSide
    }

    /// <summary>
    /// Release channel of the package; kMidi shows the health notice on the loading screen.
    /// </summary>
    public enum Channel
    {
        None,
        kMidi
    }

    /// <summary>
    /// Runtime configuration: the package's GameConfig from Resources (AppID, game type, channel)
    /// and the player's recorded choices, kept in PlayerPrefs.
    /// </summary>
    public class RuntimeState
    {
        private const string RecordKey = "RuntimeState.Data";

        private static RuntimeState _instance;

        public static RuntimeState Instance => _instance ??= new RuntimeState();

        public GameConfig Config { get; }

        /// <summary>
        /// True once the player has answered the optional update dialog.
        /// </summary>
        public bool HasRecordUpdateSelect => Config.Data.RecordUpdateSelect != 0;

        private RuntimeState()
        {
            TextAsset asset = Resources.Load<TextAsset>("GameConfig");
            Config = asset != null ? JsonConvert.DeserializeObject<GameConfig>(asset.text) : new GameConfig();
            Config.Data = JsonConvert.DeserializeObject<GameConfig.RecordData>(PlayerPrefs.GetString(RecordKey, "{}"));
        }

        public class GameConfig
        {
            public string AppID;

            public int GameType;

            public Channel Channel;

            [JsonIgnore]
            public RecordData Data;

            public void Save()
            {
                PlayerPrefs.SetString(RecordKey, JsonConvert.SerializeObject(Data));
                PlayerPrefs.Save();
            }

            public class RecordData
            {
                /// <summary>
                /// 2 skipped with a choice made, -1 closed without one, 0 not asked yet.
                /// </summary>
                public int RecordUpdateSelect;
            }
        }
    }
}
