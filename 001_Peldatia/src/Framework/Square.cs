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
    }
}
