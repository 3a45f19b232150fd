
/*
 * Runs one loaded game scene from startup to exit. On startup it passes a chain of asynchronous
 * load steps (terrain, settings, navigation graph, static buildings, regions, rooms, furniture,
 * number font) to AsyncHelper.Waterfall; on success it opens UI systems, subscribes to scene
 * events and hooks a per-frame update. Region, room and furniture entities are kept in
 * dictionaries keyed by config id (plus slot index for furniture), and the event handlers use them
 * to swap models when build states or levels change. The per-frame tick advances construction and
 * offline timers, camera move and zoom lerps, and timed decorative items. On exit it unhooks the
 * tick, closes systems and frees the tracked entities and assets.
 */
namespace Peldatia.Game{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.Rendering.Universal;
    using Peldatia.Framework;
    using Peldatia.Framework.Common;
    using Peldatia.Base;
    using System.Linq;
    using FirmWare;
    using Pathfinding;
    using DG.Tweening;
    using TMPro;

    /// <summary>
    /// Fields and methods are grouped by region: camera, lifecycle, scene loading, model changes,
    /// construction state, main-camera toggling, shared helpers, decorative items and trash. The
    /// scene-event handlers are private and receive events only after loading succeeds and
    /// RegisterSceneEvent runs.
    /// </summary>
    public class SceneController : Controller
    {
        /// <summary>
        /// Set when a move or follow starts. A plain move clears it when it snaps to its target. In
        /// follow mode it stays true until NotifyZoomResume clears it.
        /// </summary>
        public bool IsMoving { get { return _isMoving; } }
        /// <summary>
        /// True while the orthographic size lerps toward _targetSize. Cleared once the size is
        /// within 0.02 of the target.
        /// </summary>
        public bool IsScaling { get { return _isScaling; } }

        #region 主相机
        private Camera _mainCamera;
        private Vector3 _targetPos;
        private Vector3 _cachePos;
        /// <summary>
        /// Non-null while following. CameraMoveLogic then chases this transform every frame instead
        /// of heading to the fixed _targetPos.
        /// </summary>
        private Transform _followTarget;
        /// <summary>
        /// X is added to the target's x and Y to its z, because the rig moves on the horizontal
        /// plane.
        /// </summary>
        private Vector2 _followOffset;
        private float _moveSpeed;
        /// <summary>
        /// Orthographic size restored by NotifyZoomResume. A value of 0 means nothing is cached,
        /// which lets NotifyZoomTarget keep the size from before the first of several stacked
        /// zooms.
        /// </summary>
        private float _cacheSize;
        private float _targetSize;
        private float _targetSizeSpeed;
        /// <summary>
        /// The object that actually moves. Every target position copies its y, so movement only
        /// changes x and z.
        /// </summary>
        private Transform _capsuleTrans;
        private bool _isMoving;
        private bool _isScaling;
        /// <summary>
        /// The manual camera components sit on the main camera's parent. They are locked while a
        /// scripted move or zoom runs.
        /// </summary>
        private Camera2DFollow _camera2DFollow;
        private Camera2DMove _camera2DMove;
        /// <summary>
        /// A shake lasts EventCollection.CameraShakeEvent.shakeTime seconds of scaled time, counted
        /// in _shakTimer.
        /// </summary>
        private bool _shaking;
        private float _shakTimer;

        /// <summary>
        /// Re-reads the main camera, the capsule and the rig components from the current scene
        /// root, so it must run after the scene has loaded. It runs again whenever the main camera
        /// is re-enabled. When the scene config's view array has at least four entries, the first
        /// four go to SetCameraSize.
        /// </summary>
        private void ResetCamera()
        {
            _mainCamera = Camera.main;
            _capsuleTrans = SceneMgr.CurSceneRoot.transform.Find("CameraInfo/Capsule");
            _camera2DFollow = _mainCamera.transform.parent.GetComponent<Camera2DFollow>();
            _camera2DMove = _mainCamera.transform.parent.GetComponent<Camera2DMove>();
            var viewRect = Tables.tScene.FindItemByID(_sceneModel.CurSceneData.sceneId).view;
            if (viewRect != null && viewRect.Length >= 4)
            {
                _camera2DFollow.SetCameraSize(viewRect[0], viewRect[1], viewRect[2], viewRect[3]);
            }
        }

        /// <summary>
        /// Starts a plain glide to a point. _followTarget is left untouched, so the camera goes to
        /// the point only when no follow is active. The target's y is replaced by the capsule's y:
        /// target (3, 10, 4) with capsule y 20 becomes (3, 20, 4). With no capsule in the scene the
        /// call is ignored.
        /// </summary>
        public void NotifyCameraMove(Vector3 targetPos, float moveSpeed = 7)
        {
            if (_capsuleTrans == null)
            {
                return;
            }
            this._targetPos = targetPos;
            _targetPos.y = _capsuleTrans.position.y;
            _isMoving = true;

            this._moveSpeed = moveSpeed;

            // Locks manual panning and zooming and drops drag momentum, so user input doesn't
            // fight the scripted move. CameraMoveLogic unlocks control when the move arrives.
            LockCameraControl();
        }

        /// <summary>
        /// Enters follow mode. It records the target and offset and seeds _targetPos from the
        /// target; only that y is used later, as the fixed height. It then zooms in. The current
        /// size is cached unconditionally for a later resume. Any zoom type other than NormalZoom
        /// maps to SIZEMIN here, so MidZoom acts like MinZoom while following.
        /// </summary>
        public void NotifyCameraFollow(Transform target, CameraZoomType zoomType, Vector2 offect, float moveSpeed = 7)
        {
            if (_capsuleTrans == null)
            {
                return;
            }
            _followTarget = target;
            _followOffset = offect;
            
            _targetPos = target.position;
            _targetPos.y = _capsuleTrans.position.y;
            _isMoving = true;

            _camera2DMove.Draging = true;

            this._moveSpeed = moveSpeed;

            this._cacheSize = _mainCamera.orthographicSize;
            NotifyCameraZoom(zoomType == CameraZoomType.NormalZoom ? _camera2DFollow.SIZEZOOM : _camera2DFollow.SIZEMIN);
        }

        /// <summary>
        /// Leaves follow mode. With unResumeZoom true the camera keeps its current size; otherwise
        /// it zooms back to the cached size. Because NotifyZoomResume clears _isMoving, the follow
        /// lerp stops where it is.
        /// </summary>
        public void NotifyCameraFollowEnd(bool unResumeZoom = false)
        {
            _followTarget = null;
            NotifyZoomResume(unResumeZoom);
        }

        /// <summary>
        /// Sets the orthographic size that CameraMoveLogic lerps toward and locks manual control
        /// until the size arrives.
        /// </summary>
        private void NotifyCameraZoom(float size, float sizeSpeed = 7.5f)
        {
            _isScaling = true;
            _targetSize = size;
            this._targetSizeSpeed = sizeSpeed;

            LockCameraControl();
        }

        /// <summary>
        /// Moves and zooms toward a point together. The size is cached only when nothing is cached
        /// yet, so a second zoom before a resume still restores the original size. Example: size
        /// 10, zoom to 6, zoom again to 8, then resume returns to 10.
        /// </summary>
        public void NotifyZoomTarget(Vector3 targetPos, CameraZoomType zoomType, float moveSpeed = 7)
        {
            _cachePos = _capsuleTrans.position;
            _cacheSize = _cacheSize == 0 ? _mainCamera.orthographicSize : _cacheSize;

            this.NotifyCameraMove(targetPos, moveSpeed);
            this.NotifyCameraZoom(this.GetZoomTypeValue(zoomType));
        }

        /// <summary>
        /// Maps a zoom type to a size from the follow component. MidZoom sits 2.5 above SIZEMIN, so
        /// SIZEMIN 5 gives 7.5. Unknown values fall back to SIZEZOOM.
        /// </summary>
        private float GetZoomTypeValue(CameraZoomType cameraZoom)
        {
            switch (cameraZoom)
            {
                case CameraZoomType.NormalZoom:
                    return _camera2DFollow.SIZEZOOM;
                case CameraZoomType.MinZoom:
                    return _camera2DFollow.SIZEMIN;
                case CameraZoomType.MidZoom:
                    return _camera2DFollow.SIZEMIN + 2.5f;
                default:
                    return _camera2DFollow.SIZEZOOM;
            }
        }

        /// <summary>
        /// Stops any move or follow lerp and, unless told not to, zooms back to _cacheSize. The
        /// cache is reset to 0 either way, so the next zoom captures a fresh size.
        /// </summary>
        public void NotifyZoomResume(bool unResumeZoom = false)
        {
            _isMoving = false;
            if(!unResumeZoom)
            {
                NotifyCameraZoom(_cacheSize);
            }
            
            _cacheSize = 0;
        }

        /// <summary>
        /// Camera step run every frame from OnUpdate. A move approaches its target exponentially:
        /// each frame covers deltaTime × moveSpeed of the remaining gap. At 60 fps and speed 7 that
        /// is about 11.7% per frame, so the camera slows near the end. It snaps once the squared
        /// distance falls below 0.005, about 0.07 units. Follow mode has no arrival test and keeps
        /// chasing until resumed.
        /// </summary>
        private void CameraMoveLogic()
        {
            if (_capsuleTrans == null)
            {
                return;
            }

            // The shake timer runs whatever the camera is doing, but the jitter below is applied
            // only in follow mode.
            if(_shaking)
            {
                _shakTimer += Time.deltaTime;
                if(_shakTimer > EventCollection.CameraShakeEvent.shakeTime)
                {
                    _shakTimer = 0;
                    _shaking = false;
                }
            }

            if (IsMoving)
            {
                if (_followTarget == null)
                {
                    // A zero or negative deltaTime leaves the position unchanged for that frame.
                    this._capsuleTrans.transform.position = Vector3.Lerp(_capsuleTrans.transform.position, _targetPos, Time.deltaTime * _moveSpeed);
                    if (Vector3.SqrMagnitude(_targetPos - _capsuleTrans.transform.position) < 0.005f)
                    {
                        this._capsuleTrans.transform.position = _targetPos;
                        _isMoving = false;
                        UnlockCameraControl();
                    }
                }
                else
                {
                    var tp = new Vector3(_followTarget.position.x, _targetPos.y, _followTarget.position.z);
                    var offect = _followOffset;

                    if(_shaking)
                    {
                        // Fresh jitter of up to ±1.5 units on each horizontal axis every frame,
                        // added to the follow offset.
                        offect = offect + new Vector2(UnityEngine.Random.Range(-1.5f, 1.5f), UnityEngine.Random.Range(-1.5f, 1.5f));
                    }

                    // Recomputed with the possibly jittered offset. Y stays at the stored height.
                    tp = new Vector3(_followTarget.position.x + offect.x, _targetPos.y, _followTarget.position.z + offect.y);
                    this._capsuleTrans.transform.position = Vector3.Lerp(_capsuleTrans.transform.position, tp, Time.deltaTime * _moveSpeed);
                }
            }

            if (IsScaling)
            {
                _mainCamera.orthographicSize = Mathf.Lerp(_mainCamera.orthographicSize, _targetSize, Time.deltaTime * _targetSize);
                // Within 0.02 of the target the size snaps exactly and manual control is unlocked.
                if (Mathf.Abs(_mainCamera.orthographicSize - _targetSize) < .02f)
                {
                    _mainCamera.orthographicSize = _targetSize;
                    _isScaling = false;

                    UnlockCameraControl();
                }
            }
        }

        /// <summary>
        /// ClearDragVelocity also stops a fling that was already in progress when the lock starts.
        /// </summary>
        private void LockCameraControl()
        {
            this._camera2DFollow.IsLock = true;
            this._camera2DMove.IsLock = true;
            this._camera2DMove.ClearDragVelocity();
        }

        private void UnlockCameraControl()
        {
            this._camera2DFollow.IsLock = false;
            this._camera2DMove.IsLock = false;
        }

        /// <summary>
        /// Handles CameraZoomTargetEvent, which the zoom handlers and click paths in this class
        /// emit. When keepOffset is false a fixed (6.5, 0, -7) shift is added before zooming. Its y
        /// part has no effect, because NotifyCameraMove replaces y. Of the emitters here, only
        /// NotifyZoomRoom sends keepOffset false.
        /// </summary>
        private void NotifyCameraZoomTarget(Event @event)
        {
            CameraZoomTargetEvent evt = @event as CameraZoomTargetEvent;
            if (evt == null)
            {
                return;
            }

            var tarPos = evt.targetPos;
            if (!evt.keepOffset)
            {
                tarPos = tarPos + new Vector3(6.5f, 0, -7);
            }
            NotifyZoomTarget(tarPos, evt.zoomType);
        }

        /// <summary>
        /// A null target ends following and passes unResumeZoom through. Otherwise following starts
        /// with the event's offset at the default speed.
        /// </summary>
        private void NotifyCameraFollowTarget(Event @event)
        {
            CameraFollowTargetEvent evt = @event as CameraFollowTargetEvent;
            if (evt == null)
            {
                return;
            }

            if(evt.target == null)
            {
                NotifyCameraFollowEnd(evt.unResumeZoom);
            }
            else
            {
                NotifyCameraFollow(evt.target, evt.zoomType, evt.offset);
                // The event's zoom type is reset to NormalZoom after use, so a sender that reuses
                // this event without setting the type gets the normal zoom.
                evt.zoomType = CameraZoomType.NormalZoom;
            }
        }

        /// <summary>
        /// Restores the cached zoom whatever the event contains.
        /// </summary>
        private void NotifyCameraResume(Event @event)
        {
            NotifyZoomResume();
        }

