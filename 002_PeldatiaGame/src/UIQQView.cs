/*
 * Binds the close and language buttons of a full-screen view by hierarchy path during OnInited,
 * and reports an empty UGUIAtalsNames array, newly allocated on each read.
 */
using Peldatia.Framework;
using Peldatia.FirmWare;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    public class UIQQView : View
    {
        public EventAdaptor btn_close;
        public EventAdaptor btn_lang;
        public override eCachePriority CachePriority => eCachePriority.GAME;
        public override eVIEW_ID ViewId => eVIEW_ID.QQ_VIEW;
        public override eUILayerType LayerType => eUILayerType.FullScreen;
        public override string[] UGUIAtalsNames => new string[] { };

        public override void OnInited()
        {
            base.OnInited();
            btn_close = ViewRoot.FindByType<EventAdaptor>("Btn_Close");
            // Btn_Lang sits under Bg, while Btn_Close is looked up directly at the root.
            btn_lang = ViewRoot.FindByType<EventAdaptor>("Bg/Btn_Lang");
        }
    }
}
