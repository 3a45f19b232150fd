/*
 * Keeps its own running total of graduation changes and finishes when the total reaches
 * taskRequire[0]. The total starts from the saved string. Each graduation change event then adds
 * its change amount, and the task model is asked to save under this task's config id. Nothing here
 * reads a model to rebuild the total.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    [UnityEngine.Scripting.Preserve]
    public class Task_30 : TaskBase
    {
        private TaskModel _taskModel;
        private SceneModel _sceneModel;
        private long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            int temp;
            // A string that does not parse as an int, including null, starts the total at 0.
            if (int.TryParse(saveDataStr, out temp))
            {
                _count = temp;
            }
            else
            {
                _count = 0;
            }
            EventEmitter.Register(typeof(PatientGraduateChange), UpdateValue);
        }
        public override void OnTaskEnd()
        {
            base.OnTaskEnd();
            EventEmitter.Unregister(typeof(PatientGraduateChange), UpdateValue);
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
            if (!(@event is PatientGraduateChange))
            {
                return;
            }
            var e = @event as PatientGraduateChange;
            // The change is added as given, so a negative change lowers the total, for example 5
            // plus -2 gives 3.
            _count += e.change;
            _taskModel.SaveTaskData(Config.id);
            base.UpdateValue(@event);
        }
        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
