/*
 * Mirrors PrisonModel's check-in total for the rank in taskRequire[1], and finishes at
 * taskRequire[0]. The value is read from the model at Init and read again on each
 * PatientCheckDoneEvent that passes the rank filter. GetDataStr writes the count out, but Init
 * never reads the save string back, so the model remains the source.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    /// <summary>
    /// 监狱审查入狱次数（两种方式审查）
    /// </summary>
    [Preserve]
    public class Task_19 : TaskBase
    {
        private TaskModel _taskModel;
        private PrisonModel _prisonModel;

        private long _count;

        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);

            _taskModel = GamePlayer.GetModel<TaskModel>();
            _prisonModel = GamePlayer.GetModel<PrisonModel>();

            // Seeded from the model, so check-ins before the task started count.
            _count = GetCount();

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

            // Uses the last value read rather than querying the model again.
            _finish = _count >= Config.taskRequire[0];

            base.Refresh();
        }

        public override void UpdateValue(Event @event)
        {
            if (@event is not PatientCheckDoneEvent patientCheckDoneEvent)
                return;

            // A value of 0 accepts any rank. The event only triggers a re-read; its own counts are
            // never added.
            if (Config.taskRequire[1] != 0)
            {
                if ((uint)patientCheckDoneEvent.rankLevel != Config.taskRequire[1])
                    return;
            }
            _count = GetCount();
            base.UpdateValue(@event);
        }

        public long GetCount()
        {
            // The same config value that filters events also selects the rank passed to the model,
            // including 0.
            return _prisonModel.GetPatientCheckInTimes((ERankLevel)Config.taskRequire[1]);
        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
