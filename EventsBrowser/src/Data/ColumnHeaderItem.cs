/*
 * Holds serializable column layout data: a list of column descriptions paired with a query's Guid.
 * The XmlInclude attributes declare the list, item and TypeCode types to XmlSerializer. Each
 * ColumnHeaderItem records a display caption, a column name, a position, a width and the field's
 * TypeCode.
 */
using System;
using System.Collections.Generic;

namespace EventsBrowser.Data
{
    [Serializable(), System.Xml.Serialization.XmlInclude(typeof(List<ColumnHeaderItem>)),
        System.Xml.Serialization.XmlInclude(typeof(ColumnHeaderItem)),
        System.Xml.Serialization.XmlInclude(typeof(TypeCode))]
    public class ColumnHeaderItemList
    {
        private Guid queryID;
        /// <summary>
        /// Not initialized here, so the list is null until assigned or filled by deserialization.
        /// </summary>
        private List<ColumnHeaderItem> columnHeaderItems;

        public Guid QueryID
        {
            get{return queryID;}
            set { queryID = value; }
        }

        public List<ColumnHeaderItem> ColumnHeaderItems
        {
            get { return columnHeaderItems; }
            set { columnHeaderItems = value; }
        }
    }

    [Serializable(), System.Xml.Serialization.XmlInclude(typeof(TypeCode))]
    public class ColumnHeaderItem
    {
        private string displayName;
        private string columnName;
        private int index;
        private int width;
        /// <summary>
        /// Stored as a System.TypeCode value, so it records a basic type category such as String or
        /// Int32.
        /// </summary>
        private TypeCode fieldType;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create items while reading.
        /// </summary>
        public ColumnHeaderItem()
        {
        }

        public TypeCode FieldType
        {
            get { return fieldType; }
            set { fieldType = value; }
        }

        public int Width
        {
            get { return width; }
            set { width = value; }
        }
	
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
	
        public string ColumnName
        {
            get { return columnName; }
            set { columnName = value; }
        }
	
        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }
    }
}
