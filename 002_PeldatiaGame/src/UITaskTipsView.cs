/*
 * Binds one task-tips object under RootFinish for a view on the Tip layer, with no atlases.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    public class UITaskTipsView : View
    {
        public GameObject go_taskTips;

        public override eCachePriority CachePriority => eCachePriority.GAME;

        public override eVIEW_ID ViewId => eVIEW_ID.TASK_TIPS_VIEW;

        public override eUILayerType LayerType => eUILayerType.Tip;

        public override string[] UGUIAtalsNames => new string[] { };

        public override void OnInited()
        {
            base.OnInited();
            go_taskTips = ViewRoot.FindByPath("RootFinish/Go_TaskTips");
        }

        /// <summary>
        /// Does not call base.OnBeginShow. It only invokes the callback, when one is given, right
        /// away.
        /// </summary>
        protected override void OnBeginShow(System.Action onShowFinish)
        {
            onShowFinish?.Invoke();
        }
    }
}
