/*
 * Follows the scene model's cost figure for the scene id in taskRequire[0] and the currency id in
 * taskRequire[2], and finishes when it reaches taskRequire[1]. Unlike the room-based building
 * tasks, it filters upgrade events by scene and currency only, without checking whether the
 * upgrade came from a room. The figure is fetched at Init and fetched again after each matching
 * event.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    [UnityEngine.Scripting.Preserve]
    public class Task_27 : TaskBase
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
            // Cash is detected through the currency in taskRequire[2], and the target in
            // taskRequire[1] is converted the same way as the current value.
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
            // Any building in the target scene qualifies, since only the scene and the currency
            // have to match.
            if (e.sceneId != Config.taskRequire[0])
            {
                return;
            }
            if (e.currencyId != Config.taskRequire[2])
            {
                return;
            }
            _count = GetCount();
            base.UpdateValue(@event);
        }
        public long GetCount()
        {
            // The two taskRequire entries used as filters are passed to the model, so the figure
            // is tied to that scene rather than to the active one.
            return _sceneModel.GetSceneCost(Config.taskRequire[0], Config.taskRequire[2]);
        }
        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
