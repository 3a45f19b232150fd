/*
 * Lets Json.NET read and write a UnityEngine Matrix4x4 as a flat object with sixteen properties
 * named "0" to "15". WriteJson and ReadJson use the same row-major order, with element [row,
 * column] under key 4*row + column, so a written matrix reads back unchanged. CanConvert ties the
 * converter to the Matrix4x4 type.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Peldatia.Framework
{
    public class Matrix4x4Converter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Row 0 goes under keys 0 to 3 and row 1 under keys 4 to 7, and so on. For example,
            // element [1,2] is written as "6" and [3,3] as "15".
            var qua = (Matrix4x4) value;
            writer.WriteStartObject();
            writer.WritePropertyName("0");
            writer.WriteValue(qua[0, 0]);
            writer.WritePropertyName("1");
            writer.WriteValue(qua[0, 1]);
            writer.WritePropertyName("2");
            writer.WriteValue(qua[0, 2]);
            writer.WritePropertyName("3");
            writer.WriteValue(qua[0, 3]);
            
            writer.WritePropertyName("4");
            writer.WriteValue(qua[1, 0]);
            writer.WritePropertyName("5");
            writer.WriteValue(qua[1, 1]);
            writer.WritePropertyName("6");
            writer.WriteValue(qua[1, 2]);
            writer.WritePropertyName("7");
            writer.WriteValue(qua[1, 3]);
            
            writer.WritePropertyName("8");
            writer.WriteValue(qua[2, 0]);
            writer.WritePropertyName("9");
            writer.WriteValue(qua[2, 1]);
            writer.WritePropertyName("10");
            writer.WriteValue(qua[2, 2]);
            writer.WritePropertyName("11");
            writer.WriteValue(qua[2, 3]);
            
            writer.WritePropertyName("12");
            writer.WriteValue(qua[3, 0]);
            writer.WritePropertyName("13");
            writer.WriteValue(qua[3, 1]);
            writer.WritePropertyName("14");
            writer.WriteValue(qua[3, 2]);
            writer.WritePropertyName("15");
            writer.WriteValue(qua[3, 3]);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The whole object is read into a JObject first, so the sixteen keys may appear in any
            // order in the JSON.
            var jObject = serializer.Deserialize<JObject>(reader);
            // Starts from an all-zero matrix and sets every element, reversing the key mapping
            // used by WriteJson.
            Matrix4x4 matrix = new Matrix4x4();
            matrix[0, 0] = (float) jObject["0"];
            matrix[0, 1] = (float) jObject["1"];
            matrix[0, 2] = (float) jObject["2"];
            matrix[0, 3] = (float) jObject["3"];
            
            matrix[1, 0] = (float) jObject["4"];
            matrix[1, 1] = (float) jObject["5"];
            matrix[1, 2] = (float) jObject["6"];
            matrix[1, 3] = (float) jObject["7"];
            
            matrix[2, 0] = (float) jObject["8"];
            matrix[2, 1] = (float) jObject["9"];
            matrix[2, 2] = (float) jObject["10"];
            matrix[2, 3] = (float) jObject["11"];
            
            matrix[3, 0] = (float) jObject["12"];
            matrix[3, 1] = (float) jObject["13"];
            matrix[3, 2] = (float) jObject["14"];
            matrix[3, 3] = (float) jObject["15"];

            return matrix;
        }

        /// <summary>
        /// True means Json.NET calls ReadJson, so this converter affects both reading and writing.
        /// </summary>
        public override bool CanRead
        {
            get { return true; }
        }

        /// <summary>
        /// Matrix4x4 is a struct with no subtypes, so only that type itself matches.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return typeof(Matrix4x4).IsAssignableFrom(objectType);
        }
    }
}
