/*
 * Transform.position and localScale return Vector3 copies, so one axis cannot be assigned through
 * them directly. Each helper reads the vector, changes one component and writes the whole vector
 * back. The position helpers work in world space, and the scale helpers change only local scale.
 */
using UnityEngine;

namespace Peldatia.Framework
{
    public static class TransformExtensions
    {
        /// <summary>
        /// The other two axes are written back unchanged, so only the named axis moves.
        /// </summary>
        public static void SetPositionX(this Transform transform, float x)
        {
            var old = transform.position;
            old.x = x;
            transform.position = old;
        }

        public static void SetPositionY(this Transform transform, float y)
        {
            var old = transform.position;
            old.y = y;
            transform.position = old;
        }

        public static void SetPositionZ(this Transform transform, float z)
        {
            var old = transform.position;
            old.z = z;
            transform.position = old;
        }

        public static void SetLocalScaleX(this Transform transform, float x)
        {
            var old = transform.localScale;
            old.x = x;
            transform.localScale = old;
        }

        public static void SetLocalScaleY(this Transform transform, float y)
        {
            var old = transform.localScale;
            old.y = y;
            transform.localScale = old;
        }

        public static void SetLocalScaleZ(this Transform transform, float z)
        {
            var old = transform.localScale;
            old.z = z;
            transform.localScale = old;
        }
    }
}
