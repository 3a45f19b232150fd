/*
 * Turns Unity EventSystem pointer callbacks on a GameObject into C# events that other code
 * subscribes to, each raised with this component and the event data. A release first runs
 * double-click detection, timed against the previous release, and then raises the click and up
 * events. A pointer down stamps the start of a possible long press, and drags, scrolls and resets
 * clear that stamp. Drag callbacks are also forwarded to one assigned GameObject if a raycast
 * finds it under the pointer. ClearEvent drops every subscriber at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


namespace Peldatia.FirmWare
{
    public class EventAdaptor : MonoAdaptor, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler,
      IBeginDragHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler,
      IScrollHandler
    {
        /// <summary>
        /// Counter raised while PassEvent forwards an event and set back to zero once forwarding
        /// ends.
        /// </summary>
        private float _areadlyPenetrateLayerCount;
        /// <summary>
        /// Target that PassEvent forwards drag events to; while it is null, drag events stay on
        /// this object only.
        /// </summary>
        public GameObject AssginPentrateGameObject { get; set; }

        /// <summary>
        /// Seconds of Time.time a press must last for LongPressEnd, or the tick started in
        /// LongPressStart, to raise onLongPressClick.
        /// </summary>
        public float LongPressTime { get; set; } = 0.5f;
        public event Action<EventAdaptor, PointerEventData> onPointerClick;

        public event Action<EventAdaptor, PointerEventData> onDoubleClick;

        public event Action<EventAdaptor, PointerEventData> onLongPressClick;

        public event Action<EventAdaptor, PointerEventData> onPointerEnter;
        public event Action<EventAdaptor, PointerEventData> onPointerExit;
        public event Action<EventAdaptor, PointerEventData> onPointerDown;

        public event Action<EventAdaptor, PointerEventData> onPointerUp;

        public event Action<EventAdaptor, PointerEventData> onDrag;

        public event Action<EventAdaptor, PointerEventData> onInitializePotentialDrag;
        public event Action<EventAdaptor, PointerEventData> onBeginDrag;
        public event Action<EventAdaptor, PointerEventData> onEndDrag;
        public event Action<EventAdaptor, PointerEventData> onScroll;
        public event Action<EventAdaptor> onScrollCellReturn;
        public event Action<EventAdaptor, int> onScrollCellIndex;
        public event Action<EventAdaptor, object> onScrollCellContent;

        public event Action<EventAdaptor, string> onSdkCall;

        private float PointX { get; set; }
        private float PointY { get; set; }

        /// <summary>
        /// Seconds after a first release during which a second release is checked as a double
        /// click; a second release sooner than MinClickInterval is dropped instead.
        /// </summary>
        private float ClickInterval { get; } = 0.3f;

        private float MinClickInterval { get; } = 0.2f;

        /// <summary>
        /// Time.time of the first release of a possible double click, with PointX and PointY as its
        /// screen position; all three are zero after ResetDoubleClick.
        /// </summary>
        private float LastPointerUpTime { get; set; }

        private long DoubleClikTicker { get; set; }

        private long LongPressTicker { get; set; }

        /// <summary>
        /// Largest distance in screen pixels, on each axis separately, between the two releases of
        /// a double click; changed through SetClickMaxOffset.
        /// </summary>
        private float ClickMaxOffset { get; set; } = 20;

        /// <summary>
        /// Time.time of the last pointer down, or float.MaxValue after a reset, which keeps
        /// LongPressEnd from firing until the next press.
        /// </summary>
        private float _longPressStartTime;

        public void OnPointerEnter(PointerEventData eventData)
        {
            if(null != onPointerEnter)
                onPointerEnter(this, eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if(null != onPointerExit)
                onPointerExit(this, eventData);
        }

        public void OnPointerDown(PointerEventData evt)
        {
            if(null != onPointerDown)
                onPointerDown(this, evt);


            _longPressStartTime = Time.time;
        }

        private void LongPressStart(PointerEventData evt)
        {
            if (onLongPressClick != null)
            {
                // The tick id is kept so ResetLongPressClick can cancel the tick if the press
                // ends, drags or scrolls before LongPressTime; the callback also resets, clearing
                // the stamp and the tick.
                LongPressTicker =
                    TimerMgr.StartTimeTick(LongPressTime,
                        _ =>
                        {
                            if (onLongPressClick != null)
                            {
                                onLongPressClick(this, evt);
                            }

                            ResetLongPressClick();
                        }).TickId;
            }
        }

        public void LongPressEnd(PointerEventData evt)
        {
            // Example with LongPressTime 0.5: a down at 3.0 and an end at 3.6 give 0.6 and raise
            // onLongPressClick, while an end at 3.4 does not. After a reset the start is
            // float.MaxValue, so the difference is negative and nothing fires.
            if (Time.time - _longPressStartTime >= LongPressTime && onLongPressClick != null)
            {
                onLongPressClick(this, evt);
            }
            ResetLongPressClick();
        }

        private void ResetLongPressClick()
        {
            _longPressStartTime = float.MaxValue;
            if (LongPressTicker > 0)
            {
                TimerMgr.CancelTicker(LongPressTicker);
            }
        }

        public void OnPointerUp(PointerEventData evt)
        {
            // Double-click detection runs first, so onDoubleClick is raised before onPointerClick;
            // onPointerClick still fires on every release, including the second release of a
            // double click.
            CheckClickType(evt);
            if (onPointerClick != null)
            {
                onPointerClick(this, evt);
            }

            if (null != onPointerUp)
                onPointerUp(this, evt);
        }

        public void OnDrag(PointerEventData eventData)
        {
            // A drag, like a scroll or the start or end of a drag, cancels the pending long press.
            ResetLongPressClick();
            if (null != onDrag)
                onDrag(this, eventData);

            // After the local subscribers run, the same drag is handed to AssginPentrateGameObject
            // if it lies under the pointer.
            PassEvent(eventData, ExecuteEvents.dragHandler);
        }

        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (null != onInitializePotentialDrag)
                onInitializePotentialDrag(this, eventData);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            ResetLongPressClick();
            if (null != onBeginDrag)
                onBeginDrag(this, eventData);

            PassEvent(eventData, ExecuteEvents.beginDragHandler);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            ResetLongPressClick();
            if (null != onEndDrag)
                onEndDrag(this, eventData);

            PassEvent(eventData, ExecuteEvents.endDragHandler);
        }

        public void OnScroll(PointerEventData eventData)
        {
            ResetLongPressClick();
            if (null != onScroll)
                onScroll(this, eventData);
        }

        public void SDKCall(string json)
        {
            if(null != this.onSdkCall)
                onSdkCall(this, json);
        }

        /// <summary>
        /// Example with the defaults: a release at 5.0 takes the else branch, storing 5.0 and its
        /// position. A release at 5.25 is 0.25 later, inside 0.3 and not below 0.2, so it raises
        /// onDoubleClick if it is within ClickMaxOffset on both axes. A release at 5.1 is dropped.
        /// Either way the stored state is reset, so a third quick release starts a new pair.
        /// </summary>
        private void CheckClickType(PointerEventData evt)
        {
            float cur_time = Time.time;
            if (cur_time - LastPointerUpTime < ClickInterval)
            {
                ResetDoubleClick();
                if (cur_time - LastPointerUpTime < MinClickInterval)
                {
                    return;
                }
                if (Mathf.Abs(evt.position.x - this.PointX) < this.ClickMaxOffset
                    && Mathf.Abs(evt.position.y - this.PointY) < this.ClickMaxOffset)
                {
                    if(null != this.onDoubleClick)
                        onDoubleClick(this, evt);
                }
            }
            else
            {
                ResetDoubleClick();
                // The tick's callback clears the stored first release once ClickInterval has
                // passed, so a later release starts a new pair.
                DoubleClikTicker = TimerMgr.StartTimeTick(ClickInterval, t => { ResetDoubleClick(); }).TickId;
                this.LastPointerUpTime = Time.time;
                this.PointX = evt.position.x;
                this.PointY = evt.position.y;
            }
        }

        private void ResetDoubleClick()
        {
            this.LastPointerUpTime = 0f;
            this.PointX = 0f;
            this.PointY = 0f;
            // Cancels the pending clear tick if one was started.
            if (this.DoubleClikTicker > 0)
            {
                TimerMgr.CancelTicker(this.DoubleClikTicker);
            }
        }

        private void ScrollCellReturn()
        {
            if (null != onScrollCellReturn)
                onScrollCellReturn(this);
        }

        private void ScrollCellIndex(int idx)
        {
            if (null != onScrollCellIndex)
                onScrollCellIndex(this, idx);
        }

        private void ScrollCellContent(object obj)
        {
            if (null != onScrollCellContent)
                onScrollCellContent(this, obj);
        }

        public bool HasPointerClickEvent()
        {
            return this.onPointerClick != null;
        }

        /// <summary>
        /// Removes the subscribers of all sixteen events; the stored click and long-press timing is
        /// left as it is.
        /// </summary>
        public override void ClearEvent()
        {
            onPointerClick = null;
            onDoubleClick = null;
            onLongPressClick = null;
            onPointerEnter = null;
            onPointerExit = null;
            onPointerDown = null;
            onPointerUp = null;
            onDrag = null;
            onInitializePotentialDrag = null;
            onBeginDrag = null;
            onEndDrag = null;
            onScroll = null;
            onScrollCellReturn = null;
            onScrollCellIndex = null;
            onScrollCellContent = null;
            onSdkCall = null;
        }

        /// <summary>
        /// Raycasts everything under the pointer of data through the current EventSystem. It runs
        /// function on AssginPentrateGameObject only if that object is among the hits, so the
        /// object receives an event that this component received first. Nothing is sent when no
        /// target is assigned or when the target is not under the pointer.
        /// </summary>
        public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function)
      where T : IEventSystemHandler
        {
            if (null == AssginPentrateGameObject)
            {
                return;
            }

            var results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(data, results);
            int pentrateOrderIndex = -1;
            for (int i = 0; i < results.Count; i++)
            {
                if(AssginPentrateGameObject == results[i].gameObject)
                {
                    pentrateOrderIndex = i;
                    break;
                }
            }
            _areadlyPenetrateLayerCount++;

            if (pentrateOrderIndex >= 0 && results.Count > pentrateOrderIndex)
            {
                ExecuteEvents.Execute(results[pentrateOrderIndex].gameObject, data, function);
            }

            _areadlyPenetrateLayerCount = 0;
        }
        public void SetClickMaxOffset(float value)
        {
            this.ClickMaxOffset = value;
        }

        /// <summary>
        /// Raises onPointerClick from code with a new, empty PointerEventData for the current
        /// EventSystem, bypassing CheckClickType and onPointerUp.
        /// </summary>
        public void EmitterPointerClickEvent()
        {
            if (null != this.onPointerClick)
            {
                this.onPointerClick(this, new PointerEventData(EventSystem.current));
            }
        }
    }
}
