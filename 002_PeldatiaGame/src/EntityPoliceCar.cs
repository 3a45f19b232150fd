/*
 * Drives a police car along spline paths. BindObject looks up the entry and exit PathManagers
 * under the scene's waypoint manager and caches the splineMove. Start records the region, patient
 * count and riot flag, activates the object and runs the entry path, whose end emits a reach event
 * with the region and count and stops the car. ExitPath runs the exit path, then deactivates and
 * frees the car at its end. In riot cases, entry makes the camera follow the car, passes false for
 * the UI layers under Tip and shows the speed-up view; exit undoes these.
 */
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.Events;

namespace Peldatia.Game
{
    public class EntityPoliceCar : Entity
    {
        private SWS.PathManager _entryPath;
        private SWS.PathManager _exitPath;
        private SWS.splineMove _splineMove;
        public uint MinRegionId { get; private set; }
        public int PatientCount { get; private set; }
        public bool IsRiot { get; private set; }
        public bool IsMoving => _splineMove.IsPlaying;


        public override void BindObject(GameObject go)
        {
            base.BindObject(go);
            GetPathManager();
            _splineMove = go.GetComponent<SWS.splineMove>();
        }

        public void Start(uint regionId, int patientCount, bool isRiot)
        {
            MinRegionId = regionId;
            PatientCount = patientCount;
            IsRiot = isRiot;
            GameObject.SetActivate(true);
            EntryPath();
        }
        
        private void GetPathManager()
        {
            // If the waypoint manager is not found, both paths stay null.
            GameObject waypoint = SceneMgr.CurSceneRoot.gameObject.FindByPath("Map/Waypoint Manager");
            if (waypoint != null)
            {
                _entryPath = waypoint.FindByType<SWS.PathManager>("PoliceEntryPath");
                _exitPath = waypoint.FindByType<SWS.PathManager>("PoliceExitPath");
            }
        }
        
        private void EntryPath()
        {
            _splineMove.speed = 10f;
            _splineMove.SetPath(_entryPath);
            _splineMove.StartMove();
            // The handler removes all listeners, so it does not fire again when the exit path
            // later ends.
            _splineMove.OnReachEnd.AddListener(() =>
            {
                // The event object is shared, so its fields are filled just before each Emit.
                EventCollection.FightPoliceCarReachEvent.minRegionId = MinRegionId;
                EventCollection.FightPoliceCarReachEvent.count = PatientCount;
                EventEmitter.Emit(EventCollection.FightPoliceCarReachEvent);
                _splineMove.Stop();
                _splineMove.OnReachEnd.RemoveAllListeners();
            });
            if (IsRiot)
            {
                EventCollection.CameraFollowTargetEvent.target = GameObject.transform;
                EventCollection.CameraFollowTargetEvent.zoomType = CameraZoomType.NormalZoom;
                EventCollection.CameraFollowTargetEvent.offset = new Vector2(9f, -15.5f);
                EventEmitter.Emit(EventCollection.CameraFollowTargetEvent);
                UIManager.SetUILayerUnderActive(eUILayerType.Tip, false);
                EventCollection.ShowSpeedUpViewEvent.active = true;
                EventEmitter.Emit(EventCollection.ShowSpeedUpViewEvent);
            }
        }

        public void ExitPath()
        {
            _splineMove.speed = 10f;
            _splineMove.SetPath(_exitPath);
            _splineMove.StartMove();
            // Clearing listeners and calling Free from inside the end handler releases the car
            // once the exit path finishes.
            _splineMove.OnReachEnd.AddListener(() =>
            {
                GameObject.SetActivate(false);
                _splineMove.Stop();
                _splineMove.OnReachEnd.RemoveAllListeners();
                Free();
            });  
            if (IsRiot)
            {
                EventCollection.CameraFollowTargetEvent.target = null;
                // Sends the follow event again with a null target, pairing with the follow request
                // in EntryPath.
                EventCollection.CameraFollowTargetEvent.unResumeZoom = false;
                EventEmitter.Emit(EventCollection.CameraFollowTargetEvent);
                UIManager.SetUILayerUnderActive(eUILayerType.Tip, true);
                EventCollection.ShowSpeedUpViewEvent.active = false;
                EventEmitter.Emit(EventCollection.ShowSpeedUpViewEvent);
            }
        }

        public override void Free()
        {
            // Stopping and dropping listeners before nulling the field prevents a pending end
            // handler from running on a freed entity.
            _splineMove.Stop();
            _splineMove.OnReachEnd.RemoveAllListeners();
            _entryPath = null;
            _exitPath = null;
            _splineMove = null;
            base.Free();
        }
    }
}
