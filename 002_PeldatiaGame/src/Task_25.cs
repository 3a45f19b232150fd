/*
 * Reports a cost figure from the scene model for the building id in taskRequire[0], paid in the
 * currency id in taskRequire[2], and finishes when it reaches taskRequire[1]. The figure is read
 * at Init. It is read again after each upgrade event that comes from a room and matches both the
 * building and the currency. The progress text uses the cash display conversion when the currency
 * in taskRequire[2] is the cash source.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    [UnityEngine.Scripting.Preserve]
    public class Task_25 : TaskBase
    {
        private TaskModel _taskModel;
        private SceneModel _sceneModel;
        private long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            _sceneModel = GamePlayer.GetModel<SceneModel>();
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
            // Index 2 holds the currency and index 1 the target, so when the currency is cash the
            // target is converted for display just like the current value.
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
            // Upgrade events not raised from a room are skipped before the id checks.
            if (!e.fromRoom)
            {
                return;
            }
            if (e.buildingId != Config.taskRequire[0])
            {
                return;
            }
            // The building and currency filters use the same taskRequire entries that GetCount
            // passes to the scene model.
            if (e.currencyId != Config.taskRequire[2])
            {
                return;
            }
            _count = GetCount();
            base.UpdateValue(@event);
        }
        public long GetCount()
        {
            // The current scene's id is read at call time, so the lookup uses whichever scene is
            // active when Init runs or when a matching event arrives.
            return _sceneModel.GetTargetBuildingCost(_sceneModel.CurSceneData.sceneId, Config.taskRequire[2], Config.taskRequire[0]);
        }
        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
