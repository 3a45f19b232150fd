/*
 * Tracks the reception income count that InComeModel reports as saved, and finishes when it
 * reaches taskRequire[0]. Init takes the count from the save string when that parses as an int,
 * and otherwise reads it from the model. Each TakeReceptionIncomeEvent re-reads the model,
 * notifies the base and asks TaskModel to save this task. GetDataStr supplies the count as decimal
 * text for that save.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    /// <summary>
    /// 审查室审查次数累计
    /// </summary>
    [Preserve]
    public class Task_11 : TaskBase
    {
        private TaskModel _taskModel;
        private InComeModel _inComeModel;

        private long _count;

        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);

            _taskModel = GamePlayer.GetModel<TaskModel>();
            _inComeModel = GamePlayer.GetModel<InComeModel>();

            if(int.TryParse(saveDataStr, out int count))
            {
                // A saved value takes precedence over the model, so progress shown right after
                // loading is the last stored count.
                _count = count;
            }
            else
            {
                _count = GetCount();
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

            // Completion reads the model total, not _count, so it matches the live figure.
            _finish = GetCount() >= Config.taskRequire[0];

            base.Refresh();
        }

        public override void UpdateValue(Event @event)
        {
            if (@event is not TakeReceptionIncomeEvent)
                return;

            // The count is replaced, not incremented, because the model total is the source; an
            // event that was missed is caught up on the next one.
            _count = GetCount();
            
            base.UpdateValue(@event);
            
            // Saved after the base update, so the stored string carries the new count.
            _taskModel.SaveTaskData(Config.id);
        }

        private long GetCount()
        {
            return _inComeModel.GetSavedReceptionIncomeTimes();
        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
