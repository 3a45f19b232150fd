/*
 * Serialization helpers for JSON, BSON and protobuf, plus a protobuf form framed by a 16-byte
 * header that carries a version and two XOR checksums. JSON writing reuses one of two static
 * StringBuilders, chosen by whether the caller is on the main thread. JSON and BSON reads add a
 * converter from the contract resolver when that resolver is an AdditionTypeResolver. The static
 * constructor registers the Vector2 surrogate before any protobuf call in this class. The framed
 * write and read share the static header array, and each framed write rewrites parts of it and the
 * shared list buffer.
 */
using System;
using System.Text;
using System.IO;
using ProtoBuf;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using System.Collections.Generic;
using Peldatia.Framework;
using Peldatia.FirmWare;

namespace  Peldatia.Game
{
    public static class JsonExtensions
    {
        /// <summary>
        /// Reused by ToJson to avoid a new buffer per call; each builder is locked while in use, so
        /// concurrent callers on the same side wait for each other.
        /// </summary>
        private static readonly StringBuilder _mainThreadBuilder = new StringBuilder();
        private static readonly StringBuilder _subThreadBuilder = new StringBuilder();
        /// <summary>
        /// Header template: ToObjectProtoBufWithEncry matches bytes 0–4 and 11–15 as a marker, and
        /// ToProtobufStringWithEncry overwrites bytes 5–7 with the version and two checksums.
        /// </summary>
        private static byte[] _dataEncry = new byte[] { 0X01, 0X07, 0X09, 0X0F, 0X63, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X63, 0X0F, 0X09, 0X07, 0X00 };

        /// <summary>
        /// Copied into header byte 5, but the read side checks that byte against the literal 1
        /// rather than against this field.
        /// </summary>
        private static byte _version = 1;//版本，用于数据加密中的获取校验码

