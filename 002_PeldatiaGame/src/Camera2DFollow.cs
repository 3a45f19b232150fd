/*
 * Drives an orthographic camera rig. Each LateUpdate it snaps the rig to the Camera2DMove target
 * minus a fixed offset, turns two-finger pinches into clamped orthographic-size changes, and sends
 * periodic zoom and idle analytics events. Size limits are read from global table row 10001 in
 * Start, which must run before any other member touches _camera. On every frame without exactly
 * two touches it recomputes a zoom step/progress pair and hands it to Camera2DMove, which uses it
 * for pixel ratios and for widening its pan bounds when zoomed in.
 */
using DG.Tweening;
using Peldatia.Game;
using Peldatia.Game.Tables;
using UnityEngine;
using Peldatia.Framework;
using static UnityEngine.UI.Image;

public class Camera2DFollow : MonoBehaviour
{
    [Tooltip("跟随速度")] public float moveSpeed = 5f;


    [Tooltip("电脑缩放")]
    private float _scalePCSpeed = 0.07f;

    [Tooltip("移动端缩放")]
    private float _scalePhoneSpeed = 0.007f;
    private float _size_defaultVal = 12f;
    private float _size_MinVal = 6f;
    private float _size_MaxVal = 12f;
    private float _size_zoomSize = 20f;

    [SerializeField]
    private Vector3 _curOffset;
    private Camera _camera;
    private Camera2DMove _cameraMove;
    public float SIZEDEFAULT { get { return _size_defaultVal; } }
    /// <summary>
    /// Returns the clamp copy taken in Start, not _size_MinVal, so it does not follow later
    /// SetCameraSize calls.
    /// </summary>
    public float SIZEMIN { get { return _sizeMin; } }
    public float SIZEZOOM { get { return _size_zoomSize; } }
    private float _scaleSpeed;

    private float _sizeMax;
    private float _sizeMin;

    /// <summary>
    /// 获得偏移量
    /// </summary>
    /// <returns></returns>
    public Vector3 GetOffset()
    {
        return _curOffset;
    }

    /// <summary>
    /// Only updates the reference sizes used by GetSizeProcess and the analytics default check; the
    /// pinch clamp range in _sizeMin and _sizeMax is copied once in Start and is not changed here.
    /// </summary>
    public void SetCameraSize(float defaultSize, float minSize, float maxSize, float zoomSize)
    {
        _size_defaultVal = defaultSize;
        _size_MinVal = minSize;
        _size_MaxVal = maxSize;
        _size_zoomSize = zoomSize;
    }

    public bool IsLock { set; get; }

    private CameraSizeInfo _cameraSizeInfo;
    public int CameraSizeInfoStep { get { return _cameraSizeInfo.step; } }
    public float CameraSizeInfoProcess { get { return _cameraSizeInfo.process; } }

    /// <summary>
    /// Maps the current size onto two ranges. Below the default it is step 0, with process 0 at the
    /// minimum and 1 at the default; otherwise it is step 1, with 0 at the default and 1 at the
    /// maximum. Example with min 6, default 12, max 20: size 9 gives step 0 and (9-6)/(12-6) = 0.5;
    /// size 16 gives step 1 and 4/8 = 0.5. The result is also stored in _cameraSizeInfo, which the
    /// step and process properties read.
    /// </summary>
    public CameraSizeInfo GetSizeProcess()
    {
        float cha;
        float cur;
        float min;
        if (_camera.orthographicSize < _size_defaultVal)
        {
            min = _size_MinVal;
            cha = _size_defaultVal - min;
            cur = _camera.orthographicSize - min;

            _cameraSizeInfo.step = 0;
            _cameraSizeInfo.process = cur / cha;
        }
        else
        {
            min = _size_MaxVal;
            cha = min - _size_defaultVal;
            cur = _camera.orthographicSize - _size_defaultVal;

            _cameraSizeInfo.step = 1;
            _cameraSizeInfo.process = cur / cha;
        }
        return _cameraSizeInfo;
    }

    public float GetOrthographicSize()
    {
        return _camera.orthographicSize;
    }
    private void Start()
    {
        // Row 10001 holds the default size as intValue and the min, max and zoom sizes in
        // intArrValue[0..2], so the array needs at least three entries.
        _size_defaultVal = Table<tGlobal>.FindItemByID(10001).intValue;
        _size_MinVal = Table<tGlobal>.FindItemByID(10001).intArrValue[0];
        _size_MaxVal = Table<tGlobal>.FindItemByID(10001).intArrValue[1];
        _size_zoomSize = Table<tGlobal>.FindItemByID(10001).intArrValue[2];
        _camera = gameObject.GetComponentInChildren<Camera>();
        _cameraMove = gameObject.GetComponentInChildren<Camera2DMove>();
        _camera.orthographicSize = _size_defaultVal;
        _sizeMin = _size_MinVal;
        _sizeMax = _size_MaxVal;
        // The touch pinch speed is used; it multiplies the change in finger distance, measured in
        // pixels.
        _scaleSpeed = _scalePhoneSpeed;

        // Seeds the step/progress before the first pinch so Camera2DMove's bounds and pixel ratios
        // match the starting size.
        GetSizeProcess();
        _cameraMove.RecucaltePixel(_cameraSizeInfo);
    }
    /// <summary>
    /// 放大
    /// </summary>
    /// <param name="gesture"></param>
    private void OnPinchIn(float gesture)
    {
        if (EngineExtensions.IsPointerOverGameObjectSkipRayUIOnly())
        {
            return;
        }

        var scaSpeed = gesture;
        // gesture is negative here, so the size shrinks. Resetting _timer means the 60-second
        // report waits for a full minute with no zoom.
        _camera.orthographicSize = Mathf.Clamp(_camera.orthographicSize + scaSpeed * _scaleSpeed, _sizeMin, _sizeMax);

        _cameraMove.IsScale = true;
        _timer = 0;
    }

