/*
 * Shows a scene's upgrade progress as a whole percentage. RoomModel.GetSceneUpgradeValue, called
 * with taskRequire[0] as the scene id, is multiplied by 100 and rounded up, then compared with 100
 * for completion. The value is cached in Init and recomputed on each BuildingUpgradeEvent. The
 * saved string is not parsed.
 */
using DG.Tweening;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.GraphicsBuffer;

namespace Peldatia.Game
{
    /// <summary>
    /// 参数1为场景Id
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public class Task_46 : TaskBase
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
            EventEmitter.Register(typeof(BuildingUpgradeEvent), UpdateValue);
        }

        public override void OnTaskEnd()
        {
            base.OnTaskEnd();
            EventEmitter.Unregister(typeof(BuildingUpgradeEvent), UpdateValue);
        }

        public override bool IsFinish()
        {
            return _finish;
        }
        public override string GetProcess()
        {

            // Shown as the percentage over a fixed "100%", for example "42/100%".
            return $"{_count}/100%";
        }
        public override float GetProcessValue()
        {
            return _count / 100f;
        }

        public override void Refresh()
        {
            if (!_finish)
            {
                // Any model value above 0.99 rounds up to 100 and finishes the task.
                _finish = _count >= 100;
                base.Refresh();
            }
        }
        public override void UpdateValue(Event @event)
        {
            if (@event is not BuildingUpgradeEvent)
                return;
            _count = GetCount();
            base.UpdateValue(@event);
        }


        public long GetCount()
        {
            // Rounding up means 0.985 becomes 98.5 and then 99, and 0.991 becomes 99.1 and then
            // 100.
            return Mathf.CeilToInt(_roomModel.GetSceneUpgradeValue(Config.taskRequire[0]) * 100);
        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
