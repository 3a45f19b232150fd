/*
 * Counts furniture of type taskRequire[2] at level taskRequire[3] or higher, only in open rooms
 * whose room type equals taskRequire[1] inside open regions, against the target taskRequire[0].
 * Init counts and subscribes to FurLvUpEvent. Level-ups in matching rooms trigger a full recount,
 * and OnTaskEnd unsubscribes.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    [Preserve]
    public class Task_1 : TaskBase
    {
        private TaskModel _taskModel;
        private SceneModel _sceneModel;
        private int _count;

        public override void Init( tTask task ,string saveDataStr=null)
        {
            base.Init( task ,saveDataStr);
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

        /// <summary>
        /// For example, 2 of 4 gives 0.5; a target of 0 yields infinity or NaN.
        /// </summary>
        public override float GetProcessValue()
        {
            return _count/(float)Config.taskRequire[0];
        }

        public override void Refresh()
        {
            if (!_finish)
            {
                // Completion uses a fresh count, not the _count cached at the last event.
                _finish = GetCount()>=Config.taskRequire[0];
                base.Refresh();

            }
        }

        public override void UpdateValue(Event @event)
        {
            var taskEvent = @event as FurLvUpEvent;
            if (taskEvent == null)
                return;
            
            // The room type test comes first, so events from other room types return before the
            // furniture is looked up.
            var roomType = _sceneModel.GetRoomData(taskEvent.roomId).RoomConfig().roomtype;
            if ((uint) roomType != Config.taskRequire[1])
                return;
            

            var furnitureData = _sceneModel.GetFurniture(taskEvent.roomId, taskEvent.index);

            // No level test here: any level-up of this furniture type recounts, and GetCount
            // applies the level threshold.
            if (furnitureData.typeId == Config.taskRequire[2])
            {
                _count=GetCount();
                base.UpdateValue(@event);
            }

        }

        /// <summary>
        /// listFurData is walked by entry values. Rooms of another type, closed rooms and null
        /// lists are skipped before iterating.
        /// </summary>
        private int GetCount()
        {
            var count = 0;

            foreach (var keyValuePair in _sceneModel.CurSceneData.regions)
            {
                if (keyValuePair.Value.state == BuildStates.Open)
                    foreach (var keyPair in keyValuePair.Value.rooms)
                    {
                        if ((uint) keyPair.Value.RoomConfig().roomtype == Config.taskRequire[1]&&
                            keyPair.Value.state == BuildStates.Open && keyPair.Value.listFurData != null)
                            foreach (var val in keyPair.Value.listFurData)
                            {
                                var data = val.Value;
                                if (data.typeId == Config.taskRequire[2] &&
                                    data.level >= Config.taskRequire[3])
                                {
                                    count++;
                                }
                            }
                    }
            }

            return count;
        }
    }
}
