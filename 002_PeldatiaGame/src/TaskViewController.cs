/*
 * Runs the task panel. On startup it fetches TaskModel and SceneModel, subscribes to task finish
 * and status change events, and creates UITaskView once, building three TaskItem rows from the
 * view's mainTask container. Each refresh either lists up to three main tasks, in one particular
 * scene, or shows the first task of each of task types 1 to 3, one per row. A row's button either
 * settles a finished task's reward or jumps to the task's target and closes the panel. Task events
 * re-run the refresh while the panel is open; exiting unregisters them and hides the view, which
 * is kept for the next startup.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;
using System.Collections.Generic;
using UnityEngine;

namespace Peldatia.Game
{
    /// <summary>
    /// Holds the widgets of one task row, looked up once by child path under its root so that later
    /// refreshes only set text, sprites and handlers.
    /// </summary>
    public class TaskItem
    {
        public GameObject root;
        public Peldatia.FirmWare.EventAdaptor taskBtn;

        public DOTweenSequence btnTween;
        public UnityEngine.UI.Image btnBg;
        public TMPro.TextMeshProUGUI btnTitle;
        public TMPro.TextMeshProUGUI taskDesc;

        public TMPro.TextMeshProUGUI taskProcess;

        public UnityEngine.UI.Image rewardIcon;
        public TMPro.TextMeshProUGUI rewardNum;


        public GameObject finish;

        public TaskItem(GameObject root)
        {
            this.root = root;
            taskBtn = root.FindByType<Peldatia.FirmWare.EventAdaptor>("btn");
            // The tween and the background image sit on the same object as the button.
            btnTween = taskBtn.GetComponent<DOTweenSequence>();
            btnBg = taskBtn.GetComponent<UnityEngine.UI.Image>();
            btnTitle = root.FindByType<TMPro.TextMeshProUGUI>("btn/text");

            taskDesc = root.FindByType<TMPro.TextMeshProUGUI>("desc");

            taskProcess = root.FindByType<TMPro.TextMeshProUGUI>("value");
            rewardIcon = root.FindByType<UnityEngine.UI.Image>("rewardIcon");
            rewardNum = root.FindByType<TMPro.TextMeshProUGUI>("rewardNum");

            finish = root.FindByPath("Finish");

        }


    }

    public class TaskViewController : Controller
    {
        /// <summary>
        /// Filled once by InitMainTaskView with exactly three rows; 4 is only the initial capacity.
        /// </summary>
        private List<TaskItem> _taskItems = new List<TaskItem>(4);
        private UITaskView _uiTaskView;
        private TaskModel _taskModel;
        private SceneModel _sceneModel;

        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
        }

        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            _taskModel = GamePlayer.GetModel<TaskModel>();
            _sceneModel = GamePlayer.GetModel<SceneModel>();
            // Events are registered on every startup and removed in OnExited, so each subscription
            // lasts for one session.
            RegisterEvent();
            ShowTaskView();
        }

        private void RegisterEvent()
        {
            EventEmitter.Register(typeof(TaskFinishEvent), NotifyUpdateMainTaskView);
            EventEmitter.Register(typeof(TaskStatusChangeEvent), NotifyUpdateMainTaskView);
        }

        private void UnregisterEvent()
        {
            EventEmitter.Unregister(typeof(TaskFinishEvent), NotifyUpdateMainTaskView);
            EventEmitter.Unregister(typeof(TaskStatusChangeEvent), NotifyUpdateMainTaskView);
        }

        private void ShowTaskView()
        {
            // A view cached from an earlier session is reused, so InitTaskView and its row
            // building run only once per controller instance.
            if (_uiTaskView != null)
            {
                OpenTaskView();
                return;
            }
            
            UIManager.CreateView(eVIEW_ID.TASK_VIEW, view => {
                _uiTaskView = view as UITaskView;
                InitTaskView();
                OpenTaskView();
            });
        }

        private void InitTaskView()
        {
            // The close button plays a sound and leaves the system the same way a jump does in
            // ClickTaskBtn.
            _uiTaskView.btn_close.onPointerClick += (_, _) => {
                AudioT.PlayGeneralAudio(4U, AudioChannel.SceneEffect);
                ControllerManager.ExitSystem(SystemEntry.TaskViewController);
            };
            InitMainTaskView();
        }

        private void OpenTaskView()
        {
           SelectPanel();
           UIManager.ShowView(_uiTaskView.Uuid);
        }

        private void SelectPanel()
        {
            // With no tasks left in the list, the finished background replaces the task list and
            // the rows are not refreshed.
            if(_taskModel.GetInListTaskCount() == 0)
            {
                _uiTaskView.go_taskBg.SetActivate(false);
                _uiTaskView.go_finishBg.SetActivate(true);
                return;
            }
            _uiTaskView.go_taskBg.SetActivate(true);
            _uiTaskView.go_finishBg.SetActivate(false);

            UpdateTaskView();
        }

        private void InitMainTaskView()
        {
            // Always produces three rows. Existing children 0 to 2 are reused and renamed, and
            // missing ones are cloned from child 0, so the container needs at least one child as a
            // template. For example, with a single child, rows 1 and 2 become clones named
            // taskItem1 and taskItem2.
            for (int i = 0; i < 3; i++)
            {
                if(i+1 > _uiTaskView.tran_mainTask.childCount)
                {
                    var clone = _uiTaskView.tran_mainTask.GetChild(0).gameObject.Clone();
                    clone.name = $"taskItem{i}";
                    TaskItem taskItem = new TaskItem(clone);
                    _taskItems.Add(taskItem);
                }
                else
                {
                    var child = _uiTaskView.tran_mainTask.GetChild(i).gameObject;
                    child.name = $"taskItem{i}";
                    TaskItem childComponent = new TaskItem(child);
                    _taskItems.Add(childComponent);
                }
            }
            UpdateTaskView();
        }

        private void UpdateTaskView()
        {
            // Scene 101101 lists main tasks row by row; every other scene shows one task per type.
            if(_sceneModel.CurSceneData.sceneId == 101101)
            {
                UpdateMainTaskView();
                return;
            }
            UpdateAllTaskView();
        }

        private void UpdateMainTaskView()
        {
            var taskList = _taskModel.GetTaskListByType(eTaskType.Main);
            // The overall finished marker shows only when there are no main tasks.
            _uiTaskView.go_finish.SetActivate(!(taskList != null && taskList.Count >0));
            for (var i = 0; i < _taskItems.Count; i++)
            {
                // A copy of i is captured by the click handler, because a for loop shares one i
                // across all iterations and the handler would otherwise read its final value.
                var index = i;
                TaskItem subIdx = _taskItems[index];
                subIdx.finish.SetActivate(false);
                
                // Rows past the end of the list are hidden; for example, with two main tasks, row
                // 2 is turned off.
                if (taskList == null || i > taskList.Count - 1)
                {
                    subIdx.root.SetActive(false); continue;
                }
                var task = taskList[index];
                // The reward currency's item row decides the reward icon and whether the amount is
                // shown as a plain display string or formatted as cash.
                var iTem = Table<tItem>.FindItemByID(task.Config.currencyType);

                subIdx.root.SetActive(true);
                subIdx.taskDesc.text = TaskInfo.FormatTaskName(task);
       
                subIdx.taskProcess.text = task.GetProcess()??"";
                if (iTem.id == BagController.GetDiamondSourceId())
                {
                    subIdx.rewardNum.text = task.Config.reward.ToDisplayString();
                }
                else
                {
                    subIdx.rewardNum.text = tAttribute.AttributeValueConverToString(Attributes.AddCash, task.Config.reward);
                }
                
                subIdx.rewardIcon.sprite= AtlasMgr.GetSprite(_uiTaskView.ViewName, iTem.icon);
                var btn = subIdx.taskBtn;
                var btnTween = subIdx.btnTween;
                // Clearing first keeps a single click handler per row, since this method runs
                // again on every task event.
                btn.ClearEvent();
                btn.onPointerClick += (_, _) =>
                {
                    btnTween?.DOKill();
                    btnTween?.Play();
                    // The list passed on is the one captured at this refresh; ClickTaskBtn hands
                    // it to FinishTask.
                    ClickTaskBtn(taskList, taskList[index].Config.id);
                };

                // A finished task gets an enabled green button with text 6014. An unfinished task
                // whose config has ifIndex 1 gets an enabled blue button with text 6012. Any other
                // unfinished task gets a disabled gray button with text 6014.
                if(task.IsFinish())
                {
                    btn.enabled = true;
                    subIdx.btnTitle.text= LanguageUtility.ToWords(6014);
                    subIdx.btnBg.sprite = AtlasMgr.GetSprite(_uiTaskView.ViewName, "ui_common_btn_green01");
                }
                else if(task.Config.ifIndex == 1)
                {
                    btn.enabled = true;
                    subIdx.btnTitle.text= LanguageUtility.ToWords(6012);
                    subIdx.btnBg.sprite= AtlasMgr.GetSprite(_uiTaskView.ViewName, "ui_common_btn_bule01");
                }
                else
                {
                    btn.enabled = false;
                    subIdx.btnTitle.text = LanguageUtility.ToWords(6014);
                    subIdx.btnBg.sprite = AtlasMgr.GetSprite(_uiTaskView.ViewName, "ui_common_btn_gray01");
                }
            }
        }


        private void UpdateAllTaskView()
        {
            // Here the overall finished marker follows the total count from GetInListTaskCount,
            // not the per-type lists.
            _uiTaskView.go_finish.SetActivate(_taskModel.GetInListTaskCount() <= 0);
            for (var i = 0; i < _taskItems.Count; i++)
            {
                var index = i;
                TaskItem subIdx = _taskItems[index];
                // Row index maps to task type index+1, so row 0 shows type 1 and row 2 shows type
                // 3; only the first task of each type appears.
                var taskList = _taskModel.GetTaskListByType((eTaskType)index+1);

                // A type with no tasks left shows its finished marker. The row stays active and
                // keeps its old text, but its button is cleared and disabled.
                if (taskList == null || taskList.Count <= 0)
                {
                    subIdx.finish.SetActivate(true);
                    subIdx.taskBtn.ClearEvent();
                    subIdx.taskBtn.enabled = false;
                    continue;
                }
                subIdx.finish.SetActivate(false);
                var task = taskList[0];
                var iTem = Table<tItem>.FindItemByID(task.Config.currencyType);

                // Reactivates a row that the main-task layout may have hidden in an earlier
                // refresh.
                subIdx.root.SetActive(true);
                subIdx.taskDesc.text = TaskInfo.FormatTaskName(task);

                subIdx.taskProcess.text = task.GetProcess()??"";

                if (iTem.id == BagController.GetDiamondSourceId())
                {
                    subIdx.rewardNum.text = task.Config.reward.ToDisplayString();
                }
                else
                {
                    subIdx.rewardNum.text = tAttribute.AttributeValueConverToString(Attributes.AddCash, task.Config.reward);
                }
                
                subIdx.rewardIcon.sprite= AtlasMgr.GetSprite(_uiTaskView.ViewName, iTem.icon);

                var btn = subIdx.taskBtn;
                var btnTween = subIdx.btnTween;
                btn.ClearEvent();
                btn.onPointerClick += (_, _) =>
                {
                    btnTween?.DOKill();
                    btnTween?.Play();
                    ClickTaskBtn(taskList, taskList[0].Config.id);
                };

                if(task.IsFinish())
                {
                    btn.enabled = true;
                    subIdx.btnTitle.text= LanguageUtility.ToWords(6014);
                    subIdx.btnBg.sprite = AtlasMgr.GetSprite(_uiTaskView.ViewName, "ui_common_btn_green01");
                }
                else if(task.Config.ifIndex == 1)
                {
                    btn.enabled = true;
                    subIdx.btnTitle.text= LanguageUtility.ToWords(6012);
                    subIdx.btnBg.sprite= AtlasMgr.GetSprite(_uiTaskView.ViewName, "ui_common_btn_bule01");
                }
                else
                {
                    btn.enabled = false;
                    subIdx.btnTitle.text = LanguageUtility.ToWords(6014);
                    subIdx.btnBg.sprite = AtlasMgr.GetSprite(_uiTaskView.ViewName, "ui_common_btn_gray01");
                }
            }
        }

        /// <summary>
        /// Both task events refresh the rows in place; SelectPanel is not rerun, so the panel
        /// chosen on opening stays.
        /// </summary>
        private void NotifyUpdateMainTaskView(Event @event)
        {
            UpdateTaskView();
        }

        private void ClickTaskBtn(List<TaskBase> tasks, uint taskId)
        {
            // The task is looked up again by id, so the click acts on the model's current state
            // rather than on the task shown at refresh time.
            var task = _taskModel.GetTaskById(taskId);
            var taskConfig = Table<tTask>.FindItemByID(taskId);
      
            // A finished task is settled: FinishTask updates the model using the captured list,
            // the configured reward is added to the bag with a fly-icon effect from the mouse
            // position, and the panel stays open.
            if (task.IsFinish())
            {
                AudioT.PlayGeneralAudio(5U, AudioChannel.SceneEffect);
                _taskModel.FinishTask(tasks, taskId);
                BagController.AddItem(ItemChangeWay.Task,taskConfig.currencyType,taskConfig.reward,EShowType.FlyIcon, Input.mousePosition);
                // The JSON uses doubled braces for literal ones; for example, id 5, cash 100 and
                // online time 60 give {"ID":5,"money":100,"onlineTimes":60}.
                GameAnalytics.NewBusinessEvent("task_reward",$"{{\"ID\":{task.Config.id},\"money\":{BagController.GetCashNum()},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");
                return;
            }
            // An unfinished task jumps to its target through TaskInfo.DoJump, and then the panel
            // is closed.
            AudioT.PlayGeneralAudio(4U, AudioChannel.SceneEffect);
            TaskInfo.DoJump(task);
            ControllerManager.ExitSystem(SystemEntry.TaskViewController);
        }
        

        public override void OnExited()
        {
            base.OnExited();
            // Pairs with RegisterEvent in OnStartup; the view itself stays cached for reuse.
            UnregisterEvent();
            if (_uiTaskView != null && _uiTaskView.IsShowed)
            {
                UIManager.HideView(_uiTaskView.Uuid);
            }
        }
    }
}