        /// <summary>
        /// Zooms to a furniture slot. GetFurnitureTransform returns the slot point whether or not a
        /// furniture model exists there. FurZoomEvent also reaches NotifyFurFlash, so the slot
        /// flashes as the camera moves.
        /// </summary>
        private void NotifyZoomFurniture(Event @event)
        {
            FurZoomEvent evt = @event as FurZoomEvent;
            if (evt == null)
            {
                return;
            }

            Transform trans = GetFurnitureTransform(evt.regionId, evt.roomId, evt.furIndex);
            var roomCfg = Tables.tRoom.FindItemByID(evt.roomId);
            // Re-emits through the shared CameraZoomTargetEvent so the request arrives at
            // NotifyCameraZoomTarget like any other zoom.
            EventCollection.CameraZoomTargetEvent.targetPos = trans.position;
            EventCollection.CameraZoomTargetEvent.zoomType = CameraZoomType.NormalZoom;
            EventCollection.CameraZoomTargetEvent.keepOffset = true;
            EventEmitter.Emit(EventCollection.CameraZoomTargetEvent);
        }

        /// <summary>
        /// Zooms to the room entity's position with keepOffset false, so NotifyCameraZoomTarget
        /// adds its fixed shift.
        /// </summary>
        private void NotifyZoomRoom(Event @event)
        {
            RoomZoomEvent evt = @event as RoomZoomEvent;
            if (evt == null)
            {
                return;
            }

            Entity entity = EntityManager.GetEntityByConfigId(evt.roomId);
            var roomCfg = Tables.tRoom.FindItemByID(evt.roomId);
            EventCollection.CameraZoomTargetEvent.targetPos = entity.GameObject.transform.position;
            EventCollection.CameraZoomTargetEvent.zoomType = CameraZoomType.NormalZoom;
            EventCollection.CameraZoomTargetEvent.keepOffset = false;
            EventEmitter.Emit(EventCollection.CameraZoomTargetEvent);
        }

        /// <summary>
        /// A region zoom uses the entity position with no shift.
        /// </summary>
        private void NotifyZoomRegion(Event @event)
        {
            RegionZoomEvent evt = @event as RegionZoomEvent;
            if (evt == null)
            {
                return;
            }

            Entity entity = EntityManager.GetEntityByConfigId(evt.regionId);
            EventCollection.CameraZoomTargetEvent.targetPos = entity.GameObject.transform.position;
            EventCollection.CameraZoomTargetEvent.zoomType = CameraZoomType.NormalZoom;
            EventCollection.CameraZoomTargetEvent.keepOffset = true;
            EventEmitter.Emit(EventCollection.CameraZoomTargetEvent);
        }

        /// <summary>
        /// Starts a shake. If a shake is already running, its timer keeps counting from where it
        /// is.
        /// </summary>
        private void NotifyShakeEvent(Event @event)
        {
            _shaking = true;
        }

        #endregion

        #region 生命周期
        private SceneModel _sceneModel;
        private RoomModel _roomModel;
        private StaffModel _staffModel;
        private InComeModel _inComeModel;
        private OfflineModel _offlineModel;
        private ReputationModel _reputationModel;
        /// <summary>
        /// Threshold in seconds read from the global table at startup. UpdateBuildTime compares the
        /// gap since the last saved offline stamp against it.
        /// </summary>
        private long _backendTime;
        /// <summary>
        /// Handle returned by PlaySound; 0 means there is nothing to stop.
        /// </summary>
        private ulong _bgm;

        /// <summary>
        /// Caches the models and a config value, starts background audio, then starts LoadScene.
        /// LoadScene only starts the step chain; the systems open from its completion callback.
        /// </summary>
        public override void OnStartup(int startupParam)
        {
            _sceneModel = GamePlayer.GetModel<SceneModel>();
            _roomModel = GamePlayer.GetModel<RoomModel>();
            _staffModel = GamePlayer.GetModel<StaffModel>();
            _inComeModel = GamePlayer.GetModel<InComeModel>();
            _offlineModel = GamePlayer.GetModel<OfflineModel>();
            _reputationModel = GamePlayer.GetModel<ReputationModel>();
            _backendTime = Tables.tGlobal.FindItemByID(30005).intValue;
            var sceneName = Tables.tScene.FindItemByID(_sceneModel.CurSceneData.sceneId).scene_name;
            // The returned handle is kept so OnExited can stop this exact sound.
            _bgm = AudioManager.PlaySound(Tables.tAudioRes.FindItemByID(1).path,AudioChannel.Background,-1, null);
            LoadScene(sceneName);

            base.OnStartup(startupParam);
        }

        /// <summary>
        /// Teardown runs in this order: audio, CG, side systems, main systems and TimeTable, then
        /// ClearScene. CloseOtherSystem also unhooks OnUpdate. Unhooking the tick before ClearScene
        /// keeps the camera, timers and decorative items from touching entities that are about to
        /// be freed.
        /// </summary>
        public override void OnExited()
        {
            base.OnExited();

            if (_bgm != 0)
            {
                AudioManager.Stop(_bgm);
                _bgm = 0;
            }
            CGManager.ClearCg();
            CloseOtherSystem();
            CloseMainSystem();
            ClearScene();
        }

        /// <summary>
        /// Opens the side systems, decides whether to show the offline popup, gathers the scene's
        /// decorative item ids, and hooks OnUpdate last. Per-frame work therefore starts only after
        /// everything above is ready.
        /// </summary>
        private void OpenOtherSystem()
        {
            ControllerManager.OpenSystem(SystemEntry.TipsController, 0);
            ControllerManager.OpenSystem(SystemEntry.PrisonController, 0);
            ControllerManager.OpenSystem(SystemEntry.StaffController, 0);
            
            // A positive saved stamp means the player is returning after time away. The elapsed
            // seconds go to the offline system with openType 0; stamp 1000 and now 4600 give
            // offlineTime 3600. stopSavingOffline keeps UpdateBuildTime from raising a second
            // popup.
            if (_sceneModel.GetCurSceneOfflineTime() > 0)
            {
                _sceneModel.stopSavingOffline = true;
                EventCollection.OpenOfflineSystemEvent.offlineTime = DateTimeExtensions.NowSeconds() - _sceneModel.GetCurSceneOfflineTime();
                EventCollection.OpenOfflineSystemEvent.openType = 0;
                EventEmitter.Emit(EventCollection.OpenOfflineSystemEvent);
            }
            else
            {
                // With no stamp, the offline system is told to close, with 0 seconds.
                EventCollection.CloseOfflineSystemEvent.offlineTime = 0;
                EventEmitter.Emit(EventCollection.CloseOfflineSystemEvent);
            }
            // Must come before the tick is hooked, because SpItemTick iterates this id set.
            InitSpItemsPaths();

            GlobalAdaptor.Instance.monoAdaptor.update += OnUpdate;
        }

        /// <summary>
        /// Called from LoadScene's success callback. ResetCamera needs the loaded scene root.
        /// LightController and HomePage open before the side systems.
        /// </summary>
        private void OpenMainSystem()
        {
            //初始化倒计时用于下次开场景
            GameTimerManager.Instance.InitGameTimer();
            GamePlayer.GetModel<AdModel>().CheckFinishAdInGameDay();
            TimeTable.Init(_sceneModel.CurSceneCfg.id);
            ResetCamera();
            ControllerManager.OpenSystem(SystemEntry.LightController, 0);
            ControllerManager.OpenSystem(SystemEntry.HomePage, 0);
            OpenOtherSystem();
        }

        /// <summary>
        /// Releases TimeTable and exits HomePage and LightController, in reverse of their opening
        /// order.
        /// </summary>
        private void CloseMainSystem()
        {
            TimeTable.Release();
            ControllerManager.ExitSystem(SystemEntry.HomePage);
            ControllerManager.ExitSystem(SystemEntry.LightController);
        }

        /// <summary>
        /// Unhooks OnUpdate first, so no tick runs while the side systems close.
        /// </summary>
        private void CloseOtherSystem()
        {
            GlobalAdaptor.Instance.monoAdaptor.update -= OnUpdate;
            ControllerManager.ExitSystem(SystemEntry.TipsController);
            ControllerManager.ExitSystem(SystemEntry.StaffController);
            ControllerManager.ExitSystem(SystemEntry.PrisonController);
        }
        #endregion

        #region 场景加载
        /// <summary>
        /// 进入场景时褥草监听 退出场景移除监听
        /// </summary>
        private void RegisterSceneEvent()
        {
            // Each pair here must be mirrored in UnRegisterSceneEvent with the same delegate.
            // FurZoomEvent has two handlers, zoom and flash. NotifyShowFurnitureReputationBubble
            // serves two event types and tells them apart by casting.
            EventEmitter.Register(typeof(RegionStateChangeEvent), NotifyRegionOpen);
            EventEmitter.Register(typeof(RoomStateChangeEvent), NotifyRoomOpen);
            EventEmitter.Register(typeof(FurLvUpEvent), NotifyFurnitureOpen);
            EventEmitter.Register(typeof(CameraZoomTargetEvent), NotifyCameraZoomTarget);
            EventEmitter.Register(typeof(CameraFollowTargetEvent), NotifyCameraFollowTarget);
            EventEmitter.Register(typeof(CameraResumeEvent), NotifyCameraResume);
            EventEmitter.Register(typeof(CameraShakeEvent), NotifyShakeEvent);
            EventEmitter.Register(typeof(FurZoomEvent), NotifyZoomFurniture);
            EventEmitter.Register(typeof(RoomZoomEvent), NotifyZoomRoom);
            EventEmitter.Register(typeof(RegionZoomEvent), NotifyZoomRegion);
            EventEmitter.Register(typeof(CreateTrashEvent), NotifyCreateTrash);
            EventEmitter.Register(typeof(FurZoomEvent), NotifyFurFlash);
            EventEmitter.Register(typeof(FurnitureExitFlashEvent), NotifyFurOutFlash);
            EventEmitter.Register(typeof(ShowFurUpgradeEffectEvent), NotifyShowFurUpgradeEff);
            EventEmitter.Register(typeof(FurnitureShowReputationEvent), NotifyShowFurnitureReputationBubble);
            EventEmitter.Register(typeof(BehaviorChangeEvent), NotifyShowFurnitureReputationBubble);
            EventEmitter.Register(typeof(MainCamEnableEvent), NotifySetMainCamEnable);
        }

        private void UnRegisterSceneEvent()
        {
            // Lists the same type and handler pairs as RegisterSceneEvent. A pair left registered
            // would keep calling into a cleared scene.
            EventEmitter.Unregister(typeof(RegionStateChangeEvent), NotifyRegionOpen);
            EventEmitter.Unregister(typeof(RoomStateChangeEvent), NotifyRoomOpen);
            EventEmitter.Unregister(typeof(FurLvUpEvent), NotifyFurnitureOpen);
            EventEmitter.Unregister(typeof(CameraZoomTargetEvent), NotifyCameraZoomTarget);
            EventEmitter.Unregister(typeof(CameraFollowTargetEvent), NotifyCameraFollowTarget);
            EventEmitter.Unregister(typeof(CameraResumeEvent), NotifyCameraResume);
            EventEmitter.Unregister(typeof(CameraShakeEvent), NotifyShakeEvent);
            EventEmitter.Unregister(typeof(FurZoomEvent), NotifyZoomFurniture);
            EventEmitter.Unregister(typeof(RoomZoomEvent), NotifyZoomRoom);
            EventEmitter.Unregister(typeof(RegionZoomEvent), NotifyZoomRegion);
            EventEmitter.Unregister(typeof(CreateTrashEvent), NotifyCreateTrash);
            EventEmitter.Unregister(typeof(FurZoomEvent), NotifyFurFlash);
            EventEmitter.Unregister(typeof(FurnitureExitFlashEvent), NotifyFurOutFlash);
            EventEmitter.Unregister(typeof(ShowFurUpgradeEffectEvent), NotifyShowFurUpgradeEff);
            EventEmitter.Unregister(typeof(FurnitureShowReputationEvent), NotifyShowFurnitureReputationBubble);
            EventEmitter.Unregister(typeof(BehaviorChangeEvent), NotifyShowFurnitureReputationBubble);
            EventEmitter.Unregister(typeof(MainCamEnableEvent), NotifySetMainCamEnable);
        }

        /// <summary>
        /// Scene names successfully loaded by LoadTerrain.
        /// </summary>
        private HashSet<string> _loadedSceneAssetsName = new HashSet<string>(4);
        /// <summary>
        /// Navigation graph asset paths, released in ClearScene.
        /// </summary>
        private HashSet<string> _sceneGraphName = new HashSet<string>(4);
        private HashSet<AstarPath> _astarPath = new HashSet<AstarPath>(4);
        private Dictionary<string, GameObject> _loadedStaticBuildings = new Dictionary<string, GameObject>(4);
        /// <summary>
        /// Region entities by region config id. LoadRegion uses the count as its completion test,
        /// and SetAllTrashPointByStart walks the entries.
        /// </summary>
        private Dictionary<uint, EntityRegion> _regionDict = new Dictionary<uint, EntityRegion>(4);
        /// <summary>
        /// Room entities by room id. LoadRoom compares the count with its expected total.
        /// </summary>
        private Dictionary<uint, EntityRoom> _roomDict = new Dictionary<uint, EntityRoom>(4);
        /// <summary>
        /// Furniture entities of level 1 and up, keyed by room id and then slot index.
        /// </summary>
        private Dictionary<uint, Dictionary<int, EntityFurniture>> _furnituresDict = new Dictionary<uint, Dictionary<int, EntityFurniture>>(4);
        /// <summary>
        /// Level-0 placeholder models for furniture types whose ifExistLv0 names a prefab, keyed by
        /// room id and then slot index. A placeholder is freed when its slot reaches level 1.
        /// </summary>
        private Dictionary<uint, Dictionary<int, Entity>> _furnituresLv0Dict = new Dictionary<uint, Dictionary<int, Entity>>(4);
        
