/*
 * Sums the cost of upgrades to the building in taskRequire[0] paid in the currency in
 * taskRequire[2], and finishes when the sum reaches taskRequire[1]. The running sum belongs to
 * this task. It is parsed from the saved string at Init, grows by each matching event's cost, and
 * a save through the task model is requested straight after. Only upgrades flagged as coming from
 * a room count.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    [UnityEngine.Scripting.Preserve]
    public class Task_26 : TaskBase
    {
        private TaskModel _taskModel;
        private long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            long temp;
            // Anything that does not parse as a long, including null, starts the sum at 0.
            if (long.TryParse(saveDataStr, out temp))
            {
                _count = temp;
            }
            else
            {
                _count = 0;
            }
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
            // When the currency is the cash source, both the sum and the target are shown through
            // the AddCash conversion.
            if (Config.taskRequire[2] == BagController.GetCashSourceId())
            {
                return string.Format("{0}/{1}",
                        tAttribute.GetAttributeCovertedUiValue(Attributes.AddCash, _count),
                        tAttribute.GetAttributeCovertedUiValue(Attributes.AddCash, Config.taskRequire[1]));
            }
            return string.Format("{0}/{1}", _count, Config.taskRequire[1]);
        }
        public override float GetProcessValue()
        {
            return _count / (float)Config.taskRequire[1];
        }
        public override void Refresh()
        {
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
            if (!e.fromRoom)
            {
                return;
            }
            if (e.buildingId != Config.taskRequire[0])
            {
                return;
            }
            if (e.currencyId != Config.taskRequire[2])
            {
                return;
            }

            // For example, a saved 1200 plus an upgrade costing 300 gives 1500. The finish check
            // is made in Refresh, not here.
            _count += e.cost;
            // The save is keyed by this task's config id and is requested after every addition.
            _taskModel.SaveTaskData(Config.id);
            base.UpdateValue(@event);
        }
        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
