/*
 * Adds up the costs of upgrade events in the scene id taskRequire[0] paid with the currency
 * taskRequire[2], and finishes when the total reaches taskRequire[1]. The total is restored from
 * the saved string in Init and grows with each matching event. A save through the task model is
 * requested after each increase. Because only the scene and currency are checked, upgrades count
 * whether or not they are flagged as coming from a room.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    [UnityEngine.Scripting.Preserve]
    public class Task_28 : TaskBase
    {
        private TaskModel _taskModel;
        private SceneModel _sceneModel;
        private long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            long temp;
            // A string that does not parse, including null, starts the total at 0.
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
            // When the currency is the cash source, both the total and the target use the AddCash
            // display conversion.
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
            // The scene comes first and then the currency, and an event must match both before its
            // cost is added.
            if (e.sceneId != Config.taskRequire[0])
            {
                return;
            }
            if (e.currencyId != Config.taskRequire[2])
            {
                return;
            }

            // For example, costs of 400 and 600 in that scene take a total of 0 to 1000.
            _count += e.cost;
            // The save is keyed by this task's config id, right after the total changes.
            _taskModel.SaveTaskData(Config.id);
            base.UpdateValue(@event);
        }
        public long GetCount()
        {
            return _sceneModel.GetSceneCost(Config.taskRequire[0], Config.taskRequire[2]);
        }
        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
