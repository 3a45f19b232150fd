/*
 * Scene CG rows: a path and name, flags for ending, effects, UI modules and layers to hide or
 * show, and destroy timing; tSceneCgSc carries them in items.
 */
namespace Peldatia.Game.Tables
{
    [System.Serializable]
    public class tSceneCgSc:ScTable
    {
        public tSceneCg[] items;
    }
    
    [System.Serializable]
    public class tSceneCg : TableItem
    {
        public string cgPath;
        public string cgName;
        public int endByEvent;
        public int endBySendEvent;
        public int composeEffect;
        public float startTime;
        public int[] hideModule;
        public int[] hideUILayer;
        public int[] showUILayer;

        public bool destroyOnFinish;
        public int destroyDelay; //延时删除
    }
}
