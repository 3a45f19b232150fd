/*
 * Reports total riot time for one task by reading PrisonModel.GetRiotTime instead of keeping its
 * own counter, so Init does not parse the saved string. The cached _count is re-read only when a
 * RiotTypeChangeEvent reports a riot that ended in success or failure. Progress and completion
 * compare that value with taskRequire[0].
 */
using DG.Tweening;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.GraphicsBuffer;

namespace Peldatia.Game
{
    /// <summary>
    /// 囚室发生骚乱总时间
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public class Task_37 : TaskBase
    {
        TaskModel _taskModel;
        PrisonModel _prisonModel;
        long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            _prisonModel = GamePlayer.GetModel<PrisonModel>();

            // Seeds the cache from the model so progress is shown correctly before any riot event
            // arrives.
            _count = GetCount();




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
                // Completion latches: after _finish becomes true, this check and the base refresh
                // are skipped.
                _finish = _count >= (long)Config.taskRequire[0];
                base.Refresh();
            }
        }
        public override void UpdateValue(Event @event)
        {
            if (@event is not RiotTypeChangeEvent)
                return;
            RiotState riotState = ((RiotTypeChangeEvent)@event).riotState;
            // Other riot states are ignored, so the time is re-read only when a riot ends.
            if (riotState != RiotState.RiotSuccess && riotState != RiotState.RiotFail)
                return;
            _count = GetCount();
            base.UpdateValue(@event);
        }


        public long GetCount()
        {
            return _prisonModel.GetRiotTime();

        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
