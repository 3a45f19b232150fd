/*
 * Tracks the total from RoomModel.GetCureCount against a target in taskRequire[0]. The cached
 * _count is seeded in Init and re-read from the model on each CureEvent, so the saved string is
 * not parsed. The handler is registered in Init and removed in OnTaskEnd.
 */
using DG.Tweening;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.GraphicsBuffer;

namespace Peldatia.Game
{
    /// <summary>
    /// 诊断出患者精神状态良好的次数
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public class Task_43 : TaskBase
    {
        TaskModel _taskModel;
        RoomModel _roomModel;
        long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            _roomModel = GamePlayer.GetModel<RoomModel>();
            _count = GetCount();
            EventEmitter.Register(typeof(CureEvent), UpdateValue);
        }

        public override void OnTaskEnd()
        {
            base.OnTaskEnd();
            EventEmitter.Unregister(typeof(CureEvent), UpdateValue);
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
                // For example, with a target of 10, a cure total of 10 finishes the task, and
                // after that this check stops running.
                _finish = _count >= (long)Config.taskRequire[0];
                base.Refresh();
            }
        }
        public override void UpdateValue(Event @event)
        {
            if (@event is CureEvent)
            {
                // Replaces the cache with the model's total rather than adding one, so repeated
                // events cannot push the count past the model's figure.
                _count = _roomModel.GetCureCount();
                base.UpdateValue(@event);
            }
        }


        public long GetCount()
        {
            return _roomModel.GetCureCount();
        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
