/*
 * Counts furniture of type taskRequire[1] at level 1 or above across every room of every region in
 * the current scene, and finishes at taskRequire[0]. The count is rebuilt by a full scan at Init,
 * on each matching FurLvUpEvent and in Refresh. It is therefore never saved and always reflects
 * the scene.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    /// <summary>
    /// 全场已解锁的指定家具数量
    /// </summary>
    [Preserve]
    public class Task_5 : TaskBase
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

            EventEmitter.Register(typeof(FurLvUpEvent), UpdateValue);
        }

        public override void OnTaskEnd()
        {
            base.OnTaskEnd();

            EventEmitter.Unregister(typeof(FurLvUpEvent), UpdateValue);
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

            _finish = GetCount() >= Config.taskRequire[0];
            base.Refresh();
        }

        public override void UpdateValue(Event @event)
        {
            if (@event is not FurLvUpEvent furLvUpEvent)
                return;

            var furniture = _sceneModel.GetFurniture(furLvUpEvent.roomId, furLvUpEvent.index);

            // Upgrades of other furniture skip the full scan. A matching upgrade rescans instead
            // of adding one, so repeated upgrades of the same piece are not counted twice.
            if(furniture.typeId == Config.taskRequire[1] && furniture.level >= 1)
            {
                _count = GetCount();
                base.UpdateValue(@event);
            }
        }

        /// <summary>
        /// Room state is not checked here, so any room with furniture data contributes.
        /// </summary>
        private int GetCount()
        {
            var count = 0;

            foreach (var regionKv in _sceneModel.CurSceneData.regions)
            {
                foreach (var roomKv in regionKv.Value.rooms)
                {
                    // Rooms without a furniture list are skipped.
                    if (roomKv.Value.listFurData == null)
                        continue;

                    for (int i = 0; i < roomKv.Value.listFurData.Count; i++)
                    {
                        var furData = roomKv.Value.listFurData[i];

                        // Every matching piece counts, so a room with two matches adds two.
                        if (furData.typeId == Config.taskRequire[1] && furData.level >= 1)
                            count++;
                    }
                }
            }
            return count;
        }
    }
}
