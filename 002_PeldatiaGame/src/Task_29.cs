/*
 * Finishes when a graduation count from the scene model reaches taskRequire[0]. It listens to two
 * event types, a graduation and a change in the graduation count, and either one triggers a fresh
 * read from the model. Both subscriptions are made in Init and both are removed in OnTaskEnd.
 * Adding a third event therefore means updating Init, OnTaskEnd and the filter in UpdateValue
 * together.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    [UnityEngine.Scripting.Preserve]
    public class Task_29 : TaskBase
    {
        private TaskModel _taskModel;
        private SceneModel _sceneModel;
        private long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            _sceneModel = GamePlayer.GetModel<SceneModel>();
            _count = GetCount();
            EventEmitter.Register(typeof(PrisonGraduateEvent), UpdateValue);
            EventEmitter.Register(typeof(PrisonGraduateCountChangeEvent), UpdateValue);
        }
        public override void OnTaskEnd()
        {
            base.OnTaskEnd();
            EventEmitter.Unregister(typeof(PrisonGraduateEvent), UpdateValue);
            EventEmitter.Unregister(typeof(PrisonGraduateCountChangeEvent), UpdateValue);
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
            // An event of either type passes, and its data is not used.
            if (!(@event is PrisonGraduateEvent) && !(@event is PrisonGraduateCountChangeEvent))
            {
                return;
            }
            _count = GetCount();
            base.UpdateValue(@event);
        }
        public long GetCount()
        {
            // The count is the fourth element of the tuple the scene model returns.
            return _sceneModel.GetAllPatientGraduateForMat().Item4;
        }
        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
