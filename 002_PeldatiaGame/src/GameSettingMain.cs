using Newtonsoft.Json;

namespace Peldatia.Game
{
    /// <summary>
    /// Game switches read by the SDK start-up, the settings view and the home page.
    /// LoadRuntimeConfig lays a JSON object of these fields over the current values; an empty
    /// text keeps them.
    /// </summary>
    public class GameSettingMain
    {
        public static GameSettingMain Instance { get; } = new GameSettingMain();

        /// <summary>
        /// SDKStartUpController runs the SDK's real-name check only when this is on.
        /// </summary>
        public bool realName = true;

        /// <summary>
        /// The settings view wires its privacy button only when this is on, else hides it.
        /// </summary>
        public bool inSettingPrivacy = true;

        /// <summary>
        /// The home page's QQ test button may show only when this is on.
        /// </summary>
        public bool showQQ = true;

        public void LoadRuntimeConfig(string json)
        {
            if (!string.IsNullOrEmpty(json))
                JsonConvert.PopulateObject(json, this);
        }
    }
}
