/*
 * Converts typed values to and from the byte arrays the library stores, and compares, sizes and
 * formats such arrays for a given TypeCode. Numbers and dates go through BitConverter, so their
 * byte order follows the machine's endianness. Strings use UTF-8. An empty array, as made by
 * NullValue, stands for a missing value, and every reader turns it into zero, an empty string or a
 * fixed default date instead of throwing. The TypeCode passed in must match how the array was
 * written, because the bytes themselves record no type.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DLibCommon
{
    public static class ByteConverter
    {
        public static DateTime ToDateTime(byte[] data)
        {
            // An empty array maps to a fixed default date, not to DateTime.MinValue. Any non-empty
            // array must hold at least 8 bytes, as written by ToByteArray(DateTime).
            if (data.Length <= 0)
                return new DateTime(1980, 1, 1, 12, 0, 0);

            // FromBinary reverses DateTime.ToBinary on the first 8 bytes and ignores any further
            // bytes.
            return DateTime.FromBinary(BitConverter.ToInt64(data, 0));
        }

        public static string ToString(byte[] data)
        {
            // An empty array yields an empty string; otherwise the whole array is decoded as
            // UTF-8.
            return data.Length > 0 ? Encoding.UTF8.GetString(data) : "";
        }

        public static byte ToByte(byte[] data)
        {
            return data.Length > 0 ? data[0] : (byte)0;
        }

        public static short ToInt16(byte[] data)
        {
            // Reads the first 2 bytes. A non-empty array shorter than the type's width makes
            // BitConverter throw, and a longer array has its tail ignored. The other fixed-width
            // readers below follow the same rule with their own width.
            return data.Length > 0 ? BitConverter.ToInt16(data, 0) : (short)0;
        }

        public static int ToInt32(byte[] data)
        {
            return data.Length > 0 ? BitConverter.ToInt32(data, 0) : 0;
        }

        public static long ToInt64(byte[] data)
        {
            return data.Length > 0 ? BitConverter.ToInt64(data, 0) : 0L;
        }

        public static ushort ToUInt16(byte[] data)
        {
            return data.Length > 0 ? BitConverter.ToUInt16(data, 0) : (ushort)0;
        }

        public static uint ToUInt32(byte[] data)
        {
            return data.Length > 0 ? BitConverter.ToUInt32(data, 0) : 0u;
        }

        public static ulong ToUInt64(byte[] data)
        {
            return data.Length > 0 ? BitConverter.ToUInt64(data, 0) : 0ul;
        }

        public static double ToDouble(byte[] data)
        {
            return data.Length > 0 ? BitConverter.ToDouble(data, 0) : 0d;
        }

        /// <summary>
        /// A fresh zero-length array is the null marker. ToByteArray(string) returns it for a null
        /// string, and ValueSizeFitsType rejects it for every type with a non-zero size.
        /// </summary>
        public static byte[] NullValue()
        {
            return new byte[0];
        }

        /// <summary>
        /// Splits a UTF-8 text of values and converts each part to the bytes of crtTypeCode. It
        /// returns null when TypeUtils.IsIntegerOrString does not accept the type.
        /// </summary>
        public static List<byte[]> GetValuesList(byte[] valuesStringAsByte, TypeCode crtTypeCode, string separator)
        {
            if (!TypeUtils.IsIntegerOrString(crtTypeCode))
                return null;

            List<byte[]> values = new List<byte[]>();
            // Split(char[]) cuts at every character of separator, not at the whole string. With
            // separator ",;" the text "1,2;3" gives three parts, and adjacent separators give
            // empty parts.
            string[] parts = ToString(valuesStringAsByte).Split(separator.ToCharArray());
            // Parse throws on the first bad or out-of-range part, for example "300" as Byte or an
            // empty part for any integer type. The catch turns that into a null result, so callers
            // never get a partial list.
            try
            {
                foreach (string part in parts)
                {
                    switch (crtTypeCode)
                    {
                        case TypeCode.Byte:
                            values.Add(ToByteArray(byte.Parse(part)));
                            break;
                        case TypeCode.Int16:
                            values.Add(ToByteArray(short.Parse(part)));
                            break;
                        case TypeCode.UInt16:
                            values.Add(ToByteArray(ushort.Parse(part)));
                            break;
                        case TypeCode.Int32:
                            values.Add(ToByteArray(int.Parse(part)));
                            break;
                        case TypeCode.UInt32:
                            values.Add(ToByteArray(uint.Parse(part)));
                            break;
                        case TypeCode.Int64:
                            values.Add(ToByteArray(long.Parse(part)));
                            break;
                        case TypeCode.UInt64:
                            values.Add(ToByteArray(ulong.Parse(part)));
                            break;
                        // Strings are kept as written, empty parts included, and re-encoded to
                        // UTF-8.
                        case TypeCode.String:
                            values.Add(ToByteArray(part));
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                values = null;
            }
            return values;
        }

        /// <summary>
        /// Tries the text against each integer width and keeps every type whose range holds it.
        /// Keys are sorted by TypeCode, so iteration runs from the narrowest width to the widest.
        /// For "300" the result holds Int16, UInt16, Int32, UInt32, Int64 and UInt64 but not Byte;
        /// for "-5" only Int16, Int32 and Int64; for non-numeric text it is empty.
        /// </summary>
        public static SortedDictionary<TypeCode, byte[]> ConvertToIntegers(byte[] stringValAsByteArray)
        {
            SortedDictionary<TypeCode, byte[]> result = new SortedDictionary<TypeCode, byte[]>();
            string text = ToString(stringValAsByteArray);

            byte byteVal;
            if (byte.TryParse(text, out byteVal))
                result.Add(TypeCode.Byte, ToByteArray(byteVal));

            short shortVal;
            if (short.TryParse(text, out shortVal))
                result.Add(TypeCode.Int16, ToByteArray(shortVal));

            ushort ushortVal;
            if (ushort.TryParse(text, out ushortVal))
                result.Add(TypeCode.UInt16, ToByteArray(ushortVal));

            int intVal;
            if (int.TryParse(text, out intVal))
                result.Add(TypeCode.Int32, ToByteArray(intVal));

            uint uintVal;
            if (uint.TryParse(text, out uintVal))
                result.Add(TypeCode.UInt32, ToByteArray(uintVal));

            long longVal;
            if (long.TryParse(text, out longVal))
                result.Add(TypeCode.Int64, ToByteArray(longVal));

            ulong ulongVal;
            if (ulong.TryParse(text, out ulongVal))
                result.Add(TypeCode.UInt64, ToByteArray(ulongVal));

            return result;
        }

        /// <summary>
        /// Byte width of the fixed-size types. A result of 0 marks a type with no fixed size, such
        /// as String.
        /// </summary>
        public static byte GetTypeSize(TypeCode typeCode)
        {
            switch (typeCode)
            {
                case TypeCode.Byte:
                    return 1;
                case TypeCode.Int16:
                case TypeCode.UInt16:
                    return 2;
                case TypeCode.Int32:
                case TypeCode.UInt32:
                    return 4;
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Double:
                case TypeCode.DateTime:
                    return 8;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// String values may have any length. Every other type needs exactly GetTypeSize bytes, so
        /// an Int32 value passes with 4 bytes and fails with 8 or with the empty null marker.
        /// </summary>
        public static bool ValueSizeFitsType(byte[] val, TypeCode typeCode)
        {
            if (typeCode == TypeCode.String)
                return true;

            return GetTypeSize(typeCode) == val.Length;
        }

        /// <summary>
        /// Formats through the readers above, so an empty array prints as 0 or as the default date.
        /// Numbers and dates use the current culture's ToString.
        /// </summary>
        public static string AsString(byte[] data1, TypeCode typeCode)
        {
            switch (typeCode)
            {
                case TypeCode.Byte:
                    return ToByte(data1).ToString();
                case TypeCode.Int16:
                    return ToInt16(data1).ToString();
                case TypeCode.UInt16:
                    return ToUInt16(data1).ToString();
                case TypeCode.Int32:
                    return ToInt32(data1).ToString();
                case TypeCode.UInt32:
                    return ToUInt32(data1).ToString();
                case TypeCode.Int64:
                    return ToInt64(data1).ToString();
                case TypeCode.UInt64:
                    return ToUInt64(data1).ToString();
                case TypeCode.Double:
                    return ToDouble(data1).ToString();
                case TypeCode.DateTime:
                    return ToDateTime(data1).ToString();
                case TypeCode.String:
                    return ToString(data1);
                default:
                    return "";
            }
        }

        /// <summary>
        /// Orders two encoded values of the same type by their decoded values. Strings compare
        /// case-insensitively under the invariant culture, and unhandled types are never less, so
        /// ByteTypeComparer sees them as equal.
        /// </summary>
        public static bool LessThan(byte[] data1, byte[] data2, TypeCode typeCode)
        {
            switch (typeCode)
            {
                case TypeCode.Byte:
                    // Unlike the other cases this reads index 0 directly, so both arrays must be
                    // non-empty here.
                    return data1[0] < data2[0];
                case TypeCode.Int16:
                    return ToInt16(data1) < ToInt16(data2);
                case TypeCode.UInt16:
                    return ToUInt16(data1) < ToUInt16(data2);
                case TypeCode.Int32:
                    return ToInt32(data1) < ToInt32(data2);
                case TypeCode.UInt32:
                    return ToUInt32(data1) < ToUInt32(data2);
                case TypeCode.Int64:
                    return ToInt64(data1) < ToInt64(data2);
                case TypeCode.UInt64:
                    return ToUInt64(data1) < ToUInt64(data2);
                case TypeCode.Double:
                    return ToDouble(data1) < ToDouble(data2);
                case TypeCode.DateTime:
                    return ToDateTime(data1) < ToDateTime(data2);
                case TypeCode.String:
                    return String.Compare(ToString(data1), ToString(data2), StringComparison.InvariantCultureIgnoreCase) < 0;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Mirror of LessThan, with the same rules for each type.
        /// </summary>
        public static bool GreaterThan(byte[] data1, byte[] data2, TypeCode typeCode)
        {
            switch (typeCode)
            {
                case TypeCode.Byte:
                    return data1[0] > data2[0];
                case TypeCode.Int16:
                    return ToInt16(data1) > ToInt16(data2);
                case TypeCode.UInt16:
                    return ToUInt16(data1) > ToUInt16(data2);
                case TypeCode.Int32:
                    return ToInt32(data1) > ToInt32(data2);
                case TypeCode.UInt32:
                    return ToUInt32(data1) > ToUInt32(data2);
                case TypeCode.Int64:
                    return ToInt64(data1) > ToInt64(data2);
                case TypeCode.UInt64:
                    return ToUInt64(data1) > ToUInt64(data2);
                case TypeCode.Double:
                    return ToDouble(data1) > ToDouble(data2);
                case TypeCode.DateTime:
                    return ToDateTime(data1) > ToDateTime(data2);
                case TypeCode.String:
                    return String.Compare(ToString(data1), ToString(data2), StringComparison.InvariantCultureIgnoreCase) > 0;
                default:
                    return false;
            }
        }

        public static byte[] ToByteArray(DateTime date)
        {
            // Rebuilding the date from its parts drops ticks below one millisecond and leaves Kind
            // unspecified. Stored dates therefore round-trip at millisecond precision without
            // their UTC or local marker.
            DateTime trimmed = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second, date.Millisecond);
            return BitConverter.GetBytes(trimmed.ToBinary());
        }

        public static byte[] ToByteArray(string str)
        {
            // A null string becomes the empty null marker, and an empty string also encodes to
            // zero bytes, so after conversion the two cannot be told apart.
            return str == null ? NullValue() : Encoding.UTF8.GetBytes(str);
        }

        public static byte[] ByteToByteArray(int data)
        {
            // In the default unchecked context only the low 8 bits of the int are kept, so 300 is
            // stored as 44.
            return new byte[] { (byte)data };
        }

        public static byte[] ToByteArray(byte data)
        {
            return new byte[] { data };
        }

        public static byte[] ToByteArray(short val)
        {
            return BitConverter.GetBytes(val);
        }

        public static byte[] ToByteArray(int val)
        {
            return BitConverter.GetBytes(val);
        }

        public static byte[] ToByteArray(long val)
        {
            return BitConverter.GetBytes(val);
        }

        public static byte[] ToByteArray(ushort val)
        {
            return BitConverter.GetBytes(val);
        }

        public static byte[] ToByteArray(uint val)
        {
            return BitConverter.GetBytes(val);
        }

        public static byte[] ToByteArray(ulong val)
        {
            return BitConverter.GetBytes(val);
        }

        public static byte[] ToByteArray(double val)
        {
            return BitConverter.GetBytes(val);
        }
    }
}
