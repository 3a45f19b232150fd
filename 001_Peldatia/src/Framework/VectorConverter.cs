using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Peldatia.Framework
{
    /// <summary>
    /// Writes a Vector2, Vector3 or Vector4 as its x, y, z and w fields, as many as it has.
    /// </summary>
    public class VectorConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Vector4 vector = value switch
            {
                Vector2 v2 => v2,
                Vector3 v3 => v3,
                _ => (Vector4)value,
            };
            int count = value is Vector2 ? 2 : value is Vector3 ? 3 : 4;
            writer.WriteStartObject();
            for (int i = 0; i < count; i++)
            {
                writer.WritePropertyName("xyzw"[i].ToString());
                writer.WriteValue(vector[i]);
            }
            writer.WriteEndObject();
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Vector2) || objectType == typeof(Vector3) || objectType == typeof(Vector4);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Write only, like the other vector converters here.
        /// </summary>
        public override bool CanRead => false;
    }
}
