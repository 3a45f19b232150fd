/*
 * Mirrors the fourth value of the current scene's patient record from SceneModel, and finishes at
 * taskRequire[0]. Init reads that value, and both PrisonGraduateEvent and PatientCheckDoneEvent
 * trigger a re-read. Because the scene record is the source, nothing is saved here.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    /// <summary>
    /// 审讯室累计审讯（两种方式审讯）
    /// </summary>
    [Preserve]
    public class Task_8 : TaskBase
    {
        private TaskModel _taskModel;
        private SceneModel _sceneModel;

        private int _count;

        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);

            _taskModel = GamePlayer.GetModel<TaskModel>();
            _sceneModel = GamePlayer.GetModel<SceneModel>();
            _count = GetCount();

            // Two event types share one handler. OnTaskEnd unregisters both, and any event type
            // added here must also be unregistered there.
            EventEmitter.Register(typeof(PrisonGraduateEvent), UpdateValue);
            EventEmitter.Register(typeof(PatientCheckDoneEvent), UpdateValue);
            
        }

        public override void OnTaskEnd()
        {
            base.OnTaskEnd();

            EventEmitter.Unregister(typeof(PrisonGraduateEvent), UpdateValue);
            EventEmitter.Unregister(typeof(PatientCheckDoneEvent), UpdateValue);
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

            _finish = GetCount() >= Config.taskRequire[0];

            base.Refresh();
        }

        public override void UpdateValue(Event @event)
        {
            // Every registered event rereads the record without inspecting the event, so no type
            // test is needed.
            _count = GetCount();

            base.UpdateValue(@event);
        }

        private int GetCount()
        {
            // The record is looked up by the current scene's id, and its Item4 value is narrowed
            // to int.
            int count = (int)_sceneModel.GetScenePatientRecord(_sceneModel.CurSceneData.sceneId).Item4;

            return count;
        }
    }
}
