/*
 * Tracks how many furniture upgrades one room has had, using SceneModel.GetRoomFurUpgradeTimes
 * with taskRequire[1] as the room id. The cached _count is seeded in Init and re-read on each
 * FurLvUpEvent for that room. Progress and completion compare it with taskRequire[0]. The value
 * comes from the model, so the saved string is not parsed.
 */
using DG.Tweening;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.GraphicsBuffer;

namespace Peldatia.Game
{
    /// <summary>
    /// 参数1为房间Id，参数2为允许升级的次数,参数3为升级等级
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public class Task_39 : TaskBase
    {
        TaskModel _taskModel;
        SceneModel _sceneModel;



        long _count;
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
            // For example, three recorded upgrades against a requirement of 5 show as "3/5" and a
            // bar value of 0.6.
            return $"{_count}/{Config.taskRequire[0]}";
        }
        public override float GetProcessValue()
        {
            return _count / (float)Config.taskRequire[0];
        }

        public override void Refresh()
        {
            if (!_finish)
            {
                _finish = _count >= (long)Config.taskRequire[0];
                base.Refresh();
            }
        }
        public override void UpdateValue(Event @event)
        {
            if (@event is not FurLvUpEvent)
                return;

            // Upgrades in other rooms are ignored, because the event's roomId must equal
            // taskRequire[1].
            if(((FurLvUpEvent)@event).roomId != Config.taskRequire[1])
                return;
            _count = GetCount();
            base.UpdateValue(@event);
        }


        public long GetCount()
        {
           return _sceneModel.GetRoomFurUpgradeTimes(Config.taskRequire[1]);

        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
