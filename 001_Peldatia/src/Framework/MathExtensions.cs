/*
 * Geometry and random-number helpers for gameplay range checks. The XZ helpers flatten 3D
 * positions onto the ground plane, and XZForward turns a direction into a unit forward vector on
 * that plane. The fan and box tests are built on PointInXZRound and PointInXZFan. The 2D overlap
 * tests take Line, Circle, Fan and Square shapes and use ClosestPoint for distances to segments.
 * The weighted picks draw from SRandom, so they follow its shared seed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Peldatia.Framework
{
    public static class MathExtensions
    {
        private static readonly System.Random _random = new System.Random();
        /// <summary>
        /// Measures distance on the ground plane by dropping y from both points, so (0,5,0) and
        /// (3,0,4) are 5 apart.
        /// </summary>
        public static float XZDistance(this Vector3 from, Vector3 to)
        {
            return (new Vector2(from.x, from.z) - new Vector2(to.x, to.z)).magnitude;
        }
        
        public static float Distance(this Vector3 from, Vector3 to)
        {
            return (from - to).magnitude;
        }

        /// <summary>
        /// The vector with its y replaced.
        /// </summary>
        public static Vector3 WithY(this Vector3 vector, float y)
        {
            return new Vector3(vector.x, y, vector.z);
        }

        /// <summary>
        /// The Sqr distance helpers below use this to compare distances without taking a square
        /// root.
        /// </summary>
        public static float Square(float param)
        {
            return param * param;
        }

        public static float SqrXZDistance(this Vector3 from, Vector3 to)
        {
            return Square(from.x - to.x) + Square(from.z - to.z);
        }

        public static float SqrDistance(this Vector3 from, Vector3 to)
        {
            return Square(from.x - to.x) + Square(from.y - to.y) + Square(from.z - to.z);
        }

        public static float XZAngle(this Vector3 from, Vector3 to)
        {
            float result = from.y - to.y;
            return result * result;
        }
        public static Vector3 XZForward(this Vector3 start, Vector3 end)
        {
            // The direction is flattened before it is normalized, so it has unit length on the
            // ground even when start and end are at different heights.
            Vector3 dir = (end - start).WithY(0).normalized;

            return dir.XZForward();
        }

        /// <summary>
        /// Builds an XZ forward vector by rotating Vector3.forward about the up axis by the
        /// unsigned angle to dir, first turned back by twice that angle when x is negative, so it
        /// ends on dir's side.
        /// </summary>
        public static Vector3 XZForward(this Vector3 dir)
        {
            // Example: dir (-1,0,0) is 90 degrees from forward. Forward is first turned by -180 to
            // (0,0,-1), then by +90 to (-1,0,0). For dir (1,0,0), forward goes straight to
            // (1,0,0).
            Vector3 forward = Vector3.forward;

            if (dir.x < 0)
            {
                forward = Quaternion.AngleAxis(-2 * Vector3.Angle(Vector3.forward, dir), Vector3.up) * Vector3.forward;
            }

            forward = Quaternion.AngleAxis(Vector3.Angle(Vector3.forward, dir), Vector3.up) * forward;
            return forward;
        }

        /// <summary>
        /// Squared lengths are compared, so no square root is taken. The offset is the full 3D one,
        /// so a height difference also counts. A target exactly on the radius is inside.
        /// </summary>
        public static bool PointInXZRound(Vector3 center, float radius, Vector3 target)
        {
            return (target - center).sqrMagnitude <= radius * radius;
        }

        /// <summary>
        /// First keeps only targets inside a 90 degree fan of radius length in front of startPt,
        /// then tests their sideways offset from the line through startPt along forward against
        /// half the width.
        /// </summary>
        public static bool PointInXZLineBox(Vector3 startPt, Vector3 lineDir, float width, float length, Vector3 target)
        {
            Vector3 forward = lineDir.XZForward();

            if (!PointInXZFan(startPt, forward, length, 90, target))
            {
                return false;
            }

            float halfWidth = width * 0.5f;

            // Cross(up, forward) is the sideways axis on the ground, and the dot product gives the
            // signed side offset. Example: forward (0,0,1) gives the axis (1,0,0); target
            // (0.5,0,3) from the origin with width 2 has offset 0.5 < 1, so it is inside. The
            // comparison is strict, so a target exactly on the edge is outside.
            return Mathf.Abs(Vector3.Dot(Vector3.Cross(Vector3.up, forward), target - startPt)) < halfWidth;
        }

        /// <summary>
        /// Performs the same fan filter and side-offset test as PointInXZLineBox with the same
        /// arguments.
        /// </summary>
        public static bool PointInRect(Vector3 startPt, Vector3 lineDir, float width, float length, Vector3 target)
        {
            Vector3 forward = lineDir.XZForward();

            if (!PointInXZFan(startPt, forward, length, 90, target))
            {
                return false;
            }

            float halfWidth = width * 0.5f;

            return Mathf.Abs(Vector3.Dot(Vector3.Cross(Vector3.up, forward), target - startPt)) < halfWidth;
        }

        /// <summary>
        /// Checks the radius first, then the angle to the flattened direction of the target. The
        /// angle test is strict: with fanAngle 90, a target at exactly 45 degrees is outside.
        /// forward is not flattened here, so callers pass a ground-plane vector such as the one
        /// XZForward returns.
        /// </summary>
        public static bool PointInXZFan(Vector3 center, Vector3 forward, float radius, float fanAngle, Vector3 target)
        {
            if (!PointInXZRound(center, radius, target))
            {
                return false;
            }

            Vector3 dir = (target - center).WithY(0).normalized;

            float halfAngle = fanAngle / 2;

            return Vector3.Angle(forward, dir) < halfAngle;
        }

        /// <summary>
        /// 相交
        /// </summary>
        public static bool OverlapWithLine(Line range, Circle target)
        {
            // ClosestPoint finds the point of the segment nearest the circle's centre. The circle
            // overlaps when that point lies within its radius, and touching counts.
            float distance = (ClosestPoint(range.Start, range.End, target.Center) - target.Center).magnitude;
            return distance <= target.Radius;
        }

        /// <summary>
        /// 这个点是否在技能范围内
        /// </summary>
        public static bool PointInLine(Line range, Vector2 point)
        {
            // Uses exact float equality, so a point counts only when its closest point on the
            // segment equals it exactly.
            float distance = (ClosestPoint(range.Start, range.End, point) - point).magnitude;
            return distance == 0;
        }

        /// <summary>
        /// Two circles overlap when their centres are no farther apart than the sum of their radii.
        /// Radii 1 and 2 with centres 3 apart just touch, and that counts.
        /// </summary>
        public static bool OverlapWithCircle(Circle range, Circle target)
        {
            float distance = (range.Center - target.Center).magnitude;
            return distance <= range.Radius + target.Radius;
        }
        
        public static bool PointInCircle(Circle range,Vector2 point)
        {
            float distance = (range.Center - point).magnitude;
        
            return distance <= range.Radius;
        }

        /// <summary>
        /// x is the radius; the squared offset is compared with x squared.
        /// </summary>
        public static bool PointInCircle(Vector2 point, Vector2 centerPoint, float x , float y=-1f)
        {
           return (point.x - centerPoint.x) * (point.x - centerPoint.x) + (point.y - centerPoint.y) * (point.y - centerPoint.y) <=
                  x*x;
        }
        /// <summary>
        /// 相交
        /// </summary>
        public static bool OverlapWithFan(Fan range, Circle target)
        {
            //相对于扇形中心，此圆的位置
            Vector2 rangeCenter = target.Center-range.Center;
            //判断此圆原点到扇形中心的距离是否小于扇形半径+圆半径
           
            if (rangeCenter.magnitude <= range.Radius + target.Radius)
            {
                //判断中心点是否在扇形包围区中
                if (Vector2.Angle(range.Forward, target.Center - range.Center) <= range.Angle / 2)
                {
                    return true;
                }
                else
                {
                    // The circle's centre lies outside the fan's angle: number is its distance from
                    // the nearer edge's line and ifoever how far along that edge it lies.
                    float beyondEdge = (Vector2.Angle(range.Forward, rangeCenter) - (range.Angle / 2)) * Mathf.PI / 180;
                    // Vector2.Angle is unsigned, so the same formula serves both edges. Example:
                    // fan radius 5, angle 60, forward (1,0). A circle centre 4 away at 40 degrees
                    // is 10 degrees past the edge, so number = 4 sin 10° ≈ 0.69 and ifoever = 4
                    // cos 10° ≈ 3.94.
                    float number = Mathf.Sin(beyondEdge) * rangeCenter.magnitude;
                    if (Mathf.Abs(number) > target.Radius)
                    {
                        return false;
                    }
                    else if (Mathf.Abs(number) <= target.Radius)
                    {
                        float ifoever = rangeCenter.magnitude * Mathf.Cos(beyondEdge);
                        // Clamping ifoever to the edge's length gives the nearest point on the
                        // edge segment. The vector to that point is made of the gap along the edge
                        // and the side distance number. In the example the gap is 0 and the
                        // distance 0.69, so a circle of radius 1 overlaps.
                        if (new Vector2(Mathf.Clamp(ifoever, 0, range.Radius) - ifoever, number).magnitude <= target.Radius)
                        {
                            return true;
                        }else
                        {
                            return false;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 这个点是否在技能范围内
        /// </summary>
        public static bool PointInFan(Fan range, Vector2 point)
        {
            //相对于扇形中心，此圆的位置
            Vector2 rangeCenter = point - range.Center;
            //判断此点到扇形中心的距离是否小于扇形半径
            if (rangeCenter.magnitude <= range.Radius)
            {
                //判断中心点是否在扇形包围区中
                if (Vector2.Angle(range.Forward, point - range.Center) <= range.Angle / 2)
                {
                    // Both the radius bound and the angle bound are inclusive here, unlike the
                    // strict angle test in PointInXZFan.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 相交
        /// </summary>
        public static bool OverlapWithSquare(Square range, Circle target)
        {
            // The square is reduced to the segment from its Center to its End. The circle overlaps
            // when that segment comes within its radius.
            float distance = (ClosestPoint(range.Center, range.End, target.Center) - target.Center).magnitude;
            return distance <= target.Radius;
        }

        /// <summary>
        /// 这个点是否在技能范围内
        /// </summary>
        public static bool PointInSquare(Square range, Vector2 point)
        {
            // Forward must compare equal to exactly right or left for the first two cases; any
            // other direction takes the box between PivotSide and End.
            if (range.Forward == Vector2.right)
            {
                if (range.PivotSide.y <= point.y && range.PivotSide.x <= point.x && range.End.x >= point.x &&
                    range.End.y >= point.y)
                {
                    return true;
                }
            }
            else if (range.Forward == -1 * Vector2.right)
            {
                if (range.End.y <= point.y && range.End.x <= point.x && range.PivotSide.x >= point.x &&
                    range.PivotSide.y >= point.y)
                {
                    return true;
                }
            }
            else
            {
                // For any other forward, the test uses the axis-aligned box spanned by PivotSide
                // and End, in whichever order their coordinates fall.
                if (Mathf.Min(range.PivotSide.y, range.End.y) <= point.y && Mathf.Min(range.PivotSide.x, range.End.x) <= point.x &&
                    Mathf.Max(range.PivotSide.x, range.End.x) >= point.x && Mathf.Max(range.PivotSide.y, range.End.y) >= point.y)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 计算顺时针角度
        /// </summary>
        public static Vector2 RotateVector2(this Vector2 soure, float angle)
        {
            // Converts degrees to radians and applies the rotation formula. Rotating by 90 turns
            // (1,0) into (0,1), and (0,1) into (-1,0).
            float x = soure.x * Mathf.Cos(angle * Mathf.PI / 180) - soure.y * Mathf.Sin(angle *Mathf.PI / 180);
            float y = soure.x * Mathf.Sin(angle * Mathf.PI / 180) + soure.y * Mathf.Cos(angle * Mathf.PI / 180);
            var vector = new Vector2(x, y);
            return vector;
        }
        
        /// <summary>
        /// 计算最近线段距离
        /// </summary>
        public static Vector2 ClosestPoint(Vector2 start, Vector2 end, Vector2 target )
        {
            // A zero-length segment normalizes to a zero vector, so number is 0 and start is
            // returned.
            Vector2 norDir = (end - start).normalized;
            Vector2 relativeTar = target - start;
            // number is the signed length of the target's projection onto the segment direction; a
            // negative value lies behind start, and start is returned. Example with start (0,0)
            // and end (4,0): target (2,3) gives (2,0), target (6,1) gives end, and target (-1,2)
            // gives start.
            float number = Vector2.Dot(norDir, relativeTar);
           
            if (number >= 0)
            {
                if ((relativeTar.magnitude * relativeTar.magnitude) - (number * number) >= 0f)
                {
                    Vector2 result = norDir * number;
                    float distance = (end - start).magnitude;
                    if (result.magnitude <= distance)
                    {
                        return start + result;
                    }

                    // Past the far end, end is the closest point.
                    return end;
                }
            }
            return start;
        }

        public static Vector2 WorldVector2(Vector2 origin, Vector2 foward, float offsetX, float offsetY)
        {
            // foward is a point, not a direction: the axis runs from origin toward it. offsetY
            // moves along the axis, and offsetX moves along the axis rotated by 90. Example:
            // origin (0,0), foward (0,2), offsetX 1 and offsetY 3 give axis (0,1), side (-1,0) and
            // the result (-1,3).
            Vector2 independentfoward = (foward - origin).normalized;
            Vector2 righting = independentfoward.RotateVector2(90);
            return origin + independentfoward * offsetY + righting * offsetX;
        }
        
        /// <summary>
        /// 随机概率布尔值 %truePercentage=true %(1-truePercentage)=false
        /// if (probabilityBoolean(80))
        /// {
        ///
        /// }
        /// </summary>
        /// <param name="truePercentage"></param>
        /// <returns></returns>
        public static bool ProbabilityBoolean(uint truePercentage = 50)
        {
            // SRandom.Range(0,100) yields 0 to 99, so truePercentage 80 is true for 80 of the 100
            // values. 0 is never true, and 100 or more is always true.
            return SRandom.Range(0, 100) < truePercentage;
        }
        
        /// <summary>
        /// 概率随机数
        /// int[] rate = 
        /// {10, 20, 30, 45, 60, 75, 85, 75, 60, 45, 30, 20, 10};
        /// 合成的结果在 7,8,9之间比较大
        /// 每次随机记一个数，放在哪个分区，就代表用哪个下标作为随机的区间结果
        /// </summary>
        /// <param name="rate"></param>
        /// <returns></returns>
        public static int ProbabilityRandomRumber(int[] rate)
        {
            // Builds running totals, then returns the first slot whose total is greater than a
            // roll in [0, total). Example: rate {10,20,30} gives areas {10,30,60}, and a roll of
            // 25 returns 1. A zero weight adds no room and is never picked. If every weight is 0,
            // the roll is 0 and the method returns 0.
            var areas = new int[rate.Length];
            int totalArea = 0;
            for (int i = 0; i < rate.Length; i++)
            {
                totalArea += rate[i];
                areas[i] = totalArea;
            }

            int random = SRandom.Range(0, totalArea);
            for (int i = 0; i < areas.Length; i++)
            {
                if (random < areas[i])
                {
                    return i;
                }
            }
            return 0;
        }

        public static int ProbabilityRandomRumber(CapList<int> rate)
        {
            // Makes the same cumulative pick as the array overload, over a CapList.
            var areas = new int[rate.Count];
            int totalArea = 0;
            for (int i = 0; i < rate.Count; i++)
            {
                totalArea += rate[i];
                areas[i] = totalArea;
            }

            int random = SRandom.Range(0, totalArea);
            for (int i = 0; i < areas.Length; i++)
            {
                if (random < areas[i])
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// 按照概率从多个不同items中随机选取count个index 结果不会重复
        /// </summary>
        public static int[] ProbabilityRandomListWithWeight(uint[] weights, int count)
        {
            // Picks count indexes one at a time. Before each later pick, the weights of the
            // indexes already chosen are set to 0 so the cumulative pick skips them. Each pick
            // works on a fresh int copy, so the caller's array is left unchanged.
            var rst = new int[count];
            int index = 0;
            while (index < count)
            {
                if (index == 0)
                {
                    rst[index] = (int) ProbabilityRandomRumber(Array.ConvertAll(weights, w => (int) w));
                }
                else
                {
                    var tempWeights = Array.ConvertAll(weights, w => (int) w);
                    for (int i = 0; i < index; i++)
                    {
                        tempWeights[rst[i]] = 0;
                    }

                    rst[index] = (int) ProbabilityRandomRumber(tempWeights);
                }

                index++;
            }

            return rst;
        }

        /// <summary>
        /// Takes 4 bytes from the system's cryptographic random generator and reads them as an
        /// Int32, so the seed can be any int, including a negative one.
        /// </summary>
        public static int GetRandomSeed()
        {
            var result = 0;
            var by = new byte[4];
            var rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
            rng.GetBytes(by);
            result = BitConverter.ToInt32(by, 0);
            return result;
        }

        /// <summary>
        /// 曲线
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="count">lerp的段数</param>
        /// <returns></returns>
        public static List<Vector3> GetBezier2Points(Vector3 start, Vector3 mid, Vector3 end, int count = 20)
        {
            // Raises the segment count to at least the rounded-up length of the control polygon,
            // about one point per unit. Example: start to mid 10 and mid to end 15, with the
            // default 20, give 25 points.
            var dis = (start - mid).magnitude + (end - mid).magnitude;
            count = Mathf.Max(count, Mathf.CeilToInt(dis));

            List<Vector3> pointList = new List<Vector3>();
            for (int i = 1; i <= count; i++)
            {
                // Two nested lerps at the same t give the quadratic Bezier point. t runs from 0 to
                // (count-1)/count, so the first point is start and the last lies just short of
                // end.
                var mp1 = Vector3.Lerp(start, mid, (i - 1f) / count);
                var mp2 = Vector3.Lerp(mid, end, (i - 1f) / count);
                var point = Vector3.Lerp(mp1, mp2, (i - 1f) / count);

                pointList.Add(point);
            }

            return pointList;
        }
    }
}
