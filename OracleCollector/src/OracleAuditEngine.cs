/*
 * Copies the audit trail of one database server into the events store in batches and, from time to
 * time, deletes old rows from SYS.AUD$. The constructor loads the last processed position from a
 * per-server XML file, opens the connection and subscribes to RowChanged on the in-memory audit
 * table. AuditServer then fills that table from DBA_AUDIT_TRAIL, starting at the saved timestamp.
 * For each added row, the handler skips rows already handled in an earlier run and flushes every
 * full batch through ProcessEvents. ProcessEvents converts the rows, runs them through the logic
 * processor, then advances and saves the position. Stopping the service or cancelling the order
 * closes the connection, which makes the running Fill throw and ends the scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DRow = DLibCommon.Row.DRow;
using DTable = DLibCommon.Interfaces.IDTable;
using System.Data.OracleClient;
using System.Data;
using System.Threading;
using monitorop;
using monitorop.MonitorData;
using Logic;
using selmcrmi.DataStructure;
using DLibCommon;
using selmcrmi.Performance;
using MessageType = monitorop.MonitorData.MessageType;
using Message = monitorop.MonitorData.Message;

public class OracleAuditEngine
{
    #region public members


    #endregion

    #region protected members

    protected const int LOGIC_ID = 6;

    protected const int MAINTENANCE_EXECUTION_INTERVAL_IN_HOURS = 12;

    /// <summary>
    /// The row handler flushes when the table reaches exactly this count, so each full batch holds
    /// this many rows and only the last one of a scan can be smaller.
    /// </summary>
    protected const int ORACLE_EVENTS_TO_COLLECT_PER_BATCH = 2000;

    protected const int EVT_UNCLASSIFIED = 0;
    
    protected const string SQL_ESM = @"SELECT * FROM ORACLE_AUDIT";

    /// <summary>
    /// {0} is lastTimeStamp written to whole seconds in the layout that this TO_DATE mask expects.
    /// Because the test is &gt;=, rows from that same second come back again and must be skipped by
    /// the resume logic.
    /// </summary>
    protected const string SQL_AUDIT_TEMPLATE = @"SELECT * FROM DBA_AUDIT_TRAIL WHERE TIMESTAMP >= TO_DATE('{0}', 'YYYY-MM-DD HH24:MI:SS')";

    protected const string SQL_MAINTENANCE_TEMPLATE = @"DELETE FROM SYS.AUD$ WHERE TIMESTAMP# < TO_DATE('{0}', 'YYYY-MM-DD HH24:MI:SS')";

    /// <summary>
    /// AuditServer tries this NTIMESTAMP# form first and uses the TIMESTAMP# form above only if
    /// this one throws.
    /// </summary>
    protected const string SQL_MAINTENANCE_TEMPLATE_NTIMESTAMP = @"DELETE FROM SYS.AUD$ WHERE NTIMESTAMP# < TO_DATE('{0}', 'YYYY-MM-DD HH24:MI:SS')";
    
    protected OracleConnection connection = null;

    protected bool isInitialized = false;

    protected DataTable oracleAuditTable = null;

    protected DTable eventsTable = null;

    protected List<DRow> esmRecordSet = null;

    /// <summary>
    /// Holds the resume position (session id, entry id and timestamp) that is read from and written
    /// to the file at settingsPath.
    /// </summary>
    protected OracleCollector.OracleServerSetting serverSettings = null; //serverSettings

    /// <summary>
    /// No method in this class sets it back to false, so once the resume point is passed, rows in
    /// later scans of this engine are never treated as replays.
    /// </summary>
    protected bool foundTheLastAuditedRecord = false;

    protected OracleCollector.OracleCollector collector = null;

    /// <summary>
    /// Static, so one counter is shared by every engine instance and counts each row converted by
    /// any of them.
    /// </summary>
    protected static int nEventNum = 0;

    protected OracleCollector.ScheduledOrder scheduledOrder = null;

    /// <summary>
    /// Running total over every scan of this engine's life, reported in each "Scan finished"
    /// message.
    /// </summary>
    protected int totalNumberOfEventsCollected = 0;

    protected string settingsPath = @"";

    #endregion

    #region init and uninit

    /// <summary>
    /// If the order is missing, it logs and returns early, leaving connection and serverSettings
    /// null. Any failure later in the setup also leaves connection null, and AuditServer's error
    /// handling then ends each scan.
    /// </summary>
    public OracleAuditEngine(OracleCollector.ScheduledOrder _order, OracleCollector.OracleCollector _collector)
    {
        scheduledOrder = _order;

        collector = _collector;

        if (scheduledOrder == null || scheduledOrder.order == null)
        {
            LANDETROLog.LogError("NULL parameter used in initializing the oracle engine");

            return;
        }

        try
        {
            eventsTable = DLibConnector.DLibAPI.MainDBaseGetTable(@"events");

            esmRecordSet = new List<DRow>();

            selmcrmi.GlobalConfig config = new selmcrmi.GlobalConfig();

            // For example, a server named db01 gives <DataFolder>\Operational\OracleData\db01.xml,
            // so each server keeps its own position file.
            settingsPath = config.DataFolder + @"\Operational\OracleData\" + scheduledOrder.order.oracleServer + @".xml";

            serverSettings = GetServerSettings();

            string connectionString = @"";

            // Four connection strings are possible. With a user name, the credentials are
            // embedded; without one, "User Id=/" asks for an operating-system authenticated login.
            // In each case useSID picks SID= or SERVICE_NAME= in CONNECT_DATA.
            if (!String.IsNullOrEmpty(scheduledOrder.order.userName))
            {

                if (!scheduledOrder.order.useSID)
                {
                    string connectionStringSource = @"Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT={1})))(CONNECT_DATA=(SERVER=DEDICATED)(SERVICE_NAME={2})));User Id={3};Password={4}";

                    connectionString = string.Format(connectionStringSource, scheduledOrder.order.oracleServer, scheduledOrder.order.port, scheduledOrder.order.sidOrServiceName, scheduledOrder.order.userName, scheduledOrder.order.password);
                }

                else
                {
                    string connectionStringSource = @"Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT={1})))(CONNECT_DATA=(SERVER=DEDICATED)(SID={2})));User Id={3};Password={4}";

                    connectionString = string.Format(connectionStringSource, scheduledOrder.order.oracleServer, scheduledOrder.order.port, scheduledOrder.order.sidOrServiceName, scheduledOrder.order.userName, scheduledOrder.order.password);
                }

                LANDETROLog.LogInfo(@"Connecting to {0}", scheduledOrder.order.oracleServer);
            }

            else
            {

                if (!scheduledOrder.order.useSID)
                {
                    string connectionStringSource = @"Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT={1})))(CONNECT_DATA=(SERVER=DEDICATED)(SERVICE_NAME={2})));User Id=/";

                    connectionString = string.Format(connectionStringSource, scheduledOrder.order.oracleServer, scheduledOrder.order.port, scheduledOrder.order.sidOrServiceName);
                }

                else
                {
                    string connectionStringSource = @"Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT={1})))(CONNECT_DATA=(SERVER=DEDICATED)(SID={2})));User Id=/";

                    connectionString = string.Format(connectionStringSource, scheduledOrder.order.oracleServer, scheduledOrder.order.port, scheduledOrder.order.sidOrServiceName);
                }

                LANDETROLog.LogInfo(@"Connecting to {0} integrated auth", scheduledOrder.order.oracleServer);

            }

            connection = new OracleConnection(connectionString);

            // Opening here means that a failure to connect lands in the catch below, not in the
            // first scan.
            connection.Open();

            LANDETROLog.LogInfo(@"Connection to server {0} opened", scheduledOrder.order.oracleServer);

            oracleAuditTable = new DataTable();

            // Subscribed before any Fill runs, so the handler sees every row the adapter adds.
            oracleAuditTable.RowChanged += new DataRowChangeEventHandler(OracleAuditTable_RowChanged);

            isInitialized = true;

            LANDETROLog.LogInfo(@"Audit engine for server {0} initialized", scheduledOrder.order.oracleServer);

            SendToMonitor(string.Format(@"Start collecting events from server {0}", scheduledOrder.order.oracleServer), MessageType.informational);
        }
        catch (Exception e)
        {
            LANDETROLog.LogException(e);

            SendToMonitor(string.Format(@"Cannot initialize scanning on server {0}", scheduledOrder.order.oracleServer), MessageType.critical);

            //set error so this connection won't be used for any query
            this.connection = null;

            // Writes the settings loaded above to the file (creating it if absent), so the file
            // exists even when setup fails.
            SaveServerSettings();
        }
    }

    /// <summary>
    /// Releases the connection when the engine is collected. UninitEngine can run twice because it
    /// checks for null and then nulls the connection.
    /// </summary>
    ~OracleAuditEngine()
    {
        UninitEngine();
    }

    /// <summary>
    /// Returns default settings when the file does not exist or cannot be deserialized. A failure
    /// is only logged, so the caller always gets an object.
    /// </summary>
    private OracleCollector.OracleServerSetting GetServerSettings()
    {
        OracleCollector.OracleServerSetting serverSetting = new OracleCollector.OracleServerSetting(); // create default settings

        System.IO.StreamReader reader = null;

        try
        {
            if (!System.IO.File.Exists(settingsPath))
            {
                LANDETROLog.LogInfo(@"There is no setting saved yet for server {0}", scheduledOrder.order.oracleServer);

                return serverSetting;
            }

            reader = new System.IO.StreamReader(settingsPath);

            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(OracleCollector.OracleServerSetting));

            // DTDs are prohibited and no resolver is set, so the file cannot pull in external
            // content. Disposing this XmlReader leaves the StreamReader open (CloseInput defaults
            // to false), which is why it is closed explicitly further down.
            using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(reader, new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null }))
            {
                serverSetting = (OracleCollector.OracleServerSetting)serializer.Deserialize(xmlReader);
            }

            LANDETROLog.LogInfo(@"Successfully read settings for server {0}", scheduledOrder.order.oracleServer);
        }

        catch (Exception e)
        {
            LANDETROLog.LogException(e);
        }

        if (reader != null)
        {
            reader.Close();
        }

        return serverSetting;
    }

    /// <summary>
    /// Replaces the whole file with the current in-memory settings. A write failure is only logged
    /// and the in-memory position stays as it is.
    /// </summary>
    private void SaveServerSettings()
    {
        System.IO.StreamWriter writer = null;

        try
        {
            writer = new System.IO.StreamWriter(settingsPath);

            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(OracleCollector.OracleServerSetting));

            serializer.Serialize(writer, serverSettings);

            LANDETROLog.LogInfo(@"Successfully saved settings for server {0} to {1}", scheduledOrder.order.oracleServer, settingsPath);

            writer.Flush();
        }

        catch (Exception e)
        {
            LANDETROLog.LogException(e);
        }

        if (writer != null)
        {
            writer.Close();
        }
    }

    #endregion

    #region auxiliary

    /// <summary>
    /// Builds a monitor notification for this server and queues it with MonitorDataManager.
    /// </summary>
    public void SendToMonitor(string messageID, MessageType importanceLevel, params object[] param)
    {
        string resStr;

        Message msg = new Message();

        msg.JobId = @"N/A";

        msg.LogName = collector.oracleLogName;

        msg.Machine = (scheduledOrder.order != null ? scheduledOrder.order.oracleServer : @"N/A");

        // Text containing IDS_ is treated as a resource key in the collector's string table. Any
        // other text is used as the format string itself.
        if (messageID.Contains(@"IDS_"))
        {
            resStr = collector.resStrings.GetString(messageID);
        }

        else
        {
            resStr = messageID;
        }

        try
        {
            // If formatting throws, for example on a brace with no matching argument, the message
            // is only logged as a warning and nothing is queued.
            msg.MessageText = System.String.Format(resStr, param);

            LANDETROLog.LogInfo(@"notification message {0} - {1}", msg.MessageText, resStr);
        }

        catch (Exception e)
        {
            LANDETROLog.LogWarning(@"Failed to compose notification message {0}", e.Message);

            return;
        }

        msg.TimeStamp = System.DateTime.Now;

        msg.Type = importanceLevel;

        msg.Source = MessageSource.oraCollector;

        MonitorDataManager.AddNotificationObject(msg);
    }

    private void UpdateMonitorStatistics(int eventsCollected, int rejectedEventsNo)
    {
        //update statistics
        ServerMessageInfo serverInfo = new ServerMessageInfo();

        serverInfo.Machine = (scheduledOrder.order != null ? scheduledOrder.order.oracleServer : @"N/A");

        serverInfo.ArchivedMessagesCount = eventsCollected;

        serverInfo.MessagesCount = eventsCollected;

        serverInfo.MessagesRejected = rejectedEventsNo;

        serverInfo.Source = MessageSource.oraCollector;

        serverInfo.TimeStamp = System.DateTime.Now;

        MonitorDataManager.AddNotificationObject(serverInfo);

        LANDETROLog.LogInfo(@"Statistics to update {0} ; log {1}", eventsCollected, collector.oracleLogName);

        MachineStats ms = new MachineStats();

        ms.UnclassifiedMessages = eventsCollected;

        ms.ScannedMessages = eventsCollected + rejectedEventsNo;

        ms.Machine = serverInfo.Machine;

        ms.LogName = collector.oracleLogName;

        ms.IsScanning = true;

        ms.LastScanSucceded = true;

        ms.TimeStamp = System.DateTime.Now;

        ms.LastScanDate = System.DateTime.Now;

        MonitorDataManager.AddNotificationObject(ms);

        LANDETROLog.LogInfo(@"Stats added {0} , {1}", ms.UnclassifiedMessages, ms.ScannedMessages);
    }

    #endregion

    #region Table Listener

    /// <summary>
    /// Runs once for each row the adapter adds during Fill, after the row is already in
    /// oracleAuditTable. This makes it the place to abort, skip replays and cut batches.
    /// </summary>
    private void OracleAuditTable_RowChanged(object _sender, DataRowChangeEventArgs _args)
    {
        try
        {

            // Only additions matter; other row actions are ignored.
            if (_args.Action != DataRowAction.Add)
            {
                return;
            }

            if (collector.stopListening)
            {
                LANDETROLog.LogInfo(@"Audit must close as the service is stopping. Query will abort");

                // Closing the connection makes the running Fill throw. AuditServer's inner catch
                // then reports the scan as finished and skips maintenance.
                connection.Close();

                return;
            }

            if (scheduledOrder.markedForDeletion)
            {
                LANDETROLog.LogInfo(@"Order was canceled (server is disabled now)");

                connection.Close();

                return;
            }

            // Resume logic: the query asks for TIMESTAMP >= lastTimeStamp at whole-second
            // precision, so rows from the already processed run can come back. Until the saved
            // session and entry pair is seen, or a strictly newer timestamp arrives, the rows are
            // treated as replays.
            if (!foundTheLastAuditedRecord)
            {

                // A saved session id of 0 means no position has been stored yet, so every row is
                // new.
                if (serverSettings.lastSessionID == 0)
                {
                    foundTheLastAuditedRecord = true;
                }


                else
                {

                    // A row missing any of the three keys stays in the table but cannot decide
                    // whether the resume point has been reached.
                    if (_args.Row[@"SESSIONID"].GetType() == typeof(DBNull) || _args.Row[@"ENTRYID"].GetType() == typeof(DBNull) || _args.Row[@"TIMESTAMP"].GetType() == typeof(DBNull))
                    {
                        return;
                    }

                    // NUMBER columns come back as decimal, so the value is unboxed as decimal
                    // before it is narrowed to long.
                    long sessionID = (long)(decimal)_args.Row[@"SESSIONID"];

                    long entryID = (long)(decimal)_args.Row[@"ENTRYID"];


                    if (sessionID == serverSettings.lastSessionID && entryID == serverSettings.lastOperationID)
                    {
                        foundTheLastAuditedRecord = true;

                        // Because the event fires after the add, clearing also removes the matched
                        // row itself. For example, if rows 1–5 are replays and row 5 matches, the
                        // table is empty again and row 6 starts the batch.
                        oracleAuditTable.Rows.Clear();

                        LANDETROLog.LogInfo(@"Found the last audited record; cleared the audit table");

                        return;
                    }

                    DateTime timeStamp = (DateTime)_args.Row[@"TIMESTAMP"];

                    // A strictly later timestamp shows that the saved row will not appear, for
                    // example after it has been purged. Skipping stops, but replay rows added
                    // before this one remain in the table.
                    if (timeStamp > serverSettings.lastTimeStamp)
                    {
                        foundTheLastAuditedRecord = true;
                    }
                }
            }

            // One row is added per event, so an equality test catches each full batch. With 4500
            // new rows, the handler processes at 2000 and 4000, and AuditServer processes the last
            // 500 after Fill returns.
            if (oracleAuditTable.Rows.Count == OracleAuditEngine.ORACLE_EVENTS_TO_COLLECT_PER_BATCH)
            {
                ProcessEvents();

                oracleAuditTable.Rows.Clear();
            }


        }
        catch (Exception e)
        {
            LANDETROLog.LogException(e);
        }
    }

    #endregion

    #region connect - disconnect methods

    /// <summary>
    /// Closes the connection only if it is open, then nulls it in either case.
    /// </summary>
    public void UninitEngine()
    {
        try
        {
            if (connection != null && connection.State == ConnectionState.Open)
            {
                connection.Close();

                LANDETROLog.LogInfo(@"Connection to server {0} closed", (scheduledOrder.order != null ? scheduledOrder.order.oracleServer : ""));
            }

            connection = null;
        }

        catch (Exception e)
        {
            LANDETROLog.LogException(e);
        }
    }

    #endregion

    #region Helpers Methods

    /// <summary>
    /// Converts the buffered audit rows into event rows, sends them through the logic processor and
    /// saves the position of the last row converted.
    /// </summary>
    private void ProcessEvents()
    {
        object cellContent = null;

        Type lastColumnType = null;

        int oracleEventCount = 0;

        // Snapshot of the position so it can be restored if anything in the batch throws.
        var savedSessionID = serverSettings.lastSessionID;

        var savedOperationID = serverSettings.lastOperationID;

        var savedTimeStamp = serverSettings.lastTimeStamp;

        try
        {

            if (oracleAuditTable.Rows.Count == 0)
            {
                LANDETROLog.LogInfo(@"There are no events to process");

                return;
            }

            PerformanceAdjust.DelayByFactor(25);

            OracleOrder order = null;

            selmcrmi.NormalOpTimeEncoder notEncoder = null;

            // Copies the order and the work-hours encoder under the same lock that ExecMaintenance
            // takes on scheduledOrder, so the batch uses one consistent pair.
            lock (scheduledOrder)
            {
                order = scheduledOrder.order;

                notEncoder = scheduledOrder.notEncoder;
            }

            DRow dbRow = null;

            // One event row is created for each audit row. oracleEventCount walks through them in
            // the same order as the table.
            esmRecordSet = DLibConnector.DLibAPI.MainDBaseCreateNRows(@"events", oracleAuditTable.Rows.Count);

            foreach (DataRow oracleEvent in oracleAuditTable.Rows)
            {
                PerformanceAdjust.Delay();

                dbRow = esmRecordSet[oracleEventCount++];

                dbRow.SetValue(@"log format", ByteConverter.ToByteArray(@"oracle"));

                dbRow.SetValue(@"log name", @"");

                dbRow.SetValue(@"event id", -1);

                for (int i = 0; i < oracleAuditTable.Columns.Count; ++i)
                {

                    cellContent = oracleEvent[i];

                    if (cellContent == null || cellContent.GetType() == typeof(DBNull))
                    {
                        continue;
                    }

                    lastColumnType = oracleAuditTable.Columns[i].DataType;

                    string acquiredFieldName = oracleAuditTable.Columns[i].ColumnName.ToLowerInvariant();

                    string sanitizedFieldName = acquiredFieldName;

                    // A column with an entry in the mapping table gets its mapped name. Any other
                    // column name is passed through SanitizeFieldName.
                    if (FieldMappings.NameMapper().ContainsKey(acquiredFieldName))
                    {

                        sanitizedFieldName = FieldMappings.NameMap[acquiredFieldName];
                    }

                    else
                    {
                        sanitizedFieldName = FieldMappings.SanitizeFieldName(acquiredFieldName);
                    }

                    //special treatment for type
                    if (acquiredFieldName == @"action")
                    {
                        // ACTION is forced into the string branch, so it is stored as its text
                        // form and not as a number through the decimal branch.
                        lastColumnType = typeof(string);
                    }

                    if (lastColumnType == typeof(string))
                    {
                        dbRow.SetValue(sanitizedFieldName, ByteConverter.ToByteArray(cellContent.ToString()));
                    }

                    else if (lastColumnType == typeof(DateTime))
                    {
                        dbRow.SetValue(sanitizedFieldName, ByteConverter.ToByteArray((DateTime)cellContent));
                    }

                    else if (lastColumnType == typeof(int))
                    {
                        dbRow.SetValue(sanitizedFieldName, ByteConverter.ToByteArray((int)cellContent));
                    }

                    else if (lastColumnType == typeof(decimal))
                    {
                        // The decimal is narrowed to Int64, so 12.0 becomes 12. A value outside
                        // the Int64 range throws OverflowException, and the catch below rolls the
                        // batch back.
                        dbRow.SetValue(sanitizedFieldName, ByteConverter.ToByteArray((Int64)(decimal)cellContent));
                    }

                    else if (lastColumnType == typeof(long))
                    {
                        dbRow.SetValue(sanitizedFieldName, ByteConverter.ToByteArray((Int64)cellContent));
                    }

                    else if (lastColumnType == typeof(double))
                    {
                        dbRow.SetValue(sanitizedFieldName, ByteConverter.ToByteArray((double)cellContent));
                    }

                    else if (lastColumnType == typeof(byte[]))
                    {
                        // binary (address) fields are stored as a 64-bit value read from the first eight bytes
                        Int64 valueAsInt64 = BitConverter.ToInt64((byte[])cellContent, 0);

                        // Unlike the other branches, this stores the Int64 itself, not a byte
                        // array. A value shorter than eight bytes throws ArgumentException.
                        dbRow.SetValue(sanitizedFieldName, valueAsInt64);

                    }

                    else // string type assumed
                    {
                        // Any other type, for example float, is stored through ToString like a
                        // string column.
                        dbRow.SetValue(sanitizedFieldName, ByteConverter.ToByteArray(cellContent.ToString()));
                    }
                }

                //set the last audited session id
                if (oracleEvent[@"SESSIONID"] != null && oracleEvent[@"SESSIONID"].GetType() != typeof(DBNull))
                {
                    // The position is updated row by row, so after the loop it holds the session,
                    // entry and timestamp of the last row that had each value.
                    serverSettings.lastSessionID = (long)(decimal)oracleEvent[@"SESSIONID"];
                }

                //set the last audited entry id
                if (oracleEvent[@"ENTRYID"] != null && oracleEvent[@"ENTRYID"].GetType() != typeof(DBNull))
                {
                    serverSettings.lastOperationID = (long)(decimal)oracleEvent[@"ENTRYID"];
                }

                //set the last audited time stamp
                if (oracleEvent[@"TIMESTAMP"] != null && oracleEvent[@"TIMESTAMP"].GetType() != typeof(DBNull))
                {
                    serverSettings.lastTimeStamp = (DateTime)oracleEvent[@"TIMESTAMP"];
                }

                Interlocked.Increment(ref nEventNum);

                // Unlike the checks above, this cast assumes TIMESTAMP is not null; a null throws,
                // and the catch below drops the batch, puts the position back and ends the scan.
                DateTime createTime = (DateTime)oracleEvent[@"TIMESTAMP"];

                dbRow.SetValue(@"date", ByteConverter.ToByteArray(createTime.Date));

                // Only hour, minute and second carry information. The date part is fixed, so
                // 14:05:09 on any day gives the same time value.
                dbRow.SetValue(@"time", ByteConverter.ToByteArray(new DateTime(1980, 01, 01, createTime.Hour, createTime.Minute, createTime.Second)));

                dbRow.SetValue(@"monitored machine", ByteConverter.ToByteArray(order.oracleServer));

                dbRow.SetValue(@"importance", ByteConverter.ToByteArray(EVT_UNCLASSIFIED));


                // DayOfWeek counts from Sunday = 0; (d + 6) % 7 moves Monday to 0 and Sunday to 6
                // before looking up the work-hours grid. For example, Sunday (0) becomes 6 and
                // Monday (1) becomes 0. The grid counts the hours of a day from 1, as 028 does.
                dbRow.SetValue(@"in work hours", ByteConverter.ToByteArray(notEncoder[((((int)createTime.DayOfWeek) + 6) % 7), createTime.Hour + 1] ? 1 : 0));
            }

            LANDETROLog.LogInfo(@"Saved {0} rows into esm rowset, rows to process: {1}", oracleAuditTable.Rows.Count, esmRecordSet.Count);

            // The total is raised before logic processing, so a batch that fails below is still
            // counted.
            totalNumberOfEventsCollected += oracleAuditTable.Rows.Count;

            // Runs synchronously, so the position is saved only after the logic has handled the
            // whole batch.
            LogicProcessor.ProcessEventsSync(esmRecordSet);

            LANDETROLog.LogInfo(@"Processing through logic done");

            // Persisting after each batch means a restart resumes from the last fully processed
            // batch.
            SaveServerSettings();

        }
        catch (Exception e)
        {
            serverSettings.lastSessionID = savedSessionID;

            serverSettings.lastOperationID = savedOperationID;

            serverSettings.lastTimeStamp = savedTimeStamp;

            // The running Fill ends here (as on a stop), so no later batch saves a position past
            // this one's rows and the next scan reads them again.
            connection.Close();

            LANDETROLog.LogException(e);
        }
    }

    #endregion

    #region Process methods

    /// <summary>
    /// Runs one scan: fetch new audit rows, process them in batches, report the result and, if it
    /// is due, purge old audit rows.
    /// </summary>
    public void AuditServer()
    {
        try
        {

            if (collector.stopListening)
            {
                LANDETROLog.LogInfo(@"Service closing. Audit aborted");

                return;
            }

            // The timestamp is cut to whole seconds; for example, 10:15:42.7 becomes 10:15:42, so
            // rows at 10:15:42 are fetched again and filtered by the row handler.
            string sqlQuery = string.Format(SQL_AUDIT_TEMPLATE, serverSettings.lastTimeStamp.ToString(@"yyyy-MM-dd HH:mm:ss"));

            LANDETROLog.LogInfo(@"SQL audit: {0}", sqlQuery);

            try
            {

                OracleDataAdapter oracleAuditAdapter = new OracleDataAdapter(sqlQuery, connection);

                // While Fill runs, the RowChanged handler processes and clears each full batch.
                oracleAuditAdapter.Fill(oracleAuditTable);

                // Handles the rows left after the last full batch. Nothing happens if the table is
                // empty.
                ProcessEvents();

                oracleAuditTable.Rows.Clear();
            }

            catch (Exception e)
            {
                // An interrupted fetch, such as a close on stop or cancel, still reports the
                // running total but returns before maintenance.
                LANDETROLog.LogWarning(@"Events retrieval was interrupted: {0}, {1}", e.Message, (e.InnerException != null ? e.InnerException.Message : ""));

                SendToMonitor(string.Format(@"Scan finished on server {0}. Events processed: {1}", scheduledOrder.order.oracleServer, totalNumberOfEventsCollected), MessageType.informational);

                return;
            }

            SendToMonitor(string.Format(@"Scan finished on server {0}. Events processed: {1}", scheduledOrder.order.oracleServer, totalNumberOfEventsCollected), MessageType.informational);

            // Maintenance runs only when a retention period is set and at least
            // maintenanceCheckInMinutes have passed since the last attempt. For example, with 60
            // minutes, a last attempt at 09:30 and a current time of 10:29, the difference is 59
            // minutes and the step is skipped.
            if (scheduledOrder.maintenanceIntervalInDays > 0)
            {

                if ((DateTime.Now - scheduledOrder.lastMaintenanceTime).TotalMinutes >= scheduledOrder.maintenanceCheckInMinutes)
                {
                    try
                    {
                        LANDETROLog.LogInfo(@"Using NTIMESTAMP column!");

                        ExecMaintenance(SQL_MAINTENANCE_TEMPLATE_NTIMESTAMP);
                    }

                    catch (Exception exc)
                    {
                        LANDETROLog.LogWarning(@"NTIMESTAMP probably does not exist!");

                        LANDETROLog.LogWarning(@"{0}", exc.Message);

                        LANDETROLog.LogInfo(@"Using TIMESTAMP# column!");

                        // If this fallback also throws, the exception reaches the outer catch and
                        // is only logged.
                        ExecMaintenance(SQL_MAINTENANCE_TEMPLATE);
                    }
                }
            }
        }
        catch (Exception e)
        {
            LANDETROLog.LogException(e);
        }
    }

    /// <summary>
    /// Deletes audit rows older than the retention period. Deleted rows also drop out of
    /// DBA_AUDIT_TRAIL, so the saved resume row can vanish, a case the row handler's timestamp test
    /// covers.
    /// </summary>
    private void ExecMaintenance(string _template)
    {
        lock (scheduledOrder)
        {
            // The time is stamped before the delete runs, so a failed attempt also restarts the
            // wait, and the fallback stamps it again.
            scheduledOrder.lastMaintenanceTime = DateTime.Now;
        }

        // The cutoff is the current time minus the retention period. With 30 days, a run at 10:00
        // deletes rows stamped before 10:00 thirty days earlier.
        DateTime backInTime = DateTime.Now.AddDays(-scheduledOrder.maintenanceIntervalInDays);

        string sqlQuery = string.Format(_template, backInTime.ToString(@"yyyy-MM-dd HH:mm:ss"));

        LANDETROLog.LogInfo(@"Delete querie to be executed is: {0}", sqlQuery);

        OracleCommand command = new OracleCommand(sqlQuery, connection);

        LANDETROLog.LogInfo(@"Start performing maintenance..");

        SendToMonitor(string.Format(@"Start performing maintenance on server {0}", scheduledOrder.order.oracleServer), MessageType.informational);

        LANDETROLog.LogInfo(@"Delete events older then {0}", backInTime.ToString(@"yyyy-MM-dd HH:mm:ss"));

        command.ExecuteNonQuery();

        SendToMonitor(string.Format(@"Maintenance complete on server {0}", scheduledOrder.order.oracleServer), MessageType.informational);

        LANDETROLog.LogInfo(@"Maintenance complete");
    }

    #endregion
}
