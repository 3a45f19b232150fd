/*
 * Shows a full-screen mask while a locked cutscene plays. On ShowCgMaskEvent it stores the CgInfo
 * and end callback and opens itself. On startup it creates or reuses its view, grows a mask rect,
 * activates and plays the cutscene, and hooks a per-frame tick. The tick starts the shrink once
 * the remaining playback time is within the animation length, and the shrink's completion exits
 * the controller. The skip button stops the cutscene through CGManager and exits at once, and both
 * the skip and close paths turn the Tip UI layer back on.
 */
using DG.Tweening;
using Peldatia.Game.Tables;

using UnityEngine;
using UnityEngine.UI;
using EventSystem = UnityEngine.EventSystems.EventSystem;

using Peldatia.Framework;
using Peldatia.FirmWare;

namespace Peldatia.Game
{
    public class CGMaskController : Controller
    {
        private UICgMaskView _uiCgMaskView = null;
        private RectTransform _maskRect;
        /// <summary>
        /// Sets the length in seconds of both the grow and shrink tweens, and the lead time for
        /// closing: a 10 s cutscene starts shrinking at 8 s.
        /// </summary>
        private float _maskAnimDuration = 2f;
        
        private System.Action _closeCallback;
        private CgInfo _cgInfo;
        /// <summary>
        /// Keeps the tick from restarting the shrink every frame; reset on startup and when the
        /// shrink completes.
        /// </summary>
        private bool _isClosing;
        
        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
            EventEmitter.Register(typeof(ShowCgMaskEvent), NotifyShowCgMaskView);
        }
        
        private void NotifyShowCgMaskView(Event e)
        {
            if (!(e is ShowCgMaskEvent eve)) return;
            _cgInfo = eve.cgInfo;
            _closeCallback = eve.endCallback;
            // An event that arrives while the mask is open is not queued. Its cutscene is skipped
            // at once, and CGManager still runs that cutscene's end callback. Without a CgInfo the
            // callback runs immediately, and both stored copies are cleared so they cannot fire
            // again.
            if(!ControllerManager.SystemIsOpened(SystemEntry.CgMaskController))
            {
                ControllerManager.OpenSystem(SystemEntry.CgMaskController);
            }
            else
            {
                if (_cgInfo != null)
                {
                    CGManager.SkipCG(_cgInfo);
                    _closeCallback = null;
                    eve.endCallback = null;
                }
                else
                {
                    _closeCallback?.Invoke();
                    _closeCallback = null;
                    eve.endCallback = null;
                }
            }
        }
        
        private void SetUpdate(bool isUpdate)
        {
            if (isUpdate)
            {
                GlobalAdaptor.Instance.monoAdaptor.update += OnUpdate;
            }
            else
            {
                GlobalAdaptor.Instance.monoAdaptor.update -= OnUpdate;
            }
        }

        private void OnUpdate(MonoBehaviour mono)
        {
            CgMaskTick();
        }

        private void CgMaskTick()
        {
            if (_cgInfo == null)
            {
                return;
            }
            if (!_cgInfo.isPlaying)
            {
                return;
            }
            // Remaining time is checked every frame. For example, duration 12 and current time
            // 10.5 leave 1.5, which is at most 2, so DoClose runs once.
            if (_cgInfo.cgController.CgDuration() - _cgInfo.cgController.CgCurrentTime() <= _maskAnimDuration &&
                !_isClosing)
            {
                DoClose();
            }
        }
        
        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            // Cleared so the tick can start a shrink for this run even if the last run ended by
            // skipping.
            _isClosing = false;
            OpenCgMaskView();
        }

        public override void OnExited()
        {
            base.OnExited();
            if (_uiCgMaskView != null)
            {
                // Only a shown view is destroyed and the tick unhooked. Because the field is
                // cleared, the next startup creates a fresh view through CreateView.
                if (_uiCgMaskView.IsShowed)
                {
                    _closeCallback = null;
                    UIManager.DestroyUI(_uiCgMaskView.Uuid);
                    _uiCgMaskView = null;
                    
                    SetUpdate(false);
                }
            }
        }

        private void OpenCgMaskView()
        {
            // A kept view is reused without rebinding; a new view first gets its mask rect and
            // skip handler.
            if (_uiCgMaskView != null)
            {
                PreCgMask();
                UIManager.ShowView(_uiCgMaskView.Uuid);
                SetUpdate(true);
            }
            else
            {
                UIManager.CreateView(eVIEW_ID.CGMASK_VIEW, (view) =>
                {
                    _uiCgMaskView = (UICgMaskView) view;
                    _maskRect = _uiCgMaskView.raw_masker.GetComponent<RectTransform>();
                    
                    BindBtn();
                    PreCgMask();
                    UIManager.ShowView(_uiCgMaskView.Uuid);
                    SetUpdate(true);
                });
            }
        }

        private void BindBtn()
        {
            // Clearing first leaves exactly one skip handler on the button.
            _uiCgMaskView.btn_skip.ClearEvent();
            _uiCgMaskView.btn_skip.onPointerClick += (adpater, data) =>
            {
                SkipCg();
            };
        }
        
        private void SkipCg()
        {
            // Cleared after skipping so the tick no longer reads the stopped cutscene.
            if (_cgInfo != null)
            {
                CGManager.SkipCG(_cgInfo);
                _cgInfo = null;
            }

            // Killing the tween without completing it prevents DoClose's completion from running
            // after this exit.
            _maskRect.DOKill();
            UIManager.SetUILayerUnderActive(eUILayerType.Tip, true);
            ControllerManager.ExitSystem(SystemEntry.CgMaskController);
            GameAnalytics.NewBusinessEvent("performance_button", "{\"skip_click\":\"跳过按钮\"}");
        }
        
        private void PreCgMask()
        {
            UIManager.SetUILayerUnderActive(eUILayerType.Tip, false);
            // Starts from zero so the grow tween always runs the full range from 0 to 2000 on each
            // axis.
            _maskRect.sizeDelta = Vector2.zero;
            DoOpen();
        }

        private void DoOpen()
        {
            _maskRect.DOKill();
            _maskRect.DOSizeDelta(Vector2.one * 2000, _maskAnimDuration).SetAutoKill();
            // Without a CgInfo the end callback runs at once, and the mask starts shrinking right
            // after it began to grow.
            if (_cgInfo != null)
            {
                _cgInfo.cgController.gameObject.SetActivate(true);
                _cgInfo.cgController.Play();
            }
            else
            {
                _closeCallback?.Invoke();
                _closeCallback = null;
                DoClose();
            }
        }
        
        private void DoClose()
        {
            _isClosing = true;
            _maskRect.DOKill();
            // The exit happens only when the shrink completes, about two seconds later; killing
            // this tween elsewhere cancels that exit.
            _maskRect.DOSizeDelta(Vector2.zero, _maskAnimDuration).OnComplete(() =>
            {
                UIManager.SetUILayerUnderActive(eUILayerType.Tip, true);
                ControllerManager.ExitSystem(SystemEntry.CgMaskController);
                _cgInfo = null;
                _isClosing = false;
            }).SetAutoKill();
        }
    }
}
