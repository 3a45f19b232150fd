/*
 * Supplies positions for a queue from the transforms under its bound object;
 * GetComponentsInChildren also returns the object's own transform. GetPosition ignores the index
 * and returns a random point pulled toward the room, while GetNextPoint hands out points in order
 * with their facing.
 */
using UnityEngine;

namespace Peldatia.Game
{
    public class EntityPointsQueue : EntityQueue
    {
        Transform[] _idlePoints;
        int _takeIndex = 0;

        public EntityRoom EntityRoom { get; set; }

        public override void BindObject(GameObject go)
        {
            base.BindObject(go);
            _idlePoints = go.GetComponentsInChildren<Transform>();
        }

        public override void OnFree()
        {
            _idlePoints = null;
            _takeIndex = 0;
            EntityRoom = null;
            base.OnFree();
        }

        public override Vector3 GetPosition(int index, float dis = 0)
        {
            return GetRandomPoint();
        }

        public Vector3 GetRandomPoint()
        {
            Vector3 pos = _idlePoints[Random.Range(0, _idlePoints.Length)].position;
            Vector3 offset = EntityRoom.GameObject.transform.position - pos;
            // Moves the point up to halfway toward the room's position: a point at (10,0,0) with
            // the room at the origin and factor 0.3 ends at (7,0,0). EntityRoom must be set first.
            pos = pos + offset * Random.Range(0.0f, 0.5f);
            return pos;
        }

        public Vector3 GetNextPoint(out Vector3 angle)
        {
            Vector3 pos = _idlePoints[_takeIndex].position;
            angle = _idlePoints[_takeIndex].transform.forward;
            // The index wraps to 0 after the last point, so points are reused in a cycle.
            _takeIndex++;
            if (_takeIndex >= _idlePoints.Length)
            {
                _takeIndex = 0;
            }

            return pos;
        }
    }
}
