using UnityEngine;

namespace Peldatia.Framework
{
    public struct Square
    {
        public Vector2 Center;
        public Vector2 Forward;
        public float Length;
        public float Width;

        public Square(Vector2 center, Vector2 forward, float length, float width)
        {
            Center = center;
            // Forward is kept at unit length, and a zero vector stays zero.
            Forward = forward.normalized;
            Length = length;
            Width = width;
        }

        /// <summary>
        /// Corners of the square that starts at Center and runs Length along Forward, Width wide:
        /// PivotSide is the near corner on Forward's right, End the far corner on its left.
        /// </summary>
        public Vector2 PivotSide => Center - new Vector2(-Forward.y, Forward.x) * (Width * 0.5f);
        public Vector2 End => Center + Forward * Length + new Vector2(-Forward.y, Forward.x) * (Width * 0.5f);
    }
}