        /// <summary>
        /// Builds an ordered list of steps and passes it, with a final callback, to
        /// AsyncHelper.Waterfall. Each step receives a callback to report an int result code. Every
        /// step logs when the code is FAILED and passes the code on. The last step reports SUCCESS
        /// without doing any work.
        /// </summary>
        private void LoadScene(string sceneName)
        {
            // The step list is taken from a pool. Each entry is an Action that takes the callback
            // it must call with its result.
            CapList<Action<Action<int>>>  loadStepAlloc = CapacitiblePool<CapList<Action<Action<int>>>>.Alloc(8);
            loadStepAlloc.Add((cb) =>
            {
                BubbleManager.Init(callBack =>
                {
                    cb(0);
                });
            });

            loadStepAlloc.Add((cb) =>
            {
                LoadTerrain(sceneName, (result) =>
                {
                    if (result == (int)LocalCode.FAILED)
                    {
                        ULogger.Error(ULogModule.None, $"加载场景{sceneName}地形失败");
                    }

                    cb(result);
                });
            });

            loadStepAlloc.Add((cb) =>
            {
                SceneSetting(sceneName, (result) =>
                {
                    if (result == (int)LocalCode.FAILED)
                    {
                        ULogger.Error(ULogModule.None, $"加载场景{sceneName}设置失败");
                    }

                    cb(result);
                });
            });

            loadStepAlloc.Add((cb) =>
            {
                LoadPathFinding(sceneName, (result) =>
                {
                    if (result == (int)LocalCode.FAILED)
                    {
                        ULogger.Error(ULogModule.None, $"加载场景{sceneName}寻路失败");
                    }

                    cb(result);
                });
            });

            loadStepAlloc.Add((cb) =>
            {
                LoadStaticBuildings(sceneName, (result) =>
                {
                    if (result == (int)LocalCode.FAILED)
                    {
                        ULogger.Error(ULogModule.None, $"加载场景{sceneName}静态建筑失败");
                    }

                    cb(result);
                });
            });

            loadStepAlloc.Add((cb) =>
            {
                LoadRegion(sceneName, (result) =>
                {
                    if (result == (int)LocalCode.FAILED)
                    {
                        ULogger.Error(ULogModule.None, $"加载场景{sceneName}区域失败");
                    }

                    cb(result);
                });
            });

            loadStepAlloc.Add((cb) =>
            {
                // The game timer and TimeTable are set up here, ahead of room loading.
                // OpenMainSystem sets them up again after the chain succeeds.
                GameTimerManager.Instance.InitGameTimer();
                TimeTable.Init(_sceneModel.CurSceneCfg.id);
                LoadRoom(sceneName, (result) =>
                {
                    if (result == (int)LocalCode.FAILED)
                    {
                        ULogger.Error(ULogModule.None, $"加载场景{sceneName}房间失败");
                    }

                    cb(result);
                });
            });

            loadStepAlloc.Add((cb) =>
            {
                LoadFurniture(sceneName, (result) =>
                {
                    if (result == (int)LocalCode.FAILED)
                    {
                        ULogger.Error(ULogModule.None, $"加载场景{sceneName}家具失败");
                    }

                    cb(result);
                });
            });

            loadStepAlloc.Add((cb) =>
            {
                LanguageUtility.LoadFontNumber(sceneName, (result) =>
                {
                    if (result == (int)LocalCode.FAILED)
                    {
                        ULogger.Error(ULogModule.None, $"加载场景{sceneName}数字字体失败");
                    }

                    cb(result);
                });
            });

            loadStepAlloc.Add((cb) =>
            {
                cb((int)LocalCode.SUCCESS);
            });

            // Systems, scene events, trash timers, trash points and room attributes are set up
            // only when the code is SUCCESS. OpenMainSystem runs first, so the camera and UI exist
            // before any registered handler can fire.
            AsyncHelper.Waterfall(loadStepAlloc, (code) =>
            {
                if (code == (int)LocalCode.SUCCESS)
                {
                    OpenMainSystem();
                    RegisterSceneEvent();
                    _roomModel.InitTrashTimer();
                    // Depends on _regionDict and on region and room entities being loaded, which
                    // the earlier steps provide.
                    SetAllTrashPointByStart();
                    _sceneModel.UpdateAllRoomAttribute();
                }
            });
        }

        /// <summary>
        /// Loads the scene through SceneMgr. On success it records the name and reports SUCCESS.
        /// </summary>
        private void LoadTerrain(string sceneName, Action<int> callback)
        {
            SceneMgr.LoadScene(sceneName, null, MatQuality.HI, LoaderMgr.ClearFlag.All, (callBack) => {
                if (callBack == (int)LocalCode.SUCCESS)
                {
                    _loadedSceneAssetsName.Add(sceneName);
                    callback((int)LocalCode.SUCCESS);
                }
            });
        }

        /// <summary>
        /// Sends two analytics events, then turns the UI camera into a URP overlay and adds it to
        /// the scene camera's stack, so the UI draws over the scene. This step reports SUCCESS
        /// unconditionally.
        /// </summary>
        private void SceneSetting(string sceneName, Action<int> callback)
        {
            // The JSON payload carries the scene name as scene_id and the second item of
            // GetGameTime() as game_times.
            GameAnalytics.NewBusinessEvent("into_scene", $"{{\"scene_id\":\"{sceneName}\",\"game_times\":{GameTimerManager.Instance.GetGameTime().Item2}}}");
            
            GameAnalytics.NewBusinessEvent("init", "{\"success\":\"1\"}");
            
            UINode.UiCamera.SetCameraRenderType(CameraRenderType.Overlay);
            SceneMgr.CurSceneRoot.GetComponentInChildren<Camera>().AddCameraToCameraStack(UINode.UiCamera, -1);
            callback((int)LocalCode.SUCCESS);
        }

        /// <summary>
        /// Loads the scene's navigation graph and gives it to the AstarPath component under Map/A*
        /// as cached startup data, then loads the graph from that cache. The path is recorded
        /// before loading, so ClearScene releases it. The load's result code is passed on whether
        /// or not it succeeded.
        /// </summary>
        private void LoadPathFinding(string sceneName, Action<int> callback)
        {
            //寻路文件
            var graphName = $"Other/NavGraph/{sceneName}.bytes";
            _sceneGraphName.Add(graphName);
            LoaderMgr.LoadAsync(graphName, LoadingSetting.Instance.GetLoadDatas, LoaderMgr.Channel.Data, LoaderMgr.Priority.HIGHT_PRIORITY, false, (code, obj) => {
                if (code == (int)LocalCode.SUCCESS)
                {
                    TextAsset graphCache = obj as TextAsset;
                    var astarPath = SceneMgr.CurSceneRoot.transform.Find("Map/A*").GetComponent<AstarPath>();
                    astarPath.data.file_cachedStartup = graphCache;
                    astarPath.data.LoadFromCache();
                    _astarPath.Add(astarPath); 
                }
                callback.Invoke(code);
            }, null, float.MaxValue);
        }
        /// <summary>
        /// Instantiates each static-building prefab listed in the scene config and attaches it
        /// under the StaticScene node. A null list counts as success.
        /// </summary>
        private void LoadStaticBuildings(string sceneName, Action<int> callback)
        {
            if (_sceneModel.CurSceneCfg.staticBuilding == null)
            {
                callback.Invoke((int)LocalCode.SUCCESS);
                return;
            }

            foreach (string prefab in _sceneModel.CurSceneCfg.staticBuilding)
            {
                LoaderMgr.LoadAsync(prefab, LoadingSetting.Instance.GetLoadScene, LoaderMgr.Channel.Scene, LoaderMgr.Priority.SCENE_DATA, false, (code, obj) => {
                    if (obj != null)
                    {
                        GameObject loadedPrefab = LoaderMgr.InstanceSync(obj) as GameObject;
                        _loadedStaticBuildings.TryAdd(sceneName, loadedPrefab);

                        loadedPrefab.transform.Attach(SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>("StaticScene"));
                    }
                }, null, float.MaxValue);
            }
            callback.Invoke((int)LocalCode.SUCCESS);
        }

