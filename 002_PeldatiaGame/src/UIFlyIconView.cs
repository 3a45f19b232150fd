/*
 * Looks up the fly-icon view's root RectTransform, two template nodes and a finish particle
 * effect, and holds two lists of FlyItemGroup wrappers. FlyItemGroup caches a root's startEffect,
 * midEffect and endEffect children so that their positions and particle sprites can be set
 * together.
 */
using System.Collections.Generic;
using Peldatia.Framework;
using UnityEngine;

namespace Peldatia.Game
{
    public partial class UIFlyIconView
    {
        public RectTransform RectTrans { get; private set; }

        public GameObject IconItem { get; private set; }
        public GameObject DiamondItem { get; private set; }
        public ParticleSystem FinishAnim { get; private set; }

        /// <summary>
        /// new(5) sets the starting capacity, not the count, so both lists are empty when created.
        /// </summary>
        public List<FlyItemGroup> ListIconItems { get; private set; } = new(5);
        public List<FlyItemGroup> ListDiamondItems { get; private set; } = new(5);

        public override void OnInited()
        {
            RectTrans = ViewRoot.GetComponent<RectTransform>();
            IconItem = ViewRoot.FindByPath("Node");
            DiamondItem = ViewRoot.FindByPath("Node1");
            FinishAnim = ViewRoot.FindByType<ParticleSystem>("effect");
        }
    }

    public class FlyItemGroup
    {
        public GameObject root;
        public GameObject startEffect;
        public GameObject midEffect;
        public GameObject endEffect;

        public FlyItemGroup(GameObject root)
        {
            this.root = root;
            startEffect = root.FindByPath("startEffect");
            midEffect = root.FindByPath("midEffect");
            endEffect = root.FindByPath("endEffect");
        }

        /// <summary>
        /// The start and mid effects go back to the root's local origin, and the end effect goes to
        /// endPos in the root's local space. For example, an endPos of (200, 0, 0) puts the end
        /// effect 200 units along the root's x axis.
        /// </summary>
        public void ResetPosition(Vector3 startPos, Vector3 endPos)
        {
            startEffect.transform.localPosition = Vector3.zero;
            midEffect.transform.localPosition = Vector3.zero;
            endEffect.transform.localPosition = endPos;
        }
        
        /// <summary>
        /// Replaces sprite slot 0 of the texture sheet animation on the start and mid effects only,
        /// so the end effect keeps its own sprite.
        /// </summary>
        public void SetIconSprite(Sprite sprite)
        {
            startEffect.GetComponent<ParticleSystem>().textureSheetAnimation.SetSprite(0, sprite);
            midEffect.GetComponent<ParticleSystem>().textureSheetAnimation.SetSprite(0, sprite);
        }
    }
}
