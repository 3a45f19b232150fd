using System.Linq;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using UnityEngine;

namespace Peldatia.Game
{
    /// <summary>
    /// The game clock of the current scene. InitGameTimer reads the scene's game seconds from
    /// GameTimerModel (the save keeps them per scene); until then the clock reads 0. Every
    /// TimeScale real seconds (times the speed) the clock moves on CurrentTimeStep() * TimeScale
    /// game seconds, and the model with it. It sends GameTimeHourChangeEvent on each new hour,
    /// GameTimeNewDayEvent on each new day and SkipGameTimeEvent when the time jumps.
    /// </summary>
    public class GameTimerManager
    {
        /// <summary>
        /// Game seconds that pass in one real second at speed 1: a game minute, so a game day
        /// lasts 24 real minutes.
        /// </summary>
        private const long TimeStep = 60;
        private const long DaySeconds = 24 * 3600;

        private static GameTimerManager _instance;
        public static GameTimerManager Instance => _instance ??= new GameTimerManager();

        /// <summary>
        /// Real seconds between two clock ticks.
        /// </summary>
        public float TimeScale { get; } = 1f;

        private int _speed = 1;
        private float _tickTimer;
        private bool _running;
        private GameTimerModel _model;
        private long _gameTime;

        /// <summary>
        /// Binds the clock to the current scene and starts it; called on each scene entry.
        /// </summary>
        public void InitGameTimer()
        {
            _model = GamePlayer.GetModel<GameTimerModel>();
            _model.SetCurSceneId();
            _gameTime = _model.GetCurSceneTime();
            _tickTimer = 0;
            if (!_running)
            {
                _running = true;
                GlobalAdaptor.Instance.monoAdaptor.update += OnUpdate;
            }
        }

        /// <summary>
        /// Counts real time unscaled, so Time.timeScale and SetSpeed do not multiply each other.
        /// Speed 0 stops the clock.
        /// </summary>
        private void OnUpdate(MonoAdaptor mono)
        {
            _tickTimer += Time.unscaledDeltaTime * _speed;
            while (_tickTimer >= TimeScale)
            {
                _tickTimer -= TimeScale;
                var (lastDay, lastHour, _) = GetGameTime();
                _gameTime += (long)(TimeStep * TimeScale);
                _model.UpdateCurSceneTime((long)(TimeStep * TimeScale));
                var (day, hour, minute) = GetGameTime();
                if (hour != lastHour || day != lastDay)
                {
                    EventCollection.GameTimeHourChangeEvent.day = day;
                    EventCollection.GameTimeHourChangeEvent.hour = hour;
                    EventCollection.GameTimeHourChangeEvent.minute = minute;
                    EventEmitter.Emit(EventCollection.GameTimeHourChangeEvent);
                }
                NotifyNewDay(lastDay, day);
            }
        }

        private static void NotifyNewDay(long lastDay, long day)
        {
            if (day == lastDay) return;
            EventCollection.GameTimeNewDayEvent.day = day;
            EventEmitter.Emit(EventCollection.GameTimeNewDayEvent);
        }

        /// <summary>
        /// Moves the clock by seconds at once (negative goes back) and tells of the skip.
        /// </summary>
        public void AddCurSceneTime(long seconds)
        {
            var (lastDay, lastHour, _) = GetGameTime();
            _gameTime += seconds;
            _model.AddCurSceneTime(seconds);
            var (day, hour, _) = GetGameTime();
            var e = EventCollection.SkipGameTimeEvent;
            e.lastDay = lastDay;
            e.lastHour = lastHour;
            e.currentDay = day;
            e.currentHour = hour;
            e.skipSeconds = seconds;
            EventEmitter.Emit(e);
            NotifyNewDay(lastDay, day);
        }

        /// <summary>
        /// Skips forward to the next hour:minute of the day (the next day's if it has passed),
        /// e.g. SetCustomSceneTime(7) skips the night to 07:00.
        /// </summary>
        public void SetCustomSceneTime(long hour, long minute = 0)
        {
            var target = hour * 3600 + minute * 60;
            AddCurSceneTime(((target - GetGameTimeInSeconds()) % DaySeconds + DaySeconds) % DaySeconds);
        }

        public void SetSpeed(int speed)
        {
            _speed = speed;
        }

        /// <summary>
        /// Game seconds per real second at speed 1; rewards counted in real time multiply by it
        /// to get game time.
        /// </summary>
        public long CurrentTimeStep()
        {
            return TimeStep;
        }

        /// <summary>
        /// Game seconds since the scene's clock started.
        /// </summary>
        public long GetGameTimeInGameLife()
        {
            return _gameTime;
        }

        /// <summary>
        /// Game seconds since midnight of the current game day.
        /// </summary>
        public long GetGameTimeInSeconds()
        {
            return GetGameTimeInGameLife() % DaySeconds;
        }

        /// <summary>
        /// The game day (from 0), hour and minute.
        /// </summary>
        public (long day, long hour, long minute) GetGameTime()
        {
            var life = GetGameTimeInGameLife();
            return (life / DaySeconds, life % DaySeconds / 3600, life % 3600 / 60);
        }

        /// <summary>
        /// The day-night phase now: the last tSenceDayNight row (rows in start order) whose start
        /// is not after the time of day; before the first start the last row still holds, from
        /// the day before.
        /// </summary>
        public SceneLightType GetCurrentTimeSpan()
        {
            var now = GetGameTimeInSeconds();
            var configs = Table<tSenceDayNight>.TableValues.ToArray();
            var span = configs.Length > 0 ? configs[configs.Length - 1].type : SceneLightType.Noon;
            foreach (var config in configs)
            {
                if (config.Time[0][0] * 3600 + config.Time[0][1] * 60 <= now)
                {
                    span = config.type;
                }
            }
            return span;
        }

        /// <summary>
        /// Daybreak, noon and sunset are day; night and midnight are not.
        /// </summary>
        public bool IsDayTime()
        {
            return GetCurrentTimeSpan() <= SceneLightType.Sunset;
        }
    }
}
