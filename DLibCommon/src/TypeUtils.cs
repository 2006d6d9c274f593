/*
 * Classifies TypeCode values as integer, real or string, and decodes a stored byte array into a
 * long or a double through ByteConverter. It also decides whether a field name should be
 * anonymized, from keyword and exclusion lists.
 */
using System;
using System.Collections.Generic;

namespace DLibCommon
{
    public static class TypeUtils
    {
        /// <summary>
        /// SByte is not listed, so it counts as not an integer.
        /// </summary>
        public static bool IsInteger(TypeCode typeCode)
        {
            switch (typeCode)
            {
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only Double counts as real; Single and Decimal return false, and ToReal rejects them.
        /// </summary>
        public static bool IsReal(TypeCode typeCode)
        {
            return typeCode == TypeCode.Double;
        }

        public static bool IsIntegerOrString(TypeCode typeCode)
        {
            return IsInteger(typeCode) || typeCode == TypeCode.String;
        }

        /// <summary>
        /// Reads a stored value of any integer type as a long.
        /// </summary>
        public static long ToInteger(TypeCode typeCode, byte[] data)
        {
            switch (typeCode)
            {
                case TypeCode.Byte:
                    return ByteConverter.ToByte(data);
                case TypeCode.Int16:
                    return ByteConverter.ToInt16(data);
                case TypeCode.UInt16:
                    return ByteConverter.ToUInt16(data);
                case TypeCode.Int32:
                    return ByteConverter.ToInt32(data);
                case TypeCode.UInt32:
                    return ByteConverter.ToUInt32(data);
                case TypeCode.Int64:
                    return ByteConverter.ToInt64(data);
                case TypeCode.UInt64:
                    // In the default unchecked context, UInt64 values above long.MaxValue come out
                    // negative: 18446744073709551615 becomes -1.
                    return (long)ByteConverter.ToUInt64(data);
                default:
                    // Non-integer codes throw instead of being converted.
                    throw new ArgumentException("Not an integer type: " + typeCode);
            }
        }

        public static double ToReal(TypeCode typeCode, byte[] data)
        {
            if (!IsReal(typeCode))
                throw new ArgumentException("Not a real type: " + typeCode);
            return ByteConverter.ToDouble(data);
        }

        /// <summary>
        /// A field is anonymized when its (lower-case) name contains one of the keywords and is
        /// not one of the excluded names.
        /// </summary>
        public static bool ShoudAnonymizeField(string fieldName, List<string> keywords, List<string> fieldsToExclude)
        {
            // Exclusions are checked first, so an excluded name is never anonymized. With keywords
            // ["user"] and exclusions ["username"], "username" gives false and "userid" gives
            // true. An empty keyword list always gives false.
            if (fieldsToExclude.Contains(fieldName))
                return false;

            foreach (string keyword in keywords)
            {
                if (fieldName.Contains(keyword))
                    return true;
            }
            return false;
        }
    }
}
