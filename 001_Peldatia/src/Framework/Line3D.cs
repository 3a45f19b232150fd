/*
 * A plain 3D segment that stores only its two end points, Start and End.
 */
using UnityEngine;

namespace Peldatia.Framework
{
    public struct Line3D
    {
        public Vector3 Start;
        public Vector3 End;

        public Line3D(Vector3 start, Vector3 end)
        {
            Start = start;
            End = end;
        }
    }
}
