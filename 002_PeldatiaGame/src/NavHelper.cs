/*
 * Keeps one A* Pathfinding graph per region. Init empties the startup graph list, and
 * LoadRegionNavigation asynchronously loads a region's serialized graph and adds it to the active
 * graphs. ClearNavigationData removes that graph again. The static _regionGraphMap must stay in
 * step with AstarPath.active.data.graphs, because removal looks up the graph object recorded at
 * load time.
 */
using Peldatia.Base;
using Peldatia.FirmWare;
using Peldatia.Framework.Common;
using Pathfinding;
using System.Collections.Generic;
using UnityEngine;


namespace Peldatia.Game
{
    public class NavHelper
    {
        private static Dictionary<uint, NavGraph> _regionGraphMap = new Dictionary<uint, NavGraph>();
        public static void Init()
        {
            // Removes only graphs[0] and then replaces the array with an empty one, so at least
            // one graph must exist at startup or the index throws.
            AstarPath.active.data.RemoveGraph(AstarPath.active.data.graphs[0]);
            AstarPath.active.data.graphs = new NavGraph[0];
        }


        public static void ClearNavigationData(uint regionId)
        {
            if (_regionGraphMap.TryGetValue(regionId, out NavGraph graph))
            {
                _regionGraphMap.Remove(regionId);
                // The array is copied into a list so the graph can be dropped and a new array
                // assigned.
                List<NavGraph> list = new List<NavGraph>(AstarPath.active.data.graphs);
                int index = list.IndexOf(graph);

                list.RemoveAt(index);
                AstarPath.active.data.RemoveGraph(graph);
                AstarPath.active.data.graphs = list.ToArray();

            }else
            {
                ULogger.Error(ULogModule.None, "清除寻路网格出错！区域id：{0}", regionId);
            }
        }

        public static void LoadRegionNavigation(uint regionId, System.Action callback = null)
        {
            LoaderMgr.LoadAsync(string.Format("Other/NavGraph/graph_{0}.bytes", regionId), LoadingSetting.Instance.GetLoadDatas, LoaderMgr.Channel.Data, LoaderMgr.Priority.HIGHT_PRIORITY, false, (int code, Object assetsObject)=> {
                if (code != 0)
                {
                    ULogger.Error(ULogModule.None, "Load Nav data failure!");
                    return;
                }

                byte[] bytes = (assetsObject as TextAsset).bytes;
                AstarPath.active.data.DeserializeGraphsAdditive(bytes);
                // The region's graph is taken to be the last one appended by the additive
                // deserialize. Dictionary.Add throws if the same regionId is loaded twice without
                // clearing it first.
                _regionGraphMap.Add(regionId, AstarPath.active.data.graphs[AstarPath.active.data.graphs.Length - 1]);
                callback?.Invoke();
            }, typeof(TextAsset));
        }

        public static Vector3 FindNearestNavPos(Vector3 realPos)
        {
            // GetNearest searches every loaded graph and returns the closest point on a node, not
            // just a node centre.
            NNInfo nNInfo = AstarPath.active.GetNearest(realPos);

            return nNInfo.position;
        }
    }


}
