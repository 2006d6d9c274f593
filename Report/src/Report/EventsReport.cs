/*
 * Builds an HTML report from rows of the events table and writes it twice: once as a full file and
 * once as a shorter thumbnail file. GenerateHTMLReport registers a query from the report
 * restrictions and an optional sort, then fetches at most 10000 matches in pages of 1000. For each
 * row it evaluates every report column's definitions and passes the first match to GetItemValue to
 * get the cell text. That text goes into HTML table rows and also into a DataTable, which the
 * grouped layout and the chart read. GetItemValue hands special columns to helpers that pick
 * fields from the row by event id; GetDescription and the SharePoint helpers fall back to a
 * descriptions table that is loaded lazily and cached in static fields for the whole process.
 * SaveGeneratedReportToDisk then fills the layout placeholders, including the numbered group
 * containers, for both files.
 */
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Web;
using Filtering;
using DLib.v2;
using DLibCommon;
using DLibCommon.FilterEval;
using DLibCommon.Meta;
using DLibCommon.Row;
using CommonUtils;
using CommonUtils.Reporter;
using selmcrmi;
using selmcrmi.Reporting;
using selmcrmi.FilteringConfig;
using EvtMgrs;
using DevExpress.XtraCharts;
using DataRow = DLibCommon.Row.DataRow;
using DBase = DLibCommon.Interfaces.IDBase;
using DTable = DLibCommon.Interfaces.IDTable;

namespace Report
{
    public partial class EventsReport
    {
        /// <summary>
        /// Override for the single-layout template path. While it is null, the getter builds the
        /// path from Config.TemplatesFolder and the default layout constant on every read, so a
        /// changed templates folder is picked up without any reset. The field is static, so a value
        /// set here applies to every report the process generates until it is set back to null.
        /// </summary>
        private static string m_LayoutTemplatePath = null;
        /// <summary>
        /// Used as the fallback layout in the ungrouped branch of GenerateHTMLReport and by
        /// ReportTemplateContent. Assigning null restores the computed default. Any other string,
        /// even an empty one, is returned unchanged.
        /// </summary>
        public static string LayoutTemplatePath
        {
            get
            {
                // The null test runs on every read, so the default path is never cached and always
                // reflects the current Config value.
                if (m_LayoutTemplatePath == null)
                {
                    // The folder and the constant are joined by plain string concatenation, not
                    // Path.Combine, so any separator between them has to come from one of the two
                    // values.
                    return Config.TemplatesFolder + ReportsConstants.REPORT_DEFAULT_LAYOUT_PATH;
                }
                else
                {
                    return m_LayoutTemplatePath;
                }
            }
            // No existence check is made when the path is set. The path is first used when a
            // report loads its layout, and a bad path only fails at that point.
            set
            {
                m_LayoutTemplatePath = value;
            }
        }

        /// <summary>
        /// Override for the layout used when a report has at least one group column, with the same
        /// null-means-default scheme as the single layout. The grouped branch of GenerateHTMLReport
        /// cuts both the header and the repeat marker blocks out of this template, so a replacement
        /// file must contain both marker pairs.
        /// </summary>
        private static string m_GroupLayoutTemplatePath = null;
        public static string GroupLayoutTemplatePath
        {
            get
            {
                if (m_GroupLayoutTemplatePath == null)
                {
                    // Built by the same concatenation as the single-layout default, from the same
                    // templates folder.
                    return Config.TemplatesFolder + ReportsConstants.REPORT_GROUP_LAYOUT_PATH;
                }
                else
                {
                    return m_GroupLayoutTemplatePath;
                }
            }
            set
            {
                m_GroupLayoutTemplatePath = value;
            }
        }

        #region fields and properties

        /// <summary>
        /// Database handle that supplies the descriptions table. InitializeDescriptionTable fills
        /// it from CommonUtils.Reporter.Utils.ReportDB, and it is used only to fetch that table.
        /// </summary>
        private static DBase m_descriptionDB;
        /// <summary>
        /// Lower-case column name that every special-column helper uses to read the event id. Those
        /// helpers cast the value straight to int.
        /// </summary>
        private static string m_eventID = "event id";
        /// <summary>
        /// Column name of the description id. It is read from event rows (GetDescription and the
        /// SharePoint helpers) and from descriptions-table rows while scanning for a match.
        /// </summary>
        private static string m_descriptionID = "description id";
        /// <summary>
        /// Process-wide cache filled by GetDescriptionFromTable. The key is a description id. The
        /// pair's Key is the os version and its Value is the stored description text, not yet
        /// formatted for any row. Entries are only ever added, so a description loaded for one
        /// report is reused by later reports in the same process.
        /// </summary>
        private static Dictionary<int, KeyValuePair<string, string>> m_descriptions = new Dictionary<int, KeyValuePair<string, string>>();
        /// <summary>
        /// Becomes true once the descriptions table has been fetched. GetItemValue tests it before
        /// the description and SharePoint special columns, so the table is fetched on first need
        /// and not again.
        /// </summary>
        private static bool m_isDescriptionInitialized = false;
        /// <summary>
        /// Handle to the descriptions table. It stays null until InitializeDescriptionTable runs.
        /// GetDescriptionFromTable reads its RowCount and rows directly, so every path into that
        /// method goes through the lazy initialization first.
        /// </summary>
        private static DTable m_tableDescriptions;

        /// <summary>
        /// Name passed to GetTable on the report database when the description table is first
        /// needed.
        /// </summary>
        private static string m_descriptionsTableName = "descriptions";

        /// <summary>
        /// Reads the whole file at LayoutTemplatePath on each access and closes it through the
        /// using block. A missing or unreadable file shows up as the exception StreamReader raises
        /// when it cannot open the path.
        /// </summary>
        private static string ReportTemplateContent
        {
            get
            {
                string content = string.Empty;
                // The StreamReader is built from a path alone, so it uses its default encoding
                // with byte-order-mark detection.
                using (StreamReader sr = new StreamReader(LayoutTemplatePath))
                {
                    content = sr.ReadToEnd();
                }
                return content;
            }
        }

        /// <summary>
        /// Markers that bound the group header block in the group layout. Everything from the start
        /// marker through the end marker is cut out of the page. The text between them becomes the
        /// per-group header template with {headerLabel} and {headerValue} slots.
        /// </summary>
        private static string groupHeaderStart = "{startGroupHeaderBlock}";
        private static string groupHeaderEnd = "{endGroupHeaderBlock}";
        /// <summary>
        /// Markers around the repeated body block. The whole block is replaced by one groupItem
        /// container per group. Its inner text is handed to each ReportElement as the body
        /// template, whose {chartTop}, {tableHeaderCells}, {tableRows}, {tableTotal} and
        /// {chartBottom} slots are filled at save time.
        /// </summary>
        private static string groupBodyStart = "{startRepeatBlock}";
        private static string groupBodyEnd = "{endRepeatBlock}";

        /// <summary>
        /// Image tag format with the source in slot {0} and the alt text in slot {1}. string.Format
        /// inserts both values as given, with no encoding.
        /// </summary>
        private static string chartImageTemplate = "<img src='{0}' alt='{1}'/>";

        /// <summary>
        /// Static divisor read by chart_CustomDrawSeriesPoint. Because it is a single static field,
        /// every chart drawn in the process reads the same value.
        /// </summary>
        private static double pieSum;

        /// <summary>
        /// Public and static, so callers can change the text. GenerateHTMLReport puts this label
        /// into the {dateRange} placeholder whenever an extra filter list is passed, even an empty
        /// one, and puts N/A there when the list is null.
        /// </summary>
        public static string DateRangeLabel = "date from: {0}, date to: {1}";    
        
        /// <summary>
        /// Row limit for the single-layout thumbnail. The row loop snapshots the HTML after
        /// appending the row at index 100, so the snapshot holds rows 0 to 100, which is 101 rows.
        /// The same number is the first argument of the DetailsForThumbs message.
        /// </summary>
        private static int THUMBS_RECORDS_MAX_LIMIT = 100;

        #endregion

        #region global methods

