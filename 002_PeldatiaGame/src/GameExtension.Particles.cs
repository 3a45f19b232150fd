/*
 * Extension helpers for particle effects. One sets the render queue on every particle renderer
 * under a GameObject. The others apply a scale to the root Transform and to the Transform of each
 * particle renderer beneath it, either at once or as DOTween tweens over a duration.
 */
using DG.Tweening;
using UnityEngine;

namespace Peldatia.Game
{
    public static partial class GameExtension
    {
     

        public static void SetParticlesRenderQueue(this GameObject particleSystem, int renderQueue)
        {
            // GetComponentsInChildren also returns a renderer on the root object itself, so the
            // root is included.
            ParticleSystemRenderer[] prts = particleSystem.GetComponentsInChildren<ParticleSystemRenderer>();
            foreach (ParticleSystemRenderer prt in prts)
            {
                // Reading Renderer.material gives this renderer its own material instance, so the
                // queue change does not reach other objects that share the asset.
                prt.material.renderQueue = renderQueue;
            }
        }

        public static void SetParticleSystemAndChildScale(this Transform particleSystem, Vector3 scale)
        {
            ParticleSystemRenderer[] renderers = particleSystem.GetComponentsInChildren<ParticleSystemRenderer>();
            // The scale set here is local, so the same value is also written to each renderer's
            // own Transform below.
            particleSystem.localScale = scale;
            foreach (var renderer in renderers)
            {
                renderer.transform.localScale = scale;
            }
        }

        public static void SetParticleSystemAndChildScaleByDotween(this Transform particleSystem, Vector3 scale, float duration)
        {
            ParticleSystemRenderer[] renderers = particleSystem.GetComponentsInChildren<ParticleSystemRenderer>();
            // Each DOScale starts its own tween with the same duration, so the root and the
            // children reach the target together.
            particleSystem.DOScale(scale, duration);
            foreach (var renderer in renderers)
            {
                renderer.transform.DOScale(scale, duration);
            }
        }
    }
}
