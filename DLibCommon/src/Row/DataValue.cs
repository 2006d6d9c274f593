/*
 * Stores one cell value as an integer, a real, a string or a date-time, with a flag telling which
 * field is live. Implicit conversions build values from the integer types, double, string and
 * DateTime, and read them back by returning the matching field without checking the flag. Reading
 * the wrong kind therefore yields that field's default. Equality and ordering pick the comparison
 * by the left operand's kind. Write emits a TypeCode tag and then the payload, and Read or
 * FromReader restores it.
 */
using System;
using System.IO;

namespace DLibCommon.Row {
  [Serializable]
  public class DataValue {
    private long m_integerVal;
    private bool m_isInteger;
    private double m_realVal;
    private bool m_isReal;
    private String m_stringVal;
    private bool m_isString;
    private DateTime m_dateTimeVal;
    private bool m_isDateTime;

    /// <summary>
    /// Leaves every flag false; Clone and FromReader use it and then fill in the fields.
    /// </summary>
    private DataValue() {
    }

    public DataValue Clone() {
      return new DataValue {
        m_dateTimeVal = m_dateTimeVal,
        m_integerVal = m_integerVal,
        m_isDateTime = m_isDateTime,
        m_isInteger = m_isInteger,
        m_isReal = m_isReal,
        m_isString = m_isString,
        m_realVal = m_realVal,
        m_stringVal = m_stringVal
      };
    }

    /// <summary>
    /// The checks run in a fixed order, and a value with no flag set prints as an empty string.
    /// </summary>
    public override String ToString() {
      if(IsInteger)
        return m_integerVal.ToString();
      if(IsString)
        return m_stringVal;
      if(IsDateTime)
        return m_dateTimeVal.ToString();
      if(IsReal)
        return m_realVal.ToString();
      return "";
    }

    public DataValue(long integerVal) {
      m_integerVal = integerVal;
      m_isInteger = true;
    }

    public DataValue(double realVal) {
      m_realVal = realVal;
      m_isReal = true;
    }

    public DataValue(String stringVal) {
      m_stringVal = stringVal;
      m_isString = true;
    }

    public DataValue(DateTime dateTimeVal) {
      m_dateTimeVal = dateTimeVal;
      m_isDateTime = true;
    }

    /// <summary>
    /// Narrowing keeps only the low bits, so an integer value of 300 converts to the byte 44.
    /// </summary>
    public static implicit operator byte(DataValue val) {
      return (byte)val.m_integerVal;
    }

    public static implicit operator DataValue(byte val) {
      return new DataValue((long)val);
    }

    public static implicit operator short(DataValue val) {
      return (short)val.m_integerVal;
    }

    public static implicit operator DataValue(short val) {
      return new DataValue((long)val);
    }

    public static implicit operator ushort(DataValue val) {
      return (ushort)val.m_integerVal;
    }

    public static implicit operator DataValue(ushort val) {
      return new DataValue((long)val);
    }

    public static implicit operator int(DataValue val) {
      return (int)val.m_integerVal;
    }

    public static implicit operator DataValue(int val) {
      return new DataValue((long)val);
    }

    public static implicit operator uint(DataValue val) {
      return (uint)val.m_integerVal;
    }

    public static implicit operator DataValue(uint val) {
      return new DataValue((long)val);
    }

    public static implicit operator long(DataValue val) {
      return val.m_integerVal;
    }

    public static implicit operator DataValue(long val) {
      return new DataValue(val);
    }

    public static implicit operator ulong(DataValue val) {
      return (ulong)val.m_integerVal;
    }

    /// <summary>
    /// A ulong becomes a real value, so IsInteger is false and the conversion to long then returns
    /// 0.
    /// </summary>
    public static implicit operator DataValue(ulong val) {
      return new DataValue((double)val);
    }

    /// <summary>
    /// Returns only the real field, so an integer value converts to 0 here, not to its number.
    /// </summary>
    public static implicit operator double(DataValue val) {
      return val.m_realVal;
    }

    public static implicit operator DataValue(double val) {
      return new DataValue(val);
    }

    public static implicit operator String(DataValue val) {
      return val.m_stringVal;
    }

    public static implicit operator DataValue(String val) {
      return new DataValue(val);
    }

    public static implicit operator DateTime(DataValue val) {
      return val.m_dateTimeVal;
    }

    public static implicit operator DataValue(DateTime time) {
      return new DataValue(time);
    }

    public static bool operator !=(DataValue v1, DataValue v2) {
      return !(v1 == v2);
    }

