/*
 * Counts how many rooms of the room type in taskRequire[0] have reached the upgrade value in
 * taskRequire[1], and finishes when that count reaches taskRequire[2]. The count is pulled from
 * the room model at Init. It is pulled again after each building upgrade event that came from a
 * room of the right type. Because the field is overwritten rather than increased, it follows
 * whatever the model reports. Registration in Init and removal in OnTaskEnd must stay paired on
 * the same event type.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    [UnityEngine.Scripting.Preserve]
    public class Task_21 : TaskBase
    {
        private TaskModel _taskModel;
        private RoomModel _roomModel;
        private long _count;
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
            return string.Format("{0}/{1}", _count, Config.taskRequire[2]);
        }
        public override float GetProcessValue()
        {
            return _count / (float)Config.taskRequire[2];
        }
        public override void Refresh()
        {
            if (!_finish)
            {
                // The target is taskRequire[2], unlike most tasks here, because indices 0 and 1
                // hold the room type and the level.
                _finish = _count >= Config.taskRequire[2];
                base.Refresh();
            }
        }

        public override void UpdateValue(Event @event)
        {
            if (!(@event is BuildingUpgradeEvent))
            {
                return;
            }
            var e = @event as BuildingUpgradeEvent;
            if (!e.fromRoom)
            {
                return;
            }
            // The event carries only a building id, so the room table is consulted to learn its
            // room type before comparing it with taskRequire[0].
            var room = Table<tRoom>.FindItemByID(e.buildingId);
            if ((int)room.roomtype != Config.taskRequire[0])
            {
                return;
            }
            _count = GetCount();
            base.UpdateValue(@event);
        }
        public long GetCount()
        {
            // taskRequire[0] serves both as this room type and as the event filter above, so the
            // two always refer to the same type.
            return _roomModel.GetRoomTypeCountInUpgradeValue((eRoomType)Config.taskRequire[0], Config.taskRequire[1]);
        }
        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
