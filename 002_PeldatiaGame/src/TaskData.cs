/*
 * Holds the player's persisted task progress as a protobuf contract: the ids of finished tasks,
 * one progress string per task id, and a finished-task counter. AddFinishTask writes to storage at
 * once. The counter methods only change memory and depend on a later SaveData.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Peldatia.Game
{
    [ProtoContract]
    public class TaskData : DataTableBase
    {
        [ProtoMember(1)]
        public HashSet<uint> finishTask = new HashSet<uint>();
        
        [ProtoMember(2)]
        public Dictionary<uint, string> taskSaveDataMap = new Dictionary<uint, string>();
            
        [ProtoMember(3)]
        public int finishTaskCounter;
        
        public override void Creat()
        {
            base.Creat();
        }

        public void AddFinishTask(uint taskId)
        {
            finishTask.Add(taskId);
            SaveData(false);
        }

        public bool GetTaskIsFinish(uint taskId)
        {
            return finishTask.Contains(taskId);
        }

        public void AddFinishTaskCounter(int num)
        {
            finishTaskCounter += num;
        }
        
        public void ResetFinishTaskCounter()
        {
            finishTaskCounter = 0;
        }
    }
}