    /// <summary>
    /// Two nulls are equal and one null is unequal. Otherwise the left operand's kind picks the
    /// field to compare: integer 5 against string "5" compares 5 with the string's unused integer
    /// field 0 and gives false.
    /// </summary>
    public static bool operator ==(DataValue v1, DataValue v2) {
      if((object)v1 == null && (object)v2 == null)
        return true;
      else if((object)v1 == null | (object)v2 == null)
        return false;

      if(v1.IsInteger)
        return (v1.m_integerVal == v2.m_integerVal);
      // Date-times match on year through millisecond, so Kind and ticks below one millisecond are
      // ignored.
      if(v1.IsDateTime)
        return (
          (v1.m_dateTimeVal.Millisecond == v2.m_dateTimeVal.Millisecond) &&
          (v1.m_dateTimeVal.Second == v2.m_dateTimeVal.Second) &&
          (v1.m_dateTimeVal.Minute == v2.m_dateTimeVal.Minute) &&
          (v1.m_dateTimeVal.Hour == v2.m_dateTimeVal.Hour) &&
          (v1.m_dateTimeVal.Day == v2.m_dateTimeVal.Day) &&
          (v1.m_dateTimeVal.Month == v2.m_dateTimeVal.Month) &&
          (v1.m_dateTimeVal.Year == v2.m_dateTimeVal.Year)
        );
      if(v1.IsReal)
        return (v1.m_realVal == v2.m_realVal);
      // String CompareTo uses the current culture, so string equality and ordering follow that
      // culture's rules.
      if(v1.IsString)
        return (v1.m_stringVal.CompareTo(v2.m_stringVal) == 0);

      return false;
    }

    /// <summary>
    /// Ordering also follows the left operand's kind, and a value with no flag set is neither less
    /// than nor greater than any value.
    /// </summary>
    public static bool operator <(DataValue v1, DataValue v2) {
      if(v1.IsInteger)
        return (v1.m_integerVal < v2.m_integerVal);
      if(v1.IsDateTime)
        return (v1.m_dateTimeVal.CompareTo(v2.m_dateTimeVal) < 0);
      if(v1.IsReal)
        return (v1.m_realVal < v2.m_realVal);
      if(v1.IsString)
        return (v1.m_stringVal.CompareTo(v2.m_stringVal) < 0);
      return false;
    }

    public static bool operator >(DataValue v1, DataValue v2) {
      if(v1.IsInteger)
        return (v1.m_integerVal > v2.m_integerVal);
      if(v1.IsDateTime)
        return (v1.m_dateTimeVal.CompareTo(v2.m_dateTimeVal) > 0);
      if(v1.IsReal)
        return (v1.m_realVal > v2.m_realVal);
      if(v1.IsString)
        return (v1.m_stringVal.CompareTo(v2.m_stringVal) > 0);
      return false;
    }

    /// <summary>
    /// Passes to ==, so the same left-operand rule applies.
    /// </summary>
    public override bool Equals(object obj) {
      return (this == (DataValue)obj);
    }

    /// <summary>
    /// Hashes the live field, checking string, integer, date-time and real in that order; a value
    /// with no flag falls back to the base hash.
    /// </summary>
    public override int GetHashCode() {
      if(IsString)
        return m_stringVal.GetHashCode();
      if(IsInteger)
        return m_integerVal.GetHashCode();
      if(IsDateTime)
        return m_dateTimeVal.GetHashCode();
      if(IsReal)
        return m_realVal.GetHashCode();
      return base.GetHashCode();
    }

    /// <summary>
    /// Each public constructor and Read set at most one flag, so normally one tag and payload are
    /// written, and a value with no flag writes nothing.
    /// </summary>
    public void Write(BinaryWriter writer) {
      if(m_isDateTime) {
        writer.Write((int)TypeCode.DateTime);
        // ToBinary keeps the DateTimeKind, which FromBinary in Read restores.
        writer.Write(m_dateTimeVal.ToBinary());
      }

      if(m_isInteger) {
        writer.Write((int)TypeCode.Int64);
        writer.Write(m_integerVal);
      }

      if(m_isReal) {
        writer.Write((int)TypeCode.Double);
        writer.Write(m_realVal);
      }

      if(m_isString) {
        writer.Write((int)TypeCode.String);
        writer.Write(m_stringVal);
      }
    }

    public void Read(BinaryReader reader) {
      // The flags are cleared first so a reused instance never holds two kinds; an unknown tag
      // leaves the value flagless and reads no payload.
      m_isDateTime = m_isInteger = m_isReal = m_isString = false;

      TypeCode typeCode = (TypeCode)reader.ReadInt32();

      switch(typeCode) {
        case TypeCode.DateTime:
          m_isDateTime = true;
          m_dateTimeVal = DateTime.FromBinary(reader.ReadInt64());
          break;
        case TypeCode.Int64:
          m_isInteger = true;
          m_integerVal = reader.ReadInt64();
          break;
        case TypeCode.Double:
          m_isReal = true;
          m_realVal = reader.ReadDouble();
          break;
        case TypeCode.String:
          m_isString = true;
          m_stringVal = reader.ReadString();
          break;
      }
    }

    public static DataValue FromReader(BinaryReader reader) {
      DataValue val = new DataValue();
      val.Read(reader);
      return val;
    }

    public bool IsEmpty { get; set; }
    public bool IsInteger { get { return m_isInteger; } }
    public bool IsReal { get { return m_isReal; } }
    public bool IsString { get { return m_isString; } }
    public bool IsDateTime { get { return m_isDateTime; } }
  }
}
