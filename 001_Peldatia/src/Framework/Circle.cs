/*
 * Value types for a circle in the XY plane and one lying flat in the XZ plane, each picking a
 * random point from its center and radius.
 */
using UnityEngine;

namespace Peldatia.Framework
{
    /// <summary>
    /// 2d圆形结构体
    /// </summary>
    public struct Circle
    {
        /// <summary>
        /// 圆心
        /// </summary>
        public Vector2 Center;

        /// <summary>
        /// 半径
        /// </summary>
        public float Radius;

        /// <summary>
        /// new方法
        /// </summary>
        /// <param name="center"></param>
        /// <param name="radius"></param>
        public Circle(Vector2 center, float radius)
        {
            Center = center;
            Radius = radius;
        }

        /// <summary>
        /// 获取这个圆中的任意一个点
        /// </summary>
        /// <returns></returns>
        public Vector2 GetInnerPoint()
        {
            // A circle at (1,1) with radius 2 gives points anywhere within 2 units of (1,1).
            Vector2 point = Center + Random.insideUnitCircle * Radius;
            return point;
        }
    }
    /// <summary>
    /// 3d圆形
    /// </summary>
    public struct Circle3d
    {
        public Vector3 Center;
        public float Radius;

        public Circle3d(Vector3 center, float radius)
        {
            Center = center;
            Radius = radius;
        }

        public Vector3 GetInnerPoint(float avoid = 0f)
        {
            // Y stays at Center.y, and the point lies exactly Radius away unless Radius equals
            // avoid: Radius 5 with avoid 5 gives a distance from 0 to 5.
            Vector3 point = Center + new Vector3(Random.Range(-Radius, Radius),0, Random.Range(-Radius, Radius)).normalized * (Radius == avoid? Radius - Random.Range(0, avoid) : Radius);
            return point;
        }
    }
}
