using System;
using System.Collections.Generic;
using DLibCommon;
using DLibCommon.FilterEval;
using DLibCommon.Interfaces;
using DLibCommon.Meta;
using DLibCommon.Query;
using DLibCommon.Row;
using DLibConnector;
using selmcrmi;
using selmcrmi.FilteringConfig;

namespace EventsBrowser.Data
{
    /// <summary>
    /// The events browser's work on the events table of the main event database, through DLibAPI
    /// so that the login's events filter applies: the query of the selected filter (run in the
    /// background, followed with QueryProgress, ended with StopQuery), its pages of rows, the
    /// deletion marks of what it matched, and a query of its own for exports.
    /// </summary>
    public class DLibOperations : IExportData, IListUtils
    {
        private IDTable table;
        private string queryId;
        private string exportQueryId;
        private bool newestFirst;

        /// <summary>
        /// The events table of the main database, taken again by every query (the main database
        /// may have been rotated or moved).
        /// </summary>
        private IDTable Table
        {
            get { return table ?? (table = DLibAPI.MainDBaseGetTable(Constants.EVENTS_TABLE_NAME)); }
        }

        public DTableInfo EvtTableInfo
        {
            get { return Table.Info; }
        }

        public IList<DColInfo> Columns
        {
            get { return EvtTableInfo.Columns; }
        }

        /// <summary>
        /// The page may be changed while no query runs.
        /// </summary>
        public bool CanBeModified
        {
            get { return QueryProgress() >= 100; }
        }

        /// <summary>
        /// Starts the query of the lines, sorted by the column (none: as stored); returns the
        /// database's error text, or null when it runs.
        /// </summary>
        public string RunQuery(List<FilterLine> filterLines, string sortColumn, ComparerDirection direction)
        {
            string error;
            newestFirst = sortColumn == null;
            table = null;
            queryId = AddQuery(filterLines, sortColumn, direction, out error);
            if (queryId.Length == 0)
                return error;
            Table.RunQuery(queryId, false);
            return null;
        }

        private string AddQuery(List<FilterLine> filterLines, string sortColumn, ComparerDirection direction, out string error)
        {
            DSortInfo sort = sortColumn == null ? null : new DSortInfo { ColumnName = sortColumn, Direction = direction };
            int errorCode;
            return DLibAPI.TableAddQuery(Table, filterLines, sort, out errorCode, out error, EvaluationPolicy.Default);
        }

        /// <summary>
        /// How far the current query is, in percent; 100 when none runs.
        /// </summary>
        public int QueryProgress()
        {
            if (queryId == null)
                return 100;
            DQueryProgressOperationSummary summary;
            Table.GetOperationsSummary(queryId, out summary);
            return (int)(Math.Max(0.0, Math.Min(1.0, summary.m_overallProgress)) * 100);
        }

        public void StopQuery()
        {
            if (queryId != null)
                Table.StopQuery(queryId);
        }

        public long Count
        {
            get { return queryId == null ? 0 : Table.QueryGetResultsCount(queryId); }
        }

        /// <summary>
        /// The rows from first to last (both included) of the current query.
        /// </summary>
        public List<DRow> GetRows(long first, long last)
        {
            if (queryId == null || !newestFirst)
                return queryId == null ? new List<DRow>() : DLibAPI.TableGetRows(Table, first, last, queryId);
            long count = Count;
            if (first >= count)
                return new List<DRow>();
            List<DRow> rows = DLibAPI.TableGetRows(Table, Math.Max(0, count - 1 - last), count - 1 - first, queryId);
            rows.Reverse();
            return rows;
        }

        /// <summary>
        /// Marks every event the current query matched as deleted; false when the database refuses.
        /// </summary>
        public bool DeleteCurrentQueryData()
        {
            return queryId != null && Table.IsDeletionEnabled() && Table.MarkDeletedFlag(queryId, false) == (int)RetCodes.EOK;
        }

        /// <summary>
        /// The value of the row's field as the browser shows it: its display text, dates and times
        /// in FormatUtils' patterns; "" when the row has no value for it.
        /// </summary>
        public string GetSelectedValueFromRow(string fieldName, DRow row)
        {
            byte[] value = row.HasValue(fieldName) ? row.GetValue(fieldName) : null;
            if (value == null || value.Length == 0)
                return "";
            string text;
            if (EvtTableInfo.GetColumnType(fieldName) == TypeCode.DateTime)
            {
                SubTypeCode subType = EvtTableInfo.GetColumnSubType(fieldName);
                text = ByteConverter.ToDateTime(value).ToString(subType == SubTypeCode.DateOnly ? FormatUtils.FormatDate
                    : subType == SubTypeCode.TimeOnly ? FormatUtils.FormatTime : FormatUtils.DateFormatExtraLong);
            }
            else
                text = ByteConverter.AsString(value, EvtTableInfo.GetColumnType(fieldName));
            return FilteringConfig.HasDisplayValue(fieldName, text) ? FilteringConfig.GetDisplayValue(fieldName, text) : text;
        }

        /// <summary>
        /// The colour of each row: that of the first colour rule by priority that matches it, else
        /// Color.Empty.
        /// </summary>
        public List<System.Drawing.Color> GetRowColors(List<DRow> rows)
        {
            List<Filter> rules = new List<Filter>(FilteringConfig.BrowserFilters.Values);
            rules.Sort((x, y) => x.Priority.CompareTo(y.Priority));
            List<KeyValuePair<FilterEvaluator, System.Drawing.Color>> evaluators = new List<KeyValuePair<FilterEvaluator, System.Drawing.Color>>();
            foreach (Filter rule in rules)
            {
                ColorMap color;
                if (FilteringConfig.ColorMaps.TryGetValue(rule.Id.ToString(), out color))
                    evaluators.Add(new KeyValuePair<FilterEvaluator, System.Drawing.Color>(FilterApi.InitFilterEvaluator(rule.Lines, Table), System.Drawing.Color.FromArgb(color.Color)));
            }
            List<System.Drawing.Color> colors = new List<System.Drawing.Color>(rows.Count);
            foreach (DRow row in rows)
            {
                DataRow values = row.GetDataRowForEval();
                KeyValuePair<FilterEvaluator, System.Drawing.Color> match = evaluators.Find(e => e.Key.IsMatch(values));
                colors.Add(match.Key != null ? match.Value : System.Drawing.Color.Empty);
            }
            return colors;
        }

        #region IExportData

        /// <summary>
        /// Runs the export's query to its end.
        /// </summary>
        public void AddRunQueryDB(List<FilterLine> filterLines, string sortColumn, ComparerDirection direction)
        {
            string error;
            table = null;
            exportQueryId = AddQuery(filterLines, sortColumn, direction, out error);
            if (exportQueryId.Length == 0)
            {
                LANDETROLog.LogError("Export query refused: {0}", error);
                exportQueryId = null;
            }
            else
                Table.RunQuery(exportQueryId, true);
        }

        public List<DRow> GetRowsForExport(long first, int pagesize)
        {
            return exportQueryId == null ? null : DLibAPI.TableGetRows(Table, first, first + pagesize - 1, exportQueryId);
        }

        public long GetCountExport()
        {
            return exportQueryId == null ? -1 : Table.QueryGetResultsCount(exportQueryId);
        }

        /// <summary>
        /// The export's query has run to its end in AddRunQueryDB.
        /// </summary>
        public int GetProgressExport()
        {
            return 100;
        }

        public void StopQueryExport()
        {
            if (exportQueryId != null)
                Table.StopQuery(exportQueryId);
        }

        #endregion
    }
}
