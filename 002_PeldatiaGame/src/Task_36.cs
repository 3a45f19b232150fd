/*
 * Keeps a running total of offline time for one task. Each TakeOfflineEvent adds its offlineTime
 * to the counter, which is saved through TaskModel and restored from the saved string in Init.
 * Progress text, the progress bar and completion all use GetCount, which is the counter passed
 * through TotalMinutes, measured against taskRequire[0]. The saved string holds the raw counter.
 * Init registers the handler and OnTaskEnd removes it, so the two calls must pair up.
 */
using DG.Tweening;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.GraphicsBuffer;

namespace Peldatia.Game
{
    /// <summary>
    /// 离线总时长
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public class Task_36 : TaskBase
    {
        TaskModel _taskModel;



        //离线时间
        long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();

            // A null, non-numeric or out-of-int-range saved string starts the total at 0.
            if (int.TryParse(saveDataStr, out var result))
            {
                _count = result;
            }
            else
            {
                _count = 0;

            }
            EventEmitter.Register(typeof(TakeOfflineEvent), UpdateValue);
        }

        public override void OnTaskEnd()
        {
            base.OnTaskEnd();
            EventEmitter.Unregister(typeof(TakeOfflineEvent), UpdateValue);
        }

        public override bool IsFinish()
        {
            return _finish;
        }
        public override string GetProcess()
        {
            return $"{GetCount()}/{Config.taskRequire[0]}";
        }
        public override float GetProcessValue()
        {
            return GetCount() / (float)Config.taskRequire[0];
        }

        public override void Refresh()
        {
            if (!_finish)
            {
                // Once _finish is true this branch is skipped, so completion latches and the base
                // refresh no longer runs.
                _finish = GetCount() >= (long)Config.taskRequire[0];
                base.Refresh();
            }
        }
        public override void UpdateValue(Event @event)
        {
            if (@event is not TakeOfflineEvent)
                return;
            // Adds to the total rather than replacing it, then asks TaskModel to save this task's
            // data right away so the new total persists.
            _count += ((TakeOfflineEvent)@event).offlineTime;
            _taskModel.SaveTaskData(Config.id);
            base.UpdateValue(@event);
        }


        public long GetCount()
        {
            return _count.TotalMinutes();
        }

        public override string GetDataStr()
        {
            return _count.ToString();
        }
    }
}
