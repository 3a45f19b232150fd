/*
 * Turns a scene check into a 0-or-1 task. taskRequire[0] picks a tScene row, and the count becomes
 * 1 once the fourth item of SceneModel.GetAllPatientGraduateForMat reaches that row's cure_need.
 * The value is computed in Init and recomputed on each PatientCheckDoneEvent, and the target is
 * always 1.
 */
using DG.Tweening;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.GraphicsBuffer;

namespace Peldatia.Game
{
    /// <summary>
    /// 参数1为参数场景Id
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public class Task_45 : TaskBase
    {
        TaskModel _taskModel;
        SceneModel _sceneModel;
        tScene _sceneCfg;
        long _count = 0;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            _sceneModel = GamePlayer.GetModel<SceneModel>();
            // The scene row is looked up once and kept, so cure_need is read from the same row on
            // every update.
            _sceneCfg = Table<tScene>.FindItemByID(Config.taskRequire[0]);


            // For example, with cure_need 50, a value of 49 gives 0 and a value of 50 or more
            // gives 1.
            _count = GetCount() < _sceneCfg.cure_need ? 0 : 1;
            EventEmitter.Register(typeof(PatientCheckDoneEvent), UpdateValue);
        }

        public override void OnTaskEnd()
        {
            base.OnTaskEnd();
            EventEmitter.Unregister(typeof(PatientCheckDoneEvent), UpdateValue);
        }

        public override bool IsFinish()
        {
            return _finish;
        }
        public override string GetProcess()
        {
            return $"{_count}/1";
        }
        public override float GetProcessValue()
        {
            return _count / 1f;
        }

        public override void Refresh()
        {
            if (!_finish)
            {
                _finish = _count >= 1;
                base.Refresh();
            }
        }
        public override void UpdateValue(Event @event)
        {
            if (@event is not PatientCheckDoneEvent)
                return;
            // The value can fall back to 0 here, but _finish stays set once Refresh has seen a 1.
            _count = GetCount() < _sceneCfg.cure_need ? 0 : 1;

            base.UpdateValue(@event);
        }


        public long GetCount()
        {
            return _sceneModel.GetAllPatientGraduateForMat().Item4;
        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
