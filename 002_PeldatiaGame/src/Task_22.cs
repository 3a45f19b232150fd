/*
 * Finishes once the combined number of hired staff and dummy staff reaches taskRequire[0]. The
 * total is read from the staff model at Init and read again after every staff hire event. The task
 * never accumulates a count of its own. OnTaskEnd unsubscribes the handler.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    [UnityEngine.Scripting.Preserve]
    public class Task_22 : TaskBase
    {
        private TaskModel _taskModel;
        private StaffModel _staffModel;
        private long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            _staffModel = GamePlayer.GetModel<StaffModel>();
            _count = GetCount();
            EventEmitter.Register(typeof(StaffHireEvent), UpdateValue);
        }
        public override void OnTaskEnd()
        {
            base.OnTaskEnd();
            EventEmitter.Unregister(typeof(StaffHireEvent), UpdateValue);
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
            if (!(@event is StaffHireEvent))
            {
                return;
            }
            // Any hire event triggers a full recount, and the event's contents are not inspected.
            _count = GetCount();
            base.UpdateValue(@event);
        }
        public long GetCount()
        {
            // The two counts are summed, so a requirement of 10 is met by, for example, 7 staff
            // and 3 dummies.
            return _staffModel.GetAllStaffNum() + _staffModel.GetAllDummyCount();
        }
        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
