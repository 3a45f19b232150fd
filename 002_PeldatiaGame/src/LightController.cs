/*
 * Blends four global shader values (night color, night effect, brightness, night contrast) from
 * one day/night period's table row toward the next over that period's length in game seconds. On
 * startup it finds the active period and how far the game clock is into it, then either starts a
 * blend from the previous period's row or applies the current row at once. A per-frame callback on
 * the global adaptor advances _time in throttled steps and writes interpolated values until _time
 * reaches _duration. Hour-change and time-skip events recompute the period and restart the blend,
 * with the _last* fields as its starting point.
 */
using System;
using System.Linq;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using UnityEngine;
using Object = System.Object;


namespace Peldatia.Game
{
    //色阶属性控制阳光
    public class LightController : Controller
    {
        private SceneLightType _curSceneLightType;

        /// <summary>
        /// The _last* values are the blend's start, filled either from the previous period's row or
        /// from whatever SetLightColor last wrote.
        /// </summary>
        private Color _lastColor = Color.white;
        /// <summary>
        /// The _next* values hold the current period's row, which is the blend target.
        /// </summary>
        private Color _nextLightColor = Color.white;

        private float _lastNightEffect;
        private float _lastNightBrightness;
        private float _lastNightContrast;
        
        private float _nextNightEffect;
        private float _nextNightBrightness;
        private float _nextNightContrast;

        /// <summary>
        /// Game seconds since the current period began; the blend fraction is _time / _duration.
        /// </summary>
        private float _time;
        /// <summary>
        /// Real seconds accumulated between throttled blend steps.
        /// </summary>
        private float _timer;
        /// <summary>
        /// Period length in game seconds; InitSceneLight replaces the 5 with the duration from
        /// GetCurrentShowLight.
        /// </summary>
        private float _duration = 5f;
        private bool _isChanging;

