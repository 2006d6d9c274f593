/*
 * Describes one table's columns and finds them by name. Standard columns are numbered upward as
 * they are added, while virtual columns are numbered down from the collection's Min and are told
 * apart by a negative Number. AdjustAfterLoad restores this split after deserialization. A
 * name-to-number map is filled lazily from the collection and kept current by the two add methods.
 * Change tracking mirrors DBMeta: a table counts as changed when its own flag or any column's flag
 * is set.
 */
using System;
using System.Collections.Generic;
using DLibCommon.Row;

namespace DLibCommon.Meta
{
    [Serializable]
    public class DTableInfo
    {
        public DTableInfo()
        {
        }
        /// <summary>
        /// Creates numFixedCols placeholder columns named by their position: "0", "1" and so on.
        /// </summary>
        public DTableInfo(string name, int numFixedCols)
        {
            NumFixedCols = numFixedCols;
            Name = name;
            for (int i = 0; i < numFixedCols; i++)
            {
                DColInfo colInfo = new DColInfo();
                colInfo.Name = i.ToString();
                m_columns.Add(colInfo);
            }
        }

        /// <summary>
        /// The columns are copied first because Clear empties the collection being read. Columns
        /// with a negative Number then go to the virtual columns and the rest to the standard ones.
        /// Inserting each virtual column at the front reverses their loaded order: -1 then -2 ends
        /// up as -2, -1.
        /// </summary>
        public void AdjustAfterLoad()
        {
            List<DColInfo> loadedColumns = new List<DColInfo>(Columns);
            Columns.Clear();

            foreach(DColInfo curr in loadedColumns)
            {
                if(curr.Number < 0)
                {
                    Columns.VirtualColumns.Insert(0, curr);
                }
                else
                {
                    Columns.StandardColumns.Add(curr);
                }
            }
        }

        private void InitDictionary()
        {
            // This maps are used when sending client queries and when adding data in the UI.
            // They are not used when creating client copies. On the other hand, in the daemon
            // they are used when appending updated data. Since appending is a much more common
            // use case as compare to initial creation of the client copy we have the dictionary
            // filled lazily.

            if (m_nameToNoMap.Count < m_columns.TotalCount)
            {
                // The loop starts at Min, which covers the virtual columns, and assigns each entry
                // by key, so a refill never duplicates keys.
                for (int i = m_columns.Min; i < m_columns.AbsCount; ++i)
                {
                    m_nameToNoMap[m_columns[i].Name] = (short)i;
                }
            }
        }

        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        public int NumFixedCols
        {
            get
            {
                return m_numFixedCols;
            }
            set
            {
                m_numFixedCols = value;
            }
        }

        public ColumnCollection<DColInfo> Columns
        {
            get
            {
                return m_columns;
            }
        }

        /// <summary>
        /// The name is lowercased before the lookup, so HasCol("Price") and HasCol("price") agree.
        /// </summary>
        public bool HasCol(string name)
        {
            InitDictionary();

            short colNo;
            return m_nameToNoMap.TryGetValue(name.ToLowerInvariant(), out colNo);
        }

        /// <summary>
        /// An unknown name is logged and yields short.MaxValue, which callers receive as if it were
        /// a column number.
        /// </summary>
        public short GetColNoByName(string name)
        {
            name = name.ToLowerInvariant();

            InitDictionary();

            short colNo;
            if (!m_nameToNoMap.TryGetValue(name, out colNo))
            {
                LANDETROLog.LogError("Attempting to get a column index for non existing column {0}", name);
                return short.MaxValue;
            }
            return colNo;
        }

        /// <summary>
        /// Adding an existing name returns its number and changes nothing. A new column is indexed
        /// and dynamic, takes the collection's current Count as its number, enters the map at once
        /// and marks the table changed.
        /// </summary>
        public short AddDynamicCol(string name, TypeCode type, bool isFlat)
        {
            name = name.ToLowerInvariant();

            InitDictionary();

            short colNo;
            if (!m_nameToNoMap.TryGetValue(name, out colNo))
            {
                DColInfo colInfo = new DColInfo();
                colInfo.Name = name;
                colInfo.Type = type;
                colInfo.IsIndexed = true;
                colInfo.Dynamic = true;
                colInfo.IsFlat = isFlat;
                colNo = (short)m_columns.Count;
                colInfo.Number = colNo;
                m_columns.Add(colInfo);
                m_nameToNoMap[name] = colNo;

                MarkAsChanged();
            }

            return colNo;
        }

        /// <summary>
        /// Works like AddDynamicCol, but the column is virtual and unindexed and takes the number
        /// one below Min. For example, Min -1 gives -2, so successive virtual columns count
        /// downward.
        /// </summary>
        public short AddVirtualColumn(string name, TypeCode type, SubTypeCode subType, bool isFlat)
        {
            name = name.ToLowerInvariant();

            InitDictionary();

            short colNo;
            if (!m_nameToNoMap.TryGetValue(name, out colNo))
            {
                DColInfo colInfo = new DColInfo();
                colInfo.Name = name;
                colInfo.Type = type;
                colInfo.SubType = subType;
                colInfo.IsIndexed = false;
                colInfo.Dynamic = true;
                colInfo.IsFlat = isFlat;
                colInfo.IsVirtual = true;
                colNo = (short)(m_columns.Min - 1);
                colInfo.Number = colNo;
                m_columns.AddVirtual(colInfo);
                m_nameToNoMap[name] = colNo;

                MarkAsChanged();
            }

            return colNo;
        }
        public string GetColumnName(short colNo)
        {
            return (m_columns[colNo].Name);
        }
        public TypeCode GetColumnType(short colNo)
        {
            return (m_columns[colNo].Type);
        }

        /// <summary>
        /// Returns TypeCode.Empty when the name is unknown or its number is not an index of the
        /// collection; GetColumnSubType does the same with SubTypeCode.None.
        /// </summary>
        public TypeCode GetColumnType(string fieldName)
        {
            fieldName = fieldName.ToLowerInvariant();
            if(HasCol(fieldName))
            {
                short fieldIndex = GetColNoByName(fieldName);
                if(Columns.HasIndex(fieldIndex))
                {
                    return Columns[fieldIndex].Type;
                }
            }
            return TypeCode.Empty;
        }

        public SubTypeCode GetColumnSubType(string fieldName)
        {
            fieldName = fieldName.ToLowerInvariant();
            if(HasCol(fieldName))
            {
                short fieldIndex = GetColNoByName(fieldName);
                if(Columns.HasIndex(fieldIndex))
                {
                    return Columns[fieldIndex].SubType;
                }
            }
            return SubTypeCode.None;
        }

        /// <summary>
        /// The flag is sticky like DBMeta.IsChanged: after the first change is seen, the columns
        /// are not polled again until ClearChangeFlag.
        /// </summary>
        public bool IsChanged()
        {
            if(!m_isChanged)
            {
                foreach(DColInfo curr in m_columns)
                {
                    m_isChanged |= curr.IsChanged();
                }
            }

            return m_isChanged;
        }

        public void MarkAsChanged()
        {
            m_isChanged = true;
        }

        public void ClearChangeFlag()
        {
            m_isChanged = false;
            foreach(DColInfo curr in m_columns)
            {
                curr.ClearChangeFlag();
            }
        }

        private string  m_name = "";
        private int     m_numFixedCols = -1;
        private bool    m_isChanged;

        private ColumnCollection<DColInfo> m_columns = new ColumnCollection<DColInfo>();
        private Dictionary<string, short> m_nameToNoMap = new Dictionary<string, short>(); // [ lower case name -> column number ]
    }
}
