using UnityEngine;
using UnityEngine.UI;

namespace  Peldatia.Game
{
    public static partial class GameExtension
    {
        /// <summary>
        /// 设置背景滑动
        /// </summary>
        /// <param name="rawImage">the raw image</param>
        /// <param name="speed">the speed</param>
        public static void BgRawImageUpdate(this RawImage rawImage, float speed = 0.002f)
        {
            // Shifts uv x left by speed on each call, so it has to be called every frame to
            // scroll.
            rawImage.uvRect = new Rect(rawImage.uvRect.x - speed, rawImage.uvRect.y, rawImage.uvRect.width, rawImage.uvRect.height);
        }
    }
}
