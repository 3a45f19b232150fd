/*
 * Accumulates positive income amounts for the source id in taskRequire[0], and finishes when the
 * running total reaches taskRequire[1]. Unlike tasks that query a model, this one owns its total.
 * It restores the total from the saved string at Init and adds the value of each matching event.
 * After each change it asks the task model to save, keyed by this task's config id. The display
 * follows the same cash conversion rule as the income-reading task.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    [UnityEngine.Scripting.Preserve]
    public class Task_24 : TaskBase
    {
        private TaskModel _taskModel;
        private long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            long temp;
            // A null, empty or non-numeric save string starts the total at 0.
            if (long.TryParse(saveDataStr, out temp))
            {
                _count = temp;
            }
            else
            {
                _count = 0;
            }
            EventEmitter.Register(typeof(AddIncomeToTaskEvent), UpdateValue);
        }
        public override void OnTaskEnd()
        {
            base.OnTaskEnd();
            EventEmitter.Unregister(typeof(AddIncomeToTaskEvent), UpdateValue);
        }
        public override bool IsFinish()
        {
            return _finish;
        }
        public override string GetProcess()
        {
            if (Config.taskRequire[0] == BagController.GetCashSourceId())
            {
                return string.Format("{0}/{1}",
                        tAttribute.GetAttributeCovertedUiValue(Attributes.AddCash, _count),
                        tAttribute.GetAttributeCovertedUiValue(Attributes.AddCash, Config.taskRequire[1]));
            }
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
            if (!(@event is AddIncomeToTaskEvent))
            {
                return;
            }
            var e = @event as AddIncomeToTaskEvent;
            if (e.sourceId != Config.taskRequire[0])
            {
                return;
            }
            // Zero and negative amounts are ignored, so the total can only grow.
            if (e.value <= 0)
            {
                return;
            }
            // For example, a restored 500 plus an event of 250 gives 750.
            _count += e.value;
            // The save is requested right after the increment, so each accepted event is followed
            // by a save.
            _taskModel.SaveTaskData(Config.id);
            base.UpdateValue(@event);
        }
        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
