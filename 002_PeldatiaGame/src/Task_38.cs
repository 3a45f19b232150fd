/*
 * Counts how many riots have ended, whether in success or failure, as a saved per-task counter.
 * Init restores the count from the saved string. Each qualifying RiotTypeChangeEvent increments it
 * and saves through TaskModel, and GetDataStr writes it back out. Progress and completion compare
 * the count with taskRequire[0]. The handler is registered in Init and removed in OnTaskEnd.
 */
using DG.Tweening;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.GraphicsBuffer;

namespace Peldatia.Game
{
    /// <summary>
    /// 囚室发生骚乱次数
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public class Task_38 : TaskBase
    {
        TaskModel _taskModel;



        long _count;//发生骚乱的次数
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            // A missing, non-numeric or out-of-int-range saved string resets the count to 0.
            if (int.TryParse(saveDataStr, out var result))
            {
                _count = result;
            }
            else
            {
                _count = 0;

            }
            EventEmitter.Register(typeof(RiotTypeChangeEvent), UpdateValue);
        }

        public override void OnTaskEnd()
        {
            base.OnTaskEnd();
            EventEmitter.Unregister(typeof(RiotTypeChangeEvent), UpdateValue);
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
                _finish = _count >= (long)Config.taskRequire[0];
                base.Refresh();
            }
        }
        public override void UpdateValue(Event @event)
        {
            if (@event is not RiotTypeChangeEvent)
                return;
            RiotState riotState = ((RiotTypeChangeEvent)@event).riotState;
            // Only a change to RiotSuccess or RiotFail counts, and any other state change leaves
            // the count alone.
            if (riotState != RiotState.RiotSuccess && riotState != RiotState.RiotFail)
                return;
            // The count is increased before saving so the saved string includes this riot.
            _count++;
            _taskModel.SaveTaskData(Config.id);
            base.UpdateValue(@event);
        }


        public long GetCount()
        {
            return _count;

        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
