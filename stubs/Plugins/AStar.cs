// Stands in for the A* Pathfinding Project (namespace Pathfinding): the scene's AstarPath with its
// graph list, the AILerp path follower and the path modifiers. No graph is built from the cached
// bytes, so the nearest navigable point is the point itself and a path runs straight from the
// agent to its destination, walked at the agent's speed.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>A graph loaded into AstarData; the stand-in keeps no nodes.</summary>
    public class NavGraph { }

    /// <summary>A computed path; only cleared (SetPath(null)) by the project.</summary>
    public class Path { }

    public struct NNInfo
    {
        public Vector3 position;
        public NNInfo(Vector3 position) { this.position = position; }
    }

    public class AstarData
    {
        public NavGraph[] graphs = new NavGraph[0];
        public TextAsset file_cachedStartup;

        /// <summary>Loads the graph cached in file_cachedStartup as the only graph.</summary>
        public void LoadFromCache()
        {
            graphs = file_cachedStartup != null ? new[] { new NavGraph() } : new NavGraph[0];
        }

        /// <summary>Adds the graph serialized in bytes at the end of graphs.</summary>
        public void DeserializeGraphsAdditive(byte[] bytes)
        {
            graphs = new List<NavGraph>(graphs) { new NavGraph() }.ToArray();
        }

        public bool RemoveGraph(NavGraph graph)
        {
            var list = new List<NavGraph>(graphs);
            bool removed = list.Remove(graph);
            graphs = list.ToArray();
            return removed;
        }
    }

    /// <summary>The scene's pathfinding core; `active` is the one that woke last.</summary>
    public class AstarPath : MonoBehaviour
    {
        public static AstarPath active;
        public AstarData data = new AstarData();

        void Awake() { active = this; }
        void OnDestroy() { if (active == this) active = null; }

        public void Scan() { }

        /// <summary>With no nodes to snap to, the nearest navigable point is the position itself.</summary>
        public NNInfo GetNearest(Vector3 position) => new NNInfo(position);
    }

    public class AutoRepathPolicy
    {
        public enum Mode { Never, EveryNSeconds, Dynamic }
        public Mode mode = Mode.Dynamic;
    }

    /// <summary>Follows its path at a constant speed; the path is the straight line to destination.</summary>
    public class AILerp : MonoBehaviour
    {
        public float speed = 3f;
        public bool canMove = true;
        public bool enableRotation = true;
        public AutoRepathPolicy autoRepath = new AutoRepathPolicy();
        public Vector3 destination = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

        bool hasPathEnd;
        Vector3 pathEnd;
        bool reachedEndOfPath;

        public bool hasPath => hasPathEnd;
        public bool pathPending => false;
        public bool reachedDestination => hasPathEnd && reachedEndOfPath && (pathEnd - destination).sqrMagnitude < 0.0025f;
        public float remainingDistance => hasPathEnd ? Vector3.Distance(transform.position, pathEnd) : float.PositiveInfinity;

        static bool Finite(Vector3 v) => !float.IsInfinity(v.x) && !float.IsNaN(v.x);

        public void SearchPath()
        {
            if (!Finite(destination)) return;
            pathEnd = destination;
            hasPathEnd = true;
            reachedEndOfPath = (transform.position - pathEnd).sqrMagnitude < 1e-6f;
        }

        public void SetPath(Path path)
        {
            if (path == null) { hasPathEnd = false; reachedEndOfPath = false; return; }
            SearchPath();
        }

        void Update()
        {
            if (autoRepath.mode != AutoRepathPolicy.Mode.Never && Finite(destination) && (!hasPathEnd || pathEnd != destination))
                SearchPath();
            if (!canMove || !hasPathEnd || reachedEndOfPath) return;
            var pos = transform.position;
            float step = speed * Time.deltaTime, dist = Vector3.Distance(pos, pathEnd);
            if (dist <= step) { transform.position = pathEnd; reachedEndOfPath = true; }
            else transform.position = pos + (pathEnd - pos) * (step / dist);
        }
    }

    /// <summary>Path smoothing settings; a straight path has nothing to smooth.</summary>
    public class SimpleSmoothModifier : MonoBehaviour
    {
        public int iterations = 2;
        public float offset = 0.2f;
    }

    public class FunnelModifier : MonoBehaviour { }
}
