/*
 * AES-CBC wrapping of byte payloads tied to one user id, set up by Init, which must run before any
 * other call. EncryData output is Base64 of a fresh 16-byte IV followed by the ciphertext of [id
 * length byte][id bytes][payload]. The 200 variants also swap bytes inside each 4-byte group. They
 * also put a plaintext, length-prefixed decimal key between the IV and the ciphertext. Decryption
 * returns null when the cipher fails or the embedded id differs from Init's uid. All methods share
 * one static Aes instance and one list buffer.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Peldatia.FirmWare
{
    public class DataEncryExtension
    {
        private static string _idStr;
        private static byte[] _id;
        /// <summary>
        /// One-byte length prefix for the id. Init logs an error above 127 bytes but continues, and
        /// the cast keeps only the low 8 bits.
        /// </summary>
        private static byte _idLength;
        private static Aes _encryptor;
        /// <summary>
        /// Every character is single-byte ASCII, so 16 characters give exactly 16 UTF-8 IV bytes,
        /// matching the 128-bit block.
        /// </summary>
        private static string _chars = "ABCDEFGHIJKLMNOPQRSTUWVXYZ0123456789abcdefghijklmnopqrstuvwxyz";
        public static void Init(string key, string uid)
        {
            _idStr = uid;
            _id = Encoding.UTF8.GetBytes(uid);
            if (_id.Length > 127)
            {
                ULogger.Error(1, "id长度超出限制");
            }
            _idLength = (byte)_id.Length;

            _encryptor = Aes.Create();
            _encryptor.Mode = CipherMode.CBC;
            _encryptor.BlockSize = 128;
            _encryptor.KeySize = 256;
            _encryptor.FeedbackSize = 128;
            _encryptor.Padding = PaddingMode.PKCS7;
            // The UTF-8 bytes of key must form a legal AES key length (16, 24 or 32 bytes), or the
            // Key setter throws.
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            _encryptor.Key = keyBytes;
        }
        public static string EncryData(byte[] data)
        {
            // A new random IV is made on every call, so the same payload encrypts differently each
            // time.
            byte[] iv = Encoding.UTF8.GetBytes(CreatRandomString(_ivLength));//iv的值要保持动态，否则破解相当简单
            _encryptor.IV = iv;
            ICryptoTransform transform = _encryptor.CreateEncryptor(_encryptor.Key, _encryptor.IV);
            _cacheList.Clear();
            // Plaintext layout: the id length byte, then the id, then the caller's data.
            _cacheList.Add(_idLength);
            _cacheList.AddRange(_id);
            _cacheList.AddRange(data);
            byte[] input = _cacheList.ToArray();
            byte[] output = transform.TransformFinalBlock(input, 0, input.Length);

            _cacheList.Clear();
            // Example: a 5-byte id and a 10-byte payload give 16 plaintext bytes. PKCS7 pads that
            // to 32, so 48 bytes are Base64-encoded with the IV.
            _cacheList.AddRange(iv);
            _cacheList.AddRange(output);
            return Convert.ToBase64String(_cacheList.ToArray());
        }
        public static byte[] DecryData(string data)
        {
            byte[] input = Convert.FromBase64String(data);
            // The first 16 bytes are the IV, exactly as EncryData wrote them.
            _encryptor.IV = GetData(input, 0, _ivLength);
            ICryptoTransform transform = _encryptor.CreateDecryptor(_encryptor.Key, _encryptor.IV);
            input = GetData(input, _ivLength, input.Length - _ivLength);
            byte[] output = null;
            // Wrong key, bad padding or a bad length is logged and turned into a null result.
            try
            {
                output = transform.TransformFinalBlock(input, 0, input.Length);
            }
            catch (Exception e)
            {
                ULogger.Error(0, e.ToString());
                output = null;
            }
            if (output == null)
            {
                return null;
            }
            // Data sealed under a different uid is rejected even when the AES key is the same.
            int idLength = output[0];
            string idStr = Encoding.UTF8.GetString(GetData(output, 1, idLength));
            if (idStr != _idStr)
            {
                return null;
            }
            return GetData(output, idLength + 1, output.Length - (idLength + 1));
        }

        /// <summary>
        /// 加密200协议的方法
        /// </summary>
        /// <param name="data"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string EncryData200(byte[] data, long key)
        {
            byte[] iv = Encoding.UTF8.GetBytes(CreatRandomString(_ivLength));//iv的值要保持动态，否则破解相当简单
            _encryptor.IV = iv;
            ICryptoTransform transform = _encryptor.CreateEncryptor(_encryptor.Key, _encryptor.IV);
            _cacheList.Clear();
            _cacheList.Add(_idLength);
            _cacheList.AddRange(_id);
            //200协议，在加密之前需要将data中的字符进行交换，以增加差异化，防止破解
            for (int i = 0; i < data.Length - 2; i += 4)
            {
                byte temp = data[i];
                data[i] = data[i + 2];
                data[i + 2] = temp;
            }
            _cacheList.AddRange(data);
            byte[] input = _cacheList.ToArray();
            byte[] output = transform.TransformFinalBlock(input, 0, input.Length);

            _cacheList.Clear();
            _cacheList.AddRange(iv);
            // Example: key 12345 is written as the byte 5 followed by the ASCII digits of 12345,
            // placed after the IV and before the ciphertext.
            string strKey = key.ToString();
            //在密文中附加key,用于在服务器获取，因为服务器发送给客户端的数据没有用户的key，无法获取出数据，所以在密文前面附一个key,只是明文，所以加密服务器的私钥数组被破解不在这个范围内
            _cacheList.Add((byte)strKey.Length);
            _cacheList.AddRange(Encoding.UTF8.GetBytes(strKey));
            _cacheList.AddRange(output);
            return Convert.ToBase64String(_cacheList.ToArray());
        }
        /// <summary>
        /// 解密200协议的方法
        /// </summary>
        /// <param name="data"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static byte[] DecryData200(string data, ref long key)
        {
            byte[] input = Convert.FromBase64String(data);
            _encryptor.IV = GetData(input, 0, _ivLength);
            ICryptoTransform transform = _encryptor.CreateDecryptor(_encryptor.Key, _encryptor.IV);
            // The key is parsed before decryption and outside the try block, so a malformed key
            // section throws to the caller instead of returning null.
            int keyLength = input[_ivLength];
            byte[] keyData = GetData(input, _ivLength + 1, keyLength);
            key = long.Parse(Encoding.UTF8.GetString(keyData));
            // The ciphertext starts after the IV, the key-length byte and the key digits.
            int startIndex = _ivLength + (keyLength + 1);
            input = GetData(input, startIndex, input.Length - startIndex);
            byte[] output = null;
            try
            {
                output = transform.TransformFinalBlock(input, 0, input.Length);
            }
            catch (Exception e)
            {
                ULogger.Error(0, e.ToString());
                output = null;
            }
            if (output == null)
            {
                return null;
            }
            int idLength = output[0];
            string idStr = Encoding.UTF8.GetString(GetData(output, 1, idLength));
            if (idStr != _idStr)
            {
                return null;
            }
            byte[] clientdata = GetData(output, idLength + 1, output.Length - (idLength + 1));
            //服务器过来的协议也需要交换字符，与客户端协议交换回来
            for (int i = 0; i < clientdata.Length - 2; i += 4)
            {
                byte temp = clientdata[i];
                clientdata[i] = clientdata[i + 2];
                clientdata[i + 2] = temp;
            }
            return clientdata;
        }
        /// <summary>
        /// Each character takes 4 fresh random bytes, reduced modulo the alphabet length.
        /// </summary>
        private static string CreatRandomString(int length)
        {
            char[] text = new char[length];
            byte[] randomBytes = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                for (int i = 0; i < length; i++)
                {
                    rng.GetBytes(randomBytes);
                    text[i] = _chars[(int)(BitConverter.ToUInt32(randomBytes, 0) % (uint)_chars.Length)];
                }
            }
            return new string(text);
        }
        /// <summary>
        /// Copies length bytes starting at index; if that range runs past the end of data, it
        /// throws IndexOutOfRangeException.
        /// </summary>
        private static byte[] GetData(byte[] data, int index, int length)
        {
            byte[] dataArr = new byte[length];
            for (int i = 0; i < length; i++)
            {
                dataArr[i] = data[i + index];
            }
            return dataArr;
        }
        private static List<byte> _cacheList = new List<byte>(1024 * 24);
        /// <summary>
        /// 16 bytes, matching the 128-bit block size Init sets.
        /// </summary>
        private static int _ivLength = 16;
    }



}
