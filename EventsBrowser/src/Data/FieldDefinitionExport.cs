/*
 * One entry of the report table definition, read by XmlSerializer in ExportToFormats. It links a
 * report header (ColumnHeaderName) to the row column that fills it (ColumnId) for a given event id
 * and source, which may be *, and orders it by Index.
 */
using System;
using System.Xml.Serialization;

namespace EventsBrowser.Data
{
    public class FieldDefinitionExport
    {
        private String columnHeaderName;
        private String columnId;
        private String source;
        private String eventId;
        private int index;

        public int Index
        {
            get { return index; }
            set { index = value; }
        }
        public String EventId
        {
            get { return eventId; }
            set { eventId = value; }
        }
        public String Source
        {
            get { return source; }
            set { source = value; }
        }
        public String ColumnHeaderName
        {
            get { return columnHeaderName; }
            set { columnHeaderName = value; }
        }
        public String ColumnId
        {
            get { return columnId; }
            set { columnId = value; }
        }

        /// <summary>
        /// Strings start empty, so any element missing from the XML still leaves a value for
        /// CheckDataDefinition's comparisons and Trim calls.
        /// </summary>
        public FieldDefinitionExport()
        {
            columnId = "";
            columnHeaderName = "";
            Source = "";
            EventId = "";
            Index = 0;
        }    
    }
}
