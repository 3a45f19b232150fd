/*
 * Pans a camera target transform in world space by mouse or single-touch drag, keeps it inside a
 * box collider's bounds, and lets it coast after a fast release. Camera2DFollow reads Entity each
 * frame to place the camera. It feeds zoom state back through RecucaltePixel and its step/process
 * properties, which CalculatePosInBox uses to widen the allowed area when zoomed in. Update
 * handles press, hold and release in that order, and skips input while IsLock is set, while the
 * pointer is over UI, or while two or more fingers touch. SetMoveBounds swaps in temporary bounds
 * and ResumeBounds undoes them.
 */
using System;
using System.Collections;
using UnityEngine;
using Peldatia.Game;
using Peldatia.Framework;

public class Camera2DMove : MonoBehaviour
{
    private Camera2DFollow _2DFollow;

    [SerializeField] private Transform _entity;

    private Transform _follower;

    [Tooltip("移动范围")] public BoxCollider bounds;

    [SerializeField] private float _onDragSmoothTime = 0.1f;

    [SerializeField] private float _endDragSmoothTime = 1.5f;
    /// <summary>
    /// Compared with the squared drag speed, so 200 means a speed of about 14.1 world units per
    /// second; _stopVelocity is compared the same way.
    /// </summary>
    [SerializeField] private float _minVelocity = 200f;
    [SerializeField] private float _stopVelocity = 20f;
    [SerializeField] private float _velocityOffset = 0.8f;
    private Vector3 _onDragVelocity = Vector3.zero;
    private Coroutine _inertiaRoutine;
    /// <summary>
    /// Depth along the camera's forward axis at which screen points are turned into world points;
    /// it keeps the value from the last press when the raycast misses.
    /// </summary>
    private float _camHitDistance = 10f;

    private BoxCollider _boxCollider;
    private Bounds _moveBounds;
    private Vector3 _recordPos;

    private float _touchTimer;
    private Vector3 _touchStartPos;
    private Vector3 _entityStartPos;
    private Vector3 _entityStartScreenPos;
    private Vector3 _delReducePos;
    private Vector3 _mouseMoveBeginPos;
    private Vector3 _lookAt;

    public Transform Entity
    {
        set => _entity = value;
        get => _entity;
    }

    public Transform Follower
    {
        set => _follower = value;
        get => _follower;
    }

    private Camera2DMove.PixelInfo[] _pixelInfos;
    private float _calCulateX;
    private float _calCulateY;

    public bool Draging { set; get; }
    public bool FirstDown { set; get; }
    public bool IsScale { set; get; }
    public bool IsLock { set; get; }

    private void Awake()
    {
        _2DFollow = gameObject.GetComponentInChildren<Camera2DFollow>();
    }

    private void Start()
    {
        _boxCollider = bounds;
        _moveBounds = bounds.bounds;
        // Scale factors against a 750×1334 reference screen, so the sample pixel lengths below
        // follow the actual resolution.
        float scaleWidth = Screen.width / 750f;
        float scaleHeight = Screen.height / 1334f;
        _pixelInfos = new[]
        {
            new PixelInfo()
            {
                disX = Vector3.Distance(new Vector3(-2.3f, 0, .7f), new Vector3(-1.5f, 0, 1.5f)),
                disY = Vector3.Distance(new Vector3(-2.3f, 0, 2.3f), new Vector3(-1.04f, 0, 1.04f)),
                pixelY = 152.66998f * scaleHeight,
                pixelX = 130.98999f * scaleWidth,
            },
            new PixelInfo()
            {
                disX = Vector3.Distance(new Vector3(-2.3f, 0, 0.7f), new Vector3(-1.5f, 0, 1.5f)),
                disY = Vector3.Distance(new Vector3(-2.3f, 0, 2.3f), new Vector3(-1.04f, 0, 1.04f)),
                pixelY = 77.58002f * scaleHeight,
                pixelX = 65.50000f * scaleWidth,
            },
            new PixelInfo()
            {
                disX = Vector3.Distance(new Vector3(8.12f, 0, -11.56f), new Vector3(9.33f, 0, -10.2f)),
                disY = Vector3.Distance(new Vector3(8.06f, 0, -9.97f), new Vector3(9.40f, 0, -11.23f)),
                pixelY = 28.070007f * scaleHeight,
                pixelX = 36.090027f * scaleWidth
            },
        };
        // RecucaltePixel reads calValX and calValY, so these must be filled in first; each becomes
        // world distance per pixel.
        for (int i = 0; i < _pixelInfos.Length; i++)
        {
            _pixelInfos[i].OnCalculate();
        }
    }

