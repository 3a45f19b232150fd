/*
 * Controller for the double-income view: the first startup creates the view and wires its buttons,
 * and later startups reuse that same view. While the view is shown, a repeating ticker refreshes a
 * slider and a countdown text from InComeModel's remaining double-income time; exiting cancels the
 * ticker and hides the view. One button plays a rewarded ad and adds double-income time only when
 * the ad reports success, and the two shop buttons exit this system before opening the shop.
 */
using System;
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    public class DoubleTimeViewController: Controller
    {
        InComeModel _inComeModel;
        private UIDoubleTimeView   _uiDoubleTimeView;
        private TickInfoBase _doubleTimeViewTick;

        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
        }

        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            _inComeModel = GamePlayer.GetModel<InComeModel>();
            OpenDoubleTimeView();
        }

        /// <summary>
        /// The view is created asynchronously, so handlers are attached once in the creation
        /// callback; reopening skips wiring and only restarts the ticker.
        /// </summary>
        private void OpenDoubleTimeView()
        {
            if(_uiDoubleTimeView != null)
            {
                ShowDoubleTime();
                return;
            }
            UIManager.CreateView(eVIEW_ID.DOUBLETIME_VIEW, (view) =>
            {
                _uiDoubleTimeView = view as UIDoubleTimeView;
                InitDoubleTimeView();
                ShowDoubleTime();
            });
        }

        void InitDoubleTimeView()
        {
            _uiDoubleTimeView.btn_close.onPointerClick += (EventAdaptor eventAdaptor, UnityEngine.EventSystems.PointerEventData data) =>
            {
                AudioT.PlayGeneralAudio(4, AudioChannel.Ui, 1);
                ControllerManager.ExitSystem(SystemEntry.DoubleTimeController);
            };
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiDoubleTimeView.btn_iconLang);
            _uiDoubleTimeView.btn_iconLang.onPointerClick += (EventAdaptor eventAdaptor, UnityEngine.EventSystems.PointerEventData data) =>
            {
                AudioT.PlayGeneralAudio(4, AudioChannel.Ui, 1);
                // The button stays disabled until the ad callback runs, so repeated taps cannot
                // start a second ad; it is re-enabled whether or not the ad succeeded.
                _uiDoubleTimeView.btn_iconLang.enabled = false;
                NativeExtension.PlayRewardAd("1002", "双倍收益时间", (callback) =>
                {
                    if (callback)
                        _inComeModel.AddDoubleIncomeTime();
                    _uiDoubleTimeView.btn_iconLang.enabled = true;
                });
            };
            _uiDoubleTimeView.btn_shopAd.onPointerClick += (EventAdaptor eventAdaptor, UnityEngine.EventSystems.PointerEventData data) =>
            {
                AudioT.PlayGeneralAudio(4, AudioChannel.Ui, 1);
                // Nothing happens if the shop is already open.
                if (!ControllerManager.SystemIsOpened(SystemEntry.ShopController))
                {
                    ControllerManager.ExitSystem(SystemEntry.DoubleTimeController);
                    ControllerManager.OpenSystem(SystemEntry.ShopController);
                }
            };
            _uiDoubleTimeView.btn_shop.onPointerClick += (EventAdaptor eventAdaptor, UnityEngine.EventSystems.PointerEventData data) =>
            {
                AudioT.PlayGeneralAudio(4, AudioChannel.Ui, 1);
                if (!ControllerManager.SystemIsOpened(SystemEntry.ShopController))
                {
                    ControllerManager.ExitSystem(SystemEntry.DoubleTimeController);
                    ControllerManager.OpenSystem(SystemEntry.ShopController, 42052);
                }
            };

        }

        private void ShowDoubleTime()
        {
            StartDoubleTimeTick();
            _uiDoubleTimeView.btn_iconLang.enabled = true;
            UIManager.ShowView(_uiDoubleTimeView.Uuid); 
        }

        private void StartDoubleTimeTick()
        {
            // The ticker is cancelled by ClearDoubleTimeTick when the system exits.
            _doubleTimeViewTick = TimerMgr.StartTimeTick(0, DoubleTimeTick
            , DoubleTimeTick, null, int.MaxValue, GameTimerManager.Instance.TimeScale);
        }

        private void ClearDoubleTimeTick()
        {
            if (_doubleTimeViewTick != null)
            {
                TimerMgr.CancelTicker(_doubleTimeViewTick.TickId);
                _doubleTimeViewTick = null;
            }
        }

        private void DoubleTimeTick(TickInfoBase tickInfoBase)
        {
            long maxTime = 7200;
            long leftTime = _inComeModel.GetDoubleIncomeTime();
            // The slider shows remaining time as a fraction of 7200: 1800 left gives 0.25.
            // Converting to float avoids integer division, which would give 0 here.
            _uiDoubleTimeView.slider_doubleTime.value = leftTime / Convert.ToSingle(maxTime);
            _uiDoubleTimeView.tx_doubleTime.text = leftTime.FormatNumM();
        }
        public override void OnExited()
        {
            base.OnExited();
            ClearDoubleTimeTick();
            // Hides only a view that exists and is showing, since exit can run before the
            // asynchronous creation finishes.
            if (_uiDoubleTimeView != null && _uiDoubleTimeView.IsShowed)
            {
                UIManager.HideView(_uiDoubleTimeView.Uuid);
            }
        }
    }
}
