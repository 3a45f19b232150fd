/*
 * A Json.NET converter that writes a HashSet<int> as a JSON array of numbers and reads such an
 * array back into a new set. Duplicate numbers in the input collapse into one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Peldatia.Framework;

public class HashSetConverter: JsonConverter
{
	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		serializer.Serialize(writer, (value as HashSet<int>).ToArray());
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		return new HashSet<int>(serializer.Deserialize<int[]>(reader));
	}

	public override bool CanConvert(Type objectType)
	{
		return objectType == typeof(HashSet<int>);
	}
	
	public override bool CanWrite => true;
}
