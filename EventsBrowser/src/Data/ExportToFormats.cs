/*
 * Writes the rows from an IExportData source to a CSV, HTML or HTML report file at PathFilename,
 * and reports progress and the outcome through StatusNotificationReceived. DoWork drives the
 * export: it chooses the columns (the QueryId's columns for CSV and HTML, the table definition
 * file for HTMLReport), caps the record count at 20000, writes the header, fetches pages of 1000
 * rows and writes one line per row, then writes the footer after the last page. The header, row
 * and footer builders each dispatch on ReportType. WriteData shares the open FileStream and
 * StreamWriter fields across calls, and DoWork's finally block closes them. CancelClicked is
 * checked before each page.
 */
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;
using System.Net;
using selmcrmi.FilteringConfig;
using DLibCommon;
using DLibCommon.Row;
using selmcrmi;
using FilteringConfig = selmcrmi.FilteringConfig;

namespace EventsBrowser.Data
{
    public class ExportToFormats
    {
        /// <summary>
        /// Rows fetched per request and the divisor for the page count, so 2500 records make 3
        /// pages.
        /// </summary>
        private int pageSize = 1000;
        /// <summary>
        /// Upper bound on exported records; a larger count is cut to this value and reported with
        /// result code 4.
        /// </summary>
        private const int maxNoRecords = 20000;

        /// <summary>
        /// Built once per instance from Config.DataFolder; the style path ends with a separator, so
        /// file names are appended to it directly.
        /// </summary>
        String templateBasicPath = Config.DataFolder + Constants.TEMPLATEVIEWS_PATH + Constants.BASIC_TEMPLATE;
        String templateStylePath = Config.DataFolder + Constants.TEMPLATEVIEWS_PATH;
        String templateDefinitionsPath = Config.DataFolder + Constants.TABLEDEFINITION_PATH;


        public delegate void StatusNotificationDelegate(StatusNotification status);

        /// <summary>
        /// Used only to pass EvtTableInfo when resolving the query's columns. It must be set before
        /// DoWork for CSV and HTML, whereas DataManager supplies the count and the rows for every
        /// format.
        /// </summary>
        public DLibOperations dataManager;

        public StatusNotificationDelegate StatusNotificationReceived;

        /// <summary>
        /// Set from outside to stop the export; it is read once before each page, so a page already
        /// being written is finished first.
        /// </summary>
        public bool CancelClicked;
        /// <summary>
        /// Opened by the first WriteData call (isInit) and reused by later calls;
        /// CloseWritingComponents closes both.
        /// </summary>
        FileStream fileStream;
        StreamWriter streamWriter;

        /// <summary>
        /// Number of records to export after the cap; ExportedNoRecords returns it.
        /// </summary>
        long count = 0;
        /// <summary>
        /// Flips after every HTML row, so rows alternate between plain rows and rows with class
        /// alt.
        /// </summary>
        bool useAltStyle;
        /// <summary>
        /// Filled only for HTMLReport: the definitions sorted by Index, and the distinct header
        /// names taken from them.
        /// </summary>
        List<FieldDefinitionExport> listDefinition;
        List<string> reportColumns;

        public IExportData DataManager { get; set; }

        public long ExportedNoRecords
        {
            get { return count; }
        }

        public long MaxRecords
        {
            get { return maxNoRecords; }
        }

        /// <summary>
        /// Optional per-column maps from stored values to display text; they apply to each cell
        /// whose column name is a key.
        /// </summary>
        public Dictionary<string, FilteringConfig.DisplayValues> DefaultValues { get; set; }

        public string QueryId { get; set; }
        public string EsmProductName { get; set; }
        public string FilterName { get; set; }

        public ExportFormats ReportType { get; set; }
        public string PathFilename { get; set; }
        public List<DRow> ListRows { get; set; }

        public List<FilteringConfig.ColumnInfo> Columns { get; set; }

        /// <summary>
        /// Raises the event only when a handler is attached and status is not null.
        /// </summary>
        private void OnStatusNotification(StatusNotification status)
        {
            if (StatusNotificationReceived != null && status != null)
            {
                StatusNotificationReceived.Invoke(status);
            }
        }

