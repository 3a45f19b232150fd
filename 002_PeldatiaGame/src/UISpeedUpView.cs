/*
 * Binds a single speed-up button for a view on the Tip layer, resolved under ViewRoot after base
 * initialization.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    public class UISpeedUpView : View
    {
        public EventAdaptor btn_speedUp;

        public override eCachePriority CachePriority => eCachePriority.GAME;

        public override eVIEW_ID ViewId => eVIEW_ID.SPEEDUP_VIEW;

        public override eUILayerType LayerType => eUILayerType.Tip;

        /// <summary>
        /// Lists no atlases.
        /// </summary>
        public override string[] UGUIAtalsNames => new string[] {};

        public override void OnInited()
        {
            base.OnInited();
            btn_speedUp = ViewRoot.FindByType<EventAdaptor>("Btn_SpeedUp");
        }
    }
}
