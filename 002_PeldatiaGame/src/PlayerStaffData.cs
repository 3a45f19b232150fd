/*
 * Protobuf-serialized table mapping each manager type to a set of distinct uint values.
 */
using ProtoBuf;
using System.Collections.Generic;
namespace Peldatia.Game
{
    [ProtoContract]
    public class PlayerStaffData : DataTableBase
    {
        [ProtoMember(1)]
        public Dictionary<eManagerType, HashSet<uint>> managers = new Dictionary<eManagerType, HashSet<uint>>();
    }
}
