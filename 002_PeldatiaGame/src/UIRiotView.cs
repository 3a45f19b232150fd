/*
 * Binds the riot screen's controls by hierarchy path under ViewRoot for a full-screen view with an
 * empty UGUIAtalsNames array. The controls form three sibling branches. Go_InRiot holds two
 * sliders, their texts, a VS text, a skill transform and a view button. Go_Success holds a success
 * count, and Go_Fail holds a fail count.
 */
using Peldatia.Framework;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using Peldatia.FirmWare;

namespace Peldatia.Game
{
    public class UIRiotView : View
    {
        public  EventAdaptor btn_close;
        public GameObject go_inRiot;
        public Transform tran_skill;
        public Slider slider_left;
        public Slider slider_right;
        public TextMeshProUGUI tx_left;
        public TextMeshProUGUI tx_right;
        public TextMeshProUGUI tx_vS;
        public EventAdaptor btn_view;
        public GameObject go_success;
        public TextMeshProUGUI tx_successNum;
        public GameObject go_fail;
        public TextMeshProUGUI tx_failNum;
        public override eCachePriority CachePriority => eCachePriority.GAME;
        public override eVIEW_ID ViewId => eVIEW_ID.RIOT_VIEW;
        public override eUILayerType LayerType => eUILayerType.FullScreen;
        /// <summary>
        /// Creates a new empty array each time it is read.
        /// </summary>
        public override string[] UGUIAtalsNames => new string[0];

        public override void OnInited()
        {
            base.OnInited();
            // Btn_Close lies outside all three branches, directly under the view root.
            btn_close = ViewRoot.FindByType<EventAdaptor>("Btn_Close");
            go_inRiot = ViewRoot.FindByPath("Go_InRiot");
            tran_skill = ViewRoot.FindByType<Transform>("Go_InRiot/Tran_Skill");
            slider_left = ViewRoot.FindByType<Slider>("Go_InRiot/Slider_Left");
            slider_right = ViewRoot.FindByType<Slider>("Go_InRiot/Slider_Right");
            tx_left = ViewRoot.FindByType<TextMeshProUGUI>("Go_InRiot/Tx_Left");
            tx_right = ViewRoot.FindByType<TextMeshProUGUI>("Go_InRiot/Tx_Right");
            tx_vS = ViewRoot.FindByType<TextMeshProUGUI>("Go_InRiot/Tx_VS");
            btn_view = ViewRoot.FindByType<EventAdaptor>("Go_InRiot/Btn_View");
            go_success = ViewRoot.FindByPath("Go_Success");
            // Both count texts sit under an unbound intermediate object named Image, which is part
            // of each lookup path.
            tx_successNum = ViewRoot.FindByType<TextMeshProUGUI>("Go_Success/Image/Tx_SuccessNum");
            go_fail = ViewRoot.FindByPath("Go_Fail");
            tx_failNum = ViewRoot.FindByType<TextMeshProUGUI>("Go_Fail/Image/Tx_FailNum");
        }
    }
}
