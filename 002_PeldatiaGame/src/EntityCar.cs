/*
 * Base for vehicles that drive in along one spline path and later drive out along another. Start
 * asks the virtual GetPathManager to fill entryPath and exitPath, shows the object and begins the
 * entry move. The per-frame update is hooked on the global mono adaptor. Subclasses react in
 * OnEntryFinish and call ExitPath when ready; OnExitFinish then unhooks the update and hides the
 * car. SetCallBack stores an action that subclasses fire through InvokeCallBack.
 */
using System;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.Events;

namespace Peldatia.Game
{
    public class EntityCar : Entity
    {
        protected SWS.PathManager entryPath;
        protected SWS.PathManager exitPath;
        private SWS.splineMove _splineMove;
        private Action _callBack;
        
        /// <summary>
        /// Speed used on both the entry and exit paths. Subclasses may change it before Start.
        /// </summary>
        protected float _carSpeed = 10f;
        /// <summary>
        /// Zeroed when the exit finishes. It is protected so subclasses can count time with it.
        /// </summary>
        protected float carTime;

        private WorldEventAdaptor _worldEventAdaptor;
        public WorldEventAdaptor WorldEventAdaptor => _worldEventAdaptor;
        
        private bool _exiting;
        public bool IsVisible => GameObject.activeSelf;
        public bool IsMoving => _splineMove.IsPlaying;
        public bool IsExiting => _exiting;

        public override void BindObject(GameObject go)
        {
            base.BindObject(go);
            _splineMove = go.GetComponent<SWS.splineMove>();
            _worldEventAdaptor = go.GetComponent<WorldEventAdaptor>();
        }
        
        public void Start()
        {
            GetPathManager();
            GameObject.SetActivate(true);
            EntryPath();
        }

        /// <summary>
        /// Empty in this class, so without an override both paths stay null.
        /// </summary>
        protected virtual void GetPathManager()
        {
        }

        private void EntryPath()
        {
            GlobalAdaptor.Instance.monoAdaptor.update += OnUpdate;
            _exiting = false;
            _splineMove.speed = _carSpeed;
            _splineMove.SetPath(entryPath);
            _splineMove.StartMove();
            // Reaching the end of the entry path goes to OnEntryFinish, whose base version removes
            // this listener.
            _splineMove.OnReachEnd.AddListener(() =>
            {
                OnEntryFinish();
            });
        }
        
        public void ExitPath()
        {
            // Set before moving, so IsExiting is true for the whole trip out until OnExitFinish
            // clears it.
            _exiting = true;
            _splineMove.speed = _carSpeed;
            _splineMove.SetPath(exitPath);
            _splineMove.StartMove();
            _splineMove.OnReachEnd.AddListener(() =>
            {
                OnExitFinish();
            });
        }

        public void SetCallBack(Action cb)
        {
            _callBack = cb;
        }

        protected void InvokeCallBack()
        {
            _callBack?.Invoke();
        }

        private void OnUpdate(MonoAdaptor mono)
        {
            Update(Time.deltaTime);
        }
        
        private void ResetCarTimer()
        {
            carTime = 0;
        }

        protected virtual void OnEntryFinish()
        {
            _splineMove.Stop();
            _splineMove.OnReachEnd.RemoveAllListeners();
        }

        /// <summary>
        /// Ends the trip: the update is unhooked, carTime zeroed, the object hidden and the mover
        /// reset with no listeners left.
        /// </summary>
        protected virtual void OnExitFinish()
        {
            GlobalAdaptor.Instance.monoAdaptor.update -= OnUpdate;
            ResetCarTimer();
            GameObject.SetActivate(false);
            _splineMove.Pause(0);
            _splineMove.Stop();
            _splineMove.OnReachEnd.RemoveAllListeners();
            _exiting = false;
        }

        /// <summary>
        /// Clears the callback and both paths so the car holds no references after release.
        /// BindObject must run again before reuse.
        /// </summary>
        public override void Free()
        {
            GlobalAdaptor.Instance.monoAdaptor.update -= OnUpdate;
            _callBack = null;
            _splineMove.Stop();
            _splineMove.OnReachEnd.RemoveAllListeners();
            entryPath = null;
            exitPath = null;
            _splineMove = null;
            base.Free();
        }
    }
}
