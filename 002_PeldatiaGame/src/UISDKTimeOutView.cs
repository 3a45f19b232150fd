/*
 * View on the GM layer with a single quit button, looked up at Timeout/BtnQuit when the view is
 * initialised.
 */
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    public class UISDKTimeOutView : View
    {
        public override eCachePriority CachePriority => eCachePriority.NORMAL;
        public override eVIEW_ID ViewId => eVIEW_ID.AGETIMEOUT_VIEW;
        public override eUILayerType LayerType => eUILayerType.GM;

        public EventAdaptor BtnSure { get; set; }

        public override void OnInited()
        {
            BtnSure = ViewRoot.FindByType<EventAdaptor>("Timeout/BtnQuit");
        }
    }
}
