/*
 * Drives a bus entity through arrival, drop-off and departure. Start queues the passengers'
 * PrisonData, picks entry and exit spline paths by bus type, shows the object and begins the entry
 * move. Reaching the end of the entry path announces the passengers through events and may spawn a
 * nurse. From then on, a per-frame update hooked on the global mono adaptor advances a small step
 * machine through waitCheck, waitStaff and leaveMove. Normal buses wait for every passenger to
 * check in and every nurse to be gone; station buses wait only while StartCreatePatient's flag is
 * set. Reaching the end of the exit path calls BusStop, which unhooks the update, hides the bus
 * and returns the step to empty.
 */
using System.Collections.Generic;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.Events;

namespace Peldatia.Game
{
    public class EntityBus : Entity
    {
        /// <summary>
        /// Steps of one bus trip. empty means idle or freed, and a nurse that finishes loading in
        /// empty or leaveMove is released at once.
        /// </summary>
        private enum BusStep
        {
            empty,
            enterMove,
            waitCheck,
            waitStaff,
            leaveMove,
        }

        /// <summary>
        /// Set by Start. Only Normal buses wait for check-in, spawn nurses and report when they
        /// leave.
        /// </summary>
        private eBusType _busType;

        public eBusType BusType => _busType;

        private BusStep _busStep;
        private SWS.PathManager _entryPath;
        private SWS.PathManager _exitPath;
        private SWS.splineMove _splineMove;
        /// <summary>
        /// Nurses spawned by this bus. Update ticks them and drops each one that reports
        /// WaitDestroy, and the bus leaves only once the list is empty.
        /// </summary>
        private List<EntityStaff> _entityStaffs = new(2);
        /// <summary>
        /// Passenger list handed in by Start and kept by reference. It is published in
        /// PrisonCreatEvent and cleared when the bus leaves.
        /// </summary>
        private List<PrisonData> _prisonData;
        /// <summary>
        /// Passengers in list order, handed out one at a time by DequeuePrison. BindObject
        /// recreates it and Free sets it to null.
        /// </summary>
        private Queue<PrisonData> _prisonWaitForCreat = new();
        /// <summary>
        /// Grows only through AddBusTimer and is zeroed in BusStop. It is read from outside through
        /// BusTimer.
        /// </summary>
        private float _busTimer;
        public float BusTimer => _busTimer;
        /// <summary>
        /// True between StartCreatePatient and AllPatientDown. A station bus stays in waitCheck
        /// while it is set.
        /// </summary>
        private bool _creatingPatient;
        public bool CreatingPatient => _creatingPatient;

        private bool _exiting;
        public bool IsVisible => GameObject.activeSelf;
        public bool IsMoving => _splineMove.IsPlaying;
        public bool IsExiting => _exiting;

        public override void BindObject(GameObject go)
        {
            base.BindObject(go);
            // The spline mover must be on the bound object, because IsMoving and every movement
            // step use it directly.
            _splineMove = go.GetComponent<SWS.splineMove>();
            _prisonData = new List<PrisonData>();
            _prisonWaitForCreat = new Queue<PrisonData>();
        }

        public void Start(List<PrisonData> prisonData, eBusType busType)
        {
            _prisonData = prisonData;
            // Each passenger is queued in list order, so DequeuePrison hands them out first in,
            // first out.
            foreach (var prison in _prisonData)
            {
                _prisonWaitForCreat.Enqueue(prison);
            }
            _busType = busType;
            // Paths are looked up only while either one is unset, so a reused bus keeps its first
            // type's paths until Free clears them.
            GetPathManager(busType);
            GameObject.SetActivate(true);
            EntryPath();
        }

        private void GetPathManager(eBusType busType)
        {
            // If the waypoint container is missing from the current scene root, the paths keep
            // whatever they held before.
            var busRoot = SceneMgr.CurSceneRoot.gameObject.FindByPath("Map/Waypoint Manager");
            if (busRoot != null)
            {
                if (_entryPath == null || _exitPath == null)
                {
                    switch (busType)
                    {
                        case eBusType.Normal:
                            _entryPath = busRoot.FindByType<SWS.PathManager>("BusEntryPath");
                            _exitPath = busRoot.FindByType<SWS.PathManager>("BusExitPath");
                            break;
                        case eBusType.StationBus:
                            _entryPath = busRoot.FindByType<SWS.PathManager>("StationBusEntryPath");
                            _exitPath = busRoot.FindByType<SWS.PathManager>("StationBusExitPath");
                            break;
                        // Other bus types leave the paths unset.
                        default:
                            break;
                    }
                }
            }
        }

