/*
 * Binds a task-finish view on the full-screen layer: a reward image and reward text, a
 * description, and an award button with its own label. All fields are resolved under RootFinish
 * after base initialization.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Peldatia.Game
{
    public class UITaskFinishView : View
    {
        public Image img_reward;
        public EventAdaptor btn_award;
        public TextMeshProUGUI tx_btn;
        public TextMeshProUGUI tx_desc;
        public TextMeshProUGUI tx_reward;

        public override eCachePriority CachePriority => eCachePriority.GAME;

        public override eVIEW_ID ViewId => eVIEW_ID.TASK_FINISH_VIEW;

        public override eUILayerType LayerType => eUILayerType.FullScreen;

        /// <summary>
        /// Lists no atlases.
        /// </summary>
        public override string[] UGUIAtalsNames => new string[] {};

        public override void OnInited()
        {
            base.OnInited();
            img_reward = ViewRoot.FindByType<Image>("RootFinish/Img_Reward");
			btn_award = ViewRoot.FindByType<EventAdaptor>("RootFinish/Btn_Award");
			// The button label is a child of Btn_Award.
			tx_btn = ViewRoot.FindByType<TextMeshProUGUI>("RootFinish/Btn_Award/Tx_btn");
			tx_desc = ViewRoot.FindByType<TextMeshProUGUI>("RootFinish/Tx_desc");
			tx_reward = ViewRoot.FindByType<TextMeshProUGUI>("RootFinish/Tx_Reward");
        }
    }
}
