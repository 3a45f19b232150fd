/*
 * Reads from the common model how often the view whose id is in taskRequire[0] has been shown, and
 * finishes once that reaches taskRequire[1]. The number is read at Init and read again each time
 * that view reports it has been hidden. Status changes of other views, and other statuses of this
 * view, leave the number unchanged.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    [UnityEngine.Scripting.Preserve]
    public class Task_33 : TaskBase
    {
        private TaskModel _taskModel;
        private CommonModel _commonModel;
        private long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            _commonModel = GamePlayer.GetModel<CommonModel>();
            _count = GetCount();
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
            // The event's view id is cast to int to compare it with the configured number.
            if ((int)e.ViewId != Config.taskRequire[0])
            {
                return;
            }
            // Only the Hided status triggers the re-read. Showed and any other status are skipped.
            if (e.status != SomeViewStatusChange.Status.Hided)
            {
                return;
            }
            _count = GetCount();
            base.UpdateValue(@event);
        }
        public long GetCount()
        {
            // The same taskRequire[0] used for filtering is cast to a view id for the lookup.
            return _commonModel.GetViewShowTime((eVIEW_ID)Config.taskRequire[0]);
        }
        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
