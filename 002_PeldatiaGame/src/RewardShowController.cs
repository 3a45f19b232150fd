/*
 * Shows a full-screen reveal of received items one at a time, driven by reward and item-use
 * events. Each event appends its (item id, amount, text) entries to a shared queue and stores the
 * completion callback. It then locks input while icon textures load and creates or shows the view.
 * The reveal starts only when both the view-shown notification and the asset-load notification
 * have arrived, in whichever order they come. Clicks first skip a running animation, then advance
 * the queue. When the queue empties, the view is hidden, cached icons are released and the
 * callback runs.
 */
using DG.Tweening;
using Peldatia.Base;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Peldatia.Game.EnumDefine;
namespace Peldatia.Game
{
    /// <summary>
    /// Shared state lives in fields because event handlers, load callbacks, tween callbacks and
    /// clicks all act on the same queue at different times.
    /// </summary>
    public class RewardShowController : Controller
    {
        /// <summary>
        /// Null until the asynchronous CreateView callback in ShowView assigns it, so handlers that
        /// reach the view assume creation has finished.
        /// </summary>
        UIRewardShowView _uiRewardShowView;
        ItemChangeWay _itemChangeWay;
        /// <summary>
        /// Total entry count captured when an event arrives, used as the denominator of the
        /// "n/total" progress text.
        /// </summary>
        int _showItemMax;
        /// <summary>
        /// Replaced by each new event, so only the most recent event's callback runs when the queue
        /// empties.
        /// </summary>
        System.Action _actCallBack;
        /// <summary>
        /// Set before CreateView returns, so a second event during the asynchronous creation does
        /// not create another view.
        /// </summary>
        bool _created = false;
        bool _loaded = false;
        /// <summary>
        /// Marks that the current batch's reveal has started, so later asset-load or view-shown
        /// notifications don't restart it; reset when the batch ends.
        /// </summary>
        bool _hadViewShow = false;
        Sequence _iconSequence;
        DOTweenSequence _panelSequence;
        /// <summary>
        /// The head entry (index 0) is the one on screen; Item1 is looked up as an item id and
        /// Item2 is used as the amount.
        /// </summary>
        List<(uint, long, string)> _valuesToShow = new List<(uint, long, string)>(4);
        List<System.Action<System.Action<int>>> _tasks = new List<System.Action<System.Action<int>>>();

        /// <summary>
        /// Background scroll ticker, created once in SetShow and cancelled in OnCloseView when the
        /// view hides.
        /// </summary>
        TimeTickInfo _bgTickInfo;

        // ui状态
        bool _isShowed = false;
        /// <summary>
        /// Chooses between the item-use layouts (time machine) and the common reward layout for the
        /// head entry.
        /// </summary>
        bool _isUseItemShowed = false;

