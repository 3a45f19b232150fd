/*
 * Measures an offline duration in minutes, taken from the offline model, and finishes once it
 * reaches taskRequire[0]. The value is read at Init and read again on each take-offline event,
 * whose data is not inspected. Because the field is overwritten each time, it shows the model's
 * latest figure rather than a running sum.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    [UnityEngine.Scripting.Preserve]
    public class Task_35 : TaskBase
    {
        private TaskModel _taskModel;
        private OfflineModel _offlineModel;
        private long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            _offlineModel = GamePlayer.GetModel<OfflineModel>();
            _count = GetCount();
            EventEmitter.Register(typeof(TakeOfflineEvent), UpdateValue);
        }
        public override void OnTaskEnd()
        {
            base.OnTaskEnd();
            EventEmitter.Unregister(typeof(TakeOfflineEvent), UpdateValue);
        }
        public override bool IsFinish()
        {
            return _finish;
        }
        public override string GetProcess()
        {
            return string.Format("{0}/{1}", _count, Config.taskRequire[0]);
        }
        public override float GetProcessValue()
        {
            // The ratio is the minutes over the requirement, for example 30 of 120 gives 0.25.
            return _count / (float)Config.taskRequire[0];
        }
        public override void Refresh()
        {
            if (!_finish)
            {
                _finish = _count >= Config.taskRequire[0];
                base.Refresh();
            }
        }

        public override void UpdateValue(Event @event)
        {
            if (!(@event is TakeOfflineEvent))
            {
                return;
            }
            _count = GetCount();
            base.UpdateValue(@event);
        }
        public long GetCount()
        {
            // The value from the offline model is converted through
            // DateTimeExtensions.TotalMinutes, and that result is the count compared with
            // taskRequire[0].
            return DateTimeExtensions.TotalMinutes(_offlineModel.TakeSaveOfflineTime());
        }
        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
