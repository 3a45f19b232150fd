/*
 * Data events for the home page: the speed-up view, showing, hiding, changing and refreshing ad
 * items, page state, missing items, offline income and the daily report.
 */
using Peldatia.Framework;

namespace Peldatia.Game
{
    public class ShowSpeedUpViewEvent : Event
    {
        public bool active;
    }

    public class ShowAdItemEvent : Event
    {
        public uint adId;
        public uint adPushId;
        public bool isShow;
    }

    public class HideAdItemEvent : Event
    {
        public uint adId;
    }

    public class HomepageStateChangeEvent : Event
    {
        public HomePageState state;
    }

    public class NoItemEvent : Event
    {
        public EnumDefine.ItemType itemType;
    }

    public class OpenOfflineSystemEvent : Event
    {
        public long offlineTime;
        /// <summary>
        /// openType is passed through as a plain int; no values for it are defined here.
        /// </summary>
        public int openType;
    }
    


    public class CloseOfflineSystemEvent : Event
    {
        public long offlineTime;
    }
    


    public class ShowInComeCacheEvent : Event
    {
        
    }

    public class OpenDailyReportEvent : Event
    {
        public bool open;
    }

    public class AddDailyReportEventCount : Event
    {
        /// <summary>
        /// Id of the daily report event whose count is to be added to.
        /// </summary>
        public uint eventsId;
    }
    
    public class HomepageAdItemChangeEvent : Event
    {
        public uint adId;
        public bool isShow;
    }

    public class TakeOfflineEvent : Event
    {
        public long offlineTime;
    }

    public class RefreshAdItemEvent : Event
    {
        public eAdRewardType type;
    }
}
