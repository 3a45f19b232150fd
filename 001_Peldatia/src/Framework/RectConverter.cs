/*
 * A Json.NET converter for UnityEngine Rect, stored as an object with x, y, width and height.
 * ReadJson rebuilds the Rect from the same four keys.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Peldatia.Framework
{
    public class RectConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writes position and size as stored, not as min and max corners. A rect at (10,20) of
            // size 30x40 writes x 10, y 20, width 30 and height 40.
            var rect = (Rect) value;
            writer.WriteStartObject();
            writer.WritePropertyName("x");
            writer.WriteValue(rect.x);
            writer.WritePropertyName("y");
            writer.WriteValue(rect.y);
            writer.WritePropertyName("width");
            writer.WriteValue(rect.width);
            writer.WritePropertyName("height");
            writer.WriteValue(rect.height);
            writer.WriteEndObject();
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(Rect).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = serializer.Deserialize<JObject>(reader);
            return new Rect((float) jObject["x"], (float) jObject["y"], (float) jObject["width"], (float) jObject["height"]);
        }

        public override bool CanRead
        {
            get { return false; }
        }
    }
}
