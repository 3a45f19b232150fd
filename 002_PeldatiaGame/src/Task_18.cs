/*
 * Adds up patient check counts from PatientCheckDoneEvent, optionally limited to one rank level,
 * and finishes at taskRequire[0]. Progress starts at 0 or at the saved value and is saved after
 * each accepted event.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    /// <summary>
    /// 病人审查次数累计(可限定等级)
    /// </summary>
    [Preserve]
    public class Task_18 : TaskBase
    {
        private TaskModel _taskModel;

        private long _count;

        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);

            _taskModel = GamePlayer.GetModel<TaskModel>();
            if (int.TryParse(saveDataStr, out int count))
            {
                _count = count;
            }
            else
            {
                _count = 0;
            }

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

            _finish = _count >= Config.taskRequire[0];

            base.Refresh();
        }

        public override void UpdateValue(Event @event)
        {
            if (@event is not PatientCheckDoneEvent patientCheckDoneEvent)
                return;

            // A taskRequire[1] of 0 turns off the rank filter so every check counts. Any other
            // value accepts only events whose rankLevel equals it.
            if (Config.taskRequire[1] != 0)
            {
                if ((uint)patientCheckDoneEvent.rankLevel != Config.taskRequire[1])
                    return;
            }
            // checkCount is added as reported, so one event can move progress by several steps.
            _count += patientCheckDoneEvent.checkCount;

            // Each accepted event is saved straight away, so the stored string always holds the
            // latest total.
            _taskModel.SaveTaskData(Config.id);
            base.UpdateValue(@event);
        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
