/*
 * Drives the time-behaviour panel, which lists the queued timed events in
 * HomePageModel.timeBehaviorQueue and tracks the one at the head. On startup it fetches the model
 * and drops head entries already outside their time window, then creates the view on first use or
 * reuses it. Showing the view hooks OnTimeBehaviorViewUpdate into the global per-frame update.
 * That handler redraws the header when the head id changes, and every TimeScale seconds of
 * accumulated frame time it refreshes the clock and progress bar and dequeues the head once its
 * window has passed. ClearData, run from OnExited, unhooks the update and empties the config
 * cache.
 */
using System.Collections.Generic;
using Peldatia.Framework;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    public class TimeBehaviorViewController : Controller
    {
        private UITimeBehaviorView _uiTimeBehaviorView;
        private HomePageModel _homePageModel;
        private HashSet<uint> _currTimeBehavior = new HashSet<uint>(4);
        private HashSet<uint> _wait2Dequeue = new HashSet<uint>(4);

        /// <summary>
        /// Accumulates Time.deltaTime between ticks; reset to zero each time On1sTick fires.
        /// </summary>
        private float _1sTick;
        /// <summary>
        /// Last game time read by RefreshTimeProgress, compared directly with the table's time
        /// pair; UpdateTimeBehaviorItem uses it to colour rows.
        /// </summary>
        private long _gameTime;
        /// <summary>
        /// Head id seen on the previous frame; it starts at 0, so the first update after showing
        /// redraws the header unless the head id is itself 0.
        /// </summary>
        private uint _lastPeekId;

        /// <summary>
        /// Table rows cached by id, filled lazily by GetTempTimeBehavior and cleared on exit.
        /// </summary>
        private Dictionary<uint, tTimeBehavior> _timeBehaviorCfg = new Dictionary<uint, tTimeBehavior>(4);

        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
            // Registered as a persistent event, so NotifyViewTweenDone filters by view id and
            // status itself.
            EventEmitter.Register(typeof(SomeViewStatusChange), NotifyViewTweenDone);
        }

        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            SetData();
            OpenTimeBehaviorView();
        }
        void NotifyViewTweenDone(Event @event)
        {
            var result = @event as SomeViewStatusChange;
            if (result == null) return;
            if (result.ViewId != eVIEW_ID.TIME_BEHAVIOR_VIEW) return;
            // The list is rebuilt again once the show transition reports Showed, in addition to
            // the rebuild in ShowTimeBehaviorView.
            if (result.status == SomeViewStatusChange.Status.Showed)
            {
                _uiTimeBehaviorView.scrollex_time.UpdateData();
            }
        }

        private void SetData()
        {
            _homePageModel = GamePlayer.GetModel<HomePageModel>();
            CheckTimeBehaviorByStart();
        }

        private void OpenTimeBehaviorView()
        {
            // Views are created once and kept; later entries only re-run the show path, so the
            // click handlers in InitTimeBehaviorView are attached a single time.
            if (_uiTimeBehaviorView != null)
            {
                ShowTimeBehaviorView();
                return;
            }

            // The view reference only exists inside this callback, and init and scroll setup must
            // come before ShowTimeBehaviorView, because showing calls UpdateData on the scroll,
            // which needs the count and update functions.
            UIManager.CreateView(eVIEW_ID.TIME_BEHAVIOR_VIEW, (view) =>
            {
                _uiTimeBehaviorView = view as UITimeBehaviorView;
                InitTimeBehaviorView();
                InitTimeBehaviorScroll();
                ShowTimeBehaviorView();
            });
        }

        private void InitTimeBehaviorView()
        {
            // Clicking the background or the close button leaves the system the same way.
            _uiTimeBehaviorView.btn_bg.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
                ControllerManager.ExitSystem(SystemEntry.TimeBehavior); 
            };

            _uiTimeBehaviorView.btn_close.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
                ControllerManager.ExitSystem(SystemEntry.TimeBehavior);
            };
        }

        private void ShowTimeBehaviorView()
        {
            RefreshNpcBehavior();
            _uiTimeBehaviorView.scrollex_time.UpdateData();
            UIManager.ShowView(_uiTimeBehaviorView.Uuid);
            // Subscribed on every show and removed in ClearData; the two must stay paired so the
            // update stops running after exit.
            SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update += OnTimeBehaviorViewUpdate;
        }

        private void InitTimeBehaviorScroll()
        {
            // The row count follows the live queue length, so UpdateData after a Dequeue shrinks
            // the list by one.
            _uiTimeBehaviorView.scrollex_time.SetItemCountFunc(() =>
            {
                return _homePageModel.timeBehaviorQueue.Count;
            });
            _uiTimeBehaviorView.scrollex_time.SetItemNameFunc((_) =>
            {
                return "Item";
            });
            _uiTimeBehaviorView.scrollex_time.SetItemPadding(new Vector2(0f, 10f));
            _uiTimeBehaviorView.scrollex_time.SetUpdateFunc(UpdateTimeBehaviorItem);
        }

        private void UpdateTimeBehaviorItem(int index, RectTransform rect)
        {
            // The index is the queue position, 0 being the current head; config is fetched before
            // the null check, so the cache fills even for rows without a RectTransform.
            var peek = _homePageModel.timeBehaviorQueue.Get(index);
            var tempData = GetTempTimeBehavior(peek);

            if (rect == null)
                return;

            rect.gameObject.FindByType<TextMeshProUGUI>("name").text = tempData.name.ToWords();
            rect.gameObject.FindByType<TextMeshProUGUI>("desc").text = tempData.desc.ToWords();
            var image = rect.gameObject.FindByType<Image>("icon");
            image.SetSprite(AtlasMgr.GetSprite(_uiTimeBehaviorView.ViewName, tempData.tureIcon));
            image.SetNativeSize();
            var start = tempData.time[0];
            var end = tempData.time[1];
            // In-time is a half-open window: with time {3600, 7200}, a game time of 3600 is in and
            // 7200 is out; in-time rows take the first colour of each pair below.
            var isInTime = start <= _gameTime && _gameTime < end;

            rect.gameObject.FindByType<TextMeshProUGUI>("starTime").text = ((long)start).FormatNumHM();
            rect.gameObject.FindByType<TextMeshProUGUI>("endTime").text = ((long)end).FormatNumHM();
            rect.GetComponent<Image>().color = isInTime ? "#4A6194".GetColor() : "#29354A".GetColor();
            rect.gameObject.FindByType<Image>("tag").color = isInTime ? "#d28d01".GetColor() : "#2A93D6".GetColor();
            rect.gameObject.FindByType<Image>("nameBg").color = isInTime ? "#d26801".GetColor() : "#096199".GetColor();
        }

        private void RefreshNpcBehavior()
        {
            // Puts the current head's name and icon in the header; the header uses icon while list
            // rows use tureIcon.
            var peek = _homePageModel.timeBehaviorQueue.Peek();
            var tempData = GetTempTimeBehavior(peek);
            _uiTimeBehaviorView.tx_eventName.text = tempData.name.ToWords();
            _uiTimeBehaviorView.img_eventIcon.sprite = AtlasMgr.GetSprite(_uiTimeBehaviorView.ViewName, tempData.icon);
        }

        /// <summary>
        /// 进入join组件时，如果队列首元素已不在时间范围内就dequeue
        /// </summary>
        private void CheckTimeBehaviorByStart()
        {
            // Dequeues from the head while the head is outside its window, stopping at the first
            // in-time entry.
            for (int i = 0; i < _homePageModel.timeBehaviorQueue.Count; i++)
            {
                var id = _homePageModel.timeBehaviorQueue.Peek();
                if (_homePageModel.TimeBehaviorInTime(id))
                    break;
                _homePageModel.timeBehaviorQueue.Dequeue();
            }
        }

        /// <summary>
        /// 时间事件出列
        /// </summary>
        private void CheckTimeBehavior()
        {
            // Removes at most one expired head per tick, then refreshes the list and header and
            // records the new head id, so the per-frame check does not redraw again.
            if (_homePageModel.timeBehaviorQueue.Count > 0)
            {
                var id = _homePageModel.timeBehaviorQueue.Peek();
                if (!_homePageModel.TimeBehaviorInTime(id))
                {
                    _homePageModel.timeBehaviorQueue.Dequeue();
                    _uiTimeBehaviorView.scrollex_time.UpdateData();
                    RefreshNpcBehavior();
                    _lastPeekId = _homePageModel.timeBehaviorQueue.Peek();
                }
            }
        }

        private void OnTimeBehaviorViewUpdate(MonoAdaptor mono)
        {
            // Catches any change to the head since the last frame and redraws the progress bar and
            // header.
            if (_lastPeekId != _homePageModel.timeBehaviorQueue.Peek())
            {
                _lastPeekId = _homePageModel.timeBehaviorQueue.Peek();
                RefreshTimeProgress();
                RefreshNpcBehavior();
            }
            // Fires once accumulated frame time reaches TimeScale; with TimeScale 1 at 60 fps the
            // tick runs about every 60 frames, and the firing frame's delta is dropped because the
            // counter resets to 0.
            if (_1sTick >= GameTimerManager.Instance.TimeScale)
            {
                On1sTick();
                _1sTick = 0f;
            }
            else
            {
                _1sTick += Time.deltaTime;
            }
        }

        private void On1sTick()
        {
            RefreshTimeBehavior();
        }

        private void RefreshTimeBehavior()
        {
            // Ticks do nothing while the view is hidden, so the queue is not advanced here until
            // it is shown again.
            if (_uiTimeBehaviorView == null || !_uiTimeBehaviorView.IsShowed)
                return;

            RefreshTimeProgress();
            CheckTimeBehavior();
        }

        private void RefreshTimeProgress()
        {
            _gameTime = GameTimerManager.Instance.GetGameTimeInSeconds();
            _uiTimeBehaviorView.tx_timeRun.text = _gameTime.FormatNumHM();
            var peekTB = Table<tTimeBehavior>.FindItemByID(_homePageModel.timeBehaviorQueue.Peek());
            float start = peekTB.time[0];
            float end = peekTB.time[1];
            // Progress is the fraction of the head's window elapsed: start 3600, end 7200 and game
            // time 5400 give (5400-3600)/(7200-3600) = 0.5.
            float val = (_gameTime - start) / (end - start);
            _uiTimeBehaviorView.slider_time.value = val;
        }

        private tTimeBehavior GetTempTimeBehavior(uint id)
        {
            // Each id hits the table once until ClearData; later row and header refreshes reuse
            // the cached row.
            if (!_timeBehaviorCfg.ContainsKey(id))
            {
                _timeBehaviorCfg.Add(id, Table<tTimeBehavior>.FindItemByID(id));
            }

            return _timeBehaviorCfg[id];
        }

        private void ClearData()
        {
            _homePageModel = null;
            _wait2Dequeue.Clear();
            _timeBehaviorCfg.Clear();
            SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update -= OnTimeBehaviorViewUpdate;
        }

        public override void OnExited()
        {
            base.OnExited();
            // Resets the scroll to its start, so the next opening begins at the top of the list.
            _uiTimeBehaviorView.scrollex_time.ScrollToPos(Vector2.zero);
            ClearData();
            if (_uiTimeBehaviorView != null && _uiTimeBehaviorView.IsShowed)
            {
                UIManager.HideView(_uiTimeBehaviorView.Uuid);
            }
        }
    }
}