    /// <summary>
    /// 缩小
    /// </summary>
    /// <param name="gesture"></param>
    private void OnPinchOut(float gesture)
    {

        if (EngineExtensions.IsPointerOverGameObjectSkipRayUIOnly())
        {
            return;
        }

        var scaSpeed = gesture;
        // Called with -del, so subtracting a negative value grows the size. For example, fingers
        // going from 200 to 150 px apart give del 50 and add 50 × 0.007 = 0.35.
        _camera.orthographicSize = Mathf.Clamp(_camera.orthographicSize - scaSpeed * _scaleSpeed, _sizeMin, _sizeMax);

        _cameraMove.IsScale = true;
        _timer = 0;
    }

    /// <summary>
    /// Runs on every frame that does not have exactly two touches, not only once at pinch release,
    /// so the size info is refreshed continuously.
    /// </summary>
    private void OnPinchEnd()
    {
        _cameraMove.IsScale = false;

        GetSizeProcess();
        _cameraMove.RecucaltePixel(_cameraSizeInfo);
    }

    private void OnDestroy()
    {
    }

    private float _60sTick = 60;
    private float _timer;

    //visionTall include 2 info : 1.camera focus distance 
    //2.OrthographicSize( 0:true size, 1:default size ) 

    //afk
    private float _afkTimer;
    private float _afkSaveTime;
    private bool _isAfk;

    private float _afkTime = 300;
    private float _afkTick = 30;
    private void LateUpdate()
    {
        if (_timer >= _60sTick)
        {
            // Set to 1 when the size is still at the default, otherwise 0. The doubled braces and
            // quotes in the verbatim interpolated string produce literal JSON.
            var defIndex = Mathf.Approximately(_camera.orthographicSize, _size_defaultVal) ? 1 : 0;
            GameAnalytics.NewBusinessEvent("visionTall",
                $@"{{""tall"":{_camera.orthographicSize},""default"":{defIndex},""onlineTimes"":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");
            _timer = 0;
        }
        else
        {
            _timer += Time.deltaTime;
        }

        // Any held key or mouse button ends idle mode and restarts the idle count.
        if (Input.anyKey)
        {
            _isAfk = false;
            _afkTimer = 0;
        }

        if (_isAfk)
        {
            if (_afkTimer >= _afkTick)
            {
                _afkSaveTime += _afkTick;
                //afk times
                GameAnalytics.NewBusinessEvent("afktimes",
                    $@"{{""afktimes"":{_afkSaveTime}}}");
                _afkTimer = 0;
            }
            else
            {
                _afkTimer += Time.deltaTime;
            }
        }
        else
        {
            // After 300 s with no input the rig becomes idle and the reported idle time starts at
            // 300. Each further 30 s adds 30, so the first afktimes event reports 330.
            if (_afkTimer >= _afkTime)
            {
                _isAfk = true;
                _afkTimer = 0;
                _afkSaveTime = _afkTime;
            }
            else
            {
                _afkTimer += Time.deltaTime;
            }
        }

        // The rig is snapped, not smoothed, so it stays locked to the target that Camera2DMove
        // moves.
        var targetPoint = _cameraMove.Entity.position - _curOffset;
        gameObject.transform.position = targetPoint;
        if (Input.touchCount == 2)
        {
            var touch = Input.GetTouch(0);
            var touch2 = Input.GetTouch(1);
            var secondLastTouchPos =
                touch.position - touch.deltaPosition; //deltaPosition表示当前位置和最后位置之间的差异,此处表示手指滑动的实际距离和方向
            var firstLastTouchPos = touch2.position - touch2.deltaPosition;
            var firstcurTouchDelBetween = (secondLastTouchPos - firstLastTouchPos).magnitude; //自定义计算向量的长度
            var firstTouchDelBetween = (touch.position - touch2.position).magnitude;
            // This is the previous finger distance minus the current one. It is positive when the
            // fingers move together, which zooms out, and negative when they spread, which zooms
            // in; zero changes nothing.
            var del = firstcurTouchDelBetween - firstTouchDelBetween; //两指头间触点last和当前的距离差，大于0则缩小，小于0则放大
            if (del > 0)
            {
                OnPinchOut(-del);
            }
            else if (del < 0)
            {
                OnPinchIn(del);
            }
        }
        else
        {
            _lastDirection = 0f;
            OnPinchEnd();
        }
    }

    private float _lastDirection;

    public void SetMoveBounds(Vector3 focusPos, BoxCollider2D collider2D)
    {
    }

    public void ResumeBounds()
    {
        _cameraMove.ResumeBounds();
        // Snaps immediately so the rig does not show the old position until the next LateUpdate;
        // Camera2DMove.ResumeBounds has already moved the target back.
        ForcePos();
    }

    private void ForcePos()
    {
        gameObject.transform.position = _cameraMove.Entity.position - _curOffset;
    }
}
