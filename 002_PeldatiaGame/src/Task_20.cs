/*
 * Tracks a room's upgrade progress as a whole-number percentage for the building id in
 * taskRequire[0], and finishes once that percentage reaches taskRequire[1]. Init reads the current
 * value from the room model and subscribes to building upgrade events, and OnTaskEnd removes that
 * subscription. Each matching upgrade recomputes the value from the model instead of adding to it.
 * Init does not parse saveDataStr here, because the value comes from the model.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    [UnityEngine.Scripting.Preserve]
    public class Task_20 : TaskBase
    {
        private TaskModel _taskModel;
        private RoomModel _roomModel;
        private long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            _roomModel = GamePlayer.GetModel<RoomModel>();
            // GetCount uses _roomModel, so the model has to be fetched on the line above first.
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
            return string.Format("{0}/{1}", _count, Config.taskRequire[1]);
        }
        public override float GetProcessValue()
        {
            return _count / (float)Config.taskRequire[1];
        }
        public override void Refresh()
        {
            // Once _finish is set, later calls skip both the check and base.Refresh, so the task
            // stays finished even if the count drops.
            if (!_finish)
            {
                _finish = _count >= Config.taskRequire[1];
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
            // Upgrades not raised from a room, and upgrades of other building ids, leave the count
            // unchanged.
            if (!e.fromRoom)
            {
                return;
            }
            if (e.buildingId != Config.taskRequire[0])
            {
                return;
            }
            _count = GetCount();
            base.UpdateValue(@event);
        }
        public long GetCount()
        {
            // The upgrade value is scaled by 100 and rounded up, so 0.421 becomes 43.
            return UnityEngine.Mathf.CeilToInt(_roomModel.RoomUpgradeValue(Config.taskRequire[0])*100);
        }
        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
