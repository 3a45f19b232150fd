/*
 * Binds a full-screen time-behavior view: a background button, and a content panel holding a close
 * button, a time slider, a scroll list, a running-time text and an event name with an icon. Fields
 * are resolved by path under ViewRoot after base initialization, using the "TimeBehavior" atlas.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    public class UITimeBehaviorView : View
    {
        public EventAdaptor btn_bg;
        public EventAdaptor btn_close;
        public Slider slider_time;
        public ScrollRectEx scrollex_time;
        public TextMeshProUGUI tx_timeRun;
        public TextMeshProUGUI tx_eventName;
        public Image img_eventIcon;

        public override eCachePriority CachePriority => eCachePriority.GAME;

        public override eVIEW_ID ViewId => eVIEW_ID.TIME_BEHAVIOR_VIEW;

        public override eUILayerType LayerType => eUILayerType.FullScreen;

        public override string[] UGUIAtalsNames => new string[] { "TimeBehavior" };

        public override void OnInited()
        {
            base.OnInited();
            // Btn_Bg is at the view root and separate from the close button inside ContentBg, so
            // both can be wired.
            btn_bg = ViewRoot.FindByType<EventAdaptor>("Btn_Bg");
			btn_close = ViewRoot.FindByType<EventAdaptor>("ContentBg/Btn_Close");
			slider_time = ViewRoot.FindByType<Slider>("ContentBg/Slider_Time");
			scrollex_time = ViewRoot.FindByType<ScrollRectEx>("ContentBg/ScrollEx_Time");
			tx_timeRun = ViewRoot.FindByType<TextMeshProUGUI>("ContentBg/Tx_TimeRun");
			tx_eventName = ViewRoot.FindByType<TextMeshProUGUI>("ContentBg/Tx_EventName");
			// The event icon is a child of the event name text, so it follows that text's position
			// and visibility.
			img_eventIcon = ViewRoot.FindByType<Image>("ContentBg/Tx_EventName/Img_EventIcon");
        }
    }
}
