/*
 * A Json.NET converter for UnityEngine Quaternion. WriteJson emits an object with the four
 * components under x, y, z and w, and ReadJson builds a Quaternion from those same keys.
 * CanConvert limits the converter to the Quaternion type.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Peldatia.Framework
{
    public class QuaternionConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var qua = (Quaternion) value;
            writer.WriteStartObject();
            writer.WritePropertyName("x");
            writer.WriteValue(qua.x);
            writer.WritePropertyName("y");
            writer.WriteValue(qua.y);
            writer.WritePropertyName("z");
            writer.WriteValue(qua.z);
            writer.WritePropertyName("w");
            writer.WriteValue(qua.w);
            writer.WriteEndObject();
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(Quaternion).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Keys are looked up by name in the parsed JObject, so their order in the JSON does
            // not matter. The components are used as stored, with no normalization.
            var jObject = serializer.Deserialize<JObject>(reader);
            return new Quaternion((float) jObject["x"], (float) jObject["y"], (float) jObject["z"], (float) jObject["w"]);
        }

        public override bool CanRead
        {
            get { return false; }
        }
    }
}
