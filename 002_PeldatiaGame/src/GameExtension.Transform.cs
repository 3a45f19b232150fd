/*
 * Reparents a Transform and resets its local scale. One overload takes a uniform scale factor; the
 * other can also snap the object to its parent's origin.
 */
using UnityEngine;

namespace Peldatia.Game
{
    public static partial class GameExtension
    {
        public static void SetTransform(this Transform trans,Transform parent,float scale = 1.0f)
        {
            // SetParent without a second argument keeps the world position, which is why the
            // isZero overload resets localPosition afterwards.
            trans.SetParent(parent);
            trans.localScale = Vector3.one * scale;
        }
        
        public static void SetTransform(this Transform trans,Transform parent,bool isZero)
        {
            trans.SetParent(parent);
            trans.localScale = Vector3.one;
            if (isZero)
            {
                trans.localPosition = Vector3.zero;
            }
        }
    }
}
