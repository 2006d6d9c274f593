/*
 * Scans the W3C folders configured for one server, reads each log file in them and turns its lines
 * into rows of the main database's "events" table. The rows are handed in batches to
 * LogicProcessor.ProcessEventsSync. MachineScanner.ScanComputer drives the whole job: it connects
 * to each folder by name or, failing that, by address, and asks NetFileManager for the files to
 * process. It then calls the virtual InitScanner, ProcessFile and ShutdownScanner hooks that
 * subclasses override. CSVMachineScanner splits lines on a separator and maps the values to header
 * fields, while CustomMachineScanner matches lines against the schema's regular expressions.
 * LinesProcessed records how far each file was read, so a later scan resumes after those lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using DLibCommon;
using DLibCommon.Row;
using DLibConnector;
using Logic;
using selmcrmi;
using selmcrmi.ComputersSettings;
using selmcrmi.Performance;
using selmcrmi.TextLogsConfig;
using DLibCommon.Meta;
using DLibCommon.FilterEval;

namespace W3CelffCollectorPlugin.Scanners
{
    /// <summary>
    /// State is reset per scan by InternalInit. m_endScan can be set by EndScan while a scan runs.
    /// It is checked only before each file and at the purge step.
    /// </summary>
    public class MachineScanner
    {
        protected bool m_processingDone;
        protected string m_machineName;
        protected string m_machineAddress;
        /// <summary>
        /// Set as soon as the name connection fails for any folder and not cleared until the next
        /// InternalInit. From then on, later folders of the same scan are listed, disconnected and
        /// recorded through the address.
        /// </summary>
        protected bool m_scanByIp;

        protected bool m_endScan = false;
        protected string m_jobId;
        /// <summary>
        /// Completion value sent with progress messages, computed in ScanComputer after each file.
        /// </summary>
        protected int m_progress;
        protected bool m_purgeEvents = false;

        protected ComputerInfo m_compInfo;
        protected TextLogParseSchema m_parseSchema;

        /// <summary>
        /// Requests a stop. The file loop breaks before its next file, the file being read is still
        /// finished, and ProcessFile skips its purge delete.
        /// </summary>
        public void EndScan()
        {
            m_endScan = true;
        }

        public bool ScanFinished
        {
            get
            {
                return m_processingDone;
            }
            set
            {
                m_processingDone = value;
            }
        }

        /// <summary>
        /// Lowercases the machine name used in messages and stored rows. InternalInit runs before
        /// ScanComputer's try block, so any exception from the schema lookup escapes to
        /// ScanComputer's caller.
        /// </summary>
        private void InternalInit(String jobId, ComputerInfo compInfo)
        {
            m_compInfo = compInfo;
            m_jobId = jobId;
            m_machineName = compInfo.Name.ToLowerInvariant();
            m_processingDone = false;
            m_endScan = false;
            m_scanByIp = false;

            m_parseSchema = TextLogSchemaManager.Schemas[compInfo.TextLogParseSchema];
        }

        /// <summary>
        /// Runs one scan on the calling thread and sets m_processingDone at the end. Every
        /// exception after InternalInit is logged and swallowed, so the flag is still set.
        /// </summary>
        public void ScanComputer(String jobId, ComputerInfo compInfo)
        {
            InternalInit(jobId, compInfo);

            
            lock (this)
            {
                m_endScan = false;
                m_processingDone = false;
            }

            try
            {
                // Workstations get only a warning; no start or end notification is sent for them.
                if (!m_compInfo.IsServer)
                {
                    MonitorHelper.SendMsg_CannotScanWorkstation(m_jobId, m_machineName);
                }
                else
                {
                    if (m_compInfo.Enabled)
                    {
                        LANDETROLog.LogInfo("Starting scan ...");

                        MonitorHelper.SendMsg_StartScan(m_jobId, m_machineName);

                        m_purgeEvents = m_compInfo.W3cPurgeEvents;

                        // With no folders, ShutdownScanner runs without InitScanner having run
                        // first, so overrides must cope with that order.
                        if (m_compInfo.W3CFolders.Count == 0)
                        {
                            ShutdownScanner();
                            LANDETROLog.LogInfo("Ending scan because no folder are specified ...");
                            MonitorHelper.SendMsg_EndScan(m_jobId, m_machineName, true);
                            return;
                        }

                        InitScanner();

                        try
                        {
                        LANDETROLog.LogInfo("Begin processing folders ...");


                        // If the address cannot be resolved, the name is reused, so the by-address
                        // retry below repeats the name.
                        m_machineAddress = NetFileManager.GetIPAddress(m_machineName);

                        if (string.IsNullOrEmpty(m_machineAddress))
                        {
                            m_machineAddress = m_machineName;
                        }

                        m_progress = 0;

                        for (int i = 0; i < m_compInfo.W3CFolders.Count; i++)
                        {
                            String originalPath = m_compInfo.W3CFolders[i];

                            
                            bool mounted = false;

                            LANDETROLog.LogInfo("Attempting to connect to folder {0} ...", originalPath);

                            // The first attempt uses the machine name. On failure, that mapping is
                            // dropped and the address is tried, and m_scanByIp is set whether or
                            // not the second attempt succeeds.
                            mounted = NetFileManager.ConnectToFolder(NetFileManager.ComposePath(m_machineName, originalPath), m_compInfo.UserName, m_compInfo.Password);
                            
                            if (!mounted)
                            {
                                NetFileManager.DisconnectFromFolder(NetFileManager.ComposePath(m_machineName, originalPath));

                                mounted = NetFileManager.ConnectToFolder(NetFileManager.ComposePath(m_machineAddress, originalPath), m_compInfo.UserName, m_compInfo.Password);

                                m_scanByIp = true;
                            }

                            // A folder that cannot be mounted is reported as an error and skipped.
                            // The scan goes on and still ends with a success notice.
                            if (!mounted)
                            {
                                NetFileManager.DisconnectFromFolder(NetFileManager.ComposePath(m_machineAddress, originalPath));

                                MonitorHelper.SendMsg_Error(m_jobId, m_machineName,
                                    MonitorHelper.ERROR_CONNECTING, "",
                                    NetFileManager.ComposePath(m_scanByIp ? m_machineAddress : m_machineName,
                                        originalPath), true);
                            }
                            else
                            {
                                LANDETROLog.LogInfo("Connected, getting file list");

                                // The finally releases the folder connection even if listing or
                                // processing a file throws.
                                try
                                {
                                List<TextLogFile> filesToProcess = NetFileManager.GetFilesToProcess(
                                    m_compInfo.W3CFolders[i],
                                    m_machineName,
                                    m_scanByIp ? m_machineAddress : m_machineName,
                                    m_compInfo.W3cProcessSubdirs);

                                for (int k = 0; k < filesToProcess.Count; k++)
                                {
                                    // Checked only between files, so a stop request never
                                    // interrupts a file mid-read.
                                    if (m_endScan)
                                    {
                                        break;
                                    }

                                    TextLogFile fileInfo = filesToProcess[k];

                                    PerformanceAdjust.DelayByFactor(25);

                                    ProcessFile(ref fileInfo);

                                    // Integer math gives tens from the folder index and units from
                                    // the file index. With 4 folders and 10 files, folder i=1 and
                                    // file k=3 give (10/4)*10 + 30/10 = 20 + 3 = 23. The value is
                                    // stored after the file, so messages sent while file k is read
                                    // carry the value from the file before.
                                    m_progress = ((i * 10) / m_compInfo.W3CFolders.Count) * 10 + ((k * 10) / filesToProcess.Count);
                                    // The whole list is handed back after every file rather than
                                    // once per folder.
                                    NetFileManager.UpdateProcessedFiles(m_machineName, filesToProcess);
                                }
                                }
                                finally
                                {
                                NetFileManager.DisconnectFromFolder(NetFileManager.ComposePath(m_scanByIp ? m_machineAddress : m_machineName, originalPath));
                                }

                            }

                        }

                        }
                        finally
                        {
                            // ShutdownScanner runs even when the folder loop throws. The exception
                            // then reaches the outer catch, and no end notification is sent.
                            ShutdownScanner();
                        }

                        LANDETROLog.LogInfo("Scan completed ...");
                        
                        MonitorHelper.SendMsg_EndScan(m_jobId, m_machineName, true);
                        
                    }
                    else
                    {
                        
                        // A disabled server is reported as a failed scan, with no start
                        // notification before it.
                        MonitorHelper.SendMsg_EndScan(m_jobId, m_machineName, false);
                    }
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogError("Unexpected exception: {0}", e.Message);
            }

          
            lock (this)
            {
                m_processingDone = true;
            }
        }

        /// <summary>
        /// Called once before the first folder, and only when at least one folder is configured.
        /// The base versions of all three hooks log and throw, so a subclass must override each
        /// one.
        /// </summary>
        protected virtual void InitScanner()
        {
            LANDETROLog.LogError("Implement this function in derived classes!");
            throw new NotImplementedException("This method must be implemented in derived classes!");
        }

        protected virtual void ShutdownScanner()
        {
            LANDETROLog.LogError("Implement this function in derived classes!");
            throw new NotImplementedException("This method must be implemented in derived classes!");
        }

        /// <summary>
        /// Takes fileInfo by reference so subclasses can update LinesProcessed, HeaderFields and
        /// ProcessedAll for the caller.
        /// </summary>
        protected virtual void ProcessFile(ref TextLogFile fileInfo)
        {
            LANDETROLog.LogError("Implement this function in derived classes!");
            throw new NotImplementedException("This method must be implemented in derived classes!");
        }
    }

    /// <summary>
    /// Reads delimited text logs. The events table metadata loaded in InitScanner tells string
    /// columns from the rest and is dropped in ShutdownScanner, so IsFieldString works only between
    /// those two calls.
    /// </summary>
    public class CSVMachineScanner : MachineScanner
    {
        DTableInfo m_tableInfo = null;

        protected override void InitScanner()
        {
            m_tableInfo = DLibAPI.MainDBaseGetTable("events").Info;
        }

        protected override void ShutdownScanner()
        {
            ScanFinished = true;
            m_tableInfo = null;
        }

        /// <summary>
        /// Column names unknown to the events table count as string; known columns count only when
        /// their type is TypeCode.String.
        /// </summary>
        public Boolean IsFieldString(string fieldName)
        {
            if (m_tableInfo.HasCol(fieldName))
            {
                short colNo = m_tableInfo.GetColNoByName(fieldName);
                return (m_tableInfo.Columns[colNo].Type == TypeCode.String);
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Splits one line on separator, keeping separators that fall inside quotes; a running
        /// count of quote characters is odd while inside one. Quote characters are never copied, so
        /// a,"b,c",d gives a, b,c and d. Values are trimmed, and an empty value between separators
        /// is kept while an empty last value is dropped: a,,b yields three values and a,b, yields
        /// two.
        /// </summary>
        public List<string> ParseLine(string line, char separator)
        {
            List<string> values = new List<string>();
            int numberOfdoubleQuotes = 0;

            StringBuilder currentValue = new StringBuilder();
            string finalValue = "";

            for (int index = 0; index < line.Length; index++)
            {
                if (line[index] == '\"')
                {
                    numberOfdoubleQuotes++;
                }
                else
                {
                    if (line[index] == separator && (numberOfdoubleQuotes % 2 == 0))
                    {
                        finalValue = currentValue.ToString().Trim().Replace("\"\"", "\"");

                        if (finalValue.Length >= 0)
                        {
                            values.Add(finalValue);
                        }

                        currentValue.Clear();
                    }
                    else
                    {
                        currentValue.Append(line[index]);
                    }
                }
            }

            finalValue = currentValue.ToString().Trim().Replace("\"\"", "\"");

            if (finalValue.Length > 0)
            {
                values.Add(finalValue);
            }

            return values;
        }

        /// <summary>
        /// Reads a file from where the last run stopped and turns each line into an events row,
        /// sending the rows in batches. On success it marks the file fully processed and, with
        /// purging on, deletes it.
        /// </summary>
        protected override void ProcessFile(ref TextLogFile fileInfo)
        {
            StreamReader reader = null;

            bool encounteredError = false;

            try
            {
                reader = new StreamReader(fileInfo.Name, System.Text.Encoding.Default);

                List<DRow> rows = new List<DRow>();

                // -1 marks a file never read before: its header lines are consumed and the field
                // names are built. Otherwise the lines already counted, header lines included, are
                // skipped.
                if (fileInfo.LinesProcessed == -1)
                {
                    string header = "";

                    // The header lines are joined with nothing placed between them.
                    for (int i = 0; i < m_parseSchema.HeaderLineCount; i++)
                    {
                        header += reader.ReadLine();
                    }

                    if (m_parseSchema.IgnoreHeader == false)
                    {
                        List<string> headerStr = selmcrmi.Utils.StringToStringArray(header, m_parseSchema.HeaderSeparator);
                        fileInfo.HeaderFields.Clear();

                        foreach (string headerField in headerStr)
                        {
                            // Names are trimmed and lowercased before the column lookup. A name
                            // that is a non-string column of the events table gets " str"
                            // appended, and values are then stored under that suffixed name.
                            string newHeaderField = headerField.Trim().ToLowerInvariant();
                            if (!string.IsNullOrEmpty(newHeaderField))
                            {
                                if (IsFieldString(newHeaderField))
                                {
                                    fileInfo.HeaderFields.Add(newHeaderField);
                                }
                                else
                                {
                                    fileInfo.HeaderFields.Add(newHeaderField + " str");
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (Field field in m_parseSchema.Fields)
                        {
                            string fieldValue = field.Name.Trim().ToLowerInvariant();
                            if (!string.IsNullOrEmpty(fieldValue))
                            {
                                if (IsFieldString(fieldValue))
                                {
                                    fileInfo.HeaderFields.Add(fieldValue);
                                }
                                else
                                {
                                    fileInfo.HeaderFields.Add(fieldValue + " str");
                                }
                            }
                        }
                    }

                    // From here on, LinesProcessed includes the header lines, which is what the
                    // resume branch skips.
                    fileInfo.LinesProcessed = m_parseSchema.HeaderLineCount;
                }
                else
                {
                    for (int i = 0; i < fileInfo.LinesProcessed; i++)
                    {
                        reader.ReadLine();
                    }
                }

                while (!reader.EndOfStream)
                {
                    PerformanceAdjust.Delay();

                    List<string> fields = ParseLine(reader.ReadLine(), m_parseSchema.LineSeparator[0]);

                    fileInfo.LinesProcessed++;

                    // A line with fewer values than header fields is skipped but still counted, so
                    // it is not read again on resume.
                    if (fields.Count >= fileInfo.HeaderFields.Count)
                    {
                        try
                        {
                            // The check runs before the current row is added and fires once the
                            // batch holds more than EVENTS_TO_PROCESS rows. A batch sent here
                            // therefore has EVENTS_TO_PROCESS + 1 rows.
                            if (rows.Count > TextLogsCollector.EVENTS_TO_PROCESS)
                            {
                                PerformanceAdjust.DelayByFactor(25);
                                LogicProcessor.ProcessEventsSync(rows);
                                MonitorHelper.SendMsg_ScanProgess(m_jobId, m_machineName, rows.Count, m_progress, fileInfo.Name);

                                rows = new List<DRow>();
                            }

                            DRow tableRecord = DLibAPI.MainDBaseGetRow("events");

                            int j;
                            // All header fields except the last are filled by position; the last
                            // field is handled below.
                            for (j = 0; j < fileInfo.HeaderFields.Count - 1; j++)
                            {
                                tableRecord.SetValue(fileInfo.HeaderFields[j], fields[j]);
                            }

                            // With ConcatenateLastValue and a string last field, the remaining
                            // values are rejoined with the separator and a space: header a,b,c
                            // with values 1,2,3,4 and separator , stores "3, 4" in c. Otherwise
                            // only the value at that position is stored and any extra values are
                            // ignored.
                            if ((m_parseSchema.ConcatenateLastValue == true) && IsFieldString(fileInfo.HeaderFields[j]))
                            {
                                string finalField = "";
                                for (int i = j; i < fields.Count; i++)
                                {
                                    finalField += fields[i];
                                    if (i < fields.Count - 1)
                                    {
                                        finalField += m_parseSchema.LineSeparator + " ";
                                    }
                                }
                                tableRecord.SetValue(fileInfo.HeaderFields[j], finalField);
                            }
                            else
                            {
                                tableRecord.SetValue(fileInfo.HeaderFields[j], fields[j]);
                            }

                            // Every row gets the same fixed attributes, event id -1 and the
                            // current time in both date and time.
                            tableRecord.SetValue("monitored machine", m_machineName);
                            tableRecord.SetValue("log format", "text");
                            tableRecord.SetValue("log name", "csv");
                            tableRecord.SetValue("event id", -1);

                            //for backwards compatibility
                            tableRecord.SetValue("date", DateTime.Now);
                            tableRecord.SetValue("time", DateTime.Now);

                            {
                                string filename = fileInfo.Name;

                                // When connected by address, the path contains the address, so it
                                // is replaced with the machine name. This keeps stored file names
                                // the same for name and address scans.
                                if (m_scanByIp)
                                {
                                    filename = filename.Replace(m_machineAddress, m_machineName);
                                }

                                tableRecord.SetValue("file name", filename);
                            }

                            rows.Add(tableRecord);
                        
                        }
                        catch (Exception e)
                        {
                            // A failing line is logged and skipped, and it stays counted in
                            // LinesProcessed.
                            LANDETROLog.LogExceptionEx("Unexpected exception when processing line: ", e);
                        }
                    }
                }

                // The remaining rows are sent and reported even when the list is empty, so every
                // completed file produces at least one progress message.
                LogicProcessor.ProcessEventsSync(rows);
                MonitorHelper.SendMsg_ScanProgess(m_jobId, m_machineName, rows.Count, m_progress, fileInfo.Name);

                fileInfo.ProcessedAll = true;

            }
            catch (Exception e)
            {
                LANDETROLog.LogException(e);
                // After a failure, ProcessedAll stays unset and the file is not deleted, while
                // LinesProcessed keeps the count reached so far.
                encounteredError = true;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            // The delete is outside the try, so a failure here propagates to ScanComputer and ends
            // the scan through its finally blocks.
            if ((!m_endScan) && !encounteredError && m_purgeEvents)
            {
                File.Delete(fileInfo.Name);
            }
        }
    }

    /// <summary>
    /// Parses lines with the schema's regular expressions, chosen per file by file mask. Compiled
    /// expressions are cached by pattern for the scan and cleared in ShutdownScanner.
    /// </summary>
    public class CustomMachineScanner : MachineScanner
    {
        private Dictionary<string, Regex> m_regexCache = new Dictionary<string, Regex>();

        protected override void InitScanner()
        {
           
        }

        protected override void ShutdownScanner()
        {
            ScanFinished = true;
            m_regexCache.Clear();
        }

        /// <summary>
        /// Returns the cached Regex for a pattern, compiling it on first use. An invalid pattern is
        /// logged and null is returned without caching, so it is compiled and logged again for
        /// every line that reaches it.
        /// </summary>
        private Regex InitRegex(String expression)
        {
            try
            {
                Regex regex;

                if (!m_regexCache.TryGetValue(expression, out regex))
                {
                    regex = new Regex(expression);

                    m_regexCache[expression] = regex;
                }

                return regex;
            }
            catch (Exception e)
            {
                LANDETROLog.LogError("Unable to initialize regular expression {0}", expression);
                LANDETROLog.LogException(e);

                return null;
            }
        }

        /// <summary>
        /// Converts the captured text by the field's declared type. An unparsable date becomes the
        /// current UTC time and an unparsable integer becomes 0. A field of any other type is not
        /// set.
        /// </summary>
        private void SetField(Field fieldInfo, string value, DRow row)
        {
            if (fieldInfo.Type == TypeCode.DateTime)
            {
                DateTime dateValue;

                if (!DateTime.TryParse(value, out dateValue))
                {
                    dateValue = DateTime.UtcNow;
                }

                row.SetValue(fieldInfo.Name, dateValue);
            }

            if (fieldInfo.Type == TypeCode.Int32)
            {
                int intValue;

                if (!int.TryParse(value, out intValue))
                {
                    intValue = 0;
                }

                row.SetValue(fieldInfo.Name, intValue);
            }

            if (fieldInfo.Type == TypeCode.String)
            {
                row.SetValue(fieldInfo.Name, value);
            }
        }

        /// <summary>
        /// Tries the formats in schema order and uses the first whose mask matches the bare file
        /// name and whose regex matches the line. The log name records the schema and format index:
        /// schema w3 with format 2 gives custom:w3#2. Returns false when no format matches; an
        /// error in one format is logged and the next one is tried.
        /// </summary>
        private bool ParseLine(String fileName, String line, DRow evt)
        {
            for (int formatIndex = 0; formatIndex < m_parseSchema.Formats.Count; formatIndex++)
            {
                try
                {
                    Format format = m_parseSchema.Formats[formatIndex];

                    if (FilterApi.Like(fileName, format.FileMask))
                    {
                        Match match = null;
                        Regex expression = InitRegex(format.Regex);

                        if (expression == null)
                        {
                            continue;
                        }

                        try
                        {
                            match = expression.Match(line);
                        }
                        catch (Exception e)
                        {
                            LANDETROLog.LogExceptionEx("Unexpected exception when parsing regex: ", e);
                            continue;
                        }

                        if (match.Success)
                        {
                            evt.SetValue("log name", string.Format("custom:{0}#{1}", m_parseSchema.Name, formatIndex));

                            foreach (Field field in m_parseSchema.Fields)
                            {
                                // A group that did not take part in the match, or a name missing
                                // from the pattern, has Success false, and its field is left
                                // unset.
                                Group group = match.Groups[field.GroupName];

                                if (group.Success)
                                {
                                    SetField(field, group.Value, evt);
                                }
                            }

                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    LANDETROLog.LogError("Error when processing format {0} for schema {1} - message is {2}", formatIndex, m_parseSchema.Name, line);
                    LANDETROLog.LogException(e);
                }
            }

            return false;
        }

        protected override void ProcessFile(ref TextLogFile fileInfo)
        {
            StreamReader reader = null;

            bool encounteredError = false;

            try
            {
                // File.OpenText reads as UTF-8, unlike the CSV scanner's Encoding.Default.
                reader = File.OpenText(fileInfo.Name);

                List<DRow> rows = new List<DRow>();

                // The first read skips the header lines without parsing them; later reads skip
                // every line already counted.
                if (-1 == fileInfo.LinesProcessed)
                {
                    for (int i = 0; i < m_parseSchema.HeaderLineCount; i++)
                    {
                        reader.ReadLine();
                    }

                    //take out header
                    fileInfo.LinesProcessed = m_parseSchema.HeaderLineCount;
                }
                else
                {
                    for (int i = 0; i < fileInfo.LinesProcessed; i++)
                    {
                        reader.ReadLine();
                    }
                }

                while (!reader.EndOfStream)
                {
                    PerformanceAdjust.Delay();

                    // A row is taken for every line but kept only when a format matches; unmatched
                    // lines are dropped but still counted.
                    DRow tableRecord = DLibAPI.MainDBaseGetRow("events");
                    string line = reader.ReadLine();
                    fileInfo.LinesProcessed++;

                    if (ParseLine(Path.GetFileName(fileInfo.Name), line, tableRecord))
                    {
                        tableRecord.SetValue("monitored machine", m_machineName);
                        tableRecord.SetValue("log format", "text");
                        tableRecord.SetValue("event id", -1);

                        //for backwards compatibility
                        tableRecord.SetValue("date", DateTime.Now);
                        tableRecord.SetValue("time", DateTime.Now);

                        {
                            string filename = fileInfo.Name;

                            if (m_scanByIp)
                            {
                                filename = filename.Replace(m_machineAddress, m_machineName);
                            }

                            tableRecord.SetValue("file name", filename);
                        }

                        rows.Add(tableRecord);
                    }

                    // Here the flush runs after the row is added, at EVENTS_TO_PROCESS rows, so
                    // each batch sent from this point holds exactly that many.
                    if (rows.Count >= TextLogsCollector.EVENTS_TO_PROCESS)
                    {
                        PerformanceAdjust.DelayByFactor(25);

                        LogicProcessor.ProcessEventsSync(rows);
                        MonitorHelper.SendMsg_ScanProgess(m_jobId, m_machineName, rows.Count, m_progress, fileInfo.Name);

                        rows = new List<DRow>();
                    }
                }

                // The final partial batch, possibly empty, and a progress message are sent for
                // every completed file.
                LogicProcessor.ProcessEventsSync(rows);
                MonitorHelper.SendMsg_ScanProgess(m_jobId, m_machineName, rows.Count, m_progress, fileInfo.Name);

                fileInfo.ProcessedAll = true;

            }
            catch (Exception e)
            {
                LANDETROLog.LogException(e);
                encounteredError = true;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            // Same purge rule as the CSV scanner: the file is deleted only after a complete,
            // error-free read with no stop requested.
            if ((!m_endScan) && !encounteredError && m_purgeEvents)
            {
                File.Delete(fileInfo.Name);
            }
        }
    }
}
