/*
 * Stored startup row: saved login platform (0 when none is saved), plus the local save's game
 * version and priority.
 */
using Peldatia.FirmWare;
using ProtoBuf;

namespace Peldatia.Game
{
    [ProtoContract]
    public class SDKStartUpData: DataTableBase
    {
        [ProtoMember(1)] public int loginPlaform;
        [ProtoMember(2)] public long gameVersion;
        [ProtoMember(3)] public long dataPriority;
    }
}
