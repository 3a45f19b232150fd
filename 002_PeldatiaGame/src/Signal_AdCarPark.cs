/*
 * Timeline signal carrying the ad ids and show flag that CGController copies into ShowAdItemEvent.
 */
using UnityEngine.Timeline;

namespace Peldatia.Game
{
    public class Signal_AdCarPark: SignalEmitter
    {
        public uint tableAdId;
        public uint tableAdPushId;
        public bool isShow;
    }
}
