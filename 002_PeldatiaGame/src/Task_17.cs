/*
 * Adds up the count carried by each PatientSpendNightEvent and finishes at taskRequire[0]. The
 * total starts at 0 or at the saved value and is saved after every event. GetDataStr returns it as
 * decimal text for the next Init.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    /// <summary>
    /// 病人送进监狱后，每满一天记录一次
    /// </summary>
    [Preserve]
    public class Task_17 : TaskBase
    {
        private TaskModel _taskModel;

        private long _count;

        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);

            _taskModel = GamePlayer.GetModel<TaskModel>();
            // The save is parsed as int although the field is long, so a stored value beyond int
            // range fails the parse and the count restarts at 0.
            if (int.TryParse(saveDataStr, out int count))
            {
                _count = count;
            }
            else
            {
                _count = 0;
            }

            EventEmitter.Register(typeof(PatientSpendNightEvent), UpdateValue);
        }

        public override void OnTaskEnd()
        {
            base.OnTaskEnd();

            EventEmitter.Unregister(typeof(PatientSpendNightEvent), UpdateValue);
        }

        public override bool IsFinish()
        {
            return _finish;
        }

        public override string GetProcess()
        {
            return $"{_count}/{Config.taskRequire[0]}";
        }

        public override float GetProcessValue()
        {
            return _count / (float)Config.taskRequire[0];
        }

        public override void Refresh()
        {
            if (_finish)
                return;

            _finish = _count >= Config.taskRequire[0];

            base.Refresh();
        }

        public override void UpdateValue(Event @event)
        {
            if (@event is not PatientSpendNightEvent patientSpendNightEvent)
                return;

            // One event may report several nights: a count of 3 adds 3. An event with a count of 0
            // still triggers a save and the base update.
            _count += patientSpendNightEvent.count;
            _taskModel.SaveTaskData(Config.id);
            base.UpdateValue(@event);
        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