        private static readonly int _nightColor = Shader.PropertyToID("_NightColor");
        private static readonly int _nightEffect = Shader.PropertyToID("_NightEffect");
        private static readonly int _brightness = Shader.PropertyToID("_Brightness");
        private static readonly int _nightContrast = Shader.PropertyToID("_NightContrast");

        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
            // Both events share one handler, which tells them apart by runtime type.
            EventEmitter.Register(typeof(GameTimeHourChangeEvent), NotifyHourChanged);
            EventEmitter.Register(typeof(SkipGameTimeEvent), NotifyHourChanged);
        }

        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            InitSceneLight();
        }

        private void InitSceneLight()
        {
            _curSceneLightType = GetCurrentShowLight(out _duration);
            // Takes the first row whose type matches; unlike GetCurLightColor, this path has no
            // guard for an empty result.
            var config = Table<tSenceDayNight>.FinItemsByMatch("type", (int)_curSceneLightType)[0];
            // Time[0] holds the period start as hour and minute, so [18, 30] becomes 66600 s.
            var timeStart = config.Time[0][0] * 3600 + config.Time[0][1] * 60;
            var currentTime = GameTimerManager.Instance.GetGameTime().hour * 3600 +
                              GameTimerManager.Instance.GetGameTime().minute * 60;
            // Wraps across midnight: with a 22:00 start (79200) and a 01:00 clock (3600), the
            // clock becomes 90000, which puts it 10800 s into the period.
            if (currentTime < timeStart)
            {
                currentTime += 24*3600;
            }
            var timeAfterStart = currentTime - timeStart;

            GetCurLightColor(out _nextLightColor,out _nextNightEffect,out _nextNightBrightness,out _nextNightContrast);
            // Still inside the period, so the blend starts from the previous period's row and
            // resumes at the elapsed point rather than at zero.
            if (timeAfterStart < _duration)
            {
                GetLastLightColor(out _lastColor, out _lastNightEffect,out _lastNightBrightness,out _lastNightContrast);
                _time = timeAfterStart;
                _isChanging = true;
            }
            else
            {
                SetCurLightColor();
            }

            // ChangeLightingUpdate runs every frame through the shared adaptor and does nothing
            // while no blend is active.
            SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update += ChangeLightingUpdate;
        }
        
        void ChangeLightingUpdate(MonoBehaviour mono)
        {
            if (!_isChanging)
                return;
            // Shader values are rewritten only once the real-time accumulator reaches TimeScale;
            // each step then advances _time by CurrentTimeStep() × TimeScale.
            if (_timer >= GameTimerManager.Instance.TimeScale)
            {
                if (_time < _duration)
                {
                    // Linear blend: going from effect 0 to 1 over a 3600 s period, _time 900 gives
                    // 0.25. On the last step _time can exceed _duration and the values overshoot,
                    // but the check below writes the exact targets in the same frame.
                    var deltaColor = _nextLightColor - _lastColor;
                    var deltaEffect = _nextNightEffect - _lastNightEffect;
                    var deltaBrightness = _nextNightBrightness - _lastNightBrightness;
                    var deltaContrast = _nextNightContrast - _lastNightContrast;
                    _time += GameTimerManager.Instance.CurrentTimeStep() * GameTimerManager.Instance.TimeScale;
                    Shader.SetGlobalVector(_nightColor, _lastColor + deltaColor*_time/_duration);
                    Shader.SetGlobalFloat(_nightEffect, _lastNightEffect + deltaEffect*_time/_duration);
                    Shader.SetGlobalFloat(_brightness, _lastNightBrightness+ deltaBrightness*_time/_duration);
                    Shader.SetGlobalFloat(_nightContrast, _lastNightContrast + deltaContrast*_time/_duration);
                }

                if (_time >= _duration)
                {
                    _isChanging = false;
                    FinishChangeLighting();
                }

                // Any time beyond the threshold is dropped when the accumulator resets.
                _timer = 0;
                return;
            }

            _timer += Time.deltaTime;
        }
        

        private void NotifyHourChanged(Event @event)
        {
            var newLight = GetCurrentShowLight(out var duration);
            if (@event is GameTimeHourChangeEvent eve)
            {
                // An hour tick restarts the blend only when the period actually changes.
                if (newLight != _curSceneLightType)
                {
                    EventChangeLight(newLight, duration);
                }
            }
            // A skip always restarts the blend, even within the same period, so the blend position
            // follows the jumped clock.
            if (@event is SkipGameTimeEvent ete)
            {
                EventChangeLight(newLight, duration);
            }
        }
        
        /// <summary>
        /// 换光
        /// </summary>
        /// <param name="newLight"></param>
        /// <param name="duration"></param>
        private void EventChangeLight(SceneLightType newLight, float duration)
        {
            // Snapping to the old target first makes it the _last* starting point of the new
            // blend.
            if (_isChanging)
            {
                FinishChangeLighting();
            }
            _curSceneLightType = newLight;
            _duration = duration;

            GetCurLightColor(out _nextLightColor,out _nextNightEffect,out _nextNightBrightness,out _nextNightContrast);
            // Landing 1800 s into a 3600 s period resumes the blend halfway; landing past the end
            // applies the target immediately.
            _time = GetPassedTime();
            _isChanging = _time < _duration;
            if (!_isChanging)
            {
                FinishChangeLighting();
            }
        }

        public long GetPassedTime()
        {
            var config = Table<tSenceDayNight>.FinItemsByMatch("type", (int)_curSceneLightType)[0];
            var timeStart = config.Time[0][0] * 3600 + config.Time[0][1] * 60;
            var currentTime = GameTimerManager.Instance.GetGameTime().hour * 3600 +
                              GameTimerManager.Instance.GetGameTime().minute * 60;
            if (currentTime < timeStart)
            {
                currentTime += 24*3600;
            }
            return currentTime - timeStart;
        }
        
        /// <summary>
        /// 结束换光
        /// </summary>
        private void FinishChangeLighting()
        {
            SetCurLightColor();
        }

        /// <summary>
        /// Reads the first row of the current type; if there is none it logs an error and falls
        /// back to green, zero effect, and unit brightness and contrast.
        /// </summary>
        public void GetCurLightColor(out Color color,out float effect, out float brightness, out float nightContrast)
        {
            var ts = Table<tSenceDayNight>.FinItemsByMatch("type", (int)_curSceneLightType);
            if (ts == null || ts.Length == 0)
            {
                ULogger.Error(2, $"场景光照配置表中没有找到当前类型{_curSceneLightType}的配置");
                color = Color.green;
                effect = 0;
                brightness = 1;
                nightContrast = 1;
                return;
            }
            var t = ts[0];
            color = GameKits.GetColor(t.color);
            // Table columns map accuracy to night effect and ratio to night contrast.
            effect = t.accuracy;
            brightness = t.brightness;
            nightContrast = t.ratio;
        }

        private void SetCurLightColor()
        {
            SetLightColor(_nextLightColor,_nextNightEffect,_nextNightBrightness,_nextNightContrast);
        }

        private void SetLightColor(Color color,float effect,float brightness,float nightContrast)
        {
            Shader.SetGlobalVector(_nightColor, color);
            Shader.SetGlobalFloat(_nightEffect, effect);
            Shader.SetGlobalFloat(_brightness, brightness);
            Shader.SetGlobalFloat(_nightContrast, nightContrast);
            // Recording the written values makes any later blend start from the current global
            // shader values.
            _lastColor = color;
            _lastNightEffect = effect;
            _lastNightBrightness = brightness;
            _lastNightContrast = nightContrast;
        }

        /// <summary>
        /// Treats the table rows, in their stored order, as consecutive periods. Row i runs from
        /// its start up to the next row's start, and the last row runs from its start through
        /// midnight to the first row's start. Duration is a row's own end minus its start, with an
        /// end earlier than the start pushed a day ahead. With starts at 06:00, 12:00 and 18:00, a
        /// clock of 20:00 or 03:00 selects the last row.
        /// </summary>
        public SceneLightType GetCurrentShowLight(out float duration)
        {
            var allConfigs = Table<tSenceDayNight>.TableValues.ToArray();
            var (_, hour, min) = GameTimerManager.Instance.GetGameTime();

            var currentTime = hour * 3600 + min * 60;

            for (var i = 0; i < allConfigs.Length; i++)
            {
                //最后一个配置的情况
                if (i == allConfigs.Length - 1)
                {
                    var currentTimeFrom = allConfigs[i].Time[0][0] * 3600 + allConfigs[i].Time[0][1] * 60;
                    var currentTimeTo = allConfigs[i].Time[1][0] * 3600 + allConfigs[i].Time[1][1] * 60;
                    var firstTimeFrom = allConfigs[0].Time[0][0] * 3600 + allConfigs[0].Time[0][1] * 60;
                    if (currentTimeTo < currentTimeFrom)
                    {
                        currentTimeTo += 24*3600;
                    }

                    if (currentTime >= currentTimeFrom || currentTime < firstTimeFrom)
                    {
                        duration = currentTimeTo - currentTimeFrom;
                        return allConfigs[i].type;
                    }
                    else
                    {
                        duration = currentTimeTo - currentTimeFrom;
                        return allConfigs[0].type;
                    }
                }
                else
                {
                    var currentTimeFrom = allConfigs[i].Time[0][0] * 3600 + allConfigs[i].Time[0][1] * 60;
                    var currentTimeTo = allConfigs[i].Time[1][0] * 3600 + allConfigs[i].Time[1][1] * 60;
                    var nextTimeFrom = allConfigs[i + 1].Time[0][0] * 3600 + allConfigs[i + 1].Time[0][1] * 60;

                    if (currentTime >= currentTimeFrom && currentTime < nextTimeFrom)
                    {
                        duration = currentTimeTo - currentTimeFrom;
                        return allConfigs[i].type;
                    }
                }
            }

            // Reached only with an empty table, because the last row's branch always returns.
            duration = 0;
            return SceneLightType.Noon;
        }

        private void GetLastLightColor(out Color color,out float effect, out float brightness, out float nightContrast)
        {
            // The previous period is the type value minus one, with results below 1 wrapping to 3,
            // so type 1 yields 3 and type 2 yields 1.
            var typeInt = (int)_curSceneLightType - 1;
            var lastType =  (SceneLightType) (typeInt < 1? 3:typeInt);
            var config = Table<tSenceDayNight>.FinItemsByMatch("type", (int)lastType)[0];
            color = GameKits.GetColor(config.color);
            effect = config.accuracy;
            brightness = config.brightness;
            nightContrast = config.ratio;
        }
    }
}
