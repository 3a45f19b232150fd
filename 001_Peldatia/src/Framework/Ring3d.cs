/*
 * A ring on the ground plane around Center, between RadiusIn and RadiusOut; GetInnerPoint returns
 * a random position inside it.
 */
using System;
using UnityEngine;

namespace Peldatia.Framework
{
    public struct Ring3d
    {
        public Vector3 Center;
        public float RadiusIn;
        public float RadiusOut;
        public Ring3d(Vector3 center, float radiusIn, float radiusOut)
        {
            Center = center;
            RadiusIn = radiusIn;
            RadiusOut = radiusOut;
        }

        public Vector3 GetInnerPoint()
        {
            // The radii are cut to whole numbers and Range excludes its maximum, so RadiusIn 2.7
            // and RadiusOut 5.9 give distances of 2, 3 or 4. Angles are whole degrees from 0 to
            // 358, and y stays at Center.y.
            var r1 = SRandom.Range((int) RadiusIn, (int) RadiusOut);
            var angle = SRandom.Range(0, 359);
            var pos = Quaternion.Euler(0, angle, 0) * new Vector3(0, 0, r1);
            var targetPe = Center + pos;
            return targetPe;
        }
    }
}
