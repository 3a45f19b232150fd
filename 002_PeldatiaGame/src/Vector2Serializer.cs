/*
 * Protobuf surrogate for Vector2, registered in JsonExtensions' static constructor. Its two
 * implicit conversions let protobuf-net turn a Vector2 into x and y fields tagged 1 and 2, and
 * back again.
 */
using ProtoBuf;
using UnityEngine;
namespace Peldatia.Game
{
    [ProtoContract]
    public class Vector2Serializer
    {
        [ProtoMember(1)]
        public float x { get; set; }
        [ProtoMember(2)]
        public float y { get; set; }
        /// <summary>
        /// Parameterless, so protobuf-net can create an instance before filling it on read; a
        /// missing field stays 0.
        /// </summary>
        public Vector2Serializer()
        {
            x = 0;
            y = 0;
        }
        public Vector2Serializer(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
        public static implicit operator Vector2(Vector2Serializer v)
        {
            return new Vector2(v.x, v.y);
        }
        public static implicit operator Vector2Serializer(Vector2 v)
        {
            return new Vector2Serializer(v.x, v.y);
        }
    }
}
