using System.Runtime.CompilerServices;
using UnityEngine;

namespace Peldatia.Framework;

/// <summary>
/// 扇形的数据结构 
/// </summary>
public struct Fan
{
    /// <summary>
    /// Center and Forward are 2D vectors; Radius and Angle are passed to GetEdges as given.
    /// </summary>
    public Vector2 Center;
    public Vector2 Forward;
    public float Radius;
    public float Angle;

    public Fan(Vector2 center, Vector2 forward, float radius, float angle)
    {
        Center = center;
        Forward = forward;
        Radius = radius;
        Angle = angle;
    }
    
    /// <summary>
    /// 非常丑陋的写法，维护的时候千万想想这个代码片段
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Line[] GetEdges()
    {
        // All three Lines start at Center. The first two end Radius away along tRight and p0, and
        // the third ends Radius away along tBack.
        var tCenter = this.Center;
        var tAngle = this.Angle;
        var tRadius = this.Radius;
        var tForward = this.Forward;
        var tBack =  (-tForward).RotateVector2(tAngle * 0.5f);
        var tRight = tForward.RotateVector2(tAngle * 0.5f);
        var p0 = tRight.RotateVector2(tAngle);
        var p1 = tCenter + tRight * tRadius;
        var p2 = tCenter + p0 * tRadius;
        return new Line[] {
            new Line(tCenter, p1), 
            new Line(tCenter, p2),
            new Line(tCenter, tCenter + tBack * tRadius)
        };
    }
}
