/*
 * Counts consumables of the type in taskRequire[1] that patients take from rooms, and finishes at
 * taskRequire[0]. Without a readable save, the count is seeded from RoomModel's figure for that
 * item type, so earlier pickups can count. After that, only patient pickup events in rooms with
 * that consumable type add to it, and each gain is saved through TaskModel.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    /// <summary>
    /// 病人取走的指定类型消耗品累计数量
    /// </summary>
    [Preserve]
    public class Task_7 : TaskBase
    {
        private TaskModel _taskModel;
        private RoomModel _roomModel;

        private int _count;

        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);

            _taskModel = GamePlayer.GetModel<TaskModel>();
            _roomModel = GamePlayer.GetModel<RoomModel>();

            if(int.TryParse(saveDataStr, out int count))
            {
                _count = count;
            }
            else
            {
                // The config value is cast to the item type enum, and the model supplies the
                // starting total for that type.
                _count = _roomModel.GetItemSubByType((EnumDefine.ItemType)Config.taskRequire[1]);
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

            // Compares the running count only and does not read the model again.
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

            if (!roomItemChangeEvent.isPatientGet)
                return;

            var room = Table<tRoom>.FindItemByID(roomItemChangeEvent.roomId);

            // The consumable type is read from the static room table, so rooms configured for
            // other consumables are ignored.
            if ((uint)room.consumablesType != Config.taskRequire[1])
                return;

            // Example: going from 4 to 1 gives -3, and subtracting it adds 3. Increases are
            // restocks and are ignored.
            var changeCount = roomItemChangeEvent.curCount - roomItemChangeEvent.oldCount;

            if(changeCount < 0)
            {
                _count -= changeCount;

                // Saved before the base is notified, so a restart keeps this pickup.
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
