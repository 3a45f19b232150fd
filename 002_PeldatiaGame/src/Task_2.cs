/*
 * Tracks how many open rooms of room type taskRequire[1] exist, against the target taskRequire[0].
 * Init counts them across all regions and subscribes to RoomStateChangeEvent. Each event for an
 * open room of that type adds one to _count, Refresh recounts the scene to decide completion, and
 * OnTaskEnd unsubscribes.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    [Preserve]
    public class Task_2 : TaskBase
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

            EventEmitter.Register(typeof(RoomStateChangeEvent), UpdateValue);
        }


        public override void OnTaskEnd()
        {
            base.OnTaskEnd();
            EventEmitter.Unregister(typeof(RoomStateChangeEvent), UpdateValue);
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
            return _count/(float)Config.taskRequire[0];
        }

        public override void Refresh()
        {
            if (!_finish)
            {
                // Completion depends on GetCount alone, not on the event-driven _count.
                _finish = GetCount()>=Config.taskRequire[0];
                base.Refresh();
            }
        }

        public override void UpdateValue(Event @event)
        {
            var taskEvent = @event as RoomStateChangeEvent;
            if (taskEvent == null)
                return;

            var roomData=_sceneModel.GetRoomData(taskEvent.roomId);
            // Events for rooms that are not in the Open state are ignored, as are rooms of another
            // type below.
            if(roomData.state!=BuildStates.Open)
                return;

            if ((uint) roomData.RoomConfig().roomtype!=Config.taskRequire[1])
                return;

            // _count grows by one per qualifying event instead of being recounted, so GetProcess
            // reflects events received since Init.
            _count++;
            base.UpdateValue(@event);
        }

        /// <summary>
        /// Unlike the furniture tasks, region state is not checked, so an open room counts even
        /// inside a region that is not open.
        /// </summary>
        private int GetCount()
        {
            var count = 0;
            foreach (var keyValuePair in _sceneModel.CurSceneData.regions)
            {
                foreach (var keyPair in keyValuePair.Value.rooms)
                {
                    if ((uint) keyPair.Value.RoomConfig().roomtype == Config.taskRequire[1]&&keyPair.Value.state==BuildStates.Open)
                        count++;
                }
            }

            return count;
        }

    }
}
