/*
 * Tracks the number of hired staff whose character type matches the character row in
 * taskRequire[1], against the target taskRequire[0]. Init takes the count from StaffModel and
 * subscribes to StaffHireEvent. A hire of a matching type recounts, and OnTaskEnd unsubscribes.
 */
using Peldatia.Game.Tables;
using UnityEngine.Scripting;

namespace Peldatia.Game
{
    [Preserve]
    public class Task_3 : TaskBase
    {
        private TaskModel _taskModel;
        private StaffModel _staffModel;
        private int _count;

        public override void Init( tTask task ,string saveDataStr=null)
        {
            base.Init( task ,saveDataStr);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            _staffModel = GamePlayer.GetModel<StaffModel>();
            _count = GetCount();

            EventEmitter.Register(typeof(StaffHireEvent), UpdateValue);
        }

        public override void OnTaskEnd()
        {
            base.OnTaskEnd();
            EventEmitter.Unregister(typeof(StaffHireEvent), UpdateValue);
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
                _finish =GetCount()>=Config.taskRequire[0];
                base.Refresh();
            }
        }

        public override void UpdateValue(Event @event)
        {
            var taskEvent = @event as StaffHireEvent;
            if (taskEvent == null)
                return;

            // Matching compares the type field of both character rows, so any character id that
            // shares the configured row's type qualifies, not just that id.
            var tCharacter = Table<tCharacterType>.FindItemByID(taskEvent.npcId);
            var tCharacterTaskData = Table<tCharacterType>.FindItemByID(Config.taskRequire[1]);

            if(tCharacter.type!=tCharacterTaskData.type)
                return;
            
            _count=GetCount();
            base.UpdateValue(@event);

        }


        /// <summary>
        /// The count comes from StaffModel by type, so it includes staff of that type hired before
        /// the task started.
        /// </summary>
        private int GetCount()
        {
            var tCharacterData=Table<tCharacterType>.FindItemByID(Config.taskRequire[1]);
            return _staffModel.GetStaffNum(tCharacterData.type);
        }
    
    


    }
}
