/*
 * Checks whether the room in taskRequire[0] holds furniture of type taskRequire[1] at level
 * taskRequire[2] or higher, with a fixed target of one piece. Init counts the matches already in
 * that room. Each FurLvUpEvent in that room that leaves a matching piece at or above the level
 * adds one, and Refresh rescans the room to set the finish flag.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    /// <summary>
    /// 指定房间内达到指定等级的指定家具数量
    /// </summary>
    [Preserve]
    public class Task_4 : TaskBase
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
            // Progress is shown against a fixed 1, so a room with several matches can display
            // something like 3/1.
            return $"{_count}/1";
        }

        public override float GetProcessValue()
        {
            return _count / 1f;
        }

        public override void Refresh()
        {
            if (_finish)
                return;

            // Because Refresh rescans, completion needs the room to exist, be open and have
            // furniture data.
            _finish = GetCount() >= 1;
            base.Refresh();
        }

        public override void UpdateValue(Event @event)
        {
            if (@event is not FurLvUpEvent furLvUpEvent)
                return;

            if(furLvUpEvent.roomId != Config.taskRequire[0])
                return;

            // The upgraded piece is looked up by room and index so its type and new level can be
            // read.
            var furniture = _sceneModel.GetFurniture(furLvUpEvent.roomId, furLvUpEvent.index);

            if(furniture.typeId != Config.taskRequire[1])
                return;

            // With a required level of 3, an upgrade to 3 or to 4 adds one.
            if(furniture.level >= Config.taskRequire[2])
            {
                _count++;
                base.UpdateValue(@event);
            }
        }

        private int GetCount()
        {
            var count = 0;

            var roomData = _sceneModel.GetRoomData(Config.taskRequire[0]);

            // A missing room, an unopened room and a room without a furniture list all count as 0.
            if (roomData == null)
                return 0;

            if (roomData.state != BuildStates.Open)
                return 0;

            if (roomData.listFurData == null)
                return 0;

            foreach (var kv in roomData.listFurData)
            {
                if (kv.Value.typeId == Config.taskRequire[1] && kv.Value.level >= Config.taskRequire[2])
                {
                    count++;
                }
            }
            return count;
        }
    }
}
