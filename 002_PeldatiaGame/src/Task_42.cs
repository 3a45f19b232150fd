/*
 * Tracks the total from PrisonModel.GetTotalPrisonCount against a target in taskRequire[0]. Both
 * PatientCheckDoneEvent and PrisonGraduateEvent trigger a re-read of that total, so Init registers
 * the handler for both and OnTaskEnd unregisters both. The cached _count is seeded in Init and is
 * not restored from the saved string.
 */
using DG.Tweening;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.GraphicsBuffer;

namespace Peldatia.Game
{
    /// <summary>
    /// 检查完成的患者数
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public class Task_42 : TaskBase
    {
        TaskModel _taskModel;
        PrisonModel _prisonModel;
        long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            _prisonModel = GamePlayer.GetModel<PrisonModel>();

            _count = GetCount();
            EventEmitter.Register(typeof(PatientCheckDoneEvent), UpdateValue);
            EventEmitter.Register(typeof(PrisonGraduateEvent), UpdateValue);

        }

        public override void OnTaskEnd()
        {
            base.OnTaskEnd();
            EventEmitter.Unregister(typeof(PatientCheckDoneEvent), UpdateValue);
            // Mirrors the two registrations made in Init.
            EventEmitter.Unregister(typeof(PrisonGraduateEvent), UpdateValue);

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
            if (!_finish)
            {
                // Once the cached total reaches taskRequire[0], _finish latches and this branch no
                // longer runs.
                _finish = _count >= (long)Config.taskRequire[0];
                base.Refresh();
            }
        }
        public override void UpdateValue(Event @event)
        {
            if (@event is PatientCheckDoneEvent || @event is PrisonGraduateEvent)
            {
                // Reads the model directly, giving the same value GetCount returns.
                _count = _prisonModel.GetTotalPrisonCount();
                base.UpdateValue(@event);
            }
        }


        public long GetCount()
        {
            return _prisonModel.GetTotalPrisonCount();
        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