        /// <summary>
        /// Turns a raw byte value into display text by choosing the ByteConverter reader that
        /// matches the TypeCode. Integers, doubles and dates use their default ToString, so doubles
        /// and dates follow the current culture.
        /// </summary>
        private static string GetStringValue(TypeCode type, byte[] value)
        {
            string result = string.Empty;
            // The switch has no default branch. A type code not listed, such as Boolean, Char,
            // SByte, Single or Decimal, leaves the initial empty string and raises no error.
            switch (type)
            {
                case TypeCode.Byte:
                    result = ByteConverter.ToByte(value).ToString();
                    break;
                case TypeCode.Int16:
                    result = ByteConverter.ToInt16(value).ToString();
                    break;
                case TypeCode.UInt16:
                    result = ByteConverter.ToUInt16(value).ToString();
                    break;
                case TypeCode.Int32:
                    result = ByteConverter.ToInt32(value).ToString();
                    break;
                case TypeCode.UInt32:
                    result = ByteConverter.ToUInt32(value).ToString();
                    break;
                case TypeCode.Int64:
                    result = ByteConverter.ToInt64(value).ToString();
                    break;
                case TypeCode.UInt64:
                    result = ByteConverter.ToUInt64(value).ToString();
                    break;
                case TypeCode.Double:
                    result = ByteConverter.ToDouble(value).ToString();
                    break;
                case TypeCode.DateTime:
                    result = ByteConverter.ToDateTime(value).ToString();
                    break;
                // Strings are decoded by ByteConverter.ToString rather than formatted, so the text
                // comes back as stored.
                case TypeCode.String:
                    result = ByteConverter.ToString(value);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Entry point for the default output location. The path comes from
        /// ReportUtils.GetReportContainerPath and the database from the active connection for
        /// connId. No extra filter is passed, so the cover page shows N/A for the date range.
        /// </summary>
        public static bool GenerateHTMLReport(ReportHeader reportInfo, Guid? connId)
        {
            string outputFilePath = ReportUtils.GetReportContainerPath(reportInfo);
            // The connection id may be null. The lookup of which database that selects is left to
            // DLibConnector.
            DBase db = DLibConnector.DLibAPI.GetActiveDB(connId);
            return GenerateHTMLReport(db, reportInfo, outputFilePath, null);
        }

        /// <summary>
        /// Entry point with a caller-chosen output path and an optional extra filter list. The list
        /// is forwarded to the core overload, where a non-null list selects DateRangeLabel for
        /// {dateRange} and null selects N/A.
        /// </summary>
        public static bool GenerateHTMLReport(ReportHeader reportInfo, string outputPath, Guid? connId, List<FilterLine> extraFilter)
        {
            DBase db = DLibConnector.DLibAPI.GetActiveDB(connId);
            // A missing database is only logged here and the call still goes ahead. The core
            // overload then fails on its first use of db inside its try block, where the exception
            // is logged and rethrown.
            if (null == db)
            {
                LANDETROLog.LogError("databse is null");
            }
            return GenerateHTMLReport(db, reportInfo, outputPath, extraFilter);
        }

        /// <summary>
        /// Entry point for a caller that already holds a database handle. Like the first overload,
        /// it writes to the default container path and passes no extra filter.
        /// </summary>
        public static bool GenerateHTMLReport(DBase db, ReportHeader reportInfo)
        {
            string outputFilePath = ReportUtils.GetReportContainerPath(reportInfo);
            return GenerateHTMLReport(db, reportInfo, outputFilePath, null);
        }

        /// <summary>
        /// Runs the whole job in order: build the query, register and run it, fetch at most 10000
        /// rows, turn each row into HTML cells and a DataTable row, then fill either the group
        /// layout or the single layout and save the full file and the thumbnail. It returns true on
        /// success. Every failure is logged, reported on the console and rethrown, so a caller
        /// never receives false from it.
        /// </summary>
        private static bool GenerateHTMLReport(DBase db, ReportHeader reportInfo,
            string outputPath, List<FilterLine> extraFilter)
        {
            try
            {
                #region initialization

                // Upper bound on rows fetched from the result. It also chooses the count message:
                // only more matches than this produce the long message with both counts.
                int DBRows = 10000;

                // Progress text goes to the console from resource strings. The log receives its
                // own plain-text messages.
                Console.WriteLine(Properties.Resources.GET_DATA_TABLE_AND_INFOS);

                // Every report reads the table named events, whatever the report header holds. The
                // restrictions, sort column and column definitions must refer to columns of that
                // table.
                DTable dtable = db.GetTable("events");

                // The null table is only logged. dtable.Info on the next statement then throws,
                // and the outer catch logs and rethrows that exception.
                if (null == dtable)
                {
                    LANDETROLog.LogError("DTable is null");
                }

                // Column metadata that GetItemValue uses to find each column's type and subtype by
                // number.
                DTableInfo dtinfo = dtable.Info;

                // Unsorted query built from the report restrictions. It stays in use when no sort
                // column is set or when the sort name does not resolve to a report column.
                DQuery dquery = new DQuery(dtable, reportInfo.Restrictions);

                #endregion

                #region report query
                LANDETROLog.LogInfo("Sort column");

                // The sort column is matched against report column display names by exact,
                // case-sensitive comparison. The sorter then uses that column's first definition
                // name as the table column. A report column with no definitions makes
                // Definitions[0] throw.
                if (!string.IsNullOrEmpty(reportInfo.SortColumn))
                {
                    ReportColumn sortColumn = reportInfo.Columns.Find(c => c.Name == reportInfo.SortColumn);
                    if (sortColumn != null)
                    {
                        if (reportInfo.IsSortAscending)
                        {
                            // Both branches rebuild the query with the same restrictions. They
                            // differ only in the ComparerDirection passed to DSorter.
                            dquery = new DQuery(dtable, reportInfo.Restrictions, new DSorter(dtable, ComparerDirection.Ascending, sortColumn.Definitions[0].Name));
                        }
                        else
                        {
                            dquery = new DQuery(dtable, reportInfo.Restrictions, new DSorter(dtable, ComparerDirection.Descending, sortColumn.Definitions[0].Name));
                        }
                    }
                    else
                    {
                        // An unknown sort column only prints a warning. The report is still
                        // produced unsorted, and the cover page still shows the requested column
                        // name.
                        Console.WriteLine(Properties.Resources.INVALID_SORT_COLUMN);
                    }
                }

                Console.WriteLine(Properties.Resources.DONE);

                #endregion

                #region populate table with records
                LANDETROLog.LogInfo("build report table header");

                Console.WriteLine(Properties.Resources.BUILD_REPORT_TABLE_HEADER);

                // Header cells are built once and reused for the single layout and for every
                // group, so all groups share one header row.
                StringBuilder tableHeaderCells = new StringBuilder();
                // String copy of the report with one DataTable column per report column. The
                // grouped layout groups and filters it, and GetChartImage receives its rows.
                DataTable repTable = new DataTable();
                foreach (ReportColumn column in reportInfo.Columns)
                {
                    // When a chart is shown with the default or chart-data table layout, only the
                    // X-axis column and the count and count-percentage columns get header cells.
                    // Otherwise every visible column that is not a group column does.
                    if (reportInfo.ChartInfo != null)
                    {
                        if (string.IsNullOrEmpty(reportInfo.ChartInfo.TableLayout) ||
                            reportInfo.ChartInfo.TableLayout == TableLayoutItems.TableChartData)
                        {
                            if (column.Name == reportInfo.ChartInfo.XAxis.Name)
                            {
                                if (!column.IsGroup && column.IsVisible)
                                {
                                    tableHeaderCells.AppendFormat("<th>{0}</th>", HttpUtility.HtmlEncode(column.Name));
                                }
                            }
                            else if ((column.Definitions[0].Name.ToLowerInvariant() == SpecialColumnItems.KeyCount.ToLowerInvariant() ||
                                column.Definitions[0].Name.ToLowerInvariant() == SpecialColumnItems.KeyCountPercentage.ToLowerInvariant()) &&
                                !column.IsGroup && column.IsVisible)
                            {
                                tableHeaderCells.AppendFormat("<th>{0}</th>", HttpUtility.HtmlEncode(column.Name));
                            }
                        }
                        else
                        {
                            if (!column.IsGroup && column.IsVisible)
                            {
                                tableHeaderCells.AppendFormat("<th>{0}</th>", HttpUtility.HtmlEncode(column.Name));
                            }
                        }
                    }
                    else
                    {
                        if (!column.IsGroup && column.IsVisible)
                        {
                            tableHeaderCells.AppendFormat("<th>{0}</th>", HttpUtility.HtmlEncode(column.Name));
                        }
                    }

                    // Column names are made safe because the names are reused in DataTable.Select
                    // filter expressions, where spaces and colons would break parsing. Two report
                    // columns that map to the same safe name make Columns.Add throw a
                    // DuplicateNameException.
                    repTable.Columns.Add(GetSafeColumnName(column.Name), Type.GetType("System.String"));
                }

                Console.WriteLine(Properties.Resources.DONE);

                LANDETROLog.LogInfo("get rows by query id");

                Console.WriteLine(Properties.Resources.GET_ROWS_BY_QUERY_ID);

                int statusCode;
                string statusMsg;
                // A nonzero status code means the query was rejected. The message is rethrown so
                // the outer catch logs it.
                string qid = dtable.AddQuery(dquery, out statusCode, out statusMsg);
                if (statusCode != 0)
                {
                    Console.WriteLine(statusMsg);
                    throw new Exception(statusMsg);
                }
                LANDETROLog.LogInfo("run the query");
                // The query runs before its count is read. The count and the paged reads below all
                // refer to the id that AddQuery returned.
                dtable.RunQuery(qid, true);
                LANDETROLog.LogInfo("after run the query");
                // This is the full number of matches, read before the 10000-row cap is applied.
                long dbcount = dtable.GetResultsCountForQuery(qid);
                LANDETROLog.LogInfo("dbcount: " + dbcount.ToString());

                // A negative count is an error code from the query run rather than a row count.
                if (dbcount < 0)
                {
                    string errMsg = string.Format(Properties.Resources.QUERY_EXECUTION_FAILED_WITH_ERROR_CODE, dbcount.ToString());
                    Console.WriteLine(errMsg);
                    throw new Exception(errMsg);
                }

                long dbRetrieved = dbcount;
                // Only the first 10000 matches are fetched; dbRetrieved keeps the true count so
                // the summary can report both. With 25000 matches, 10000 rows are loaded and the
                // summary reads 25000 against 10000.
                dbcount = (dbcount > DBRows ? DBRows : dbcount);
                LANDETROLog.LogInfo("limit record to: " + dbcount.ToString());

                Console.WriteLine(Properties.Resources.GETTING_DATA);

                LANDETROLog.LogInfo("getting data of: " + dbcount.ToString());
                DateTime date1, date2;
                // Wall-clock time of the paged fetch only. It is printed to the console as a
                // positive TimeSpan through Duration.
                date1 = DateTime.Now;
                int interval = 1000;
                var rows = new List<DRow>();
                // Rows are fetched in pages of 1000 with inclusive end indexes. For 2500 rows the
                // pages are 0-999, 1000-1999 and 2000-2499. The last page is clipped to dbcount -
                // 1.
                for (int index = 0; index < dbcount; index += interval)
                {
                    // The clip test uses a strict greater-than. For 2000 rows the page starting at
                    // 1000 ends exactly at the count and goes through the normal branch, ending at
                    // 1999.
                    if (index + interval > dbcount)
                    {
                        LANDETROLog.LogInfo(string.Format("getting: {0} to {1}", index, dbcount - 1));
                        rows.AddRange(dtable.GetResultsForQuery(qid, index, dbcount - 1));
                    }
                    else
                    {
                        LANDETROLog.LogInfo(string.Format("getting: {0} to {1}", index, index + interval - 1));
                        rows.AddRange(dtable.GetResultsForQuery(qid, index, index + interval - 1));
                    }
                }
                // The timing stops right after the last page, before any HTML is built.
                date2 = DateTime.Now;
                TimeSpan ts = date2 - date1;
                Console.WriteLine(ts.Duration());

                Console.WriteLine(Properties.Resources.DONE);

                // The console message reports the true match count, not the number of rows
                // actually fetched.
                Console.WriteLine(string.Format(Properties.Resources.QUERY_HAS_RETURNED_X_RECORDS, dbRetrieved));

                Console.WriteLine(Properties.Resources.DONE);

                LANDETROLog.LogInfo("build table rows");

                Console.WriteLine(Properties.Resources.BUILD_REPORT_TABLE_ROWS);

                // Full HTML for all fetched rows, in query order.
                StringBuilder tableRows = new StringBuilder();
                // Prefix of tableRows used for the single-layout thumbnail. It stays empty when
                // the report has no columns.
                string tableRowsForThumb = string.Empty;
                // Footer row HTML. GenerateHTMLReport itself only passes it by ref to
                // GetChartImage, which may fill it, and then into each ReportElement.
                StringBuilder footerRow = new StringBuilder();

                //In case there are report columns, then build the inital table
                //   Otherwise, just leave the table empty
                if (reportInfo.Columns.Count > 0)
                {
                    // Rows are numbered from zero, so the first row gets a plain tr and the second
                    // gets the Alternate class. The grouped layout restarts this numbering in each
                    // group.
                    for (int rowIndex = 0; rowIndex < rows.Count; rowIndex++)
                    {
                        // New row of repTable. It is filled for every report column and added to
                        // the table only after all cells are written.
                        System.Data.DataRow repRow = repTable.NewRow();
                        if (rowIndex % 2 == 0)
                        {
                            tableRows.Append("<tr>");
                        }
                        else
                        {
                            tableRows.Append("<tr class='Alternate'>");
                        }
                        // All report columns are walked, hidden and group ones included, so
                        // repTable receives every value while only visible non-group columns reach
                        // the HTML.
                        foreach (ReportColumn column in reportInfo.Columns)
                        {
                            string value = string.Empty;
                            foreach (ReportColumnDefinition columnDefinition in column.Definitions)
                            {
                                // The definition name is lowered in place on the shared
                                // ReportColumnDefinition. GetItemValue, the display-value lookup
                                // and the name checks all compare against lower-case text and
                                // depend on this.
                                columnDefinition.Name = columnDefinition.Name.ToLowerInvariant();
                                // The evaluator is built once per definition and cached on it, so
                                // later rows reuse it.
                                if (null == columnDefinition.Evaluator)
                                {
                                    // FilterApi.InitFilterEvaluator builds the evaluator from the
                                    // definition's conditions against the events table.
                                    columnDefinition.Evaluator = FilterApi.InitFilterEvaluator(columnDefinition.Conditions, dtable);
                                }
                                // The cached evaluator is cast back to FilterEvaluator, so
                                // whatever was stored on the definition must be of that type.
                                FilterEvaluator evaluator = (FilterEvaluator)columnDefinition.Evaluator;
                                DataRow row = rows[rowIndex].ToDataRow();
                                // Definitions are tried in order, and the first one whose
                                // conditions match the row supplies the cell value. If none match,
                                // the value stays empty and becomes N/A below.
                                if (evaluator.IsMatch(row))
                                {
                                    value = GetItemValue(dtinfo, columnDefinition, row);
                                    break;
                                }
                            }
                            // Whitespace-only values count as empty too. The N/A text is also
                            // stored in repTable, so in the grouped layout all rows without a
                            // value fall into one N/A group.
                            if (string.IsNullOrEmpty(value.Trim()))
                            {
                                value = Properties.Resources.NA;
                            }

                            if (!column.IsGroup && column.IsVisible)
                            {
                                // Values over 80 characters are wrapped in a div so the stylesheet
                                // can treat long cells differently. Every value is HTML-encoded in
                                // both cases.
                                if (value.Length <= 80)
                                {
                                    tableRows.AppendFormat("<td>{0}</td>", HttpUtility.HtmlEncode(value));
                                }
                                else
                                {
                                    tableRows.AppendFormat("<td><div>{0}</div></td>", HttpUtility.HtmlEncode(value));
                                }
                            }

                            // The DataTable copy stores every column, grouped and hidden ones too,
                            // so grouping and charts can read values that are not shown in the
                            // table.
                            repRow[GetSafeColumnName(column.Name)] = value;
                        }
                        // Each row ends with a line break, so the HTML holds one table row per
                        // line.
                        tableRows.AppendLine("</tr>");

                        //At 100 rows - save that touple to tableRowsForThumb
                        if (rowIndex == THUMBS_RECORDS_MAX_LIMIT)
                        {
                            tableRowsForThumb = tableRows.ToString();
                        }

                        // Rows enter repTable in query order, which is the order the grouped
                        // layout keeps within each group.
                        repTable.Rows.Add(repRow);
                    }

                    // An empty snapshot here means the report has at most 100 rows. The thumbnail
                    // then equals the full table, and SaveGeneratedReportToDisk relies on that
                    // equality to omit the "see full report" note.
                    if (string.IsNullOrEmpty(tableRowsForThumb))
                    {
                        tableRowsForThumb = tableRows.ToString();
                    }
                }

                Console.WriteLine(Properties.Resources.DONE);

                LANDETROLog.LogInfo("build table rows ended");

                #endregion

                #region build output content of layout
                List<ReportColumn> groups;
                // Group columns in report column order. Only the first one drives grouping below.
                groups = reportInfo.Columns.Where(c => c.IsGroup).ToList();

                string entriesSummary = string.Empty;

                // Exactly 10000 matches still gives the short message, because the long one needs
                // strictly more matches than the cap.
                if (dbRetrieved > DBRows)
                {
                    // The long message receives the full match count first and the capped count
                    // second, for example 25000 and then 10000.
                    entriesSummary = string.Format(Properties.Resources.CountMessageLong, dbRetrieved, dbcount);
                }
                else
                {
                    entriesSummary = string.Format(Properties.Resources.CountMessageShort, dbRetrieved);
                }

                // N/A is used only when no sort column was set. A name that failed to resolve is
                // still shown as given.
                string sortValue = string.IsNullOrEmpty(reportInfo.SortColumn) ? Properties.Resources.NA : reportInfo.SortColumn;
                // Text form of the report restrictions, placed in the {fullFilter} slot of the
                // cover page.
                string filterValue = GetFilterDescription(reportInfo.Restrictions);
                
                // A null extra filter gives N/A. Any list, even an empty one, gives the
                // DateRangeLabel text.
                string dateRangeFilter = null == extraFilter ? Properties.Resources.NA : DateRangeLabel;
                
                // Name of the account the process runs under, taken from Windows Forms system
                // information and shown as the report creator.
                string username = System.Windows.Forms.SystemInformation.UserName;


                LANDETROLog.LogInfo("process output by template");

                //Check if there are group columns
                if (groups.Count > 0)
                {
                    LANDETROLog.LogInfo("group colums >0");

                    // Only the first group column is used for grouping. Any other group columns
                    // are just hidden from the table.
                    ReportColumn currentColumn = groups[0];
                    
                    // A custom template path on the report wins when that file exists. Otherwise
                    // the group layout path is used.
                    string content = GetLayoutContent(reportInfo, GroupLayoutTemplatePath);

                    #region header

                    //start and end index for header block
                    int startIndex = content.IndexOf(groupHeaderStart);
                    // Both marker pairs must be present in the group layout. IndexOf returns -1
                    // for a missing marker, which makes Substring throw.
                    int endIndex = content.IndexOf(groupHeaderEnd) + groupHeaderEnd.Length;

                    //the template block
                    string headerBlockTemplate = content.Substring(startIndex, endIndex - startIndex);

                    //the content without the tags
                    string headerBlockContent = headerBlockTemplate.Replace(groupHeaderStart, "").Replace(groupHeaderEnd, "");

                    #endregion

                    #region body

                    //start and end index for body block
                    int startBodyBlock = content.IndexOf(groupBodyStart);
                    // The repeat block is cut the same way as the header block. Both of its
                    // markers must be present, or Substring throws.
                    int endBodyBlock = content.IndexOf(groupBodyEnd) + groupBodyEnd.Length;

                    //the template block
                    string bodyBlockTemplate = content.Substring(startBodyBlock, endBodyBlock - startBodyBlock);

                    //the content without the tags
                    string bodyBlockContent = bodyBlockTemplate.Replace(groupBodyStart, "").Replace(groupBodyEnd, "");

                    #endregion

                    //Order the values based on the group column
                    List<GroupObject> orderedValues = repTable.AsEnumerable().GroupBy(row => row.Field<string>(GetSafeColumnName(currentColumn.Name)))
                          .OrderBy(grp => grp.Key).Select(grp => new GroupObject()
                          { Id = grp.Key, Value = grp.Count() }).ToList();

                    StringBuilder groupItemContainers = new StringBuilder(orderedValues.Count());

                    // orderedValues holds one GroupObject per distinct string in the first group
                    // column, sorted by that string with the default string comparer, and each one
                    // records the row count. Values B, A, B give A with 1 and then B with 2, so
                    // containers 0 and 1 belong to A and B.
                    for (int index = 0; index < orderedValues.Count(); index++)
                    {
                        // Each group gets numbered placeholders. SaveGeneratedReportToDisk later
                        // replaces [groupHeaderN] and [groupBodyN] by the group element at index
                        // N, so the order here must match groupElements.
                        groupItemContainers.AppendLine(string.Format("<div class='groupItem'>[groupHeader{0}] [groupBody{0}]</div>", index));
                    }

                    //Remove the tags for the templates
                    content = content.Replace(headerBlockTemplate, "");
                    // The header block is removed outright, because headers come back through the
                    // [groupHeaderN] placeholders inside each container. The body block is
                    // replaced by the containers themselves. Replace acts on every copy of the
                    // block text in the page.
                    content = content.Replace(bodyBlockTemplate, groupItemContainers.ToString());

                    // One ReportElement per group, in the same order as orderedValues and as the
                    // numbered containers.
                    List<ReportElement> groupElements = new List<ReportElement>(orderedValues.Count);

                    // For each group, both the group column's display name and the group value are
                    // HTML-encoded before they go into the header template.
                    foreach (GroupObject value in orderedValues)
                    {
                        //Apply the header template block
                        string currentHeaderValue = headerBlockContent.Replace("{headerLabel}", HttpUtility.HtmlEncode(currentColumn.Name)).Replace("{headerValue}", HttpUtility.HtmlEncode(value.Id));

                        //Get just the records(rows) that match this group
                        string filterVal = string.Format("{0} = '{1}'", GetSafeColumnName(currentColumn.Name), (value.Id ?? string.Empty).Replace("'", "''"));
                        // The filter doubles single quotes for DataTable expression syntax, so the
                        // value it's becomes 'it''s'. A null key becomes an empty string. For a
                        // group column named Event ID and the value 4624, the expression is
                        // Event_ID = '4624'. Select returns the matching rows in table order.
                        System.Data.DataRow[] groupRows = repTable.Select(filterVal);

                        // Each group gets its own rows buffer, so the ref passed to GetChartImage
                        // can replace this group's rows without touching any other group.
                        var tRows = new StringBuilder();

                        //Output the first set of rows
                        if (groupRows.Count() > 0)
                        {
                            // Striping restarts at zero for each group, so every group begins with
                            // a plain row.
                            for (int rowIndex = 0; rowIndex < groupRows.Count(); rowIndex++)
                            {
                                if (rowIndex % 2 == 0)
                                {
                                    tRows.Append("<tr>");
                                }
                                else
                                {
                                    tRows.Append("<tr class='Alternate'>");
                                }
                                // Cells follow report column order and skip hidden and group
                                // columns, the same filter the ungrouped table uses.
                                foreach (ReportColumn column in reportInfo.Columns)
                                {
                                    if (column.IsVisible && !column.IsGroup)
                                    {
                                        string cellValue = string.Empty;
                                        // Values are read back from repTable as strings. Cells
                                        // already stored as N/A pass the empty check unchanged.
                                        cellValue = groupRows[rowIndex][GetSafeColumnName(column.Name)].ToString();
                                        if (string.IsNullOrEmpty(cellValue.Trim()))
                                        {
                                            cellValue = Properties.Resources.NA;
                                        }
                                        if (cellValue.Length <= 80)
                                        {
                                            tRows.AppendFormat("<td>{0}</td>", HttpUtility.HtmlEncode(cellValue));
                                        }
                                        else
                                        {
                                            tRows.AppendFormat("<td><div>{0}</div></td>", HttpUtility.HtmlEncode(cellValue));
                                        }
                                    }
                                }

                                tRows.AppendLine("</tr>");
                            }
                        }

                        // Both slots stay empty unless a chart is configured.
                        string chartTop = string.Empty;
                        string chartBottom = string.Empty;
                        if (reportInfo.ChartInfo != null)
                        {
                            // The chart call takes the rows and footer by ref and may rewrite
                            // them. footerRow is shared across all groups rather than reset per
                            // group.
                            string chartImage = GetChartImage(reportInfo, groupRows, ref tRows, ref footerRow);

                            // Only Top and Bottom place the chart. The image is built for any
                            // position, but any other position leaves both slots empty.
                            if (reportInfo.ChartInfo.Position == ChartPosition.Top)
                            {
                                chartTop = chartImage;
                            }
                            else if (reportInfo.ChartInfo.Position == ChartPosition.Bottom)
                            {
                                chartBottom = chartImage;
                            }
                        }

                        LANDETROLog.LogInfo("add new report element");

                        // The arguments in order are the filled header, the body template, the top
                        // chart, the header cells, this group's rows, the shared footer and the
                        // bottom chart. A non-empty body template is how SaveGeneratedReportToDisk
                        // tells grouped elements from the single-layout one.
                        ReportElement group = new ReportElement(currentHeaderValue, bodyBlockContent,
                            chartTop, tableHeaderCells.ToString(), tRows.ToString(), footerRow.ToString(),
                            chartBottom);
                        groupElements.Add(group);
                    }

                    LANDETROLog.LogInfo("do the save 1");
                    // Saves the page with the numbered containers still in it. The save step swaps
                    // each container's placeholders for the matching element.
                    SaveGeneratedReportToDisk(content, outputPath,
                        reportInfo.Name, entriesSummary, reportInfo.Description,
                        groupElements, username, sortValue, dateRangeFilter, filterValue);
                }
                else
                {
                    LANDETROLog.LogInfo("single layout");

                    // Same custom-template rule as the grouped branch, with the single layout as
                    // the fallback.
                    string content = GetLayoutContent(reportInfo, LayoutTemplatePath);

                    string chartTop = string.Empty;
                    string chartBottom = string.Empty;
                    if (reportInfo.ChartInfo != null)
                    {
                        // Select with no filter hands every repTable row to the chart. tableRows
                        // is passed by ref and may be rewritten, while tableRowsForThumb keeps the
                        // string captured before this call.
                        string chartImage = GetChartImage(reportInfo, repTable.Select(), ref tableRows, ref footerRow);

                        if (reportInfo.ChartInfo.Position == ChartPosition.Top)
                        {
                            chartTop = chartImage;
                        }
                        else if (reportInfo.ChartInfo.Position == ChartPosition.Bottom)
                        {
                            chartBottom = chartImage;
                        }
                    }

                    LANDETROLog.LogInfo("init single report instance");

                    // In the single layout, the thumbnail row set is passed separately. The
                    // grouped constructor above takes no thumbnail rows, so grouped thumbnails
                    // drop their bodies instead.
                    ReportElement group = new ReportElement(
                        string.Empty, string.Empty,
                        chartTop, tableHeaderCells.ToString(),
                        tableRows.ToString(), tableRowsForThumb,
                        footerRow.ToString(), chartBottom
                        );

                    LANDETROLog.LogInfo("do the save 2");
                    // The single element goes into a one-item list, so SaveGeneratedReportToDisk
                    // handles both layouts with the same loop.
                    SaveGeneratedReportToDisk(content, outputPath,
                        reportInfo.Name, entriesSummary, reportInfo.Description,
                        new List<ReportElement>(1) { group }, username, sortValue, dateRangeFilter, filterValue);
                }

                #endregion
                LANDETROLog.LogInfo("Exit GenerateHTMLReport");
                // The server-side query is removed only on success. When an exception is thrown,
                // it stays registered.
                dtable.RemoveQuery(qid);
                LANDETROLog.LogInfo("Removed report query.");
                return true;
            }
            catch (Exception e)
            {
                LANDETROLog.LogException(e);
                // Only a fixed failure message goes to the console. The details are in the log.
                Console.WriteLine(Properties.Resources.HTML_GENERATION_CRASHED);
                // Using throw e resets the stack trace. The exception has already been logged with
                // its original trace.
                throw e;
            }
        }

        /// <summary>
        /// Null and empty lists both give N/A. Otherwise each restriction adds its display text
        /// followed by one space, so restrictions A and B give "A B " with a trailing space.
        /// </summary>
        private static string GetFilterDescription(List<FilterLine> restrictions)
        {
            if (null == restrictions)
            {
                return Properties.Resources.NA;
            }
            else
            {
                if (restrictions.Count <= 0)
                {
                    return Properties.Resources.NA;
                }
                // The last restriction is flagged so its display text can differ, for example by
                // omitting a trailing connector.
                StringBuilder builder = new StringBuilder(restrictions.Count);
                for (int index = 0; index < restrictions.Count; index++)
                {
                    builder.AppendFormat("{0} ", restrictions[index].GetDisplayValue(index == restrictions.Count - 1));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Trimming comes first, so " Event ID " becomes Event_ID. Only spaces and colons are
        /// changed. A colon is dropped rather than replaced, so A:B becomes AB, and characters such
        /// as hyphens or dots pass through unchanged.
        /// </summary>
        private static string GetSafeColumnName(string columnName)
        {
            // This maps "Event ID: Code" to "Event_ID_Code". It must stay in step with every place
            // that indexes repTable by column name.
            return columnName.Trim().Replace(" ", "_").Replace(":", "");
        }

        // saves the html code of the report in the specified filePath along with its thumbnail
        private static void SaveGeneratedReportToDisk(string reportTemplate, string filePath,
            string title, string subtitle, string description, List<ReportElement> groupElements,
            string creator, string sortByColumn, string dateRangeFilter, string fullFilter)
        {
            // A copy of the raw layout is taken before any placeholder is filled, so the thumbnail
            // is built from the same template.
            string thumbDocument = reportTemplate;

            Console.WriteLine(Properties.Resources.SAVING_LOGO);

            //Copy the report logo
            string logoDestinationPath = Path.Combine(Path.GetDirectoryName(filePath),
                Path.GetFileName(Config.ReportsLogoPath));

            // The logo is copied only once per output folder, and an existing copy is never
            // overwritten.
            if (File.Exists(Config.ReportsLogoPath) && !File.Exists(logoDestinationPath))
            {
                // File.Copy is called without overwrite. The existence test just before it keeps
                // it from failing when a copy is already there.
                File.Copy(Config.ReportsLogoPath, logoDestinationPath);
            }

            Console.WriteLine(Properties.Resources.SAVE_REPORT_TO_DISK);

            // The report's own file name without extension becomes the page title in {fileTitle}.
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            string thumbPath = ReportHelper.GetThumbPath(filePath);

            using (StreamWriter sw = new StreamWriter(filePath, false, Encoding.UTF8))
            {
                // Cover values go in first, before any group text is inserted into the page.
                BuildCoverPage(ref reportTemplate, fileName, title, subtitle, description, creator, DateTime.Now, sortByColumn, dateRangeFilter, fullFilter);

                // With no elements the loop below never runs, so the details slot is cleared here
                // instead.
                if (groupElements.Count() == 0)
                {
                    reportTemplate = reportTemplate.Replace("{detailsForThumbs}", string.Empty);
                }
                for (int count = 0; count < groupElements.Count(); count++)
                {
                    // The closing bracket is part of the placeholder, so [groupHeader1] never
                    // matches inside [groupHeader10].
                    reportTemplate = reportTemplate.Replace(
                        string.Format("[groupHeader{0}]", count), groupElements[count].GroupHeader);

                    // Only elements that carry a chart image mark the body. A report with no chart
                    // keeps its plain body tag.
                    if (!string.IsNullOrEmpty(groupElements[count].ChartTop) || !string.IsNullOrEmpty(groupElements[count].ChartBottom))
                    {
                        // The has-graphic class is added only once, because later calls no longer
                        // find a plain <body> tag.
                        reportTemplate = reportTemplate.Replace("<body>", "<body class=\"has-graphic\">");
                    }

                    // An element with no body template is the single-layout case. Its placeholders
                    // sit directly in the page, not inside a [groupBodyN] block.
                    if (string.IsNullOrEmpty(groupElements[count].GroupBodyTemplate))
                    {
                        // In the single layout these slots are replaced across the whole page, so
                        // every copy of a slot receives the same text.
                        reportTemplate = reportTemplate.Replace("{chartTop}", groupElements[count].ChartTop);
                        reportTemplate = reportTemplate.Replace("{tableHeaderCells}", groupElements[count].HeaderCells);
                        reportTemplate = reportTemplate.Replace("{tableRows}", groupElements[count].TableRows);
                        reportTemplate = reportTemplate.Replace("{tableTotal}", groupElements[count].FooterRow);
                        reportTemplate = reportTemplate.Replace("{chartBottom}", groupElements[count].ChartBottom);
                    }
                    else
                    {
                        // The body template is filled per group and then placed in that group's
                        // own [groupBodyN] container, so each group gets its own chart, rows and
                        // footer.
                        string bodyBlock = groupElements[count].GroupBodyTemplate;
                        bodyBlock = bodyBlock.Replace("{chartTop}", groupElements[count].ChartTop);
                        bodyBlock = bodyBlock.Replace("{tableHeaderCells}", groupElements[count].HeaderCells);
                        bodyBlock = bodyBlock.Replace("{tableRows}", groupElements[count].TableRows);
                        bodyBlock = bodyBlock.Replace("{tableTotal}", groupElements[count].FooterRow);
                        bodyBlock = bodyBlock.Replace("{chartBottom}", groupElements[count].ChartBottom);
                        reportTemplate = reportTemplate.Replace(
                            string.Format("[groupBody{0}]", count), bodyBlock);
                    }

                    // Cleared on every pass. After the first pass nothing is left to replace, so
                    // the later calls change nothing.
                    reportTemplate = reportTemplate.Replace("{detailsForThumbs}", string.Empty);
                }
                // The full page is written in one call after all replacements are done.
                sw.Write(reportTemplate);
            }

            //Save a thumbnail version
            using (StreamWriter sw = new StreamWriter(thumbPath, false, Encoding.UTF8))
            {
                // The thumbnail starts from the untouched copy and gets its own cover page, with
                // DateTime.Now read again.
                BuildCoverPage(ref thumbDocument, fileName, title, subtitle, description, creator, DateTime.Now, sortByColumn, dateRangeFilter, fullFilter);

                if (groupElements.Count() == 0)
                {
                    thumbDocument = thumbDocument.Replace("{detailsForThumbs}", string.Empty);
                }

                // Same walk over the elements as for the full file, with the thumbnail rules for
                // rows and for the details note.
                for (int count = 0; count < groupElements.Count(); count++)
                {
                    thumbDocument = thumbDocument.Replace(
                        string.Format("[groupHeader{0}]", count), groupElements[count].GroupHeader);

                    if (!string.IsNullOrEmpty(groupElements[count].ChartTop) || !string.IsNullOrEmpty(groupElements[count].ChartBottom))
                    {
                        thumbDocument = thumbDocument.Replace("<body>", "<body class=\"has-graphic\">");
                    }

                    // Single-layout element: the same slots are filled, but {tableRows} receives
                    // the thumbnail rows.
                    if (string.IsNullOrEmpty(groupElements[count].GroupBodyTemplate))
                    {
                        thumbDocument = thumbDocument.Replace("{chartTop}", groupElements[count].ChartTop);
                        thumbDocument = thumbDocument.Replace("{tableHeaderCells}", groupElements[count].HeaderCells);
                        // The thumbnail uses the truncated row set. When it equals the full rows,
                        // no truncation happened and the details note is removed.
                        thumbDocument = thumbDocument.Replace("{tableRows}", groupElements[count].TableRowsForThumb);
                        thumbDocument = thumbDocument.Replace("{tableTotal}", groupElements[count].FooterRow);
                        thumbDocument = thumbDocument.Replace("{chartBottom}", groupElements[count].ChartBottom);

                        // Plain string equality decides the note. Equal row sets mean the
                        // thumbnail already shows every row.
                        if (groupElements[count].TableRowsForThumb == groupElements[count].TableRows)
                        {
                            thumbDocument = thumbDocument.Replace("{detailsForThumbs}", string.Empty);
                        }
                        else
                        {
                            // DetailsForThumbs receives the row limit, the full path of the report
                            // and its file name, in that order.
                            string detailsForThumbsString = string.Format(Properties.Resources.DetailsForThumbs,
                                THUMBS_RECORDS_MAX_LIMIT, filePath, Path.GetFileName(filePath));
                            thumbDocument = thumbDocument.Replace("{detailsForThumbs}", detailsForThumbsString);
                        }
                    }
                    else
                    {
                        // In grouped layouts the thumbnail shows group headers only. Every body is
                        // blanked and the details note always points to the full file. The
                        // bodyBlock built above is not used.
                        string bodyBlock = groupElements[count].GroupBodyTemplate;
                        bodyBlock = bodyBlock.Replace("{chartTop}", groupElements[count].ChartTop);
                        bodyBlock = bodyBlock.Replace("{tableHeaderCells}", groupElements[count].HeaderCells);
                        bodyBlock = bodyBlock.Replace("{tableRows}", groupElements[count].TableRows);
                        bodyBlock = bodyBlock.Replace("{tableTotal}", groupElements[count].FooterRow);
                        bodyBlock = bodyBlock.Replace("{chartBottom}", groupElements[count].ChartBottom);

                        string detailsForThumbsString = string.Format(Properties.Resources.DetailsForThumbs,
                            THUMBS_RECORDS_MAX_LIMIT, filePath, Path.GetFileName(filePath));

                        // Grouped thumbnails always get the details note, whatever the number of
                        // rows.
                        thumbDocument = thumbDocument.Replace("{detailsForThumbs}", detailsForThumbsString);
                        // The group's body container is emptied, so each groupItem container in
                        // the thumbnail keeps only its header.
                        thumbDocument = thumbDocument.Replace(
                            string.Format("[groupBody{0}]", count), string.Empty);
                    }
                }
                sw.Write(thumbDocument);
            }

            Console.WriteLine(Properties.Resources.DONE);
        }

        /// <summary>
        /// Fills the cover-page slots in doc and hands the result back through the ref.
        /// HttpUtility.HtmlEncode returns null for null input, and string.Replace with a null
        /// replacement removes the slot, so a null title, creator, sort name or filter simply
        /// vanishes from the page.
        /// </summary>
        private static void BuildCoverPage(ref string doc, string fileName, string title, string subtitle, string description,
            string creator, DateTime dateTime, string sortByColumn, string dateRangeFilter, string fullFilter)
        {
            // Encoding keeps characters such as < and & in the file name as visible text instead
            // of markup.
            doc = doc.Replace("{fileTitle}", HttpUtility.HtmlEncode(fileName));
            doc = doc.Replace("{title}", HttpUtility.HtmlEncode(title));
            // The subtitle and date range are inserted without HTML-encoding. They come from
            // resource formats, and the date range from DateRangeLabel.
            doc = doc.Replace("{subtitle}", subtitle);
            // The text is encoded first and the newlines are converted afterwards, so the inserted
            // <br/> tags stay real markup.
            doc = doc.Replace("{description}", (HttpUtility.HtmlEncode(description) ?? string.Empty).Replace("\n", "<br/>"));
            doc = doc.Replace("{creator}", HttpUtility.HtmlEncode(creator));
            // Only the date is shown, in the short date format from FormatUtils. The time of
            // generation does not appear.
            doc = doc.Replace("{currentDate}", dateTime.ToString(FormatUtils.DateFormatShort));
            doc = doc.Replace("{sortBy}", HttpUtility.HtmlEncode(sortByColumn));
            doc = doc.Replace("{dateRange}", dateRangeFilter);
            doc = doc.Replace("{fullFilter}", HttpUtility.HtmlEncode(fullFilter));
        }

        /// <summary>
        /// Chart event handler that relabels each point as its argument followed by its share of
        /// pieSum.
        /// </summary>
        private static void chart_CustomDrawSeriesPoint(object sender, CustomDrawSeriesPointEventArgs e)
        {
            // pieSum is a static field set outside this handler. It must be nonzero before the
            // chart draws; otherwise the percentages come out as infinity or NaN. For example, a
            // point value of 25 with a sum of 200 gives 12.50%.
            double percentage = e.SeriesPoint.Values[0] * 100 / pieSum;
            // The format ##0.00 always prints at least one integer digit and two decimals, so 5
            // gives 5.00 and 0.5 gives 0.50. The argument is turned into text by string
            // concatenation.
            e.LabelText = e.SeriesPoint.Argument + ": " + percentage.ToString("##0.00") + "%";
        }

        /// <summary>
        /// Returns the layout text to fill: a report-specific template when one is set and found,
        /// otherwise the default path the caller passes.
        /// </summary>
        private static string GetLayoutContent(ReportHeader reportInfo, string defaultPath)
        {
            string result = string.Empty;
            // A custom template path is used only when that file exists. Otherwise the default
            // layout is loaded without any error.
            if (string.IsNullOrEmpty(reportInfo.TemplatePath))
            {
                result = ReportUtils.LoadLayoutTemplate(defaultPath);
            }
            else if (File.Exists(reportInfo.TemplatePath.Trim()))
            {
                // The path is trimmed before both the existence check and the load. A path of
                // spaces only is not caught by IsNullOrEmpty, fails File.Exists after trimming,
                // and falls back to the default.
                result = ReportUtils.LoadLayoutTemplate(reportInfo.TemplatePath.Trim());
            }
            else
            {
                result = ReportUtils.LoadLayoutTemplate(defaultPath);
            }

            return result;
        }

        /// <summary>
        /// This returns the top values, taking whole ties together, so the result can exceed 10.
        /// For example, values 9,9,...,9 (12 of them) all return.
        /// </summary>
        private static List<ChartObject> SortChartSource(List<ChartObject> chartSource)
        {
            // The input list is copied, so removals happen on the copy and the caller's list is
            // not changed. Values 7,7,7,5,5,5,5,5,4,4,4,2 take three passes: three 7s (count 3),
            // five 5s (count 8), three 4s (count 11), and then the loop stops with 11 items.
            // Results come out by descending value, with ties in input order. An empty input gives
            // an empty list.
            var result = new List<ChartObject>(10);
            var remaining = new List<ChartObject>(chartSource);
            int itemCount = 0;
            // The limit is checked only between tie blocks, so one block can carry the count from
            // below ten to well above it.
            while (itemCount < 10 && remaining.Count() > 0)
            {
                // Ties at the current maximum are moved as a block so equal values are never split
                // across the cutoff.
                int max = remaining.Max(cs => cs.Value);
                List<ChartObject> maxInstances = remaining.Where(cs => cs.Value == max).ToList();

                result.AddRange(maxInstances);
                // Every item at the current maximum is removed, so the next pass finds the next
                // lower value and never sees a value twice.
                remaining.RemoveAll(cs => cs.Value == max);
                itemCount += maxInstances.Count;
            }

            return result;
        }

        /// <summary>
        /// Builds the display text for one matched definition. The switch on NameType produces a
        /// raw value, the configured display mapping may relabel it, and a few placeholder values
        /// become N/A. The caller turns an empty result into N/A.
        /// </summary>
        private static string GetItemValue(DTableInfo dtinfo, ReportColumnDefinition definition, DataRow sibling)
        {
            string value = string.Empty;

            switch (definition.NameType)
            {
                case NameMappingType.Normal:
                    // A column the row lacks leaves the value empty, which the caller then shows
                    // as N/A.
                    if (sibling.HasCol(definition.Name))
                    {
                        // The column number indexes dtinfo.Columns to read the column's storage
                        // type and subtype.
                        short colNo = dtinfo.GetColNoByName(definition.Name);
                        // A raw column (no subtype) is returned as stored, except that raw
                        // DateTime values use the long date format. Date and Time subtypes use the
                        // short formats, and any other subtype yields an empty string.
                        if (dtinfo.Columns[colNo].SubType == SubTypeCode.None)
                        {
                            value = sibling.GetValue(definition.Name).ToString();
                            if (dtinfo.Columns[colNo].Type == TypeCode.DateTime)
                            {
                                // The DateTime cast relies on the value converting to DateTime,
                                // which is what the column's type says it holds.
                                DateTime dt = (DateTime)sibling.GetValue(definition.Name);
                                value = dt.ToString(FormatUtils.DateFormatLong);
                            }
                        }
                        else
                        {
                            switch (dtinfo.Columns[colNo].SubType)
                            {
                                // Date and Time subtypes are both read as DateTime and differ only
                                // in the format applied.
                                case SubTypeCode.Date:
                                    DateTime dt1 = (DateTime)sibling.GetValue(definition.Name);
                                    value = dt1.ToString(FormatUtils.DateFormatShort);
                                    break;
                                case SubTypeCode.Time:
                                    DateTime dt2 = (DateTime)sibling.GetValue(definition.Name);
                                    value = dt2.ToString(FormatUtils.TimeFormatShort);
                                    break;
                                default:
                                    // Subtypes other than None, Date and Time give an empty
                                    // string, which the caller then shows as N/A.
                                    value = "";
                                    break;
                            }
                        }
                    }
                    break;
                // A constant definition shows its own name as the value for every row it matches.
                case NameMappingType.Constant:
                    value = definition.Name;
                    break;
                // Special names are compared case-insensitively and tried in a fixed order. A name
                // that matches none of them leaves the value empty.
                case NameMappingType.Special:
                    if (definition.Name.ToLowerInvariant() == SpecialColumnItems.Occured.ToLowerInvariant())
                    {
                        value = GetOccured(sibling);
                    }
                    else if (definition.Name.ToLowerInvariant() == SpecialColumnItems.UserManagingAccounts.ToLowerInvariant())
                    {
                        value = GetUserManagingAccounts(sibling);
                    }
                    else if (definition.Name.ToLowerInvariant() == SpecialColumnItems.UserIdentification.ToLowerInvariant())
                    {
                        value = GetUserIdentification(sibling);
                    }
                    else if (definition.Name.ToLowerInvariant() == SpecialColumnItems.UserManagingGroups.ToLowerInvariant())
                    {
                        value = GetUserManagingGroups(sibling);
                    }
                    else if (definition.Name.ToLowerInvariant() == SpecialColumnItems.FullyQualifiedUserName.ToLowerInvariant())
                    {
                        // FullyQualifiedUserName and ByUser both go through GetByUser, so the two
                        // columns show the same text.
                        value = GetByUser(sibling);
                    }
                    else if (definition.Name.ToLowerInvariant() == SpecialColumnItems.Operation.ToLowerInvariant())
                    {
                        value = GetOperation(sibling);
                    }
                    else if (definition.Name.ToLowerInvariant() == SpecialColumnItems.Description.ToLowerInvariant())
                    {
                        // The descriptions table is loaded lazily on the first special column that
                        // needs it, and it stays loaded for the rest of the process.
                        if (m_isDescriptionInitialized)
                        {
                            // false asks for the description without the event id suffix. The
                            // DescriptionAndEventID branch below passes true.
                            value = GetDescription(sibling, false);
                        }
                        else
                        {
                            InitializeDescriptionTable();
                            value = GetDescription(sibling, false);
                        }
                    }
                    else if (definition.Name.ToLowerInvariant() == SpecialColumnItems.DescriptionAndEventID.ToLowerInvariant())
                    {
                        if (m_isDescriptionInitialized)
                        {
                            // true appends the event id in parentheses. A row without an event id
                            // column gets the N/A suffix instead.
                            value = GetDescription(sibling, true);
                        }
                        else
                        {
                            InitializeDescriptionTable();
                            value = GetDescription(sibling, true);
                        }
                    }
                    else if (definition.Name.ToLowerInvariant() == SpecialColumnItems.Account.ToLowerInvariant())
                    {
                        value = GetAccount(sibling);
                    }
                    else if (definition.Name.ToLowerInvariant() == SpecialColumnItems.ByUser.ToLowerInvariant())
                    {
                        value = GetByUser(sibling);
                    }
                    else if (definition.Name.ToLowerInvariant() == SpecialColumnItems.EventDescription.ToLowerInvariant())
                    {
                        value = GetEventDescription(sibling);
                    }
                    else if (definition.Name.ToLowerInvariant() == SpecialColumnItems.Uptime.ToLowerInvariant())
                    {
                        value = GetUptime(sibling);
                    }
                    else if (definition.Name.ToLowerInvariant() == SpecialColumnItems.CallerUserName.ToLowerInvariant())
                    {
                        value = GetCallerUserName(sibling);
                    }
                    else if (definition.Name.ToLowerInvariant() == SpecialColumnItems.SystemTime.ToLowerInvariant())
                    {
                        value = GetSystemTime(sibling);
                    }
                    else if (definition.Name.ToLowerInvariant() == SpecialColumnItems.SharePointOperation.ToLowerInvariant())
                    {
                        if (m_isDescriptionInitialized)
                        {
                            // The SharePoint columns read the descriptions table as well, so they
                            // need the same lazy load before the first lookup.
                            value = GetSharePointOperation(sibling);
                        }
                        else
                        {
                            InitializeDescriptionTable();
                            value = GetSharePointOperation(sibling);
                        }
                    }
                    else if (definition.Name.ToLowerInvariant() == SpecialColumnItems.SharePointObject.ToLowerInvariant())
                    {
                        if (m_isDescriptionInitialized)
                        {
                            value = GetSharePointObject(sibling);
                        }
                        else
                        {
                            InitializeDescriptionTable();
                            value = GetSharePointObject(sibling);
                        }
                    }
                    else if (definition.Name.ToLowerInvariant() == SpecialColumnItems.DistinctHour.ToLowerInvariant())
                    {
                        // The distinct hour, week and month columns reduce the row date to coarse
                        // labels, so rows in the same period share one value for grouping.
                        value = GetDistinctHour(sibling);
                    }
                    else if (definition.Name.ToLowerInvariant() == SpecialColumnItems.DistinctWeek.ToLowerInvariant())
                    {
                        value = GetDistinctWeek(sibling);
                    }
                    else if (definition.Name.ToLowerInvariant() == SpecialColumnItems.DistinctMonth.ToLowerInvariant())
                    {
                        value = GetDistinctMonth(sibling);
                    }
                    else if (definition.Name.ToLowerInvariant() == SpecialColumnItems.TrapData.ToLowerInvariant())
                    {
                        value = GetTrapData(sibling);
                    }
                    break;
            }

            // Configured display mappings are applied after the special-column logic, so they can
            // relabel computed values as well.
            if (FilteringConfig.HasDisplayValue(definition.Name.ToLowerInvariant(), value))
            {
                // Both the lookup and the replacement use the lowered definition name and the
                // value in hand. This runs before the N/A checks below, so a mapping that rewrites
                // -1 or a bare - keeps those checks from matching.
                value = FilteringConfig.GetDisplayValue(definition.Name.ToLowerInvariant(), value);
            }

            // Event id -1, logon type 0 and a bare "-" mean no value, and are shown as N/A.
            if (definition.Name.ToLowerInvariant() == "event id" && value == "-1")
            {
                value = Properties.Resources.NA;
            }

            if (definition.Name.ToLowerInvariant() == "logon type" && value == "0")
            {
                value = Properties.Resources.NA;
            }

            if (value == "-")
            {
                value = Properties.Resources.NA;
            }

            return value;
        }

        /// <summary>
        /// Fetches the descriptions table from the report database and sets the flag. Each call
        /// fetches again. GetItemValue calls it only while the flag is false.
        /// </summary>
        private static void InitializeDescriptionTable()
        {
            m_descriptionDB = CommonUtils.Reporter.Utils.ReportDB;
            // The description table comes from the shared report database, not from the database
            // being reported on.
            m_tableDescriptions = m_descriptionDB.GetTable(m_descriptionsTableName);
            m_isDescriptionInitialized = true;
        }

        /// <summary>
        /// This returns true only when there are columns and the chart does not use the default or
        /// chart-data table layout.
        /// </summary>
        private static bool UseQueryData(ReportHeader reportInfo)
        {
            // A report with no columns gives false whatever its chart settings.
            if (reportInfo.Columns.Count > 0)
            {
                if (reportInfo.ChartInfo != null)
                {
                    if (string.IsNullOrEmpty(reportInfo.ChartInfo.TableLayout) ||
                        reportInfo.ChartInfo.TableLayout == TableLayoutItems.TableChartData)
                    {
                        return false;
                    }
                }
                return true;
            }

            return false;
        }

        #endregion

        #region special column replacements items store procedures

        /// <summary>
        /// Builds date-and-time text from the row's date and time columns, both read as DateTime.
        /// The date uses the short date format and the time the short time format, and both strings
        /// fill DateTimePatternShort. No date column gives N/A. A date without a time column gives
        /// the date with N/A in the time slot.
        /// </summary>
        private static string GetOccured(DataRow sibling)
        {
            // These locals hold the column names at first and are then reused to hold the
            // formatted text.
            string occureddate = "date";
            string occuredtime = "time";
            string value = Properties.Resources.NA;
            if (sibling.HasCol(occureddate))
            {
                occureddate = ((DateTime)sibling.GetValue(occureddate)).ToString(FormatUtils.DateFormatShort);
                if (sibling.HasCol(occuredtime))
                {
                    occuredtime = ((DateTime)sibling.GetValue(occuredtime)).ToString(FormatUtils.TimeFormatShort);
                    value = string.Format(FormatUtils.DateTimePatternShort, occureddate, occuredtime);
                }
                else
                {
                    value = string.Format(FormatUtils.DateTimePatternShort, occureddate, Properties.Resources.NA);
                }
            }
            return value;
        }

        /// <summary>
        /// Returns the fixed label System Time for the listed ids, and an empty string for any
        /// other id or for a row with no event id column. GetItemValue shows the empty result as
        /// N/A.
        /// </summary>
        private static string GetSystemTime(DataRow sibling)
        {
            string systemTime = "System Time"; //we don't need a value for this field
            // These are the two ids that GetDescription labels as a change of the system time.
            int[] systemTimeEventIds = new int[] { 520, 4616 };
            string returnValue = string.Empty;

            if (sibling.HasCol(m_eventID))
            {
                // The casts assume the event id column holds int values, and the domain and user
                // columns hold strings. A different stored type throws InvalidCastException.
                int eventId = (int)sibling.GetValue(m_eventID);
                if (systemTimeEventIds.Contains(eventId))
                {
                    returnValue = systemTime;
                }
            }

            return returnValue;
        }

        private static string GetCallerUserName(DataRow sibling)
        {
            string field1_1 = "client domain";
            string field1_2 = "client user name";
            string field2_1 = "subject domain name";
            string field2_2 = "subject user name";

            int[] eventIds1 = { 517 };
            int[] eventIds2 = { 1102 };

            string valuePattern = "{0}\\{1}";

            string returnValue = string.Empty;

            if (sibling.HasCol(m_eventID))
            {
                int eventId = (int)sibling.GetValue(m_eventID);
                if (eventIds1.Contains(eventId))
                {
                    if (sibling.HasCol(field1_1))
                    {
                        string domain = (string)sibling.GetValue(field1_1);
                        if (sibling.HasCol(field1_2))
                        {
                            string user = (string)sibling.GetValue(field1_2);
                            returnValue = string.Format(valuePattern, domain, user);
                        }
                    }
                }
                else if (eventIds2.Contains(eventId))
                {
                    if (sibling.HasCol(field2_1))
                    {
                        string domain = (string)sibling.GetValue(field2_1);
                        if (sibling.HasCol(field2_2))
                        {
                            string user = (string)sibling.GetValue(field2_2);
                            returnValue = string.Format(valuePattern, domain, user);
                        }
                    }
                }
            }
            return returnValue;
        }

        private static string GetUserManagingAccounts(DataRow sibling)
        {
            // :: fields
            // caller domain
            string field1_1 = "caller domain";
            // caller user name
            string field1_2 = "caller user name";
            // subject domain name
            string field2_1 = "subject domain name";
            // subject user name
            string field2_2 = "subject user name";
            // new domain
            string field3_1 = "new domain";
            // new account name
            string field3_2 = "new account name";
            // target domain
            string field4_1 = "target domain";
            // target account name
            string field4_2 = "target account name";
            // target domain name
            string field5_1 = "target domain name";
            // target user name
            string field5_2 = "target user name";

            // event ids
            int[] eventIds1 =
                {
                    624, //624: A user account was created.
                    626, //626: A user account was enabled.
                    629, //629: User Account Disabled
                    630, //630: User Account Deleted
                    642, //642: A user account was changed.
                    671, //671: User Account Unlocked
                    685, //685: The name of an account was changed
                };

            int[] eventIds2 =
                {
                    4720, //4720: A user account was created.
                    4722, //4722: A user account was enabled.
                    4725, //4725: A user account was disabled.
                    4726, //4726: A user account was deleted.
                    4738, //4738: A user account was changed.
                    4767, //4767: A user account was unlocked.
                    4781, //4781: The name of an account was changed
                };

            int[] eventIds3 =
                {
                    645, //645: A computer account was created
                };

            int[] eventIds4 =
                {
                    672, //672: Authentication ticket granted.
                    646, //646: Computer Account Changed
                    647, //647: Computer Account Deleted
                };

            int[] eventIds5 =
                {
                    4741, //4741: A computer account was created.
                    4742, //4742: A computer account was changed.
                    4743, //4743: A computer account was deleted.
                    4768, //4768: A Kerberos authentication ticket (TGT) was requested.
                };

            string valuePattern = "{0}\\{1}"; //parameters: $field_domain$\$field_user$

            string returnValue = string.Empty;

            if (sibling.HasCol(m_eventID))
            {
                int eventId = (int)sibling.GetValue(m_eventID);
                if (eventIds1.Contains(eventId))
                {
                    if (sibling.HasCol(field1_1))
                    {
                        string domain = (string)sibling.GetValue(field1_1);
                        if (sibling.HasCol(field1_2))
                        {
                            string user = (string)sibling.GetValue(field1_2);
                            returnValue = string.Format(valuePattern, domain, user);
                        }
                    }
                }
                else if (eventIds2.Contains(eventId))
                {
                    if (sibling.HasCol(field2_1))
                    {
                        string domain = (string)sibling.GetValue(field2_1);
                        if (sibling.HasCol(field2_2))
                        {
                            string user = (string)sibling.GetValue(field2_2);
                            returnValue = string.Format(valuePattern, domain, user);
                        }
                    }
                }
                else if (eventIds3.Contains(eventId))
                {
                    if (sibling.HasCol(field3_1))
                    {
                        string domain = (string)sibling.GetValue(field3_1);
                        if (sibling.HasCol(field3_2))
                        {
                            string user = (string)sibling.GetValue(field3_2);
                            returnValue = string.Format(valuePattern, domain, user);
                        }
                    }
                }
                else if (eventIds4.Contains(eventId))
                {
                    if (sibling.HasCol(field4_1))
                    {
                        string domain = (string)sibling.GetValue(field4_1);
                        if (sibling.HasCol(field4_2))
                        {
                            string user = (string)sibling.GetValue(field4_2);
                            returnValue = string.Format(valuePattern, domain, user);
                        }
                    }
                }
                else if (eventIds5.Contains(eventId))
                {
                    if (sibling.HasCol(field5_1))
                    {
                        string domain = (string)sibling.GetValue(field5_1);
                        if (sibling.HasCol(field5_2))
                        {
                            string user = (string)sibling.GetValue(field5_2);
                            returnValue = string.Format(valuePattern, domain, user);
                        }
                    }
                }
            }

            return returnValue;
        }

        private static string GetUserIdentification(DataRow sibling)
        {
            string field1_1 = "primary domain";
            string field1_2 = "primary user name";
            string field2_1 = "caller domain";
            string field2_2 = "caller user name";
            string field3_1 = "domain";
            string field3_2 = "user name";
            string field4_1 = "subject domain name";
            string field4_2 = "subject user name";

            string contructed_value = "{0}\\{1}";
            string userIdentification = string.Empty;

            if (sibling.HasCol(m_eventID))
            {
                int eventId = (int)sibling.GetValue(m_eventID);
                // Events 560 and 4616 read the primary domain and primary user fields.
                if (eventId == 560 || eventId == 4616)
                {
                    if (sibling.HasCol(field1_1))
                    {
                        string domain = (string)sibling.GetValue(field1_1);
                        if (sibling.HasCol(field1_2))
                        {
                            // The user value goes through string.Format rather than a string cast,
                            // so any stored type is accepted for this field.
                            userIdentification = string.Format(contructed_value, domain, sibling.GetValue(field1_2));
                        }
                    }
                }
                else if (eventId == 644 || eventId == 4740)
                {
                    // Ids 644 and 4740 read the caller pair and need both of its fields.
                    if (sibling.HasCol(field2_1))
                    {
                        string domain = (string)sibling.GetValue(field2_1);
                        if (sibling.HasCol(field2_2))
                        {
                            string user = (string)sibling.GetValue(field2_2);
                            userIdentification = string.Format(contructed_value, domain, user);
                        }
                    }
                }
                else if (((eventId >= 529 && eventId <= 535) || eventId == 682 || eventId == 673 || eventId == 675 || eventId == 683 || eventId == 4625))
                {
                    string domain = Properties.Resources.NA;
                    if (sibling.HasCol(field3_1))
                    {
                        domain = (string)sibling.GetValue(field3_1);
                    }
                    if (sibling.HasCol(field3_2))
                    {
                        string user = (string)sibling.GetValue(field3_2);
                        userIdentification = string.Format(contructed_value, domain, user);
                    }
                    if (sibling.HasCol(field4_1))
                    {
                        domain = (string)sibling.GetValue(field4_1);
                        if (sibling.HasCol(field4_2))
                        {
                            string user = (string)sibling.GetValue(field4_2);
                            userIdentification = string.Format(contructed_value, domain, user);
                        }
                    }
                }
            }

            return userIdentification;
        }

        private static string GetUserManagingGroups(DataRow sibling)
        {
            string field1_1 = "caller domain";

            string field2_1 = "subject domain name";

            string field3_1 = "caller user name";

            string field4_1 = "subject user name";

            int[] event_id_1 =
                {
                    631, //Security Enabled Global Group Created
                    632, //Security Enabled Global Group Member Added
                    633, //Security Enabled Global Group Member Removed
                    634, //Security Enabled Global Group Deleted
                    635, //Security Enabled Local Group Created
                    636, //Security Enabled Local Group Member Added
                    637, //Security Enabled Local Group Member Removed
                    638, //Security Enabled Local Group Deleted
                    659, //Security Enabled Universal Group Changed
                    660, //Security Enabled Universal Group Member Added
                    661, //Security Enabled Universal Group Member Removed
                    662, //Security Enabled Universal Group Deleted
                    639, //Security Enabled Local Group Changed
                    641, //Security Enabled Global Group Changed
                    668, //Group Type Changed
                };

            int[] event_id_2 =
                {
                    4727, //Security Enabled Global Group Created
                    4728, //Security Enabled Global Group Member Added
                    4729, //Security Enabled Global Group Member Removed
                    4730, //Security Enabled Global Group Deleted
                    4731, //Security Enabled Local Group Created
                    4732, //Security Enabled Local Group Member Added
                    4733, //Security Enabled Local Group Member Removed
                    4734, //Security Enabled Local Group Deleted
                    4755, //Security Enabled Universal Group Changed
                    4756, //Security Enabled Universal Group Member Added
                    4757, //Security Enabled Universal Group Member Removed
                    4758, //Security Enabled Universal Group Deleted
                    4735, //Security Enabled Local Group Changed
                    4737, //Security Enabled Global Group Changed
                    4764, //Group Type Changed
                };

            string contructed_value = "{0}\\{1}";

            string userManagingGroups = string.Empty;

            if (sibling.HasCol(m_eventID))
            {
                int eventId = (int)sibling.GetValue(m_eventID);
                if (event_id_1.Contains(eventId))
                {
                    if (sibling.HasCol(field1_1))
                    {
                        string domain = (string)sibling.GetValue(field1_1);
                        if (sibling.HasCol(field3_1))
                        {
                            string user = (string)sibling.GetValue(field3_1);
                            userManagingGroups = string.Format(contructed_value, domain, user);
                        }
                    }
                }
                else if (event_id_2.Contains(eventId))
                {
                    if (sibling.HasCol(field2_1))
                    {
                        string domain = (string)sibling.GetValue(field2_1);
                        if (sibling.HasCol(field4_1))
                        {
                            string user = (string)sibling.GetValue(field4_1);
                            userManagingGroups = string.Format(contructed_value, domain, user);
                        }
                    }
                }
            }

            return userManagingGroups;
        }

        private static string GetUserName(DataRow sibling)
        {
            string userName = "user name";
            string targetDomainName = "target domain name";
            string subjectUserName = "subject user name";

            string singleUserName = string.Empty;
            string constructed_value = "{0}\\{1}";
            string returnValue = string.Empty;

            if (sibling.HasCol(userName))
            {
                singleUserName = (string)sibling.GetValue(userName);
                // The plain user name is the fallback. A target domain plus subject user replaces
                // it, and -\- counts as no value.
                if (singleUserName != string.Empty)
                    returnValue = singleUserName;

                if (sibling.HasCol(targetDomainName))
                {
                    string domainName = (string)sibling.GetValue(targetDomainName);
                    if (sibling.HasCol(subjectUserName))
                    {
                        singleUserName = (string)sibling.GetValue(subjectUserName);
                        returnValue = string.Format(constructed_value, domainName, singleUserName);
                        if (returnValue == "-\\-")
                        {
                            returnValue = Properties.Resources.NA;
                        }
                    }
                }
            }
            if (string.IsNullOrEmpty(returnValue))
                returnValue = Properties.Resources.NA;

            return returnValue;

        }

        private static string GetByUser(DataRow sibling)
        {
            string user_name = "user name";
            string domain = "domain";
            string domainname = "domain name";

            string subject_domainName = "subject domain name";
            string subject_userName = "subject user name";

            string caller_domain = "caller domain";
            string caller_user_name = "caller user name";

            string target_user_name = "target user name";
            string user_id = "user id";
            string supplied_realm_name = "supplied realm name";
            string user_domain = "user domain";
            string subject_user_sid = "subject user sid";
            string target_sid = "target sid";
            string target_account_id = "target account id";
            string target_domain_name = "target domain name";

            string pattern = "{0}\\{1}";

            string ret_val = string.Empty;
            string domainValue = string.Empty;
            string userValue = string.Empty;

            // Ids are grouped by the fields that hold the user. The numbering of the arrays does
            // not follow the order in which the branches test them.
            int[] eventIds1 = { 528, 529, 530, 531, 532, 533, 534, 535, 540, 576 };
            int[] eventIds2 = { 608, 609, 621, 622 };
            int[] eventIds3 = { 612, 617, 618 };
            int[] eventIds4 = { 4704, 4705, 4713, 4714, 4717, 4718, 4719, 4624, 4636, 4625, 4626, 4627, 4628, 4629, 4630, 4631, 4656, 4660, 4739, 4740 };
            int[] eventIds5 = { 643 };
            int[] eventIds6 = { 4771 };
            int[] eventIds7 = { 675 };
            int[] eventIds8 = { 672, 676, 4768, 4772 };
            int[] eventIds9 = { 673, 677, 4769 };
            int[] eventIds10 = { 564 };
            int[] eventIds11 = { 4740 };
            int[] eventIds12 = { 644 };
            int[] eventIds13 = { 4723 };

            // Without an event id, the generic user-name lookup is used.
            if (!sibling.HasCol(m_eventID))
            {
                ret_val = GetUserName(sibling);
                return ret_val;
            }

            // The id is cast to int, so the event id column must hold int values.
            int eventId = (int)sibling.GetValue(m_eventID);

            // Sets are checked in this order, so an id found in several sets uses the first match.
            // 4740 is in eventIds4, so the eventIds11 branch never runs for it.
            if (eventIds2.Contains(eventId))
            {
                if (sibling.HasCol(domain))
                {
                    domainValue = (string)sibling.GetValue(domain);
                }

                if (sibling.HasCol(user_name))
                {
                    userValue = (string)sibling.GetValue(user_name);
                }
            }
            else if (eventIds1.Contains(eventId))
            {
                if (sibling.HasCol(domain))
                {
                    domainValue = (string)sibling.GetValue(domain);
                }

                if (sibling.HasCol(user_name))
                {
                    userValue = (string)sibling.GetValue(user_name);
                }
            }
            else if (eventIds7.Contains(eventId))
            {
                if (sibling.HasCol(user_id))
                {
                    userValue = (string)sibling.GetValue(user_id);
                }
            }
            else if (eventIds10.Contains(eventId))
            {

                if (sibling.HasCol(subject_user_sid))
                {
                    userValue = (string)sibling.GetValue(subject_user_sid);
                }
            }
            else if (eventIds11.Contains(eventId))
            {
                if (sibling.HasCol(target_sid))
                {
                    userValue = (string)sibling.GetValue(target_sid);
                }
            }
            else if (eventIds12.Contains(eventId))
            {
                if (sibling.HasCol(target_account_id))
                {
                    userValue = (string)sibling.GetValue(target_account_id);
                }
            }
            else if (eventIds8.Contains(eventId))
            {
                if (sibling.HasCol(supplied_realm_name))
                {
                    domainValue = (string)sibling.GetValue(supplied_realm_name);
                }

                if (sibling.HasCol(user_name))
                {
                    userValue = (string)sibling.GetValue(user_name);
                }
            }
            else if (eventIds9.Contains(eventId))
            {
                if (sibling.HasCol(user_domain))
                {
                    domainValue = (string)sibling.GetValue(user_domain);
                }

                if (sibling.HasCol(user_name))
                {
                    userValue = (string)sibling.GetValue(user_name);
                }
            }
            else if (eventIds6.Contains(eventId))
            {
                if (sibling.HasCol(target_user_name))
                {
                    userValue = (string)sibling.GetValue(target_user_name);
                }
            }
            else if (eventIds3.Contains(eventId))
            {
                if (sibling.HasCol(domainname))
                {
                    domainValue = (string)sibling.GetValue(domainname);
                }

                if (sibling.HasCol(user_name))
                {
                    userValue = (string)sibling.GetValue(user_name);
                }
            }
            else if (eventIds4.Contains(eventId))
            {
                if (sibling.HasCol(subject_domainName))
                {
                    domainValue = (string)sibling.GetValue(subject_domainName);
                }
                if (sibling.HasCol(subject_userName))
                {
                    userValue = (string)sibling.GetValue(subject_userName);
                }
            }
            else if (eventIds5.Contains(eventId))
            {
                if (sibling.HasCol(caller_domain))
                {
                    domainValue = (string)sibling.GetValue(caller_domain);
                }

                if (sibling.HasCol(caller_user_name))
                {
                    userValue = (string)sibling.GetValue(caller_user_name);
                }
            }
            else if (eventIds13.Contains(eventId))
            {
                if (sibling.HasCol(target_domain_name))
                {
                    domainValue = (string)sibling.GetValue(target_domain_name);
                }
                if (sibling.HasCol(target_user_name))
                {
                    userValue = (string)sibling.GetValue(target_user_name);
                }
            }

            // A domain and user pair is formatted only when a domain was found. Otherwise the bare
            // user field is returned, and if that is empty too, GetUserName is used.
            if (domainValue != string.Empty)
            {
                ret_val = string.Format(pattern, domainValue, userValue);
                if (ret_val == "-\\-")
                {
                    ret_val = Properties.Resources.NA;
                }
            }
            else
                ret_val = userValue;

            if (ret_val == string.Empty)
            {
                // An empty result, from an unlisted id or from absent fields, falls back to the
                // generic user-name lookup.
                ret_val = GetUserName(sibling);
            }
            return ret_val;
        }

        /// <summary>
        /// Returns the account the event acted on, reading one field per set of event ids: target
        /// user name, user name, logon id, target logon id, target account name, member name, logon
        /// account, service name or the logon to account. Sets are checked in order, so an id
        /// listed in two sets uses the first. Each field is cast to string.
        /// </summary>
        private static string GetAccount(DataRow sibling)
        {
            string account = string.Empty;
            string target_user_name = "target user name";
            string user_name = "user name";
            string l_id = "logon id";
            string target_l_id = "target logon id";
            string target_account = "target account name";
            string member_name = "member name";

            string logon_account = "logon account";
            string service_name = "service name";
            string from_account = "the logon to account";

            int[] eventIds1 = { 552, 686, 4624, 4636, 4625, 4626, 4627, 4628, 4629, 4630, 4631, 4740 };
            int[] eventIds2 = { 528, 529, 530, 531, 532, 533, 534, 535, 536, 537, 539, 540 };
            int[] eventIds3 = { 538 };
            int[] eventIds4 = { 4634 };
            int[] eventIds5 = { 625, 626, 627, 628, 629, 630, 634, 638, 639, 641, 642, 644, 646, 647, 648, 649, 652, 654, 657, 659, 662, 664, 667, 668, 671, 693, 696 };
            int[] eventIds6 = { 632, 633, 636, 637, 650, 651, 655, 656, 660, 661, 665, 666, 689, 690, 691, 692 };
            int[] eventIds7 = { 680 };
            int[] eventIds8 = { 675, 4697 };
            int[] eventIds9 = { 681 };

            if (sibling.HasCol(m_eventID))
            {
                int eventId = (int)sibling.GetValue(m_eventID);
                if (eventIds1.Contains(eventId))
                {
                    if (sibling.HasCol(target_user_name))
                    {
                        account = (string)sibling.GetValue(target_user_name);
                    }
                }
                else if (eventIds2.Contains(eventId))
                {
                    if (sibling.HasCol(user_name))
                    {
                        account = (string)sibling.GetValue(user_name);
                    }
                }
                else if (eventIds3.Contains(eventId))
                {
                    if (sibling.HasCol(l_id))
                    {
                        account = (string)sibling.GetValue(l_id);
                    }
                }
                else if (eventIds4.Contains(eventId))
                {
                    if (sibling.HasCol(target_l_id))
                    {
                        account = (string)sibling.GetValue(target_l_id);
                    }
                }
                else if (eventIds5.Contains(eventId))
                {
                    if (sibling.HasCol(target_account))
                    {
                        account = (string)sibling.GetValue(target_account);
                    }
                }
                else if (eventIds6.Contains(eventId))
                {
                    if (sibling.HasCol(member_name))
                    {
                        account = (string)sibling.GetValue(member_name);
                    }
                }
                else if (eventIds7.Contains(eventId))
                {
                    if (sibling.HasCol(logon_account))
                    {
                        account = (string)sibling.GetValue(logon_account);
                    }
                }
                else if (eventIds8.Contains(eventId))
                {
                    if (sibling.HasCol(service_name))
                    {
                        account = (string)sibling.GetValue(service_name);
                    }
                }
                else if (eventIds9.Contains(eventId))
                {
                    // The if has no braces, so only the assignment belongs to it.
                    if (sibling.HasCol(from_account))
                        account = (string)sibling.GetValue(from_account);
                }

            }
            // An empty string is returned when no event set matches or the field is absent.
            // GetItemValue then shows N/A.
            return account;
        }

        /// <summary>
        /// For the listed event ids, looks up the row's description id in the descriptions table
        /// and keeps the first line of the formatted text. A row without a description id column,
        /// or with an unlisted id, gives an empty string.
        /// </summary>
        private static string GetSharePointOperation(DataRow sibling)
        {
            string returnString = string.Empty;
            int[] eventIds = new int[]
            {
                11,
                12,
                20,
                15,
                16,
                17,
                19,
                21,
                22,
                23,
                25,
                26,
                27,
                28,
                29,
                30,
                31,
                32,
                33,
                34,
                35,
                36,
                37,
                38,
                39,
                51,
                40,
                41,
                42,
                46,
                47,
                48,
                49,
                50,
                13,
                14,
                19,
                43,
                19,
                44,
                45
            };
            if (sibling.HasCol(m_eventID))
            {
                int eventId = (int)sibling.GetValue(m_eventID);
                if (eventIds.Contains(eventId) && sibling.HasCol(m_descriptionID))
                {
                    int descriptionId = (int)sibling.GetValue(m_descriptionID);
                    returnString = GetDescriptionFromTable(sibling, descriptionId);
                    // Only the first line of the description is kept, split at the first carriage
                    // return.
                    if (returnString.Contains("\r"))
                    {
                        // The pattern is a single carriage-return character, which the regex
                        // matches literally. Item added, followed by a carriage return, a line
                        // feed and Details, yields Item added.
                        string[] parts = Regex.Split(returnString, "\r");
                        returnString = parts[0];
                    }
                }
            }
            return returnString;
        }

        /// <summary>
        /// Uses the same event-id list and table lookup as GetSharePointOperation, but keeps the
        /// text that follows the word Object.
        /// </summary>
        private static string GetSharePointObject(DataRow sibling)
        {
            string returnString = string.Empty;
            int[] eventIds = new int[]
            {
                11,
                12,
                20,
                15,
                16,
                17,
                19,
                21,
                22,
                23,
                25,
                26,
                27,
                28,
                29,
                30,
                31,
                32,
                33,
                34,
                35,
                36,
                37,
                38,
                39,
                51,
                40,
                41,
                42,
                46,
                47,
                48,
                49,
                50,
                13,
                14,
                19,
                43,
                19,
                44,
                45
            };
            if (sibling.HasCol(m_eventID))
            {
                int eventId = (int)sibling.GetValue(m_eventID);
                if (eventIds.Contains(eventId) && sibling.HasCol(m_descriptionID))
                {
                    int descriptionId = (int)sibling.GetValue(m_descriptionID);
                    returnString = GetDescriptionFromTable(sibling, descriptionId);
                    // This keeps the text between the first and second "Object". When "Object" is
                    // the last word, parts[1] is an empty string.
                    if (returnString.Contains("Object"))
                    {
                        // The split on Object is case-sensitive. For Updated Object /sites/a
                        // Object x, the part kept is " /sites/a ", with its surrounding spaces.
                        string[] parts = Regex.Split(returnString, "Object");
                        returnString = parts[1];
                    }
                }
            }
            return returnString;
        }

        /// <summary>
        /// Maps the event id to a short operation label and appends the member name when the row
        /// has one, as label, space, name. Ids outside the switch get N/A as the label. A row
        /// without an event id column gives an empty string.
        /// </summary>
        private static string GetOperation(DataRow sibling)
        {
            string member_name = "member name";
            string pattern = "{0} {1}";
            string operation = string.Empty;
            if (sibling.HasCol(m_eventID))
            {
                int eventId = (int)sibling.GetValue(m_eventID);
                // Older and newer ids map onto the same few labels. For example, 632, 636, 660,
                // 4728, 4732 and 4756 all give Member added.
                switch (eventId)
                {
                    case 631:
                        operation = "Group created";
                        break;
                    case 632:
                        operation = "Member added";
                        break;
                    case 633:
                        operation = "Member removed";
                        break;
                    case 634:
                        operation = "Group deleted";
                        break;
                    case 635:
                        operation = "Group created";
                        break;
                    case 636:
                        operation = "Member added";
                        break;
                    case 637:
                        operation = "Member removed";
                        break;
                    case 638:
                        operation = "Group deleted";
                        break;
                    case 658:
                        operation = "Group created";
                        break;
                    case 659:
                        operation = "Group changed";
                        break;
                    case 660:
                        operation = "Member added";
                        break;
                    case 661:
                        operation = "Member removed";
                        break;
                    case 662:
                        operation = "Group deleted";
                        break;
                    case 639:
                        operation = "Group changed";
                        break;
                    case 641:
                        operation = "Group changed";
                        break;
                    case 668:
                        operation = "Group type changed";
                        break;
                    case 4727:
                        operation = "Group created";
                        break;
                    case 4728:
                        operation = "Member added";
                        break;
                    case 4729:
                        operation = "Member removed";
                        break;
                    case 4730:
                        operation = "Group deleted";
                        break;
                    case 4731:
                        operation = "Group created";
                        break;
                    case 4732:
                        operation = "Member added";
                        break;
                    case 4733:
                        operation = "Member removed";
                        break;
                    case 4734:
                        operation = "Group deleted";
                        break;
                    case 4754:
                        operation = "Group created";
                        break;
                    case 4755:
                        operation = "Group changed";
                        break;
                    case 4756:
                        operation = "Member added";
                        break;
                    case 4757:
                        operation = "Member removed";
                        break;
                    case 4758:
                        operation = "Group deleted";
                        break;
                    case 4735:
                        operation = "Group changed";
                        break;
                    case 4737:
                        operation = "Group changed";
                        break;
                    case 4764:
                        operation = "Group type changed";
                        break;
                    default:
                        operation = Properties.Resources.NA;
                        break;
                }
                // A member name, when present, is appended even to the N/A default. For example,
                // "N/A alice".
                if (sibling.HasCol(member_name))
                {
                    string field1 = (string)sibling.GetValue(member_name);
                    operation = string.Format(pattern, operation, field1);
                }
            }
            return operation;
        }

        /// <summary>
        /// Fixed description text for a small set of policy and system events. Any other id gives
        /// N/A, and a row without an event id column gives an empty string.
        /// </summary>
        private static string GetEventDescription(DataRow sibling)
        {
            string description = string.Empty;
            if (sibling.HasCol(m_eventID))
            {
                int eventId = (int)sibling.GetValue(m_eventID);
                // Older and newer ids often share wording but keep their own number in the text.
                // For example, 643 and 4739 both give a domain audit policy text.
                switch (eventId)
                {
                    case 612:
                        description = "Event 612: Local audit policy changed";
                        break;
                    case 643:
                        description = "Event 643: Domain audit policy changed";
                        break;
                    case 608:
                        description = "Event 608: User right assigned";
                        break;
                    case 609:
                        description = "Event 609: User right removed";
                        break;
                    case 621:
                        description = "Event 621: System Access was granted to account";
                        break;
                    case 622:
                        description = "Event 622: System Access was removed for account";
                        break;
                    case 613:
                        description = "Event 613: IPSec policy agent started";
                        break;
                    case 614:
                        description = "Event 614: IPSec policy agent disabled";
                        break;
                    case 615:
                        description = "Event 615: IPSec pol. ag. serv.: itemValue = Using the AD Storage policy.";
                        break;
                    case 618:
                        description = "Event 618: Encrypted data recovery policy changed";
                        break;
                    case 617:
                        description = "Event 617: Kerberos policy changed";
                        break;
                    case 4719:
                        description = "Event 4719: System audit policy changed";
                        break;
                    case 4739:
                        description = "Event 4739: Domain audit policy changed";
                        break;
                    case 4704:
                        description = "Event 4704: User right assigned";
                        break;
                    case 4705:
                        description = "Event 4705: User right removed";
                        break;
                    case 4717:
                        description = "Event 4717: System Access was granted to account";
                        break;
                    case 4718:
                        description = "Event 4718: System Access was removed for account";
                        break;
                    case 4709:
                        description = "Event 4709: IPSec policy agent started";
                        break;
                    case 4710:
                        description = "Event 4710: IPSec policy agent disabled";
                        break;
                    case 4711:
                        description = "Event 4711: IPSec pol. ag. serv.: itemValue = Using the AD Storage policy.";
                        break;
                    case 4713:
                        description = "Event 4713: Kerberos policy changed";
                        break;
                    case 4714:
                        description = "Event 4714: Encrypted data recovery policy changed";
                        break;
                    case 6006:
                        description = "System shutdown";
                        break;
                    case 6009:
                        description = "System started up";
                        break;
                    default:
                        description = Properties.Resources.NA;
                        break;
                }
            }
            return description;
        }

        #endregion

        #region description items store procedures

        /// <summary>
        /// Finds the description text for a description id in the descriptions table, caches the
        /// raw text with its os version, and returns it formatted for the given event row.
        /// </summary>
        private static string GetDescriptionFromTable(DataRow sibling, int descriptionID)
        {
            string description = string.Empty;
            // Descriptions are scanned in pages of 1000 rows. If the table has no more rows than
            // that, it is read in a single pass.
            int rowIndex = 1000;
            List<DRow> descriptionsRows = new List<DRow>();
            DataRow descRow;

            long startIndex = 0;
            string descFieldName = "description";
            // Found descriptions are cached by id in a static dictionary. An id that is not found
            // is not cached, so it is scanned again on every call.
            if (!m_descriptions.ContainsKey(descriptionID))
            {
                // GetRows here receives RowCount as its second argument, the same position where
                // the paging branch passes its running end index.
                if (rowIndex >= m_tableDescriptions.RowCount)
                {
                    descriptionsRows = m_tableDescriptions.GetRows(0, m_tableDescriptions.RowCount);
                    foreach (DRow r in descriptionsRows)
                    {
                        // Rows with no value in the description id column are skipped.
                        if (r.HasValue(m_descriptionID))
                        {
                            // The id in the descriptions table is decoded from raw bytes with
                            // ByteConverter.ToInt32, while event rows supply it as an int.
                            int descID = ByteConverter.ToInt32(r.GetValue(m_descriptionID));
                            if (descriptionID == descID)
                            {
                                descRow = r.ToDataRow();
                                // A matching row without a description column is passed over, and
                                // the scan goes on to the next row.
                                if (descRow.HasCol(descFieldName))
                                {
                                    string value = (string)descRow.GetValue(descFieldName);
                                    // The description must have an os version column when it has a
                                    // description column. A missing one fails the cast or the
                                    // lookup.
                                    string osVersion = (string)descRow.GetValue("os version");
                                    m_descriptions.Add(descriptionID, new KeyValuePair<string, string>(osVersion, value));
                                    description = value;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The first page asks for start 0 and end 1000. After a full page of 1000
                    // rows, the next call asks for start 1000 and end 2000.
                    descriptionsRows = m_tableDescriptions.GetRows(startIndex, rowIndex);
                    bool found = false;
                    // The loop runs while pages come back non-empty, or until the id is found.
                    while (descriptionsRows.Count > 0)
                    {
                        foreach (DRow r in descriptionsRows)
                        {
                            if (r.HasValue(m_descriptionID))
                            {
                                int descID = ByteConverter.ToInt32(r.GetValue(m_descriptionID));
                                if (descriptionID == descID)
                                {
                                    descRow = r.ToDataRow();
                                    if (descRow.HasCol(descFieldName))
                                    {
                                        string value = (string)descRow.GetValue(descFieldName);
                                        string osVersion = (string)descRow.GetValue("os version");
                                        m_descriptions.Add(descriptionID, new KeyValuePair<string, string>(osVersion, value));
                                        found = true;
                                        description = value;
                                        break;
                                    }
                                }
                            }
                        }

                        // Both bounds advance by the number of rows just read, so the requested
                        // span stays whatever size GetRows returned.
                        startIndex = startIndex + descriptionsRows.Count;
                        rowIndex = rowIndex + descriptionsRows.Count;

                        if (found)
                        {
                            break;
                        }

                        // The next page starts after the rows just read. The loop ends when a page
                        // comes back empty.
                        descriptionsRows = m_tableDescriptions.GetRows(startIndex, rowIndex);
                    }
                }
            }

            if (m_descriptions.ContainsKey(descriptionID))
            {
                // The cached template is formatted again on every call with the current event row,
                // so cached ids still produce row-specific text.
                KeyValuePair<string, string> desc = m_descriptions[descriptionID];
                // The cached text is a template filled in from the event row, using the os version
                // stored with it.
                description = DescriptionsHelper.FormatDescription(desc.Value, m_descriptions[descriptionID].Key, sibling);
            }

            // Descriptions that are XML documents are re-indented for display.
            if (description.StartsWith("<?xml"))
            {
                // Malformed XML makes the parser throw, and the exception reaches the catch in
                // GenerateHTMLReport.
                description = FormatXml(description);
            }

            return description;
        }

        /// <summary>
        /// Re-serializes an XML string with indentation by loading it into an XmlDocument and
        /// saving it through an indented XmlTextWriter that writes into a StringBuilder.
        /// </summary>
        public static string FormatXml(string inputXml)
        {
            XmlDocument document = new XmlDocument();
            // With a null resolver, external entities and DTDs are not fetched while loading.
            document.XmlResolver = null;
            // The text is read through a StringReader, so it is parsed from the string as given,
            // with no byte decoding step.
            document.Load(new StringReader(inputXml));

            StringBuilder builder = new StringBuilder();
            // Disposing the writer at the end of the using block flushes it before the builder is
            // read.
            using (XmlTextWriter writer = new XmlTextWriter(new StringWriter(builder)))
            {
                writer.Formatting = Formatting.Indented;
                document.Save(writer);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Returns the description of the row's event. Known ids get fixed text. Ids marked as
        /// table-driven, and every id not listed, are looked up in the descriptions table. An empty
        /// result becomes N/A. With isEventIdRequired, the id is appended in parentheses.
        /// </summary>
        private static string GetDescription(DataRow sibling, bool isEventIdRequired)
        {
            string description = string.Empty;
            // Description id 0 is used when the row has no description id column.
            int desciption_id = 0;
            // -1 marks a row without an event id column. Only the suffix code reads it.
            int eventId = -1;

            if (sibling.HasCol(m_eventID))
            {
                eventId = (int)sibling.GetValue(m_eventID);
                if (sibling.HasCol(m_descriptionID))
                    desciption_id = (int)sibling.GetValue(m_descriptionID);

                switch (eventId)
                {
                    // Id 1 has a fixed label. Ids 2 to 14 are read from the descriptions table
                    // using the row's description id.
                    case 1:
                        description = "Security Event";
                        break;
                    case 2:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 3:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 4:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 5:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 6:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 7:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 8:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 9:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 10:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 11:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 12:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 13:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 14:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    // Ids 301 to 306 have fixed labels.
                    case 301:
                        description = "DNS record update for resource";
                        break;
                    case 302:
                        description = "Command syntax info";
                        break;
                    case 303:
                        description = "Setting maintenance mode for resource";
                        break;
                    case 304:
                        description = "Clearing maintenance mode for resource";
                        break;
                    case 305:
                        description = "Maintenance";
                        break;
                    case 306:
                        description = "Invalid value for option";
                        break;
                    // Ids 512 to 867 have fixed labels, except 600 and 615, which try the table
                    // first.
                    case 512:
                        description = "OS is starting up";
                        break;
                    case 513:
                        description = "OS is shutting down";
                        break;
                    case 514:
                        description = "Authentication Pack loaded";
                        break;
                    case 515:
                        description = "Trusted logon process registered";
                        break;
                    case 516:
                        description = "System Resources exhausted";
                        break;
                    case 517:
                        description = "The audit log was cleared";
                        break;
                    case 518:
                        description = "Notification package loaded";
                        break;
                    case 519:
                        description = "Invalid use of LPC port";
                        break;
                    case 520:
                        description = "The system time was changed";
                        break;
                    case 521:
                        description = "Unable to log events to security log";
                        break;
                    case 522:
                        description = "The audit collection system has encountered an error";
                        break;
                    case 523:
                        description = "Security Event Log Size Info";
                        break;
                    case 524:
                        description = "Event log auto-backup";
                        break;                        
                    // The user name is appended when the column exists, so user u1 gives
                    // Successful Logon (u1). Id 540 appends with no space before the parenthesis,
                    // giving Successful Network Logon(u1).
                    case 528:
                        description = "Successful Logon " + (sibling.HasCol("user name") ? "(" + (string)sibling.GetValue("user name") + ")" : "");
                        break;                    
                    case 529:
                        description = "LF: Bad user name/ password";
                        break;
                    case 530:
                        description = "LF: Logon Time Restriction";
                        break;
                    case 531:
                        description = "LF: Account Disabled";
                        break;
                    case 532:
                        description = "LF: Account Expired";
                        break;
                    case 533:
                        description = "LF: No Logon Permissions";
                        break;
                    case 534:
                        description = "LF: Logon Type Rejected";
                        break;
                    case 535:
                        description = "LF: Password Expired";
                        break;
                    case 536:
                        description = "LF: Netlogon inactive";
                        break;
                    case 537:
                        description = "LF: Unexpected Error";
                        break;
                    case 538:
                        description = "User Logoff";
                        break;
                    case 539:
                        description = "LF: Account locked out";
                        break;
                    case 540:
                        description = "Successful Network Logon" + (sibling.HasCol("user name") ? "(" + (string)sibling.GetValue("user name") + ")" : "");
                        break;
                    case 541:
                        description = "IKE sec. association established";
                        break;
                    case 542:
                        description = "IKE security association ended : DP";
                        break;
                    case 543:
                        description = "IKE security association ended : KE";
                        break;
                    case 544:
                        description = "Short IKE sec. assoc. failed - cert.";
                        break;
                    case 545:
                        description = "IKE peer authentication failed";
                        break;
                    case 546:
                        description = "IKE sec. assoc. failed - invalid proposal.";
                        break;
                    case 547:
                        description = "IKE sec. association failed";
                        break;
                    case 548:
                        description = "LF: Domain sid inconsistent";
                        break;
                    case 549:
                        description = "All sids were filtered out";
                        break;
                    case 551:
                        description = "User initiated logoff";
                        break;
                    case 552:
                        description = "Logon attempt using explicit credentials";
                        break;
                    case 553:
                        description = "Replay Attack Detected";
                        break;
                    case 560:
                        description = "Object Open";
                        break;
                    case 561:
                        description = "Handle Allocated";
                        break;
                    case 562:
                        description = "Handle Closed";
                        break;
                    case 563:
                        description = "Object Open for Delete";
                        break;
                    case 564:
                        description = "Object Deleted";
                        break;
                    case 565:
                        description = "Object Open";
                        break;
                    case 566:
                        description = "Object Operation";
                        break;
                    case 567:
                        description = "Object Access Attempt";
                        break;
                    case 568:
                        description = "Hard Link Creation Attempt";
                        break;
                    case 569:
                        description = "Application client context creation attempt";
                        break;
                    case 570:
                        description = "Application operation attempt";
                        break;
                    case 571:
                        description = "Application client context deletion";
                        break;
                    case 572:
                        description = "Application Initialized";
                        break;
                    case 573:
                        description = "Application-specific security event";
                        break;
                    case 576:
                        description = "Special privileges Assigned";
                        break;
                    case 577:
                        description = "Privileged Service Called";
                        break;
                    case 578:
                        description = "Privileged Object Operation";
                        break;
                    case 592:
                        description = "A new process has been created";
                        break;
                    case 593:
                        description = "A process has been exited";
                        break;
                    case 594:
                        description = "Object Handle Duplicated";
                        break;
                    case 595:
                        description = "Indirect object access";
                        break;
                    case 596:
                        description = "Backup of data protection master key";
                        break;
                    case 597:
                        description = "Recovery of data protection master key";
                        break;
                    case 598:
                        description = "Protection of auditable protected data";
                        break;
                    case 599:
                        description = "Unprotection of auditable protected data";
                        break;
                    case 600:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        // Event ids 600 and 615 prefer the stored description and fall back to
                        // fixed text only when it is empty.
                        if (!string.IsNullOrEmpty(description))
                            break;
                        description = "A process was assigned a primary token";
                        break;
                    case 601:
                        description = "Attempt to install service";
                        break;
                    case 602:
                        description = "Scheduled Task created";
                        break;
                    case 608:
                        description = "User Right Assigned";
                        break;
                    case 609:
                        description = "User Right Removed";
                        break;
                    case 610:
                        description = "New Trusted Domain Created";
                        break;
                    case 611:
                        description = "Removing Trusted Domain";
                        break;
                    case 612:
                        description = "Audit Policy Change";
                        break;
                    case 613:
                        description = "IPSec policy agent started";
                        break;
                    case 614:
                        description = "IPSec policy agent disabled";
                        break;
                    case 615:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        if (!string.IsNullOrEmpty(description))
                            break;
                        description = "IPSec Policy Agent service";
                        break;
                    case 616:
                        description = "IPSec policy agent failure";
                        break;
                    case 617:
                        description = "Kerberos Policy Changed";
                        break;
                    case 618:
                        description = "Encr. Data Rec. policy Changed";
                        break;
                    case 619:
                        description = "Q.O.S. Policy Changed";
                        break;
                    case 620:
                        description = "Trusted Domain Information Modified";
                        break;
                    case 621:
                        description = "System Security Access Granted";
                        break;
                    case 622:
                        description = "System Security Access Removed";
                        break;
                    case 624:
                        description = "User Account Created";
                        break;
                    case 625:
                        description = "User Account Type Change";
                        break;
                    case 626:
                        description = "User Account Enabled";
                        break;
                    case 627:
                        description = "Change Password Attempt";
                        break;
                    case 628:
                        description = "User Account password set";
                        break;
                    case 629:
                        description = "User Account Disabled";
                        break;
                    case 630:
                        description = "User Account Deleted";
                        break;
                    case 631:
                        description = "Security G. Group Created";
                        break;
                    case 632:
                        description = "Security G. Group member added";
                        break;
                    case 633:
                        description = "Security G. Group member removed";
                        break;
                    case 634:
                        description = "Security G. Group Deleted";
                        break;
                    case 635:
                        description = "Security L. Group Created";
                        break;
                    case 636:
                        description = "Security L. Group member added";
                        break;
                    case 637:
                        description = "Security L. Group member removed";
                        break;
                    case 638:
                        description = "Security L. Group Deleted";
                        break;
                    case 639:
                        description = "Security L. Group Changed";
                        break;
                    case 640:
                        description = "General Account Database Change";
                        break;
                    case 641:
                        description = "Security G. Group Changed";
                        break;
                    case 642:
                        description = "User Account Changed";
                        break;
                    case 643:
                        description = "Domain Policy Changed";
                        break;
                    case 644:
                        description = "User Account Locked Out";
                        break;
                    case 645:
                        description = "Computer Account Created";
                        break;
                    case 646:
                        description = "Computer Account Changed";
                        break;
                    case 647:
                        description = "Computer Account Deleted";
                        break;
                    case 648:
                        description = "Security Disabled L. Group Created";
                        break;
                    case 649:
                        description = "Security Disabled L. Group Changed";
                        break;
                    case 650:
                        description = "Security Disabled L. Group Member Added";
                        break;
                    case 651:
                        description = "Security Disabled L. Group Member Removed";
                        break;
                    case 652:
                        description = "Security Disabled L. Group Deleted";
                        break;
                    case 653:
                        description = "Security Disabled G. Group Created";
                        break;
                    case 654:
                        description = "Security Disabled G. Group Changed";
                        break;
                    case 655:
                        description = "Security Disabled G. Group Member Added";
                        break;
                    case 656:
                        description = "Security Disabled G. Group Member Removed";
                        break;
                    case 657:
                        description = "Security Disabled G. Group Deleted";
                        break;
                    case 658:
                        description = "Security Enabled U. Group Created";
                        break;
                    case 659:
                        description = "Security Enabled U. Group Changed";
                        break;
                    case 660:
                        description = "Security Enabled U. Group Member Added";
                        break;
                    case 661:
                        description = "Security Enabled U. Group Member Removed";
                        break;
                    case 662:
                        description = "Security Enabled U. Group Deleted";
                        break;
                    case 663:
                        description = "Security Disabled U. Group Created";
                        break;
                    case 664:
                        description = "Security Disabled U. Group Changed";
                        break;
                    case 665:
                        description = "Security Disabled U. Group Member Added";
                        break;
                    case 666:
                        description = "Security Disabled U. Group Member Removed";
                        break;
                    case 667:
                        description = "Security Disabled U. Group Deleted";
                        break;
                    case 668:
                        description = "Group Type Changed";
                        break;
                    case 669:
                        description = "SID History Added";
                        break;
                    case 670:
                        description = "SID History Added";
                        break;
                    case 671:
                        description = "User Account Unlocked";
                        break;
                    case 672:
                        description = "Authentication Ticket Granted";
                        break;
                    case 673:
                        description = "Service Ticket Granted";
                        break;
                    case 674:
                        description = "Ticket Granted Renewed";
                        break;
                    case 675:
                        description = "Pre-authentication failed";
                        break;
                    case 676:
                        description = "Authentication Ticket Request Failed";
                        break;
                    case 677:
                        description = "Service Ticket Request Failed";
                        break;
                    case 678:
                        description = "Account Mapped for Logon";
                        break;
                    case 679:
                        description = "Account Mapping for Logon failure";
                        break;
                    case 680:
                        description = "Account used for Logon";
                        break;
                    case 681:
                        description = "Logon to account failure";
                        break;
                    case 682:
                        description = "Winstation session connection";
                        break;
                    case 683:
                        description = "Winstation session disconnection";
                        break;
                    case 684:
                        description = "Set ACLs of members in administrators groups";
                        break;
                    case 685:
                        description = "Account name changed";
                        break;
                    case 686:
                        description = "Password of the following user accessed";
                        break;
                    case 687:
                        description = "Basic Application Group Created";
                        break;
                    case 688:
                        description = "Basic Application Group Changed";
                        break;
                    case 689:
                        description = "Basic Application Group Member Added";
                        break;
                    case 690:
                        description = "Basic Application Group Member Removed";
                        break;
                    case 691:
                        description = "Basic Application Group Non-Member Added";
                        break;
                    case 692:
                        description = "Basic Application Group Non-Member Removed";
                        break;
                    case 693:
                        description = "Basic Application Group Deleted";
                        break;
                    case 694:
                        description = "LDAP Query Group Created";
                        break;
                    case 695:
                        description = "LDAP Query Group Changed";
                        break;
                    case 696:
                        description = "LDAP Query Group Deleted";
                        break;
                    case 697:
                        description = "Password Policy Checking API is called";
                        break;
                    case 698:
                        description = "Change Dir. Serv. Rest. Mode Password";
                        break;
                    case 768:
                        description = "Namespace collision detected";
                        break;
                    case 769:
                        description = "Trusted Forest Information Entry Added";
                        break;
                    case 770:
                        description = "Trusted Forest Information Entry Removed";
                        break;
                    case 771:
                        description = "Trusted Forest Information Entry Modified";
                        break;
                    case 772:
                        description = "Cert. Man. denied pending cert. request";
                        break;
                    case 773:
                        description = "Cert. Man. received re-submitted cert. request";
                        break;
                    case 774:
                        description = "Certificate Services revoked a certificate";
                        break;
                    case 775:
                        description = "Publish the cert. revocation list request";
                        break;
                    case 776:
                        description = "Published the cert. revocation list";
                        break;
                    case 777:
                        description = "A certificate request extension changed";
                        break;
                    case 778:
                        description = "Certificate request attributes changed";
                        break;
                    case 779:
                        description = "Cert. Serv. - request to shut down";
                        break;
                    case 780:
                        description = "Certificate Services backup started";
                        break;
                    case 781:
                        description = "Certificate Services backup completed";
                        break;
                    case 782:
                        description = "Certificate Services restore started";
                        break;
                    case 783:
                        description = "Certificate Services restore completed";
                        break;
                    case 784:
                        description = "Certificate Services started";
                        break;
                    case 785:
                        description = "Certificate Services stopped";
                        break;
                    case 786:
                        description = "Sec. perm. for Cert. Serv. changed";
                        break;
                    case 787:
                        description = "Cert Serv : retr archived key";
                        break;
                    case 788:
                        description = "Cert Serv : imported key";
                        break;
                    case 789:
                        description = "Cert Serv : audit filter changed";
                        break;
                    case 790:
                        description = "Cert Serv : received request";
                        break;
                    case 791:
                        description = "Cert Serv : approved cert";
                        break;
                    case 792:
                        description = "Cert Serv : denied cert";
                        break;
                    case 793:
                        description = "Cert Serv : cert. set to pending";
                        break;
                    case 794:
                        description = "Cert manager settings changed";
                        break;
                    case 795:
                        description = "Cert Serv : configuration changed";
                        break;
                    case 796:
                        description = "Cert Serv : property changed";
                        break;
                    case 797:
                        description = "Cert Serv : archived a key";
                        break;
                    case 798:
                        description = "Cert Serv : imported archived key";
                        break;
                    case 799:
                        description = "Cert Serv : published CA cert to AD";
                        break;
                    case 800:
                        description = "Cert database : rows deleted";
                        break;
                    case 801:
                        description = "Role separation enabled";
                        break;
                    case 802:
                        description = "Cert. Services template";
                        break;
                    case 803:
                        description = "Cert. Services template updated";
                        break;
                    case 804:
                        description = "Cert. Serv template security updated";
                        break;
                    case 805:
                        description = "Security Ev. Log Config Query";
                        break;
                    case 806:
                        description = "Per User Audit Policy Refresh";
                        break;
                    case 807:
                        description = "Audit Policy For User Set";
                        break;
                    case 808:
                        description = "Sec. Event Source Registr. attempt";
                        break;
                    case 809:
                        description = "Sec. Event Source Un-Registr attempt";
                        break;
                    case 832:
                        description = "Dir. Repl. Agent performed op.";
                        break;
                    case 833:
                        description = "Dir. Repl. Agent performed op.";
                        break;
                    case 834:
                        description = "Dir. Repl. Agent performed op.";
                        break;
                    case 835:
                        description = "Dir. Repl. Agent performed op.";
                        break;
                    case 836:
                        description = "Dir. Repl. Agent performed op.";
                        break;
                    case 837:
                        description = "Dir. Repl. Agent performed op.";
                        break;
                    case 838:
                        description = "There was an attempt to update an Object";
                        break;
                    case 839:
                        description = "Replication Event with Audit Result";
                        break;
                    case 840:
                        description = "Replication Event Status";
                        break;
                    case 841:
                        description = "Dir. Repl. Agent performed op.";
                        break;
                    case 848:
                        description = "Policy active when Win. Firew. started";
                        break;
                    case 849:
                        description = "Appl. listed as exception when Win. Firew. started";
                        break;
                    case 850:
                        description = "Port listed as exception when Win. Firew. started";
                        break;
                    case 851:
                        description = "Win. Firew. appl. exception list change";
                        break;
                    case 852:
                        description = "Win. Firew. port exception list change";
                        break;
                    case 853:
                        description = "Win. Firew. op. mode changed";
                        break;
                    case 854:
                        description = "Win. Firew. log. settings changed";
                        break;
                    case 855:
                        description = "Win. Firew. ICMP settings changed";
                        break;
                    case 856:
                        description = "Win. Firew. unicast traffic settings changed";
                        break;
                    case 857:
                        description = "Win. Firew. remote admin. settings changed";
                        break;
                    case 858:
                        description = "Win. Firew. group pol. settings applied";
                        break;
                    case 859:
                        description = "Win. Firew. group pol. settings removed";
                        break;
                    case 860:
                        description = "Win. Firew. switched active pol. profile";
                        break;
                    case 861:
                        description = "Win. Firew.: appl. listening for traffic";
                        break;
                    case 864:
                        description = "IPSec inbound packet integrity check failed";
                        break;
                    case 865:
                        description = "IPSec inbound packet replay check failed";
                        break;
                    case 866:
                        description = "IPSec inbound packet replay check failed";
                        break;
                    case 867:
                        description = "IPSEC: unsecured inbound packet";
                        break;
                    case 900:
                        description = "VSS error";
                        break;
                    // Ids 1000, 1002, 1004 and 1005 take their text from the descriptions table.
                    // Ids 1001 and 1003 have fixed text.
                    case 1000:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 1001:
                        description = "802.1x connection not secure";
                        break;
                    case 1002:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 1003:
                        description = "Error processing received PEAP-TLV";
                        break;
                    case 1004:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 1005:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 1016:
                        description = "Win. XP Starter Ed.: Unsupported state";
                        break;
                    case 1017:
                        description = "Win. XP Starter Ed.: Unsupported state";
                        break;
                    case 1019:
                        description = "Win. XP Starter Ed.: Unsupported state";
                        break;
                    case 1020:
                        description = "Win. XP Starter Ed.: Unsupported state";
                        break;
                    case 1023:
                        description = "Unable to load DLL";
                        break;
                    case 1060:
                        description = "Driver blocked due to incompatibility";
                        break;
                    // Ids 1100 to 1107 have fixed labels.
                    case 1100:
                        description = "The event logging service has shut down.";
                        break;
                    case 1101:
                        description = "Audit events have been dropped by the transport.";
                        break;
                    case 1102:
                        description = "The audit log was cleared.";
                        break;
                    case 1103:
                        description = "The security log is now percent full.";
                        break;
                    case 1104:
                        description = "The security log is now full.";
                        break;
                    case 1105:
                        description = "Event log automatic backup";
                        break;
                    case 1106:
                        description = "Events have been dropped by the event logging service.";
                        break;
                    case 1107:
                        description = "The event logging service encountered an error.";
                        break;
                    case 1108:
                        description = "Unable to read user policy loopb. mode";
                        break;
                    case 1109:
                        description = "User from different forest logged on";
                        break;
                    case 1110:
                        description = "User and machine forest det. failed";
                        break;
                    case 1132:
                        description = "Enable32bitAppOnWin64 setting ignored";
                        break;
                    case 1133:
                        description = "W3SVC: Defaulting to CentralW3CLogging";
                        break;
                    case 1134:
                        description = "WWW Publ. Serv.: error in w3c logging";
                        break;
                    case 1135:
                        description = "WWW Publ. Serv.: error in w3c logging";
                        break;
                    case 1234:
                        description = "Cluster Serv. account: Insuff. user rights";
                        break;
                    case 1235:
                        description = "Cluster Serv: Incorrect account membership";
                        break;
                    case 1236:
                        description = "Cluster Serv: Insuff. account rights";
                        break;
                    case 1237:
                        description = "Cluster resource placed in maintenance";
                        break;
                    case 1238:
                        description = "Cluster resource taked out from maint.";
                        break;
                    case 1280:
                        description = "Win. Firew.: opened IKE ports";
                        break;
                    case 1281:
                        description = "Win. Firew.: closed IKE ports";
                        break;
                    case 1282:
                        description = "Win. Firew.: opening IKE ports failed";
                        break;
                    case 1283:
                        description = "Win. Firew.: closing IKE ports failed";
                        break;
                    case 1501:
                        description = "Terminal Server: Printer drv. not found";
                        break;
                    case 1510:
                        description = "Term. Serv.: Remote control attempt succ.";
                        break;
                    case 1511:
                        description = "Term. Serv.: Remote control attempt failed";
                        break;
                    case 1512:
                        description = "Term. Serv.: User logged off";
                        break;
                    case 1529:
                        description = "Cross Forest user profiles disabled";
                        break;
                    case 1700:
                        description = "No EFS cert. to encrypt file";
                        break;
                    case 1701:
                        description = "No local EFS cert. backed up";
                        break;
                    case 1702:
                        description = "Certificates and keys backing up";
                        break;
                    case 1703:
                        description = "EFS Cert. backed up";
                        break;
                    case 1704:
                        description = "EFS cert. backup failed";
                        break;
                    case 1705:
                        description = "EFS Cert. and key backup";
                        break;
                    case 1706:
                        description = "Type the backup PFX file name";
                        break;
                    case 1707:
                        description = "Output PFX file path too long";
                        break;
                    case 1790:
                        description = "NTFS dir. encr. displaying/altering";
                        break;
                    case 1800:
                        description = "Windows Security Center Service started";
                        break;
                    case 1801:
                        description = "Windows Security Center Service stopped";
                        break;
                    case 1802:
                        description = "Win. Sec. Center: Event queries with VMI failed";
                        break;
                    case 1803:
                        description = "Win. Sec. Center: Instances of FirewallProd. failed";
                        break;
                    case 1804:
                        description = "Win. Sec. Center: Instances of AntiVirProd. failed";
                        break;
                    case 1805:
                        description = "Win. Sec. Center: Product with non-guid instanceId";
                        break;
                    case 1806:
                        description = "Win. Sec. Center: Event queries with VMI failed";
                        break;
                    case 2274:
                        description = "ISAPI Filter load failed";
                        break;
                    case 2275:
                        description = "ETW Tracing support init. failed";
                        break;
                    case 2441:
                        description = "MS DTC received an invalid message";
                        break;
                    case 2442:
                        description = "XA Trans. Manager in inconsistent state";
                        break;
                    case 2443:
                        description = "XA Trans. Manager unable to load dll";
                        break;
                    case 4095:
                        description = "Highest Sys-Def. Audit Message Value";
                        break;
                    // Id 4097 takes its text from the descriptions table, with no prefix.
                    case 4097:
                        description = GetDescriptionFromTable(sibling,desciption_id);
                        break;
                    case 4194:
                        description = "Entering MSDTC log storage warning limits";
                        break;
                    case 4226:
                        description = "TCP connect attempts limit reached";
                        break;
                    case 4500:
                        description = "Metabase Add Key";
                        break;
                    case 4501:
                        description = "Metabase Delete Key";
                        break;
                    case 4502:
                        description = "Metabase Delete Child Keys";
                        break;
                    case 4503:
                        description = "Metabase Copy Key";
                        break;
                    case 4504:
                        description = "Metabase Rename Key";
                        break;
                    case 4505:
                        description = "Metabase Set Data";
                        break;
                    case 4506:
                        description = "Metabase Delete Data";
                        break;
                    case 4507:
                        description = "Metabase Delete All Data";
                        break;
                    case 4508:
                        description = "Metabase Copy Data";
                        break;
                    case 4509:
                        description = "Metabase Set Last Change Time";
                        break;
                    case 4510:
                        description = "Metabase Restore";
                        break;
                    case 4511:
                        description = "Metabase Delete Backup";
                        break;
                    case 4512:
                        description = "Metabase Import";
                        break;
                    // From 4608 on, the ids have fixed labels. Several share text, for example
                    // 4650 and 4651.
                    case 4608:
                        description = "Windows is starting up.";
                        break;
                    case 4609:
                        description = "Windows is shutting down.";
                        break;
                    case 4610:
                        description = "An authentication package has been loaded by the LSA.";
                        break;
                    case 4611:
                        description = "A trusted logon process has been registered with the LSA.";
                        break;
                    case 4612:
                        description = "Internal resources exhausted";
                        break;
                    case 4614:
                        description = "A notification package has been loaded by the SAM.";
                        break;
                    case 4616:
                        description = "The system time was changed.";
                        break;
                    case 4618:
                        description = "A monitored security event pattern has occurred.";
                        break;
                    case 4621:
                        description = "Administrator recovered system from CrashOnAuditFail. ";
                        break;
                    case 4622:
                        description = "A security package has been loaded by the LSA.";
                        break;
                    case 4624:
                        description = "An account was successfully logged on.";
                        break;
                    case 4625:
                        description = "An account failed to log on.";
                        break;
                    case 4634:
                        description = "An account was logged off.";
                        break;
                    // Ids 4646 and 4711 map to an empty string, which the check after the switch
                    // turns into N/A.
                    case 4646:
                        description = "";
                        break;
                    case 4647:
                        description = "User initiated logoff.";
                        break;
                    case 4648:
                        description = "A logon was attempted using explicit credentials.";
                        break;
                    case 4649:
                        description = "A replay attack was detected.";
                        break;
                    case 4650:
                        description = "An IPsec Main Mode security association was established.";
                        break;
                    case 4651:
                        description = "An IPsec Main Mode security association was established.";
                        break;
                    case 4652:
                        description = "An IPsec Main Mode negotiation failed.";
                        break;
                    case 4653:
                        description = "An IPsec Main Mode negotiation failed.";
                        break;
                    case 4654:
                        description = "An IPsec Quick Mode negotiation failed.";
                        break;
                    case 4655:
                        description = "An IPsec Main Mode security association ended.";
                        break;
                    case 4656:
                        description = "A handle to an object was requested.";
                        break;
                    case 4657:
                        description = "A registry value was modified.";
                        break;
                    case 4658:
                        description = "The handle to an object was closed.";
                        break;
                    case 4659:
                        description = "A handle to an object was requested with intent to delete.";
                        break;
                    case 4660:
                        description = "An object was deleted.";
                        break;
                    case 4661:
                        description = "A handle to an object was requested.";
                        break;
                    case 4662:
                        description = "An operation was performed on an object.";
                        break;
                    case 4663:
                        description = "An attempt was made to access an object.";
                        break;
                    case 4664:
                        description = "An attempt was made to create a hard link.";
                        break;
                    case 4665:
                        description = "An attempt was made to create an application client context.";
                        break;
                    case 4666:
                        description = "An application attempted an operation:";
                        break;
                    case 4667:
                        description = "An application client context was deleted.";
                        break;
                    case 4668:
                        description = "An application was initialized.";
                        break;
                    case 4670:
                        description = "Permissions on an object were changed.";
                        break;
                    case 4671:
                        description = "An application attempted to access a blocked ordinal through the TBS.";
                        break;
                    case 4672:
                        description = "Special privileges assigned to new logon.";
                        break;
                    case 4673:
                        description = "A privileged service was called.";
                        break;
                    case 4674:
                        description = "An operation was attempted on a privileged object.";
                        break;
                    case 4675:
                        description = "SIDs were filtered.";
                        break;
                    case 4688:
                        description = "A new process has been created.";
                        break;
                    case 4689:
                        description = "A process has exited.";
                        break;
                    case 4690:
                        description = "An attempt was made to duplicate a handle to an object.";
                        break;
                    case 4691:
                        description = "Indirect access to an object was requested.";
                        break;
                    case 4692:
                        description = "Backup of data protection master key was attempted.";
                        break;
                    case 4693:
                        description = "Recovery of data protection master key was attempted.";
                        break;
                    case 4694:
                        description = "Protection of auditable protected data was attempted.";
                        break;
                    case 4695:
                        description = "Unprotection of auditable protected data was attempted.";
                        break;
                    case 4696:
                        description = "A primary token was assigned to process.";
                        break;
                    case 4697:
                        description = "A service was installed in the system.";
                        break;
                    case 4698:
                        description = "A scheduled task was created.";
                        break;
                    case 4699:
                        description = "A scheduled task was deleted.";
                        break;
                    case 4700:
                        description = "A scheduled task was enabled.";
                        break;
                    case 4701:
                        description = "A scheduled task was disabled.";
                        break;
                    case 4702:
                        description = "A scheduled task was updated.";
                        break;
                    case 4704:
                        description = "A user right was assigned.";
                        break;
                    case 4705:
                        description = "A user right was removed.";
                        break;
                    case 4706:
                        description = "A new trust was created to a domain.";
                        break;
                    case 4707:
                        description = "A trust to a domain was removed.";
                        break;
                    case 4709:
                        description = "IPsec Services was started.";
                        break;
                    case 4710:
                        description = "IPsec Services was disabled.";
                        break;
                    case 4711:
                        description = "";
                        break;
                    case 4712:
                        description = "IPsec Services encountered a potentially serious failure.";
                        break;
                    case 4713:
                        description = "Kerberos policy was changed.";
                        break;
                    case 4714:
                        description = "Encrypted data recovery policy was changed.";
                        break;
                    case 4715:
                        description = "The audit policy (SACL) on an object was changed.";
                        break;
                    case 4716:
                        description = "Trusted domain information was modified.";
                        break;
                    case 4717:
                        description = "System security access was granted to an account.";
                        break;
                    case 4718:
                        description = "System security access was removed from an account.";
                        break;
                    case 4719:
                        description = "System audit policy was changed.";
                        break;
                    case 4720:
                        description = "A user account was created.";
                        break;
                    case 4722:
                        description = "A user account was enabled.";
                        break;
                    case 4723:
                        description = "An attempt was made to change an account's password.";
                        break;
                    case 4724:
                        description = "An attempt was made to reset an account's password.";
                        break;
                    case 4725:
                        description = "A user account was disabled.";
                        break;
                    case 4726:
                        description = "A user account was deleted.";
                        break;
                    case 4727:
                        description = "A security-enabled global group was created.";
                        break;
                    case 4728:
                        description = "A member was added to a security-enabled global group.";
                        break;
                    case 4729:
                        description = "A member was removed from a security-enabled global group.";
                        break;
                    case 4730:
                        description = "A security-enabled global group was deleted.";
                        break;
                    case 4731:
                        description = "A security-enabled local group was created.";
                        break;
                    case 4732:
                        description = "A member was added to a security-enabled local group.";
                        break;
                    case 4733:
                        description = "A member was removed from a security-enabled local group.";
                        break;
                    case 4734:
                        description = "A security-enabled local group was deleted.";
                        break;
                    case 4735:
                        description = "A security-enabled local group was changed.";
                        break;
                    case 4737:
                        description = "A security-enabled global group was changed.";
                        break;
                    case 4738:
                        description = "A user account was changed.";
                        break;
                    case 4739:
                        description = "Domain Policy was changed.";
                        break;
                    case 4740:
                        description = "A user account was locked out.";
                        break;
                    case 4741:
                        description = "A computer account was created.";
                        break;
                    case 4742:
                        description = "A computer account was changed.";
                        break;
                    case 4743:
                        description = "A computer account was deleted.";
                        break;
                    case 4744:
                        description = "A security-disabled local group was created.";
                        break;
                    case 4745:
                        description = "A security-disabled local group was changed.";
                        break;
                    case 4746:
                        description = "A member was added to a security-disabled local group.";
                        break;
                    case 4747:
                        description = "A member was removed from a security-disabled local group.";
                        break;
                    case 4748:
                        description = "A security-disabled local group was deleted.";
                        break;
                    case 4749:
                        description = "A security-disabled global group was created.";
                        break;
                    case 4750:
                        description = "A security-disabled global group was changed.";
                        break;
                    case 4751:
                        description = "A member was added to a security-disabled global group.";
                        break;
                    case 4752:
                        description = "A member was removed from a security-disabled global group.";
                        break;
                    case 4753:
                        description = "A security-disabled global group was deleted.";
                        break;
                    case 4754:
                        description = "A security-enabled universal group was created.";
                        break;
                    case 4755:
                        description = "A security-enabled universal group was changed.";
                        break;
                    case 4756:
                        description = "A member was added to a security-enabled universal group.";
                        break;
                    case 4757:
                        description = "A member was removed from a security-enabled universal group.";
                        break;
                    case 4758:
                        description = "A security-enabled universal group was deleted.";
                        break;
                    case 4759:
                        description = "A security-disabled universal group was created.";
                        break;
                    case 4760:
                        description = "A security-disabled universal group was changed.";
                        break;
                    case 4761:
                        description = "A member was added to a security-disabled universal group.";
                        break;
                    case 4762:
                        description = "A member was removed from a security-disabled universal group.";
                        break;
                    case 4763:
                        description = "A security-disabled universal group was deleted.";
                        break;
                    // Id 4764 has the fixed text A group.
                    case 4764:
                        description = "A group";
                        break;
                    case 4765:
                        description = "SID History was added to an account.";
                        break;
                    case 4766:
                        description = "An attempt to add SID History to an account failed.";
                        break;
                    case 4767:
                        description = "A user account was unlocked.";
                        break;
                    case 4768:
                        description = "A Kerberos authentication ticket (TGT) was requested.";
                        break;
                    case 4769:
                        description = "A Kerberos service ticket was requested.";
                        break;
                    case 4770:
                        description = "A Kerberos service ticket was renewed.";
                        break;
                    case 4771:
                        description = "Kerberos pre-authentication failed.";
                        break;
                    case 4772:
                        description = "A Kerberos authentication ticket request failed.";
                        break;
                    case 4773:
                        description = "A Kerberos service ticket request failed.";
                        break;
                    case 4774:
                        description = "An account was mapped for logon.";
                        break;
                    case 4775:
                        description = "An account could not be mapped for logon.";
                        break;
                    case 4776:
                        description = "The domain controller attempted to validate the credentials.";
                        break;
                    case 4777:
                        description = "The domain controller failed to validate the credentials for an account.";
                        break;
                    case 4778:
                        description = "A session was reconnected to a Window Station.";
                        break;
                    case 4779:
                        description = "A session was disconnected from a Window Station.";
                        break;
                    case 4780:
                        description = "The ACL was set on accounts which are members of administrators groups.";
                        break;
                    case 4781:
                        description = "The name of an account was changed:";
                        break;
                    case 4782:
                        description = "The password hash an account was accessed.";
                        break;
                    case 4783:
                        description = "A basic application group was created.";
                        break;
                    case 4784:
                        description = "A basic application group was changed.";
                        break;
                    case 4785:
                        description = "A member was added to a basic application group.";
                        break;
                    case 4786:
                        description = "A member was removed from a basic application group.";
                        break;
                    case 4787:
                        description = "A non-member was added to a basic application group.";
                        break;
                    case 4788:
                        description = "A non-member was removed from a basic application group.";
                        break;
                    case 4789:
                        description = "A basic application group was deleted.";
                        break;
                    case 4790:
                        description = "An LDAP query group was created.";
                        break;
                    case 4791:
                        description = "A basic application group was changed.";
                        break;
                    case 4792:
                        description = "An LDAP query group was deleted.";
                        break;
                    case 4793:
                        description = "The Password Policy Checking API was called.";
                        break;
                    case 4794:
                        description = "An attempt was made to set the Directory Services Restore Mode";
                        break;
                    case 4800:
                        description = "The workstation was locked.";
                        break;
                    case 4801:
                        description = "The workstation was unlocked.";
                        break;
                    case 4802:
                        description = "The screen saver was invoked.";
                        break;
                    case 4803:
                        description = "The screen saver was dismissed.";
                        break;
                    case 4816:
                        description = "RPC detected an integrity violation .";
                        break;
                    case 4864:
                        description = "A namespace collision was detected.";
                        break;
                    case 4865:
                        description = "A trusted forest information entry was added.";
                        break;
                    case 4866:
                        description = "A trusted forest information entry was removed.";
                        break;
                    case 4867:
                        description = "A trusted forest information entry was modified.";
                        break;
                    case 4868:
                        description = "The certificate manager denied a pending certificate request.";
                        break;
                    case 4869:
                        description = "Certificate Services received a resubmitted certificate request.";
                        break;
                    case 4870:
                        description = "Certificate Services revoked a certificate.";
                        break;
                    case 4871:
                        description = "Certificate Services received a request to publish the CRL.";
                        break;
                    case 4872:
                        description = "Certificate Services published the CRL.";
                        break;
                    case 4873:
                        description = "A certificate request extension changed.";
                        break;
                    case 4874:
                        description = "One or more certificate request attributes changed.";
                        break;
                    case 4875:
                        description = "Certificate Services received a request to shut down.";
                        break;
                    case 4876:
                        description = "Certificate Services backup started.";
                        break;
                    case 4877:
                        description = "Certificate Services backup completed.";
                        break;
                    case 4878:
                        description = "Certificate Services restore started.";
                        break;
                    case 4879:
                        description = "Certificate Services restore completed.";
                        break;
                    case 4880:
                        description = "Certificate Services started.";
                        break;
                    case 4881:
                        description = "Certificate Services stopped.";
                        break;
                    case 4882:
                        description = "The security permissions for Certificate Services changed.";
                        break;
                    case 4883:
                        description = "Certificate Services retrieved an archived key.";
                        break;
                    case 4884:
                        description = "Certificate Services imported a certificate into its database.";
                        break;
                    case 4885:
                        description = "The audit filter for Certificate Services changed.";
                        break;
                    case 4886:
                        description = "Certificate Services received a certificate request.";
                        break;
                    case 4887:
                        description = "Certificate Services approved a certificate request.";
                        break;
                    case 4888:
                        description = "Certificate Services denied a certificate request.";
                        break;
                    case 4889:
                        description = "Certificate Services set the status of a certificate request to pending.";
                        break;
                    case 4890:
                        description = "The certificate manager settings for Certificate Services changed.";
                        break;
                    case 4891:
                        description = "A configuration entry changed in Certificate Services.";
                        break;
                    case 4892:
                        description = "A property of Certificate Services changed.";
                        break;
                    case 4893:
                        description = "Certificate Services archived a key.";
                        break;
                    case 4894:
                        description = "Certificate Services imported and archived a key.";
                        break;
                    case 4895:
                        description = "Certificate Services published the CA certificate to AD Domain Services.";
                        break;
                    case 4896:
                        description = "One or more rows have been deleted from the certificate database.";
                        break;
                    case 4897:
                        description = "Role separation enabled:";
                        break;
                    case 4898:
                        description = "Certificate Services loaded a template.";
                        break;
                    case 4899:
                        description = "A Certificate Services template was updated.";
                        break;
                    case 4900:
                        description = "Certificate Services template security was updated.";
                        break;
                    case 4902:
                        description = "The Per-user audit policy table was created.";
                        break;
                    case 4904:
                        description = "An attempt was made to register a security event source.";
                        break;
                    case 4905:
                        description = "An attempt was made to unregister a security event source.";
                        break;
                    case 4906:
                        description = "The CrashOnAuditFail value has changed.";
                        break;
                    case 4907:
                        description = "Auditing settings on object were changed.";
                        break;
                    case 4908:
                        description = "Special Groups Logon table modified.";
                        break;
                    case 4909:
                        description = "The local policy settings for the TBS were changed.";
                        break;
                    case 4910:
                        description = "The group policy settings for the TBS were changed.";
                        break;
                    case 4912:
                        description = "Per User Audit Policy was changed.";
                        break;
                    case 4928:
                        description = "An AD replica source naming context was established.";
                        break;
                    case 4929:
                        description = "An AD replica source naming context was removed.";
                        break;
                    case 4930:
                        description = "An AD replica source naming context was modified.";
                        break;
                    case 4931:
                        description = "An AD replica destination naming context was modified.";
                        break;
                    case 4932:
                        description = "Synchronization of a replica of an AD naming context has begun.";
                        break;
                    case 4933:
                        description = "Synchronization of a replica of an AD naming context has ended.";
                        break;
                    case 4934:
                        description = "Attributes of an AD object were replicated.";
                        break;
                    case 4935:
                        description = "Replication failure begins.";
                        break;
                    case 4936:
                        description = "Replication failure ends.";
                        break;
                    case 4937:
                        description = "A lingering object was removed from a replica.";
                        break;
                    case 4944:
                        description = "The following policy was active when the Win.Firewall started.";
                        break;
                    case 4945:
                        description = "A rule was listed when the Windows Firewall started.";
                        break;
                    case 4946:
                        description = "A change has been made to Windows Firewall exception list.";
                        break;
                    case 4947:
                        description = "A change has been made to Windows Firewall exception list.";
                        break;
                    case 4948:
                        description = "A change has been made to Windows Firewall exception list.";
                        break;
                    case 4949:
                        description = "Windows Firewall settings were restored to the default values.";
                        break;
                    case 4950:
                        description = "A Windows Firewall setting has changed.";
                        break;
                    case 4951:
                        description = "A rule has been ignored by Windows Firewall.";
                        break;
                    case 4952:
                        description = "Parts of a rule have been ignored by Win.Firewall.";
                        break;
                    case 4953:
                        description = "A rule has been ignored by Win.Firewall.";
                        break;
                    case 4954:
                        description = "Windows Firewall Group Policy settings has changed.";
                        break;
                    case 4956:
                        description = "Windows Firewall has changed the active profile.";
                        break;
                    case 4957:
                        description = "Windows Firewall did not apply the following rule:";
                        break;
                    case 4958:
                        description = "Windows Firewall did not apply the rule ";
                        break;
                    case 4960:
                        description = "IPsec dropped an inbound packet that failed an integrity check.";
                        break;
                    case 4961:
                        description = "IPsec dropped an inbound packet that failed a replay check.";
                        break;
                    case 4962:
                        description = "IPsec dropped an inbound packet that failed a replay check.";
                        break;
                    case 4963:
                        description = "IPsec dropped an inbound clear text packet that should have been secured.";
                        break;
                    case 4964:
                        description = "Special groups have been assigned to a new logon.";
                        break;
                    case 4965:
                        description = "IPsec received a packet from a computer with an incorrect SPI.";
                        break;
                    case 4976:
                        description = "IPsec received an invalid negotiation packet.";
                        break;
                    case 4977:
                        description = "IPsec received an invalid negotiation packet.";
                        break;
                    case 4978:
                        description = "IPsec received an invalid negotiation packet";
                        break;
                    case 4979:
                        description = "IPsec Main Mode and Extended Mode sec. assoc. were established.";
                        break;
                    case 4980:
                        description = "IPsec Main Mode and Extended Mode security associations were established.";
                        break;
                    case 4981:
                        description = "IPsec Main Mode and Extended Mode security associations were established.";
                        break;
                    case 4982:
                        description = "IPsec Main Mode and Extended Mode security associations were established.";
                        break;
                    case 4983:
                        description = "An IPsec Extended Mode negotiation failed. ";
                        break;
                    case 4984:
                        description = "An IPsec Extended Mode negotiation failed.";
                        break;
                    case 4985:
                        description = "The state of a transaction has changed.";
                        break;
                    // Ids 5000 to 5006 all give the same label.
                    case 5000:
                        description = "RQ: Client connection state validated";
                        break;
                    case 5001:
                        description = "RQ: Client connection state validated";
                        break;
                    case 5002:
                        description = "RQ: Client connection state validated";
                        break;
                    case 5003:
                        description = "RQ: Client connection state validated";
                        break;
                    case 5004:
                        description = "RQ: Client connection state validated";
                        break;
                    case 5005:
                        description = "RQ: Client connection state validated";
                        break;
                    case 5006:
                        description = "RQ: Client connection state validated";
                        break;
                    case 5007:
                        description = "RQ: Auth. DLL load failure";
                        break;
                    case 5008:
                        description = "RQ: Custom verifier DLL load failure";
                        break;
                    case 5009:
                        description = "RQ: unable to load service config.";
                        break;
                    case 5010:
                        description = "RQ: RA and Routing server int. not detected";
                        break;
                    case 5011:
                        description = "RQ: Unable to listen on port";
                        break;
                    case 5012:
                        description = "RQ: Invalid response from client";
                        break;
                    case 5013:
                        description = "RQ: Ra and Routing server connect failed";
                        break;
                    case 5014:
                        description = "RQ: Service stopping";
                        break;
                    case 5015:
                        description = "RQ: Response sending failed";
                        break;
                    case 5024:
                        description = "The Windows Firewall Service has started successfully.";
                        break;
                    case 5025:
                        description = "The Windows Firewall Service has been stopped.";
                        break;
                    case 5027:
                        description = "The Win.Firewall Service was unable to retrieve the security policy. ";
                        break;
                    case 5028:
                        description = "The Win.Firewall was unable to parse the new security policy.";
                        break;
                    case 5029:
                        description = "The Windows Firewall Service failed to initialize the driver.";
                        break;
                    case 5030:
                        description = "The Windows Firewall Service failed to start.";
                        break;
                    case 5031:
                        description = "The Windows Firewall Service blocked an application.";
                        break;
                    case 5032:
                        description = "Win.Firewall was unable to notify the user.";
                        break;
                    case 5033:
                        description = "The Windows Firewall Driver has started successfully.";
                        break;
                    case 5034:
                        description = "The Windows Firewall Driver has been stopped.";
                        break;
                    case 5035:
                        description = "The Windows Firewall Driver failed to start.";
                        break;
                    case 5037:
                        description = "The Windows Firewall Driver detected critical runtime error.";
                        break;
                    case 5038:
                        description = "The image hash of a file is not valid.";
                        break;
                    case 5039:
                        description = "A registry key was virtualized.";
                        break;
                    case 5040:
                        description = "A change has been made to IPsec settings.";
                        break;
                    case 5041:
                        description = "A change has been made to IPsec settings.";
                        break;
                    case 5042:
                        description = "A change has been made to IPsec settings.";
                        break;
                    case 5043:
                        description = "A change has been made to IPsec settings.";
                        break;
                    case 5044:
                        description = "A change has been made to IPsec settings.";
                        break;
                    case 5045:
                        description = "A change has been made to IPsec settings.";
                        break;
                    case 5046:
                        description = "A change has been made to IPsec settings.";
                        break;
                    case 5047:
                        description = "A change has been made to IPsec settings.";
                        break;
                    case 5048:
                        description = "A change has been made to IPsec settings.";
                        break;
                    case 5049:
                        description = "An IPsec Security Association was deleted.";
                        break;
                    case 5050:
                        description = "Attempt to programmatically disable the Windows Firewall ";
                        break;
                    case 5051:
                        description = "Domain controller not reponsive";
                        break;
                    case 5052:
                        description = "No domain controller for domain";
                        break;
                    case 5056:
                        description = "A cryptographic self test was performed.";
                        break;
                    case 5057:
                        description = "A cryptographic primitive operation failed.";
                        break;
                    case 5058:
                        description = "Key file operation.";
                        break;
                    case 5059:
                        description = "Key migration operation.";
                        break;
                    case 5060:
                        description = "Verification operation failed.";
                        break;
                    case 5061:
                        description = "Cryptographic operation.";
                        break;
                    case 5062:
                        description = "A kernel-mode cryptographic self test was performed.";
                        break;
                    case 5063:
                        description = "A cryptographic provider operation was attempted.";
                        break;
                    case 5064:
                        description = "A cryptographic context operation was attempted.";
                        break;
                    case 5065:
                        description = "A cryptographic context modification was attempted.";
                        break;
                    case 5066:
                        description = "A cryptographic function operation was attempted.";
                        break;
                    case 5067:
                        description = "A cryptographic function modification was attempted.";
                        break;
                    case 5068:
                        description = "A cryptographic function provider operation was attempted.";
                        break;
                    case 5069:
                        description = "A cryptographic function property operation was attempted.";
                        break;
                    case 5070:
                        description = "A cryptographic function property modification was attempted.";
                        break;
                    case 5100:
                        description = "RA: File sent from local user to remote user";
                        break;
                    case 5101:
                        description = "RA: File received by local user from remote user";
                        break;
                    case 5102:
                        description = "RA: XML parsing error";
                        break;
                    case 5103:
                        description = "RA: Expert rem. user started controlling novice user";
                        break;
                    case 5104:
                        description = "RA: Expert rem. user stopped controlling novice user";
                        break;
                    case 5105:
                        description = "RA: Expert loc. user started controlling novice user";
                        break;
                    case 5106:
                        description = "RA: Expert loc. user stopped controlling novice user";
                        break;
                    case 5120:
                        description = "OCSP Responder Service Started.";
                        break;
                    case 5121:
                        description = "OCSP Responder Service Stopped.";
                        break;
                    case 5122:
                        description = "A Configuration entry changed in the OCSP Responder Service.";
                        break;
                    case 5123:
                        description = "A configuration entry changed in the OCSP Responder Service.";
                        break;
                    case 5124:
                        description = "A security setting was updated on OCSP Responder Service.";
                        break;
                    case 5125:
                        description = "A request was submitted to OCSP Responder Service.";
                        break;
                    case 5126:
                        description = "Signing Certificate was automatically updated by the OCSP RS.";
                        break;
                    case 5127:
                        description = "The OCSP Revocation Provider successfully updated.";
                        break;
                    case 5136:
                        description = "A directory service object was modified.";
                        break;
                    case 5137:
                        description = "A directory service object was created.";
                        break;
                    case 5138:
                        description = "A directory service object was undeleted.";
                        break;
                    case 5139:
                        description = "A directory service object was moved.";
                        break;
                    case 5140:
                        description = "A network share object was accessed.";
                        break;
                    case 5152:
                        description = "The Windows Filtering Platform blocked a packet.";
                        break;
                    case 5153:
                        description = "WFP filter has blocked a packet.";
                        break;
                    case 5154:
                        description = "The WFP has permitted an application listen on a port.";
                        break;
                    case 5155:
                        description = "The WFP has blocked an application from listening on a port.";
                        break;
                    case 5156:
                        description = "The Windows Filtering Platform has allowed a connection.";
                        break;
                    case 5157:
                        description = "The Windows Filtering Platform has blocked a connection.";
                        break;
                    case 5158:
                        description = "The WFP has permitted a bind to a local port.";
                        break;
                    case 5159:
                        description = "The Windows Filtering Platform has blocked a bind to a local port.";
                        break;
                    case 5251:
                        description = "HelpAssistant account disabled/missing";
                        break;
                    case 5252:
                        description = "Unable to open help ticket table";
                        break;
                    case 5253:
                        description = "Encr/Decr. start failure";
                        break;
                    case 5254:
                        description = "RA: Error occured during setup";
                        break;
                    case 5255:
                        description = "Winsock library start failure";
                        break;
                    case 5256:
                        description = "Rem. Desktop Help session man. start failure";
                        break;
                    case 5257:
                        description = "Session resolver start failure";
                        break;
                    case 5258:
                        description = "Unable to register Session resolver";
                        break;
                    case 5259:
                        description = "Unable to start ICS library";
                        break;
                    case 5260:
                        description = "Rem. Desktop session man. set up failure";
                        break;
                    case 5261:
                        description = "User has accepted a session";
                        break;
                    case 5262:
                        description = "Session for user ended";
                        break;
                    case 5263:
                        description = "Session not accepted by user";
                        break;
                    case 5264:
                        description = "User didn't respond to session";
                        break;
                    case 5265:
                        description = "Session not accepted: session inactive";
                        break;
                    case 5266:
                        description = "Session not accepted: already helped user";
                        break;
                    case 5267:
                        description = "Session not accepted: unknown error";
                        break;
                    case 5268:
                        description = "Novide local user started RA reverse conn.";
                        break;
                    case 5269:
                        description = "RA connection failed: help ticket inv.";
                        break;
                    case 5270:
                        description = "RA ticket created";
                        break;
                    case 5271:
                        description = "RA ticket deleted";
                        break;
                    case 5272:
                        description = "User created a RA Expert Ticket";
                        break;
                    case 5273:
                        description = "RA: Opened channel for RA session";
                        break;
                    case 5274:
                        description = "Expert local user opened ticket";
                        break;
                    case 5376:
                        description = "Credential Manager credentials were backed up.";
                        break;
                    case 5377:
                        description = "Credential Manager credentials were restored from a backup.";
                        break;
                    case 5378:
                        description = "Term. Server: No usable cert. found";
                        break;
                    case 5380:
                        description = "Term. Server using expiring cert.";
                        break;
                    case 5381:
                        description = "Term. Server using expired cert.";
                        break;
                    case 5382:
                        description = "Term. Serv.: Cert. not containing Ench. Key Usage";
                        break;
                    case 5383:
                        description = "Term. Serv.: Unable to access private key";
                        break;
                    case 5384:
                        description = "Term. Server: Insonsistent auth. settings";
                        break;
                    case 5440:
                        description = "The following callout was present when the WFPBFE started.";
                        break;
                    case 5441:
                        description = "The following filter was present when the WFPFE started.";
                        break;
                    case 5442:
                        description = "The provider was present when the WFPBFE started.";
                        break;
                    case 5443:
                        description = "The following provider context was present when the WFPBFE started.";
                        break;
                    case 5444:
                        description = "The following sub-layer was present when the WFPBFE started.";
                        break;
                    case 5446:
                        description = "A Windows Filtering Platform callout has been changed.";
                        break;
                    case 5447:
                        description = "A Windows Filtering Platform filter has been changed.";
                        break;
                    case 5448:
                        description = "A Windows Filtering Platform provider has been changed.";
                        break;
                    case 5449:
                        description = "A Windows Filtering Platform provider context has been changed.";
                        break;
                    case 5450:
                        description = "A Windows Filtering Platform sub-layer has been changed.";
                        break;
                    case 5451:
                        description = "An IPsec Quick Mode security association was established.";
                        break;
                    case 5452:
                        description = "An IPsec Quick Mode security association ended.";
                        break;
                    case 5453:
                        description = "An IPsec negotiation with a remote computer failed. ";
                        break;
                    case 5456:
                        description = "PAStore Engine applied AD storage IPsec policy on the computer.";
                        break;
                    case 5457:
                        description = "PAStore Engine failed to apply AD storage IPsec policy .";
                        break;
                    case 5458:
                        description = "PAStore Engine applied locally cached copy of AD storage IPsec policy.";
                        break;
                    case 5459:
                        description = "PAStore Engine failed to apply AD storage IPsec policy .";
                        break;
                    case 5460:
                        description = "PAStore Engine applied local registry storage IPsec policy.";
                        break;
                    case 5461:
                        description = "PAStore Engine failed to apply local registry storage IPsec policy.";
                        break;
                    case 5462:
                        description = "PAStore Engine failed to apply rules of the active IPsec policy.";
                        break;
                    case 5463:
                        description = "PAStore Engine polled for changes to the active IPsec policy.";
                        break;
                    case 5464:
                        description = "PAStore Engine polled for changes to the active IPsec policy.";
                        break;
                    case 5465:
                        description = "PAStore Engine received a control for forced reloading.";
                        break;
                    case 5466:
                        description = "PAStore Engine polled for changes to the Active Directory IPsec policy,";
                        break;
                    case 5467:
                        description = "PAStore Engine polled for changes to the AD IPsec policy.";
                        break;
                    case 5468:
                        description = "PAStore Engine polled for changes to the AD IPsec policy.";
                        break;
                    case 5471:
                        description = "PAStore Engine loaded local storage IPsec policy.";
                        break;
                    case 5472:
                        description = "PAStore Engine failed to load local storage IPsec policy.";
                        break;
                    case 5473:
                        description = "PAStore Engine loaded directory storage IPsec policy.";
                        break;
                    case 5474:
                        description = "PAStore Engine failed to load directory storage IPsec policy.";
                        break;
                    case 5477:
                        description = "PAStore Engine failed to add quick mode filter.";
                        break;
                    case 5478:
                        description = "IPsec Services has started successfully.";
                        break;
                    case 5479:
                        description = "IPsec Services has been shut down successfully.";
                        break;
                    case 5480:
                        description = "IPsec Services failed to get the complete list of network interfaces.";
                        break;
                    case 5483:
                        description = "IPsec Services failed to initialize RPC server.";
                        break;
                    case 5484:
                        description = "IPsec Services has experienced a failure.";
                        break;
                    case 5485:
                        description = "IPsec Services failed to process some IPsec filters ";
                        break;
                    case 5601:
                        description = "WinMgmt: Repository files load failed";
                        break;
                    case 5602:
                        description = "WinMgmt: Repository upgrade failure";
                        break;
                    case 5603:
                        description = "Provider registered w/o HostingModel";
                        break;
                    case 5605:
                        description = "Access to namespace denied";
                        break;
                    case 5606:
                        description = "WinMgmt: async. delivery of results failed";
                        break;
                    case 5632:
                        description = "A request was made to authenticate to a wireless network.";
                        break;
                    case 5633:
                        description = "A request was made to authenticate to a wired network.";
                        break;
                    case 5712:
                        description = "A Remote Procedure Call (RPC) was attempted.";
                        break;
                    case 5888:
                        description = "An object in the COM+ Catalog was modified.";
                        break;
                    case 5889:
                        description = "An object was deleted from the COM+ Catalog.";
                        break;
                    case 5890:
                        description = "An object was added to the COM+ Catalog.";
                        break;
                    // For 6000, 6005 and 6006 the table text gets an eventlog - prefix. Even an
                    // empty lookup therefore leaves the prefix, and the result never becomes N/A.
                    case 6000:
                        description = "eventlog - " + GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    // Ids 6002, 6004 and 6008 use the table text with no prefix.
                    case 6002:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 6004:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 6005:
                        description = "eventlog - " + GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 6006:
                        description = "eventlog - " + GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 6008:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 6144:
                        description = "Security policy has been applied successfully. ";
                        break;
                    case 6145:
                        description = "One or more errors occured while processing security policy.";
                        break;
                    case 6161:
                        description = "Document failed to print";
                        break;
                    case 6162:
                        description = "Spooler det. comp. with many open GDI obj.";
                        break;
                    case 6600:
                        description = "Log Serv.: Invalid log sector";
                        break;
                    case 6601:
                        description = "Log Serv.: Log sector with inval. parity";
                        break;
                    case 6602:
                        description = "Log Serv.: Remapped log sector found";
                        break;
                    case 6603:
                        description = "Log Serv.: Partial log block found";
                        break;
                    case 6604:
                        description = "Log Serv.: Acces attempt outside log range";
                        break;
                    case 6605:
                        description = "Log Serv.: User marchall. buffers exhausted";
                        break;
                    case 6606:
                        description = "Log Serv.: Read attempt with inv. context";
                        break;
                    case 6607:
                        description = "Log Serv.: Inv. log restart area";
                        break;
                    case 6608:
                        description = "Log Serv.: Inv. log block version";
                        break;
                    case 6609:
                        description = "Log Serv.: Inv. log block";
                        break;
                    case 6610:
                        description = "Log Serv.: Attempt with inv. read mode";
                        break;
                    case 6611:
                        description = "Log Serv.: No restart area in log stream";
                        break;
                    case 6612:
                        description = "Log Serv.: Corrupted metadata file";
                        break;
                    case 6613:
                        description = "Log Serv.: Other Metadata file detected";
                        break;
                    case 6614:
                        description = "Log Serv.: Inconsistent data in metadata f.";
                        break;
                    case 6615:
                        description = "Log Serv.: Attempt to allocate res. space";
                        break;
                    case 6616:
                        description = "Log Serv.: Sheduled downl. failed";
                        break;
                    case 6617:
                        description = "Log Serv.: Max. containers in log f.";
                        break;
                    case 6618:
                        description = "Log Serv.: Attempt to r/w backward";
                        break;
                    case 6619:
                        description = "Log Serv.: Same type pol. present";
                        break;
                    case 6620:
                        description = "Log Serv.: Log pol. not installed when req.";
                        break;
                    case 6621:
                        description = "Log Serv.: Installed pol. set invalid";
                        break;
                    case 6622:
                        description = "Log Serv.: Policy prevented operation";
                        break;
                    case 6623:
                        description = "Log Serv.: Unable to claim log space";
                        break;
                    case 6624:
                        description = "Log record not a record in log f.";
                        break;
                    case 6625:
                        description = "No. of reserved log records inv.";
                        break;
                    case 6626:
                        description = "Reserved log space invalid";
                        break;
                    case 6627:
                        description = "Tail or base of active log inv.";
                        break;
                    case 6628:
                        description = "Log space exhausted";
                        break;
                    case 6629:
                        description = "Log cannot be set to requested size";
                        break;
                    case 6630:
                        description = "Direct write to log denied";
                        break;
                    case 6631:
                        description = "Op. failed: Log is dedicated";
                        break;
                    case 6632:
                        description = "Op. requires archive context";
                        break;
                    case 6633:
                        description = "Log archival in progress";
                        break;
                    case 6634:
                        description = "Op. requires non-emphermal log";
                        break;
                    case 6635:
                        description = "Min. two containers needed before r/w";
                        break;
                    case 6636:
                        description = "Log client already registered";
                        break;
                    case 6637:
                        description = "Log client not registered";
                        break;
                    case 6638:
                        description = "Handle log full cond. req. already made";
                        break;
                    case 6639:
                        description = "Log Serv.: Attempt to read error";
                        break;
                    case 6640:
                        description = "Log Serv.: Attempt to write error";
                        break;
                    case 6641:
                        description = "Log Serv.: Attempt too open log error";
                        break;
                    case 6642:
                        description = "Log Serv.: Inv. container state";
                        break;
                    case 6643:
                        description = "Log Serv.: Incorrect state to perf. action";
                        break;
                    case 6644:
                        description = "Log space cannot be claimed.";
                        break;
                    case 6645:
                        description = "Log metadata flush failed";
                        break;
                    case 6646:
                        description = "Security on the log inconsist.";
                        break;
                    // Ids 7000, 7011, 7026, 7031, 7034 and 7036 take their text from the table. Id
                    // 7041 has fixed text.
                    case 7000:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 7011:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 7026:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 7031:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 7034:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 7036:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                    case 7041:
                        description = "Service unable to log on";
                        break;
                    case 8229:
                        description = "Distributed COM Users";
                        break;
                    case 8480:
                        description = "Members can use distr. COM events";
                        break;
                    // Case order does not matter in a switch, so 8191 is matched like any other
                    // constant even though it follows 8480.
                    case 8191:
                        description = "Highest System-Defined Audit Message Value.";
                        break;
                    // Ids with no fixed text fall back to the descriptions table.
                    default:
                        description = GetDescriptionFromTable(sibling, desciption_id);
                        break;
                }
            }

            // An empty result, whether from a fixed empty text, an empty lookup or a row without
            // an event id column, becomes N/A before the suffix is added.
            if (description == string.Empty)
            {
                description = Properties.Resources.NA;
            }

            // For example, "User Logoff (538)". Without an event id, the suffix is " (N/A)".
            if (isEventIdRequired)
            {
                if (eventId == -1)
                {
                    description = description + " (N/A)";
                }
                else
                {
                    description = description + " (" + eventId.ToString() + ")";
                }
            }

            return description;
        }

        /// <summary>
        /// Public helper that turns the seconds in field 04 of event 6013 into an h:m:s string. Any
        /// other event, or a missing field, gives an empty string.
        /// </summary>
        public static string GetUptime(DataRow sibling)
        {
            string uptime = string.Empty;
            string seconds = "field 04";
            if (sibling.HasCol(m_eventID))
            {
                int eventId = (int)sibling.GetValue(m_eventID);
                // For event 6013, field 04 holds seconds and is shown as h:m:s without zero
                // padding. For example, 3725 becomes 1:2:5. Non-numeric text throws a
                // FormatException.
                if (eventId == 6013 && sibling.HasCol(seconds))
                {
                    // The value is cast to string and then parsed, so field 04 must be stored as
                    // text.
                    string secondsData = (string)sibling.GetValue(seconds);
                    int totalSeconds = System.Convert.ToInt32(secondsData);

                    // Integer division gives the hours, and the remainder splits into minutes and
                    // seconds. 90061 seconds gives 25:1:1, so hours do not wrap at 24.
                    uptime = (totalSeconds / (60 * 60)).ToString() + ":" + ((totalSeconds % (60 * 60)) / (60)).ToString() + ":" + (totalSeconds % (60)).ToString();
                }
            }
            return uptime;
        }

        #endregion

        /// <summary>
        /// Builds a date-plus-hour label, so rows from the same hour of the same day share one
        /// value.
        /// </summary>
        private static string GetDistinctHour(DataRow sibling)
        {
            string occureddate = "date";
            string occuredtime = "time";
            string value = Properties.Resources.NA;
            if (sibling.HasCol(occureddate))
            {
                DateTime dtDate = (DateTime)sibling.GetValue(occureddate);
                occureddate = dtDate.ToString(FormatUtils.DateFormatShort);
                if (sibling.HasCol(occuredtime))
                {
                    // The time column's own date parts are copied into the new DateTime, but only
                    // the hour survives into the label. The date text comes from the date column.
                    dtDate = (DateTime)sibling.GetValue(occuredtime);
                    // The minutes and seconds are cut off to bucket rows by hour.
                    occuredtime = new DateTime(dtDate.Year, dtDate.Month, dtDate.Day, dtDate.Hour, 0, 0).ToString(FormatUtils.TimeFormatExtraShort);
                    // A time of 14:37:12 becomes 14:00:00 before formatting with
                    // TimeFormatExtraShort. The date and hour strings then fill
                    // DateTimePatternShort.
                    value = string.Format(FormatUtils.DateTimePatternShort, occureddate, occuredtime);
                }
                else
                {
                    value = string.Format(FormatUtils.DateTimePatternShort, occureddate, Properties.Resources.NA);
                }
            }
            return value;
        }

        /// <summary>
        /// Labels the date with its year and a culture-dependent week number, in the form year -
        /// week #n. A row without a date column gives N/A.
        /// </summary>
        private static string GetDistinctWeek(DataRow sibling)
        {
            string occureddate = "date";
            string pattern = "{0} - week #{1}";
            string value = Properties.Resources.NA;
            if (sibling.HasCol(occureddate))
            {
                DateTime dtDate = (DateTime)sibling.GetValue(occureddate);
                DateTimeFormatInfo dfi = DateTimeFormatInfo.CurrentInfo;
                Calendar cal = dfi.Calendar;
                // The week number follows the current culture's calendar rules, so the same date
                // can land in different weeks on different machines.
                value = string.Format(pattern, dtDate.Year, cal.GetWeekOfYear(dtDate, dfi.CalendarWeekRule, dfi.FirstDayOfWeek));
            }
            return value;
        }

        /// <summary>
        /// Labels the date with its year, month number and abbreviated month name. A row without a
        /// date column gives N/A.
        /// </summary>
        private static string GetDistinctMonth(DataRow sibling)
        {
            string occureddate = "date";
            string pattern = "{0}.{1} ({2})";
            string value = Properties.Resources.NA;
            if (sibling.HasCol(occureddate))
            {
                DateTime dtDate = (DateTime)sibling.GetValue(occureddate);
                // For example, a date in March 2024 becomes "2024.3 (Mar)". The month abbreviation
                // follows the current culture.
                value = string.Format(pattern, dtDate.Year, dtDate.Month, dtDate.ToString("MMM"));
            }
            return value;
        }

        /// <summary>
        /// Reads the trap data column and turns it into name - value lines. A missing column or a
        /// null value keeps N/A.
        /// </summary>
        private static string GetTrapData(DataRow sibling)
        {
            string value = Properties.Resources.NA;
            string field = "trap data";
            if (sibling.HasCol(field))
            {
                DataValue dv = sibling.GetValue(field);
                if (dv != null)
                {
                    value = dv.ToString();
                    value = BuildTrapData(value);
                }
            }
            return value;
        }

        /// <summary>
        /// Example: $sysName:host1:x$ifIndex:3:y$ loses its outer $ signs and splits into sysName,
        /// host1, x, ifIndex, 3 and y. The result is a newline followed by sysName -
        /// host1&lt;br/&gt;ifIndex - 3&lt;br/&gt;. Null or empty input gives an empty string.
        /// </summary>
        private static string BuildTrapData(string trapdata)
        {
            StringBuilder sb = new StringBuilder();
            string name = string.Empty;
            string value = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(trapdata))
                {
                    // The result always starts with a newline whenever there is any input.
                    sb.Append("\n");
                    if (trapdata.StartsWith("$"))
                    {
                        // Only one leading $ and one trailing $ are removed. Any further $ signs
                        // act as separators.
                        trapdata = trapdata.Remove(0, 1);
                    }
                    if (trapdata.EndsWith("$"))
                    {
                        trapdata = trapdata.Remove(trapdata.Length - 1, 1);
                    }
                    // The data is read as name:value:gap triples separated by $ or :. A missing
                    // value raises IndexOutOfRange, which the empty catch swallows, keeping the
                    // pairs built so far.
                    string[] trapparts = trapdata.Split(new char[] { '$', ':' });
                    // The index steps by three, so every third part is skipped as a separator and
                    // never printed.
                    for (int index = 0; index < trapparts.Length; index += 3)
                    {
                        name = trapparts[index];
                        value = trapparts[index + 1];
                        // Empty names and values show as N/A rather than blank.
                        if (string.IsNullOrEmpty(name))
                        {
                            name = Properties.Resources.NA;
                        }
                        if (string.IsNullOrEmpty(value))
                        {
                            value = Properties.Resources.NA;
                        }
                        // Names and values go into the result unchanged, and each pair ends with a
                        // <br/> tag.
                        sb.AppendFormat("{0} - {1}<br/>", name, value);
                    }
                }
            }
            catch
            {
            }
            return sb.ToString();
        }
    }
}
