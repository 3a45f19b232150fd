// Stands in for Simple Waypoint System (namespace SWS): waypoint paths and the splineMove walker.
// A path's waypoints are its `waypoints` or else its child transforms, in order; splineMove walks
// them in straight segments at its speed and raises OnReachEnd at the last one. A bezier path
// samples its waypoints as they are (no curve).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace SWS
{
    public class PathManager : MonoBehaviour
    {
        public Transform[] waypoints;

        /// <summary>World positions of the waypoints, or of the child transforms when none are set.</summary>
        public virtual Vector3[] GetPathPoints()
        {
            var list = new List<Vector3>();
            if (waypoints != null && waypoints.Length > 0)
                foreach (var w in waypoints) { if (w != null) list.Add(w.position); }
            else
                for (int i = 0; i < transform.childCount; i++) list.Add(transform.GetChild(i).position);
            return list.ToArray();
        }
    }

    public class BezierPathManager : PathManager
    {
        public Vector3[] pathPoints = new Vector3[0];

        /// <summary>Samples the path; with no waypoints the path is the manager's own position.</summary>
        public void CalculatePath()
        {
            pathPoints = base.GetPathPoints();
            if (pathPoints.Length == 0) pathPoints = new[] { transform.position };
        }

        public override Vector3[] GetPathPoints() => pathPoints;
    }

    public class splineMove : MonoBehaviour
    {
        public PathManager pathContainer;
        public float speed = 5f;
        public UnityEvent OnReachEnd = new UnityEvent();

        Vector3[] points = new Vector3[0];
        int next;
        bool moving, paused;
        float pauseLeft;

        public bool IsPlaying => moving && !paused;

        public void SetPath(PathManager newPath)
        {
            Stop();
            pathContainer = newPath;
        }

        /// <summary>Starts at the first waypoint and walks to the last.</summary>
        public void StartMove()
        {
            points = pathContainer != null ? pathContainer.GetPathPoints() : new Vector3[0];
            if (points.Length > 0) transform.position = points[0];
            next = 1;
            moving = true;
            paused = false;
        }

        public void Stop() { moving = false; paused = false; }

        /// <summary>Pauses for the given seconds, or until the next StartMove when 0.</summary>
        public void Pause(float seconds = 0f)
        {
            if (!moving) return;
            paused = true;
            pauseLeft = seconds;
        }

        void Update()
        {
            if (!moving) return;
            if (paused)
            {
                if (pauseLeft <= 0 || (pauseLeft -= Time.deltaTime) > 0) return;
                paused = false;
            }
            float step = speed * Time.deltaTime;
            while (next < points.Length)
            {
                var pos = transform.position;
                float dist = Vector3.Distance(pos, points[next]);
                if (dist > step) { transform.position = pos + (points[next] - pos) * (step / dist); return; }
                transform.position = points[next];
                step -= dist;
                next++;
            }
            moving = false;
            OnReachEnd.Invoke();
        }
    }
}
