/*
 * Counts open regions whose table type equals taskRequire[1], and finishes at taskRequire[0]. Init
 * scans the scene's regions, and each RegionStateChangeEvent that reports a region of that type as
 * Open adds one. Refresh rescans to set the finish flag, so completion follows the scene rather
 * than the running count.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    /// <summary>
    /// 建造指定类型区域的数量
    /// </summary>
    [Preserve]
    public class Task_9 : TaskBase
    {
        private TaskModel _taskModel;
        private SceneModel _sceneModel;

        private int _count;

        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);

            _taskModel = GamePlayer.GetModel<TaskModel>();
            _sceneModel = GamePlayer.GetModel<SceneModel>();
            _count = GetCount();

            EventEmitter.Register(typeof(RegionStateChangeEvent), UpdateValue);
        }

        public override void OnTaskEnd()
        {
            base.OnTaskEnd();

            EventEmitter.Unregister(typeof(RegionStateChangeEvent), UpdateValue);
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

            // The early return keeps _finish true once set, even if the rescanned count later
            // falls.
            _finish = GetCount() >= Config.taskRequire[0];
            base.Refresh();
        }

        public override void UpdateValue(Event @event)
        {
            if (@event is not RegionStateChangeEvent regionStateChangeEvent)
                return;

            // Only changes to Open are counted; every other state change is ignored.
            if (regionStateChangeEvent.state != BuildStates.Open)
                return;

            // The region's config type is read from scene data using the event's region id.
            var regionData = _sceneModel.GetRegionData(regionStateChangeEvent.regionId);

            if((uint)regionData.RegionConfig().type == Config.taskRequire[1])
            {
                _count++;
                base.UpdateValue(@event);
            }
        }

        private int GetCount()
        {
            var count = 0;

            foreach (var regionKv in _sceneModel.CurSceneData.regions)
            {
                // Regions that are not open are skipped, so a region only counts once it is built.
                if (regionKv.Value.state != BuildStates.Open)
                    continue;

                if ((uint)regionKv.Value.RegionConfig().type == Config.taskRequire[1])
                    count++;
            }

            return count;
        }
    }
}
