/*
 * Event type whose only payload is the reward type of an ad.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    public class GetAdRewardEvent:Event
    {
        public eAdRewardType eAdRewardType;
    }
}
