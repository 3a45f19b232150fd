/*
 * A write-only Json.NET converter for Unity's Keyframe: it writes an object with time, value,
 * inTangent and outTangent, and writes null for anything else. Because CanRead is false, Json.NET
 * does not use it for reading, and a direct ReadJson call throws.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Peldatia.Framework;

public class KeyframeConverter: JsonConverter
{
	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		// Only these four fields are written; the keyframe's weights and weighted mode are left
		// out.
		if (value is Keyframe keyframe)
		{
			writer.WriteStartObject();
			writer.WritePropertyName(nameof(Keyframe.time));
			writer.WriteValue(keyframe.time);
			writer.WritePropertyName(nameof(Keyframe.value));
			writer.WriteValue(keyframe.value);
			writer.WritePropertyName(nameof(Keyframe.inTangent));
			writer.WriteValue(keyframe.inTangent);
			writer.WritePropertyName(nameof(Keyframe.outTangent));
			writer.WriteValue(keyframe.outTangent);
			writer.WriteEndObject();
		}
		else
		{
			writer.WriteNull();
		}
	}
	
	public override bool CanConvert(Type objectType)
	{
		return objectType == typeof(Keyframe);
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		throw new NotSupportedException();
	}
	
	public override bool CanRead => false;
}
