/*
 * Counts two Json converters as equal when they share exact runtime type, and hashes by that type,
 * so a set using it keeps one converter per class. A null argument throws NullReferenceException.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Peldatia.Framework;

public class JConverterEquality : IEqualityComparer<JsonConverter>
{
    public static readonly JConverterEquality Default = new();
    public bool Equals(JsonConverter x, JsonConverter y) => x.GetType() == y.GetType();

    public int GetHashCode(JsonConverter obj) => obj.GetType().GetHashCode();
}
