/*
 * Tracks the total income held by InComeModel and finishes when it reaches taskRequire[0]. The
 * value is read from the model at Init and again on each InComeChangeEvent, so this task saves
 * nothing. The progress text formats both sides through the AddCash attribute converter, so the
 * current amount and the target appear in the same display form.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    /// <summary>
    /// 累计收入额度
    /// </summary>
    [Preserve]
    public class Task_13 : TaskBase
    {
        private TaskModel _taskModel;
        private InComeModel _inComeModel;

        private long _count;

        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);

            _taskModel = GamePlayer.GetModel<TaskModel>();
            _inComeModel = GamePlayer.GetModel<InComeModel>();

            // Taken from the model total, so income earned before the task began counts.
            _count = GetCount();

            EventEmitter.Register(typeof(InComeChangeEvent), UpdateValue);
        }

        public override void OnTaskEnd()
        {
            base.OnTaskEnd();

            EventEmitter.Unregister(typeof(InComeChangeEvent), UpdateValue);
        }

        public override bool IsFinish()
        {
            return _finish;
        }

        public override string GetProcess()
        {
            return tAttribute.AttributeValueConverToString(Attributes.AddCash, _count) + "/" + tAttribute.AttributeValueConverToString(Attributes.AddCash, Config.taskRequire[0]);
        }

        public override float GetProcessValue()
        {
            return _count / (float)Config.taskRequire[0];
        }

        public override void Refresh()
        {
            if (_finish)
                return;

            // Re-reads the model instead of using _count, which keeps the finish check current.
            _finish = GetCount() >= Config.taskRequire[0];

            base.Refresh();
        }

        public override void UpdateValue(Event @event)
        {
            if (@event is not InComeChangeEvent)
                return;

            // Overwritten with the model total on every change, including when that total goes
            // down.
            _count = GetCount();

            base.UpdateValue(@event);
        }

        private long GetCount()
        {
            return _inComeModel.TotalInCome;
        }
    }
}
