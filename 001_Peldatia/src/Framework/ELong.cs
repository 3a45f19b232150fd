/*
 * Holds a long as three protobuf fields kept so that eCheckValue equals eValue + eKey, with eKey
 * taken from the shared checkKey. Reading Value checks that sum first, and the + and − operators
 * read through Value before rewriting all three fields.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;

namespace Peldatia.Framework;

[ProtoContract]
public struct ELong
{
    public static uint checkKey = 100;

    [ProtoMember(1)]
    public long eKey;
    [ProtoMember(2)]
    public long eValue;
    [ProtoMember(3)]
    public long eCheckValue;

    public ELong(long value)
    {
        eKey = (long)checkKey;
        eValue = value;
        eCheckValue = eValue + eKey;
    }

    [ProtoIgnore]
    public long Value
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get
        {
            // On a mismatch, eValue becomes eValue + eKey and the fields are made to agree again.
            // For example, key 100, value 5 and check 50 turn into value 105 and check 205, and
            // 105 is returned.
            if(eValue + eKey != eCheckValue)
            {
                eValue = eValue + eKey;
                eKey = (long)checkKey;
                eCheckValue = eKey + eValue;
            }
            return eValue;
        }
    }

    public static ELong operator +(ELong a, long b)
    {
        a.eValue = a.Value + b;
        a.eKey = (long)checkKey;
        a.eCheckValue = a.eValue + a.eKey;
        return a;
    }
    public static ELong operator -(ELong a, long b)
    {
        a.eValue = a.Value - b; ;
        a.eKey = (long)checkKey;
        a.eCheckValue = a.eValue + a.eKey;
        return a;
    }
}
