/*
 * Counts finished patient interactions with staff whose type matches taskRequire[1], and finishes
 * at taskRequire[2]. Each matching PatientEndInteractWithStaffEvent adds one and saves
 * immediately. The count makes the round trip as decimal text through GetDataStr and the save
 * string given to Init.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    /// <summary>
    /// 病人与指定职业交互的累积次数
    /// </summary>
    [Preserve]
    public class Task_15 : TaskBase
    {
        private TaskModel _taskModel;

        private int _count;

        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);

            _taskModel = GamePlayer.GetModel<TaskModel>();
            if (int.TryParse(saveDataStr, out int count))
            {
                _count = count;
            }
            else
            {
                // Without a readable save the count starts at 0, so interactions before the task
                // began are not counted.
                _count = 0;
            }

            EventEmitter.Register(typeof(PatientEndInteractWithStaffEvent), UpdateValue);
        }

        public override void OnTaskEnd()
        {
            base.OnTaskEnd();

            EventEmitter.Unregister(typeof(PatientEndInteractWithStaffEvent), UpdateValue);
        }

        public override bool IsFinish()
        {
            return _finish;
        }

        public override string GetProcess()
        {
            // The target here is index 2, not index 0, because index 1 holds the staff type
            // filter.
            return $"{_count}/{Config.taskRequire[2]}";
        }

        public override float GetProcessValue()
        {
            return _count / (float)Config.taskRequire[2];
        }

        public override void Refresh()
        {
            if (_finish)
                return;

            _finish = _count >= Config.taskRequire[2];

            base.Refresh();
        }

        public override void UpdateValue(Event @event)
        {
            if (@event is not PatientEndInteractWithStaffEvent patientEndInteractWithStaffEvent)
                return;

            // The staff type enum is compared as a number against the configured value, and any
            // other type leaves the count and save untouched.
            if ((uint)patientEndInteractWithStaffEvent.staffType != Config.taskRequire[1])
                return;

            _count++;
            _taskModel.SaveTaskData(Config.id);
            base.UpdateValue(@event);
        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