        /// <summary>
        /// Gets the column map of QueryId from ColumnsManager, using dataManager's EvtTableInfo.
        /// HTML writes every column in this map, while CSV writes only the ones marked Visible.
        /// </summary>
        private List<FilteringConfig.ColumnInfo> GetVisibleColumns()
        {
            ColumnsManager manager = new ColumnsManager();

            FilteringConfig.ColumnsMap colMap = manager.GetColumnsHeaderForQueryId(QueryId, dataManager.EvtTableInfo);

            return colMap.Columns;
        }

        /// <summary>
        /// Reads the column's raw bytes from the row and converts them by the column's TypeCode.
        /// Columns named time and date use FormatUtils' formats, and other dates use the default
        /// format. Any other type code, Double among them, is logged and gives an empty string.
        /// </summary>
        public String FormatData(DRow row, FilteringConfig.ColumnInfo column)
        {
            byte[] rowValue = row.GetValue(column.Name);
            string value = "";
            switch (column.Type)
            {
                case TypeCode.Byte:
                    value = ByteConverter.ToByte(rowValue).ToString();
                    break;
                case TypeCode.Int16:
                    value = ByteConverter.ToInt16(rowValue).ToString();
                    break;
                case TypeCode.UInt16:
                    value = ByteConverter.ToUInt16(rowValue).ToString();
                    break;
                case TypeCode.Int32:
                    value = ByteConverter.ToInt32(rowValue).ToString();
                    break;
                case TypeCode.UInt32:
                    value = ByteConverter.ToUInt32(rowValue).ToString();
                    break;
                case TypeCode.Int64:
                    value = ByteConverter.ToInt64(rowValue).ToString();
                    break;
                case TypeCode.UInt64:
                    value = ByteConverter.ToUInt64(rowValue).ToString();
                    break;
                case TypeCode.DateTime:
                    DateTime date = ByteConverter.ToDateTime(rowValue);
                    if (column.Name == "time")
                    {
                        value = date.ToString(string.Format(FormatUtils.FormatTime));
                    }
                    else if (column.Name == "date")
                    {
                        value = date.ToString(string.Format(FormatUtils.FormatDate));
                    }
                    else
                    {
                        value = date.ToString();
                    }                                        
                    break;
                case TypeCode.String:
                    value = ByteConverter.ToString(rowValue);
                    break;
                default:
                    LANDETROLog.LogWarning("Unsupported type code:" + column.Name);
                    value = "";
                    break;
            }

            // check to see if we need to replace default values
            if (DefaultValues != null && DefaultValues.ContainsKey(column.Name))
            {
                // Only non-empty values are mapped, by indexing the map with the value; for
                // example, with a map whose entry 2 is High, a stored 2 is written as High.
                DisplayValues displayValues = DefaultValues[column.Name];
                if (!String.IsNullOrEmpty(value))
                {
                    value = displayValues.Values[value];
                }
            }

            return value;
        }

        /// <summary>
        /// Returns the file's first line for ReportType, or null for an unknown type. Only
        /// HTMLReport uses pTemplatePath.
        /// </summary>
        private String CreateHeader(String pTemplatePath)
        {
            switch (ReportType)
            {
                case ExportFormats.HTMLReport:
                    return CreateHTMLHeaderReport(pTemplatePath);
                case ExportFormats.HTML:
                    return CreateHTMLHeader();
                case ExportFormats.CSV:
                    return CreateCSVHeader();
                default:
                    break;
            }
            return null; 
        }

        private String CreateHTMLHeaderReport(String pTemplatePath)
        {

            string header = "";

            XMLParser xMLParser = new XMLParser(pTemplatePath);
            String templateHeader = xMLParser.GetProperty("Header");
            String styleContent = xMLParser.GetProperty("StyleFile");
            string bodyT = xMLParser.GetProperty("BodyT");
            //get the style from css file
            String styleContentFromFile = this.GetStyleFromCSS(styleContent);
            // BodyT is a format string: {0} and {2} receive FilterName, {1} EsmProductName and {3}
            // today's long date.
            bodyT = String.Format(bodyT, FilterName, EsmProductName, FilterName, DateTime.Now.ToLongDateString());
            string columnHeadersRow = "<tr>";
            foreach (string columnName in reportColumns)
            {
                columnHeadersRow = columnHeadersRow + "<th>" + columnName + "</th>\n";
            }
            columnHeadersRow = columnHeadersRow + "</tr>";
            // The parts are joined without separators, so the template texts must supply the
            // markup around the style text and the header row; there is one th per distinct report
            // column, in definition order.
            header = templateHeader + styleContentFromFile + bodyT + columnHeadersRow;

            return header;
        }

