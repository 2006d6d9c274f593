/*
 * Holds one row as a list of values reachable by column number or by column name. Both maps store
 * positions into that one value list. Names are lower-cased on insert and on lookup, so name
 * lookups ignore case. Write and Read share one binary layout: the value count, the values, then
 * the name pairs and the number pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DLibCommon.Row {
  [Serializable]
  public class DataRow {
    /// <summary>
    /// The maps hold indexes into m_values, not the values themselves, so a column added under a
    /// name and a number is stored once.
    /// </summary>
    private Dictionary<long, int> m_colNoToValuesMap = new Dictionary<long,int>();
    private Dictionary<String, int> m_colNameToValuesMap = new Dictionary<string,int>();
    private List<DataValue> m_values = new List<DataValue>();

    public bool HasCol(String colName) {
      return m_colNameToValuesMap.ContainsKey(colName.ToLowerInvariant());
    }

    public bool HasCol(int colNo) {
      return m_colNoToValuesMap.ContainsKey(colNo);
    }

    /// <summary>
    /// The position is m_values.Count before the add, which is the index the value is about to
    /// take. A repeated name or number points at the new value, while the old value stays in the
    /// list.
    /// </summary>
    public void AddValue(DataValue val, long colNo, String colName) {
      m_colNameToValuesMap[colName.ToLowerInvariant()] = m_values.Count;
      m_colNoToValuesMap[colNo] = m_values.Count;
      m_values.Add(val);
    }

    public void GetColumnsAndValues(ref List<String> columnNames, ref List<DataValue> fieldValues) {
      columnNames.Clear();
      fieldValues.Clear();

      foreach(KeyValuePair<String, int> p in m_colNameToValuesMap) {
        columnNames.Add(p.Key);
        fieldValues.Add(m_values[p.Value]);
      }
    }

    /// <summary>
    /// A column that is not present makes the map lookup throw KeyNotFoundException.
    /// </summary>
    public DataValue GetValue(long colNo) {
      return m_values[m_colNoToValuesMap[colNo]];
    }

    public DataValue GetValue(String colName) {
      return m_values[m_colNameToValuesMap[colName.ToLowerInvariant()]];
    }

    public void Write(BinaryWriter writer) {
      writer.Write(m_values.Count);
      foreach(DataValue val in m_values)
        val.Write(writer);

      foreach(KeyValuePair<String, int> p in m_colNameToValuesMap) {
        writer.Write(p.Key);
        writer.Write(p.Value);
      }

      foreach(KeyValuePair<long, int> p in m_colNoToValuesMap) {
        writer.Write(p.Key);
        writer.Write(p.Value);
      }
    }

    /// <summary>
    /// Expects each map to hold exactly one entry per value, because both map loops run valuesCount
    /// times.
    /// </summary>
    public void Read(BinaryReader reader) {
      int valuesCount = reader.ReadInt32();
      
      m_values.Clear();
      m_colNameToValuesMap.Clear();
      m_colNoToValuesMap.Clear();

      for(int i = 0; i < valuesCount; i++) {
        m_values.Add(DataValue.FromReader(reader));
      }

      for(int i = 0; i < valuesCount; i++) {
        m_colNameToValuesMap[reader.ReadString().ToLowerInvariant()] = reader.ReadInt32();
      }

      for(int i = 0; i < valuesCount; i++) {
        m_colNoToValuesMap[reader.ReadInt64()] = reader.ReadInt32();
      }
    }

    /// <summary>
    /// For data without a leading count: the caller supplies the number of values, and the rest of
    /// the layout is the same.
    /// </summary>
    public void Read(BinaryReader reader, int count) {
      m_values.Clear();
      m_colNameToValuesMap.Clear();
      m_colNoToValuesMap.Clear();

      for(int i = 0; i < count; ++i)
        m_values.Add(DataValue.FromReader(reader));

      for(int i = 0; i < count; ++i)
        m_colNameToValuesMap[reader.ReadString().ToLowerInvariant()] = reader.ReadInt32();

      for(int i = 0; i < count; ++i)
        m_colNoToValuesMap[reader.ReadInt64()] = reader.ReadInt32();
    }

    public Dictionary<string, int> ColNameToValuesMap {
      get { return m_colNameToValuesMap; }
      // Replacing the map leaves m_values as it is, so the new positions must fall inside the
      // existing list.
      set { m_colNameToValuesMap = value; }
    }

    /// <summary>
    /// Copies both maps entry by entry and clones every value, so changing the clone leaves this
    /// row as it was.
    /// </summary>
    public DataRow Clone() {
      DataRow clone = new DataRow();
      foreach(long colNo in m_colNoToValuesMap.Keys) {
        clone.m_colNoToValuesMap[colNo] = m_colNoToValuesMap[colNo];
      }

      foreach(String colName in m_colNameToValuesMap.Keys) {
        clone.m_colNameToValuesMap[colName] = m_colNameToValuesMap[colName];
      }

      foreach(DataValue val in m_values)
        clone.m_values.Add(val.Clone());

      return clone;
    }
  }
}
