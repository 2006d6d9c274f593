using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;

namespace DLibCommon
{
    public static class Utils
    {
        /// <summary>
        /// True when a &lt;= value &lt;= b; never when a &gt; b.
        /// </summary>
        public static bool ValueInRange(int value, int a, int b)
        {
            return value >= a && value <= b;
        }

        /// <summary>
        /// The strings in lower case, in a new list.
        /// </summary>
        public static List<string> StringArrayToLower(List<string> strings)
        {
            return strings.ConvertAll(s => s.ToLowerInvariant());
        }

        /// <summary>
        /// Binary-serializes a [Serializable] object and gzips the result.
        /// </summary>
        public static byte[] CompressObj<T>(T obj)
        {
            MemoryStream memStream = new MemoryStream();
            using (GZipStream zip = new GZipStream(memStream, CompressionMode.Compress))
            {
                new BinaryFormatter().Serialize(zip, obj);
            }
            return memStream.ToArray();
        }

        public static T UncompressObj<T>(byte[] data)
        {
            using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            {
                return (T)new BinaryFormatter().Deserialize(zip);
            }
        }
    }
}