    /// <summary>
    /// Interpolates the world-per-pixel ratios by the zoom process: between samples 0 and 1 for
    /// step 0, and between 1 and 2 for step 1. The absolute gap is added to the lower-index sample.
    /// For example, with sample values 0.02 and 0.01 and process 0.5, the result is 0.02 + 0.01 ×
    /// 0.5 = 0.025.
    /// </summary>
    public void RecucaltePixel(CameraSizeInfo cameraSizeInfo)
    {
        float cha;
        if (cameraSizeInfo.step == 0)
        {
            cha = Mathf.Abs(_pixelInfos[1].calValX - _pixelInfos[0].calValX);
            _calCulateX = _pixelInfos[0].calValX + cha * cameraSizeInfo.process;
            cha = Mathf.Abs(_pixelInfos[1].calValY - _pixelInfos[0].calValY);
            _calCulateY = _pixelInfos[0].calValY + cha * cameraSizeInfo.process;
        }
        else
        {
            cha = Mathf.Abs(_pixelInfos[2].calValX - _pixelInfos[1].calValX);
            _calCulateX = _pixelInfos[1].calValX + cha * cameraSizeInfo.process;
            cha = Mathf.Abs(_pixelInfos[2].calValY - _pixelInfos[1].calValY);
            _calCulateY = _pixelInfos[1].calValY + cha * cameraSizeInfo.process;
        }
    }

    private void Move(Vector2 offset)
    {
        if (offset.sqrMagnitude == 0)
        {
            return;
        }

        _entity.position = CalcualteRealPos(offset);
    }

    /// <summary>
    /// Moves opposite to the offset along the rig's forward and right axes. If the point leaves the
    /// live collider's bounds, it snaps to the closest point on them and keeps the original height.
    /// </summary>
    private Vector3 CalcualteRealPos(Vector2 offset)
    {
        var ret = Vector3.zero;
        var selfPos = _entity.position;
        selfPos += transform.forward * (-offset.y);
        selfPos += transform.right * (-offset.x);
        var bounds = _moveBounds;
        var isContain = this.bounds.bounds.Contains(selfPos);
        if (!isContain)
        {
            var selfY = selfPos.y;
            ret = this.bounds.bounds.ClosestPoint(selfPos);
            ret.y = selfY;
        }
        else
        {
            ret = selfPos;
        }

        return ret;
    }

    private float _idleAfterDrag;
    private bool _canBusinessEvent;

