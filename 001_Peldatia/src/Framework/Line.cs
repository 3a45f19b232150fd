/*
 * A plain 2D segment from Start to End, read by the line and closest-point tests in
 * MathExtensions.
 */
using UnityEngine;

namespace Peldatia.Framework
{
    public struct Line
    {
        public Vector2 Start;
        public Vector2 End;

        public Line(Vector2 start, Vector2 end)
        {
            Start = start;
            End = end;
        }
    }
}
