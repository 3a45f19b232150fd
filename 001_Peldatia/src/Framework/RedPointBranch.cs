/*
 * Holds one connected group of red points, both in creation order and by id. AddPoint links each
 * new point to its parent and children, creating any missing children on the way.
 * RefreshAssignPoint forwards a value to one point's OnStateChange. RedPointMgr maps each id it
 * registers to the branch that holds it.
 */
using System.Collections.Generic;

namespace Peldatia.Framework
{
    internal class RedPointBranch
    {
        /// <summary>
        /// 红点列表
        /// </summary>
        private readonly List<RedPoint> _points;

        /// <summary>
        /// 根据ID查找红点
        /// </summary>
        private readonly Dictionary<string, RedPoint> _pointWithID;

        private List<RedPoint> Points => _points;
        
        private Dictionary<string, RedPoint> PointWithID => _pointWithID;

        private RedPointBranch()
        {
            _points = new List<RedPoint>();
            _pointWithID = new Dictionary<string, RedPoint>();
        }

        public static RedPointBranch Create()
        {
            var branch = new RedPointBranch();
            return branch;
        }

        /// <summary>
        /// 按照参数的url创建一个RedPoint添加在列表的最后一位
        /// </summary>
        /// <param name="pointID"></param>
        public RedPoint AddPoint(string pointID, string parentId = null,List<string> childIds=null)
        {
            // An id already in this branch returns the existing point unchanged, and the parent
            // and child arguments are ignored. RedPointMgr.Create relies on this when it is later
            // called for a child that was first made through its parent's childIds.
            if (PointWithID.ContainsKey(pointID))
            {
                return PointWithID[pointID];
            }
            // The new point's Index is the list count before it is added. A parentId not found in
            // this branch leaves the point without a parent.
            var tmpPoint = RedPoint.Alloc(this, pointID,Points.Count, FindPoint(parentId), null);
            tmpPoint.ParentPoint?.ChildPoint.Add(tmpPoint);
            
            if (childIds != null)
            {
                var childPoints = new List<RedPoint>(childIds.Count);
                for (var i = 0; i < childIds.Count; i++)
                {
                    var child = FindPoint(childIds[i]);
                    if (child == null)
                    {
                        // This point is registered only at the end of AddPoint, so inside this
                        // recursive call parentId is not found yet. The next line sets the link
                        // instead.
                        child = AddPoint(childIds[i],pointID);
                    }
                    child.ParentPoint = tmpPoint;
                    childPoints.Add(child);
                }
                tmpPoint.ChildPoint = childPoints;
            }

            tmpPoint.ResetStatus();
            
            Points.Add(tmpPoint);
            
            PointWithID.Add(pointID, tmpPoint);

            return tmpPoint;
        }

        internal void RemovePoint(string pointID)
        {
            for (var i = 0; i < Points.Count; i++)
            {
                if (Points[i].ID == pointID)
                {
                    Points.RemoveAt(i);
                    break;
                }
            }

            if (PointWithID.ContainsKey(pointID))
            {
                PointWithID.Remove(pointID);
            }
        }

        /// <summary>
        /// An id not in this branch is ignored.
        /// </summary>
        public void RefreshAssignPoint(string pointID, System.Tuple<int, int> matcherIndexs, long currentMatchValue)
        {
            RedPoint point = null;
            if (PointWithID.ContainsKey(pointID))
            {
                point = PointWithID[pointID];
                point.OnStateChange(currentMatchValue, matcherIndexs);
            }
        }

        public RedPoint GetPoint(string pointID)
        {
            return PointWithID.ContainsKey(pointID) ? PointWithID[pointID] : null;
        }
        
        private RedPoint FindPoint(string tmpId)
        {
            if (tmpId != null && PointWithID.ContainsKey(tmpId))
            {
                return PointWithID[tmpId];
            }
            
            return null;
        }

    }
}