    private void Update()
    {
        // After a drag ends, two seconds with no key or button held sends one scene_observe event;
        // any input in that window cancels it.
        if (_canBusinessEvent)
        {
            if (_idleAfterDrag >= 2)
            {
                _idleAfterDrag = 0;
                _canBusinessEvent = false;
                GameAnalytics.NewBusinessEvent("scene_observe",
                    $@"{{""sceneId"":{GamePlayer.GetModel<SceneModel>().CurSceneData.sceneId},""game_times"":{GameTimerManager.Instance.GetGameTime().Item2}}}");
            }
            else
            {
                if (Input.anyKey)
                {
                    _canBusinessEvent = false;
                    _idleAfterDrag = 0;
                }

                _idleAfterDrag += Time.deltaTime;
            }
        }

        if (IsLock) return;
        if (EngineExtensions.IsPointerOverGameObjectSkipRayUIOnly())
        {
            return;
        }

        // A second finger cancels the pending drag so a pinch does not also pan.
        if (Input.touchCount >= 2)
        {
            FirstDown = false;
            return;
        }
        
        if (Input.GetMouseButtonDown(0) && Camera.main != null)
        {
            FirstDown = true;
            _onDragVelocity = Vector3.zero;
            var camMain = Camera.main;
            // Projects the hit point onto the camera's forward axis to get its depth from the
            // target; that depth keeps the grabbed world point under the pointer during the drag.
            if (Physics.Raycast(camMain.ScreenPointToRay(Input.mousePosition), out var hit))
            {
                var targetPointVector = hit.point - _entity.position;
                _camHitDistance = Vector3.Dot(targetPointVector, camMain.transform.forward);
            }

            _mouseMoveBeginPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,
                Input.mousePosition.y,
                _camHitDistance));
        }

        if (Input.GetMouseButton(0) && FirstDown)
        {
            if (Camera.main != null)
            {
                // A new hold stops any coasting so the two do not fight over the position.
                if (_inertiaRoutine != null)
                {
                    StopCoroutine(_inertiaRoutine);
                    _inertiaRoutine = null;
                }
                var cam = Camera.main;
                var moveWorldPos = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,
                    Input.mousePosition.y,
                    _camHitDistance));
                var offsetWorldPos = moveWorldPos - _mouseMoveBeginPos;
                var entityWorldPos = _entity.position;
                // Subtracting the pointer's world movement moves the target the opposite way, so
                // the scene follows the finger.
                var target2dPoint = entityWorldPos - offsetWorldPos;
                _lookAt = target2dPoint + cam.transform.forward * _camHitDistance;
                // _lookAt is pushed along the camera forward by the same depth; MoveCam then
                // projects it back to the target's height and clamps it. SmoothDamp with a 0.1 s
                // smooth time updates _onDragVelocity, which later seeds inertia.
                entityWorldPos =
                    Vector3.SmoothDamp(entityWorldPos, MoveCam(_lookAt), ref _onDragVelocity, _onDragSmoothTime);
                _entity.position = entityWorldPos;
                var dis = Vector3.Distance(_entity.position, MoveCam(_lookAt));
                // Counts as dragging while the target is more than 0.01 units from its goal, so a
                // press with no movement does not start inertia.
                Draging = dis > 0.1f / 10;
            }
        }
        else if (!Draging && Input.GetMouseButtonUp(0) && FirstDown)
        {
            _canBusinessEvent = true;
            _idleAfterDrag = 0;
        }
        else if (Draging && Input.GetMouseButtonUp(0) && FirstDown)
        {
            Draging = false;
            FirstDown = false;
            _canBusinessEvent = true;
            _idleAfterDrag = 0;
            // Only a fast enough release starts coasting.
            if (_onDragVelocity.sqrMagnitude > _minVelocity)
            {
                _inertiaRoutine = StartCoroutine(ApplyInertia());
            }
        }
    }

    public void ClearDragVelocity()
    {
        _onDragVelocity = Vector3.zero;
    }

    /// <summary>
    /// Starts at 80% of the last drag velocity, moves the target by it each frame inside the
    /// clamped box, and damps it toward zero with a 0.5 s smooth time. It stops when the squared
    /// speed falls below _stopVelocity or a new drag starts. It then clears the drag velocity so
    /// the next release starts from zero.
    /// </summary>
    private IEnumerator ApplyInertia()
    {
        var curVelocity = _onDragVelocity * _velocityOffset;
        var tempVelocity = curVelocity;
        while (curVelocity.sqrMagnitude > _stopVelocity)
        {
            if (Draging)
            {
                break;
            }

            _entity.position =
                CalculatePosInBox(_entity.position + curVelocity * Time.deltaTime);
            curVelocity =
                Vector3.SmoothDamp(curVelocity, Vector3.zero, ref tempVelocity, 0.5f);
            if (curVelocity.sqrMagnitude < _stopVelocity)
            {
                break;
            }

            yield return null;
        }

        _onDragVelocity = Vector3.zero;
        yield return null;
    }

    /// <summary>
    /// Slides pos along the camera's forward direction until its height equals the target's, then
    /// clamps it into the box; the camera forward needs a nonzero y. Example: forward y = -0.5,
    /// target at y 0 and pos at y 5 give ratio 10, so x and z move by ten times forward's x and z.
    /// </summary>
    private Vector3 MoveCam(Vector3 pos)
    {
        var camDir = Camera.main.transform.forward;
        var entityHeight = _entity.position.y;
        var ratio = (entityHeight - pos.y) / camDir.y;
        var targetPos = new Vector3(ratio * camDir.x + pos.x,
            entityHeight, ratio * camDir.z + pos.z);
        targetPos = CalculatePosInBox(targetPos);
        return targetPos;
    }

    //计算实际可视范围
    private Vector3 CalculatePosInBox(Vector3 tempPos)
    {
        var ret = Vector3.zero;
        var cameraBounds = _moveBounds;
        // Half-size of the box; min and max below are taken as center ∓ that value.
        var boundToWorld = _moveBounds.extents;

        // When zoomed below the default size, the x and z half-sizes grow by up to half. At
        // process 0 (the minimum size) 10 becomes 15, at process 0.5 it becomes 12.5, and at the
        // default it stays 10.
        if (_2DFollow.CameraSizeInfoStep == 0)
        {
            var process = _2DFollow.CameraSizeInfoProcess;
            boundToWorld.x = boundToWorld.x * (1 - process) * 0.5f + boundToWorld.x;
            boundToWorld.z = boundToWorld.z * (1 - process) * 0.5f + boundToWorld.z;
        }

        var min = _moveBounds.center - boundToWorld;

        var max = _moveBounds.center + boundToWorld;
        if (!(tempPos.x >= min.x && tempPos.x <= max.x
                               && tempPos.y >= min.y && tempPos.y <= max.y &&
                               tempPos.z >= min.z && tempPos.z <= max.z))
        {
            var entityHeight = tempPos.y;
            // Clamps each axis to the box, then restores the input height so only x and z are
            // limited.
            ret = Vector3.Max(min, Vector3.Min(tempPos, max));
            ret.y = entityHeight;
        }
        else
        {
            ret = tempPos;
        }

        return ret;
    }

    /// <summary>
    /// 临时设置移动边界
    /// </summary>
    /// <param name="collider2D"></param>
    public void SetMoveBounds(Vector3 focusPos, BoxCollider collider2D)
    {
        // Saves the position for ResumeBounds; a second call before ResumeBounds overwrites it
        // with the current, already moved position.
        _recordPos = _entity.position;
        _entity.position = focusPos;
        _moveBounds = collider2D.bounds;
        bounds = collider2D;
    }

    /// <summary>
    /// 恢复移动边界
    /// </summary>
    public void ResumeBounds()
    {
        _entity.position = _recordPos;
        // Restores the collider captured in Start, so it undoes the most recent SetMoveBounds.
        bounds = _boxCollider;
        _moveBounds = _boxCollider.bounds;
    }

    /// <summary>
    /// 位置重置
    /// </summary>
    public void ResetPos()
    {
        // Passing the target's own position gives MoveCam a ratio of 0, so this only clamps the
        // target into the current box.
        var entity = _entity.position;
        _entity.position = MoveCam(entity);
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// A sample that pairs a world distance with its on-screen length in pixels; OnCalculate turns
    /// them into world units per pixel.
    /// </summary>
    private struct PixelInfo
    {
        public float disX;

        public float disY;

        public float pixelX;

        public float pixelY;

        public float calValX;

        public float calValY;

        public void OnCalculate()
        {
            calValX = disX / pixelX;
            calValY = disY / pixelY;
        }
    }
}
