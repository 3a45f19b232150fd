/*
 * Turns Unity animation curves and animation events into public fields that a JSON serializer can
 * write and read, and back into Unity objects through Convert2Raw. Each class has an empty
 * constructor for deserialization and one that copies from the Unity object.
 */
using UnityEngine;

namespace Peldatia.Framework.JsonSerializable
{
    /// <summary>
    /// Plain JSON form of an AnimationCurve: its keys' time, value and tangents, as
    /// KeyframeConverter writes them.
    /// </summary>
    public class AnimationCurveSerializer
    {
        /// <summary>
        /// Parallel arrays: entry i of each belongs to key i. Convert2Raw walks time's length, so
        /// the other three must be at least as long.
        /// </summary>
        public float[] time;
        public float[] value;
        public float[] inTangent;
        public float[] outTangent;

        public AnimationCurveSerializer() { }

        public AnimationCurveSerializer(AnimationCurve curve)
        {
            var keys = curve.keys;
            time = new float[keys.Length];
            value = new float[keys.Length];
            inTangent = new float[keys.Length];
            outTangent = new float[keys.Length];
            for (int i = 0; i < keys.Length; i++)
            {
                time[i] = keys[i].time;
                value[i] = keys[i].value;
                inTangent[i] = keys[i].inTangent;
                outTangent[i] = keys[i].outTangent;
            }
        }

        public AnimationCurve Convert2Raw()
        {
            var keys = new Keyframe[time.Length];
            for (int i = 0; i < keys.Length; i++)
            {
                // Only time, value and the two tangents come back; any other keyframe settings
                // take this four-argument constructor's defaults.
                keys[i] = new Keyframe(time[i], value[i], inTangent[i], outTangent[i]);
            }
            return new AnimationCurve(keys);
        }
    }

    /// <summary>
    /// Plain JSON form of an AnimationEvent: when it fires, the function and its parameters.
    /// </summary>
    public class AnimationClipEventSerializer
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;

        public AnimationClipEventSerializer() { }

        /// <summary>
        /// Only these five fields are copied; the event's object reference parameter is not
        /// carried.
        /// </summary>
        public AnimationClipEventSerializer(AnimationEvent ev)
        {
            time = ev.time;
            functionName = ev.functionName;
            stringParameter = ev.stringParameter;
            floatParameter = ev.floatParameter;
            intParameter = ev.intParameter;
        }

        public AnimationEvent Convert2Raw()
        {
            return new AnimationEvent
            {
                time = time,
                functionName = functionName,
                stringParameter = stringParameter,
                floatParameter = floatParameter,
                intParameter = intParameter,
            };
        }
    }
}
