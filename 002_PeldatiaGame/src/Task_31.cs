/*
 * Reports how many alarms of the type in taskRequire[0] the prison model has recorded, and
 * finishes when that reaches taskRequire[1]. The number is read at Init and read again after each
 * alarm end event that matches the configured type. A configured type of All accepts every event,
 * and GetCount passes that same configured type to the model.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    [UnityEngine.Scripting.Preserve]
    public class Task_31 : TaskBase
    {
        private TaskModel _taskModel;
        private PrisonModel _prisonModel;
        private long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            _prisonModel = GamePlayer.GetModel<PrisonModel>();
            _count = GetCount();
            EventEmitter.Register(typeof(AlarmEndEvent), UpdateValue);
        }
        public override void OnTaskEnd()
        {
            base.OnTaskEnd();
            EventEmitter.Unregister(typeof(AlarmEndEvent), UpdateValue);
        }
        public override bool IsFinish()
        {
            return _finish;
        }
        public override string GetProcess()
        {
            return string.Format("{0}/{1}", _count, Config.taskRequire[1]);
        }
        public override float GetProcessValue()
        {
            return _count / (float)Config.taskRequire[1];
        }
        public override void Refresh()
        {
            if (!_finish)
            {
                _finish = _count >= Config.taskRequire[1];
                base.Refresh();
            }
        }

        public override void UpdateValue(Event @event)
        {
            if (!(@event is AlarmEndEvent))
            {
                return;
            }
            var e = @event as AlarmEndEvent;
            var alarmType = (eAlarmType)Config.taskRequire[0];
            // An event passes if its type equals the configured one or if the configured type is
            // All. For example, a configured All accepts any ending alarm.
            if (e.alarmType != alarmType && alarmType != eAlarmType.All)
            {
                return;
            }
            _count = GetCount();
            base.UpdateValue(@event);
        }
        public long GetCount()
        {
            // taskRequire[0] is reused as the alarm type, the same value the event filter compares
            // against.
            return _prisonModel.GetAlarmTimes((eAlarmType)Config.taskRequire[0]);
        }
        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
