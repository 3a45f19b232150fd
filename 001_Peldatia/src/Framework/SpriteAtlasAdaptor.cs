using UnityEngine;
using UnityEngine.U2D;

namespace Peldatia.Framework
{
    /// <summary>
    /// Answers a late-bound atlas request from the texture loaded for it. Unity gives no way to
    /// pack sprites into a SpriteAtlas at run time, so the atlas only carries the requested tag as
    /// its name, and sprites are looked up by name on it.
    /// </summary>
    public static class SpriteAtlasAdaptor
    {
        public static SpriteAtlas ParseAtlas(Texture2D texture, string path)
        {
            return new SpriteAtlas { name = path };
        }
    }
}
