/*
 * Gives every particle system listed in particlesImage the same sprite for its texture-sheet
 * animation.
 */
using UnityEngine;
namespace Peldatia.Game
{
    public class ParticleSet : MonoBehaviour
    {
        /// <summary>
        /// 挂载特效区域
        /// </summary>
        public ParticleSystem[] particlesImage;

        /// <summary>
        /// 设置特效动画的图片
        /// </summary>
        /// <param name="sprite"></param>
        public void SetParticle(Sprite sprite)
        {
            for (int i = 0; i < particlesImage.Length; i++)
            {
                // Only sprite slot 0 is replaced. An empty array changes nothing, and a null array
                // throws at Length.
                particlesImage[i].textureSheetAnimation.SetSprite(0, sprite);
            }
        }
    }
}
