/*
 * Counts reception incomes taken after the task starts, and finishes when the count reaches
 * taskRequire[0]. A fresh task starts at 0, and each TakeReceptionIncomeEvent adds exactly one.
 * Progress survives restarts only through GetDataStr and the save string that is fed back into
 * Init.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    /// <summary>
    /// 任务开始后审查室审查次数累计
    /// </summary>
    [Preserve]
    public class Task_12 : TaskBase
    {
        private TaskModel _taskModel;
        private InComeModel _inComeModel;

        private long _count;

        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);

            _taskModel = GamePlayer.GetModel<TaskModel>();
            _inComeModel = GamePlayer.GetModel<InComeModel>();

            if (int.TryParse(saveDataStr, out int count))
            {
                _count = count;
            }
            else
            {
                // A missing or unparsable save string means a fresh start, so incomes taken
                // earlier are not counted.
                _count = 0;
            }

            EventEmitter.Register(typeof(TakeReceptionIncomeEvent), UpdateValue);
        }

        public override void OnTaskEnd()
        {
            base.OnTaskEnd();

            EventEmitter.Unregister(typeof(TakeReceptionIncomeEvent), UpdateValue);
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

            // Completion reads only the in-memory count, so it depends on every event having
            // reached UpdateValue.
            _finish = _count >= Config.taskRequire[0];

            base.Refresh();
        }

        public override void UpdateValue(Event @event)
        {
            if (@event is not TakeReceptionIncomeEvent)
                return;

            _count++;

            base.UpdateValue(@event);

            // Each increment is saved at once, so a restart resumes from the last event.
            _taskModel.SaveTaskData(Config.id);
        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
