using System;
using System.Collections.Generic;

namespace selmcrmi.FilteringConfig
{
    /// <summary>
    /// A column of the events browser's grid: the event database's column Name, the caption the
    /// grid shows, its type, whether and where (Index) it shows and how wide.
    /// </summary>
    [Serializable]
    public class ColumnInfo
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public TypeCode Type { get; set; }
        public bool Visible { get; set; }
        public int Index { get; set; }
        public int Width { get; set; }
    }

    /// <summary>
    /// The columns a query shows, kept under the query's id (FilterName).
    /// </summary>
    [Serializable]
    public class ColumnsMap
    {
        public ColumnsMap()
        {
            FilterName = "";
            Columns = new List<ColumnInfo>();
        }

        public string FilterName { get; set; }
        public List<ColumnInfo> Columns { get; set; }

        /// <summary>
        /// The caption of the column named fieldName, or fieldName when the map has no such column.
        /// </summary>
        public string GetMappedName(string fieldName)
        {
            ColumnInfo column = Columns.Find(c => string.Compare(c.Name, fieldName, true) == 0);
            return column != null ? column.DisplayName : fieldName;
        }
    }

    /// <summary>
    /// The colour a browser filter (FilterName = its id) gives the rows it matches, as ARGB.
    /// </summary>
    [Serializable]
    public class ColorMap
    {
        public string FilterName { get; set; }
        public int Color { get; set; }
    }

    [Serializable]
    public class StringPair
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The texts a column's stored values are shown as (ValuesMap, in order: stored value as Key,
    /// text as Value); Values looks the texts up by stored value.
    /// </summary>
    [Serializable]
    public class DisplayValues
    {
        public DisplayValues()
        {
            ValuesMap = new List<StringPair>();
        }

        public List<StringPair> ValuesMap { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public Dictionary<string, string> Values
        {
            get
            {
                Dictionary<string, string> values = new Dictionary<string, string>();
                foreach (StringPair pair in ValuesMap)
                    values[pair.Key] = pair.Value;
                return values;
            }
        }
    }

    /// <summary>
    /// A report header is a folder of reports or a report.
    /// </summary>
    public enum ReportHeaderItemType
    {
        ItemTypeContainer,
        ItemTypeReport
    }
}
