/*
 * Tracks an accumulated production figure from RoomModel.GetTypeRoomProductRecordNum.
 * taskRequire[0] is used as the room type, taskRequire[1] as the item type and taskRequire[2] as
 * the target. The value is cached in Init and re-read only for RoomItemChangeEvents that pass
 * every filter: the change is not a patient pickup, the item count went up, and the room's type
 * and consumable type both match. The saved string is not parsed.
 */
using DG.Tweening;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.GraphicsBuffer;

namespace Peldatia.Game
{
    /// <summary>
    /// 参数1为房间的收容类型，参数2为工厂生产的物品类型，参数3为累计生产时间
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public class Task_47 : TaskBase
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
            // The target here is taskRequire[2], not taskRequire[0] as in most other tasks.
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
                _finish = _count >= (long)Config.taskRequire[2];
                base.Refresh();
            }
        }
        public override void UpdateValue(Event @event)
        {
            if (@event is not RoomItemChangeEvent)
                return;
            RoomItemChangeEvent eventBean = (RoomItemChangeEvent)@event;
            // Changes caused by a patient taking items are skipped.
            if (eventBean.isPatientGet)
                return;
            // Only increases count: for example, oldCount 3 to curCount 5 passes, while 5 to 5 or
            // 5 to 3 returns early.
            if (eventBean.curCount <= eventBean.oldCount)
                return;

            tRoom room = Table<tRoom>.FindItemByID(eventBean.roomId);
            // Both enum fields are cast through int to uint so they can be compared with the
            // taskRequire entries.
            if ((uint)(int)room.roomtype != Config.taskRequire[0])
                return;
            if ((uint)(int)room.consumablesType != Config.taskRequire[1])
                return;

            _count = GetCount();
            base.UpdateValue(@event);
        }


        public long GetCount()
        {
            // The total is re-read from the model rather than adding the event's difference, so
            // the cache always matches the model's record.
            return _roomModel.GetTypeRoomProductRecordNum((eRoomType)Config.taskRequire[0], (EnumDefine.ItemType)Config.taskRequire[1]);
        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