        private void EntryPath()
        {
            // This ties the per-frame Update to the trip. BusStop, or Free during a trip, removes
            // the hook.
            GlobalAdaptor.Instance.monoAdaptor.update += OnUpdate;
            _exiting = false;
            _busStep = BusStep.enterMove;
            _splineMove.speed = 10;
            _splineMove.SetPath(_entryPath);
            _splineMove.StartMove();
            // Runs once on arrival. It publishes the passenger list with this bus as sender and
            // clears the ad-bus field. It then reports the parked guide event, stops the mover and
            // removes its own listener so the exit path's end does not trigger it.
            _splineMove.OnReachEnd.AddListener(() =>
            {
                EventCollection.PrisonCreatEvent.prisonData = _prisonData;
                EventCollection.PrisonCreatEvent.byBus = this;
                EventCollection.PrisonCreatEvent.byAdBus = null;
                EventEmitter.Emit(EventCollection.PrisonCreatEvent);
                EventCollection.GuideSceneEndEvent.sceneEventType = SceneEventEndType.BusParked;
                EventEmitter.Emit(EventCollection.GuideSceneEndEvent);
                _splineMove.Stop();
                _splineMove.OnReachEnd.RemoveAllListeners();
                // Only a Normal bus carrying at least one passenger gets a nurse here.
                if (_prisonData != null && _prisonData.Count > 0 && _busType == eBusType.Normal)
                {
                    CreatFakeNurse();
                }
                // From this point Update drives the bus.
                _busStep = BusStep.waitCheck;
            });
            // Every time a bus starts its entry, the patient-reward ads are rechecked.
            UpdateBusAd();
        }

        private void CreatFakeNurse()
        {
            // Takes the first staff table row whose type is Nurse, so the table needs at least one
            // such row.
            var _tStaff = Table<tStaff>.FinItemsByMatch("type", (long)eCharacterType.Nurse)[0];
            // Creation is asynchronous; if the bus has been stopped, freed or is already leaving
            // before the callback, the nurse is released at once instead of being tracked.
            EntityManager.CreatEntity(EntityType.Staff, _tStaff.prefab, _tStaff.id, (code, entity) =>
            {
                var staff = entity as EntityStaff;
                // The nurse appears at the bus's position at the moment it finishes loading.
                staff.GameObject.transform.position = GameObject.transform.position;
                staff.Start(0);
                if (_busStep == BusStep.empty || _busStep == BusStep.leaveMove)
                {
                    staff.Free();
                    return;
                }
                _entityStaffs.Add(staff);
                // If check-in finished while this nurse was loading, Update has already sent the
                // other nurses back, so this late one is sent as well.
                if (_busStep == BusStep.waitStaff)
                {
                    staff.ChangeToState(eState.FollowCheckInReturn, true);
                }
            });
        }

        private void OnUpdate(MonoAdaptor mono)
        {
            Update(Time.deltaTime);
        }

        public override void Update(float delta)
        {
            base.Update(delta);
            if (_entityStaffs != null && _entityStaffs.Count > 0)
            {
                // Iterates backwards so that RemoveAt does not skip the next nurse.
                for (int i = _entityStaffs.Count - 1; i >= 0; i--)
                {
                    _entityStaffs[i].Update(delta);
                    if (_entityStaffs[i].WaitDestroy)
                    {
                        _entityStaffs[i].Free();
                        _entityStaffs.RemoveAt(i);
                    }
                }
            }
            if (_busStep == BusStep.waitCheck && _busType == eBusType.Normal)
            {
                // With no passengers the loop is skipped and allCheckIn stays true, so an empty
                // Normal bus goes straight to waitStaff.
                var allCheckIn = true;
                if (_prisonData != null && _prisonData.Count > 0)
                {
                    foreach (var prisonData in _prisonData)
                    {
                        if (!prisonData.checkIn)
                        {
                            allCheckIn = false;
                        }
                    }
                }
                // Every nurse is told to follow the check-in return. The bus then waits in
                // waitStaff until each of them flags WaitDestroy and is removed above.
                if (allCheckIn)
                {
                    _busStep = BusStep.waitStaff;
                    foreach (var staff in _entityStaffs)
                    {
                        staff.ChangeToState(eState.FollowCheckInReturn, true);
                    }
                }
            }
            // Station buses skip the check-in test. While patients are still being created, the
            // early return also skips the departure check for this frame.
            if (_busStep == BusStep.waitCheck && _busType == eBusType.StationBus)
            {
                if (_creatingPatient)
                {
                    return;
                }
                _busStep = BusStep.waitStaff;
            }

            if (_busStep == BusStep.waitStaff)
            {
                // The bus departs only once no nurse remains. Example: with two nurses and one
                // flagged WaitDestroy this frame, the list drops to one and the bus keeps waiting.
                if (_entityStaffs == null || (_entityStaffs != null && _entityStaffs.Count == 0))
                {
                    _busStep = BusStep.leaveMove;
                    // This clears the same list object that Start received and that
                    // PrisonCreatEvent published, since the reference is shared.
                    _prisonData?.Clear();
                    _creatingPatient = false;
                    _exiting = true;
                    _splineMove.speed = 10;
                    _splineMove.SetPath(_exitPath);
                    _splineMove.StartMove();
                    // The exit path's reach-end calls BusStop, which also removes this listener.
                    _splineMove.OnReachEnd.AddListener(() =>
                    {
                        BusStop();
                    });
                }
            }
        }

