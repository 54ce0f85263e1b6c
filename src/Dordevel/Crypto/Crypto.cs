/*
 * Turns save data into bytes and back, encrypts those bytes, and makes hex digests. Serializing
 * writes a one-byte Tag before each value, and array and dictionary elements go through the same
 * Write recursively, so Read can rebuild nested values in the same order. Encrypt puts a fresh IV
 * in front of the cipher text, and Decrypt reads it back from the first 16 bytes. The hex helpers
 * are inverse pairs: ConvertToHex gives lower case and ConvertFromHex reads two characters per
 * byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Dordevel.Crypto
{
    /// <summary>
    /// Save-file helpers: a type-tagged binary format that keeps the runtime types of int, long, float,
    /// string, byte[], string[], int[] and Dictionary&lt;string,object&gt;; AES with a built-in key;
    /// SHA-256 and hex.
    /// </summary>
    public static class Crypto
    {
        /// <summary>
        /// The numeric value of each tag is what goes to disk, so reordering these members changes
        /// how existing saves are read.
        /// </summary>
        private enum Tag : byte { Null, Int, Long, Float, String, Bytes, Strings, Ints, Dictionary }

        /// <summary>
        /// These 32 UTF-8 bytes are what make Aes use a 256-bit key.
        /// </summary>
        private static readonly byte[] key = Encoding.UTF8.GetBytes("tanks-save-key-0123456789abcdef!");

        public static byte[] SerializeToBytes<T>(T value)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                Write(writer, value);
                // Flush before ToArray so every byte the writer has buffered is in the stream.
                writer.Flush();
                return stream.ToArray();
            }
        }

        public static T DeserializeFromBytes<T>(byte[] data)
        {
            // The cast needs the stored runtime type: a saved int read as long throws, because
            // unboxing needs the exact type.
            using (var reader = new BinaryReader(new MemoryStream(data)))
                return (T)Read(reader);
        }

        private static void Write(BinaryWriter w, object value)
        {
            switch (value)
            {
                case null: w.Write((byte)Tag.Null); break;
                // Each int takes five bytes, e.g. 7 becomes 01 07 00 00 00: the tag, then
                // little-endian Int32.
                case int v: w.Write((byte)Tag.Int); w.Write(v); break;
                case long v: w.Write((byte)Tag.Long); w.Write(v); break;
                case float v: w.Write((byte)Tag.Float); w.Write(v); break;
                // BinaryWriter writes a length prefix and then the UTF-8 bytes, which ReadString
                // reads back.
                case string v: w.Write((byte)Tag.String); w.Write(v); break;
                case byte[] v: w.Write((byte)Tag.Bytes); w.Write(v.Length); w.Write(v); break;
                case string[] v:
                    w.Write((byte)Tag.Strings); w.Write(v.Length);
                    // Each string element gets its own tag, so null elements survive; int[]
                    // elements below are written raw with no tags.
                    foreach (var s in v) Write(w, s);
                    break;
                case int[] v:
                    w.Write((byte)Tag.Ints); w.Write(v.Length);
                    foreach (var i in v) w.Write(i);
                    break;
                case Dictionary<string, object> v:
                    w.Write((byte)Tag.Dictionary); w.Write(v.Count);
                    // Keys are written untagged with Write(string); values recurse, so a
                    // dictionary can nest arrays or other dictionaries.
                    foreach (var pair in v) { w.Write(pair.Key); Write(w, pair.Value); }
                    break;
                // Any other type, such as bool, double or List, throws here; null was already
                // matched above.
                default: throw new NotSupportedException("Crypto cannot serialize " + value.GetType());
            }
        }

        private static object Read(BinaryReader r)
        {
            var tag = (Tag)r.ReadByte();
            switch (tag)
            {
                case Tag.Null: return null;
                case Tag.Int: return r.ReadInt32();
                case Tag.Long: return r.ReadInt64();
                case Tag.Float: return r.ReadSingle();
                case Tag.String: return r.ReadString();
                // The length comes first, as Write put it before the bytes.
                case Tag.Bytes: return r.ReadBytes(r.ReadInt32());
                case Tag.Strings:
                {
                    var strings = new string[r.ReadInt32()];
                    for (int i = 0; i < strings.Length; i++) strings[i] = (string)Read(r);
                    return strings;
                }
                case Tag.Ints:
                {
                    var ints = new int[r.ReadInt32()];
                    for (int i = 0; i < ints.Length; i++) ints[i] = r.ReadInt32();
                    return ints;
                }
                case Tag.Dictionary:
                {
                    int count = r.ReadInt32();
                    var dictionary = new Dictionary<string, object>(count);
                    // The indexer is used, so a repeated key keeps its last value.
                    for (int i = 0; i < count; i++) { string k = r.ReadString(); dictionary[k] = Read(r); }
                    return dictionary;
                }
                // Bytes that were not written by Write, such as a tag outside the enum, end up
                // here.
                default: throw new InvalidDataException("Unknown tag " + tag);
            }
        }

        /// <summary>AES-256-CBC; a random IV is written before the cipher text.</summary>
        public static byte[] Encrypt(byte[] data)
        {
            // Aes.Create defaults to CBC with PKCS7 padding, so 20 bytes of data give 32 cipher
            // bytes and 48 bytes in all with the IV.
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                // A new IV on each call makes the same data encrypt to different bytes.
                aes.GenerateIV();
                byte[] cipher;
                using (var encryptor = aes.CreateEncryptor())
                    cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
                var result = new byte[aes.IV.Length + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
                return result;
            }
        }

        public static byte[] Decrypt(byte[] data)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                // 16 is the AES block and IV size, matching the prefix written by Encrypt; input
                // shorter than that throws in BlockCopy.
                var iv = new byte[16];
                Buffer.BlockCopy(data, 0, iv, 0, 16);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                    return decryptor.TransformFinalBlock(data, 16, data.Length - 16);
            }
        }

        /// <summary>Lower-case hex of the SHA-256 of the UTF-8 text.</summary>
        public static string SHA256(string text)
        {
            // Written fully qualified because the method's own name, SHA256, hides the class.
            using (var sha = System.Security.Cryptography.SHA256.Create())
                return ConvertToHex(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        public static string ConvertToHex(byte[] data)
        {
            // BitConverter gives "0A-FF"; removing the dashes and lowering the case gives "0aff".
            return BitConverter.ToString(data).Replace("-", "").ToLowerInvariant();
        }

        public static byte[] ConvertFromHex(string hex)
        {
            // Two characters make one byte, e.g. "0aff" gives {0x0A, 0xFF}; an odd last character
            // is dropped, and a non-hex pair throws FormatException.
            var data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
                data[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return data;
        }
    }
}
