/*
 * Counts CureEvents as a saved per-task counter measured against taskRequire[0]. Init restores the
 * counter from the saved string. Each CureEvent adds one and saves through TaskModel, and
 * GetDataStr writes the counter back out.
 */
using DG.Tweening;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.GraphicsBuffer;

namespace Peldatia.Game
{
    /// <summary>
    /// 治疗器治疗完成患者的总次数
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public class Task_44 : TaskBase
    {
        TaskModel _taskModel;



        long _count;
        public override void Init(tTask task, string saveDataStr = null)
        {
            base.Init(task, saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            // A missing, non-numeric or out-of-int-range saved string starts the count at 0.
            if (int.TryParse(saveDataStr, out var result))
            {
                _count = result;
            }
            else
            {
                _count = 0;

            }
            EventEmitter.Register(typeof(CureEvent), UpdateValue);
        }

        public override void OnTaskEnd()
        {
            base.OnTaskEnd();
            EventEmitter.Unregister(typeof(CureEvent), UpdateValue);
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
                // Completion latches, so once _finish is true, further cures are still counted but
                // no longer re-checked here.
                _finish = _count >= (long)Config.taskRequire[0];
                base.Refresh();
            }
        }
        public override void UpdateValue(Event @event)
        {
            if (@event is CureEvent)
            {
                // Every CureEvent adds exactly one, and the data is saved right after so the
                // increment persists.
                _count++;
                _taskModel.SaveTaskData(Config.id);
                base.UpdateValue(@event);
            }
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
