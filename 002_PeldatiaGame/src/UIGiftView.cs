/*
 * Declares the gift-code view as a full-screen view with game cache priority. When initialised, it
 * finds its confirm button, quit button and text input under its root by path. GiftController
 * attaches its handlers to these three fields after the view is created.
 */
using Peldatia.Framework;
using TMPro;

namespace Peldatia.Game
{
    public class UIGiftView : View
    {
        public override eCachePriority CachePriority => eCachePriority.GAME;
        public override eVIEW_ID ViewId => eVIEW_ID.GIFT_VIEW;
        public override eUILayerType LayerType => eUILayerType.FullScreen;
		
        public FirmWare.EventAdaptor btn_Confirm;
        public FirmWare.EventAdaptor btn_Quit;
        public TMP_InputField tmpInput;

        public override void OnInited()
        {
            base.OnInited();
 
            // These paths must match the view's object hierarchy under RootPanel.
            btn_Confirm = this.ViewRoot.FindByType<FirmWare.EventAdaptor>("RootPanel/SelectPanel/btn_Confirm");
            btn_Quit = this.ViewRoot.FindByType<FirmWare.EventAdaptor>("RootPanel/SelectPanel/btn_Quit");
            tmpInput = this.ViewRoot.FindByType<TMP_InputField>("RootPanel/MidPanel/input");
        }
    }
}
