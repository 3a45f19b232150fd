/*
 * Counts open region containers whose configured rank is above zero, and finishes once that count
 * reaches taskRequire[0]. Init seeds the count by scanning the current scene's regions. It then
 * listens for RegionStateChangeEvent so that each container opening with a positive rank adds one,
 * and OnTaskEnd removes that listener. saveDataStr is only passed to the base, so the count is
 * rebuilt from the scene on every Init.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    /// <summary>
    /// 存储库累计级数，不含区域首座
    /// </summary>
    [Preserve]
    public class Task_10 : TaskBase
    {
        private TaskModel _taskModel;
        private SceneModel _sceneModel;

        private int _count;

        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);

            _taskModel = GamePlayer.GetModel<TaskModel>();
            _sceneModel = GamePlayer.GetModel<SceneModel>();
            // Seeded from the scene, so containers opened before the task started count as well.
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

            // Refresh rescans the scene rather than trusting _count. The early return keeps
            // _finish true once it is set, even if the scene count later drops.
            _finish = GetCount() >= Config.taskRequire[0];
            base.Refresh();
        }

        public override void UpdateValue(Event @event)
        {
            if (@event is not RegionStateChangeEvent regionStateChangeEvent)
                return;

            if (regionStateChangeEvent.state != BuildStates.Open)
                return;

            var regionData = _sceneModel.GetRegionData(regionStateChangeEvent.regionId);

            if (regionData.RegionConfig().level != RegionType.RegionContainer)
                return;

            // Same filter as GetCount: a container that opens with rank 2 adds one, and one with
            // rank 0 adds nothing.
            if((int)regionData.RegionConfig().rank <= 0)
                return;

            _count++;
            base.UpdateValue(@event);
        }

        private int GetCount()
        {
            var count = 0;
            // Only open regions of level RegionContainer with a rank above zero are counted, and
            // an empty region map gives 0.
            foreach (var kv in _sceneModel.CurSceneData.regions)
            {
                if (kv.Value.state != BuildStates.Open)
                    continue;

                if (kv.Value.RegionConfig().level != RegionType.RegionContainer)
                    continue;

                if((int)kv.Value.RegionConfig().rank > 0)
                    count++;
            }

            return count;
        }
    }
}
