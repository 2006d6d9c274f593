using System;
using System.Collections.Generic;
using System.Globalization;
using DLibCommon.Meta;
using selmcrmi.FilteringConfig;

namespace EventsBrowser.Data
{
    /// <summary>
    /// The columns a query shows: its map in FilteringConfig.ColumnsMaps, or until one is stored
    /// every column of the events table, the usual ones visible.
    /// </summary>
    public class ColumnsManager
    {
        /// <summary>
        /// The columns shown by default, in this order, with their captions.
        /// </summary>
        private static readonly string[,] DefaultColumns = {
            { "date", Properties.Resources.ColNameDate },
            { "time", Properties.Resources.ColNameTime },
            { "importance", "Importance" },
            { "monitored machine", Properties.Resources.ColNameSourceDevice },
            { "log format", "Log Format" },
            { "log name", Properties.Resources.ColNameLogName },
            { "source", Properties.Resources.ColNameLogSource },
            { "event id", Properties.Resources.ColNameEventId },
            { "rule name", Properties.Resources.ColNameRuleName },
            { "message", "Message" } };

        public ColumnsMap GetColumnsHeaderForQueryId(string queryId, DTableInfo tableInfo)
        {
            ColumnsMap map;
            if (queryId != null && FilteringConfig.ColumnsMaps.TryGetValue(queryId, out map))
                return map;
            map = new ColumnsMap { FilterName = queryId ?? "" };
            map.Columns = GetMappedColumns(map.Columns, tableInfo.Columns);
            return map;
        }

        /// <summary>
        /// The map's columns and the table's other columns, hidden (the usual ones are visible when
        /// the map has none): the visible ones in their order, then the hidden ones by caption, as
        /// the find toolbar lists them.
        /// </summary>
        public List<ColumnInfo> GetMappedColumns(List<ColumnInfo> mapColumns, IList<DColInfo> tableColumns)
        {
            List<ColumnInfo> columns = new List<ColumnInfo>(mapColumns);
            foreach (DColInfo column in tableColumns)
            {
                if (columns.Exists(c => c.Name == column.Name))
                    continue;
                int shown = -1;
                for (int i = 0; i < DefaultColumns.GetLength(0) && mapColumns.Count == 0; i++)
                {
                    if (DefaultColumns[i, 0] == column.Name)
                        shown = i;
                }
                columns.Add(new ColumnInfo
                {
                    Name = column.Name,
                    DisplayName = shown >= 0 ? DefaultColumns[shown, 1] : CultureInfo.InvariantCulture.TextInfo.ToTitleCase(column.Name),
                    Type = column.Type,
                    Visible = shown >= 0,
                    Index = shown >= 0 ? shown : DefaultColumns.GetLength(0) + columns.Count,
                    Width = 110
                });
            }
            columns.Sort((x, y) => x.Visible != y.Visible ? (x.Visible ? -1 : 1)
                : x.Visible ? x.Index.CompareTo(y.Index) : string.Compare(x.DisplayName, y.DisplayName));
            return columns;
        }
    }
}
