/*
 * Tracks the figure from ReputationModel.ReputationGetTimes against a target in taskRequire[0].
 * The cached _count is seeded in Init and refreshed when a FurnitureShowReputationEvent arrives
 * with isShow false. Events with isShow true are skipped. The value lives in the model, so Init
 * does not parse the saved string.
 */
using DG.Tweening;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.GraphicsBuffer;

namespace Peldatia.Game
{
    /// <summary>
    /// 展示期间盛名逐渐下降的次数
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public class Task_41 : TaskBase
    {
        TaskModel _taskModel;
        ReputationModel _reputationModel;
        long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            _reputationModel = GamePlayer.GetModel<ReputationModel>();

            _count = GetCount();
            EventEmitter.Register(typeof(FurnitureShowReputationEvent), UpdateValue);
        }

        public override void OnTaskEnd()
        {
            base.OnTaskEnd();
            EventEmitter.Unregister(typeof(FurnitureShowReputationEvent), UpdateValue);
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
            if (!_finish)
            {
                // Completion is judged on the cached value, and a later lower figure from the
                // model does not clear _finish.
                _finish = _count >= (long)Config.taskRequire[0];
                base.Refresh();
            }
        }
        public override void UpdateValue(Event @event)
        {
            if (@event is not FurnitureShowReputationEvent)
                return;
            FurnitureShowReputationEvent eventBean = (FurnitureShowReputationEvent)@event;
            // Only the isShow == false form of the event triggers a re-read.
            if (eventBean.isShow)
                return;
            _count = GetCount();
            base.UpdateValue(@event);
        }


        public long GetCount()
        {
            return _reputationModel.ReputationGetTimes();
        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