        /// <summary>
        /// Joins the display names of Visible columns with commas, in the order of Columns; for
        /// example, columns A, B (hidden) and C give A,C.
        /// </summary>
        private String CreateCSVHeader()
        {
            // create first row with the names of the columns
            string result = "";
            for (int i = 0; i < Columns.Count; i++)
            {
                if (i < Columns.Count - 1)
                {
                    if (Columns[i].Visible)
                    {
                        result += Columns[i].DisplayName + ",";
                    }
                }
                else if (Columns[i].Visible)
                {
                    result += Columns[i].DisplayName;
                }
            }
            return result;
        }

        /// <summary>
        /// Same layout as the report header, read from the basic template, but with one th for each
        /// entry of Columns regardless of its Visible flag.
        /// </summary>
        private String CreateHTMLHeader()
        {
            String header = "";
            XMLParser xMLParser = new XMLParser(templateBasicPath);
            String templateHeader = xMLParser.GetProperty("Header");
            String styleContent = xMLParser.GetProperty("StyleFile");
            string bodyT = xMLParser.GetProperty("BodyT");
            //get the style from css file
            String styleContentFromFile = this.GetStyleFromCSS(styleContent);
            bodyT = String.Format(bodyT, FilterName, EsmProductName, FilterName, DateTime.Now.ToLongDateString());
            string columnHeadersRow = "<tr>";
            foreach (FilteringConfig.ColumnInfo col in Columns)
            {
                columnHeadersRow = columnHeadersRow + "<th>" + col.DisplayName + "</th>\n";
            }
            columnHeadersRow = columnHeadersRow + "</tr>";
            header = templateHeader + styleContentFromFile + bodyT + columnHeadersRow;

            return header;
        }

        /// <summary>
        /// CSV gets an empty footer, which WriteLine turns into an empty last line; both HTML
        /// formats use the Footer text of the basic template.
        /// </summary>
        private String CreateFooter()
        {
            switch (ReportType)
            {
                case ExportFormats.HTMLReport:
                    return CreateFooterHtml();
                case ExportFormats.CSV:
                    return "";
                case ExportFormats.HTML:
                    return CreateFooterHtml();
                default:
                    break;
            }
            return "";
        }

        private String CreateFooterHtml()
        {
            XMLParser xMLParser = new XMLParser(templateBasicPath);
            return xMLParser.GetProperty("Footer");
        }

        /// <summary>
        /// Returns the text of the style file named by the template, read from the templates views
        /// folder. When the existence check finds no file, it returns an empty string and the
        /// header carries no style text.
        /// </summary>
        private string GetStyleFromCSS(String styleFile)
        {
            string styleContent = "";
            if (System.IO.File.Exists(templateStylePath + styleFile))
            {
                StreamReader sr = new StreamReader(templateStylePath + "\\" + styleFile);
                 styleContent = sr.ReadToEnd();
                sr.Close();
            }          
            return styleContent;
        }

        /// <summary>
        /// Called before a failed export's file is deleted and again in DoWork's finally block;
        /// closing an already closed StreamWriter or FileStream does not throw.
        /// </summary>
        private void CloseWritingComponents()
        {
            if (this.streamWriter != null)
            {
                this.streamWriter.Close();
            }
            if (this.fileStream != null)
            {
                this.fileStream.Close();
            }
        }

        /// <summary>
        /// Ceiling of count divided by page size: 2500 records at 1000 per page give 3 pages, and
        /// 2000 give 2.
        /// </summary>
        private int GetNoPages(long count, int numberRecords)
        {
            int noPages = -1;
            float pages = (float)count / (float)numberRecords;
            noPages = (int)Math.Ceiling(pages);
            return noPages;
        }

