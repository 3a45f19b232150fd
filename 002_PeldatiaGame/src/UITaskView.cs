/*
 * Binds a full-screen task view. A background group holds a main-task container with a task item
 * and a finish marker, and a separate finish background sits at the root. Fields are resolved by
 * path under ViewRoot after base initialization, and the view lists no atlases.
 */
using UnityEngine;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    public class UITaskView : View
    {
        public EventAdaptor btn_close;
        public GameObject go_taskBg;
        public GameObject go_mainTask;
        public Transform tran_mainTask;
        public GameObject go_taskItem;
        public GameObject go_finish;
        public GameObject go_finishBg;

        public override eCachePriority CachePriority => eCachePriority.GAME;

        public override eVIEW_ID ViewId => eVIEW_ID.TASK_VIEW;

        public override eUILayerType LayerType => eUILayerType.FullScreen;

        public override string[] UGUIAtalsNames => new string[] {};

        public override void OnInited()
        {
            base.OnInited();

            btn_close = ViewRoot.FindByType<EventAdaptor>("Btn_Close");
			go_taskBg = ViewRoot.FindByPath("Go_TaskBg");
			go_mainTask = ViewRoot.FindByPath("Go_TaskBg/Go_MainTask");
			tran_mainTask = ViewRoot.FindByType<Transform>("Go_TaskBg/Go_MainTask/Tran_MainTask");
			// Go_TaskItem is a child of Tran_MainTask, while Go_Finish is its sibling under
			// Go_MainTask.
			go_taskItem = ViewRoot.FindByPath("Go_TaskBg/Go_MainTask/Tran_MainTask/Go_TaskItem");
			go_finish = ViewRoot.FindByPath("Go_TaskBg/Go_MainTask/Go_Finish");
			// Go_FinishBg is at the view root, outside Go_TaskBg, so hiding the task background
			// does not hide it.
			go_finishBg = ViewRoot.FindByPath("Go_FinishBg");
        }
    }
}
