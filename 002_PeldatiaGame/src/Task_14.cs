/*
 * Counts consumables that patients take from rooms whose table consumable type equals
 * taskRequire[1], and finishes at taskRequire[0]. The count starts at 0 or at the saved value. It
 * grows only on RoomItemChangeEvent entries flagged as patient pickups, and each gain is saved
 * through TaskModel.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    /// <summary>
    /// 病人取走的指定类型消耗品累计数量
    /// </summary>
    [Preserve]
    public class Task_14 : TaskBase
    {
        private TaskModel _taskModel;
        private RoomModel _roomModel;

        private int _count;

        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);

            _taskModel = GamePlayer.GetModel<TaskModel>();
            _roomModel = GamePlayer.GetModel<RoomModel>();

            if (int.TryParse(saveDataStr, out int count))
            {
                _count = count;
            }
            else
            {
                _count = 0;
            }

            EventEmitter.Register(typeof(RoomItemChangeEvent), UpdateValue);
        }

        public override void OnTaskEnd()
        {
            base.OnTaskEnd();

            EventEmitter.Unregister(typeof(RoomItemChangeEvent), UpdateValue);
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

            // Compares the running count directly, so Refresh does not rescan any rooms.
            _finish = _count >= Config.taskRequire[0];
            base.Refresh();
        }

        /// <summary>
        /// 消耗品可能存在的两个操作：1.手动取出，2.病人取走背包
        /// </summary>
        /// <param name="event"></param>
        public override void UpdateValue(Event @event)
        {
            if (@event is not RoomItemChangeEvent roomItemChangeEvent)
                return;

            // Manual removals arrive with isPatientGet false and are ignored.
            if (!roomItemChangeEvent.isPatientGet)
                return;

            // The consumable type comes from the static room table keyed by roomId, not from scene
            // state.
            var room = Table<tRoom>.FindItemByID(roomItemChangeEvent.roomId);

            if ((uint)room.consumablesType != Config.taskRequire[1])
                return;

            // Example: oldCount 5 and curCount 2 give changeCount -3, and subtracting it adds 3 to
            // _count. A rise or no change adds nothing and triggers no save.
            var changeCount = roomItemChangeEvent.curCount - roomItemChangeEvent.oldCount;

            if (changeCount < 0)
            {
                _count -= changeCount;

                // Saved before the base is notified, so the stored string already holds the new
                // count.
                _taskModel.SaveTaskData(Config.id);
                base.UpdateValue(@event);
            }
        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
