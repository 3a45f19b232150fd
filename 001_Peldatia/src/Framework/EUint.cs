/*
 * Holds a uint as three protobuf fields kept so that eCheckValue equals eValue + eKey, with eKey
 * taken from the shared checkKey. Value checks that sum before returning, and + and − rewrite
 * every field after reading through Value.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;

namespace Peldatia.Framework;

[ProtoContract]
public struct EUint
{
    public static uint checkKey = 100;

    [ProtoMember(1)]
    public uint eKey;
    [ProtoMember(2)]
    public uint eValue;
    [ProtoMember(3)]
    public uint eCheckValue;

    public EUint(uint value)
    {
        eKey = checkKey;
        eValue = value;
        eCheckValue = eValue + eKey;
    }

    [ProtoIgnore]
    public uint Value
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get
        {
            // In the default unchecked context the sums wrap. On a mismatch, eValue takes eValue +
            // eKey and the other two fields are reset to agree with it.
            if(eValue + eKey != eCheckValue)
            {
                eValue = eValue + eKey;
                eKey = checkKey;
                eCheckValue = eKey + eValue;
            }
            return eValue;
        }
    }

    public static EUint operator +(EUint a, uint b)
    {
        a.eValue = a.Value + b;
        a.eKey = checkKey;
        a.eCheckValue = a.eValue + a.eKey;
        return a;
    }
    public static EUint operator -(EUint a, uint b)
    {
        a.eValue = a.Value - b; ;
        a.eKey = checkKey;
        a.eCheckValue = a.eValue + a.eKey;
        return a;
    }
}
