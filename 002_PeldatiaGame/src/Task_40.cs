/*
 * Reports the result of RoomModel.GetRoomContainerTypeCountInUpgradeValue, called with
 * taskRequire[1] cast to SubRegionFunc and taskRequire[2] as the second argument, against a target
 * in taskRequire[0]. The value is cached in _count, seeded in Init and re-read on every
 * BuildingUpgradeEvent. Nothing is restored from the saved string.
 */
using DG.Tweening;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.GraphicsBuffer;

namespace Peldatia.Game
{
    /// <summary>
    /// 参数1为区域Id，参数2为升级等级，参数3为升级次数
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public class Task_40 : TaskBase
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
                // With taskRequire[0] = 3, a recount that returns 3 or more sets _finish, and it
                // then stays set.
                _finish = _count >= (long)Config.taskRequire[0];
                base.Refresh();
            }
        }
        public override void UpdateValue(Event @event)
        {
            // The event carries no filter here, so any building upgrade triggers a full recount.
            if (@event is not BuildingUpgradeEvent)
                return;
            _count = GetCount();
            base.UpdateValue(@event);
        }


        public long GetCount()
        {
            return _roomModel.GetRoomContainerTypeCountInUpgradeValue((SubRegionFunc)Config.taskRequire[1], Config.taskRequire[2]);
        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
