/*
 * Tracks which table tasks are active in the current scene and drives their lifecycle. Init must
 * run first, because it fetches SceneModel and the persisted TaskData. InitTaskList then fills
 * three lists (main, sub 1, sub 2) from the scene's unfinished, unlocked tasks, creating each task
 * by reflection and restoring its saved progress. FinishTask records a task, removes it from its
 * list and refills the lists. Tasks that report finished but are not yet recorded are queued in
 * waitingTasks and announced by event until FinishTask runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    public class TaskModel : Model
    {
        /// <summary>
        /// Maps each task type to its list. InitTaskList re-adds the same three list objects, so
        /// callers of GetTaskListByType get the live lists.
        /// </summary>
        private readonly Dictionary<eTaskType, List<TaskBase>> _allTask = new Dictionary<eTaskType, List<TaskBase>>(4);
        private readonly List<TaskBase> _listMainTask = new List<TaskBase>();
        private readonly List<TaskBase> _listSub01Task = new List<TaskBase>();
        private readonly List<TaskBase> _listSub02Task = new List<TaskBase>();


        private bool _isInit;
        private TaskData _taskData;

        /// <summary>
        /// Holds ids whose task reports finished but has not yet gone through FinishTask.
        /// AddWaitingTask keeps it free of duplicates.
        /// </summary>
        public List<uint> waitingTasks = new List<uint>();
        
        private SceneModel _sceneModel;
        private uint _taskLevelId;
        
        public bool maxTaskLevel;

        public TaskModel(GamePlayer player) : base(player)
        {
        }
        
        public override void Init()
        {
            base.Init();
            _sceneModel = player.GetModel(typeof(SceneModel)) as SceneModel;
            _taskData = LocalDataExtension.GetData<TaskData>(this.player.playerID, 0);
            // Every TaskChangeEvent refreshes all active tasks through UpdateTask.
            EventEmitter.Register(typeof(TaskChangeEvent), UpdateTask );
        }

        public void InitTaskList(bool byInit = false)
        {
            // Calls with byInit run only once until ResetTaskList clears _isInit. Calls without
            // byInit always run, which is how FinishTask refills freed slots.
            if (byInit && _isInit)
                return;
            if (byInit && !_isInit)
            {
                _isInit = true;
            }

            // The lists are not cleared here, so existing tasks stay and only free slots are
            // filled, in table order.
            var taskList = Table<tTask>.FinItemsByMatch("belong", _sceneModel.CurSceneData.sceneId).ToList();
            
            foreach (var task in taskList)
            {
                if (IsFinishTask(task.id))
                    continue;
                if (!IsTaskUnlock(task.id))
                    continue;

                switch (task.taskSort)
                {
                    case eTaskType.Main :
                        // Scene 101101 allows three main tasks at once; every other scene allows
                        // one.
                        int mainCount = _sceneModel.CurSceneData.sceneId == 101101 ? 3 : 1;
                        AddTaskToList(_listMainTask, task.id, mainCount);
                        break;
                    case eTaskType.Sub1 :
                        AddTaskToList(_listSub01Task, task.id, 1);
                        break;
                    case eTaskType.Sub2 :
                        AddTaskToList(_listSub02Task, task.id, 1);
                        break;
                }
                // Stops once three tasks are active in total. Example: in scene 101101, if the
                // first three eligible rows are main tasks, they fill the main list and the loop
                // ends before any sub task is considered.
                if (_listMainTask.Count + _listSub01Task.Count + _listSub02Task.Count >= 3)
                    break;
            }

            // Either branch leaves the dictionary holding exactly the three list objects.
            if (_allTask.Count == 0)
            {
                _allTask.Add(eTaskType.Main, _listMainTask);
                _allTask.Add(eTaskType.Sub1, _listSub01Task);
                _allTask.Add(eTaskType.Sub2, _listSub02Task);
            }
            else
            {
                _allTask.Clear();
                _allTask.Add(eTaskType.Main, _listMainTask);
                _allTask.Add(eTaskType.Sub1, _listSub01Task);
                _allTask.Add(eTaskType.Sub2, _listSub02Task);
            }
            
            // Refreshes every active task, including the ones just added.
            UpdateTask(null);

            if (byInit)
            {
                // 再次检查列表中是否有完成的任务
                PreStartFinishView();
            }
        }

        /// <summary>
        /// Returns true only when the list has room, does not already hold the id, and the task
        /// could be created. Any exception from creation or OnTaskStart is logged and becomes
        /// false.
        /// </summary>
        private bool AddTaskToList(List<TaskBase> list, uint taskId, int maxCount)
        {
            try
            {
                if (list.Count >= maxCount)
                    return false; // 如果列表已满，返回false
                if (IsInTaskList(list, taskId))
                    return false; // 如果任务已在列表中，返回false
            
                TaskBase task = CreatTask(taskId);
                if (task != null)
                {
                    list.Add(task);
                    // OnTaskStart runs once per task, right after the task joins a list.
                    task.OnTaskStart();
                    return true; // 成功添加后返回true
                }
            }
            catch (Exception ex)
            {
                ULogger.Error(2, "在添加任务{0}时发生错误: {1}", taskId, ex.Message);
            }
            return false; // 添加失败返回false
        }
        
        public void ResetTaskList()
        {
            _isInit = false;
            _allTask.Clear();
            _listMainTask.Clear();
            _listSub01Task.Clear();
            _listSub02Task.Clear();
            waitingTasks.Clear();
            // Rebuilds from scratch with byInit true, so the once-only guard passes and already
            // finished tasks are queued again through PreStartFinishView.
            InitTaskList(true);
        }

        private TaskBase CreatTask(uint tid)
        {
            tTask tableTask = Table<tTask>.FindItemByID(tid);
            // The class is found by naming convention from the row's taskType. For example,
            // taskType 7 resolves Peldatia.Game.Task_7 in the assembly named game. A missing class
            // is logged and yields null, which AddTaskToList skips.
            var type = Type.GetType($"Peldatia.Game.Task_{(int)tableTask.taskType},game");
            if (type == null)
            {
                ULogger.Error(4, "任务{0}的类型没有实现", tid);
                return null;
            }
            
            TaskBase task = Activator.CreateInstance(type) as TaskBase;
            // saveData stays null when no progress was stored for this id.
            _taskData.taskSaveDataMap.TryGetValue(tid, out string saveData);
            task.Init(tableTask, saveData);
            return task;
        }
        
        /// <summary>
        /// Marks the id finished, increments the counter, drops the stored progress and announces
        /// TaskFinishEvent through the shared event instance.
        /// </summary>
        public void AddFinishTask(uint taskId)
        {
            _taskData.AddFinishTask(taskId);
            _taskData.finishTaskCounter++;
            _taskData.taskSaveDataMap.Remove(taskId);
            
            EventCollection.TaskFinishEvent.taskId = taskId;
            EventEmitter.Emit(EventCollection.TaskFinishEvent);
        }
        
        /// <summary>
        /// Order matters here. The id is recorded as finished before InitTaskList runs, so the
        /// refill skips it, and tasks whose frontTask is this id become unlocked.
        /// </summary>
        public void FinishTask(List<TaskBase> list, uint taskId)
        {
            AddFinishTask(taskId);
            RemoveWaitingTask(taskId);
            
            // Walks backwards and stops at the first match. OnTaskEnd runs before removal, and the
            // removal of the progress string is saved.
            for (int i = list.Count-1;i >= 0; i--)
            {
                if(list[i].Config.id == taskId)
                {
                    list[i].OnTaskEnd();
                    list.RemoveAt(i);
                    _taskData.taskSaveDataMap.Remove(taskId);
                    _taskData.SaveData(false);
                    break;
                }
            }
            
            //完成时处理额外奖励
            var taskExcelConfig = Table<tTask>.FindItemByID(taskId);
            // A positive patientNum in the task row is passed on to
            // PrisonModel.SetNextTimeCallNum.
            if (taskExcelConfig.patientNum > 0)
            {
                GamePlayer.GetModel<PrisonModel>().SetNextTimeCallNum(taskExcelConfig.patientNum);
            }
            
            //刷新刷新列表
            InitTaskList();
            
            EventEmitter.Emit(EventCollection.TaskStatusChangeEvent);
        }

        public bool IsFinishTask(uint taskId)
        {
            return _taskData.GetTaskIsFinish(taskId);
        }

        /// <summary>
        /// A task is unlocked when it has no prerequisite (frontTask 0) or when its prerequisite is
        /// recorded as finished.
        /// </summary>
        public bool IsTaskUnlock(uint taskId)
        {
            tTask tableTask = Table<tTask>.FindItemByID(taskId);
            if (tableTask.frontTask == 0)
                return true;
            if (IsFinishTask(tableTask.frontTask))
                return true;
            return false;
        }

        /// <summary>
        /// Counts active tasks that report finished, refreshing each unfinished one first so the
        /// count reflects current progress. Returns 0 when no lists exist.
        /// </summary>
        public int ContainsFinishTask()
        {
            int num = 0;
            if (_allTask == null || _allTask.Count == 0)
            {
                return 0;
            }
            foreach (var pair in _allTask)
            {
                if (pair.Value == null || pair.Value.Count == 0)
                {
                    continue;
                }
                for (int i = 0; i < pair.Value.Count; i++)
                {
                    if (!pair.Value[i].IsFinish())
                    {
                        pair.Value[i].Refresh();
                    }
                    num+=pair.Value[i].IsFinish()?1:0;
                }
            }

            return num;
        }

        public bool IsInTaskList(List<TaskBase> list, uint taskId)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Config.id == taskId)
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// The event argument is ignored. This method serves as the TaskChangeEvent handler and is
        /// also called directly with null.
        /// </summary>
        public void UpdateTask(Event @event)
        {
            foreach (var taskList in _allTask.Values)
            {
                if (taskList == null || taskList.Count <= 0) continue;
                for (int i = 0; i < taskList.Count; i++)
                {
                    taskList[i].Refresh();
                }
            }
        }
        
        /// <summary>
        /// Emits TaskStatusChangeEvent once per finished active task, reusing one event instance
        /// whose taskId and isCompleted are overwritten before each Emit.
        /// </summary>
        public void CheckFinishTask()
        {
            foreach (var taskList in _allTask.Values)
            {
                for (int i = 0; i < taskList.Count; i++)
                {
                    if (taskList[i].IsFinish())
                    {
                        EventCollection.TaskStatusChangeEvent.taskId = taskList[i].Config.id;
                        EventCollection.TaskStatusChangeEvent.isCompleted = true;
                        EventEmitter.Emit(EventCollection.TaskStatusChangeEvent);
                    }
                }
            }
        }

        /// <summary>
        /// Searches the lists in dictionary order and returns the first match, or null when the id
        /// is not active.
        /// </summary>
        public TaskBase GetTaskById(uint taskId)
        {
            TaskBase task = null;
            foreach (var taskList in _allTask.Values)
            {
                task = taskList.Find(t => t.Config.id == taskId);
                if (task != null)
                    break;
            }
            return task;
        }

        /// <summary>
        /// Stores the task's progress string only when it is non-empty. An empty string leaves any
        /// earlier stored progress in place.
        /// </summary>
        public void SaveTaskData(uint taskId)
        {
            TaskBase task = GetTaskById(taskId);
            if (task != null)
            {
                string saveData = task.GetDataStr();
                if (!string.IsNullOrEmpty(saveData))
                {
                    _taskData.taskSaveDataMap[taskId] = saveData;
                    _taskData.SaveData(false);
                }
            }
        }

        /// <summary>
        /// Returns 0 when no main task is active; otherwise returns the first main task in
        /// insertion order.
        /// </summary>
        public uint GetCurrentMainTaskId()
        {
            if (_listMainTask.Count == 0)
                return 0;
            return _listMainTask[0].Config.id;
        }

        public List<TaskBase> GetTaskListByType(eTaskType type)
        {
            // Returns null for a type that has no list, for example before InitTaskList has run.
            return _allTask.GetValueOrDefault(type);
        }

        public int GetInListTaskCount()
        {
            int count = 0;
            // Casts 0 to 3 to eTaskType and skips None and Count, summing the sizes of the
            // remaining lists.
            for (int i = 0; i < 4; i++)
            {
                eTaskType type = (eTaskType)i;
                switch (type)
                {
                    case eTaskType.None:
                    case eTaskType.Count:
                        continue;
                }
                count += GetTaskListByType(type) == null ? 0 : GetTaskListByType(type).Count;
            }
            return count;
        }

        public List<uint> GetFinishTaskIdInMain()
        {
            List<uint> list = new List<uint>();
            for (int i = 0; i < _listMainTask.Count; i++)
            {
                // Collects main tasks whose own check reports finished but whose id TaskData has
                // not recorded yet.
                if (_listMainTask[i].IsFinish() && !IsFinishTask(_listMainTask[i].Config.id))
                {
                    list.Add(_listMainTask[i].Config.id);
                }
            }
            return list;
        }
        
        /// <summary>
        /// Applies the same filter as GetFinishTaskIdInMain to every type in 0 to 3 except None and
        /// Count.
        /// </summary>
        public List<uint> GetFinishTaskIdInAllType()
        {
            List<uint> list = new List<uint>();
            for (int i = 0; i < 4; i++)
            {
                eTaskType type = (eTaskType)i;
                switch (type)
                {
                    case eTaskType.None:
                    case eTaskType.Count:
                        continue;
                }

                List<TaskBase> subList = GetTaskListByType(type);
                for (int j = 0; j < subList.Count; j++)
                {
                    if (subList[j].IsFinish() && !IsFinishTask(subList[j].Config.id))
                    {
                        list.Add(subList[j].Config.id);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Duplicates are ignored, so TaskAdd2WaitingListEvent fires once per id until FinishTask
        /// removes it.
        /// </summary>
        public void AddWaitingTask(uint taskId)
        {
            if (waitingTasks.Contains(taskId))
                return;
            
            waitingTasks.Add(taskId);
            
            EventCollection.TaskAdd2WaitingListEvent.taskId = taskId;
            EventEmitter.Emit(EventCollection.TaskAdd2WaitingListEvent);
        }
        private void RemoveWaitingTask(uint taskId)
        {
            waitingTasks.Remove(taskId);
        }

        public void CheckAddWaitingTask()
        {
            // ContainsFinishTask also refreshes unfinished tasks, so the id list below is built
            // from up-to-date state.
            if (ContainsFinishTask() > 0)
            {
                List<uint> list = GetFinishTaskIdInAllType();
                for (int i = 0; i < list.Count; i++)
                {
                    AddWaitingTask(list[i]);
                }
            }
        }

        /// <summary>
        /// InitTaskList calls this on the first byInit pass to queue tasks that were already
        /// finished at load.
        /// </summary>
        public void PreStartFinishView()
        {
            // 检查列表中是否有完成的任务
            CheckAddWaitingTask();
        }
    }
}
