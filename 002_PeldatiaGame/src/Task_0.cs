/*
 * Counts furniture of type taskRequire[1] at level taskRequire[2] or higher in open rooms of open
 * regions, against the target taskRequire[0]. Init counts once and subscribes to FurLvUpEvent.
 * Each matching level-up recounts the whole scene, and OnTaskEnd unsubscribes.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    [Preserve]
    public class Task_0 : TaskBase
    {
        private TaskModel _taskModel;
        private SceneModel _sceneModel;
        private int _count;

        /// <summary>
        /// The models are fetched before GetCount, which reads _sceneModel.
        /// </summary>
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
        /// For example, 3 of 5 gives 0.6; a target of 0 gives infinity, or NaN when the count is
        /// also 0.
        /// </summary>
        public override float GetProcessValue()
        {
            return _count / (float)Config.taskRequire[0];
        }

        /// <summary>
        /// Recounts the scene instead of trusting _count, and does nothing once _finish is true.
        /// </summary>
        public override void Refresh()
        {
            if (!_finish)
            {
                _finish = GetCount() >= Config.taskRequire[0];
                base.Refresh();
            }
        }

        public override void UpdateValue(Event @event)
        {
            var taskEvent = @event as FurLvUpEvent;
            if (taskEvent == null)
                return;

            // Only an event whose furniture matches both type and level triggers a recount; other
            // events leave _count alone and emit nothing.
            var furniture = _sceneModel.GetFurniture(taskEvent.roomId, taskEvent.index);

            if (furniture.typeId == Config.taskRequire[1] && furniture.level >= Config.taskRequire[2])
            {
                _count = GetCount();
                base.UpdateValue(@event);
            }
        }

        /// <summary>
        /// Closed regions, closed rooms and rooms with a null listFurData add nothing.
        /// </summary>
        private int GetCount()
        {
            var count = 0;

            foreach (var keyValuePair in _sceneModel.CurSceneData.regions)
            {
                if (keyValuePair.Value.state == BuildStates.Open)
                    foreach (var keyPair in keyValuePair.Value.rooms)
                    {
                        if (keyPair.Value.state == BuildStates.Open && keyPair.Value.listFurData != null)
                            for (int i = 0; i < keyPair.Value.listFurData.Count; i++)
                            {
                                var furniture = keyPair.Value.listFurData[i];
                                if (furniture.typeId == Config.taskRequire[1] &&
                                    furniture.level >= Config.taskRequire[2])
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
