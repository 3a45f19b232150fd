using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Peldatia.AssetsManager
{
    /// <summary>
    /// Maps a requested asset path to the bundle path that holds it. The table ships as the JSON
    /// text asset ABundleUrlMapping (path → bundle path); without it nothing is remapped.
    /// </summary>
    public class ABundleUrlMapping
    {
        private static ABundleUrlMapping _instance;

        public static ABundleUrlMapping Instance => _instance ??= new ABundleUrlMapping();

        public Dictionary<string, string> mappings = new Dictionary<string, string>();

        public void LoadMappings()
        {
            TextAsset asset = Resources.Load<TextAsset>(nameof(ABundleUrlMapping));
            if (asset != null)
                mappings = JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text);
        }
    }
}
