/*
 * Counts consumables restocked into rooms whose table room type equals taskRequire[0] and whose
 * consumable type equals taskRequire[1], and finishes at taskRequire[2]. It only counts
 * RoomItemChangeEvent entries that are not patient pickups and that raise the item count, and it
 * adds the size of the rise. Each gain is saved through TaskModel, and Init reloads the count from
 * the save string.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    /// <summary>
    /// 指定房间类型中补充的指定消耗品累计数量
    /// </summary>
    [Preserve]
    public class Task_16 : TaskBase
    {
        private TaskModel _taskModel;

        private int _count;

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
            return $"{_count}/{Config.taskRequire[2]}";
        }

        public override float GetProcessValue()
        {
            return _count / (float)Config.taskRequire[2];
        }

        public override void Refresh()
        {
            if (_finish)
                return;

            // Compares the running count only, so Refresh does not look at any rooms.
            _finish = _count >= Config.taskRequire[2];

            base.Refresh();
        }

        public override void UpdateValue(Event @event)
        {
            if (@event is not RoomItemChangeEvent roomItemChangeEvent)
                return;

            // Patient pickups are skipped here, because only restocking counts.
            if (roomItemChangeEvent.isPatientGet)
                return;

            // Equal or lower counts are removals or no-ops, and filtering them first avoids the
            // table lookup for those events.
            if (roomItemChangeEvent.curCount <= roomItemChangeEvent.oldCount)
                return;

            var room = Table<tRoom>.FindItemByID(roomItemChangeEvent.roomId);

            if ((uint)room.roomtype != Config.taskRequire[0])
                return;

            if ((uint)room.consumablesType != Config.taskRequire[1])
                return;

            // Example: oldCount 3 and curCount 8 add 5.
            _count += roomItemChangeEvent.curCount - roomItemChangeEvent.oldCount;

            _taskModel.SaveTaskData(Config.id);
            base.UpdateValue(@event);
        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
