using System;
using System.Collections.Generic;
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Game;
using Peldatia.Game.Tables;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Peldatia.Framework
{
    public class BubbleMsg : MonoBehaviour
    {
        #region Property

        public GameObject npcBubble { get; private set; }
        public float offset { get; set; } = 180;

        private float _cacheCameraSize = 30f;
        private readonly float _screenHeight = Screen.height;
        /// <summary>
        /// Seconds the prison-process panel has been visible; OnUpdate hides the panel once this
        /// reaches _attShowTime.
        /// </summary>
        private float _cacheAttShowTime;
        private float _attShowTime;
        public bool IsNeedUpdatePos { get; set; } = true;

        private List<AttributeSlider> _sliders;
        /// <summary>
        /// One entry per auto-updating slider, in the same order as _sliders: (fill change applied
        /// every 0.02 s step, fill value at which the slider stops).
        /// </summary>
        private List<(float,float)> _targetValue;
        #endregion

        #region view
        private Transform _target;
        private StaffModel _staffModel;
        private RegionData _regionData;
        private RoomData _roomData;
        /// <summary>
        /// Elapsed build time, computed as the total minus the remaining buildTimer.
        /// </summary>
        private float _timePass;
        /// <summary>
        /// Total build time taken from the room or region config; it is the denominator of the
        /// progress slider.
        /// </summary>
        private long _finishTime;
        public bool Inited {  get; private set; }
        private RectTransform _viewRect;
        private RectTransform _bubbleRect;
        //===============================================
        private GameObject _objLoading;
        private Image _imgRep;
        //===============================================
        private GameObject _objFood;
        private TextMeshProUGUI _foodCount;
        private Image _imgFood;
        private Sequence _foodSequence;
        //===============================================
        private GameObject _objPatients;
        private TextMeshProUGUI _patientsCount;
        private GameObject _objPatientAd;
        //===============================================
        private GameObject _objSpecial;
        //===============================================
        private GameObject _objPress;
        private Image _imgPress;
        //===============================================
        private GameObject _objPrisonProcess;
        private GameObject _tempProcess;
        //===============================================
        private GameObject _objText;
        //===============================================
        private GameObject _objMoney;
        private TextMeshProUGUI _moneyCount;
        //===============================================
        private GameObject _objAction;
        private Image _imgAction;
        //===============================================
        private GameObject _objRoomBuild;
        private Slider _sliderRoomBuild;
        private Image _roomBuildFill;
        private DOTweenSequence _roomHummer;
        private TextMeshProUGUI _roomName;
        private TextMeshProUGUI _timer;
        private DOTweenSequence _timerAnim;
        //===============================================
        private GameObject _objHp;
        private Image _imgHp;
        private Slider _sliderHp;
        //===============================================
        private GameObject _objPoppingIcon;
        private CanvasGroup _objPoppingGroup;
        private Image _imgPoppingIcon;
        private List<Attributes> _attributes;
        /// <summary>
        /// Index into _attributes of the icon to pop next; it wraps around with modulo.
        /// </summary>
        private int _curAttr;
        //===============================================
        private GameObject _objTips;
        private Image _imgTips;
        private TextMeshProUGUI _txTips;
        //===============================================
        private GameObject _objTalk;
        private TextMeshProUGUI _txTalk;
        //===============================================
        private GameObject _objAdBubble;
        private EventAdaptor _adBtn;
        //===============================================
        private GameObject _objAlarm;
        //===============================================
        private GameObject _objNews;
        private EventAdaptor _newsBtn;
        //===============================================
        private GameObject _press;
        private Image _pressFill;
        //===============================================
        private GameObject _objReputation;
        private EventAdaptor _reputationBtn;
        private Image _reputationFill;
        //===============================================
        private GameObject _objResult;
        private Image _imgResult;
        /// <summary>
        /// Seconds left before the action-result icon is hidden; it is counted down in one-second
        /// ticks.
        /// </summary>
        private float _resultTimer;
        //===============================================
        private float _1sTick;
        /// <summary>
        /// Accumulator for the fixed 0.02 s step that animates the prison sliders.
        /// </summary>
        private float _frameTick;
        /// <summary>
        /// HP fraction currently drawn. It is lowered gradually toward _toHp by UpdateHp.
        /// </summary>
        private float _lastValue;
        /// <summary>
        /// Target HP fraction, set from cur/max in ShowHpBubble.
        /// </summary>
        private float _toHp;
        #endregion

        /// <summary>
        /// Child lookups run only on the first call because of the Inited guard, so the news click
        /// handler is subscribed once. Every call still restores IsNeedUpdatePos and hides all
        /// children. The names passed to Find must match the prefab hierarchy, because Find returns
        /// null and the following .gameObject then throws.
        /// </summary>
        private void Init()
        {
            IsNeedUpdatePos = true;
            if (!Inited) {
                _bubbleRect = transform.GetComponent<RectTransform>();
                
                _objLoading = transform.Find("Loading").gameObject;
                _imgRep = _objLoading.FindByType<Image>("ImgRep");
                
                _objFood = transform.Find("Food").gameObject;
                _foodCount = _objFood.FindByType<TextMeshProUGUI>("FoodCount");
                _imgFood = _objFood.FindByType<Image>("Icon");
                
                _objPatients = transform.Find("Patient").gameObject;
                _patientsCount = _objPatients.FindByType<TextMeshProUGUI>("Patient/PatientCount");
                _objPatientAd = _objPatients.FindByPath("Icon2Bg");
                
                _objSpecial = transform.Find("Special").gameObject;
                
                _objPress = transform.Find("Prison").gameObject;
                _imgPress = _objPress.GetComponent<Image>();
                
                _objPrisonProcess = transform.Find("TranPrisonProcess").gameObject;
                _tempProcess = _objPrisonProcess.FindByPath("PrisonProcess");
                
                _objText = transform.Find("Text").gameObject;
                
                _objMoney = transform.Find("Money").gameObject;
                _moneyCount = _objMoney.FindByType<TextMeshProUGUI>("Text");
                
                _objAction = transform.Find("Action").gameObject;
                _imgAction = _objAction.GetComponent<Image>();
                //===============================================
                _objRoomBuild = transform.Find("RoomBuild").gameObject;
                _sliderRoomBuild = _objRoomBuild.FindByType<Slider>("ImgFill");
                _roomBuildFill = _objRoomBuild.FindByType<Image>("ImgFill/Fill Area/Fill");
                _roomHummer = _objRoomBuild.FindByType<DOTweenSequence>("Hammer");
                _roomName = _objRoomBuild.FindByType<TextMeshProUGUI>("Name");
                _timer = _objRoomBuild.FindByType<TextMeshProUGUI>("Time");
                _timerAnim = _objRoomBuild.FindByType<DOTweenSequence>("Time");
                
                _objPoppingIcon = transform.Find("ScaleIcon").gameObject;
                _objPoppingGroup = _objPoppingIcon.GetComponent<CanvasGroup>();
                _imgPoppingIcon = _objPoppingIcon.FindByType<Image>("Icon");
                // Created with room for 8 entries. SetPoppingIconShow later replaces _attributes
                // with the caller's list reference.
                _attributes = new List<Attributes>(8);
                _sliders = new List<AttributeSlider>(8);
                _targetValue = new List<(float, float)>(8);

                //===============================================
                _objTips = transform.Find("Tips").gameObject;
                _imgTips = _objTips.GetComponent<Image>();
                _txTips = _objTips.FindByType<TextMeshProUGUI>("Text");
                //===============================================
                _objHp = transform.Find("Hp").gameObject;
                _imgHp = transform.Find("Hp/Fill Area/ImgRep").GetComponent<Image>();
                _sliderHp = _objHp.GetComponent<Slider>();
                //===============================================
                _objTalk = transform.Find("Talk").gameObject;
                _txTalk = transform.Find("Talk/txt").GetComponent<TextMeshProUGUI>();
                //===============================================
                _objResult = transform.Find("ActionResult").gameObject;
                _imgResult = _objResult.GetComponent<Image>();
                //===============================================
                _objAdBubble = transform.Find("AdBubble").gameObject;
                _adBtn = _objAdBubble.GetComponent<EventAdaptor>();
                //===============================================
                _objAlarm = transform.Find("Alarm").gameObject;
                //===============================================
                _objNews = transform.Find("NewsBubble").gameObject;
                _newsBtn = _objNews.GetComponent<EventAdaptor>();
                // Clicking the news bubble opens the daily report system with argument 2, unless
                // that system is already open.
                _newsBtn.onPointerClick += (_, _) =>
                {
                    if (!ControllerManager.SystemIsOpened(SystemEntry.DailyReportController)) {
                        ControllerManager.OpenSystem(SystemEntry.DailyReportController, 2);
                    }
                };
                //===============================================
                _press = transform.Find("Press").gameObject;
                _pressFill = _press.FindByType<Image>("Fill");
                //===============================================
                _objReputation = transform.Find("Reputation").gameObject;
                _reputationBtn = _objReputation.GetComponent<EventAdaptor>();
                _reputationFill = _objReputation.FindByType<Image>("ReputationFill");
                
                Inited = true;
            }

            ResetAll();
        }
        
        public void ResetAll()
        {
            for (var i = 0; i < transform.childCount; i++) {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Placement runs in late update, so the bubble uses the target's position after this
        /// frame's movement.
        /// </summary>
        public void OnLateUpdate(float deltaTime, float unscaledDeltaTime)
        {
            if (!Inited) {
                return;
            }
            
            OnUpdatePos();
        }

        private void OnUpdatePos()
        {
            if (!IsNeedUpdatePos) return;

            if (_target != null) {
                SetBubblePos(_target.transform.position);
            }
        }

        public void OnUpdate(float deltaTime, float unscaledDeltaTime)
        {
            if (!Inited) {
                return;
            }
            
            UpdateHp();
            
            // Once more than a second has built up, the slower work runs and the counter resets to
            // 0. _resultTimer is reduced by the accumulated amount, for example 1.01 s, not by
            // exactly one second.
            if (_1sTick > 1f)
            {
                if (_attributes != null && _attributes.Count > 0)
                {
                    // SetPoppingIcon returns false while the previous icon is still active, so the
                    // index only advances when a new icon really starts. With 3 attributes the
                    // order is 0, 1, 2, 0.
                    if (SetPoppingIcon(tAttribute.GetByAttributeType(_attributes[_curAttr]).iconLowAttribute))
                    {
                        _curAttr = (_curAttr + 1) % _attributes.Count;
                    }
                }

                if (_objRoomBuild.activeSelf)
                {
                    RefreshRoomBuildProgress();
                }
                
                if (_objResult.activeSelf)
                {
                    if (_resultTimer > 0)
                    {
                        _resultTimer -= _1sTick;
                        if (_resultTimer <= 0)
                        {
                            _resultTimer = 0;
                            _objResult.SetActive(false);
                        }
                    }
                }
                _1sTick = 0f;
            }
            else
            {
                _1sTick += deltaTime;
            }

            _frameTick += deltaTime;
            if (_objPrisonProcess.activeSelf) {
                _cacheAttShowTime += deltaTime;
            }
            // Sliders advance in fixed 0.02 s steps, about 50 per second, whatever the frame rate.
            // Subtracting the step keeps the leftover time, but at most one step runs per frame.
            if (_frameTick >= 0.02f)
            {
                _frameTick -= 0.02f;
                if (_objPrisonProcess.activeSelf)
                {
                    UpdatePrisonProcess();
                    // The call passes no attribute list, so ShowPrisonProcess takes its empty-list
                    // branch and deactivates the panel.
                    if (_cacheAttShowTime >= _attShowTime) {
                        ShowPrisonProcess(false,0);
                        _cacheAttShowTime = 0;
                        _attShowTime = 0;
                    }
                }
            }
        }
        
        /// <summary>
        /// The type, sprite and txt arguments are not read; this overload behaves like
        /// SetData(target).
        /// </summary>
        public void SetData(Transform target, uint type, Sprite sprite, string txt = null)
        {
            Init();
            _target = target;
        }

        public void SetData(Transform target)
        {
            Init();
            _target = target;
        }

        /// <summary>
        /// Lifts the world point by 3 units, projects it through the main camera to screen space,
        /// then into the parent rect through the UI camera. Scale is 1.1 * 7 / orthographicSize, so
        /// size 7 gives 1.1 and size 14 gives 0.55. If the point cannot be mapped, the bubble keeps
        /// its last position and scale.
        /// </summary>
        private void SetBubblePos(Vector3 target)
        {
            // The bubble is attached to its view only after SetData, so the rect it is placed in
            // is its parent at the time of placing.
            _viewRect = transform.parent as RectTransform;
            if (_viewRect == null) return;
            var temp = target + new Vector3(0, 3, 0);
            var camera = Camera.main;
            if (camera == null) {
                return;
            }
            
            var point = camera.WorldToScreenPoint(temp);
            _cacheCameraSize = camera.orthographicSize;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_viewRect, point, UINode.UiCamera, out var localPos)) {
                _bubbleRect.localScale = new Vector3(1.1f, 1.1f, 1.1f) * (2f / camera.orthographicSize * 3.5f);
                _bubbleRect.anchoredPosition = localPos;
            }
        }

        /// <summary>
        /// Shows the loading child and sets its fill to totalTime / timer; timer 10 and totalTime 4
        /// gives 0.4.
        /// </summary>
        public void RefreshProgressFloat(float timer, float totalTime)
        {
            SetRepairFloat(true);
            _imgRep.fillAmount = totalTime / timer;
        }
        
        /// <summary>
        /// Caches the staff model, room and total time, then refreshes with init true because the
        /// child may not be active yet. Hiding leaves _roomData in place.
        /// </summary>
        public void SetRoomBuildProgress(bool isActive, RoomData roomData)
        {
            if (isActive)
            {
                _staffModel = GamePlayer.GetModel<StaffModel>();
                _roomName.text = LanguageUtility.ToWords(roomData.RoomConfig().name);
                _roomData = roomData;
                _finishTime = _roomData.RoomConfig().unlock_times;
                RefreshRoomBuildProgress(true);
            }

            _objRoomBuild.SetActivate(isActive);
        }
        
        /// <summary>
        /// Same flow as SetRoomBuildProgress but for a region. It shares the same name label,
        /// slider and timer.
        /// </summary>
        public void SetRegionBuildProgress(bool isActive, RegionData regionData)
        {
            if (isActive)
            {
                _staffModel = GamePlayer.GetModel<StaffModel>();
                _roomName.text = LanguageUtility.ToWords(regionData.RegionConfig().name);
                _regionData = regionData;
                _finishTime = _regionData.RegionConfig().build_time;
                RefreshRoomBuildProgress(true);
            }

            _objRoomBuild.SetActivate(isActive);
        }

        /// <summary>
        /// Room data wins if both room and region are set. The countdown shown is buildTimer / (1 +
        /// 0.2 * (workers - 1)) floored, so buildTimer 100 with 3 workers gives 100 / 1.4, shown as
        /// 71. With 0 or 1 worker the divisor is 1. The slider shows elapsed / total.
        /// </summary>
        public void RefreshRoomBuildProgress(bool init = false)
        {
            if (_objRoomBuild.activeSelf | init)
            {
                long temp = 0;
                var num = 0;

                if (_roomData != null)
                {
                    _timePass = _finishTime - _roomData.buildTimer;
                    num = _staffModel.GetNumInBuilding(_roomData.roomId);
                    var extraAddSpeed = Mathf.Max(0, (num - 1) * 0.2f);
                    temp = Mathf.FloorToInt(_roomData.buildTimer / (1f + extraAddSpeed));
                }
                else if (_regionData != null)
                {
                    _timePass = _finishTime - _regionData.buildTimer;
                    num = _staffModel.GetNumInBuilding(_regionData.regionId);
                    var extraAddSpeed = Mathf.Max(0, (num - 1) * 0.2f);
                    temp = Mathf.FloorToInt(_regionData.buildTimer / (1f + extraAddSpeed));
                }
                

                // At least one worker building: green fill and the hammer animation runs. With no
                // workers: grey fill, the hammer stops and the timer's own animation plays with a
                // warning color.
                if (num > 0)
                {
                    _roomBuildFill.sprite = AtlasMgr.GetSprite("ui_build_bg_green01");
                    if (!_roomHummer.IsPlaying) {
                        _roomHummer.Play();
                    }

                    if (_timerAnim.IsPlaying) {
                        _timerAnim.DOKill();
                    }

                    _timer.color = Color.white;
                }
                else
                {
                    _roomBuildFill.sprite = AtlasMgr.GetSprite("ui_build_bg_grey01");
                    if (_roomHummer.IsPlaying) {
                        _roomHummer.DOKill();
                    }

                    if (!_timerAnim.IsPlaying) {
                        _timerAnim.Play();
                    }
                    
                    _timer.color = GameKits.GetColor("#ff4949");
                }
                
                _sliderRoomBuild.value = _timePass / _finishTime;
                var str = temp.FormatNum();
                _timer.text = str;
                // Remaining time has reached zero or below. The data references are dropped and
                // the child is hidden, so later ticks skip this work.
                if (_finishTime - _timePass <= 0)
                {
                    _regionData = null;
                    _roomData = null;
                    _staffModel = null;
                    _timer.text = string.Empty;
                    _sliderRoomBuild.value = 0;
                    _objRoomBuild.SetActivate(false);
                }
            }
        }

        /// <summary>
        /// Enabling only stores the list and restarts at index 0; the first icon appears on the
        /// next one-second tick. Disabling hides the icon and clears the stored list, which is the
        /// same object the caller passed in.
        /// </summary>
        public void SetPoppingIconShow(bool isActive,List<Attributes> attrs = null)
        {
            if (isActive)
            {
                _attributes = attrs;
                _curAttr = 0;
            }
            else
            {
                _objPoppingIcon.SetActivate(isActive);
                _attributes?.Clear();
            }
        }
        
        /// <summary>
        /// Returns false without doing anything when there is no icon name or the previous icon is
        /// still active. Otherwise it fades in over 0.2 s and punches the scale for 0.7 s. It then
        /// fades out after a 0.5 s delay and stays active at alpha 0 until a random 1.2 to 2.3 s
        /// timer deactivates it, which sets the gap before the next icon.
        /// </summary>
        private bool SetPoppingIcon(string icon)
        {
            if (icon == null) return false;
            if (_objPoppingIcon.activeSelf) return false;

            _objPoppingIcon.SetActivate(true);

            _objPoppingGroup.alpha = 0f;
            _objPoppingGroup.DOFade(1f, 0.2f);

            _objPoppingIcon.transform.localScale = new Vector3(1f,1f,1f);

            _objPoppingIcon.transform.DOPunchScale(new Vector3(0.7f, 0.7f, 0.7f), 0.7f, 12).OnComplete((() =>
            {
                _objPoppingGroup.DOFade(0f, 0.2f).SetDelay(0.5f).OnComplete(
                    () =>
                    {
                        TimerMgr.StartTimeTick(
                            Random.Range(1.2f, 2.3f), 
                            (_) => { _objPoppingIcon.SetActivate(false); }
                            );
                    });
            }));
            _imgPoppingIcon.SetSprite(AtlasMgr.GetSprite(icon));
            return true;
        }
        
        public void SetFoodBubbleShow(bool isActive, Sprite sprite = null)
        {
            _objFood.SetActivate(isActive);
            if (isActive) {
                _imgFood.sprite = sprite;
                _imgFood.SetNativeSize();
            }
        }
        
        public void SetActionBubbleShow(bool isActive, Sprite sprite = null)
        {
            if (isActive ) {
                _imgAction.sprite = sprite;
            }
            _objAction.SetActivate(isActive);
        }

        /// <summary>
        /// Shows count/max and rebuilds the layout at once so the bubble width matches the new
        /// text. For a positive count it plays a pulse: 0.16 s up to 1.08 scale with the count
        /// colored, then 0.16 s back with plain text. Kill(true) first completes any running pulse,
        /// so the scale does not stack.
        /// </summary>
        public void SetItemCount(int count, int max)
        {
            _foodCount.text = $"{count}/{max}";
            LayoutRebuilder.ForceRebuildLayoutImmediate(_objFood.GetComponent<RectTransform>());
            if (count > 0) {
                _foodSequence?.Kill(true);
                _foodSequence = DOTween.Sequence();
                _foodSequence.Append(_objFood.transform.DOScale(1.08f, 0.16f));
                _foodSequence.JoinCallback(()=>
                {
                    _foodCount.text = $"<color=#85ff64>{count}</color>/{max}";
                });
                _foodSequence.Append(_objFood.transform.DOScale(1f, 0.16f));
                _foodSequence.JoinCallback(()=>
                {
                    _foodCount.text = $"{count}/{max}";
                });
                _foodSequence.SetAutoKill().Play();
            }
        }
        
        public void SetItemCount(int count)
        {
            _foodCount.text = count.ToString();
            LayoutRebuilder.ForceRebuildLayoutImmediate(_objFood.GetComponent<RectTransform>());
        }
        
        /// <summary>
        /// The patient bubble is visible only for counts above zero. The layout rebuild targets the
        /// inner "Patient" object that holds the count text.
        /// </summary>
        public void SetPatientCount(int count, bool showAd)
        {
            _objPatients.SetActivate(count > 0);
            _objPatientAd.SetActivate(showAd);
            _patientsCount.text = count.ToString();
            LayoutRebuilder.ForceRebuildLayoutImmediate(_objPatients.FindByType<RectTransform>("Patient"));
        }

        public void SetRepairFloat(bool isActive)
        {
            _objLoading.SetActivate(isActive);
        }
        
        /// <summary>
        /// Picks the icon by value: below 0.2 is danger, below 0.7 is risk, otherwise secure, so
        /// 0.5 shows risk. The sprite only changes when showing.
        /// </summary>
        public void ShowPrison(bool show, float value)
        {
            if (show)
            {
                if (value < 0.2f)
                {
                    _imgPress.sprite = AtlasMgr.GetSprite("ui_bubble_icon_danger");
                }
                else if (value < 0.7f)
                {
                    _imgPress.sprite = AtlasMgr.GetSprite("ui_bubble_icon_risk");
                }
                else
                {
                    _imgPress.sprite = AtlasMgr.GetSprite("ui_bubble_icon_secure");
                }
            }
            _objPress.SetActivate(show);
        }
        
        /// <summary>
        /// Each tuple is (attribute, fill change per step, starting fill, target fill). A null or
        /// empty list hides the panel whatever show is. Sliders are built only when the panel is
        /// not already visible, so calling again while it is shown changes nothing.
        /// </summary>
        public void ShowPrisonProcess(bool show, float showTime, List<(Attributes,float,float,float)> attributes = null)
        {
            if (attributes == null || attributes.Count == 0)
            {
                _objPrisonProcess.SetActivate(false);
                return;
            }
            
            if (show && !_objPrisonProcess.activeSelf)
            {
                PreShowAttributeSlider();
                _attShowTime = showTime;
                _cacheAttShowTime = 0;
                
                for (int i = 0; i < attributes.Count; i++)
                {
                    // Takes the first table row whose type matches; indexing [0] throws if no row
                    // matches.
                    var temp = Table<tAttribute>.FinItemsByMatch("type", (int)attributes[i].Item1)[0];
                    // Added in the same order as CreateSlider adds to _sliders. Both lists were
                    // just emptied, so index i in _targetValue matches slider i.
                    _targetValue.Add((attributes[i].Item2,attributes[i].Item4));
                    var slider = CreateSlider(temp.type);
                    {
                        slider.fill.value = attributes[i].Item3;
                        slider.targetFill.value = attributes[i].Item4;
                        slider.fillImg.sprite = AtlasMgr.GetSprite(temp.progress);
                        slider.icon.SetSprite(AtlasMgr.GetSprite(temp.iconAct));
                    }
                }
            }

            _objPrisonProcess.SetActivate(show);
        }
        
        /// <summary>
        /// Single-slider form with autoUpdate false, so UpdatePrisonProcess leaves it alone, and a
        /// 999 s show time. While the panel is visible, later calls set the first slider's fill to
        /// cur / max; cur 30 and max 120 gives 0.25. That branch also runs when show is false, just
        /// before hiding.
        /// </summary>
        public void ShowPrisonProcess(bool show, Attributes attributes, long cur, long max)
        {
            if (show && !_objPrisonProcess.activeSelf)
            {
                PreShowAttributeSlider();
                _attShowTime = 999;
                _cacheAttShowTime = 0;
                var temp = Table<tAttribute>.FinItemsByMatch("type", (int)attributes)[0];

                var slider = CreateSlider(temp.type, false);
                {
                    slider.fill.value = (float)cur / max;
                    slider.targetFill.value = 1f;
                    slider.fillImg.sprite = AtlasMgr.GetSprite(temp.progress);
                    slider.icon.SetSprite(AtlasMgr.GetSprite(temp.iconAct));
                }
            }
            else
            {
                if (_sliders != null && _sliders.Count > 0)
                {
                    _sliders[0].fill.value = (float)cur / max;
                }
            }

            _objPrisonProcess.SetActivate(show);
        }
        
        /// <summary>
        /// Adds each slider's step once per 0.02 s. A step of 0.01 from 0.2 to 0.5 takes 30 steps,
        /// about 0.6 s. The loop stops at the first slider without autoUpdate. A slider is skipped
        /// when it is at zero and moving down, or within 0.005 of its target.
        /// </summary>
        private void UpdatePrisonProcess()
        {
            for (int i = 0; i < _sliders.Count; i++)
            {
                var item = _sliders[i];
                if (!item.autoUpdate) break;
                
                if(item.fill.value <= 0f && _targetValue[i].Item1 < 0) continue;
                if(Math.Abs(item.fill.value - _targetValue[i].Item2) < 0.005f) continue;
                item.fill.value += _targetValue[i].Item1;
            }
        }
        
        private void PreShowAttributeSlider()
        {
            ClearSliders();
        }

        /// <summary>
        /// Reuses the first hidden slider in the list and otherwise clones the template. Reused
        /// sliders keep their original autoUpdate flag. After ClearSliders the list is empty, so a
        /// clone is always made.
        /// </summary>
        private AttributeSlider CreateSlider(Attributes attr, bool autoUpdate = true)
        {
            foreach (var item in _sliders)
            {
                if (!item.IsVisible)
                {
                    item.root.SetActivate(true);
                    return item;
                }
            }

            var obj = _tempProcess.Clone();
            obj.SetActivate(true);
            var res = new AttributeSlider(obj, autoUpdate);
            _sliders.Add(res);
            return res;
        }
        
        /// <summary>
        /// Destroys every cloned slider root and empties both parallel lists, so the indices stay
        /// matched for the next build.
        /// </summary>
        private void ClearSliders()
        {
            for (var i = _sliders.Count - 1; i >= 0; i--)
            {
                LoaderMgr.DestorySync(_sliders[i].root);
            }
            
            _sliders.Clear();
            _targetValue?.Clear();
        }

        /// <summary>
        /// Shows a random whole number from 3 to 9, because Random.Range with int arguments
        /// excludes the maximum. It rises from y 19 to 50 over 0.5 s, then hides.
        /// </summary>
        public void ShowText()
        {
            _objText.SetActivate(true);
            _objText.transform.localPosition = new Vector3(0f, 19f, 0f);
            _objText.GetComponentInChildren<TextMeshProUGUI>().text = $"+{Random.Range(3,10)}";
            _objText.transform.DOLocalMoveY(50f, 0.5f).OnComplete((() =>
            {
                _objText.SetActivate(false);
            }));
        }
        
        /// <summary>
        /// The text fades out over 1.2 s while rising to y 100. On completion the alpha is restored
        /// instantly so the next call starts visible.
        /// </summary>
        public void ShowMoney(string money)
        {
            _objMoney.SetActivate(true);
            _objMoney.transform.localPosition = new Vector3(0f, 19f, 0f);
            _moneyCount.text = money;
            _moneyCount.DOFade(0f, 1.2f);
            _objMoney.transform.DOLocalMoveY(100, 1.2f).OnComplete(() => {
                _moneyCount.DOFade(1f, 0f);
                _objMoney.SetActivate(false);
            });
        }
        
        public void ShowSpecial()
        {
            _objSpecial.SetActivate(true);
        }
        
        /// <summary>
        /// Each attribute adds a callback that sets icon, color and text and resets y to -68,
        /// joined with a 0.5 s move to -32 and followed by a 0.5 s pause. Each entry therefore
        /// shows for about 1 s, so 3 attributes take about 3 s. The object is hidden when the
        /// sequence completes.
        /// </summary>
        public void ShowTips(Dictionary<Attributes, long> attrs)
        {
            _objTips.SetActivate(true);
            var seq = DOTween.Sequence();
            foreach (var attr in attrs)
            {
                var attributesCfg = tAttribute.GetByAttributeType(attr.Key);
                seq.AppendCallback(()=>
                {
                    _imgTips.sprite = AtlasMgr.GetSprite(attributesCfg.iconAct);
                    _imgTips.SetNativeSize();
                    _txTips.color = GameKits.GetColor(attributesCfg.color);
                    _txTips.text = tAttribute.AttributeValueConverToOperatorString(attr.Key, attr.Value);
                    _objTips.transform.localPosition = Vector3.up * -68;
                }).Join(_objTips.transform.DOLocalMoveY(-32, 0.5f));
                seq.AppendInterval(0.5f);
            }
            seq.OnComplete(() =>
            {
                _objTips.transform.localPosition = Vector3.zero;
                _objTips.SetActivate(false);
            });
            seq.Play().SetAutoKill();
        }
        
        /// <summary>
        /// A freshly shown bar starts full at 1. A rise in HP is drawn at once, while a drop is
        /// left for UpdateHp to animate; cur 40 and max 100 gives 0.4.
        /// </summary>
        public void ShowHpBubble(bool active, long curValue = 1, long maxValue = 1)
        {
            if (!_objHp.activeSelf& active)
            {
                _lastValue = 1f;
            }
            _objHp.SetActivate(active);
            if (active)
            {
                _toHp = (float)curValue / maxValue;
                if (_toHp >= _lastValue)
                {
                    SetHpValue(_toHp);
                    _lastValue = _toHp;
                }
            }
        }

        /// <summary>
        /// Lowers the drawn value at twice the remaining gap per second, never slower than 0.1 per
        /// second, and clamps it at 0. Going from 1.0 toward 0.4 starts at 1.2 per second and slows
        /// as the gap closes. It uses Time.deltaTime rather than the delta passed to OnUpdate.
        /// </summary>
        private void UpdateHp()
        {
            if (_objHp.activeSelf && _lastValue >= _toHp)
            {
                var tempSpeed = (_lastValue - _toHp) * 2;
                tempSpeed = tempSpeed < 0.1f ? 0.1f : tempSpeed;
                _lastValue -= tempSpeed * Time.deltaTime;
                _lastValue = _lastValue > 0 ? _lastValue : 0;
                SetHpValue(_lastValue);
            }
        }

        /// <summary>
        /// The color is based on _lastValue as a percentage, compared with two thresholds from the
        /// global table. A value of 0.55 is compared as 55 against the first threshold, then the
        /// second.
        /// </summary>
        private void SetHpValue(float value)
        {
            _sliderHp.value = value;
            var temp = _lastValue * 100;
            if (temp > Table<tGlobal>.FindItemByID(20220).intArrValue[0])
            {
                _imgHp.color = GameKits.GetColor("#B8F00F");
            }
            else if (temp > Table<tGlobal>.FindItemByID(20220).intArrValue[1])
            {
                _imgHp.color = GameKits.GetColor("#FE8609");
            }
            else
            {
                _imgHp.color = GameKits.GetColor("#F92C21");
            }
        }
        
        /// <summary>
        /// lan is a language key turned into display text by ToWords.
        /// </summary>
        public void ShowTalk(bool show, uint lan)
        {
            _objTalk.SetActivate(show);
            if (show) {
                _txTalk.text = lan.ToWords();
            }
        }

        /// <summary>
        /// The sprite is set even when hiding. Showing starts a 2 s countdown that OnUpdate reduces
        /// on its one-second ticks, so the icon hides after about two ticks.
        /// </summary>
        public void ShowActionResult(bool show, string spriteName)
        {
            _imgResult.sprite = AtlasMgr.GetSprite(spriteName);
            _objResult.SetActivate(show);
            if (show)
            {
                _resultTimer = 2f;
            }
        }
        
        /// <summary>
        /// Earlier handlers are removed first, so a click runs only the most recent action.
        /// </summary>
        public void SetAdBtnAction(Action action)
        {
            _adBtn.ClearEvent();
            _adBtn.onPointerClick += (_, _) => {action?.Invoke(); };
        }
        
        public void ShowAd(bool show)
        {
            _objAdBubble.SetActivate(show);
        }

        public void ShowAlarm(bool show)
        {
            _objAlarm.SetActivate(show);
        }
        
        public void ShowNewsBubble(bool show)
        {
            _objNews.SetActivate(show);
        }

        public void ShowPressBubble(bool show, float value = 0f)
        {
            _press.SetActivate(show);
            _pressFill.fillAmount = value;
        }
        
        /// <summary>
        /// Handlers are replaced on each call, so a click claims the reward for the latest room and
        /// index.
        /// </summary>
        public void ShowReputation(uint roomId, int index, float value = 0f)
        {
            _objReputation.SetActivate(true);
            _reputationFill.fillAmount = value;
            _reputationBtn.ClearEvent();
            _reputationBtn.onPointerClick += (_, _) =>
            {
                GamePlayer.GetModel<ReputationModel>().TryGetReputationReward(roomId,index);
            };
        }

        public void HideReputation()
        {
            _objReputation.SetActivate(false);
        }

        /// <summary>
        /// Returns the bubble to a reusable state while keeping Inited, so the next SetData skips
        /// the child lookups. The news handler from Init stays subscribed.
        /// </summary>
        public void FreeBubble()
        {
            ResetAll();
            ClearSliders();
            _attributes?.Clear();
            _target = null;
            _roomData = null;
            _regionData = null;
            _staffModel = null;
            _adBtn.ClearEvent();
        }
    }
}
