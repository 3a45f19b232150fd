/*
 * Protobuf-serialized table holding an int per character type in staffs and a long per type in
 * staffServiceTimes.
 */
using ProtoBuf;
using System.Collections.Generic;
namespace Peldatia.Game
{
    [ProtoContract]
    public class StaffData : DataTableBase
    {
        [ProtoMember(1)]
        public Dictionary<eCharacterType, int> staffs = new Dictionary<eCharacterType, int>();

        [ProtoMember(2)]
        public Dictionary<eCharacterType, long> staffServiceTimes = new Dictionary<eCharacterType, long>();
    }
}
