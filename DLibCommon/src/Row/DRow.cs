/*
 * DRow keeps one table row as raw byte arrays inside a DRowData: a list of fixed-column slots
 * indexed by column number, and a dictionary of dynamic columns keyed by column number. It reads
 * those bytes through the DTableInfo of its table. Name-based setters look the name up in that
 * info. An unknown name makes the row add a dynamic column to the table and refresh its cached
 * info, and every write then passes through the number-based SetValue, which checks size and
 * normalises dates. ToDataRow and GetDataRowForEval build typed DataRow views lazily under
 * lock(this) and cache them. Setters leave those caches alone, so they keep old values until
 * ResetDataRow runs; FromDataRow calls it itself.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DLibCommon.Interfaces;
using DLibCommon.Meta;
using System.Security.Cryptography;
using System.Runtime.Remoting;

namespace DLibCommon.Row
{
    /// <summary>
    /// Only m_data is serialized, because every other field is NonSerialized. A deserialized row
    /// therefore has null table and info until UpdateTable sets them.
    /// </summary>
    [Serializable]
    public class DRow
    {
        public DRow(IDTable table)
        {
            // DRowData starts with one null slot per fixed column, so every fixed column number is
            // a valid index from the start.
            m_data = new DRowData(table.NumFixedCols);

            m_table = table;
            m_tableInfo = table.Info;
        }

        public DRow(IDTable table, DTableInfo tableInfo, int numFixedCols)
        {
            // The slot count comes from the caller rather than from the table, so it must match
            // the NumFixedCols of the info passed in; SetValue and GetValue index fixed slots by
            // that number.
            m_data = new DRowData(numFixedCols);
            UpdateTable(table, tableInfo);
        }

        //NOT THREAD SAFE
        public void UpdateTable(IDTable table, DTableInfo tableInfo)
        {
            // Only the references change; stored values stay keyed by column number, so the new
            // info must map the same numbers to the same columns.
            m_table = table;
            m_tableInfo = tableInfo;
        }

        //NOT THREAD SAFE
        public string ComputeHash()
        {
            // The hash input comes from the cached ToDataRow view, which leaves out virtual
            // columns, so their values never affect the hash. Building that view fills unset fixed
            // slots with defaults first.
            DataRow dr = ToDataRow().Clone();

            List<string> colNames = new List<string>(dr.ColNameToValuesMap.Keys);
            // Sorting the names makes the hash independent of column order, and dropping "internal
            // hash" keeps a stored hash out of its own input.
            colNames.Sort();
            colNames.Remove("internal hash");

            StringBuilder sb = new StringBuilder();
            // Example: columns b = "X" and a = 1 append as "a1bX", which is lowercased to "a1bx"
            // below.
            foreach (string colName in colNames)
            {
                sb.Append(colName);
                sb.Append(dr.GetValue(colName).ToString());
            }

            // Lowercasing both names and values means two rows that differ only in letter case get
            // the same hash.
            string str = sb.ToString().ToLowerInvariant();
            // A SHA1 digest has 20 bytes, so the result is always a 28-character Base64 string.
            // m_sha1 is one static instance shared by every row.
            return Convert.ToBase64String(m_sha1.ComputeHash(ByteConverter.ToByteArray(str)));
        }

        //thread-safe
        public bool HasValue(string colName)
        {
            if (m_tableInfo.HasCol(colName))
            {
                short colNo = m_tableInfo.GetColNoByName(colName);
                // A fixed column counts as having a value whenever its number is below the slot
                // count, even if its slot is still null. With 5 fixed slots, column 3 returns true
                // even if it was never set.
                if (m_data.Values.Count > colNo)
                    return true;

                // A dynamic column has a value only if its number is a key in DynValues.
                if (m_data.DynValues.ContainsKey(colNo))
                    return true;

                return false;//there's no error.
            }
            else
            {
                return false;
            }
        }

        //thread-safe
        public void SetValue(string colName, byte[] value)
        {
            // Raw bytes carry no type, so a column created here is typed String.
            SetValue(colName, value, TypeCode.String);
        }

        // A column the table lacks is added with the type of the value, so that its bytes are read
        // back as that type.
        private void SetValue(string colName, byte[] value, TypeCode type)
        {
            if (m_tableInfo.HasCol(colName))
            {
                // An existing column keeps its own type, and the passed type is ignored; the size
                // check in the number-based overload decides whether the bytes are accepted.
                SetValue(m_tableInfo.GetColNoByName(colName), value);
            }
            else
            {
                // A new column name needs at least one letter. "123" or "_" is only logged and the
                // value is dropped.
                bool hasLetter = false;
                foreach (var chr in colName)
	            {
                    if (Char.IsLetter(chr))
                    {
                        hasLetter = true;
                        break;
                    }
	            }
                if (hasLetter)
                {
                    m_table.AddDynamicColumn(colName, type, false);
                    // The table's info changes when a column is added, and the lookup that follows
                    // needs the column just added, so the cached info is replaced first.
                    m_tableInfo = m_table.Info;

                    SetValue(m_tableInfo.GetColNoByName(colName), value);
                }
                else
                {
                    LANDETROLog.LogWarning("Column {0} will not be added. Wrong column name.", colName);
                }
            }

        }

        //ThreadSafe
        public void SafeSetValue(string colName, byte[] value, TypeCode valCurrentTypeCode)
        {
            // A null value is ignored without any log or error.
            if ( value == null )
                return;

            short colNo;
            if (m_tableInfo.HasCol(colName))
            {
                colNo = m_tableInfo.GetColNoByName(colName);
                TypeCode existingTypeCode = m_tableInfo.GetColumnType(colNo);
                // On a type mismatch, the value is turned into text and re-parsed as the column's
                // type. Example: an Int32 7 sent to an Int64 column becomes "7" and then 8 bytes
                // of long 7. A value of 300 sent to a Byte column fails to parse, and the
                // exception below is thrown.
                if (existingTypeCode != valCurrentTypeCode)
                {
                    //can't add a float to an int, for example.
                    //can't add a string to an int,....except if the string is directly convertible to the int.
                    //can't add a string to a string

                    string stringVal = ByteConverter.AsString(value, valCurrentTypeCode);
                    value = PromoteToType(stringVal, valCurrentTypeCode, existingTypeCode);
                    if ( value == null )
                        throw new Exception("Error when trying to set value for column [" + colName + "] - current type is " + valCurrentTypeCode.ToString() + ", while existing column type is " + existingTypeCode.ToString() + ". Unable to make a conversion of value " + stringVal + " to type " + existingTypeCode.ToString() + ".");
                }
            }
            else
            {
                // Unlike the private SetValue, no letter check is made here: any unknown name
                // becomes a dynamic column typed as the value.
                LANDETROLog.LogInfo("Adding dynamic column " + colName + " with type " + valCurrentTypeCode.ToString() + ".");
                m_table.AddDynamicColumn(colName, valCurrentTypeCode, false);
                m_tableInfo = m_table.Info;

                colNo = m_tableInfo.GetColNoByName(colName);
            }
            SetValue(colNo, value);
        }

        /// <summary>
        /// Any text can go to a String column. Other targets succeed only when both types are
        /// integers and the text parses within the target's range, so "-1" into UInt32 returns
        /// null. Real and DateTime targets always return null, which SafeSetValue turns into an
        /// exception.
        /// </summary>
        private byte[] PromoteToType(string stringVal, TypeCode valCurrentTypeCode, TypeCode existingTypeCode)
        {
            if (existingTypeCode == TypeCode.String)
            {
                return ByteConverter.ToByteArray(stringVal);
            }
            else
            {
                if (TypeUtils.IsInteger(valCurrentTypeCode) && TypeUtils.IsInteger(existingTypeCode)) //it has to be one of the integer type, otherwise we can't use it.
                {
                    if (existingTypeCode == TypeCode.Byte)
                    {
                        byte val;
                        if (byte.TryParse(stringVal, out val))
                        {
                            return ByteConverter.ToByteArray(val);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else if (existingTypeCode == TypeCode.Int16)
                    {
                        short val;
                        if (short.TryParse(stringVal, out val))
                        {
                            return ByteConverter.ToByteArray(val);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else if (existingTypeCode == TypeCode.UInt16)
                    {
                        ushort val;
                        if (ushort.TryParse(stringVal, out val))
                        {
                            return ByteConverter.ToByteArray(val);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else if (existingTypeCode == TypeCode.Int32)
                    {
                        int val;
                        if (int.TryParse(stringVal, out val))
                        {
                            return ByteConverter.ToByteArray(val);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else if (existingTypeCode == TypeCode.UInt32)
                    {
                        uint val;
                        if (uint.TryParse(stringVal, out val))
                        {
                            return ByteConverter.ToByteArray(val);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else if (existingTypeCode == TypeCode.Int64)
                    {
                        long val;
                        if (long.TryParse(stringVal, out val))
                        {
                            return ByteConverter.ToByteArray(val);
                        }
                        else
                        {
                            return null;
                        }

                    }
                    if (existingTypeCode == TypeCode.UInt64)
                    {
                        ulong val;
                        if (ulong.TryParse(stringVal, out val))
                        {
                            return ByteConverter.ToByteArray(val);
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
            }
            return null;
        }

        //thread-safe
        public void SetValue(string colName, string value)
        {
            // The string is encoded and routed through the raw-bytes overload, so a new column
            // created this way is typed String.
            SetValue(colName, ByteConverter.ToByteArray(value));
        }

        //thread-safe
        public void SetValue(string colName, int value)
        {
            // The explicit type code means an unknown name creates an Int32 column, so the 4 bytes
            // are later read as an integer.
            SetValue(colName, ByteConverter.ToByteArray(value), TypeCode.Int32);
        }

        //thread-safe
        public void SetValue(string colName, long value)
        {
            SetValue(colName, ByteConverter.ToByteArray(value), TypeCode.Int64);
        }

        //thread-safe
        public void SetValue(string colName, DateTime value)
        {
            SetValue(colName, ByteConverter.ToByteArray(value), TypeCode.DateTime);
        }

        //thread-safe
        public void SetValue(short colNo, byte[] value)
        {
            // A non-string value must be exactly the byte size of the column's type. For example,
            // an 8-byte long written to an Int32 column with size 4 is logged and discarded, and
            // the old value stays.
            var colType = this.TableInfo.Columns[colNo].Type;
            if (TypeCode.String != colType)
            {
                int valSize = ByteConverter.GetTypeSize(colType);
                if (value.Length != valSize)
                {
                    LANDETROLog.LogError("Invalid size detected when setting value for column {0} - value will be discarded. Value length is {1}, size of type is {2}.", TableInfo.Columns[colNo].Name, value.Length, valSize);
                    return;
                }
            }

            // Date columns keep only the calendar day, with the time set to noon. Time columns
            // keep hour, minute and second on one fixed day, so equal times compare equal.
            if (m_tableInfo.Columns[colNo].Type == TypeCode.DateTime && m_tableInfo.Columns[colNo].SubType != SubTypeCode.Unknown)
            {
                DateTime dt = ByteConverter.ToDateTime(value);
                if (m_tableInfo.Columns[colNo].SubType == SubTypeCode.Date)
                {
                    value = ByteConverter.ToByteArray(new DateTime(dt.Year, dt.Month, dt.Day, 12, 0, 0));
                }
                if (m_tableInfo.Columns[colNo].SubType == SubTypeCode.Time)//time = (hr,min,sec)
                {
                    value = ByteConverter.ToByteArray(new DateTime(1980,1,1,dt.Hour, dt.Minute, dt.Second));
                }
            }

            // A number below NumFixedCols goes to its fixed slot; any other number, including a
            // negative one, becomes a DynValues key.
            if (colNo < m_tableInfo.NumFixedCols && colNo >= 0)
            {
                this.Values[colNo] = value;
            }
            else
            {
                DynValues[colNo] = value;
            }
        }

        //thread-safe
        public byte[] GetValue(string colName)
        {
            if (m_tableInfo.HasCol(colName))
            {
                // An unknown name yields an empty array rather than an exception, the same result
                // as a known column that holds no value.
                return GetValue(m_tableInfo.GetColNoByName(colName));
            }
            else
            {
                return new byte[0];
            }
        }

        //thread-safe
        public byte[] GetValue(short colNo)
        {
            if (colNo < m_tableInfo.NumFixedCols && colNo >= 0)
            {
                // A fixed column never set reads as an empty array too.
                return this.Values[colNo] ?? new byte[0];
            }
            else
            {
                byte[] value;
                // A dynamic column that was never set also reads as an empty array, never null.
                if (DynValues.TryGetValue(colNo, out value))
                {
                    return value;
                }
                else
                {
                    return new byte[0];
                }
            }
        }

        /// <summary>
        /// Detaches this row from a table. This row is no longer tied to a table in any way.
        /// </summary>
        public void PrepareForInsert()
        {
            // Name lookups, the setters and the DataRow builders all read m_tableInfo, so after
            // this they need UpdateTable before they can be used again.
            m_table = null;
            m_tableInfo = null;
        }

        public List<byte[]> Values
        {
            // This is the live list, not a copy. Writing through it skips the size check, the date
            // normalisation and the cache reset.
            get { return m_data.Values; }
        }

        public Dictionary<short, byte[]> DynValues
        {
            get { return m_data.DynValues; }
        }

        public long Id
        {
            // The id lives in m_data, so unlike the table links it survives serialization.
            get { return m_data.Id; }
            set { m_data.Id = value; }
        }

        public DRowData Data
        {
            get { return m_data; }
            // Replacing the data does not reset the cached DataRow views, so they keep showing the
            // old values until ResetDataRow.
            set { m_data = value; }
        }

        public Object Tag
        {
            // The tag is NonSerialized and therefore lost when the row is serialized.
            get { return m_tag; }
            set { m_tag = value; }
        }

        public DTableInfo TableInfo
        {
            get { return m_tableInfo; }
        }

        public void ResetDataRow()
        {
            // Both caches must be dropped together, because the eval view is built from a clone of
            // the plain one.
            m_dataRow = null;
            m_evalDataRow = null;
        }

        public void AnonymizeRow(List<string> keywords, List<string> fieldsToExclude)
        {
            //anonymize the whole thing. everything that's not numeric and is defiitely (?)not a date.
            lock (this)
            {

                DColInfo colInfo;
                //fixed cols
                for (short i = 0; i < Values.Count; i++)
                {
                    // Fixed columns are matched by position, so the first Values.Count entries of
                    // Columns must be the fixed columns.
                    colInfo = m_tableInfo.Columns[i];
                    if (TypeCode.String == colInfo.Type 
                        && TypeUtils.ShoudAnonymizeField(colInfo.Name.ToLowerInvariant(), keywords, fieldsToExclude))
                    {
                        // Matching string fields are overwritten in place with the text
                        // "[encrypted]". The cached views are not reset, so they still show the
                        // old text.
                        SetValue(i, ByteConverter.ToByteArray("[encrypted]"));
                    }
                }

                //dynamic cols
                List<short> dynCols = new List<short>();
                // The keys are copied first so the loop does not depend on the writes SetValue
                // makes to the same dictionary.
                dynCols.AddRange(DynValues.Keys);

                foreach(short dynColNo in dynCols)
                {
                    colInfo = m_tableInfo.Columns[dynColNo];
                    if (!colInfo.IsVirtual
                        && TypeCode.String == colInfo.Type //non virual and string
                        && TypeUtils.ShoudAnonymizeField(colInfo.Name.ToLowerInvariant(), keywords, fieldsToExclude)) //and must be anonymized
                    {
                        SetValue(dynColNo, ByteConverter.ToByteArray("[encrypted]"));
                    }
                }
            }
        }

        public DataRow ToDataRow()
        {
            // The view is built once and reused; later value changes show up only after
            // ResetDataRow.
            lock (this)
            {
                //if it's not a virtual column, no need to add it.

                if (m_dataRow == null)
                {
                    DataRow dataRow = new DataRow();


                    DColInfo colInfo;
                    //fixed number of columns
                    for (int i = 0; i < Values.Count; i++)
                    {
                        colInfo = m_tableInfo.Columns[i];
                        if (TypeUtils.IsInteger(colInfo.Type))
                        {
                            if (Values[i] == null)
                            {
                                // An unset integer slot is filled in place with the bytes of int
                                // -1, so this view permanently changes the stored data.
                                Values[i] = ByteConverter.ToByteArray(-1);
                            }
                            dataRow.AddValue(TypeUtils.ToInteger(colInfo.Type, Values[i]), i, colInfo.Name);
                        }
                        else if (TypeUtils.IsReal(colInfo.Type))
                        {
                            if (Values[i] == null)
                            {
                                // An unset real slot becomes all-zero bytes of the type's size,
                                // which reads back as 0.
                                Values[i] = new byte[ByteConverter.GetTypeSize(colInfo.Type)];
                            }
                            dataRow.AddValue(TypeUtils.ToReal(colInfo.Type, Values[i]), i, colInfo.Name);
                        }
                        else if (TypeCode.DateTime == colInfo.Type)
                        {
                            dataRow.AddValue(ByteConverter.ToDateTime(Values[i]), i, colInfo.Name);
                        }
                        else if (TypeCode.String == colInfo.Type)
                        {
                            if (Values[i] == null)
                            {
                                // An unset string slot becomes the encoding of an empty string.
                                Values[i] = ByteConverter.ToByteArray("");
                            }
                            dataRow.AddValue(ByteConverter.ToString(Values[i]), i, colInfo.Name);
                        }
                    }

                    //dynamic number of columns
                    foreach (short colNo in DynValues.Keys)
                    {
                        colInfo = m_tableInfo.Columns[colNo];

                        //otherwise we get an exception about no column named colNo.
                        if (!colInfo.IsVirtual)
                        {
                            try
                            {
                                if (TypeUtils.IsInteger(colInfo.Type))
                                {
                                    dataRow.AddValue(TypeUtils.ToInteger(colInfo.Type, DynValues[colNo]), colNo, colInfo.Name);
                                }
                                else if (TypeUtils.IsReal(colInfo.Type))
                                {
                                    dataRow.AddValue(TypeUtils.ToReal(colInfo.Type, DynValues[colNo]), colNo, colInfo.Name);
                                }
                                else if (TypeCode.DateTime == colInfo.Type)
                                {
                                    dataRow.AddValue(ByteConverter.ToDateTime(DynValues[colNo]), colNo, colInfo.Name);
                                }
                                else if (TypeCode.String == colInfo.Type)
                                {
                                    dataRow.AddValue(ByteConverter.ToString(DynValues[colNo]), colNo, colInfo.Name);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A value that fails to convert is logged and stored as an empty
                                // string, so one bad column does not stop the whole row from being
                                // built.
                                LANDETROLog.LogException(ex);
                                LANDETROLog.LogError("When converting column {0}, {1}", colNo, colInfo.ToString());
                                dataRow.AddValue("", colNo, colInfo.Name);
                            }
                        }
                    }
                    m_dataRow = dataRow;
                }

                return m_dataRow;
            }
        }

        /// <summary>
        /// Looks for any virtual columns and caches their values as data row.
        /// </summary>
        /// <returns></returns>
        public DataRow GetDataRowForEval()
        {
            lock (this)
            {
                if (m_evalDataRow == null)
                {
                    // The cached plain view is cloned so that adding virtual columns does not
                    // change m_dataRow, which ComputeHash also reads.
                    DataRow dataRow = ToDataRow().Clone();

                    foreach (short colNo in DynValues.Keys)
                    {
                        var colInfo = m_tableInfo.Columns[colNo];

                        if (colInfo.IsVirtual)
                        {
                            try
                            {
                                if (TypeUtils.IsInteger(colInfo.Type))
                                {
                                    dataRow.AddValue(TypeUtils.ToInteger(colInfo.Type, DynValues[colNo]), colNo, colInfo.Name);
                                }
                                else if (TypeUtils.IsReal(colInfo.Type))
                                {
                                    dataRow.AddValue(TypeUtils.ToReal(colInfo.Type, DynValues[colNo]), colNo, colInfo.Name);
                                }
                                else if (TypeCode.DateTime == colInfo.Type)
                                {
                                    dataRow.AddValue(ByteConverter.ToDateTime(DynValues[colNo]), colNo, colInfo.Name);
                                }
                                else if (TypeCode.String == colInfo.Type)
                                {
                                    dataRow.AddValue(ByteConverter.ToString(DynValues[colNo]), colNo, colInfo.Name);
                                }
                            }
                            catch (Exception ex)
                            {
                                LANDETROLog.LogException(ex);
                                LANDETROLog.LogError("When converting column {0}, {1}", colNo, colInfo.ToString());
                                dataRow.AddValue("", colNo, colInfo.Name);
                            }
                        }
                    }
                    // The eval view stays cached until ResetDataRow clears it.
                    m_evalDataRow = dataRow;
                }
                return m_evalDataRow;
            }
        }

        public void FromDataRow(DataRow row, DTableInfo tableInfo, IDTable table)
        {
            lock (this)
            {
                // The caches are cleared before loading, so the next view reflects the loaded
                // values.
                ResetDataRow();

                var dataValues = row.ColNameToValuesMap;

                DColInfo colInfo;
                foreach (var dataValue in dataValues)
                {
                    DataValue value = row.GetValue(dataValue.Key);
                    if (!tableInfo.HasCol(dataValue.Key))
                    {
                        // An unknown name is added as a String dynamic column. Both the local info
                        // and the row's info are refreshed, because the lookups below and the
                        // name-based SetValue each read one of them.
                        table.AddDynamicColumn(dataValue.Key, TypeCode.String, false);
                        tableInfo = table.Info;
                        m_tableInfo = tableInfo;
                    }
                    var colNo = tableInfo.GetColNoByName(dataValue.Key);
                    colInfo = tableInfo.Columns[colNo];

                    // Each value is cast from DataValue according to the column's type and set by
                    // name. Only Byte, Int32, Int64, DateTime and String columns are written;
                    // values for other column types are not stored.
                    if (colInfo.Type == TypeCode.Byte)
                    {
                        SetValue(dataValue.Key, ByteConverter.ToByteArray((byte)value));
                    }
                    if (colInfo.Type == TypeCode.Int32)
                    {
                        SetValue(dataValue.Key, ByteConverter.ToByteArray((int)value));
                    }
                    else if (colInfo.Type == TypeCode.Int64)
                    {
                        SetValue(dataValue.Key, ByteConverter.ToByteArray((long)value));
                    }
                    else if (colInfo.Type == TypeCode.DateTime)
                    {
                        SetValue(dataValue.Key, ByteConverter.ToByteArray((System.DateTime)value));
                    }
                    else if (colInfo.Type == TypeCode.String)
                    {
                        SetValue(dataValue.Key, ByteConverter.ToByteArray((string)value));
                    }
                }
            }
        }

        [NonSerialized]
        private IDTable m_table;
        [NonSerialized]
        private DTableInfo m_tableInfo;
        /// <summary>
        /// This is the only field that is serialized; it holds the id and all the values.
        /// </summary>
        private DRowData m_data;
        [NonSerialized]
        private Object m_tag;
        [NonSerialized]
        private DataRow m_dataRow;
        [NonSerialized]
        private DataRow m_evalDataRow;
        /// <summary>
        /// A single SHA1 instance is created once for the type and shared by every row.
        /// </summary>
        private static SHA1 m_sha1 = System.Security.Cryptography.SHA1.Create();
   }
}