        // 时光机相关
        long _timeMachineValue;
        /// <summary>
        /// Time-machine duration in hours: drop count times the head entry's amount; multiplied by
        /// 3600 wherever seconds are needed.
        /// </summary>
        uint _timeMachineAwardItemId;
        long _timeMachineRewardedValue;
        /// <summary>
        /// False while LoadTexture has callbacks outstanding; checked by OnCloseView before
        /// starting the reveal.
        /// </summary>
        bool _hasLoadedTexture = false;
        /// <summary>
        /// Keyed by the item's big_icon path; a null value means the load is still pending or
        /// returned nothing.
        /// </summary>
        Dictionary<string, Texture2D> _templateImages = new Dictionary<string, Texture2D>();
        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
        }
        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
            // Both the view status and asset-load events go to OnCloseView, which starts the
            // reveal once both conditions hold.
            EventEmitter.Register(typeof(RewardShowEvent), OnRewardShowEvent);
            EventEmitter.Register(typeof(UseItemShowEvent), OnUseItemShowed);
            EventEmitter.Register(typeof(SomeViewStatusChange), OnCloseView);
            EventEmitter.Register(typeof(SomeAssetLoadEvent), OnCloseView);
        }
        private void OnRewardShowEvent(Event @event)
        {
            RewardShowEvent evt = @event as RewardShowEvent;
            // Entries are appended rather than replacing the queue, so events that arrive while a
            // batch is showing extend it.
            _valuesToShow.AddRange(evt.getItems);
            _showItemMax = _valuesToShow.Count;
            _actCallBack = evt.actionCallBack;
            _itemChangeWay = evt.changeWay;
            // With nothing queued, the callback is called at once and no view or loading is
            // touched.
            if (_valuesToShow.Count <= 0)
            {
                _actCallBack?.Invoke();
                return;
            }
            // Loading runs before ShowView, so view creation and texture loading proceed in
            // parallel.
            LoadTexture();
            _isUseItemShowed = false;
            ShowView();
        }
        private void OnUseItemShowed(Event @event)
        {
            UseItemShowEvent evt = @event as UseItemShowEvent;
            _valuesToShow.AddRange(evt.getItems);
            _showItemMax = _valuesToShow.Count;
            _actCallBack = evt.actionCallBack;
            if (_valuesToShow.Count <= 0)
            {
                _actCallBack?.Invoke();
                return;
            }
            LoadTexture();
            _isUseItemShowed = true;
            ShowView();
        }
        void LoadTexture()
        {
            // Input stays locked until every queued entry has been counted by NextTask below.
            UIManager.LockInput(null, true);
            _hasLoadedTexture = false;
            int textureCount = 0;
            // Called after each entry is counted; it fires once the count reaches the queue
            // length, whether counting ended synchronously or in a load callback.
            void NextTask()
            {
                // Example: three entries, two sharing an icon. The shared-icon entry is counted
                // immediately, and each load callback adds one more, so the third increment
                // unlocks input.
                if (textureCount >= _valuesToShow.Count)
                {
                    //  解锁屏幕
                    _hasLoadedTexture = true;
                    UIManager.UnlockInput();
                    EventEmitter.Emit(EventCollection.SomeAssetLoadEvent);
                }
            }
            foreach ((uint, long, string) c in _valuesToShow)
            {
                tItem itemConfig = Table<tItem>.FindItemByID(c.Item1);
                // A null placeholder is added before the async call, so a repeated icon in the
                // same batch takes the else branch instead of loading twice.
                if (!_templateImages.ContainsKey(itemConfig.big_icon))
                {
                    _templateImages.Add(itemConfig.big_icon, null);
                    LoaderMgr.LoadAsync(itemConfig.big_icon, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI, LoaderMgr.Priority.HIGHT_PRIORITY, false, (code, tex) =>
                    {
                        // Callbacks may arrive in any order; each one increments the counter.
                        textureCount++;
                        if (tex == null)
                        {
                            _templateImages[itemConfig.big_icon] = null;
                            NextTask();
                        }
                        else
                        {
                            Texture2D texture = tex as Texture2D;
                            _templateImages[itemConfig.big_icon] = texture;
                            NextTask();
                        }
                    });
                }
                else
                {
                    // An icon already cached or pending still counts, so if every icon is cached,
                    // input is unlocked before LoadTexture returns.
                    textureCount++;
                    NextTask();
                }
            }
        }
        void ShowView()
        {
            // The first event creates the view. Later events while it is visible only add to the
            // queue, because neither branch matches.
            if (_uiRewardShowView == null && !_created)
            {
                _created = true;
                UIManager.CreateView(eVIEW_ID.REWARDSHOW_VIEW, (v) =>
                {
                    _loaded = true;
                    _uiRewardShowView = v as UIRewardShowView;
                    _uiRewardShowView.btn_close.onPointerClick += OnClickClose;
                    SetShow();
                    // SetShow fills the content before ShowView, so the view appears with the head
                    // entry's data already in place before DoShow animates it.
                    if (_valuesToShow.Count > 0)
                        UIManager.ShowView(_uiRewardShowView.Uuid);
                });
            }
            else if (_loaded && !_uiRewardShowView.IsShowed)
            {
                // The view exists but is hidden, which is the case after a previous batch ended,
                // so it is refilled and shown again.
                SetShow();
                if (_valuesToShow.Count > 0)
                    UIManager.ShowView(_uiRewardShowView.Uuid);
            }
        }
        private void StartShow(bool isByClick = false)
        {
            // Setting this flag blocks OnCloseView from starting the same batch a second time.
            if (!_hadViewShow)
            {
                _hadViewShow = true;
            }
            if (!isByClick)
            {
                DoShow();
            }
            else
            {
                DoShow();
            }
        }
        void SetShow()
        {
            // The ticker survives across items and is created only when none exists; OnCloseView
            // clears it on hide.
            if (_bgTickInfo == null)
            {
                _bgTickInfo = TimerMgr.StartTimeTick(0, null, _ =>
                {
                    _uiRewardShowView.raw_roll.BgRawImageUpdate(0.002f);
                }, null, int.MaxValue, 0.02f);
            }
            _uiRewardShowView.go_common.SetActivate(false);
            _uiRewardShowView.go_timeMachine.SetActivate(false);
            _isShowed = false;
            // Both layout roots are switched off first so only the branch chosen below becomes
            // active.
            if (_valuesToShow != null && _valuesToShow.Count > 0)
            {
                tItem itemConfig = Table<tItem>.FindItemByID(_valuesToShow[0].Item1);
                if (_isUseItemShowed)
                {
                    switch (itemConfig.itemType)
                    {
                        // 时光机使用
                        case ItemType.TimeMachine:
                            SetTimeMachineInfo(itemConfig);
                            break;
                        default:
                            // An item-use entry with an unhandled type hides the view and empties
                            // the queue; the stored callback is cleared without being called.
                            ClearView();
                            break;
                    }
                }
                else
                {
                    switch (itemConfig.itemType)
                    {
                        default:
                            SetCommonInfo(itemConfig);
                            break;
                    }
                }
            }
        }
        void DoShow()
        {
            // 根据物品类型判断展示不同view
            _isShowed = false;
            // Same layout choice as SetShow, but each branch also starts its animation and plays
            // the click sound.
            _uiRewardShowView.go_common.SetActivate(false);
            _uiRewardShowView.go_timeMachine.SetActivate(false);

            if (_valuesToShow != null && _valuesToShow.Count > 0)
            {
                tItem itemConfig = Table<tItem>.FindItemByID(_valuesToShow[0].Item1);
                if (_isUseItemShowed)
                {
                    switch (itemConfig.itemType)
                    {
                        // 时光机使用
                        case ItemType.TimeMachine:
                            SetTimeMachineInfo(itemConfig);
                            ShowTimeMachinePanel();
                            AudioT.PlayGeneralAudio(AudioIdConst.BtnClick);
                            break;
                        default:
                            ClearView();
                            break;
                    }
                }
                else
                {
                    switch (itemConfig.itemType)
                    {
                        default:
                            SetCommonInfo(itemConfig);
                            ShowCommonPanel();
                            AudioT.PlayGeneralAudio(AudioIdConst.BtnClick);
                            break;
                    }
                }
            }
            #region normal show
            void ShowCommonPanel()
            {
                _uiRewardShowView.go_common.SetActivate(true);
                // Description and top groups start fully transparent and the icon starts at zero
                // scale, so the sequence below animates them in from nothing.
                CanvasGroup canvasGroup = _uiRewardShowView.go_tweenDesc.GetComponent<CanvasGroup>();
                canvasGroup.alpha = 0;

                CanvasGroup canvasGroupTop = _uiRewardShowView.go_tweenTop.GetComponent<CanvasGroup>();
                canvasGroupTop.alpha = 0;


                Color oldColor = _uiRewardShowView.img_commonLight.color;
                _uiRewardShowView.img_commonLight.color = new Color(oldColor.r, oldColor.g, oldColor.b, 0);
                _uiRewardShowView.raw_commonIcon.transform.localScale = Vector3.zero;
                oldColor = _uiRewardShowView.raw_commonIcon.color;
                _uiRewardShowView.raw_commonIcon.color = new Color(oldColor.r, oldColor.g, oldColor.b, 0);
                _iconSequence = DOTween.Sequence();
                _iconSequence.SetAutoKill();
                Vector3 oldPosY = _uiRewardShowView.go_tweenTop.transform.localPosition;
                // The top block is moved to local y 380 and tweened back to the y it had before,
                // giving a slide from above.
                _uiRewardShowView.go_tweenTop.transform.SetLocalPositionY(380);
                _iconSequence.Insert(0.2f, canvasGroup.DOFade(1, .35f));
                _iconSequence.Insert(0.15f, canvasGroupTop.DOFade(1, .3f));
                _iconSequence.Insert(0.15f, _uiRewardShowView.go_tweenTop.transform.DOLocalMoveY(oldPosY.y, .3f));
                _iconSequence.Insert(0.1f, _uiRewardShowView.img_commonLight.DOFade(1, .3f));

                // The icon grows to 1.3 over 0 to 0.35 s while a second tween, starting at 0.25 s,
                // brings it to 1 by 0.55 s; the overlap produces the overshoot.
                _iconSequence.Insert(0f, _uiRewardShowView.raw_commonIcon.transform.DOScale(1.3f, 0.35f));

                _iconSequence.Insert(0.25f, _uiRewardShowView.raw_commonIcon.transform.DOScale(1, 0.3f));

                _iconSequence.Insert(0f, _uiRewardShowView.raw_commonIcon.DOFade(1, 0.3f));

                // The last tweens end near 0.55 s, so until then a click only completes the
                // sequence instead of advancing.
                _iconSequence.OnComplete(() =>
                {
                    _isShowed = true;
                });
                _iconSequence.Play();
            }
            void ShowTimeMachinePanel()
            {
                _uiRewardShowView.go_timeMachine.SetActivate(true);
                long value = 0;
                // Example: 6 hours gives 21600 s, which the joined tween counts down to 0 while
                // the reward counts up.
                long timeToSec = _timeMachineValue * 3600;
                _uiRewardShowView.go_timeMachine.transform.localPosition = Vector3.zero;
                // An optional DOTweenSequence component on the panel plays its own animation; it
                // is kept so a click can complete it.
                if (_uiRewardShowView.go_timeMachine.TryGetComponent(out _panelSequence))
                {
                    _panelSequence.Play();

                }
                _iconSequence = DOTween.Sequence();
                _iconSequence.SetAutoKill();
                // Over 3 s the reward text counts from 0 to _timeMachineRewardedValue; the cash
                // source item is formatted through the AddCash attribute converter, other items as
                // plain numbers.
                _iconSequence.Append(DOTween.To(() => value, x =>
                {
                    value = x;
                    if (_timeMachineAwardItemId == BagController.GetCashSourceId())
                    {
                        _uiRewardShowView.tx_timeDesc2.text = Tables.tAttribute.AttributeValueConverToOperatorString(Attributes.AddCash, value);
                    }
                    else
                    {
                        _uiRewardShowView.tx_timeDesc2.text = value.ToString();
                    }
                }, _timeMachineRewardedValue, 3));
                _iconSequence.Join(DOTween.To(() => timeToSec, x =>
                {
                    timeToSec = x;
                    _uiRewardShowView.tx_timeValue.text = timeToSec.FormatNumHM();
                }, 0, 3));
                _iconSequence.OnComplete(() =>
                {
                    _isShowed = true;
                });
                _iconSequence.Play();
            }
            #endregion
        }
        void SetCommonInfo(tItem itemConfig)
        {
            if (_itemChangeWay == ItemChangeWay.None)
            {
                _uiRewardShowView.tx_commonName.text = itemConfig.name.ToWords();
            }
            else
            {
                // For any change way other than None, the title comes from the ItemChangeWay enum
                // table entry's text instead of the item name.
                uint source = Tables.tEnum.GetItem("ItemChangeWay", _itemChangeWay.ToString()).source;
                _uiRewardShowView.tx_commonName.text = source.ToWords();
            }
            // Example: with 3 entries the first shows "1/3"; after one click removes the head,
            // Count is 2 and it shows "2/3".
            _uiRewardShowView.tx_rewardCount.text = $"{(_showItemMax - _valuesToShow.Count + 1)}/{_showItemMax}";
            _uiRewardShowView.tx_typeName.gameObject.SetActivate(itemConfig.itemType != ItemType.Managers);
            _uiRewardShowView.tx_typeName.text = itemConfig.name.ToWords();

            if (_templateImages.ContainsKey(itemConfig.big_icon))
            {
                _uiRewardShowView.raw_commonIcon.texture = _templateImages[itemConfig.big_icon];
                _uiRewardShowView.raw_commonIcon.SetNativeSize();
            }
            _uiRewardShowView.tx_commonDesc1.text = itemConfig.name.ToWords();
            // An amount of 0 shows an extra line built from text 41410 with the item's configured
            // change value.
            if (_valuesToShow[0].Item2 == 0)
            {
                long content = itemConfig.change;
                _uiRewardShowView.tx_commonDesc3.text = string.Format(41410.ToWords(), content);
                _uiRewardShowView.tx_commonDesc3.gameObject.SetActivate(true);
            }
            else
            {
                _uiRewardShowView.tx_commonDesc3.gameObject.SetActivate(false);
            }
            _uiRewardShowView.tx_commonDesc2.gameObject.SetActivate(itemConfig.itemType != ItemType.Currency);
            _uiRewardShowView.tx_commonDesc4.gameObject.SetActivate(itemConfig.itemType == ItemType.Currency);
            if (itemConfig.itemType != ItemType.Currency)
            {
                _uiRewardShowView.tx_commonDesc2.text = itemConfig.desc.ToWords();
            }
            else
            {
                _uiRewardShowView.img_commonDescIcon.sprite = AtlasMgr.GetSprite(_uiRewardShowView.ViewName, itemConfig.icon);
                // Cash is shown through the attribute formatter inside a green colour tag; other
                // currencies show "+amount".
                if (itemConfig.id == BagController.GetCashSourceId())
                {
                    _uiRewardShowView.tx_commonDesc4.text = itemConfig.name.ToWords() + "  <color=#1ee527>" + Tables.tAttribute.AttributeValueConverToOperatorString(Attributes.AddCash, _valuesToShow[0].Item2) + "</color>";
                }
                else
                {
                    _uiRewardShowView.tx_commonDesc4.text = $"+{_valuesToShow[0].Item2}";
                }
            }

            // The type-name block appears only for items whose belong field equals 1.
            _uiRewardShowView.go_tweenTypeName.SetActivate(itemConfig.belong == 1);
        }
        void SetTimeMachineInfo(tItem itemConfig)
        {
            _uiRewardShowView.tx_timeName.text = itemConfig.name.ToWords();
            if (_templateImages.ContainsKey(itemConfig.big_icon))
            {
                _uiRewardShowView.raw_timeIcon.texture = _templateImages[itemConfig.big_icon];
                _uiRewardShowView.raw_timeIcon.SetNativeSize();
            }
            var drop = DropGroupHelper.GetFirstRewardInfoById(itemConfig.dropGroup);
            _timeMachineAwardItemId = drop.itemId;
            var awardItemConfig = Table<tItem>.FindItemByID(_timeMachineAwardItemId);
            // Example: a drop count of 2 and a head amount of 3 gives 6 hours, displayed through
            // the 21600-second time string.
            _timeMachineValue = drop.itemCount * _valuesToShow[0].Item2;
            _uiRewardShowView.tx_timeDesc1.text = DisaplyString.ToFormatCustomTimeString(_timeMachineValue * 3600);
            // 计算产出奖励
            _timeMachineRewardedValue = 0;
            switch (awardItemConfig.itemType)
            {
                case ItemType.Currency:
                    if (_timeMachineAwardItemId == BagController.GetCashSourceId())
                    {
                        // Cash reward is total income times hours times the current time step,
                        // computed in long arithmetic.
                        _timeMachineRewardedValue = GamePlayer.GetModel<InComeModel>().TotalInCome * _timeMachineValue * GameTimerManager.Instance.CurrentTimeStep();
                        long minEarned = GamePlayer.GetModel<SceneModel>().CurSceneCfg.bonus;
                        // Example: income 100, 6 hours, step 1 gives 600; with a scene bonus of
                        // 1000 it falls back to 6 × 1 × 1000 = 6000.
                        if (_timeMachineRewardedValue < minEarned)
                        {
                            _timeMachineRewardedValue = _timeMachineValue * GameTimerManager.Instance.CurrentTimeStep() * minEarned;
                        }
                    }
                    else
                    {
                        _timeMachineRewardedValue = _timeMachineValue;
                    }
                    break;
                case ItemType.PatientNum:
                    // The patient count for the duration and current scene is multiplied by the
                    // first value of global entry 20401's int array.
                    long patientNum = tGlobal.GetShopPatientsNum(_timeMachineValue, GamePlayer.GetModel<SceneModel>().CurSceneData.sceneId);
                    var queues = Table<tGlobal>.FindItemByID(20401).intArrValue;
                    long totalRewardCash = patientNum * queues[0];
                    _timeMachineRewardedValue = totalRewardCash;
                    break;
                default:
                    _timeMachineRewardedValue = _timeMachineValue;
                    break;
            }
            _uiRewardShowView.img_timeItemIcon.sprite = AtlasMgr.GetSprite(_uiRewardShowView.ViewName, awardItemConfig.icon);
        }
        #region btn callback
        void OnClickClose(EventAdaptor e, UnityEngine.EventSystems.PointerEventData p)
        {
            AudioT.PlayGeneralAudio(AudioIdConst.BtnClick);
            if (_valuesToShow.Count <= 0)
                return;
            // 跳过展示动画
            if (!_isShowed)
            {
                // The first click on a running animation jumps it to its end state and marks it
                // shown; the head entry stays.
                KillAllSequence();
                _isShowed = true;
                return;
            }
            // Removing the head makes the next entry the current one, which StartShow reads
            // through index 0.
            _valuesToShow.RemoveAt(0);
            // 已经到最后一个
            if (_valuesToShow.Count == 0)
            {
                // Resetting this flag lets the next batch start again through OnCloseView.
                _hadViewShow = false;
                KillAllSequence();
                // Loaded icons are forgotten by the hide handler, so a later event loads its icons again.
                UIManager.HideView(_uiRewardShowView.Uuid);
                _actCallBack?.Invoke();
            }
            else
            {
                KillAllSequence();
                StartShow(true);
            }
        }
        void KillAllSequence()
        {
            if (_panelSequence != null)
            {
                // The panel component is completed and the reference dropped; the icon sequence is
                // killed with completion so its end state is applied.
                _panelSequence.DOComplete(true);
                _panelSequence = null;
            }


            _iconSequence.Kill(true);
            _iconSequence = null;
        }
        void ClearView()
        {
            if (_panelSequence != null)
            {
                // The panel animation is killed here rather than completed, unlike
                // KillAllSequence.
                _panelSequence.DOKill(true);
            }
            _iconSequence.Kill(true);
            _iconSequence = null;
            _actCallBack = null;
            _valuesToShow.Clear();
            _hadViewShow = false;
            UIManager.HideView(_uiRewardShowView.Uuid);
        }
        #endregion
        void OnCloseView(Event @event)
        {
            // 关闭窗口的时候隐藏
            if (@event is SomeViewStatusChange somEvt)
            {
                // Hiding cancels the scroll ticker, detaches textures and releases every cached
                // icon path before clearing the cache.
                if (somEvt.ViewId == eVIEW_ID.REWARDSHOW_VIEW && somEvt.status == SomeViewStatusChange.Status.Hided)
                {
                    if (_bgTickInfo != null)
                    {
                        TimerMgr.CancelTicker(_bgTickInfo.TickId, false);
                        _bgTickInfo = null;
                    }
                    _uiRewardShowView.raw_commonIcon.texture = null;
                    _uiRewardShowView.raw_timeIcon.texture = null;
                    foreach (var tex in _templateImages)
                    {
                        LoaderMgr.ReleaseAsset(tex.Key);
                    }
                    _templateImages.Clear();
                }
                if (somEvt.ViewId == eVIEW_ID.REWARDSHOW_VIEW && somEvt.status == SomeViewStatusChange.Status.Showed && _valuesToShow.Count > 0)
                {
                    // The reveal starts here only if textures finished first; otherwise the later
                    // asset-load event starts it.
                    if (_hasLoadedTexture && !_hadViewShow)
                    {
                        StartShow();
                    }
                }
            }
            // Handles the opposite order: textures finish while the view is already visible and
            // the batch has not started.
            if (@event is SomeAssetLoadEvent && _uiRewardShowView != null && _uiRewardShowView.IsShowed && _valuesToShow.Count > 0 && !_hadViewShow)
            {
                if (_hasLoadedTexture)
                {
                    StartShow();
                }
            }
        }


    }

}
