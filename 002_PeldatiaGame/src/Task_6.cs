/*
 * Counts open rooms of table room type taskRequire[1] that contain at least one furniture piece of
 * type taskRequire[2] at level 1 or above, and finishes at taskRequire[0]. The count is rebuilt by
 * scanning all regions at Init and in Refresh. It is also rebuilt when a FurLvUpEvent in a room of
 * that type brings a matching piece to exactly level 1. Nothing is saved, so progress always
 * follows the scene.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    /// <summary>
    /// 指定类型的已开放房间中，拥有指定家具的房间数量
    /// </summary>
    [Preserve]
    public class Task_6 : TaskBase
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

            // The room's type decides whether the event matters, before the furniture is fetched.
            var roomData = _sceneModel.GetRoomData(furLvUpEvent.roomId);

            if ((uint)roomData.RoomConfig().roomtype != Config.taskRequire[1])
                return;

            var furniture = _sceneModel.GetFurniture(furLvUpEvent.roomId, furLvUpEvent.index);

            // Only the step to level 1 triggers a rescan. In GetCount a piece counts from level 1
            // upward, so later levels of the same piece leave its room's contribution unchanged.
            if(furniture.typeId == Config.taskRequire[2] && furniture.level == 1)
            {
                _count = GetCount();
                base.UpdateValue(@event);
            }
        }

        private int GetCount()
        {
            var count = 0;

            foreach (var regionKv in _sceneModel.CurSceneData.regions)
            {
                foreach (var roomKv in regionKv.Value.rooms)
                {
                    // Type is checked before state, so rooms of other types are skipped without
                    // reading their state.
                    if ((uint)roomKv.Value.RoomConfig().roomtype != Config.taskRequire[1])
                        continue;

                    if (roomKv.Value.state != BuildStates.Open)
                        continue;

                    if (roomKv.Value.listFurData == null)
                        continue;

                    // Rooms with no furniture list were skipped above, so the indexed loop always
                    // has a list to read.
                    for (int i = 0; i < roomKv.Value.listFurData.Count; i++)
                    {
                        var furData = roomKv.Value.listFurData[i];

                        // break stops at the first match, so each room adds at most one. Three
                        // matching pieces in one room still count as 1.
                        if (furData.typeId == Config.taskRequire[2] && furData.level >= 1)
                        {
                            count++;
                            break;
                        }
                    }
                }
            }
            return count;
        }
    }
}
