/*
 * Json.NET converters that write Unity colors as hex strings and write animation curves and events
 * through wrapper serializer objects, plus an abstract contract resolver that asks subclasses for
 * a converter per type. Each converter's CanRead returns false, so Json.NET uses it when writing
 * but does not call its ReadJson when reading.
 */
using Peldatia.Framework;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Peldatia.Framework
{
    public class ColorConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Color and Color32 both become "#RRGGBBAA", so Color.red writes "#FF0000FF"; any
            // other value writes opaque white "#FFFFFFFF".
            string hex = value switch
            {
                Color color => "#" + ColorUtility.ToHtmlStringRGBA(color),
                Color32 color => "#" + ColorUtility.ToHtmlStringRGBA(color),
                _ => "#FFFFFFFF",
            };
            writer.WriteValue(hex);
        }

        public override bool CanConvert(Type objectType)
        {
            // Matches only the exact Color type, not Color32.
            return objectType.Equals(typeof(Color));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string value = reader.Value as string;
            // Expects "#" followed by four two-digit hex pairs: "#FF800040" yields Color32(255,
            // 128, 0, 64), and a shorter string throws from Substring.
            return new Color32((byte)Convert.ToInt32(value.Substring(1, 2), 16), (byte)Convert.ToInt32(value.Substring(3, 2), 16), (byte)Convert.ToInt32(value.Substring(5, 2), 16), (byte)Convert.ToInt32(value.Substring(7, 2), 16));
        }

        public override bool CanRead
        {
            get { return false; }
        }
    }

    public class AnimationCurveConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var curve = value as AnimationCurve;
            if (curve == null)
            {
                return;
            }

            // The wrapper is serialized by a separate JsonConvert call and spliced in as raw JSON,
            // so the calling serializer's settings are not applied to it.
            writer.WriteRawValue(JsonConvert.SerializeObject(new JsonSerializable.AnimationCurveSerializer(curve)));
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(AnimationCurve).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string value = reader.Value as string;
            // The token must be a string holding the wrapper's JSON; any token that is not a
            // string gives null.
            return value != null ? JsonConvert.DeserializeObject<JsonSerializable.AnimationCurveSerializer>(value).Convert2Raw() : null;
        }

        public override bool CanRead
        {
            get { return false; }
        }
    }
    internal class AnimationEventConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var originValue = value as AnimationEvent;

            writer.WriteRawValue(JsonConvert.SerializeObject(new JsonSerializable.AnimationClipEventSerializer(originValue)));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string value = reader.Value as string;
            return value != null ? JsonConvert.DeserializeObject<JsonSerializable.AnimationClipEventSerializer>(value).Convert2Raw() : null;
        }

        public override bool CanRead
        {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(AnimationEvent).IsAssignableFrom(objectType);
        }
    }
    /// <summary>
    /// 反序列化类型重建
    /// </summary>
    public abstract class AdditionTypeResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
    {
        /// <summary>
        /// Subclasses return the converter to use for the given type.
        /// </summary>
        public abstract JsonConverter CreateConverter(Type type);
    }
}
