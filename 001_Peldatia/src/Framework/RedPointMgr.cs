/*
 * Manages red points and the UI images that show them. Create builds points into branches,
 * SetMatchers gives a point its rules, Bind links a point id to an Image, and RegisterObserver
 * records callbacks with the ids they watch. AddRedpointEventData queues event packs and starts a
 * worker task if none is marked as running. The task applies each pack's values to matchers while
 * holding a lock on PointInBranch, then queues a closure through ThreadList.Queue. That closure
 * re-checks the points, sets the visibility of every bound image, and calls observers with the
 * statuses of the points touched. Create, SetMatchers, GetPointStatusByID and ResetSingle lock on
 * the same object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using Peldatia.FirmWare;
using UnityEngine.UI;
using JetBrains.Annotations;

namespace Peldatia.Framework
{
    public class RedPointMgr
    {
        private static readonly Func<int> _onRedpointRefreshing = OnRedpointRefreshing;
        
        /// <summary>
        /// Holds the task action handed to the worker. StartWork clears the list and adds the one
        /// action each time, so each hand-over passes exactly one entry.
        /// </summary>
        private static readonly List<Action<Action<int>>> _onRedpointRefreshingTask =
            new List<Action<Action<int>>>(1);

        /// <summary>
        /// Runs one refresh pass, marks the manager idle through OnRedpointRefreshFinish, then
        /// passes the error code to the worker's callback if there is one.
        /// </summary>
        private static readonly Action<Action<int>> _onRedpointRefreshingTaskAction = callback =>
        {
            var errorCode = _onRedpointRefreshing();
            _onRepointRefreshFinish(errorCode);
            callback?.Invoke(errorCode);
        };
        
        private static readonly Action<int> _onRepointRefreshFinish = OnRedpointRefreshFinish;
        
        /// <summary>
        /// Keyed by the hash code of each entry's key delegate; UnRegisterObserver removes an
        /// observer's entry by that hash.
        /// </summary>
        private static readonly Map<int, Action<Dictionary<string, bool>>, Dictionary<string, bool>>
            _current2CallPerformers =
                new Map<int, Action<Dictionary<string, bool>>, Dictionary<string, bool>>(
                    item => item.Key.GetHashCode(), item => item.Value);
        
        private static readonly List<string> _waitRefreshPoints = new List<string>();
        
        private static readonly IWorkerThread _workerThread = WorkerThreadWrapper.Creat();

        private static readonly Dictionary<string, RedPointBranch> _pointInBranch =
            new Dictionary<string, RedPointBranch>();
        
        private static readonly Dictionary<string, Image> _pointWithImages = new Dictionary<string, Image>();
        
        /// <summary>
        /// Each pack is a string plus a list of (targets, value) pairs. Each target is (point ids,
        /// matcher index, second matcher index).
        /// </summary>
        private static readonly ConcurrentQueue<Tuple<string, List<Tuple<List<Tuple<List<string>, int, int>>, long>>>> _eventQueue =
            new ConcurrentQueue<Tuple<string, List<Tuple<List<Tuple<List<string>, int, int>>, long>>>>();

        private static readonly Dictionary<Action<Dictionary<string, bool>>, Performer> _observersHashCodes = new Dictionary<Action<Dictionary<string, bool>>, Performer>();
        
        /// <summary>
        /// Holds the ids whose status may have changed. The queued closure gathers them and clears
        /// the set once observers have been told.
        /// </summary>
        private static readonly HashSet<string> _pendingRefreshPoints = new HashSet<string>();
        
        /// <summary>
        /// True from StartWork until the task's finish callback, so AddRedpointEventData does not
        /// start a second task in the meantime.
        /// </summary>
        private static bool _working;

        private static IWorkerThread WorkerThread => _workerThread;

        /// <summary>
        /// 所有红点
        /// </summary>
        private static Dictionary<string, RedPointBranch> PointInBranch => _pointInBranch;

        /// <summary>
        /// 红点所在的UIImage
        /// </summary>
        private static Dictionary<string, Image> PointWithImages => _pointWithImages;

        /// <summary>
        /// 红点事件数据迭代队列
        /// </summary>
        private static ConcurrentQueue<Tuple<string, List<Tuple<List<Tuple<List<string>, int, int>>, long>>>> EventQueue => _eventQueue;

        private static Dictionary<Action<Dictionary<string, bool>>, Performer> ObserversHashCodes => _observersHashCodes;

        /// <summary>
        /// 待刷新红点(用于存储有变化还没有被刷新的红点)
        /// </summary>
        internal static HashSet<string> WaitRefreshPoints => _pendingRefreshPoints;

        /// <summary>
        /// 用于判断 当前红点协程是否正在运行
        /// </summary>
        private static bool Working
        {
            get { return _working; }
            set { _working = value; }
        }

        /// <summary>
        /// 创建一个红点
        /// 数据的结构
        /// 0 [atfoodId] = --item.id
        /// 1 [id1] = --挂载10035的子集
        /// 2 [id2] = --挂载300和5的交集
        /// 3 [5] = --这里的科技ID
        /// 4 [id3] = --挂载300和10的子集
        /// 5 [10] = --这里的科技ID
        /// 6 [300] = --这里的科技ID
        /// </summary>
        /// <remarks>
        /// RedPoint.Create("atfood",childIds:new List&lt;string&gt;(3){"id1","id2","id4"})
        /// RedPoint.Create("id1",parentId:"atfood")
        /// RedPoint.Create("id2",parentId:"atfood",childIds:new List&lt;string&gt;(2){"5","id3"})
        /// RedPoint.Create("5",parentId:"id2")
        /// RedPoint.Create("id3",parentId:"id2")
        /// RedPoint.Create("10",parentId:"id3")
        /// RedPoint.Create("300",parentId:"id3")
        /// RedPoint.Create("310",parentId:"id4")
        /// </remarks>
        /// <param name="pointID">唯一标记</param>
        /// <param name="parentId">父亲唯一标记</param>
        /// <param name="childIds">子集唯一标记的组合</param>
        ///
        public static void Create([NotNull] string pointID, string parentId = null, List<string> childIds = null)
        {
            lock (PointInBranch)
            {
                // A duplicate id only logs and returns; the existing point keeps its parent and
                // children.
                if (PointInBranch.ContainsKey(pointID))
                {
                    LogProxy.Log("这个红点已存在", pointID);
                    return;
                }

                // A child joins its parent's branch so it links to the parent.
                var branch = parentId != null && PointInBranch.ContainsKey(parentId) ? PointInBranch[parentId] : RedPointBranch.Create();
            
                // A child first created through its parent's childIds already lives in this
                // branch. AddPoint returns it as it is, and this call only registers its id here.
                var tmpPoint = branch.AddPoint(pointID, parentId, childIds);
            
                // Each id maps to its branch, so several ids can share one branch object.
                PointInBranch.Add(pointID, branch);

                // An image bound before the point existed is shown or hidden now, based on the new
                // point's state.
                if (PointWithImages.ContainsKey(pointID))
                {
                    PointWithImages[pointID].gameObject.SetActive(tmpPoint.GetCurStatus());
                }
            }
        }

        /// <summary>
        /// 激活红点 绑定红点的物体 
        /// </summary>
        /// <param name="pointID"></param>
        /// <param name="pointImage"></param>
        public static void Bind([NotNull] string pointID, [NotNull] Image pointImage)
        {
            // Binding the same image again does nothing. A different image replaces the old
            // binding, and the old image is left as it is.
            if (PointWithImages.ContainsKey(pointID))
            {
                if(PointWithImages[pointID]==pointImage)
                    return;
                CancelBind(pointID);
            }

            PointWithImages.Add(pointID, pointImage);

            // The image is set at once only when the point exists; otherwise Create sets it when
            // the point is made.
            if (PointInBranch.ContainsKey(pointID))
            {
                pointImage.gameObject.SetActive(GetPointStatusByID(pointID));
            }
        }

        /// <summary>
        /// 使红点失效，不隐藏2d红点图片，3d红点需手动保存
        /// 因为可能反复调用使得红点失效，图片不能隐藏
        /// </summary>
        /// <param name="pointID"></param>
        public static void CancelBind([NotNull] string pointID)
        {
            if (PointWithImages.ContainsKey(pointID))
            {
                PointWithImages.Remove(pointID);
            }
        }

        /// <summary>
        /// 为某个ID的红点应用匹配规则
        /// </summary>
        /// <param name="pointID"></param>
        /// <param name="matchers"></param>
        public static void SetMatchers([NotNull] string pointID, [NotNull] List<Matcher> matchers)
        {
            lock (PointInBranch)
            {
                // Matchers can only be set on a point registered through Create; an unknown id
                // logs an error.
                if (!PointInBranch.ContainsKey(pointID))
                {
                    LogProxy.LogError("红点不存在", pointID);
                    return;
                }

                // The point keeps the caller's list by reference, so later changes the caller
                // makes to that list are seen by the point.
                var redPoint = PointInBranch[pointID].GetPoint(pointID);
                redPoint.SetMatchers(matchers);
            }
        }

        public static bool RedPointIsExist([NotNull] string redpointID)
        {
            var branch = default(RedPointBranch);
            // True for any id registered through Create, whether or not it has matchers or an
            // image.
            var ret = PointInBranch.TryGetValue(redpointID, out branch);
            return ret;
        }

        public static bool RedPointIsBind([NotNull] string redpointID)
        {
            return PointWithImages.ContainsKey(redpointID);
        }

        /// <summary>
        /// 获取红点当前状态
        /// </summary>
        /// <param name="pointIdList"></param>
        /// <returns>
        /// 返回一个字典，表示 key 是红点ID item 是红点状态
        /// </returns>
        public static Dictionary<string, bool> GetPointStatusByID([NotNull] List<string> pointIdList)
        {
            var pointStatus = new Dictionary<string, bool>();
            if (pointIdList == null) // 当监听列表为列表时返回空字典
                return pointStatus;
            lock (PointInBranch)
            {
                // An id that is not registered, or not found in its branch, is reported as false
                // rather than left out, so each requested id gets an entry.
                for (int i = 0; i < pointIdList.Count; i++)
                {
                    string redpointId = pointIdList[i];
                    var branch = default(RedPointBranch);
                    var ret = PointInBranch.TryGetValue(redpointId, out branch);
                    if (ret)
                    {
                        var point = branch.GetPoint(redpointId);
                        var redpointStatus = point != null;
                        redpointStatus = redpointStatus && (point.GetCurStatus());
                        pointStatus.Add(redpointId, redpointStatus);
                    }
                    else
                    {
                        pointStatus.Add(redpointId, false);
                    }                
                }
            }
            return pointStatus;
        }
        //获取单个红点状态
        public static bool GetPointStatusByID([NotNull] string pointId)
        {
            var pointIdList = new List<string>();
            pointIdList.Add(pointId);
            // The single id is always present in the result, because unknown ids map to false.
            var result=GetPointStatusByID(pointIdList);
            return result[pointId];
        }

        /// <summary>
        /// 清除当前红点状态,主要用于处理异步执行的逻辑，
        /// 当收到服务器通知，已经通知客户端红点变色，
        /// 然而点击显示和点击让红点消失的操作可能相隔几帧的时间，
        /// 这里进来当前"外部已经在进行"清除红点的操作，因此需要重置红点状态，
        /// 这里相当于清空当前红点的状态历史记录
        /// </summary>
        /// <param name="pointID"></param>
        public static void ResetSingle([NotNull] string pointID)
        {
            lock (PointInBranch)
            {
                var branch = default(RedPointBranch);
                // Only ids registered through Create are reset, and the point is then found by
                // searching the branches. Observers and images are not told about the reset here.
                if (PointInBranch.TryGetValue(pointID, out branch))
                {
                    var redPoint = GetPoint(pointID);
                    redPoint.ResetStatus();
                }
            }
        }

        /// <summary>
        /// 注册一个红点使用观察器
        /// </summary>
        /// <remarks>
        /// RedPointMgr.RegisterObserver((list)=>{
        ///     LogProxy.LogWarning("检测到红点消息已传入",list);
        /// },redpointIdList);
        /// </remarks>
        /// <param name="performer"></param>
        /// <param name="redpointIds"></param>
        public static void RegisterObserver([NotNull] Action<Dictionary<string, bool>> performer,
            [NotNull] List<string> redpointIds)
        {
            // Observers are keyed by delegate, so only the same method on the same target counts as
            // one already registered.
            if (ObserversHashCodes.ContainsKey(performer))
            {
                return;
            }

            // A null id list becomes an empty one, so such an observer is never called.
            ObserversHashCodes.Add(performer,
                new Performer {Caller = performer, KeepRedpointIds = redpointIds ?? new List<string>()});
        }
        
        /// <summary>
        /// 解除一个红点使用观察器
        /// </summary>
        /// <remarks>
        /// RedPointMgr.UnRegisterObserver((list)=>{
        ///     LogProxy.LogError("检测到红点消息已传入",list);
        /// });
        /// </remarks>
        /// <param name="performer"></param>
        public static void UnRegisterObserver([NotNull] Action<Dictionary<string, bool>> performer)
        {
            if (!ObserversHashCodes.ContainsKey(performer))
            {
                return;
            }

            // This is the same hash that the key selector of _current2CallPerformers computes for
            // this delegate.
            var performerHash = performer.GetHashCode();

            bool isCallPerformer = _current2CallPerformers.ContainsKey(performerHash);
            if (isCallPerformer)
            {
                _current2CallPerformers.TryRemove(performerHash, out _);
            }

            ObserversHashCodes.Remove(performer);
        }

        /// <summary>
        /// 刷新redpoint数据
        /// </summary>
        public static void AddRedpointEventData(
            Tuple<string, List<Tuple<List<Tuple<List<string>, int, int>>, long>>> eventData)
        {
            // Packs can be queued at any time; a new worker task starts only when none is marked
            // as working.
            EventQueue.Enqueue(eventData);
            if (!Working)
            {
                StartWork();
            }
        }
        
        /// <summary>
        /// Searches the branch values in turn, and the first match wins. A branch shared by several
        /// ids is searched once for each id that maps to it.
        /// </summary>
        private static RedPoint GetPoint(string pointID)
        {
            foreach (var branch in PointInBranch.Values)
            {
                var redPoint = branch.GetPoint(pointID);
                if (redPoint != null)
                {
                    return redPoint;
                }
            }

            return null;
        }


        #region 刷新

        private static void StartWork()
        {
            // Set before the task is handed over, so a call that arrives in the meantime does not
            // start another one.
            Working = true;
            _onRedpointRefreshingTask.Clear();
            _onRedpointRefreshingTask.Add(_onRedpointRefreshingTaskAction);
            WorkerThread.AddTask(_onRedpointRefreshingTask);
        }

        private static int OnRedpointRefreshing()
        {
            // Drains every pack in the queue. Each pack gets its own pointRefreshList and its own
            // closure, queued below.
            while (EventQueue.TryDequeue(out var dataPack))
            {
                var pointRefreshList=new List<Tuple<string, long>>();
                var eventData = dataPack.Item2;
                // The main thread creates, sets and reads points too, so both sides hold this lock
                // while they work on points.
                lock (PointInBranch)
                {
                    foreach (var item3 in eventData)
                    {
                        var currentMatchValue = item3.Item2;
                        var list2 = item3.Item1;
                        foreach (var item2 in list2)
                        {
                            var pointList = item2.Item1;
                            var index0 = item2.Item2;
                            var index1 = item2.Item3;
                            var fisrtPointID = pointList[0];
                        
                            // Ids that have not been created yet are skipped.
                            if (!PointInBranch.TryGetValue(fisrtPointID, out var tmpBranch))
                                continue;
                            // The first id of each target is matched with its first index alone,
                            // so (i, -1) makes RedPoint.OnStateChange use matcher i.
                            tmpBranch.RefreshAssignPoint(fisrtPointID, new Tuple<int, int>(index0, -1), currentMatchValue);
                        
                            if (pointList.Count > 1)
                            {
                                var tmpID = pointList[1];
                                // A second id is matched with both indexes, which OnStateChange
                                // maps to matcher i + 2, or to 2 + j when i is -1. Example: ids
                                // {a, b} with indexes 0 and 1 make a use matcher 0 and b use
                                // matcher 2.
                                tmpBranch.RefreshAssignPoint(tmpID, new Tuple<int, int>(index0, index1), currentMatchValue);
                            }

                            // Each first id joins the list at most once per pack, and only when it
                            // has a matcher at index0 whose Status is not true. The closure
                            // re-checks those points.
                            if (pointRefreshList.All(item => item.Item1 != fisrtPointID))
                            {
                                if (tmpBranch.GetPoint(fisrtPointID).Matchers != null &&
                                    tmpBranch.GetPoint(fisrtPointID).Matchers.Count > index0 &&
                                    tmpBranch.GetPoint(fisrtPointID).Matchers[index0].Status != true)
                                {
                                    pointRefreshList.Add(new Tuple<string, long>(fisrtPointID, currentMatchValue));
                                }
                            }
                        }
                    }
                }

                // The closure captures this pack's list and runs later, outside this loop. It
                // takes the PointInBranch lock again before touching points.
                ThreadList.Queue(() =>
                {
                    lock (PointInBranch)
                    {
                        foreach (var item in pointRefreshList)
                        {
                            var childList = new List<string>();
                            var findPoint = GetPoint(item.Item1);
                            if(findPoint == null)
                                continue;
                            // Re-evaluates the point with the matcher at its own Index, using the
                            // value saved for it, but only when that matcher exists and its Status
                            // is not true.
                            if (findPoint.Matchers.Count > findPoint.Index && findPoint.Matchers[findPoint.Index].Status != true)
                            {
                                findPoint.OnStateChange(item.Item2,
                                    new Tuple<int, int>(findPoint.Index, -1));
                            }
                        
                            // Marks the point and its direct children for refresh; deeper
                            // descendants are not marked.
                            childList.Add(findPoint.ID);
                            for (int i = 0; i < findPoint.ChildPoint.Count; i++)
                            {
                                childList.Add(findPoint.ChildPoint[i].ID);
                            }
                        
                            // 数值变了，尝试刷新红点
                            WaitRefreshPoints.UnionWith(childList);
                        
                            if (WaitRefreshPoints.Count == 0)
                            {
                                WaitRefreshPoints.Add(item.Item1);
                                for (int i = 0; i < findPoint.ChildPoint.Count; i++)
                                {
                                    WaitRefreshPoints.Add(findPoint.ChildPoint[i].ID);
                                }
                            }
                            else
                                WaitRefreshPoints.UnionWith(childList);
                        }
                    }
                    
                    // 刷新绑定的红点图片（父红点随子红点变化）
                    foreach (var item in PointWithImages)
                    {
                        // Sets every bound image, not only those of changed points. An id that is
                        // not registered reads as false, so its image is hidden.
                        item.Value.gameObject.SetActive(GetPointStatusByID(item.Key));
                    }

                    var _waitRefreshPointsList = WaitRefreshPoints.ToList();
                    // Looks up the status of all pending ids at once. Each id in the list gets an
                    // entry, so the lookups below always find one.
                    var dir = GetPointStatusByID(_waitRefreshPointsList);
                    var removeList = new Dictionary<Action<Dictionary<string, bool>>, Performer>();
                    // Iterates over a copy, so a callback can register or unregister observers
                    // without breaking this loop.
                    foreach (var item in ObserversHashCodes.ToList())
                    {
                        if (item.Value.Caller == null)
                        {
                            removeList.Add(item.Key, item.Value);
                            continue;
                        }

                        var newPointStatus = new Dictionary<string, bool>();
                        foreach (var redpointId in item.Value.KeepRedpointIds)
                        {
                            // An observer sees only the ids it watches that changed in this pass,
                            // and is skipped when none did.
                            if (_waitRefreshPointsList.Contains(redpointId))
                            {
                                newPointStatus.Add(redpointId, dir[redpointId]);
                            }
                        }

                        if (newPointStatus.Count == 0)
                        {
                            continue;
                        }

                        item.Value.Caller(newPointStatus);
                    }

                    // Entries with a null Caller are removed after the loop, not during it.
                    foreach (var item in removeList)
                    {
                        ObserversHashCodes.Remove(item.Key);
                    }
                    // Cleared after each pass, so the next pass starts from an empty set.
                    WaitRefreshPoints.Clear();
                });
            }

            // Always reports 0 to the finish callback.
            return 0;
        }

        private static void OnRedpointRefreshFinish(int errorCode)
        {
            // Clearing the flag lets the next AddRedpointEventData call start a new task.
            Working = false;
        }

        #endregion
    }
}