        /// <summary>
        /// The parameter is a page count. Returns the progress points each finished page adds,
        /// rounded down: 3 pages give 33, so the bar shows 33 and 66 before the last page reports
        /// 100.
        /// </summary>
        private int GetProcentageValue(int page)
        {
            int result = 0;
            float percent = 100.0f / (float)page;

            result = (int)Math.Floor(percent);
            return result;
        }

        /// <summary>
        /// Turns one row into one output line for ReportType; an unknown type gives null, and
        /// GetRecordsSaveToFile skips null lines.
        /// </summary>
        private String ProcessItem(DRow dr)
        {
            switch (ReportType)
            {
                case ExportFormats.CSV:
                    return ProcessItemCSV(dr);
                case ExportFormats.HTML:
                    return ProcessItemHTML(dr);
                case ExportFormats.HTMLReport:
                    return ProcessItemHTMLReport(dr);
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Builds one table row for the report. The row's event id and source values select, for
        /// each report column, the field definition that names the row column to show; a column
        /// without a matching definition shows N/A.
        /// </summary>
        private String ProcessItemHTMLReport(DRow dr)
        {
            DataRow row = dr.ToDataRow();
            // The event id is cast to int, then compared as text with each definition's EventId.
            int eventId = (int)row.GetValue("event id");
           
            string eventIdS = eventId.ToString();
            string source = (string)row.GetValue("source");
            String result = "";
            if (useAltStyle)
            {
                result = "<tr class=\"alt\" >";
            }
            else
            {
                result = "<tr>";
            }
            useAltStyle = !useAltStyle;
            foreach (string column in reportColumns)
            {
                string value = "N/A";
                FieldDefinitionExport fieldDef = CheckDataDefinition(column, source, eventIdS);
                if (fieldDef != null)
                {
                    DataValue dataColumnValue = row.GetValue(fieldDef.ColumnId);
                    // Each if tests one kind of value; DateTime values in the time and date
                    // columns use the same FormatUtils formats as FormatData.
                    if (dataColumnValue.IsDateTime)
                    {
                        if (fieldDef.ColumnId == "time")
                        {
                            DateTime dat = (DateTime)dataColumnValue;
                            value = dat.ToString(string.Format(FormatUtils.FormatTime));
                        }
                        else if (fieldDef.ColumnId == "date")
                        {
                            DateTime dat = (DateTime)dataColumnValue;
                            value = dat.ToString(string.Format(FormatUtils.FormatDate));
                        }
                        else
                        {
                            value = ((DateTime)dataColumnValue).ToString();
                        }                        
                    }
                    if (dataColumnValue.IsInteger)
                    {
                        value = ((int)dataColumnValue).ToString();
                    }
                    if (dataColumnValue.IsReal)
                    {
                        value = ((double)dataColumnValue).ToString();
                    }
                    if (dataColumnValue.IsString)
                    {
                        value = (string)dataColumnValue;
                    }
                }
               
                // check to see if we need to replace default values
                if (DefaultValues != null && DefaultValues.ContainsKey(column))
                {
                    DisplayValues displayValues = DefaultValues[column];
                    // Unlike FormatData, this looks up even "N/A" and empty values; a value with
                    // no entry in the map is kept as it is.
                    if (displayValues.Values.ContainsKey(value))
                    {
                        value = displayValues.Values[value];
                    }
                }
                // Cell text is HTML-encoded, so a value such as a<b is written as a&lt;b.
                value = "<td>" + WebUtility.HtmlEncode(value) + "</td>";
                result += value;
            }
            result += "</tr>";
            return result;
        }

        /// <summary>
        /// Writes one td for each entry of Columns, in sorted order and including columns not
        /// marked Visible; each value goes through FormatData and is HTML-encoded.
        /// </summary>
        private String ProcessItemHTML(DRow dr)
        {
            String result = "";

            if (useAltStyle)
            {
                result = "<tr class=\"alt\" >";
            }
            else
            {
                result = "<tr>";
            }
            useAltStyle = !useAltStyle;
            foreach (FilteringConfig.ColumnInfo column in Columns)
            {
                string value = FormatData(dr, column);
               
                    value = "<td>" + WebUtility.HtmlEncode(value) + "</td>";                                  
                result += value;
            }
            result += "</tr>";
            return result;
        }

        /// <summary>
        /// Writes only Visible columns, each through FormatData and then FormatCSVField; a comma
        /// follows every written value except one from the last column.
        /// </summary>
        private String ProcessItemCSV(DRow row)
        {
            String result = "";
            for (int i = 0; i < Columns.Count; i++)
            {
                if (Columns[i].Visible)
                {
                    string value = FormatData(row, Columns[i]);
                    value = FormatCSVField(value);

                    if (i != Columns.Count - 1)
                    {
                        value = value + ",";
                    }
                    result = result + value;
                }
            }
            return result;
        }

        /// <summary>
        /// Quotes are doubled first, and fields with a comma, a quote or a line break get wrapped
        /// in quotes.
        /// </summary>
        public String FormatCSVField(string field)
        {
            // Doubling runs first, and a field containing a quote is always wrapped afterwards;
            // for example, a"b becomes "a""b", while 42 stays unquoted.
            if (field.Contains("\""))
            {
                 field = field.Replace("\"","\"\"");
            }

            if (field.Contains(",") || field.Contains("\"") || field.Contains("\n") || field.Contains("\r"))
            {
                field = "\"" + field + "\"";
            }

            return field;           
        }

        /// <summary>
        /// With isInit, the file is opened with CreateNew when PathFilename does not exist and with
        /// Create when it does, so an older file at that path is truncated and replaced. Later
        /// calls write a line through the same writer and depend on that first call having been
        /// made. AutoFlush sends each line to the file at once.
        /// </summary>
        private void WriteData(String data, bool isInit)
        {          
          
            if (isInit)
            {
                if (!System.IO.File.Exists(PathFilename))
                {
                    this.fileStream = new FileStream(PathFilename, FileMode.CreateNew);
                    this.streamWriter = new StreamWriter(this.fileStream);
                    this.streamWriter.AutoFlush = true;
                }
                else
                {
                    this.fileStream = new FileStream(PathFilename, FileMode.Create);
                    this.streamWriter = new StreamWriter(this.fileStream);
                    this.streamWriter.AutoFlush = true;
                }
            }

            this.streamWriter.WriteLine(data);
        }


        /// <summary>
        /// Runs the whole export synchronously and sends one final status at the end. Result codes:
        /// 0 success, 1 no records or no pages, 2 IO or access error, 3 canceled in the page loop,
        /// 4 success with the count capped.
        /// </summary>
        public void DoWork()
        {
            // The report's columns are defined in the data folder's tableDefinition.xml.
            string templatePathTableDefFile = templateDefinitionsPath;
            // Same value as the templateBasicPath field; it is passed only to CreateHeader, where
            // only HTMLReport uses it.
            string templateBasicPath = templateStylePath + Constants.BASIC_TEMPLATE;

           

            int result = 0;
            try
            {

                // CSV and HTML take the query's columns sorted by Index; HTMLReport takes the
                // table definitions sorted by Index, together with their distinct header names.
                if (this.ReportType != ExportFormats.HTMLReport)
                {
                    Columns = GetVisibleColumns();
                    Columns.Sort(ComparisonColumnsByDisplay);
                }
                else
                {
                    listDefinition = DeseralizeTemplateTable(templatePathTableDefFile);
                    listDefinition.Sort(CompareFieldDefinition);
                    reportColumns = this.LoadColumnsReport(listDefinition);
                }

                // A count of 0 or less ends the export with result 1 after the header has been
                // written, and the file is then deleted.
                count = DataManager.GetCountExport();

                // For example, 25000 matching records are cut to 20000, which is 20 pages, and
                // result 4 reports the cap as an Ok status.
                if (count > maxNoRecords)
                {
                    count = maxNoRecords;
                    result = 4;
                }

                int noPages = -1;
                // header
                bool deleteFile = false;

                // The header is written even when there are no records; this isInit call creates
                // or truncates the file.
                String header = CreateHeader(templateBasicPath);
                WriteData(header, true);
                if (count > 0)
                {
                    noPages = GetNoPages(count, pageSize);

                    // The step would be 0 only with more than 100 pages; raising it to 1 keeps the
                    // progress moving in that case.
                    int percentageForPage = GetProcentageValue(noPages);
                    if (percentageForPage == 0)
                    {
                        percentageForPage = 1;
                    }

                    if (noPages != -1)
                    {
                        // Pages are written in order; GetRecordsSaveToFile receives the page index
                        // and turns it into a record offset.
                        for (int page = 0; page < noPages; page++)
                        {
                            if (!CancelClicked)
                            {
                                GetRecordsSaveToFile(page);
                                #region progressBarUpdate
                                // Earlier pages report page number times step, for example 33 and
                                // then 66 for 3 pages; the last page writes the footer and reports
                                // 100 instead.
                                if (page != noPages - 1)
                                {
                                    if (percentageForPage != 0)
                                    {
                                        OnStatusNotification(new StatusNotification("Processing records...",(page + 1) * percentageForPage));
                                    }
                                }
                                else
                                {// last
                                    //footer
                                    String footer = CreateFooter();
                                    WriteData(footer, false);
                                    OnStatusNotification(new StatusNotification("Finish processing records",100));
                                }
                                #endregion
                            }
                            else
                            {
                                // On cancel the loop stops before the next page, so no footer is
                                // written and the file keeps the rows written so far.
                                result = 3;
                                break;
                            }
                        }
                    }
                    else
                    {
                        LANDETROLog.LogWarning("Error getting number of pages.");
                        result = 1;
                        deleteFile = true;
                    }
                }
                else
                {
                    // Only a negative count is logged; zero is not logged, but both end with
                    // result 1 and the file deleted.
                    if (count < 0)
                    {
                        LANDETROLog.LogWarning("Error getting number of records.");
                    }
                    result = 1;
                    deleteFile = true;
                }

                if (deleteFile)
                {
                    try
                    {
                        if (System.IO.File.Exists(PathFilename))
                        {
                            // The writer is closed first so that the file can be deleted.
                            CloseWritingComponents();
                            System.IO.File.Delete(PathFilename);
                        }

                        // This 100 percent status is sent even when there was no file to delete.
                        OnStatusNotification(new StatusNotification("Finish getting records",100));
                    }
                    catch (FileNotFoundException ex)
                    {
                        LANDETROLog.LogWarning("Could not delete file : " + ex.Message);
                    }
                }
            }
            catch (IOException ioEx)
            {
                result = 2;
                LANDETROLog.LogError("Could not write data to file: " + ioEx.Message);
            }
            catch (UnauthorizedAccessException uaEx)
            {
                result = 2;
                LANDETROLog.LogError("Could not write data to file: " + uaEx.Message);
            }
            finally
            {
                CloseWritingComponents();
            }

            // When CancelClicked is set, the cancel message is sent in place of the result-based
            // message, whatever the result code is.
            if (this.CancelClicked)
            {
                OnStatusNotification(new StatusNotification("Operation canceled!", StatusNotificationType.Cancel));
                return;
            }

            switch (result)
            {
                case 0:
                    OnStatusNotification(new StatusNotification("Success exporting to file!", StatusNotificationType.Ok));
                    break;
                case 1:
                    OnStatusNotification(new StatusNotification("Error on processing records!", StatusNotificationType.Error));
                    break;
                case 2:
                    OnStatusNotification(new StatusNotification("Unknown IO Exception!", StatusNotificationType.Error));
                    break;
                case 3:
                    OnStatusNotification(new StatusNotification("Export was canceled by the user!", StatusNotificationType.Cancel));
                    break;


                case 4:
                    // The resource text is formatted with the cap, 20000, as its argument.
                    OnStatusNotification(new StatusNotification(string.Format(Properties.Resources.MaxNoRecords, maxNoRecords),
                        StatusNotificationType.Ok));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The parameter arrives as a page index and becomes an offset: page 2 asks DataManager for
        /// up to 1000 rows starting at offset 2000. Each returned row is written as one line
        /// through ProcessItem, and a null list writes nothing for that page.
        /// </summary>
        private void GetRecordsSaveToFile(int first)
        {

            first = first * this.pageSize; // compute first record from page number

            long last = first + pageSize;

            if (last > count)
            {
                last = count;
            }

            ListRows = DataManager.GetRowsForExport(first, pageSize);

            if (ListRows != null)
            {
                for (int i = 0; i < ListRows.Count; i++)
                {
                    string processData = ProcessItem(ListRows[i]);
                    if (processData != null)
                    {
                        WriteData(processData, false);
                    }
                }
            }
        }

        #region Helper Methods
        /// <summary>
        /// Orders columns by ascending Index; List.Sort does not keep the original order of columns
        /// that share an Index.
        /// </summary>
        private int ComparisonColumnsByDisplay(FilteringConfig.ColumnInfo x, FilteringConfig.ColumnInfo y)
        {
            if (x.Index == y.Index)
                return 0;
            if (x.Index < y.Index)
                return -1;
            else
                return 1;
 
        }

        #region HTML EXPORT DIFERENTE OF CSV

        #region deserialization
        /// <summary>
        /// Reads the definition list with XmlSerializer. When the file is missing or cannot be
        /// read, the error is logged and an empty list is returned, which leaves the report without
        /// columns.
        /// </summary>
        public List<FieldDefinitionExport> DeseralizeTemplateTable(string pTemplatePathTable)
        {
            List<FieldDefinitionExport> list = new List<FieldDefinitionExport>();
           
            try
            {
                if (File.Exists(pTemplatePathTable))
                {
                    LANDETROLog.LogInfo("Deserialize Template Table >> ");
                XmlSerializer formatter = new XmlSerializer(typeof(List<FieldDefinitionExport>));
                FileStream fileStream = new FileStream(pTemplatePathTable, FileMode.OpenOrCreate);
                list = (List<FieldDefinitionExport>)formatter.Deserialize(fileStream);
                fileStream.Close();
                    LANDETROLog.LogInfo(" << End");
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError(ex.Message);
            }
           
            return list;
        }
        #endregion

        /// <summary>
        /// Ascending by Index; exactly one of the three tests holds, so the initial -1 is always
        /// replaced.
        /// </summary>
        private int CompareFieldDefinition(FieldDefinitionExport a, FieldDefinitionExport b)
        {
            int result = -1;
            if (a.Index > b.Index)
            {
                result = 1;
            }
            if (a.Index < b.Index)
            {
                result = -1;
            }
            if (a.Index == b.Index)
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// Keeps each header name once, at its first position in Index order: definitions User(1),
        /// Time(2) and User(3) give User, Time.
        /// </summary>
        private List<string> LoadColumnsReport(List<FieldDefinitionExport> definitions)
        {
            List<string> listDefinitionColumns = new List<string>();
            foreach (FieldDefinitionExport definition in definitions)
            {
                if (!listDefinitionColumns.Contains(definition.ColumnHeaderName))
                {
                    listDefinitionColumns.Add(definition.ColumnHeaderName);
                }
            }

            return  listDefinitionColumns;
        }

        /// <summary>
        /// Returns null or the first definition in Index order whose header is columnName and that
        /// matches by one rule: exact EventId with Source * or the same case-sensitive source;
        /// EventId * with the source equal ignoring case; or both *. List order decides between
        /// several matches: with {User, *, *} at Index 1 and {User, 4624, Security} at Index 2, an
        /// event 4624 from Security gets the first.
        /// </summary>
        private FieldDefinitionExport CheckDataDefinition(string columnName, string source, string eventId)
        {
            FieldDefinitionExport result = null;
            foreach (FieldDefinitionExport fieldDef in listDefinition)
            {
                if (fieldDef.ColumnHeaderName == columnName)
                {
                    if (fieldDef.EventId == eventId)
                    {
                        if (fieldDef.Source == "*" || string.Compare(fieldDef.Source,source) ==0)
                        {
                            result = fieldDef;
                            break;
                        }
                    }
                    if (fieldDef.EventId.Trim() == "*" && string.Compare(fieldDef.Source, source,true)==0)
                    {
                        result = fieldDef;
                        break;
                    }
                    if (fieldDef.EventId.Trim() == "*" && fieldDef.Source.Trim() == "*")
                    {
                        result = fieldDef;
                        break;
                    }
                }
            }
            return result;
        }
        #endregion
        #endregion
    }

}
