/*
 * Persisted bag state: a protobuf-serialized map from item id to amount, filled on creation with
 * starting amounts parsed through ToObject from the string value of global table entry 20001.
 */
using Peldatia.Framework;
using Peldatia.Game.Tables;
using ProtoBuf;
using System.Collections.Generic;

namespace Peldatia.Game
{
    [ProtoContractAttribute]
    public class BagData : DataTableBase
    {
        [ProtoMember(1)] public Dictionary<uint, ELong> currencys = new Dictionary<uint, ELong>(16);

        public override void Creat()
        {
            foreach (var curr in tGlobal.FindItemByID(20001).strValue.ToObject<Dictionary<uint, long>>())
            {
                currencys.Add(curr.Key, new ELong(curr.Value));
            }
            base.Creat();
        }
    }
}
