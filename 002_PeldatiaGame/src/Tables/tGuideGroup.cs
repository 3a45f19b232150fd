/*
 * Holds guide group rows: tGuideGroupSc carries the loaded rows in its items array, and each
 * tGuideGroup is one row of plain serialized fields. The class has no methods, so all behaviour
 * driven by these fields is decided by the code that reads them.
 */
namespace Peldatia.Game.Tables
{
    [System.Serializable]
    public class tGuideGroupSc:ScTable
    {
        /// <summary>
        /// Deserialized rows; this container adds nothing to ScTable except this array.
        /// </summary>
        public tGuideGroup[] items;
    }
    
    [System.Serializable]
    public class tGuideGroup : TableItem
    {
        public GuideEvent keepEvent;        //进入新手引导条件
        public uint viewId;                 //缓冲展示部分
        public uint guideViewId;            //需要引导的界面formId
        public string keepUINode;           //需要引导的UI元素相对路径
        public uint roomId;                 //维持引导时的房间ID
        public SceneEventType sceneEventType; //场景事件类型
        public float delay;                 //触发条件成立后延迟执行
        public bool allowSkip;              //是否允许跳过
        public int formLevel;               //界面的UILayer
        public uint formBuilding;           //需要引导的房间
        public int companyId;               //跳转的阵营
        public int[] hideModule;            //引导界面需要关闭的模块
        public int[] hideModuleOnComplete;  //引导完成界面需要关闭的模块

        public bool alone; //是否单例

        public bool delayShow; //延迟展示

        public long[] itemLimit; //限定的道具数量 tItem 
        public uint[] completedIdOnStart;
        public uint[] completedIdOnFinish;

        public uint nextId;
        public uint reGuideIdOnBreak;
        public int breakRestartType;
        
        public uint[] guides;

        public bool lockOnFinish;
    }
}