        /// <summary>
        /// Ends patient creation. Each call on a Normal bus that still holds passengers spawns one
        /// more nurse.
        /// </summary>
        public void AllPatientDown()
        {
            _creatingPatient = false;
            if (_prisonData != null && _prisonData.Count > 0 && _busType == eBusType.Normal)
            {
                CreatFakeNurse();
            }
        }

        public void StartCreatePatient()
        {
            _creatingPatient = true;
        }

        /// <summary>
        /// Returns null instead of throwing once the queue is empty.
        /// </summary>
        public PrisonData DequeuePrison()
        {
            PrisonData prison = null;
            if (_prisonWaitForCreat.Count > 0)
                prison = _prisonWaitForCreat.Dequeue();
            return prison;
        }

        /// <summary>
        /// Returns 0 after Free has set the queue to null.
        /// </summary>
        public long GetPrisonQueueCount()
        {
            return _prisonWaitForCreat?.Count ?? 0;
        }
        
        /// <summary>
        /// The leaving event is emitted first, then the update is unhooked, the timer zeroed and
        /// the object hidden. The mover is paused, stopped and cleared of listeners so the next
        /// Start begins from a clean state.
        /// </summary>
        public void BusStop()
        {
            CallAdBus();
            GlobalAdaptor.Instance.monoAdaptor.update -= OnUpdate;
            ResetBusTimer();
            GameObject.SetActivate(false);
            _splineMove.Pause(0);
            _splineMove.Stop();
            _splineMove.OnReachEnd.RemoveAllListeners();
            _exiting = false;
            _busStep = BusStep.empty;
        }

        void CallAdBus()
        {
            // Only Normal buses report the count of waiting and checked-in patients against the
            // bed count when leaving.
            if (_busType == eBusType.Normal)
            {
                var prisonModel = GamePlayer.GetModel<PrisonModel>();
                var sceneModel = GamePlayer.GetModel<SceneModel>();
                var patientCount = prisonModel.GetWaitedAndCheckInPatientCount();
                var bedCount = sceneModel.GetBedCount();
                EventCollection.PatientBusLeftEvent.bedCount = bedCount;
                EventCollection.PatientBusLeftEvent.patientCount = patientCount;
                EventEmitter.Emit(EventCollection.PatientBusLeftEvent);
            }
        }

        private void UpdateBusAd()
        {
            var adDict = Table<tAD>.TableValues;
            var adModel = GamePlayer.GetModel<AdModel>();
            foreach (var ad in adDict)
            {
                // Each ad whose reward is Patients is rechecked with its next multiple; one
                // refresh event for the Patients type follows the loop.
                if (ad.rewardType == eAdRewardType.Patients)
                {
                    adModel.CheckAdReward(ad.id, adModel.GetNextAdMultiple(ad.id), 0, true);
                }
            }
            EventCollection.RefreshAdItemEvent.type = eAdRewardType.Patients;
            EventEmitter.Emit(EventCollection.RefreshAdItemEvent);
        }

        public void AddBusTimer(float time)
        {
            _busTimer += time;
        }

        public void ResetBusTimer()
        {
            _busTimer = 0;
        }

        public override void Free()
        {
            // The update is unhooked only during a trip, since BusStop already removed it when the
            // step became empty.
            if (_busStep != BusStep.empty)
                GlobalAdaptor.Instance.monoAdaptor.update -= OnUpdate;
            _creatingPatient = false;
            _busStep = BusStep.empty;
            _splineMove.Stop();
            _splineMove.OnReachEnd.RemoveAllListeners();
            if (_entityStaffs != null && _entityStaffs.Count > 0)
            {
                // Nurses still attached are freed here rather than left to finish.
                for (int i = _entityStaffs.Count - 1; i >= 0; i--)
                {
                    _entityStaffs[i].Free();
                    _entityStaffs.RemoveAt(i);
                }
            }
            // These references are dropped, so BindObject has to run again before the bus can be
            // started.
            _prisonData = null;
            _prisonWaitForCreat = null;
            _entryPath = null;
            _exitPath = null;
            _splineMove = null;
            base.Free();
        }

    }
}
