/*
 * Counts alarm end events by itself, either of the type in taskRequire[0] or of any type when that
 * is All, and finishes at taskRequire[1]. The count is restored from the saved string and raised
 * by one per matching event. A save through the task model is requested straight after each
 * increase. GetCount just returns the field, so it gives the same number that GetDataStr writes.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    [UnityEngine.Scripting.Preserve]
    public class Task_32 : TaskBase
    {
        private TaskModel _taskModel;
        private long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            int temp;
            // A string that does not parse as an int, including null, starts the count at 0.
            if (int.TryParse(saveDataStr, out temp))
            {
                _count = temp;
            }
            else
            {
                _count = 0;
            }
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
            // The filter is the same as in the model-reading alarm task, with All accepting every
            // alarm type.
            if (e.alarmType != alarmType && alarmType != eAlarmType.All)
            {
                return;
            }
            // Each matching alarm adds exactly one regardless of the event's details. For example,
            // three alarms after a restored 2 give 5.
            _count += 1;
            _taskModel.SaveTaskData(Config.id);
            base.UpdateValue(@event);
        }
        public long GetCount()
        {
            return _count;
        }
        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
