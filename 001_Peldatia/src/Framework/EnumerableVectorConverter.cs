/*
 * Newtonsoft.Json converter for collections of Unity Vector2, Vector3 or Vector4 values. It writes
 * them as a JSON array, with one VectorConverter entry per element, and reads a JSON array back
 * into a List<T>.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Peldatia.Framework
{
    public class EnumerableVectorConverter<T> : JsonConverter
    {
        private static readonly VectorConverter VectorConverter = new VectorConverter();

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            // Elements are written by their own vector type, so any collection CanConvert
            // accepts is written, whatever T is.
            var list = (value as System.Collections.IEnumerable)?.Cast<object>().ToArray();
            if (list == null)
            {
                writer.WriteNull();
                return;
            }

            writer.WriteStartArray();
            for (int i = 0; i < list.Length; i++)
            {
                VectorConverter.WriteJson(writer, list[i], serializer);
            }
            writer.WriteEndArray();
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(IEnumerable<Vector2>).IsAssignableFrom(objectType) ||
                   typeof(IEnumerable<Vector3>).IsAssignableFrom(objectType) ||
                   typeof(IEnumerable<Vector4>).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            List<T> vectors = new List<T>();
            // Any token other than null must start an array, or JArray.Load throws. Each element
            // is re-parsed from its own JSON text with JsonConvert's default settings, not with
            // the serializer passed in, and the result is always a List<T>.
            JArray jsonObject = JArray.Load(reader);
            for (int i = 0; i < jsonObject.Count; i++)
            {
                vectors.Add(JsonConvert.DeserializeObject<T>(jsonObject[i].ToString()));
            }

            return vectors;
        }

        public override bool CanRead => true;
    }
}
