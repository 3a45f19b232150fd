using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Peldatia.Framework
{
    /// <summary>
    /// Named config entries: each is the JSON object in the text asset config/NAME under
    /// Resources, read once and kept.
    /// </summary>
    public static class ConfigMgr
    {
        static readonly Dictionary<string, JObject> _configs = new Dictionary<string, JObject>();

        public static JObject GetConfig(string name)
        {
            if (!_configs.TryGetValue(name, out var config))
            {
                config = JObject.Parse(Resources.Load<TextAsset>("config/" + name).text);
                _configs[name] = config;
            }
            return config;
        }
    }
}
