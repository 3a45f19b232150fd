/*
 * Drives the scene's day and night light level from static state shared by all callers. Init finds
 * the LightRenderRoot object and its LightColorControl, starts at level 0 or 1 depending on
 * GameTimerManager's daytime check, and pushes the matching colour to every registered
 * ILightChange. DayCome and NightCome move the level in steps on a repeating timer and notify
 * listeners on each tick. A listener that registers after Init gets the current colour at once.
 * Unregistering during a notify pass is deferred until the pass ends.
 */
using Peldatia.FirmWare;
using System.Collections.Generic;
using UnityEngine;

namespace Peldatia.Game
{
    public class LightManager
    {
        public static GameObject LightRoot;
        public static LightColorControl lightColorControl;
        /// <summary>
        /// Light level from 0 (night) to 1 (day); it is passed to mainLightChange.Evaluate to get
        /// the colour sent to listeners.
        /// </summary>
        public static float currValue;
        public static float lightTime;
        public static bool isDay;

        /// <summary>
        /// Used both as the amount lightTime grows per tick and as the timer's tick interval
        /// argument.
        /// </summary>
        private const float _offValue = 0.02f;

        private static List<ILightChange> _listNotify = new List<ILightChange>(16);
        private static List<ILightChange> _listPenging = new List<ILightChange>(16);
        /// <summary>
        /// True while NotifyUpdate walks _listNotify; during that time UnRegister queues removals
        /// instead of removing.
        /// </summary>
        private static bool _isLock = false;
        private static bool _isInit = false;
        public static void Register(ILightChange lightChange)
        {
            if (!_listNotify.Contains(lightChange))
            {
                _listNotify.Add(lightChange);
                if (_isInit)
                {
                    lightChange.NotifyColorChange(lightColorControl.mainLightChange.Evaluate(currValue));
                }
            }
        }

        public static void UnRegister(ILightChange lightChange)
        {
            // Removing during the notify loop would shift the list under a loop bound that has
            // already been fixed, so the removal waits in _listPenging.
            if (!_isLock)
            {
                if (_listNotify.Contains(lightChange))
                {
                    _listNotify.Remove(lightChange);
                }
            }
            else
            {
                if (!_listPenging.Contains(lightChange))
                {
                    _listPenging.Add(lightChange);
                }
            }
        }

        public static void NotifyUpdate(float value)
        {
            _isLock = true;
            // The bound is read once, so a listener that registers during this pass is not reached
            // in it; Register already sends that listener the current colour when Init has run.
            for (int i = 0,imax = _listNotify.Count; i < imax; i++)
            {
                _listNotify[i].NotifyColorChange(lightColorControl.mainLightChange.Evaluate(value));
            }

            if (_listPenging.Count > 0)
            {
                for (int i = 0,imax = _listPenging.Count; i < imax; i++)
                {
                    if (_listNotify.Contains(_listPenging[i]))
                    {
                        _listNotify.Remove(_listPenging[i]);
                    }
                }
                _listPenging.Clear();
            }
            _isLock = false;

        }

        public static void Init()
        {
            LightRoot = GameObject.Find("LightRenderRoot");
            lightColorControl = LightRoot.GetComponent<LightColorControl>();
            currValue = 0f;
            isDay = false;


            // Shadow is set to 0 first and raised to 1 only in daytime; the main light is then set
            // to whichever level was chosen.
            lightColorControl.setMainLightShadow(0);
            if (GameTimerManager.Instance.IsDayTime())
            {
                currValue = 1f;
                isDay = true;
                lightColorControl.setMainLightShadow(currValue);
            }
            lightColorControl.setMainLight(currValue);

            NotifyUpdate(currValue);
            _isInit = true;
        }

        public static void OnRelease()
        {
            LightRoot = null;
            lightColorControl = null;
            currValue = 0f;
            isDay = false;
            _isInit = false;
        }

        static TimeTickInfo timer = null;
        public static void DayCome()
        {
            // Both transitions share one timer, so a call while either transition is running
            // returns without effect.
            if (timer != null) return;
            currValue = 0f;
            lightTime = 0;
            isDay = true;
            timer = TimerMgr.StartTimeTick(0f, null, (x) =>
            {
                // A destroyed Unity component compares as false, so the ticker cancels itself once
                // the light control is gone.
                if (!lightColorControl)
                {
                    TimerMgr.CancelTicker(timer.TickId);
                    timer = null;
                    return;
                }
                lightColorControl.setMainLight(currValue);
                lightColorControl.setMainLightShadow(currValue);
                lightTime += _offValue;
                // Lerp(0, 1, t) equals t here. lightTime grows 0.02 per tick, reaching 0.94 after
                // 47 ticks and 0.96 after 48, where the level snaps to 1 and the timer stops. The
                // light is applied before the step, so it trails the computed value by one tick.
                currValue = Mathf.Lerp(0f, 1, lightTime);
                if (currValue >= 0.95)
                {
                    currValue = 1f;
                    lightColorControl.setMainLightShadow(currValue);
                    lightColorControl.setMainLight(currValue);
                    TimerMgr.CancelTicker(timer.TickId);
                    timer = null;
                }
                NotifyUpdate(currValue);
            }, null, int.MaxValue, _offValue);
        }

        public static void NightCome()
        {
            if (timer != null) return;
            currValue = 1f;
            lightTime = 0;
            isDay = false;
            timer = TimerMgr.StartTimeTick(0f, null, (x) =>
            {
                if (!lightColorControl)
                {
                    TimerMgr.CancelTicker(timer.TickId);
                    timer = null;
                    return;
                }
                lightColorControl.setMainLight(currValue);
                lightColorControl.setMainLightShadow(currValue);
                lightTime += _offValue;
                // Mirror of DayCome: after about 48 ticks the level falls to 0.05 or below, snaps
                // to 0 and the timer stops.
                currValue = Mathf.Lerp(1f, 0f, lightTime);
                if (currValue <= 0.05f)
                {
                    currValue = 0f;
                    lightColorControl.setMainLightShadow(currValue);
                    lightColorControl.setMainLight(currValue);
                    TimerMgr.CancelTicker(timer.TickId);
                    timer = null;
                }
                NotifyUpdate(currValue);
            }, null, int.MaxValue, _offValue);
        }
    }
}
