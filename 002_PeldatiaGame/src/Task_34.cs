/*
 * Counts by itself how many times the view whose id is in taskRequire[0] has been shown, and
 * finishes once the count reaches taskRequire[1]. The count is restored from the saved string at
 * Init. It goes up by one for each Showed status change of that view, and a save through the task
 * model is requested after each increase. Other views and other statuses leave the count as it is.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    [UnityEngine.Scripting.Preserve]
    public class Task_34 : TaskBase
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
            EventEmitter.Register(typeof(SomeViewStatusChange), UpdateValue);
        }
        public override void OnTaskEnd()
        {
            base.OnTaskEnd();
            EventEmitter.Unregister(typeof(SomeViewStatusChange), UpdateValue);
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
            if (!(@event is SomeViewStatusChange))
            {
                return;
            }
            var e = @event as SomeViewStatusChange;
            if ((int)e.ViewId != Config.taskRequire[0])
            {
                return;
            }
            // Hided and other statuses do not count, so opening and then closing the view once
            // adds 1, not 2.
            if (e.status != SomeViewStatusChange.Status.Showed)
            {
                return;
            }
            // The increment is followed at once by a save keyed by this task's config id.
            _count += 1;
            _taskModel.SaveTaskData(Config.id);
            base.UpdateValue(@event);
        }
        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
