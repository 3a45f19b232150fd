/*
 * Tracks service figures for one staff type from StaffModel.GetStaffServiceTimes. taskRequire[1]
 * is used as the staff type and taskRequire[2] as the target. The cached _count is seeded in Init
 * and re-read whenever a PatientEndInteractWithStaffEvent arrives for that staff type. Because the
 * value comes from the model, Init does not parse the saved string. The handler is registered in
 * Init and removed in OnTaskEnd.
 */
using DG.Tweening;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.GraphicsBuffer;

namespace Peldatia.Game
{
    /// <summary>
    /// 参数1为工作人员类型，参数2为服务类型，参数3为服务时长
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public class Task_48 : TaskBase
    {
        TaskModel _taskModel;
        StaffModel _staffModel;
        long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            _staffModel = GamePlayer.GetModel<StaffModel>();

            _count = GetCount();
            EventEmitter.Register(typeof(PatientEndInteractWithStaffEvent), UpdateValue);
        }

        public override void OnTaskEnd()
        {
            base.OnTaskEnd();
            EventEmitter.Unregister(typeof(PatientEndInteractWithStaffEvent), UpdateValue);
        }

        public override bool IsFinish()
        {
            return _finish;
        }
        public override string GetProcess()
        {
            // The target is taskRequire[2]: for example, 120 with a target of 300 shows "120/300"
            // and a bar value of 0.4.
            return $"{_count}/{Config.taskRequire[2]}";
        }
        public override float GetProcessValue()
        {
            return _count / (float)Config.taskRequire[2];
        }

        public override void Refresh()
        {
            if (!_finish)
            {
                // Completion latches, so once the figure reaches taskRequire[2] this check stops
                // running.
                _finish = _count >= (long)Config.taskRequire[2];
                base.Refresh();
            }
        }
        public override void UpdateValue(Event @event)
        {
            if (@event is not PatientEndInteractWithStaffEvent)
                return;
            PatientEndInteractWithStaffEvent eventBean = (PatientEndInteractWithStaffEvent)@event;
            // Interactions with other staff types are ignored, and the event's staffType is cast
            // through int to uint to match taskRequire[1].
            if ((uint)(int)eventBean.staffType != Config.taskRequire[1])
                return;
            _count = GetCount();
            base.UpdateValue(@event);
        }


        public long GetCount()
        {
           // The same taskRequire[1] entry that filters events is cast to eCharacterType here, so
           // the filter and the query always refer to one staff type.
           return _staffModel.GetStaffServiceTimes((eCharacterType)Config.taskRequire[1]);
        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
