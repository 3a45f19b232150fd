/*
 * Places queue members along a Bezier path that is computed once when the object is bound.
 * GetPosition turns a slot index and a spacing into a point that distance along the path's
 * polyline. Random small gaps and sideways offsets are added, while index 0 always gets the exact
 * start point.
 */
using SWS;
using UnityEngine;

namespace Peldatia.Game
{
    public class EntityLineQueue : EntityQueue
    {
        private BezierPathManager _pathManager;
        private Vector3[] _pathPoints;

        public override void BindObject(GameObject go)
        {
            base.BindObject(go);
            _pathManager = go.GetComponent<BezierPathManager>();
            _pathManager.CalculatePath();
            _pathPoints = _pathManager.GetPathPoints();
        }

        public override void OnFree()
        {
            _pathManager = null;
            _pathPoints = null;
            base.OnFree();
        }

        public override Vector3 GetPosition(int index, float dis)
        {
            if (index == 0)
            {
                return _pathPoints[0];
            }
            // One call in four adds 0.3 to 0.5 of extra distance. Example: index 3 with dis 0.8
            // gives 2.4, or up to 2.9 with the extra.
            var extraDistance = Random.Range(0, 4) == 0 ? Random.Range(0.3f, 0.5f) : 0;
            var length = index * dis + extraDistance;
            // A negative result, from negative spacing, is clamped to the start of the path.
            if (length < 0)
            {
                length = 0;
            }
            float totalLength = 0;
            for (int i = 0; i < _pathPoints.Length - 1; i++)
            {
                var segmentLength = Vector3.Distance(_pathPoints[i], _pathPoints[i + 1]);
                if (totalLength + segmentLength > length)
                {
                    var dir = (_pathPoints[i + 1] - _pathPoints[i]).normalized;
                    var deviation = Vector3.zero;
                    if (Random.Range(0, 3) == 0)
                    {
                        // One call in three offsets the point to the left or right, along the
                        // segment direction turned in the horizontal plane with y kept, scaled by
                        // 0.2 to 0.4.
                        deviation = Random.Range(0, 2) == 0 ? new Vector3(-dir.z, dir.y, dir.x) : new Vector3(dir.z, dir.y, -dir.x);
                    }
                    return _pathPoints[i] + (length - totalLength) * dir + deviation * Random.Range(0.2f, 0.4f);
                }
                totalLength += segmentLength;
            }

            // Any distance past the end of the path lands on the last point.
            return _pathPoints[_pathPoints.Length - 1];
        }
    }
}
