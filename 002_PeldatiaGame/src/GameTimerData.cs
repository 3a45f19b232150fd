/*
 * Persisted timer table: per-scene offline values and accumulated scene clock values, keyed by
 * scene id and serialised with protobuf-net.
 */
using System.Collections.Generic;
using Peldatia.Framework;
using ProtoBuf;

namespace Peldatia.Game
{
    [ProtoContract]
    public class GameTimerData : DataTableBase
    {
        /// <summary>
        /// 离线时的时间
        /// </summary>
        [ProtoMember(1)] public Dictionary<uint, long> offLineTime = new Dictionary<uint, long>();

        /// <summary>
        /// 在某场景的累积时间
        /// </summary>
        [ProtoMember(2)] public Dictionary<uint, long> sceneTimeDict = new Dictionary<uint, long>();
    }
}