        static JsonExtensions()
        {
            // After this registration, protobuf-net writes a Vector2 as Vector2Serializer's x and
            // y fields, converting through its implicit operators.
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(UnityEngine.Vector2), false).SetSurrogate(typeof(Vector2Serializer));
        }
        public static string ToJson(object obj, Formatting formatting = Formatting.None)
        {
            // Every thread other than DebugSetting.Instance.MainThreadID shares _subThreadBuilder.
            StringBuilder builder = System.Threading.Thread.CurrentThread.ManagedThreadId == DebugSetting.Instance.MainThreadID ?
                _mainThreadBuilder : _subThreadBuilder;
            return ToJson(builder, obj, formatting);
        }
        private static string ToJson(StringBuilder builder, object obj, Formatting formatting = Formatting.None)
        {
            lock (builder)
            {
                // Clearing is required because the builder is reused; without it, the previous
                // call's JSON would prefix the result.
                builder.Remove(0, builder.Length);
                using (StringWriter sr = new StringWriter(builder))
                {
                    using (JsonTextWriter writer = new JsonTextWriter(sr))
                    {
                        JsonSerializer jsonSerializer = JsonSerializer.CreateDefault();
                        // Writing passes no target type to CreateConverter, unlike ToObject, which
                        // passes typeof(T).
                        AdditionTypeResolver resolver = jsonSerializer.ContractResolver as AdditionTypeResolver;
                        if (resolver != null)
                        {
                            jsonSerializer.Converters.Add(resolver.CreateConverter(null));
                        }
                        jsonSerializer.Serialize(writer, obj);
                    }
                }
                // ToString copies the contents, so the returned string is unaffected when the next
                // call clears the builder.
                return builder.ToString();
            }
        }
        public static T ToObject<T>(this string json)
        {

            using (StringReader sr = new StringReader(json))
            {
                using (JsonTextReader reader = new JsonTextReader(sr))
                {
                    JsonSerializer jsonSerializer = JsonSerializer.CreateDefault();
                    AdditionTypeResolver resolver = jsonSerializer.ContractResolver as AdditionTypeResolver;
                    if (resolver != null)
                    {
                        jsonSerializer.Converters.Add(resolver.CreateConverter(typeof(T)));
                    }
                    // Replace makes Json.NET build new collections and objects instead of filling
                    // ones created by constructors, so default list items are not duplicated.
                    jsonSerializer.ObjectCreationHandling = ObjectCreationHandling.Replace;
                    return jsonSerializer.Deserialize<T>(reader);
                }
            }
        }
        public static byte[] ToBson(object obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BsonWriter writer = new BsonWriter(ms);
                JsonSerializer serializer = JsonSerializer.CreateDefault();
                serializer.Serialize(writer, obj);
                return ms.ToArray();
            }
        }
        /// <summary>
        /// Writes BSON directly into the file at savePath, opening an existing file or creating a
        /// new one.
        /// </summary>
        public static void ToBson(object obj, string savePath)
        {
            using (FileStream fileStream = File.Open(savePath, FileMode.OpenOrCreate))
            {
                BsonWriter writer = new BsonWriter(fileStream);
                JsonSerializer serializer = new JsonSerializer
                {
                    Formatting = Formatting.Indented
                };
                serializer.Serialize(writer, obj);
            }
        }
        public static object ToObject(byte[] bson, Type type, Type containerType = null)
        {


            using (MemoryStream ms = new MemoryStream(bson))
            {
                using (BsonReader reader = new BsonReader(ms))
                {
                    JsonSerializer jsonSerializer = JsonSerializer.CreateDefault();
                    // The resolver converter is added only when containerType is given; otherwise
                    // the data is read straight into type with default settings.
                    if (containerType != null)
                    {
                        AdditionTypeResolver resolver = jsonSerializer.ContractResolver as AdditionTypeResolver;
                        if (resolver != null)
                        {
                            jsonSerializer.Converters.Add(resolver.CreateConverter(containerType));
                        }
                    }
                    return jsonSerializer.Deserialize(reader, type);
                }

            }
        }
        /// <summary>
        /// Reverses ToProtobufString: the Base64 text is decoded to bytes, and those bytes are read
        /// as a T.
        /// </summary>
        public static T ToObjectProtoBuf<T>(this string protobuf)
        {
            byte[] buff = Convert.FromBase64String(protobuf);
            T model;
            using (var stream = new MemoryStream(buff))
            {
                model = Serializer.Deserialize<T>(stream);
            }
            return model;
        }
        /// <summary>
        /// 从protobuf的二进制数据中读取
        /// </summary>
        /// <param name="protobuf"></param>
        /// <returns></returns>

        public static T ToObjectProtoBuf<T>(this byte[] protobuf)
        {
            T model;
            using (var stream = new MemoryStream(protobuf))
            {
                model = Serializer.Deserialize<T>(stream);
            }
            return model;
        }
        /// <summary>
        /// 转化为protobuf
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToProtobufString<T>(this T obj)
        {
            byte[] binary;
            using (MemoryStream stream = new MemoryStream())
            {
                // The object overload serializes the runtime type (a DataTableBase subclass), not T.
                ProtoBuf.Meta.RuntimeTypeModel.Default.Serialize(stream, (object)obj);
                binary = stream.ToArray();
            }
            return Convert.ToBase64String(binary);
        }
        /// <summary>
        /// Same as ToProtobufString but returns the raw bytes; the object overload again serializes
        /// the runtime type.
        /// </summary>
        public static byte[] ToProtobuf<T>(this T obj)
        {
            byte[] binary;
            using (MemoryStream stream = new MemoryStream())
            {
                ProtoBuf.Meta.RuntimeTypeModel.Default.Serialize(stream, (object)obj);
                binary = stream.ToArray();
            }
            return binary;
        }

        /// <summary>
        /// XOR of all bytes seeded with 0xAB; for example, {0x01, 0x02} gives 0xAB^0x01^0x02 =
        /// 0xA8, and an empty array gives 0xAB. The result always fits in one byte.
        /// </summary>
        private static int GetCrc(byte[] data)
        {
            byte retCrc = 0xAB;
            for (int i = 0; i < data.Length; i++)
            {
                retCrc ^= data[i];
            }
            return retCrc;
        }
        /// <summary>
        /// Same XOR but seeded with start, so the id checksum chains off the payload checksum.
        /// </summary>
        private static int GetCrc(byte[] data, byte start)
        {
            byte retCrc = start;
            for (int i = 0; i < data.Length; i++)
            {
                retCrc ^= data[i];
            }
            return retCrc;
        }
        /// <summary>
        /// Holds header plus payload for each framed write; it is cleared at the start of every
        /// call.
        /// </summary>
        private static List<byte> _listCache = new List<byte>(1024 * 16);
        public static string ToProtobufStringWithEncry<T>(T obj, byte[] id)
        {
            byte[] binary;
            using (MemoryStream stream = new MemoryStream())
            {
                ProtoBuf.Meta.RuntimeTypeModel.Default.Serialize(stream, (object)obj);
                binary = stream.ToArray();
            }
            // Bytes 5–7 are rewritten only when _version is 1; otherwise the header goes out with
            // whatever those bytes currently hold.
            if (_version == 1)
            {
                _dataEncry[5] = _version;
                // Byte 6 checks the payload; byte 7 XORs the id onto byte 6, so it depends on both
                // the payload and the id.
                _dataEncry[6] = (byte)GetCrc(binary);
                _dataEncry[7] = (byte)GetCrc(id, _dataEncry[6]);
            }
            _listCache.Clear();
            _listCache.AddRange(_dataEncry);
            _listCache.AddRange(binary);
            return Convert.ToBase64String(_listCache.ToArray());
        }

        /// <summary>
        /// encryed reports whether the header marker was found. check is true only when the marker
        /// was found, byte 5 is 1 and both checksums match. The payload is deserialized even when
        /// check is false.
        /// </summary>
        public static T ToObjectProtoBufWithEncry<T>(string protobuf, byte[] id, out bool encryed, out bool check)
        {
            check = false;
            byte[] data = Convert.FromBase64String(protobuf);
            encryed = true;
            #region 解密是否加密
            // Input shorter than the header cannot carry one, so it is read as plain protobuf.
            if (data.Length < _dataEncry.Length)
            {
                encryed = false;
            }
            else
            {
                // Bytes 5–10 are not compared because bytes 5–7 vary per message.
                for (int i = 0; i < 5; i++)
                {
                    if (data[i] != _dataEncry[i])
                    {
                        encryed = false;
                        break;
                    }
                }
                for (int i = 11; i < 16; i++)
                {
                    if (data[i] != _dataEncry[i])
                    {
                        encryed = false;
                        break;
                    }
                }
            }
            #endregion
            byte[] encodedData = null;
            if (encryed)//如果是加密的则从encryData的索引位置开始读取后面的数据
            {
                // The payload is everything after the 16 header bytes; a framed input exactly 16
                // bytes long gives an empty payload.
                int length = data.Length - _dataEncry.Length;
                encodedData = new byte[length];
                Array.Copy(data, _dataEncry.Length, encodedData, 0, length);

                if (data[5] == 1 && data[6] == GetCrc(encodedData) && data[7] == GetCrc(id, data[6]))
                {
                    check = true;
                }
            }
            else//否则，直接解析
            {
                // Unframed input is handed to protobuf unchanged.
                encodedData = data;
            }
            T model;
            using (var stream = new MemoryStream(encodedData))
            {
                model = Serializer.Deserialize<T>(stream);
            }
            return model;

        }
    }
}
