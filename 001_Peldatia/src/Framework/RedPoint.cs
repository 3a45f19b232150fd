/*
 * A node in a tree of red points. Each point holds its own match rules, a MatchResult, and links
 * to its parent and children. OnStateChange evaluates one matcher, and Refresh pushes the change
 * upward so a parent stays lit while any child is. Instances come only from Alloc, which reuses
 * one from the static cache list when the list has any. RedPointBranch keeps the points by id.
 */
using System.Collections.Generic;

namespace Peldatia.Framework
{
    
    internal class RedPoint
    {
        /// <summary>
        /// 红点唯一id
        /// </summary>
        private string _id;

        /// <summary>
        /// 位于的层级
        /// </summary>
        private int _index;

        private RedPointBranch _inPath;
        private List<Matcher> _matchers;
        private RedPoint _parentPoint;
        private List<RedPoint> _childPoint;
        private bool _matchResult;
        private bool _status;
        private int _referencesCount;
        private static readonly List<RedPoint> _cachePool;

        public string ID
        {
            get { return _id; }
            private set { _id = value; }
        }

        public int Index
        {
            get { return _index; }
            private set { _index = value; }
        }

        public RedPointBranch InPath
        {
            get { return _inPath; }
            private set { _inPath = value; }
        }

        public List<Matcher> Matchers
        {
            get { return _matchers; }
            private set { _matchers = value; }
        }

        public RedPoint ParentPoint
        {
            get { return _parentPoint; }
            set { _parentPoint = value; }
        }

        public List<RedPoint> ChildPoint
        {
            get { return _childPoint; }
            set { _childPoint = value; }
        }

        public bool MatchResult
        {
            get { return _matchResult; }
            set { _matchResult = value; }
        }

        public bool Status
        {
            get { return _status; }
            private set { _status = value; }
        }

        public int ReferencesCount
        {
            set { _referencesCount = value; }
            get { return _referencesCount; }
        }

        public void SetMatchers(List<Matcher> matchers)
        {
            Matchers = matchers;
        }

        public void ChangeIndex(int index)
        {
            Index = index;
        }

        public void OnStateChange(long value, System.Tuple<int, int> matherIndex)
        {
            var curIndex = 0;
            // The index pair picks the matcher: (i, -1) uses i, (-1, j) uses 2 + j, and two set
            // indexes use i + 2. Examples: (1,-1) uses 1, (-1,0) uses 2, and (0,3) uses 2.
            // Matchers must be set and long enough for the chosen index.
            if (matherIndex.Item1 != -1 && matherIndex.Item2 == -1)
            {
                curIndex = matherIndex.Item1;
            }
            else if (matherIndex.Item1 == -1 && matherIndex.Item2 != -1)
            {
                curIndex = 2 + matherIndex.Item2;
            }
            else
            {
                curIndex = matherIndex.Item1 + 2;
            }

            // The matcher's result becomes this point's MatchResult before Refresh compares it
            // with the parent.
            MatchResult = Matchers[curIndex].IsMatch(value, curIndex);
            
            Refresh();
        }

        /// <summary>
        /// When this point's state differs from the parent's MatchResult, the parent is lit while
        /// any of its children is, and passes the change on up.
        /// </summary>
        private void Refresh()
        {
            var curResult = GetCurStatus();
           
            // Example: a child turns lit under an unlit parent whose other children are unlit. The
            // parent becomes lit, then checks its own parent. A parent whose state already matches
            // ends the walk, so unchanged levels above it are not visited.
            if (ParentPoint != null && ParentPoint.MatchResult != curResult)
            {
                ParentPoint.MatchResult = ParentPoint.ChildPoint.Exists(child => child.GetCurStatus());
                ParentPoint.Refresh();
            }
        }

        /// <summary>
        /// A true Status wins; otherwise MatchResult decides.
        /// </summary>
        public bool GetCurStatus()
        {
            if (Status)
            {
                return true;
            }

            return MatchResult;
        }

        /// <summary>
        /// Clears both flags and every matcher's recorded results; a point without matchers only
        /// clears its flags. Parents are not refreshed here.
        /// </summary>
        public void ResetStatus()
        {
            MatchResult = false;
            Status = false;
            if (Matchers == null)
            {
                return;
            }
            for (int i = 0; i < Matchers.Count; i++)
            {
                Matchers[i].ClearStatus();
            }
        }
        
        private void Free()
        {
            LogProxy.LogError("待定");
        }

        private static List<RedPoint> CachePool => _cachePool;

        /// <summary>
        /// Takes the first cached instance when the cache list has one, and otherwise constructs a
        /// new one. It then overwrites the id, branch, links and index. A null childPoint becomes a
        /// new empty list, so ChildPoint is not null after Alloc.
        /// </summary>
        public static RedPoint Alloc(RedPointBranch path, string pointID,int index, RedPoint parentPoint, List<RedPoint> childPoint)
        {
            RedPoint point;
            if (CachePool.Count == 0)
            {
                point = new RedPoint();
            }
            else
            {
                point = CachePool[0];
                CachePool.RemoveAt(0);
            }

            point.ID = pointID;
            point.InPath = path;
            point.ParentPoint = parentPoint;
            point.ChildPoint = childPoint ?? new List<RedPoint>();
            point.Index = index;
            
            return point;
        }

        private RedPoint()
        {
        }

        static RedPoint()
        {
            _cachePool = new List<RedPoint>();
        }
    }
}
