/*
 * Turns Unity pointer callbacks on a UI object into events for enter, exit, down, up, click,
 * double click and long press, and passes SDK JSON strings through as an event. A press records
 * the mouse position and time and starts a TimerMgr ticker that polls for a long press. The
 * release cancels that ticker and lets CheckClickType decide whether a click or double click is
 * raised. It then stamps its own time for the next release to compare against. PassEvent can
 * forward an event to one chosen object further down the raycast results.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

using UnityEngine.UI;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// 事件适配器|用于处理GUI按钮点击事件
    /// </summary>
    public class SimpleEventAdaptor
        : MonoAdaptor, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {

        private float _areadlyPenetrateLayerCount = 0f;

        public GameObject AssginPentrateGameObject { get; set; }

        /// <summary>
        /// Seconds the pointer must stay down before the long-press poll raises onLongPressClick,
        /// measured with Time.realtimeSinceStartup.
        /// </summary>
        public float LongPressTime { get; set; } = 0.8f;

        /// <summary>
        /// Time at which the poll last raised onLongPressClick; CheckClickType uses it to swallow
        /// the release that ends a long press.
        /// </summary>
        private float LongPressStartTime { get; set; } = 0f;
        public event Action<SimpleEventAdaptor, PointerEventData> onPointerClick;

        public event Action<SimpleEventAdaptor, PointerEventData> onDoubleClick;

        public event Action<SimpleEventAdaptor, PointerEventData> onLongPressClick;

        public event Action<SimpleEventAdaptor, PointerEventData> onPointerEnter;

        public event Action<SimpleEventAdaptor, PointerEventData> onPointerExit;

        public event Action<SimpleEventAdaptor, PointerEventData> onPointerDown;

        public event Action<SimpleEventAdaptor, PointerEventData> onPointerUp;

        public event Action<SimpleEventAdaptor, string> onSdkCall;
        /// <summary>
        /// Mouse position captured on press, compared with the release position against
        /// ClickMaxOffset.
        /// </summary>
        private float PointX { get; set; } = 0f;

        private float PointY { get; set; } = 0f;

        /// <summary>
        /// ClickInterval (0.25) is the double-click window and the grace period after a long press.
        /// MinClickInterval (0.15) is both the lower edge of that window and the long-press poll
        /// interval passed to TimerMgr.
        /// </summary>
        private readonly float ClickInterval = 0.25f;

        private readonly float MinClickInterval = 0.15f;

        private float ClickMaxOffset { get; set; } = 50f;

        private float LastPointerUpTime { get; set; } = 0f;

        private long DoubleClikTicker { get; set; } = 0;

        private long LongPressTicker { get; set; } = 0;

        private float _lastPointerDownTime = 0f;


        public void OnPointerEnter(PointerEventData eventData)
        {
            if(onPointerEnter != null)
            {
                onPointerEnter(this, eventData);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (onPointerExit != null)
            {
                onPointerExit(this, eventData);
            }
        }

        public void OnPointerDown(PointerEventData evt)
        {
            LongPressStart(evt);
            PointX = Input.mousePosition.x;
            PointY = Input.mousePosition.y;

            if(onPointerDown != null)
            {
                onPointerDown(this, evt);
            }
        }

        private void LongPressStart(PointerEventData evt)
        {
            // A positive stamp marks the pointer as held. OnPointerUp sets it to -1, which makes a
            // still-running poll cancel itself.
            _lastPointerDownTime = Time.realtimeSinceStartup;
            ResetLongPressClick();
            LongPressTicker = TimerMgr.StartTimeTick(0, null,
            (x) =>
            {
                if (_lastPointerDownTime <= 0)
                {
                    TimerMgr.CancelTicker(LongPressTicker);
                    return;
                }
                // Example with the default 0.8: pressed at 10.0, a poll at 10.6 returns and waits,
                // while a poll at 10.9 goes on and fires once.
                if (Time.realtimeSinceStartup - _lastPointerDownTime <= this.LongPressTime)
                    return;

                TimerMgr.CancelTicker(LongPressTicker);
                // LongPressStartTime is stamped only when a handler is attached, so with no
                // handler the release after a long hold still counts as a click.
                if (this.onLongPressClick != null)
                {
                    this.LongPressStartTime = Time.realtimeSinceStartup;
                    this.onLongPressClick(this, evt);
                }
            }, null, 0, this.MinClickInterval, true).TickId;
        }

        /// <summary>
        /// Raises onLongPressClick at once for the given event, without the timing checks the poll
        /// applies.
        /// </summary>
        public void LongPressEnd(PointerEventData evt)
        {
            if (this.onLongPressClick != null)
            {
                this.onLongPressClick(this, evt);
            }
        }

        private void ResetLongPressClick()
        {
            TimerMgr.CancelTicker(LongPressTicker);
        }

        public void OnPointerUp(PointerEventData evt)
        {
            // The order matters: CheckClickType must read _lastPointerDownTime and the previous
            // LastPointerUpTime before the next two lines overwrite them.
            ResetLongPressClick();
            CheckClickType(evt);
            _lastPointerDownTime = -1;
            LastPointerUpTime = Time.realtimeSinceStartup;
            if (onPointerUp != null)
            {
                onPointerUp(this, evt);
            }
        }

        public void SDKCall(string json)
        {
            if(onSdkCall != null)
            {
                onSdkCall(this, json);
            }
        }

        /// <summary>
        /// Decides whether a release counts as a click. A release that ends a long press, or comes
        /// within 0.25 seconds of one, is ignored, as is any release that moved 50 or more units on
        /// either axis.
        /// </summary>
        private void CheckClickType(PointerEventData evt)
        {
            // More than 0.25 since the last release means no double click can be pending, so its
            // ticker is cancelled.
            if(Time.realtimeSinceStartup - this.LastPointerUpTime > ClickInterval)
            {
                ResetDoubleClick();
            }

            // The second test catches a long press that fired during this press, even when the
            // release comes more than 0.25 after it.
            if (Time.realtimeSinceStartup - this.LongPressStartTime < ClickInterval
                || (_lastPointerDownTime > 0 && this.LongPressStartTime > _lastPointerDownTime))
                return;

            if(Mathf.Abs(Input.mousePosition.x - PointX) < ClickMaxOffset 
                && Mathf.Abs(Input.mousePosition.y - PointY) < ClickMaxOffset)
            {
                // All click and double-click handling sits inside this check, so with no
                // onPointerClick handler onDoubleClick is never raised either.
                if (this.onPointerClick != null)
                {
                    Action<Action> CallBack = x =>
                    {
                        if (x != null)
                            x();
                        if (this.onPointerClick != null)
                            this.onPointerClick(this, evt);
                    };
                    // LastPointerUpTime is 0 before the first release and after ClearEvent, so
                    // that release is always a plain click.
                    if (LastPointerUpTime <= 0)
                    {
                        CallBack(null);              
                    }
                    else
                    {
                        // Releases closer than 0.15 or further than 0.25 from the previous one are
                        // plain clicks. Only a gap in between, such as 0.2, also starts the
                        // double-click ticker.
                        if(Time.realtimeSinceStartup - LastPointerUpTime < MinClickInterval)
                        {
                            CallBack(null);
                        }
                        else if (Time.realtimeSinceStartup - LastPointerUpTime > ClickInterval)
                        {
                            CallBack(null);
                        }
                        else
                        {
                            //优化性能，暂时连击等同与单击
                            CallBack(() =>
                            {
                                //检查是否连击
                                this.ResetDoubleClick();
                                var lastupdata = Time.realtimeSinceStartup;
                                // Started with 1, an empty delegate, null and a delegate that
                                // raises onDoubleClick. CallBack raises the single click right
                                // after this ticker starts, so such a second click produces both
                                // events.
                                this.DoubleClikTicker = TimerMgr.StartTimeTick(1,
                                    x =>
                                    {

                                    }, null,
                                    (y) =>
                                    {
                                        //连击成功
                                        if (this.onDoubleClick != null)
                                            this.onDoubleClick(this, evt);
                                    }, 0, 1).TickId;
                            });

                        }
                    }
                }
            }
        }

        private void ResetDoubleClick()
        {
            TimerMgr.CancelTicker(DoubleClikTicker);
        }

        public override void ClearEvent()
        {
            // Cancels both tickers and zeroes the time stamps, so the next release is treated as a
            // first click; ClickMaxOffset returns to 50.
            TimerMgr.CancelTicker(this.LongPressTicker);
            TimerMgr.CancelTicker(this.DoubleClikTicker);
            this.LongPressStartTime = 0;
            this.LastPointerUpTime = 0;
            this.ClickMaxOffset = 50f;
        }

        public void SetClickMaxOffset(float value)
        {
            this.ClickMaxOffset = value;
        }

        /// <summary>
        /// Does nothing unless AssginPentrateGameObject is set. Otherwise it raycasts with the
        /// event data and runs function only on that object, and only if the raycast hit it.
        /// </summary>
        public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function) where T : IEventSystemHandler
        {
            if (!AssginPentrateGameObject)
                return;

            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(data, results);
            var indx = -1;
            for (int i = 0; i < results.Count; i++)
            {
                if (AssginPentrateGameObject == results[i].gameObject)
                {
                    indx = i;
                    break;
                }
            }

            _areadlyPenetrateLayerCount++;
            if (indx >= 0 && results.Count > indx)
            {
                ExecuteEvents.Execute(results[indx].gameObject, data, function);
            }

            _areadlyPenetrateLayerCount = 0;
        }
    }
}