        /// <summary>
        /// Creates an entity for every region that is not locked. The expected count is taken
        /// first, and the step reports SUCCESS when _regionDict reaches it. With four regions, one
        /// of them locked, the third added region completes the step.
        /// </summary>
        private void LoadRegion(string sceneName, Action<int> callback)
        {
            int maxCount = 0;
            foreach (var region in _sceneModel.CurSceneData.regions)
            {
                if (region.Value.state != BuildStates.Lock)
                {
                    maxCount++;
                }
            }

            Action loadDone = null;
            foreach (var region in _sceneModel.CurSceneData.regions)
            {
                var regionData = region.Value;
                if (regionData.state != BuildStates.Lock)
                {
                    Tables.tRegion regionCfg = Tables.tRegion.FindItemByID(regionData.regionId);
                    // The prefab name is object_name formatted with the numeric build state, so
                    // each state has its own model. A pattern ending in {0} with state value 2
                    // ends in 2.
                    string prefabName = string.Format(regionCfg.object_name, (int)regionData.state);

                    EntityManager.CreatEntity(Entity.EntityType.Region, prefabName, regionCfg.id, (code, entity) => {
                        if (code != (int)LocalCode.SUCCESS)
                        {
                            ULogger.DbgWithColor(ULogModule.None, Color.red, string.Format("加载区域实体{0}失败", regionCfg.id));
                            return;
                        }

                        Transform parent = SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>("Point_root/" + regionCfg.point);
                        EntityRegion regionEntity = entity as EntityRegion;
                        if (regionEntity != null)
                        {
                            regionEntity.AttachTo(parent);

                            // Open regions get no click handler. The handler re-reads region data
                            // at click time, so it reflects later state changes.
                            if (regionData.state != BuildStates.Open)
                            {
                                regionEntity.SetClickCallback(() =>
                                {
                                    var regionData1 = _sceneModel.GetRegionData(regionCfg.id);
                                    OnClickRoom(regionData1, null, BuildViewOpenWay.Region);
                                });
                            }

                            // UnBuilt regions show their localized build name on the BuildingName
                            // text under eff_building001_cross. Building regions are registered
                            // with the scene model.
                            if (regionData.state == BuildStates.UnBuilt)
                            {
                                regionEntity.GameObject.FindByType<TextMeshPro>("eff_building001_cross/BuildingName").text = LanguageUtility.ToWords(regionCfg.build_name);
                            }
                            if (regionData.state == BuildStates.Building)
                            {
                                _sceneModel.AddBuildingEntity(regionData.regionId);
                            }
                            _regionDict.Add(regionCfg.id, regionEntity);

                            if (_regionDict.Count == maxCount)
                            {
                                if (loadDone == null)
                                {
                                    loadDone = () => callback((int)LocalCode.SUCCESS);
                                }
                                loadDone();
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Creates entities for every room in Open regions, whatever the room's own state, locked
        /// rooms included. The step completes when _roomDict reaches the total counted up front.
        /// </summary>
        private void LoadRoom(string sceneName, Action<int> callback)
        {
            int maxCount = 0;
            foreach (var region in _sceneModel.CurSceneData.regions)
            {
                if (region.Value.state == BuildStates.Open)
                {
                    maxCount += region.Value.rooms.Count();
                }
            }

            Action loadDone = null;
            foreach (var region in _sceneModel.CurSceneData.regions)
            {
                if (region.Value.state == BuildStates.Open)
                {
                    foreach (var room in region.Value.rooms)
                    {
                        var roomData = room.Value;

                        Tables.tRoom roomCfg = roomData.RoomConfig();
                        string prefabName = string.Format(roomCfg.object_name, (int)roomData.state);
                        uint roomId = roomData.roomId;
                        EntityManager.CreatEntity(Entity.EntityType.Room, prefabName, roomId, (code, entity) => {
                            if (code != (int)LocalCode.SUCCESS)
                            {
                                ULogger.DbgWithColor(ULogModule.None, Color.red, string.Format("加载房间{0}失败", roomId));
                                return;
                            }

                            Transform parent = SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>("Point_root/" + roomCfg.point);
                            EntityRoom roomEntity = entity as EntityRoom;
                            if (roomEntity != null)
                            {
                                roomEntity.AttachTo(parent);
                                // Links the room to the key of the region that contains it.
                                roomEntity.SetRegion(region.Key);
                                // Locked rooms get no click handler. Others re-read room and
                                // region data when clicked.
                                if (roomData.state != BuildStates.Lock)
                                {
                                    roomEntity.SetClickCallback(() =>
                                    {
                                        var roomData1 = _sceneModel.GetRoomData(roomId);
                                        var regionData1 = _sceneModel.GetRegionData(roomData1.regionId);
                                        OnClickRoom(regionData1, roomData1, BuildViewOpenWay.Room);
                                    });
                                }

                                if (roomData.state == BuildStates.Building)
                                {
                                    _sceneModel.AddBuildingEntity(roomData.roomId);
                                }

                                if(roomData.state == BuildStates.UnBuilt)
                                {
                                    roomEntity.GameObject.FindByType<TextMeshPro>("eff_building001_cross/BuildingName").text = LanguageUtility.ToWords(roomCfg.build_name);
                                }
                            }

                            _roomDict.Add(roomId, roomEntity);
                            if (_roomDict.Count == maxCount)
                            {
                                if (loadDone == null)
                                {
                                    loadDone = () => callback((int)LocalCode.SUCCESS);
                                }
                                loadDone();
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Counts the models to expect, then creates them. A level-0 slot whose type has an
        /// ifExistLv0 prefab gets a placeholder Base entity. A slot at level 1 or more gets a
        /// Furniture entity chosen by type, level and scene. Only Open rooms in Open regions are
        /// used. update() counts finished creations and reports SUCCESS when the count matches;
        /// three level-1 slots plus one placeholder slot give maxCount 4.
        /// </summary>
        private void LoadFurniture(string sceneName, Action<int> callback)
        {
            int maxCount = 0;
            int count = 0;

            foreach (var region in _sceneModel.CurSceneData.regions)
            {
                if(region.Value.state == BuildStates.Open)
                {
                    foreach (var room in region.Value.rooms)
                    {
                        if(room.Value.state == BuildStates.Open && room.Value.listFurData != null)
                        {
                            // Slot keys are probed from 0 up to Count-1, the same way the creation
                            // loop below does.
                            for (int i = 0; i < room.Value.listFurData.Count; i++)
                            {
                                // A missing slot index is skipped, as in the loading loop below.
                                if (!room.Value.listFurData.TryGetValue(i, out var furData))
                                    continue;
                                if (furData.level != 0 || Tables.tFurnitureType.FindItemByID(furData.typeId).ifExistLv0 != 0)
                                {
                                    maxCount++;
                                }
                            }
                        }
                    }
                }
            }

            // Shared by both branches below. Each completed creation calls it once.
            Action update = () =>
            {
                count++;
                if (count == maxCount && callback != null)
                {
                    callback.Invoke((int)LocalCode.SUCCESS);
                }
            };
            foreach (var region in _sceneModel.CurSceneData.regions)
            {
                if (region.Value.state == BuildStates.Open)
                {
                    foreach (var room in region.Value.rooms)
                    {
                        var roomData = room.Value;
                        if (roomData.state == BuildStates.Open && roomData.listFurData != null)
                        {
                            for (int i = 0; i < roomData.listFurData.Count; i++)
                            {
                                Furniture furData = null;
                                if (roomData.listFurData.ContainsKey(i))
                                {
                                    furData = roomData.listFurData[i];
                                }
                                else
                                {
                                    ULogger.DbgWithColor(ULogModule.None, Color.red, string.Format("Furniture Index:{0} in room {1} not found", i, roomData.roomId));
                                    continue;
                                }
                                uint roomId = roomData.roomId;
                                // Copies of the loop variables. A for loop shares one i across
                                // iterations, so a callback that read i later would see a
                                // different value.
                                int index = i;
                                // A level-0 slot without a placeholder prefab creates nothing,
                                // matching the count above.
                                if (furData.level == 0)
                                {
                                    Tables.tFurnitureType furnitureType = Tables.tFurnitureType.FindItemByID(furData.typeId);
                                    if (furnitureType.ifExistLv0 != 0)
                                    {
                                        string path = Tables.tFurniturePrefab.FindItemByID(furnitureType.ifExistLv0).prefab;
                                        EntityManager.CreatEntity(Entity.EntityType.Base, path, 0, (code, entity) =>
                                        {
                                            // The slot point is Point_root/<room
                                            // point>/<tFurPoint[index]>, so the slot index also
                                            // indexes the room's tFurPoint array.
                                            Transform parent = SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>(
                                                "Point_root/" + roomData.RoomConfig().point + "/" + roomData.RoomConfig().tFurPoint[index]);
                                            entity.GameObject.transform.Attach(parent);

                                            if (_furnituresLv0Dict.ContainsKey(roomId))
                                            {
                                                _furnituresLv0Dict[roomId].Add(index, entity);
                                            }
                                            else
                                            {
                                                _furnituresLv0Dict.Add(roomId, new Dictionary<int, Entity>());
                                                _furnituresLv0Dict[roomId].Add(index, entity);
                                            }
                                            update();
                                        });
                                    }
                                }
                                else
                                {
                                    // tFurniture.GetConfig picks the row for this type and level
                                    // in the current scene. That row's prefab id then selects the
                                    // tFurniturePrefab path.
                                    var furCfg = Peldatia.Game.Tables.tFurniture.GetConfig((int)furData.typeId, (int)furData.level, _sceneModel.CurSceneData.sceneId);
                                    var prefabCfg = Peldatia.Game.Tables.tFurniturePrefab.FindItemByID(furCfg.prefab);
                                    
                                    string path = prefabCfg.prefab;
                                    EntityManager.CreatEntity(Entity.EntityType.Furniture, path, furCfg.id, (code, entity) =>
                                    {
                                        if (code != (int)LocalCode.SUCCESS)
                                        {
                                            ULogger.DbgWithColor(ULogModule.None, Color.red, string.Format("加载家具{0}失败", furCfg.id));
                                            return;
                                        }

                                        Transform parent = SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>("Point_root/" + roomData.RoomConfig().point + "/" + roomData.RoomConfig().tFurPoint[index]);
                                        EntityFurniture furnitureEntity = entity as EntityFurniture;
                                        if (furnitureEntity != null)
                                        {
                                            furnitureEntity.AttachTo(parent);
                                            // SetRoom stores the room and slot on the entity, so
                                            // handlers can map it back to model data through
                                            // roomId and furIndex.
                                            furnitureEntity.SetRoom(roomId, index);
                                            if (_furnituresDict.ContainsKey(roomId))
                                            {
                                                _furnituresDict[roomId].Add(index, furnitureEntity);
                                            }
                                            else
                                            {
                                                _furnituresDict.Add(roomId, new Dictionary<int, EntityFurniture>());
                                                _furnituresDict[roomId].Add(index, furnitureEntity);
                                            }
                                            update();
                                        }
                                    });
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Frees in this order: event handlers first, so nothing reacts during teardown; then
        /// decorative items, the shared upgrade effect, placeholders, furniture, rooms, regions,
        /// static buildings, navigation assets, bubbles and the scene; the loader cache last.
        /// </summary>
        private void ClearScene()
        {
            UnRegisterSceneEvent();
            ClearSpItems();
            // The upgrade effect is created on first use and then reused, so it is freed here once
            // per scene.
            if (_upgradeEffectObj != null)
            {
                _upgradeEffectObj.Free();
                _upgradeEffectObj = null;
            }
            foreach (var rooms in _furnituresLv0Dict)
            {
                foreach (var furs in rooms.Value)
                {
                    furs.Value.Free();
                }
            }
            _furnituresLv0Dict.Clear();
            foreach (var rooms in _furnituresDict)
            {
                foreach (var furs in rooms.Value)
                {
                    furs.Value.Free();
                }
            }
            _furnituresDict.Clear();
            foreach (var rooms in _roomDict)
            {
                rooms.Value.Free();
            }
            _roomDict.Clear();
            foreach (var regions in _regionDict)
            {
                regions.Value.Free();
            }
            _regionDict.Clear();

            foreach (var staticBuildings in _loadedStaticBuildings)
            {
                LoaderMgr.DestorySync(staticBuildings.Value);
            }
            _loadedStaticBuildings.Clear();

            _astarPath.Clear();

            foreach (var asset in _sceneGraphName)
            {
                LoaderMgr.ReleaseAsset(asset);
            }
            _sceneGraphName.Clear();
            
            BubbleManager.FreeAll();

            SceneMgr.ClearScene();

            _sceneGraphName.Clear();

            LoaderMgr.ClearCache(LoaderMgr.ClearFlag.All);
        }
        #endregion


        #region 家具/房间/区域 模型修改
        /// <summary>
        /// Shader colour property set on the flash material: white for a loaded model, green for a
        /// preview.
        /// </summary>
        private const string _flashColor = "_FlashColor";
        /// <summary>
        /// Keyed roomId_index. True while a flash for that slot is being set up, which makes a
        /// repeated request return early.
        /// </summary>
        private Dictionary<string, bool> _furnitureProcessing = new Dictionary<string, bool>();
        /// <summary>
        /// Parallel to _flashRenderer: _furnitureMaterial[i] is the original material of
        /// _flashRenderer[i], which FurOut uses to restore it.
        /// </summary>
        private List<Material> _furnitureMaterial = new List<Material>(4);
        private List<Renderer> _flashRenderer = new List<Renderer>(4);
        private readonly string _upgradeEffect = "Effect/Prefabs/eff_object001_smoke.prefab";
        /// <summary>
        /// Temporary level-1 model shown in an empty slot during a flash. FurOut frees it.
        /// </summary>
        private Entity _furniturePreview;

        /// <summary>
        /// Swaps a region's model to match its current state. With no entity yet, one is created.
        /// Otherwise PreChangeGameObject runs, and the new prefab is loaded and bound to the same
        /// entity, keeping its dictionary entry. Both paths attach to the region point, add a click
        /// handler unless the state is Open or Lock, register trash positions when Open, label
        /// UnBuilt regions, call the optional callback and emit BuildingModelChangeDoneEvent.
        /// </summary>
        private void ChangeRegionModel(RegionData regionData, Action callback = null)
        {
            EntityRegion region = null;
            string path = string.Format((regionData.RegionConfig() as Peldatia.Game.Tables.tRegion).object_name, (int)regionData.state);
            uint regionId = regionData.regionId;

            if (!_regionDict.ContainsKey(regionId))
            {
                EntityManager.CreatEntity(Entity.EntityType.Region, path, regionId, (code, entity) =>
                {
                    // Appending the object id gives each instance a distinct name in the
                    // hierarchy.
                    entity.GameObject.name = path + entity.ObjectId.ToString();
                    region = entity as EntityRegion;
                    Transform parent = SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>("Point_root/" + regionData.RegionConfig().point);
                    region.AttachTo(parent);

                    if (regionData.state != BuildStates.Open && regionData.state != BuildStates.Lock)
                    {
                        region.SetClickCallback(() =>
                        {
                            OnClickRoom(regionData, null, BuildViewOpenWay.Region);
                        });
                    }

                    _regionDict.Add(regionId, region);

                    if (regionData.state == BuildStates.Open)
                    {
                        _roomModel.AddTrashPositionByEntity(regionId, region);
                    }

                    if(regionData.state == BuildStates.UnBuilt)
                    {
                        region.GameObject.FindByType<TextMeshPro>("eff_building001_cross/BuildingName").text = LanguageUtility.ToWords(regionData.RegionConfig().build_name);
                    }

                    // The callback is nulled after use so this closure cannot run it twice.
                    callback?.Invoke();
                    callback = null;

                    EventCollection.BuildingModelChangeDoneEvent.buildingId = regionId;
                    EventCollection.BuildingModelChangeDoneEvent.entityType = Entity.EntityType.Region;
                    EventCollection.BuildingModelChangeDoneEvent.state = regionData.state;
                    EventEmitter.Emit(EventCollection.BuildingModelChangeDoneEvent);
                });
            }
            else
            {
                region = _regionDict[regionId];

                region.PreChangeGameObject();

                LoaderMgr.LoadAsync(path, LoadingSetting.Instance.GetLoadAppearence, LoaderMgr.Channel.Appearence, LoaderMgr.Priority.HIGHT_PRIORITY, false, (code, obj) => {
                    if (code == (int)LocalCode.SUCCESS)
                    {
                        GameObject loadedPrefab = LoaderMgr.InstanceSync(obj) as GameObject;
                        Transform parent = SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>("Point_root/" + regionData.RegionConfig().point);
                        region.BindObject(loadedPrefab);
                        region.AttachTo(parent);

                        if (regionData.state != BuildStates.Open && regionData.state != BuildStates.Lock)
                        {
                            region.SetClickCallback(() =>
                            {
                                OnClickRoom(regionData, null, BuildViewOpenWay.Region);
                            });
                        }

                        if (regionData.state == BuildStates.Open)
                        {
                            _roomModel.AddTrashPositionByEntity(regionId, region);
                        }

                        if (regionData.state == BuildStates.UnBuilt)
                        {
                            region.GameObject.FindByType<TextMeshPro>("eff_building001_cross/BuildingName").text = LanguageUtility.ToWords(regionData.RegionConfig().build_name);
                        }

                        callback?.Invoke();
                        callback = null;

                        EventCollection.BuildingModelChangeDoneEvent.buildingId = regionId;
                        EventCollection.BuildingModelChangeDoneEvent.entityType = Entity.EntityType.Region;
                        EventCollection.BuildingModelChangeDoneEvent.state = regionData.state;
                        EventEmitter.Emit(EventCollection.BuildingModelChangeDoneEvent);
                    }
                }, null, float.MaxValue);
            }
        }

        /// <summary>
        /// Same pattern as ChangeRegionModel, applied to rooms, with two differences. Every state
        /// gets a click handler. CheckFurnitureUnlockByRoomOpen runs before the callback and the
        /// done event, so an opened room's furniture starts loading first.
        /// </summary>
        private void ChangeRoomModel(RoomData roomData, Action callback = null)
        {
            EntityRoom room = null;
            string path = string.Format((roomData.RoomConfig() as Peldatia.Game.Tables.tRoom).object_name, (int)roomData.state);
            uint roomId = roomData.roomId;
            if (!_roomDict.ContainsKey(roomId))
            {
                EntityManager.CreatEntity(Entity.EntityType.Room, path, roomId, (code, entity) =>
                {
                    entity.GameObject.name = path + entity.ObjectId.ToString();
                    room = entity as EntityRoom;
                    Transform parent = SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>("Point_root/" + roomData.RoomConfig().point);
                    room.AttachTo(parent);
                    // Only the new-entity path sets the region. A swapped model keeps the region
                    // set when the entity was created.
                    room.SetRegion(roomData.regionId);
                    room.SetClickCallback(() =>
                    {
                        var roomData1 = _sceneModel.GetRoomData(roomId);
                        var regionData = _sceneModel.GetRegionData(roomData1.regionId);
                        OnClickRoom(regionData, roomData1, BuildViewOpenWay.Room);
                    });

                    _roomDict.Add(roomId, room);
                    if (roomData.state == BuildStates.Open)
                    {
                        _roomModel.AddTrashPositionByEntity(roomData.regionId, room);
                    }

                    if(roomData.state == BuildStates.UnBuilt)
                    {
                        room.GameObject.FindByType<TextMeshPro>("eff_building001_cross/BuildingName").text = LanguageUtility.ToWords(roomData.RoomConfig().build_name);
                    }

                    CheckFurnitureUnlockByRoomOpen(roomData);

                    callback?.Invoke();
                    callback = null;

                    EventCollection.BuildingModelChangeDoneEvent.buildingId = roomId;
                    EventCollection.BuildingModelChangeDoneEvent.entityType = Entity.EntityType.Room;
                    EventCollection.BuildingModelChangeDoneEvent.state = roomData.state;
                    EventEmitter.Emit(EventCollection.BuildingModelChangeDoneEvent);
                });
            }
            else
            {
                room = _roomDict[roomId];

                room.PreChangeGameObject();

                LoaderMgr.LoadAsync(path, LoadingSetting.Instance.GetLoadAppearence, LoaderMgr.Channel.Appearence, LoaderMgr.Priority.HIGHT_PRIORITY, false, (code, obj) => {
                    if (code == (int)LocalCode.SUCCESS)
                    {
                        GameObject loadedPrefab = LoaderMgr.InstanceSync(obj) as GameObject;
                        room.BindObject(loadedPrefab);
                        Transform parent = SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>("Point_root/" + roomData.RoomConfig().point);
                        room.AttachTo(parent);
                        room.SetClickCallback(() =>
                        {
                            var roomData1 = _sceneModel.GetRoomData(roomId);
                            var regionData = _sceneModel.GetRegionData(roomData1.regionId);
                            OnClickRoom(regionData, roomData1, BuildViewOpenWay.Room);
                        });

                        if (roomData.state == BuildStates.Open)
                        {
                            _roomModel.AddTrashPositionByEntity(roomData.regionId, room);
                        }

                        if(roomData.state == BuildStates.UnBuilt)
                        {
                            room.GameObject.FindByType<TextMeshPro>("eff_building001_cross/BuildingName").text = LanguageUtility.ToWords(roomData.RoomConfig().build_name);
                        }

                        CheckFurnitureUnlockByRoomOpen(roomData);

                        callback?.Invoke();
                        callback = null;

                        EventCollection.BuildingModelChangeDoneEvent.buildingId = roomId;
                        EventCollection.BuildingModelChangeDoneEvent.entityType = Entity.EntityType.Room;
                        EventCollection.BuildingModelChangeDoneEvent.state = roomData.state;
                        EventEmitter.Emit(EventCollection.BuildingModelChangeDoneEvent);
                    }
                }, null, float.MaxValue);
            }
        }

        /// <summary>
        /// Turns a click on a region or room into a UI system to open, a click event and a camera
        /// zoom. UnBuilt opens RoomBuilding, Building opens BuildFaster, Open opens RoomInfo, and
        /// Lock does nothing. All clicks are ignored during a prison riot.
        /// </summary>
        private void OnClickRoom(RegionData regionData, RoomData roomData, BuildViewOpenWay openWay)
        {
            if(PrisonsController.IsRiot)
            {
                return;
            }

            // LoginModule marks that no system was chosen; the test below returns in that case.
            SystemEntry systemEntry = SystemEntry.LoginModule;
            switch (openWay)
            {
                case BuildViewOpenWay.Region:
                    switch (regionData.state)
                    {
                        case BuildStates.Lock:
                            return;
                        case BuildStates.UnBuilt:
                            systemEntry = SystemEntry.RoomBuilding;
                            break;
                        case BuildStates.Building:
                            systemEntry = SystemEntry.BuildFaster;
                            break;
                        case BuildStates.Open:
                            systemEntry = SystemEntry.RoomInfo;
                            break;
                    }
                    break;
                case BuildViewOpenWay.Room:
                    switch (roomData.state)
                    {
                        case BuildStates.Lock:
                            return;
                        case BuildStates.UnBuilt:
                            systemEntry = SystemEntry.RoomBuilding;
                            break;
                        case BuildStates.Building:
                            systemEntry = SystemEntry.BuildFaster;
                            break;
                        case BuildStates.Open:
                            systemEntry = SystemEntry.RoomInfo;
                            break;
                    }
                    break;
            }

            if (systemEntry == SystemEntry.LoginModule)
            {
                return;
            }

            // A BlackHouse room whose entity has a BlackHouseCount above 0 opens
            // BlackHouseAdController with the room's config id instead of the chosen system. This
            // is skipped while the guide is on and the guide group whose id is stored in the
            // global table is unfinished. Region clicks pass a null roomData and skip this branch.
            if (roomData != null && roomData.RoomConfig().roomtype == eRoomType.BlackHouse && (EntityManager.GetEntityByConfigId(roomData.roomId) as EntityRoom).BlackHouseCount > 0)
            {
                if (SystemSetting.Instance.UseGuide && !GamePlayer.GetModel<Peldatia.Game.GuideModel>().GuideData.finishedGuideGroupIds.Contains(Tables.tGlobal.FindItemByID(40009).intValue))
                {
                    return;
                }
                if(!ControllerManager.SystemIsOpened(SystemEntry.BlackHouseAdController))
                {
                    AudioT.PlayGeneralAudio(4);
                    ControllerManager.OpenSystem(SystemEntry.BlackHouseAdController, (int)roomData.RoomConfig().id);
                }               
                return;
            }

            // Rooms whose config type is 2 do nothing further when clicked directly.
            if (openWay == BuildViewOpenWay.Room && (roomData.RoomConfig() as Peldatia.Game.Tables.tRoom).type == 2)
            {
                return;
            }

            // If the chosen system is already open the click does nothing more: no repeated sound,
            // event or zoom.
            if (!ControllerManager.SystemIsOpened(systemEntry))
            {
                AudioT.PlayGeneralAudio(4);
                EventCollection.ClickRegionOrRoomEvent.openWay = openWay;
                EventCollection.ClickRegionOrRoomEvent.entry = systemEntry;
                EventCollection.ClickRegionOrRoomEvent.regionId = regionData != null ? regionData.regionId : 0;
                EventCollection.ClickRegionOrRoomEvent.roomId = roomData != null ? roomData.roomId : 0;
                // A room click carries the scene model's upgradable slot index; a region click
                // sends 0.
                EventCollection.ClickRegionOrRoomEvent.furIndex = openWay == BuildViewOpenWay.Region ? 0 : _sceneModel.GetUpgradableFurIndex(roomData.roomId);
                EventEmitter.Emit(EventCollection.ClickRegionOrRoomEvent);
                switch (openWay)
                {
                    case BuildViewOpenWay.Region:
                        {
                            Vector3 targetPos = EntityManager.GetEntityByConfigId(regionData.regionId).GameObject.transform.position;
                            EventCollection.CameraZoomTargetEvent.targetPos = targetPos;
                            EventCollection.CameraZoomTargetEvent.zoomType = CameraZoomType.NormalZoom;
                            EventCollection.CameraZoomTargetEvent.keepOffset = true;
                            EventEmitter.Emit(EventCollection.CameraZoomTargetEvent);
                            break;
                        }
                    case BuildViewOpenWay.Room:
                        // A room click zooms to the room's slot 0, using the model's parent if a
                        // model is loaded there.
                        Transform trans = GetFurnitureTransform(0, roomData.roomId, 0);
                        EventCollection.CameraZoomTargetEvent.targetPos = trans.position;
                        EventCollection.CameraZoomTargetEvent.zoomType = CameraZoomType.NormalZoom;
                        EventCollection.CameraZoomTargetEvent.keepOffset = true;
                        EventEmitter.Emit(EventCollection.CameraZoomTargetEvent);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Entry point for furniture model changes. byRoomBuild true suppresses the upgrade effect
        /// and jump when models load because a room opened.
        /// </summary>
        private void ChangeFurnitureModel(uint roomId, int furIndex, bool byRoomBuild = false)
        {
            ChangeFurnitureModelPlayingAni(roomId, furIndex, byRoomBuild);
        }

        /// <summary>
        /// Swaps a slot's model to the one for its current level, keeping any NPC using it and its
        /// current animation. A missing room or furniture, or level 0, returns early.
        /// </summary>
        private void ChangeFurnitureModelPlayingAni(uint roomId, int furIndex, bool byRoomBuild)
        {
            RoomData roomData = _sceneModel.GetRoomData(roomId);
            if (roomData == null)
            {
                return;
            }
            Furniture furData = _sceneModel.GetFurniture(roomId, furIndex);
            EntityFurniture entityF = null;
            EntityNPC entityNpc = null;
            if (furData == null)
            {
                return;
            }
            if (furData.level == 0)
            {
                return;
            }
            // Completing the previous jump runs its OnComplete, which restores that furniture's
            // scale and clears _upgradeSeq before a new jump can start.
            if (_upgradeSeq != null)
            {
                _upgradeSeq.Complete();
            }
            Tables.tFurnitureType tFurnitureType = Tables.tFurnitureType.FindItemByID(furData.typeId);
            // Reaching level 1 frees the slot's level-0 placeholder, so the two models don't
            // overlap.
            if (furData.level == 1 && tFurnitureType.ifExistLv0 != 0)
            {
                FreeLv0Furniture(roomId, furIndex);
            }
            // If a model exists, the NPC attached to it is detached now and reattached to the new
            // model after loading.
            if (TryGetFurnitureEntity(roomId, furIndex, out entityF))
            {
                entityNpc = entityF.CurrentEntity;
                entityNpc?.UnAttachFur(true);
            }

            Tables.tFurniture furCfg = Tables.tFurniture.GetConfig((int)furData.typeId, (int)furData.level, _sceneModel.CurSceneData.sceneId);
            Peldatia.Game.Tables.tFurniturePrefab prefabCfg = Peldatia.Game.Tables.tFurniturePrefab.FindItemByID(furCfg.prefab);
            string path = prefabCfg.prefab;
            int index = furIndex;
            // With no existing entity, entityNpc stays null, so the reattach call below does
            // nothing.
            if (entityF == null)
            {
                EntityManager.CreatEntity(Entity.EntityType.Furniture, path, furCfg.id, (code, entity) =>
                {
                    if (code != (int)LocalCode.SUCCESS)
                    {
                        ULogger.DbgWithColor(ULogModule.None, Color.red, string.Format("加载家具{0}失败", furCfg.id));
                        return;
                    }

                    Transform parent = SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>("Point_root/" + roomData.RoomConfig().point + "/" + roomData.RoomConfig().tFurPoint[index]);
                    EntityFurniture furnitureEntity = entity as EntityFurniture;
                    furnitureEntity.AttachTo(parent);
                    furnitureEntity.SetRoom(roomId, furIndex);

                    // Reattaching before RealPlayAni lets the animation replay with the NPC in
                    // place.
                    entityNpc?.ReAttachToFur(furnitureEntity);
                    furnitureEntity.RealPlayAni(furnitureEntity.CurrentAnim, entityNpc);
                    if (furnitureEntity.IsPlayingEffect)
                    {
                        furnitureEntity.PlayFurEffect(prefabCfg.furEffect);
                    }
                    if (_furnituresDict.ContainsKey(roomId))
                    {
                        _furnituresDict[roomId].Add(index, furnitureEntity);
                    }
                    else
                    {
                        _furnituresDict.Add(roomId, new Dictionary<int, EntityFurniture>());
                        _furnituresDict[roomId].Add(index, furnitureEntity);
                    }
                    if (!byRoomBuild)
                    {
                        ShowUpgradeEffect(roomId, furIndex);
                        ShowFurJumping(furnitureEntity);
                    }

                    // FurUpgradedEvent is emitted on both paths, room-build loads included.
                    EventCollection.FurUpgradedEvent.roomId = roomId;
                    EventCollection.FurUpgradedEvent.furTypeId = furCfg.furniture_id;
                    EventCollection.FurUpgradedEvent.curLv = furData.level;
                    EventEmitter.Emit(EventCollection.FurUpgradedEvent);
                });
            }
            else
            {
                LoaderMgr.LoadAsync(path, LoadingSetting.Instance.GetLoadAppearence, LoaderMgr.Channel.Appearence, LoaderMgr.Priority.HIGHT_PRIORITY, false, (code, obj) => {
                    if (code == (int)LocalCode.SUCCESS)
                    {
                        GameObject loadedPrefab = LoaderMgr.InstanceSync(obj) as GameObject;
                        Transform parent = SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>("Point_root/" + roomData.RoomConfig().point + "/" + roomData.RoomConfig().tFurPoint[index]);
                        // PreChangeGameObject runs only after the new prefab has arrived, so the
                        // old model stays visible while loading.
                        entityF.PreChangeGameObject();
                        entityF.BindObject(loadedPrefab);
                        entityF.AttachTo(parent);
                        entityNpc?.ReAttachToFur(entityF);
                        entityF.RealPlayAni(entityF.CurrentAnim, entityNpc);
                        if (entityF.IsPlayingEffect)
                        {
                            entityF.PlayFurEffect(prefabCfg.furEffect);
                        }
                        if (!byRoomBuild)
                        {
                            ShowUpgradeEffect(roomId, furIndex);
                            ShowFurJumping(entityF);
                        }
                        EventCollection.FurUpgradedEvent.roomId = roomId;
                        EventCollection.FurUpgradedEvent.furTypeId = furCfg.furniture_id;
                        EventCollection.FurUpgradedEvent.curLv = furData.level;
                        EventEmitter.Emit(EventCollection.FurUpgradedEvent);
                    }
                }, null, float.MaxValue);
            }
        }

        private void ChangeFurnitureModelIdle(uint roomId, int furIndex, bool byRoomBuild)
        {
            RoomData roomData = _sceneModel.GetRoomData(roomId);
            if (roomData == null)
            {
                return;
            }
            Furniture furData = _sceneModel.GetFurniture(roomId, furIndex);
            EntityFurniture entityF = null;
            if (furData == null)
            {
                return;
            }
            if (furData.level == 0)
            {
                return;
            }
            if (TryGetFurnitureEntity(roomId, furIndex, out entityF))
            {
                entityF.PreChangeGameObject();
            }

            Dictionary<string, long> conditions = new Dictionary<string, long>();
            conditions.Add("furniture_id", furData.typeId);
            conditions.Add("level", furData.level);
            Tables.tFurniture furCfg = Tables.tFurniture.FinItemsByMatch(conditions)[0];
            string path = Tables.tFurniturePrefab.FindItemByID(furCfg.prefab).prefab;
            int index = furIndex;
            if (entityF == null)
            {
                EntityManager.CreatEntity(Entity.EntityType.Furniture, path, furCfg.id, (code, entity) =>
                {
                    if (code != (int)LocalCode.SUCCESS)
                    {
                        ULogger.DbgWithColor(ULogModule.None, Color.red, string.Format("加载家具{0}失败", furCfg.id));
                        return;
                    }

                    Transform parent = SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>("Point_root/" + roomData.RoomConfig().point + "/" + roomData.RoomConfig().tFurPoint[index]);
                    EntityFurniture furnitureEntity = entity as EntityFurniture;
                    furnitureEntity.AttachTo(parent);
                    furnitureEntity.SetRoom(roomId, furIndex);
                    if (_furnituresDict.ContainsKey(roomId))
                    {
                        _furnituresDict[roomId].Add(index, furnitureEntity);
                    }
                    else
                    {
                        _furnituresDict.Add(roomId, new Dictionary<int, EntityFurniture>());
                        _furnituresDict[roomId].Add(index, furnitureEntity);
                    }
                    if (!byRoomBuild)
                    {
                        ShowUpgradeEffect(roomId, furIndex);
                    }
                });
            }
            else
            {
                LoaderMgr.LoadAsync(path, LoadingSetting.Instance.GetLoadAppearence, LoaderMgr.Channel.Appearence, LoaderMgr.Priority.HIGHT_PRIORITY, false, (code, obj) => {
                    if (code == (int)LocalCode.SUCCESS)
                    {
                        GameObject loadedPrefab = LoaderMgr.InstanceSync(obj) as GameObject;
                        Transform parent = SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>("Point_root/" + roomData.RoomConfig().point + "/" + roomData.RoomConfig().tFurPoint[index]);
                        entityF.BindObject(loadedPrefab);
                        entityF.AttachTo(parent);
                        if (!byRoomBuild)
                        {
                            ShowUpgradeEffect(roomId, furIndex);
                        }
                    }
                }, null, float.MaxValue);
            }
        }

        /// <summary>
        /// Frees and forgets the placeholder at a slot. A missing room or slot makes this a no-op.
        /// </summary>
        private void FreeLv0Furniture(uint roomId, int furIndex)
        {
            if (!_furnituresLv0Dict.ContainsKey(roomId))
            {
                return;
            }
            if (!_furnituresLv0Dict[roomId].ContainsKey(furIndex))
            {
                return;
            }
            _furnituresLv0Dict[roomId][furIndex].Free();
            _furnituresLv0Dict[roomId].Remove(furIndex);
        }

        /// <summary>
        /// Hides or shows the placeholder. Used while a preview replaces it during a flash.
        /// </summary>
        private void SetLv0FurActive(uint roomId, int furIndex, bool isAcitve)
        {
            if (!_furnituresLv0Dict.ContainsKey(roomId))
            {
                return;
            }
            if (!_furnituresLv0Dict[roomId].ContainsKey(furIndex))
            {
                return;
            }
            _furnituresLv0Dict[roomId][furIndex].GameObject.SetActivate(isAcitve);
        }

        /// <summary>
        /// One effect instance shared by all upgrades. It is created on first use and freed in
        /// ClearScene.
        /// </summary>
        private Peldatia.Framework.Effect _upgradeEffectObj = null;
        /// <summary>
        /// Sends the shared effect through ShowFurUpgradeEffectEvent to NotifyShowFurUpgradeEff,
        /// which positions and replays it. The first call creates the effect asynchronously and
        /// emits once it exists; a failed creation emits nothing.
        /// </summary>
        private void ShowUpgradeEffect(uint roomId, int furIndex)
        {
            if (_upgradeEffectObj != null)
            {
                EventCollection.ShowFurUpgradeEffectEvent.regionId = 0;
                EventCollection.ShowFurUpgradeEffectEvent.roomId = roomId;
                EventCollection.ShowFurUpgradeEffectEvent.furIndex = furIndex;
                EventCollection.ShowFurUpgradeEffectEvent.effect = _upgradeEffectObj;
                EventEmitter.Emit(EventCollection.ShowFurUpgradeEffectEvent);
                return;
            }

            EffectManager.CreateEffect(_upgradeEffect, LayerDefine.Effect, Peldatia.FirmWare.LoaderMgr.Priority.LOW_PRIORITY, false, false, true, true, (effect) => {
                if (effect != null)
                {
                    _upgradeEffectObj = effect;
                    EventCollection.ShowFurUpgradeEffectEvent.regionId = 0;
                    EventCollection.ShowFurUpgradeEffectEvent.roomId = roomId;
                    EventCollection.ShowFurUpgradeEffectEvent.furIndex = furIndex;
                    EventCollection.ShowFurUpgradeEffectEvent.effect = _upgradeEffectObj;
                    EventEmitter.Emit(EventCollection.ShowFurUpgradeEffectEvent);
                }
            });
        }

        /// <summary>
        /// The one active jump. A new model change completes it before starting another.
        /// </summary>
        private Sequence _upgradeSeq;
        /// <summary>
        /// Squash and stretch: the model scales to a size-dependent shape and back, twice, at 0.2 s
        /// per step, 0.8 s in all. Medium goes to (0.8, 1.2, 0.8), back to one, then repeats. The
        /// end callback forces the scale to one.
        /// </summary>
        private void ShowFurJumping(EntityFurniture entityFurniture)
        {
            // The size class comes from the furniture type row, reached through the entity's
            // furniture config.
            var ftFf = Tables.tFurnitureType.FindItemByID(Tables.tFurniture.FindItemByID(entityFurniture.ConfigId).furniture_id);
            Vector3 originScale = ftFf.objectAction switch
            {
                FurnitureSize.None => Vector3.one,
                FurnitureSize.Small => new Vector3(0.9f, 1.1f, 0.9f),
                FurnitureSize.Medium => new Vector3(0.8f, 1.2f, 0.8f),
                FurnitureSize.Large => new Vector3(0.7f, 1.4f, 0.7f),
                _ => Vector3.one
            };

            _upgradeSeq = DOTween.Sequence();
            _upgradeSeq.Append(entityFurniture.GameObject.transform.DOScale(originScale, .2f));
            _upgradeSeq.Append(entityFurniture.GameObject.transform.DOScale(Vector3.one, .2f));
            _upgradeSeq.Append(entityFurniture.GameObject.transform.DOScale(originScale, .2f));
            _upgradeSeq.Append(entityFurniture.GameObject.transform.DOScale(Vector3.one, .2f));

            _upgradeSeq.OnComplete(() =>
            {
                entityFurniture.GameObject.transform.localScale = Vector3.one;
                _upgradeSeq = null;
            });
        }

        /// <summary>
        /// Looks up a loaded furniture model by room and slot. Returns false when either the room
        /// or the slot is missing.
        /// </summary>
        private bool TryGetFurnitureEntity(uint roomId, int index, out EntityFurniture entity)
        {
            if (_furnituresDict.ContainsKey(roomId) && _furnituresDict[roomId].ContainsKey(index))
            {
                entity = _furnituresDict[roomId][index];
                return true;
            }
            else
            {
                entity = null;
                return false;
            }
        }

        /// <summary>
        /// Second handler for FurZoomEvent, alongside the camera zoom.
        /// </summary>
        private void NotifyFurFlash(Event @event)
        {
            FurZoomEvent evt = @event as FurZoomEvent;
            if (evt == null)
            {
                return;
            }

            FurFlash(evt.roomId, evt.furIndex);
        }

        private void NotifyFurOutFlash(Event @event)
        {
            FurnitureExitFlashEvent evt = @event as FurnitureExitFlashEvent;
            if (evt == null)
            {
                return;
            }

            FurOut(evt.roomId, evt.furIndex);
        }

        /// <summary>
        /// Highlights a slot. For a loaded model, its main_normal child renderers switch to the
        /// shared flash material tinted white. For an empty slot, the placeholder is hidden and a
        /// level-1 preview is shown tinted green. Only the direct children of the model root are
        /// scanned.
        /// </summary>
        private void FurFlash(uint roomId, int index)
        {
            var key = $"{roomId}_{index}";
            // A setup already in progress for this slot makes the call return early.
            if(_furnitureProcessing.ContainsKey(key) && _furnitureProcessing[key])
            {
                return;
            }
            _furnitureProcessing.TryAdd(key, true);

            EntityFurniture furnitureEntity;
            if (TryGetFurnitureEntity(roomId, index, out furnitureEntity))
            {
                for (int i = 0; i < furnitureEntity.GameObject.transform.childCount; i++)
                {
                    Renderer renderer = furnitureEntity.GameObject.transform.GetChild(i).GetComponent<Renderer>();
                    if (renderer == null)
                    {
                        continue;
                    }
                    var material = renderer.sharedMaterial;
                    if (material == null)
                    {
                        continue;
                    }

                    if (material.name.StartsWith("main_normal"))
                    {
                        _flashRenderer.Add(renderer);
                        _furnitureMaterial.Add(material);
                    }
                }
                if (_flashRenderer != null && _flashRenderer.Count > 0)
                {
                    // The material is shared, so its texture comes from the first matched
                    // original, and every matched renderer shows that texture.
                    var mat = Peldatia.Framework.ShareMaterials.Get("MadHouse/FurnitureFlash");
                    mat.mainTexture = _furnitureMaterial[0].mainTexture;
                    mat.SetColor(_flashColor, Color.white);
                    foreach (var r in _flashRenderer)
                    {
                        r.sharedMaterial = mat;
                    }
                    _furnitureProcessing[key] = false;
                }
                return;
            }
            else
            {
                SetLv0FurActive(roomId, index, false);

                var roomData = _sceneModel.GetRoomData(roomId);

                // The preview uses the level-1 config for this slot's furniture type in the
                // current scene.
                Peldatia.Game.Tables.tFurniture furCfg = Tables.tFurniture.GetConfig(_sceneModel.GetFurniture(roomId, index).typeId, 1, _sceneModel.CurSceneData.sceneId);
                var prefabCfg = Peldatia.Game.Tables.tFurniturePrefab.FindItemByID(furCfg.prefab);

                EntityManager.CreatEntity(Entity.EntityType.Base, prefabCfg.prefab, furCfg.id, (code, entity) =>
                {
                    // The in-progress flag clears as soon as the load returns, whether or not it
                    // succeeded.
                    _furnitureProcessing[key] = false;
                    if (code == (int)LocalCode.SUCCESS)
                    {
                        // Kept in a field so FurOut can free the preview later.
                        _furniturePreview = entity;

                        Transform parent = SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>("Point_root/" + roomData.RoomConfig().point + "/" + roomData.RoomConfig().tFurPoint[index]);
                        _furniturePreview.GameObject.transform.Attach(parent);

                        for (int i = 0; i < _furniturePreview.GameObject.transform.childCount; i++)
                        {
                            Renderer renderer = _furniturePreview.GameObject.transform.GetChild(i).GetComponent <Renderer>();
                            if (renderer == null)
                            {
                                continue;
                            }
                            var material = renderer.sharedMaterial;
                            if (material == null)
                            {
                                continue;
                            }

                            if (material.name.StartsWith("main_normal"))
                            {
                                _flashRenderer.Add(renderer);
                                _furnitureMaterial.Add(material);
                            }
                        }
                        if (_flashRenderer != null && _flashRenderer.Count > 0)
                        {
                            var mat = Peldatia.Framework.ShareMaterials.Get("MadHouse/FurnitureFlash");
                            mat.mainTexture = _furnitureMaterial[0].mainTexture;
                            mat.SetColor(_flashColor, Color.green);
                            foreach (var r in _flashRenderer)
                            {
                                r.sharedMaterial = mat;
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Undoes FurFlash. If a preview exists, it is freed and the placeholder shown again.
        /// Otherwise each recorded renderer gets its original material back by index. Both lists
        /// are emptied either way.
        /// </summary>
        private void FurOut(uint roomId, int index)
        {
            if (_furniturePreview != null)
            {
                _furnitureMaterial.Clear();
                _flashRenderer.Clear();
                _furniturePreview.Free();
                _furniturePreview = null;
                SetLv0FurActive(roomId, index, true);
                return;
            }

            EntityFurniture furnitureEntity;
            if (TryGetFurnitureEntity(roomId, index, out furnitureEntity))
            {
                if (_flashRenderer != null && _flashRenderer.Count > 0)
                {
                    for (int i = 0; i < _flashRenderer.Count; i++)
                    {
                        _flashRenderer[i].sharedMaterial = _furnitureMaterial[i];
                    }

                    _furnitureMaterial.Clear();
                    _flashRenderer.Clear();
                }
            }
        }
        #endregion

        #region 建筑状态修改
        /// <summary>
        /// Ids under construction, rebuilt every second: key 0 holds region ids, key 1 room ids.
        /// </summary>
        private Dictionary<int, List<uint>> _buildingEntityDict = new Dictionary<int, List<uint>>();
        /// <summary>
        /// Unscaled seconds since the last construction check.
        /// </summary>
        private float _buildTimer;
        private float _trashTime;

        /// <summary>
        /// Per-frame hook installed by OpenOtherSystem. Construction timing uses unscaled time, so
        /// it advances regardless of Time.timeScale. Decorative items and the FPS log use scaled
        /// time.
        /// </summary>
        private void OnUpdate(FirmWare.MonoAdaptor monoAdaptor)
        {
            UpdateBuildTime(Time.unscaledDeltaTime);
            CameraMoveLogic();
            
            SpItemTick(Time.deltaTime, Time.unscaledDeltaTime);

            LogFpsPerMin(Time.deltaTime);
        }

        private float _fpsTimer = 0;

        /// <summary>
        /// 每分钟打印一次 FPS
        /// </summary>
        /// <param name="dt"></param>
        private void LogFpsPerMin(float dt)
        {
            // Counts scaled seconds. At 60 it resets and reports TimerMgr.Fps with the scene
            // config id.
            _fpsTimer += dt;
            if (_fpsTimer >= 60)
            {
                _fpsTimer = 0;
                GameAnalytics.NewBusinessEvent("FPS", $"{{\"fpsNum\":{TimerMgr.Fps},\"scene\":{_sceneModel.CurSceneCfg.id}}}");
            }
        }

        /// <summary>
        /// Once a second of unscaled time has built up, it checks construction, may raise the
        /// offline popup, saves the offline stamp with current income, and resets. The frame that
        /// triggers the check does not add its own dt.
        /// </summary>
        private void UpdateBuildTime(float dt)
        {
            if (_buildTimer >= 1)
            {
                CheckBuildTime();
                // The popup opens when saving isn't paused, a stamp exists, and at least
                // _backendTime seconds have passed since it. The stamp is read before the save
                // below overwrites it. Threshold 300, stamp 1000 and now 1400 give offlineTime 400
                // with openType 1.
                if (_sceneModel.stopSavingOffline == false && DateTimeExtensions.NowSeconds() - _sceneModel.GetCurSceneOfflineTime() >= _backendTime && _sceneModel.GetCurSceneOfflineTime() > 0)
                {
                    EventCollection.OpenOfflineSystemEvent.offlineTime = DateTimeExtensions.NowSeconds() - _sceneModel.GetCurSceneOfflineTime();
                    EventCollection.OpenOfflineSystemEvent.openType = 1;
                    EventEmitter.Emit(EventCollection.OpenOfflineSystemEvent);
                }
                _sceneModel.SaveCurSceneOfflineTime(_inComeModel.UnMultipleTotalInCome);
                _buildTimer = 0;
            }
            else
            {
                _buildTimer += dt;
            }
        }

        /// <summary>
        /// Rebuilds _buildingEntityDict from the scene model. TryAdd creates each list only the
        /// first time, and Contains prevents duplicate ids.
        /// </summary>
        private void SetBuildingEntity()
        {
            _buildingEntityDict.Clear();
            foreach (var kv in _sceneModel.GetRegionData())
            {
                var region = kv.Value;
                if (region.state == BuildStates.Building)
                {
                    _buildingEntityDict.TryAdd(0, new List<uint>());
                    if (!_buildingEntityDict[0].Contains(region.regionId))
                    {
                        _buildingEntityDict[0].Add(region.regionId);
                    }
                }
                foreach (var rkv in kv.Value.rooms)
                {
                    Peldatia.Game.RoomData room = rkv.Value;
                    if (room.state == BuildStates.Building)
                    {
                        _buildingEntityDict.TryAdd(1, new List<uint>());
                        if (!_buildingEntityDict[1].Contains(room.roomId))
                        {
                            _buildingEntityDict[1].Add(room.roomId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Advances construction once per second. A region or room whose buildTimer is at or below
        /// 0 becomes Open and emits its state-change event; NotifyRegionOpen or NotifyRoomOpen in
        /// this class then swaps its model. Otherwise time is taken off only when staff are
        /// assigned, so a site with no staff does not progress.
        /// </summary>
        private void CheckBuildTime()
        {
            SetBuildingEntity();

            if (_buildingEntityDict == null || _buildingEntityDict.Count == 0)
            {
                return;
            }

            //遍历建筑中区域模块
            if (_buildingEntityDict.TryGetValue(0, out var regions) && regions.Count > 0)
            {
                foreach (var item in regions)
                {
                    var region = _sceneModel.GetRegionData(item);
                    if (region.state == BuildStates.Building)
                    {
                        int staffNum = _staffModel.GetNumInBuilding(item);
                        if (region.buildTimer <= 0)
                        {
                            _sceneModel.SetRegionState(region, BuildStates.Open);
                            EventCollection.RegionStateChangeEvent.regionId = region.regionId;
                            EventCollection.RegionStateChangeEvent.state = region.state;
                            EventCollection.RegionStateChangeEvent.callBack = null;
                            EventEmitter.Emit(EventCollection.RegionStateChangeEvent);
                        }
                        else
                        {
                            if (staffNum > 0)
                            {
                                // With 1.0 s elapsed and 3 staff, 1.0 + 2 × 0.2 = 1.4 goes to
                                // UpdateRegionBuildTimer.
                                float subTime = _buildTimer + (staffNum - 1) * 0.2f; //按建筑速度加速
                                _sceneModel.UpdateRegionBuildTimer(region, subTime);
                            }
                        }
                    }
                }
            }

            //遍历建筑中房间模块
            if (_buildingEntityDict.TryGetValue(1, out var shops) && shops.Count > 0)
            {
                foreach (var item in shops)
                {
                    var room = _sceneModel.GetRoomData(item);
                    if (room.state == BuildStates.Building)
                    {
                        int staffNum = _staffModel.GetNumInBuilding(item);
                        if (room.buildTimer <= 0)
                        {
                            // stateBefore is set before SetRoomState changes the room's state.
                            EventCollection.RoomStateChangeEvent.stateBefore = BuildStates.Building;
                            _sceneModel.SetRoomState(room, BuildStates.Open);
                            EventCollection.RoomStateChangeEvent.roomId = room.roomId;
                            EventCollection.RoomStateChangeEvent.state = room.state;
                            EventCollection.RoomStateChangeEvent.callBack = null;
                            EventEmitter.Emit(EventCollection.RoomStateChangeEvent);
                        }
                        else
                        {
                            if (staffNum > 0)
                            {
                                // Same rule as for regions: the elapsed time plus 0.2 for each
                                // staff member beyond the first.
                                float subTime = _buildTimer + (staffNum - 1) * 0.2f; //按建筑速度加速
                                _sceneModel.UpdateRoomBuildTimer(room, subTime);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a region state change. It swaps the model and opens dependent regions. When
        /// construction starts, it creates or checks the region's rooms and saves. Once the region
        /// is Open, it swaps every room's model.
        /// </summary>
        private void NotifyRegionOpen(Event @event)
        {
            RegionStateChangeEvent evt = @event as RegionStateChangeEvent;
            if (evt == null)
            {
                return;
            }

            var regionData = _sceneModel.GetRegionData(evt.regionId);

            ChangeRegionModel(regionData, evt.callBack);
            CheckRegionUnlock(regionData);

            if (regionData.state == BuildStates.Building)
            {
                _sceneModel.CreatOrCheckRegionRoom(regionData);
                _sceneModel.CurSceneData.SaveData();
            }
            if (regionData.state == BuildStates.Open)
            {
                foreach (var item in regionData.rooms)
                {
                    var room = item.Value;
                    ChangeRoomModel(room, null);
                }
            }

        }

        /// <summary>
        /// For an Open region, refreshes its opening in the scene model. Every region whose
        /// unlock_condition names this one moves to its configured start state, whatever its
        /// current state, and its model is rebuilt; if it starts Open, its rooms' models are
        /// rebuilt too.
        /// </summary>
        private void CheckRegionUnlock(RegionData regionData)
        {
            //刷新区域属性值显示
            if (regionData.state != BuildStates.Open)
            {
                return;
            }
            _sceneModel.CheckRegionOpen(regionData);
            //事件关联的建筑模型更新
            var regionUnlocks = Tables.tRegion.FinItemsByMatch("unlock_condition", regionData.regionId);
            if (regionUnlocks == null)
            {
                return;
            }
            foreach (var item in regionUnlocks)
            {
                var region2 = _sceneModel.GetRegionData(item.id);
                _sceneModel.SetRegionState(region2, region2.RegionConfig().start);
                ChangeRegionModel(region2, null);
                if (region2.state == BuildStates.Open)
                {
                    foreach (var item2 in region2.rooms)
                    {
                        var room = item2.Value;
                        ChangeRoomModel(room, null);
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the room model, then opens the rooms that depend on this one.
        /// </summary>
        private void NotifyRoomOpen(Event @event)
        {
            RoomStateChangeEvent evt = @event as RoomStateChangeEvent;
            if (evt == null)
            {
                return;
            }

            var roomData = _sceneModel.GetRoomData(evt.roomId);

            ChangeRoomModel(roomData, evt.callBack);
            CheckRoomUnlock(roomData);
        }

        /// <summary>
        /// For an Open room, each room whose unlock field names it and that is still Lock moves to
        /// its configured start state and gets a new model. Rooms already past Lock are left alone.
        /// </summary>
        private void CheckRoomUnlock(RoomData roomData)
        {
            if (roomData.state != BuildStates.Open)
            {
                return;
            }
            //事件关联的建筑模型更新
            var roomUnlocks = Tables.tRoom.FinItemsByMatch("unlock", roomData.roomId);
            if (roomUnlocks == null)
            {
                return;
            }
            foreach (var item in roomUnlocks)
            {
                var room2 = _sceneModel.GetRoomData(item.id);
                if (room2.state == BuildStates.Lock)
                {
                    _sceneModel.SetRoomState(room2, room2.RoomConfig().start);
                    ChangeRoomModel(room2, null);
                }
            }
        }

        /// <summary>
        /// Runs when a room's model is rebuilt. For an Open room, slots at level 1 or more load
        /// their model quietly, and their config goes to SubFurEnery. Level-0 slots with a
        /// placeholder prefab get a fresh placeholder. Room attributes are recomputed at the end,
        /// while model loads may still be pending.
        /// </summary>
        private void CheckFurnitureUnlockByRoomOpen(RoomData roomData)
        {
            if (roomData.state != BuildStates.Open)
            {
                return;
            }

           if(roomData.listFurData == null)
           {
                return;
           }

            foreach(var item in roomData.listFurData)
            {
                if(item.Value.level > 0)
                {
                    ChangeFurnitureModel(roomData.roomId, item.Key, true);
                    var cfg = Peldatia.Game.Tables.tFurniture.GetConfig((int)item.Value.typeId, (int)item.Value.level, _sceneModel.CurSceneData.sceneId);
                    _sceneModel.SubFurEnery(null, cfg);
                }
                else
                {
                    Tables.tFurnitureType tFurnitureType = Tables.tFurnitureType.FindItemByID(item.Value.typeId);
                    if (tFurnitureType.ifExistLv0 != 0)
                    {
                        var roomId = roomData.roomId;
                        var index = item.Key;
                        // Freeing any existing placeholder first keeps the Add below from hitting
                        // a duplicate slot key when a room is rebuilt more than once.
                        FreeLv0Furniture(roomId, index);
                        string path = Tables.tFurniturePrefab.FindItemByID(tFurnitureType.ifExistLv0).prefab;
                        EntityManager.CreatEntity(Entity.EntityType.Base, path, 0, (code, entity) =>
                        {
                            Transform parent = SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>(
                                "Point_root/" + roomData.RoomConfig().point + "/" + roomData.RoomConfig().tFurPoint[index]);
                            entity.GameObject.transform.Attach(parent);

                            if (_furnituresLv0Dict.ContainsKey(roomId))
                            {
                                _furnituresLv0Dict[roomId].Add(index, entity);
                            }
                            else
                            {
                                _furnituresLv0Dict.Add(roomId, new Dictionary<int, Entity>());
                                _furnituresLv0Dict[roomId].Add(index, entity);
                            }
                        });
                    }
                   
                }
            }
            _sceneModel.UpdateRoomAttribute(roomData);
        }

        /// <summary>
        /// A furniture level-up swaps the model and plays the upgrade effect and jump.
        /// </summary>
        private void NotifyFurnitureOpen(Event @event)
        {
            FurLvUpEvent evt = @event as FurLvUpEvent;
            if (evt == null)
            {
                return;
            }
            ChangeFurnitureModel(evt.roomId, evt.index);
        }
        
        /// <summary>
        /// Moves the shared effect onto the furniture, scales it by the type's GetSize and replays
        /// it. Stopping before Play restarts an effect that is still running.
        /// </summary>
        private void NotifyShowFurUpgradeEff(Event @event)
        {
            ShowFurUpgradeEffectEvent evt = @event as ShowFurUpgradeEffectEvent;
            if (evt == null)
            {
                return;
            }
            EntityFurniture entityF;
            if (TryGetFurnitureEntity(evt.roomId, evt.furIndex, out entityF))
            {
                var furTable = Tables.tFurnitureType.FindItemByID(Tables.tFurniture.FindItemByID(entityF.ConfigId).furniture_id);
                evt.effect.transform.localScale = Vector3.one * furTable.GetSize();
                evt.effect.Stop();
                evt.effect.transform.position = entityF.GameObject.transform.position;
                evt.effect.Play();
            }
        }

        /// <summary>
        /// Serves two events. For BehaviorChangeEvent, entering a PrisonBasketball event shows
        /// bubbles on furniture that has level above 0, at least one emotion entry and the
        /// reputation model's permission. Leaving one hides bubbles on furniture with at least two
        /// emotion entries that the model no longer allows. Such an event then fails the second
        /// cast and returns. FurnitureShowReputationEvent shows or hides one slot's bubble.
        /// </summary>
        private void NotifyShowFurnitureReputationBubble(Event @event)
        {
            var behv = @event as BehaviorChangeEvent;
            if(behv != null)
            {
                if (Peldatia.Game.Tables.tEvent.FindItemByID(behv.now.events).eState == eState.PrisonBasketball)
                {
                    // A null list ends the whole handler, including the leaving check below.
                    List<Entity> entityFurnitures = EntityManager.GetEntitiesByType(Entity.EntityType.Furniture);
                    if (entityFurnitures == null)
                    {
                        return;
                    }
                    foreach (var item in entityFurnitures)
                    {
                        EntityFurniture entityF = item as EntityFurniture;
                        if (entityF == null)
                        {
                            continue;
                        }
                        var furniture = _sceneModel.GetFurniture(entityF.roomId, entityF.furIndex);
                        if (furniture == null || furniture.level <= 0)
                        {
                            continue;
                        }
                        var furtable = Tables.tFurnitureType.FindItemByID(Tables.tFurniture.FindItemByID(entityF.ConfigId).furniture_id);
                        if (furtable.emotion == null || furtable.emotion.Length == 0)
                        {
                            continue;
                        }
                        if (_reputationModel.CanShowReputationBubble(entityF.roomId, entityF.furIndex))
                        {
                            float progress = _reputationModel.GetReputationProgress(entityF.roomId, entityF.furIndex);
                            entityF.SetReputationBubbleActive(true, progress);
                        }
                    }
                }

                if (Peldatia.Game.Tables.tEvent.FindItemByID(behv.pre.events).eState == eState.PrisonBasketball)
                {
                    List<Entity> entityFurnitures = EntityManager.GetEntitiesByType(Entity.EntityType.Furniture);
                    if (entityFurnitures == null)
                    {
                        return;
                    }
                    foreach (var item in entityFurnitures)
                    {
                        EntityFurniture entityF = item as EntityFurniture;
                        if (entityF == null)
                        {
                            continue;
                        }
                        var furniture = _sceneModel.GetFurniture(entityF.roomId, entityF.furIndex);
                        if (furniture == null || furniture.level <= 0)
                        {
                            continue;
                        }
                        var furtable = Tables.tFurnitureType.FindItemByID(Tables.tFurniture.FindItemByID(entityF.ConfigId).furniture_id);
                        if (furtable.emotion == null || furtable.emotion.Length < 2)
                        {
                            continue;
                        }
                        if (!_reputationModel.CanShowReputationBubble(entityF.roomId, entityF.furIndex))
                        {
                            entityF.SetReputationBubbleActive(false);
                        }
                    }
                }
            }

            var evt = @event as FurnitureShowReputationEvent;
            if (evt == null)
            {
                return;
            }

            EntityFurniture entityFurniture;
            if (TryGetFurnitureEntity(evt.roomId, evt.furIndex, out entityFurniture))
            {
                if(evt.isShow)
                {
                    if(_reputationModel.CanShowReputationBubble(entityFurniture.roomId, entityFurniture.furIndex))
                    {
                        float progress = _reputationModel.GetReputationProgress(entityFurniture.roomId, entityFurniture.furIndex);
                        entityFurniture.SetReputationBubbleActive(true, progress);
                    }
                }
                else
                {
                    entityFurniture.SetReputationBubbleActive(false);
                }
            }
        }
        #endregion

        #region 亮域模块
        /// <summary>
        /// Turns the main camera on or off when its state differs. Turning it on also reruns
        /// ResetCamera to re-fetch the rig and view size.
        /// </summary>
        private void NotifySetMainCamEnable(Event @event)
        {
            MainCamEnableEvent evt = @event as MainCamEnableEvent;
            if (evt == null)
            {
                return;
            }

            if (evt.isEnable)
            {
                if (_mainCamera.enabled)
                {
                    return;
                }

                _mainCamera.enabled = true;
                ResetCamera();
            }
            else
            {
                if (!_mainCamera.enabled)
                {
                    return;
                }

                _mainCamera.enabled = false;
            }
        }
        #endregion

        #region 通用信号方法
        /// <summary>
        /// 获取家具对应位置
        /// </summary>
        /// <param name="regionId"></param>
        /// <param name="roomId"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private Transform GetFurnitureTransform(uint regionId, uint roomId, int index)
        {
            // A loaded model returns its Parent, the slot point it was attached to. Otherwise the
            // point is found by path from the room config, so the result doesn't depend on a model
            // being present.
            Transform entityTransform = null;
            EntityFurniture entityF;
            if (TryGetFurnitureEntity(roomId, index, out entityF))
            {
                entityTransform = entityF.Parent;
            }
            else
            {
                RoomData roomData = _sceneModel.GetRoomData(roomId);
                entityTransform = SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>("Point_root/" + roomData.RoomConfig().point + "/" + roomData.RoomConfig().tFurPoint[index]);
            }
            return entityTransform;
        }

        /// <summary>
        /// 获取特殊功能Room的指定位置
        /// </summary>
        /// <param name="type"> 房间类型参数 </param>
        private Transform GetRoomTransformByType(eRoomType type)
        {
            uint roomId = 0;
            foreach (var item in _roomDict)
            {
                EntityRoom entityRoom = item.Value;
                Tables.tRoom roomData = Tables.tRoom.FindItemByID(entityRoom.ConfigId);
                if (roomData.roomtype == type)
                {
                    roomId = entityRoom.ConfigId;
                    break;
                }
            }
            return GetFurnitureTransform(0, roomId, 0);
        }

        #endregion

        #region 场景植物特效
        /// <summary>
        /// Ids of this scene's decorative items, taken from tSpItem rows whose scene matches.
        /// </summary>
        private HashSet<uint> spItemSet = new HashSet<uint>(4);
        /// <summary>
        /// Created items. A null value marks one that is still loading.
        /// </summary>
        private Dictionary<uint, EntitySpItem> spItems = new Dictionary<uint, EntitySpItem>(4);
        private float _spItemTimer = 0f;
        private void InitSpItemsPaths()
        {
            Dictionary<string, long> conditions = new Dictionary<string, long>();
            conditions.Add("scene", _sceneModel.CurSceneData.sceneId);
            var allSpItems = Tables.tSpItem.FinItemsByMatch(conditions);
            if (allSpItems != null)
            {
                foreach (var item in allSpItems)
                {
                    spItemSet.Add(item.id);
                }
            }
        }

        /// <summary>
        /// Every GameTimerManager.TimeScale seconds of scaled time, it reads the game clock. Items
        /// not yet created are created once their window opens. Created items are hidden outside
        /// their window and started again when back inside it.
        /// </summary>
        private void SpItemTick(float deltaTime, float unscaledDeltaTime)
        {
            if(_spItemTimer >= GameTimerManager.Instance.TimeScale)
            {
                long time = GameTimerManager.Instance.GetGameTimeInSeconds();

                // 加载指定资源
                foreach(var spItemId in spItemSet)
                {
                    if(!spItems.ContainsKey(spItemId))
                    {                        
                        if (SpItemInTime(spItemId, time))
                        {
                            CreateSpItems(spItemId);
                        }
                    }
                }

                // 角色特效显示入口
                foreach (var item in spItems)
                {
                    // Null entries are still loading and are skipped until their creation callback
                    // fills them in.
                    if(item.Value != null)
                    {
                        bool isInTime = item.Value.InShowTime(time);
                        if(item.Value.IsVisible)
                        {
                            if(!isInTime)
                            {
                                item.Value.GameObject.SetActivate(false);
                            }
                        }
                        else
                        {
                            if(isInTime)
                            {
                                item.Value.Start();
                            }
                        }
                    }
                }
                _spItemTimer = 0;
            }
            else
            {
                _spItemTimer += deltaTime;
            }
        }

        private void CreateSpItems(uint spItemId)
        {
            Peldatia.Game.Tables.tSpItem spItemCfg = Tables.tSpItem.FindItemByID(spItemId);
            string path = spItemCfg.prefab;
            // The null placeholder stops later ticks from starting a second load while this one is
            // pending.
            spItems.TryAdd(spItemId, null);
            EntityManager.CreatEntity(Entity.EntityType.SpItem, path, spItemId, (code, entity) =>
            {
                if(code == (int)LocalCode.SUCCESS)
                {
                    EntitySpItem entitySpItem = entity as EntitySpItem;
                    // appearTime[0] and appearTime[1] are the window's start and end, the same
                    // values SpItemInTime tests.
                    entitySpItem.SetData(spItemCfg.appear, spItemCfg.appearTime[0], spItemCfg.appearTime[1]);
                    entitySpItem.GameObject.transform.position = spItemCfg.locationSpitem;
                    spItems[spItemId] = entitySpItem;
                }
            });
        }

        /// <summary>
        /// Tests a half-open window [start, end). An end below start means the window wraps past
        /// the clock's rollover: with start 20 and end 6, times 22 and 3 are inside and 10 is
        /// outside.
        /// </summary>
        private bool SpItemInTime(uint id, long time)
        {
            Peldatia.Game.Tables.tSpItem spItemCfg = Tables.tSpItem.FindItemByID(id);
            long _startTime = spItemCfg.appearTime[0];
            long _endTime = spItemCfg.appearTime[1];

            if (_endTime < _startTime)
            {
                if (time < _startTime && time >= _endTime)
                {
                    return false;
                }

                return true;
            }

            return time >= _startTime && time < _endTime;
        }

        /// <summary>
        /// Destroys the created items' objects and forgets both the instances and the id set.
        /// </summary>
        private void ClearSpItems()
        {
            foreach (var item in spItems)
            {
                EntitySpItem entitySpItem = item.Value;
                if (entitySpItem != null)
                {
                    LoaderMgr.DestorySync(entitySpItem.GameObject);
                }
            }
            spItems.Clear();
            spItemSet.Clear();
        }
        #endregion

        #region 创建垃圾方法
        private void NotifyCreateTrash(Event @event)
        {
            CreateTrashEvent evt = @event as CreateTrashEvent;
            CreateTrash(evt.regionId);
        }
        /// <summary>
        /// Spawns a random trash prefab into an empty container of the region. Nothing happens when
        /// the room model has no free container.
        /// </summary>
        private void CreateTrash(uint regionId)
        {
            TrashContainer trashContainer = _roomModel.GetNullTrashContainer(regionId);
            if (trashContainer == null)
            {
                return;
            }

            string path = Peldatia.Game.Tables.tGlobal.GetRandomTrashPath();
            EntityManager.CreatEntity(Entity.EntityType.Trash, path, 0, (code, entity) =>
            {
                if(code == (int)LocalCode.SUCCESS)
                {
                    trashContainer.AddTrash(entity);
                }
            });
        }

        /// <summary>
        /// 游戏初始化垃圾计时器时如果有即将产生的垃圾直接产生
        /// </summary>
        void SetAllTrashPointByStart()
        {
            // Gives the room model the world positions of the IdlePoints children for each loaded
            // Open region with rubbishTime above 0, plus those of its Open rooms. A region without
            // IdlePoints is logged and contributes only its rooms' points.
            foreach (var regionData in _regionDict)
            {
                RegionData region = _sceneModel.GetRegionData(regionData.Key);
                if (region.state != BuildStates.Open || region.RegionConfig().rubbishTime <= 0)
                {
                    continue;
                }
                EntityRegion regionE = regionData.Value;
                Transform idlePoints = regionE.GameObject.FindByType<Transform>("IdlePoints");
                List<Vector3> trashPos = new List<Vector3>();
                if(idlePoints == null)
                {
                    ULogger.Error(ULogModule.None, "Can't find IdlePoints in region:" + regionData.Key.ToString());
                }
                else
                {
                    for (int i = 0; i < idlePoints.childCount; i++)
                    {
                        trashPos.Add(idlePoints.GetChild(i).position);
                    }
                }

                foreach (var room in regionE.GetRooms())
                {
                    if (_sceneModel.GetRoomData(room.ConfigId).state != BuildStates.Open)
                    {
                        continue;
                    }
                    Transform idlePoints2 = room.GameObject.FindByType<Transform>("IdlePoints");
                    for (int j = 0; j < idlePoints2.childCount; j++)
                    {
                        trashPos.Add(idlePoints2.GetChild(j).position);
                    }
                }

                // All points of one region, rooms included, are registered together under the
                // region's id.
                _roomModel.AddTrashPosition(regionData.Key, trashPos);
            }
        }
        #endregion
    }
}
