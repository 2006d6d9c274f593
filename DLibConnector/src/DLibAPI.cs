/*
 * Acts as a static front end to a database server obtained from DLibClient. Most calls are passed
 * straight through to that server, while database opening also attaches the built-in column
 * layouts for the events and descriptions tables. GetMainDBase reopens the main file-storage
 * database on every call; when the returned Id changes, it clears the shared per-table cache of
 * pre-built rows and raises DatabaseChanged. Rows are built in batches, handed out one at a time,
 * packed for insertion, and read back through queries that, on the events table, are joined with
 * the current user's filter and checked against the anonymization lists. The class also decides
 * when the main database should rotate, and performs rotation by opening the next-numbered
 * database and deleting the lowest-numbered ones beyond a limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CfgConnector;
using DLibCommon;
using DLibCommon.Interfaces;
using DLibCommon.Meta;
using DLibCommon.Query;
using DLibCommon.Row;
using Filtering;
using selmcrmi;
using selmcrmi.Authentication;
using selmcrmi.DbConnections;
using selmcrmi.UsersSettings;
using UpdaterLib;

namespace DLibConnector
{
    /// <summary>
    /// All state here is static and shared by every caller: the row cache (guarded by
    /// cacheLockObject), the last seen main database Id, and the table layouts built once by the
    /// static constructor.
    /// </summary>
    public static class DLibAPI
    {
        /// <summary>
        /// Batch size used by MainDBaseGetRow whenever a table's cached row list is missing or has
        /// been used up.
        /// </summary>
        private const int NewRowsToCache = 10000;

        /// <summary>
        /// Count of generic text columns appended to the audit layout, named "field 00" to "field
        /// 27" by the D2 format in the constructor.
        /// </summary>
        private const int NumTextCols = 28;

        /// <summary>
        /// Field names in this list are passed to TypeUtils.ShoudAnonymizeField alongside the
        /// keywords. Callers lowercase the field name before the check, so entries are written in
        /// lowercase.
        /// </summary>
        private static List<string> anonymizationExcludeFields = new List<string>()
        {
            "description",
            "description_id",
            "check description"
        };

        /// <summary>
        /// Keywords passed with the lowercased field name to decide which fields are anonymized.
        /// Some entries keep a trailing space as written, so they are compared exactly in that
        /// form.
        /// </summary>
        private static List<string> anonymizationKeywords = new List<string>()
        {
            "computer",
            "server",
            "machine",
            "ip",
            "address",
            "user",
            "sid",
            "field ",
            "login ",
            "domain",
            "terminal",
            "workstation",
            "client id"
        };

        /// <summary>
        /// Guards rowsCache in both MainDBaseGetRow and ResetCache; the lock is taken on this
        /// private object rather than on a public one.
        /// </summary>
        private static object cacheLockObject = new object();

        /// <summary>
        /// Id of the main database as last seen by GetMainDBase; a different Id on the next call
        /// counts as a database change.
        /// </summary>
        private static string mainDatabaseID = String.Empty;

        /// <summary>
        /// Pre-created rows keyed by lowercased table name; MainDBaseGetRow consumes each list from
        /// its end.
        /// </summary>
        private static Dictionary<string, List< DRow >> rowsCache = new Dictionary<string, List< DRow >>();

        /// <summary>
        /// One tuple per table: the table name, a first column list, and a second column list that
        /// is null for "descriptions". The whole list goes to IDBase.AssignToDBaseMeta.
        /// </summary>
        private static List<Tuple<string, List<DColInfo>, List<DColInfo>>> tablesInfo;

        /// <summary>
        /// Signature for DatabaseChanged handlers, which take no arguments; handlers read the new
        /// state through GetMainDBase.
        /// </summary>
        public delegate void DatabaseChangedHandler();

        /// <summary>
        /// Raised synchronously, on the thread that called GetMainDBase, after the row cache has
        /// already been cleared.
        /// </summary>
        public static event DatabaseChangedHandler DatabaseChanged;

        /// <summary>
        /// The static constructor runs once, before any member of the class is first used, so
        /// parsing setup and table layouts are ready for the first call.
        /// </summary>
        static DLibAPI()
        {
            // Registers the date, time and timestamp parsers used in filter evaluation before any
            // query can be built.
            DLibCommon.FilterEval.FilterApi.InitParsing(
                FormatUtils.ParseDate,
                FormatUtils.ParseTime,
                FormatUtils.ParseTimeStamp);

            // Capacity of 2 matches the two tables added at the end of the constructor.
            tablesInfo = new List<Tuple<string, List<DColInfo>, List<DColInfo>>>(2);

            // Internet events
            List<DColInfo> colsI = new List<DColInfo>();
            // These columns carry explicit positions 0 to 8, which must stay consecutive and in
            // step with the order of the Add calls.
            colsI.Add(new DColInfo(0, "date",               false, TypeCode.DateTime, SubTypeCode.DateOnly,   true));
            colsI.Add(new DColInfo(1, "time",               false, TypeCode.DateTime, SubTypeCode.TimeOnly,   true));
            colsI.Add(new DColInfo(2, "importance",         false, TypeCode.Int32,    SubTypeCode.None,       true));
            colsI.Add(new DColInfo(3, "rule name",          false, TypeCode.String,   SubTypeCode.None,       true));
            colsI.Add(new DColInfo(4, "monitored machine",  false, TypeCode.String,   SubTypeCode.None,       true));
            colsI.Add(new DColInfo(5, "log format",         false, TypeCode.String,   SubTypeCode.None,       true));
            colsI.Add(new DColInfo(6, "log name",           false, TypeCode.String,   SubTypeCode.None,       true));
            colsI.Add(new DColInfo(7, "event id",           false, TypeCode.Int32,    SubTypeCode.None,       true));
            colsI.Add(new DColInfo(8, "in work hours",      false, TypeCode.Int32,    SubTypeCode.None,       true));
            
            // Audit events
            List<DColInfo> colsA = new List<DColInfo>();
            // Audit columns use the constructor without a position, so their order in this list is
            // the only ordering they get; inserting a column shifts everything after it.
            colsA.Add(new DColInfo("internal timestamp", TypeCode.DateTime, true));
            colsA.Add(new DColInfo("internal hash",      TypeCode.String,   true));
            colsA.Add(new DColInfo("type",               TypeCode.Int32));
            colsA.Add(new DColInfo("isadmin",            TypeCode.Byte));
            colsA.Add(new DColInfo("description id",     TypeCode.Int32));
            colsA.Add(new DColInfo("timestamp",          TypeCode.DateTime, true));
            // The object initializer overrides the sub type after construction, marking this
            // DateTime column as time-only.
            colsA.Add(new DColInfo("logoff time",        TypeCode.DateTime, true){SubType = SubTypeCode.TimeOnly});
            colsA.Add(new DColInfo("logoff lread",       TypeCode.Int64));
            colsA.Add(new DColInfo("logoff pread",       TypeCode.Int64));
            colsA.Add(new DColInfo("logoff lwrite",      TypeCode.Int64));
            colsA.Add(new DColInfo("session id",         TypeCode.Int64, true));
            colsA.Add(new DColInfo("entry id",           TypeCode.Int64));
            colsA.Add(new DColInfo("statement id",       TypeCode.Int64, true));
            colsA.Add(new DColInfo("return code",        TypeCode.Int64));
            colsA.Add(new DColInfo("session cpu",        TypeCode.Int64));
            colsA.Add(new DColInfo("extended timestamp", TypeCode.DateTime, true));
            colsA.Add(new DColInfo("proxy session id",   TypeCode.Int64, true));
            colsA.Add(new DColInfo("instance number",    TypeCode.Int64));
            colsA.Add(new DColInfo("scn",                TypeCode.Int64));
            colsA.Add(new DColInfo("snmp version",       TypeCode.Int32));
            colsA.Add(new DColInfo("type generic",       TypeCode.Int32));
            colsA.Add(new DColInfo("type specific",      TypeCode.Int32));
            colsA.Add(new DColInfo("client pid",         TypeCode.Int32));
            colsA.Add(new DColInfo("duration",           TypeCode.Int64));
            colsA.Add(new DColInfo("start time",         TypeCode.DateTime, true));
            colsA.Add(new DColInfo("database id",        TypeCode.Int64));
            colsA.Add(new DColInfo("transaction id",     TypeCode.Int64, true));
            colsA.Add(new DColInfo("error",              TypeCode.Int32));
            colsA.Add(new DColInfo("severity",           TypeCode.Int32));
            colsA.Add(new DColInfo("state",              TypeCode.Int32));
            colsA.Add(new DColInfo("facility",           TypeCode.Int32));
            colsA.Add(new DColInfo("source pid",         TypeCode.Int32));
            colsA.Add(new DColInfo("s-port",             TypeCode.Int32));
            colsA.Add(new DColInfo("sc-status",          TypeCode.Int32));
            colsA.Add(new DColInfo("source",             TypeCode.String,   true));
            colsA.Add(new DColInfo("system time",        TypeCode.String,   true));
            colsA.Add(new DColInfo("event record id",    TypeCode.String,   true));
            colsA.Add(new DColInfo("target logon id",    TypeCode.String,   true));
            colsA.Add(new DColInfo("destination",        TypeCode.String,   true));
            colsA.Add(new DColInfo("bytes sent",         TypeCode.String,   true));
            colsA.Add(new DColInfo("bytes sent intermediate",TypeCode.String,   true));
            colsA.Add(new DColInfo("bytes received",     TypeCode.String,   true));
            colsA.Add(new DColInfo("bytes received intermediate", TypeCode.String,   true));
            colsA.Add(new DColInfo("original client ip",  TypeCode.String,   true));
            colsA.Add(new DColInfo("connection time intermediate",     TypeCode.String,   true));
            colsA.Add(new DColInfo("connection id",      TypeCode.String,   true));
            colsA.Add(new DColInfo("gmt time",           TypeCode.String,   true));
            colsA.Add(new DColInfo("ip header",          TypeCode.String,   true));
            colsA.Add(new DColInfo("protocol payload",   TypeCode.String,   true));
            colsA.Add(new DColInfo("r-host",             TypeCode.String,   true));
            colsA.Add(new DColInfo("r-ip",               TypeCode.String,   true));
            colsA.Add(new DColInfo("time-taken",         TypeCode.String,   true));
            colsA.Add(new DColInfo("cs-bytes",           TypeCode.String,   true));
            colsA.Add(new DColInfo("sc-bytes",           TypeCode.String,   true));
            colsA.Add(new DColInfo("cs-uri",             TypeCode.String,   true));
            colsA.Add(new DColInfo("filterinfo",         TypeCode.String,   true));
            colsA.Add(new DColInfo("end time",           TypeCode.DateTime, true));
            colsA.Add(new DColInfo("message",            TypeCode.String,   true));
            colsA.Add(new DColInfo("message id",         TypeCode.String));
            
            // Adds NumTextCols string columns; for example, i = 5 produces "field 05".
            for (int i = 0; i < NumTextCols; i++)
                colsA.Add(new DColInfo(String.Format("field {0:D2}", i), TypeCode.String));

            // Trap data columns follow the generic text fields, so they come after "field 27" in
            // the list.
            colsA.Add(new DColInfo("trap data", TypeCode.String));
            colsA.Add(new DColInfo("trap data 00", TypeCode.String));
            colsA.Add(new DColInfo("trap data 01", TypeCode.String));
            colsA.Add(new DColInfo("trap data 02", TypeCode.String));

            // Check columns come last in the audit layout.
            colsA.Add(new DColInfo("check status", TypeCode.Byte));
            colsA.Add(new DColInfo("check size", TypeCode.UInt64));
            colsA.Add(new DColInfo("check used space", TypeCode.UInt64));
            colsA.Add(new DColInfo("check free space", TypeCode.UInt64));
            colsA.Add(new DColInfo("check exist", TypeCode.Byte));
            colsA.Add(new DColInfo("check cpu usage", TypeCode.UInt32));
            colsA.Add(new DColInfo("check error occurred", TypeCode.Byte));
            
            // desc
            List<DColInfo> colsD = new List<DColInfo>();
            // Descriptions columns are indexed 0 to 9 explicitly, like the events columns.
            colsD.Add(new DColInfo(0, "description id",  false, TypeCode.Int32,  SubTypeCode.None, true));
            colsD.Add(new DColInfo(1, "event id",        false, TypeCode.Int32,  SubTypeCode.None, true));
            colsD.Add(new DColInfo(2, "description",     false, TypeCode.String, SubTypeCode.None, true));
            colsD.Add(new DColInfo(3, "source hash",     false, TypeCode.String, SubTypeCode.None, true));
            colsD.Add(new DColInfo(4, "template",        false, TypeCode.String, SubTypeCode.None, true));
            colsD.Add(new DColInfo(5, "flags",           false, TypeCode.Int32,  SubTypeCode.None, true));
            colsD.Add(new DColInfo(6, "os version",      false, TypeCode.String, SubTypeCode.None, true));
            colsD.Add(new DColInfo(7, "publisher name",  false, TypeCode.String, SubTypeCode.None, true));
            colsD.Add(new DColInfo(8, "language id",     false, TypeCode.Int32,  SubTypeCode.None, true));
            colsD.Add(new DColInfo(9, "description version",   false, TypeCode.Byte,  SubTypeCode.None, true));


            // Events gets both column lists; its first list is the one read by GetListDColInfo
            // through StandardColumns once assigned.
            tablesInfo.Add(
                new Tuple<string, List<DColInfo>, List<DColInfo>>(
                    "events",
                    colsI, colsA));

            // Descriptions gets null as its second list because it has no second column set.
            tablesInfo.Add(
                new Tuple<string, List<DColInfo>, List<DColInfo>>(
                    "descriptions",
                    colsD, null));
        }

        /// <summary>
        /// Resolved through DLibClient on every access, so every wrapper below uses whatever server
        /// is current at call time.
        /// </summary>
        public static IServer Server { get { return DLibClient.GetServer(); } }

        public static string ServerHost { get { return DLibClient.ServerHost; } }

        /// <summary>
        /// Shows a folder picker over the server's file system and returns the chosen path. If the
        /// dialog is cancelled, it returns previousFolder unchanged.
        /// </summary>
        public static string BrowseForFolder(string previousFolder)
        {
            MiscUtils.FileSystem.DBrowseForFolder browseDlg = new MiscUtils.FileSystem.DBrowseForFolder(GetFileSystem(), ServerHost);
            browseDlg.SelectedPath = previousFolder;

            if (browseDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                return browseDlg.SelectedPath;

            return previousFolder;
        }

        /// <summary>
        /// The methods from here to DBaseIsPasswordOK forward their arguments directly to the
        /// current Server, without catching exceptions.
        /// </summary>
        public static List<string> DBaseEnum(string path)
        {
            return Server.EnumDBases(path);
        }

        public static bool DBaseExists(string path, string name)
        {
            return Server.DBaseExists(path, name);
        }

        public static string DBaseGetId(string path, string name)
        {
            return Server.DBaseGetId(path, name);
        }

        public static bool DBaseIsEncrypted(string path, string name)
        {
            return Server.DBaseIsEncrypted(path, name);
        }

        public static bool DBaseIsPasswordOK(string path, string name, string password)
        {
            return Server.DBaseIsPasswordOK(path, name, password);
        }

        /// <summary>
        /// Returns true only when no step below failed. On every false return, errorMessage holds
        /// the reason; on success it stays empty.
        /// </summary>
        public static bool GetDependencies(string dbName, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {

                // Reading Server invokes DLibClient each time; a null result ends the check before
                // any remote call is made.
                if (Server == null)
                {
                    errorMessage = "Database server not configured!";
                    return false;
                }

                // Reads the dependency requirements of locally installed updates from the update
                // history file named by Configuration.
                Operations operationsExe = new Operations();
                Dependencies dependencies = operationsExe.GetDependenciesOfInstalledUpdates(new Configuration().UpdateHistoryFilePath);

                List<string> installedUpdates = Server.GetInstalledUpdates();
                string DLibVersion = Server.GetDatabaseBuildNumber();
                List<string> updatesToInstall;

                // A null dependencies object is treated as a failure (see the else branch), not as
                // "no requirements".
                if (dependencies != null)
                {
                    // Build identifiers are compared with string.CompareTo, so this is a string
                    // ordering of the two values; an empty minimum skips the check.
                    if (!string.IsNullOrEmpty(dependencies.MinRequiredDLibBuild) && dependencies.MinRequiredDLibBuild.CompareTo(DLibVersion) > 0)
                    {
                        errorMessage = "Connection failed! \nThe minimum required database server build number is: " + dependencies.MinRequiredDLibBuild +
                            ". \nPlease upgrade the database you are trying to connect to!";
                        LANDETROLog.LogError(errorMessage);

                        return false;
                    }

                    // A null or empty dependency list means no additional updates are required.
                    if (dependencies.DLibDependencies != null)
                    {
                        updatesToInstall = new List<string>();

                        if (dependencies.DLibDependencies.Count > 0)
                        {
                            foreach (string dependentUpdate in dependencies.DLibDependencies)
                            {
                                // An update counts as missing only if the server does not list it
                                // and it also sorts after the server build; updates that sort at
                                // or below the build are not reported.
                                if (!installedUpdates.Contains(dependentUpdate))
                                {
                                    if (dependentUpdate.CompareTo(DLibVersion) > 0)
                                        updatesToInstall.Add(dependentUpdate);
                                }
                            }

                            // All missing updates are collected first, so the message lists every
                            // one of them at once.
                            if (updatesToInstall.Count != 0)
                            {
                                errorMessage = string.Format("Cannot connect to database server '{0}' because it is missing the following update(s): {1}.", dbName, string.Join(", ", updatesToInstall.ToArray()));
                                LANDETROLog.LogError(errorMessage);
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    errorMessage = "Failed to obtain dependecies from ESM!";
                    LANDETROLog.LogError(errorMessage);
                    return false;
                }
            }
            catch (MissingMethodException missingMethodException)
            {
                // Catch order matters: the specific MissingMethodException and RemotingException
                // handlers must come before the general Exception handler, and each returns false
                // with its own message.
                errorMessage = "The database server is an older version whitch is incompatible with this version of EventsManager.\n" +
                        "If this is the case, please update your database server.\n" +
                        "Error message: " + missingMethodException.Message;
                LANDETROLog.LogError(errorMessage);
                return false;

            }
            catch (System.Runtime.Remoting.RemotingException remotingException)
            {
                errorMessage = "Failed to get dependencies list!\n" +
                        "The database server you are trying to connect is an older version which is incompatible with this version of LANDETRO EventsManager.\n" +
                        "Please update your database server.\nError message: " + remotingException.Message;
                LANDETROLog.LogError(errorMessage);
                return false;
            }
            catch (Exception ex)
            {
                errorMessage = "Failed to get dependencies list!\n" +
                        "The database server you are trying to connect is an older version which is incompatible with this version of LANDETRO EventsManager.\n" +
                        "Please update your database server.\nError message: " + ex.Message;
                LANDETROLog.LogError(errorMessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens through the server and attaches tablesInfo only when the server reports the
        /// database's metadata is not yet filled, so reopening the same database does not reassign
        /// it. Returns null if the server returns null.
        /// </summary>
        public static IDBase DBaseOpen(DConnectionInfo connInfo)
        {
            LANDETROLog.LogInfo("Opening dbase public API.");

            bool alreadyFilled = false;
            IDBase dbase = Server.DBaseOpen(connInfo, out alreadyFilled);

            if (dbase == null)
                return null;

            if(!alreadyFilled)
                dbase.AssignToDBaseMeta(tablesInfo);

            return dbase;
        }

        public static bool DBasePathExists(string path)
        {
            return Server.DBasePathExists(path);
        }

        /// <summary>
        /// Falls back to the main database. When connId names a known connection, that connection
        /// becomes DBaseConnections.ActiveConnId and its database is opened and returned instead.
        /// </summary>
        public static IDBase GetActiveDB(Guid? connId)
        {
            try
            {
                // GetMainDBase runs even when a connId is given, so a main database change is
                // still detected and the cache reset on this path.
                IDBase activeDbCon = GetMainDBase(); //if other connection should be returned, then this will be over written

                 // An unknown connId (a null lookup result) leaves the main database as the
                 // result, and ActiveConnId is not changed.
                 if (connId.HasValue)
                 {
                     DbConnInfo dbInfo = DbConnsMgr.GetDbConnById(connId.Value);

                     if (dbInfo != null)
                     {
                         DBaseConnections.ActiveConnId = dbInfo.Id;                         
                         activeDbCon = DLibAPI.DBaseOpen(new DConnectionInfo() { Name = dbInfo.DbName, Path = dbInfo.Path, IsEncrypted = dbInfo.EncryptDb, EncryptionPassword = dbInfo.EncryptionPassword });
                     }
                 }

                 return activeDbCon;
            }
            catch (Exception ex)
            {
                // Logs the exception and rethrows it; unlike MainDBaseGetTable, this method does
                // not swallow failures.
                LANDETROLog.LogException(ex);
                throw;
            }
            
        }

        public static string GetDefaultDatabasePath()
        {
            return Server.DBaseGetDefaultPath();
        }

        public static MiscUtils.FileSystem.IFileSystem GetFileSystem()
        {
            return Server.GetFileSystem();
        }

        /// <summary>
        /// Returns the events columns whose names appear in columns, in the table's column order
        /// rather than the argument's. Matching uses List.Contains, so it is exact and
        /// case-sensitive; names not found are dropped.
        /// </summary>
        public static List<DColInfo> GetListDColInfo(List<string> columns)
        {
            List<DColInfo> result = new List<DColInfo>();

            List<DColInfo> data = GetMainDBase().GetTable("events").Info.Columns.StandardColumns;

            result.AddRange(data.Where(n => columns.Contains(n.Name)));

            return result;
        }

        /// <summary>
        /// Opens the main database from DBaseConnections.MainFileStorage on every call. This makes
        /// each call a change check, and every helper that uses it can trigger a cache reset and
        /// the DatabaseChanged event.
        /// </summary>
        public static IDBase GetMainDBase()
        {
            IDBase curDBase = DBaseOpen(new DConnectionInfo()
            {
                Name = DBaseConnections.MainFileStorage.DbName,
                Path = DBaseConnections.MainFileStorage.Path,
                IsEncrypted = DBaseConnections.MainFileStorage.EncryptDb,
                EncryptionPassword = DBaseConnections.MainFileStorage.EncryptionPassword

            });

            // Only an Id difference counts as a change. Reopening the same database keeps the
            // cache, while switching storage settings or rotating discards cached rows built for
            // the previous database.
            if (curDBase.Id != mainDatabaseID)
            {
                LANDETROLog.LogInfo("Main database changed, resetting cache and triggering events.");
                mainDatabaseID = curDBase.Id;
                ResetCache();

                // The handler is invoked after mainDatabaseID is updated and the cache is reset,
                // so a handler that calls back in sees no further change.
                if (DatabaseChanged != null)
                    DatabaseChanged();
            }

            return curDBase;
        }

        /// <summary>
        /// Always false while EncryptionSettings.AnonymizeData is off. Otherwise it applies the
        /// same keyword and exclusion check used for queries, on the lowercased name.
        /// </summary>
        public static bool IsFieldAnonymized(string fieldName)
        {
            if (EncryptionSettings.AnonymizeData)
            {
                if (TypeUtils.ShoudAnonymizeField(fieldName.ToLowerInvariant(), anonymizationKeywords, anonymizationExcludeFields))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Builds rowCount new rows from the table's info and fixed column count through RowUtils.
        /// </summary>
        public static List<DRow> MainDBaseCreateNRows(string tableName, int rowCount)
        {
            IDTable table = MainDBaseGetTable(tableName);

            if (table == null)
                LANDETROLog.LogError("IDTable is null. [DLibAPI.MainDBaseCreateNRows]");

            return RowUtils.CreateNRows(rowCount, table, table.Info, table.NumFixedCols);
        }

        /// <summary>
        /// When the table lookup fails (MainDBaseGetTable returns null on any exception), it
        /// answers SubTypeCode.None instead of throwing.
        /// </summary>
        public static SubTypeCode MainDBaseGetFieldSubType(string tableName, string fieldName)
        {
            IDTable table = MainDBaseGetTable(tableName);
            if (table != null)
                return table.Info.GetColumnSubType(fieldName);
            else
                return SubTypeCode.None;
        }

        /// <summary>
        /// Same lookup as above, falling back to TypeCode.Empty when no table is available.
        /// </summary>
        public static TypeCode MainDBaseGetFieldType(string tableName, string fieldName)
        {
            IDTable table = MainDBaseGetTable(tableName);
            if (table != null)
                return table.Info.GetColumnType(fieldName);
            else
                return TypeCode.Empty;
        }

        /// <summary>
        /// Creates count rows the same way as MainDBaseCreateNRows, with an info log entry first.
        /// </summary>
        public static List<DRow> MainDBaseGetNRows(string tableName, int count)
        {
            LANDETROLog.LogInfo("Getting {0} rows from {1} table", count, tableName);

            IDTable table = MainDBaseGetTable(tableName);

            return RowUtils.CreateNRows(count, table, table.Info, table.NumFixedCols);
        }

        /// <summary>
        /// Hands out one pre-built row per call, refilling the table's cache with NewRowsToCache
        /// rows whenever it is missing or empty.
        /// </summary>
        public static DRow MainDBaseGetRow(string tableName)
        {
            DRow row = null;

            // Lowercasing makes "Events" and "events" share one cache entry.
            tableName = tableName.ToLowerInvariant();

            List<DRow> rows; 
            // The refill runs inside the lock and can reach GetMainDBase, which may call
            // ResetCache. That works because Monitor locks are reentrant on the same thread, and
            // the fresh list is stored right after any clear.
            lock (cacheLockObject)
            {
                // see if we can find a prepared cache of rows for the table
                if (!rowsCache.TryGetValue(tableName, out rows))
                {
                    // if we can't, create it
                    rows = MainDBaseCreateNRows(tableName, NewRowsToCache);
                    rowsCache[tableName] = rows;
                }
                else if (rows.Count == 0)
                {
                    // if we can, but it's empty, make a new one and replace it
                    rows = MainDBaseCreateNRows(tableName, NewRowsToCache);
                    rowsCache[tableName] = rows;
                }

                // use the last row from the cache
                row = rows[rows.Count - 1];
                // Taking from the end makes removal cheap on a List, since no elements have to
                // shift; after 10000 calls the list is empty and the next call rebuilds it.
                rows.RemoveAt(rows.Count - 1);
            }

            return row;
        }

        /// <summary>
        /// Any exception from opening the main database or fetching the table is logged and turned
        /// into a null result.
        /// </summary>
        public static IDTable MainDBaseGetTable(string tableName)
        {
            try
            {
                LANDETROLog.LogInfo("Getting {0} table", tableName);

                return GetMainDBase().GetTable(tableName);

            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns true if the insert succeeds on the first or the second attempt. If the retry
        /// also fails, or row preparation throws, it logs the error and returns false.
        /// </summary>
        public static bool MainDBaseInsertNRows(string tableName, List<DRow> rows)
        {
            try
            {
                // Every row is prepared before packing; the retry below reuses these prepared rows
                // without preparing them again.
                foreach (DRow row in rows)
                    row.PrepareForInsert();

                try
                {
                    // Rows are packed together and sent in a single InsertPacked call.
                    MainDBaseGetTable(tableName).InsertPacked(RowUtils.PackRows(rows));
                }
                     catch (Exception e) //trying to insert once more
                    {
                        LANDETROLog.LogExceptionEx("Exception when inserting row, a retry will be made:", e);

                        // The retry repacks the rows and looks the table up again through
                        // GetMainDBase; it is attempted once only.
                        MainDBaseGetTable(tableName).InsertPacked(RowUtils.PackRows(rows));
                    }
                
                
                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Opens a new next-numbered main database when allowed, then, if deletion is enabled with
        /// a non-zero limit, deletes the lowest-numbered databases until the count is within the
        /// limit.
        /// </summary>
        public static void RotateMainDBase()
        {
            LANDETROLog.LogInfo("Rotating database ...");

            // The base name is taken from the storage name through DBaseConnections.GetDbName;
            // rotated databases are named from it with a "#n" suffix.
            string mainDbname = DBaseConnections.GetDbName(DBaseConnections.MainFileStorage.DbName);
            
            // Lists the databases that already exist under the storage path for this base name.
            List<string> dBases = DBaseConnections.GetExistingDbs(DBaseConnections.MainFileStorage.Path, mainDbname);

            // rotate if the total number of database is still smaller than the limit
            bool rotate = dBases.Count < Nvps.Database.RotationMaxDatabases;

            // or maybe no limit is set
            if (!rotate)
                rotate = Nvps.Database.RotationMaxDatabases == 0;

            // or maybe we always rotate and delete
            if (!rotate)
                rotate = Nvps.Database.RotationDeleteDatabases;

            // Rotation is allowed when below the limit, when the limit is 0, or when deletion is
            // enabled to make room afterwards.
            if (rotate)
            {
                long newDbnumber = DBaseConnections.GetBiggestDbNumber(dBases);
                // With a biggest existing number of 2, for example, the new database is named
                // "<base>#3".
                string databaseName = string.Format("{0}#{1}", mainDbname, newDbnumber + 1);
                DBaseOpen(new DConnectionInfo() { 
                    Name = databaseName,
                    Path = DBaseConnections.MainFileStorage.Path,
                    IsEncrypted = DBaseConnections.MainFileStorage.EncryptDb,
                    EncryptionPassword = DBaseConnections.MainFileStorage.EncryptionPassword
                });
            }

            // delete but only if there are more databases than the limit
            LANDETROLog.LogInfo("Checking to see if databases should be deleted ...");

            // A limit of 0 disables deletion even when RotationDeleteDatabases is set.
            if (Nvps.Database.RotationDeleteDatabases && Nvps.Database.RotationMaxDatabases != 0)
            {
                // The list is re-read because the open above may have added a database.
                dBases = DBaseConnections.GetExistingDbs(DBaseConnections.MainFileStorage.Path, mainDbname);

                LANDETROLog.LogInfo("Deleting databases ...");


                // Old databases are deleted, smallest number first, until the count is within
                // RotationMaxDatabases. A limit of 0 means no limit, so nothing is deleted in that
                // case.
                while (dBases.Count > Nvps.Database.RotationMaxDatabases)
                {
                    long deleteNumber = DBaseConnections.GetSmallestDbNumber(dBases);
                    string dbName = mainDbname;

                    // A negative number leaves the plain base name without a suffix, so that is
                    // the database deleted.
                    if (deleteNumber >= 0)
                        dbName = dbName + "#" + deleteNumber.ToString();

                    // Both operations go to the server in one RunOps call, with pool clearing
                    // placed before the delete for the same path and name.
                    RunOps(new List<DBaseOperation>() { 
                        new DBaseOperation(){
                            OpType = DBaseOperationType.EClearPools,
                            Parameters={ DBaseConnections.MainFileStorage.Path, dbName }
                        },
                        new DBaseOperation(){
                            OpType = DBaseOperationType.EDelete,
                            Parameters={ DBaseConnections.MainFileStorage.Path, dbName }
                        }
                    });

                    // If the database still exists after the delete, the method returns instead of
                    // looping again on the same name.
                    if (DBaseExists(DBaseConnections.MainFileStorage.Path, dbName))
                        return;

                    // The count is refreshed from storage on each pass rather than decremented, so
                    // the loop condition reflects what actually remains.
                    dBases = DBaseConnections.GetExistingDbs(DBaseConnections.MainFileStorage.Path, mainDbname);
                }
            }
        }

        /// <summary>
        /// blockOpen defaults to true and is passed to the server unchanged.
        /// </summary>
        public static void RunOps(List<DBaseOperation> ops, bool blockOpen = true)
        {
            Server.RunOps(ops, blockOpen);
        }

        /// <summary>
        /// Each enabled trigger can set the result independently, and none clears it, so any one
        /// trigger is enough. Everything is false while rotation is disabled.
        /// </summary>
        public static bool ShouldRotateMainDBase()
        {
            bool result = false;

            if (Nvps.Database.RotationEnabled)
            {
                if (Nvps.Database.RotateOnRecordLimit)
                {
                    // Each trigger calls GetMainDBase again, so each can also notice a main
                    // database change.
                    if (GetMainDBase().RowsCount >= Nvps.Database.RotationRecordLimit)
                    {
                        result = true;
                    }
                }

                // For example, a limit of 2 becomes 2 * 1024^3 = 2147483648 bytes; the long
                // literals keep the product in 64-bit arithmetic.
                if (Nvps.Database.RotateOnSpaceLimit)
                {
                    // note: RotationSpaceLimit is in GB 
                    if(GetMainDBase().Size >= Nvps.Database.RotationSpaceLimit * 1024L * 1024L * 1024L)
                        result = true;
                }

                if (Nvps.Database.RotateAfterXWeeks)
                {
                    // Age is measured from the database's CREATION_DATE to the current UTC time;
                    // for example, 3 weeks means at least 21 days.
                    TimeSpan totalDaySinceRotation = DateTime.UtcNow - GetMainDBase().Metadata.Params.CREATION_DATE;
                    if (totalDaySinceRotation.TotalDays >= Nvps.Database.RotationAfterXWeeks * 7)
                    {
                        result = true;
                    }
                }

                if (Nvps.Database.RotateEachXMonths)
                {
                    TimeSpan totalDaySinceRotation = DateTime.UtcNow - GetMainDBase().Metadata.Params.CREATION_DATE;
                    // A month is counted as 30 days. With 2 months, rotation waits for 60 days and
                    // then still fires only when the current UTC day is the 1st.
                    if (totalDaySinceRotation.TotalDays >= Nvps.Database.RotationEachXMonths * 30)
                    {
                        //  every X mounths 
                        if (1 == DateTime.UtcNow.Day)
                        {
                            result = true;
                        }
                    }
                    else if (totalDaySinceRotation.TotalDays >= 2)
                    {
                        // if we hasn't passed the 30 days check if at the next day is the first day of a new month
                        //Checking the creation date was made in order to not swich the database twice (for exapmlpe if created on first day of the mounth)
                        // At least 2 days must have been passed
                        if (GetMainDBase().Metadata.Params.CREATION_DATE.Day != 1)
                        {
                            // Before the full span, a database at least 2 days old that was not
                            // created on a 1st still rotates on the 1st of a month; for example,
                            // one created on the 15th rotates on the next 1st.
                            if (1 == DateTime.UtcNow.Day)
                            {
                                result = true;
                            }
                        }
                    }
                    else
                    {
                        // Under 2 days, the month trigger never fires; only a log entry is
                        // written.
                        LANDETROLog.LogError("Less than two days passed since the DB creation date. Rotation will not be made.");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the query for crtTable and returns its id from QueryAdd. For the events table,
        /// the current user's filter is appended with AND, and any anonymized field used by a
        /// filter line or the sort rejects the whole query.
        /// </summary>
        public static string TableAddQuery(this IDTable crtTable, List<FilterLine> filterLines, DSortInfo sort, out int errorCode, out string errorMessage, EvaluationPolicy evaluationPolicy = EvaluationPolicy.Default, QueryCompileMode queryCompileMode = QueryCompileMode.None)
        {
            // For other tables, allowedLines stays null and becomes an empty list below, so
            // neither bracketing nor appending happens for them.
            bool isEvents = TableIsEvents(crtTable);
            List<FilterLine> allowedLines = null;
            
            if (isEvents)
            {

                UsersManager usrMgr = new UsersManager();

                User user = usrMgr.GetUserById(AuthenticationSettings.UserId);

                // A user that cannot be found gets an empty Filter, so no restriction lines are
                // added.
                Filter userFilter = user != null ? user.GetUserFilter() : new Filter();

                allowedLines = userFilter.GetAllLines();
            }

            // Both line lists are cloned so that the bracket and link-operator edits below never
            // change the caller's lines or the user's stored filter.
            allowedLines = allowedLines != null ? Filter.CloneLines(allowedLines) : new List<FilterLine>();

            List<FilterLine> filterLinesClone = filterLines != null ? Filter.CloneLines(filterLines) : new List<FilterLine>();

            // Each group gets one extra pair of brackets. For example, caller "A OR B" and user
            // line "C" become "(A OR B) AND (C)", so the user restriction cannot be bypassed by an
            // OR in the caller's lines.
            if (filterLinesClone.Count > 0 && allowedLines.Count > 0)
            {
                filterLinesClone[0].OpenedBracketsCount += 1;
                filterLinesClone[filterLinesClone.Count - 1].ClosedBracketsCount += 1;
                // The caller's last line gets the AND link operator so that it joins the user's
                // allowed lines with AND rather than whatever the caller left there.
                filterLinesClone[filterLinesClone.Count - 1].LineLinkOperator = LineLinkOperator.AND;

                allowedLines[0].OpenedBracketsCount += 1;
                allowedLines[allowedLines.Count - 1].ClosedBracketsCount += 1;
            }

            List<FilterLine> composedLines;

            // A single anonymized field, whether in the caller's lines, the user's own filter
            // lines or the sort column, fails the query with EUnsuportedFieldFiltering and an
            // empty query id.
            if (EncryptionSettings.AnonymizeData)
            {
                if (isEvents)
                {
                    foreach (FilterLine line in filterLinesClone)
                    {
                        if (TypeUtils.ShoudAnonymizeField(line.FieldName.ToLowerInvariant(), anonymizationKeywords, anonymizationExcludeFields))
                        {
                            LANDETROLog.LogWarning("Column {0} is anonymized. Filtering does not apply.", line.FieldName);
                            errorCode = (int)RetCodes.EUnsuportedFieldFiltering;
                            errorMessage = crtTable.ErrorCodeToString(errorCode);
                            return string.Empty;
                        }
                    }

                    foreach (FilterLine line in allowedLines)
                    {
                        if (TypeUtils.ShoudAnonymizeField(line.FieldName.ToLowerInvariant(), anonymizationKeywords, anonymizationExcludeFields))
                        {
                            LANDETROLog.LogWarning("Column {0} is anonymized. Filtering does not apply.", line.FieldName);
                            errorCode = (int)RetCodes.EUnsuportedFieldFiltering;
                            errorMessage = crtTable.ErrorCodeToString(errorCode);
                            return string.Empty;
                        }
                    }

                    if (sort != null)
                    {
                        // Like the filter lines above, the sort column name is lowercased before
                        // matching.
                        if (TypeUtils.ShoudAnonymizeField(sort.ColumnName.ToLowerInvariant(), anonymizationKeywords, anonymizationExcludeFields))
                        {
                            LANDETROLog.LogWarning("Column {0} is anonymized. Sorting does not apply.", sort.ColumnName);
                            errorCode = (int)RetCodes.EUnsuportedFieldFiltering;
                            errorMessage = crtTable.ErrorCodeToString(errorCode);
                            return string.Empty;
                        }
                    }
                }
            }

            // Capacity covers both groups, although the user lines are added only for the events
            // table.
            composedLines = new List<FilterLine>(filterLinesClone.Count + allowedLines.Count);
            composedLines.AddRange(filterLinesClone);

            if (isEvents)
                composedLines.AddRange(allowedLines);

            // Both out parameters are set here by QueryAdd on the normal path, and by the early
            // returns above when a field is anonymized.
            return crtTable.QueryAdd(composedLines, sort, out errorCode, out errorMessage, evaluationPolicy, queryCompileMode);
        }

        /// <summary>
        /// Reads rows first to last of an existing query. When queryId is null, it first creates a
        /// query with no caller filter, which still includes the user filter on events; if that
        /// fails, it returns an empty list.
        /// </summary>
        public static List<DRow> TableGetRows(IDTable table, long first, long last, string queryId)
        {
            if (queryId == null)
            {
                int errorCode;
                string errorCaption;
                queryId = TableAddQuery(table, null, null, out errorCode, out errorCaption, EvaluationPolicy.Default);
                if (errorCode != (int)RetCodes.EOK)
                {
                    LANDETROLog.LogError("Error when getting rows {0} {1}", errorCode, errorCaption);
                    return new List<DRow>();
                }
            }
            // Result rows are anonymized in place below, so the caller receives rows that have
            // already been masked.
            List<DRow> rowsToReturn = table.QueryGetResults(queryId, first, last);

            if (TableIsEvents(table))
            {
                if (EncryptionSettings.AnonymizeData)
                {
                    // Each returned events row is masked using the same keyword and exclusion
                    // lists used for filtering.
                    foreach (DRow row in rowsToReturn)
                    {
                        row.AnonymizeRow(anonymizationKeywords, anonymizationExcludeFields);
                    }
                }
            }

            return rowsToReturn;
        }

        public static bool TableIsEvents(IDTable table)
        {
            // The comparison ignores case, so a table named "Events" also counts.
            return (string.Compare(table.Name, "events", true) == 0);
        }

        /// <summary>
        /// Empties every table's row list under the cache lock, so the next MainDBaseGetRow builds
        /// fresh rows from the current main database.
        /// </summary>
        static void ResetCache()
        {
            lock (cacheLockObject)
            {
                rowsCache.Clear();
            }
        }
    }
}
