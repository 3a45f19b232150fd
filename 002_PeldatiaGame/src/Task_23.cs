/*
 * Tracks the income that the income model reports for the source id in taskRequire[0], and
 * finishes when it reaches taskRequire[1]. The value is read at Init and read again whenever an
 * income event for that same source arrives. Events for other sources are ignored. The progress
 * text switches to the cash display conversion when the tracked source is the cash source, while
 * the progress ratio always uses raw numbers.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    [UnityEngine.Scripting.Preserve]
    public class Task_23 : TaskBase
    {
        private TaskModel _taskModel;
        private InComeModel _inComeModel;
        private long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            _inComeModel = GamePlayer.GetModel<InComeModel>();
            _count = GetCount();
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
            // Both sides of the slash go through the AddCash attribute conversion, so the current
            // value and the target are shown in the same units. Any other source prints raw
            // numbers.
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
            // The ratio is raw, for example 2500 of 10000 gives 0.25, whatever format the text
            // uses.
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
            // Only income events whose sourceId matches taskRequire[0] trigger a re-read.
            if (e.sourceId != Config.taskRequire[0])
            {
                return;
            }
            _count = GetCount();
            base.UpdateValue(@event);
        }
        public long GetCount()
        {
            return _inComeModel.GetHoursAndPatientsIncome(Config.taskRequire[0]);
        }
        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
