/*
 * Resolves the paths of five SQLite cache files under the configured dashboard data folder and
 * hands out unopened connections to them, creating the file and its schema the first time one is
 * requested. Callers open and dispose each returned connection. The monitoring path is computed
 * once when the type is first used, while the other four are rebuilt from configuration on every
 * access. Creation depends on the file alone, so a file that exists without its table is left as
 * is.
 */
using System.Data.SQLite;
using System.IO;
using Dapper;

namespace SqliteCacheRepositories.Data
{
    public class SqLiteBaseRepository
    {
        /// <summary>
        /// Joined with Path.Combine, whereas the four paths below are joined with a literal
        /// backslash.
        /// </summary>
        public static readonly string MonitoringDbFile = Path.Combine(selmcrmi.Config.DataFolder_OperationalDashboard, selmcrmi.Config.MonitoringCahcheDbName);
        public static string CriticalEventsDbFile
        {
            get
            {
                return selmcrmi.Config.DataFolder_OperationalDashboard + "\\" + selmcrmi.Config.DashboardCriticalEventsDbName;
            }
        }
        public static string LogonDbFile
        {
            get
            {
                return selmcrmi.Config.DataFolder_OperationalDashboard + "\\" + selmcrmi.Config.DashboardLogonsDbName;
            }
        }
        public static string NetFilteringDbFile
        {
            get
            {
                return selmcrmi.Config.DataFolder_OperationalDashboard + "\\" + selmcrmi.Config.DashboardNetFilteringDbName;
            }
        }
        public static string TopServicesDbFile
        {
            get
            {
                return selmcrmi.Config.DataFolder_OperationalDashboard + "\\" + selmcrmi.Config.DashboardServicesDbName;
            }
        }
        /// <summary>
        /// CreateFile runs before CreateTableCriticalEvents, so when that method calls back into
        /// this one the file already exists and a connection is returned instead of recursing
        /// again. The three methods below rely on the same order.
        /// </summary>
        public static SQLiteConnection SimpleCriticalEventsDbConnection()
        {
            if (!File.Exists(CriticalEventsDbFile))
            {
                SQLiteConnection.CreateFile(CriticalEventsDbFile);
                CreateTableCriticalEvents();
            }
            // The connection is returned closed; each caller opens it.
            return new SQLiteConnection("Data Source=" + CriticalEventsDbFile + ";PRAGMA journal_mode=WAL;");
        }

        public static SQLiteConnection SimpleLogonDbConnection()
        {
            if (!File.Exists(LogonDbFile))
            {
                SQLiteConnection.CreateFile(LogonDbFile);
                CreateTableLogons();
            }
            return new SQLiteConnection("Data Source=" + LogonDbFile + ";PRAGMA journal_mode=WAL;");
        }

        public static SQLiteConnection SimpleNetFilteringDbConnection()
        {
            if (!File.Exists(NetFilteringDbFile))
            {
                SQLiteConnection.CreateFile(NetFilteringDbFile);
                CreateTableNetFiltering();
            }
            return new SQLiteConnection("Data Source=" + NetFilteringDbFile + ";PRAGMA journal_mode=WAL;");
        }

        public static SQLiteConnection SimpleTopServicesDbConnection()
        {
            if (!File.Exists(TopServicesDbFile))
            {
                SQLiteConnection.CreateFile(TopServicesDbFile);
                CreateTableTopServices();
            }
            return new SQLiteConnection("Data Source=" + TopServicesDbFile + ";PRAGMA journal_mode=WAL;");
        }

        /// <summary>
        /// Uses "if not exists", so running against a file that already holds the table changes
        /// nothing.
        /// </summary>
        private static void CreateTableCriticalEvents()
        {
            using (var conn = SimpleCriticalEventsDbConnection())
            {
                conn.Open();
                conn.Execute(@"create table if not exists [CriticalEvents] (
                        [ID] integer primary key AUTOINCREMENT NOT NULL,
                        [EVENT_DATE] datetime NOT NULL,
                        [COMPUTER] varchar(50) NOT NULL,
                        [COMPUTER_GROUP] varchar(50) NOT NULL,
                        [ALERT_LEVEL] integer NOT NULL,
                        [RULE_NAME] nvarchar,
                        [TABLE_SOURCE] varchar(50),
                        [RECORDS] integer NOT NULL
                        )");
            }
        }
        /// <summary>
        /// Columns match the inserts and merges in LogonsRepository; USERNAME is the only column
        /// allowed to be NULL.
        /// </summary>
        private static void CreateTableLogons()
        {
            using (var conn = SimpleLogonDbConnection())
            {
                conn.Open();
                conn.Execute(@"create table if not exists [Logons] (
                        [ID] integer primary key AUTOINCREMENT NOT NULL,
                        [EVENT_DATE] datetime NOT NULL,
                        [COMPUTER] varchar(50) NOT NULL,
                        [USERNAME] varchar(50),
                        [IN_WORK_HOURS] integer NOT NULL,
                        [SUCCEEDED] integer NOT NULL,
                        [RECORDS] integer NOT NULL
                        )");
            }
        }
        private static void CreateTableNetFiltering()
        {
            using (var conn = SimpleNetFilteringDbConnection())
            {
                conn.Open();
                conn.Execute(@"CREATE TABLE if not exists [NetFilterings](
                       [ID] 				integer primary key AUTOINCREMENT NOT NULL,
                       [EVENT_DATE]           DATETIME    NOT NULL,
                       [COMPUTER]        VARCHAR(50) NOT NULL,
                       [USERNAME]        VARCHAR(50) NOT NULL,
                       [PORT]         INTEGER NOT NULL,
                       [PROTOCOL]         INTEGER NOT NULL,
                       [SOURCE_ADDRESS]        VARCHAR(50) NOT NULL,
                       [DESTINATION_ADDRESS]        VARCHAR(50) NOT NULL,
                       [DIRECTION]         INTEGER NOT NULL,
                       [APPLICATION_NAME]        NVARCHAR NOT NULL,
                       [RECORDS]         INTEGER NOT NULL)");
            }
        }
        private static void CreateTableTopServices()
        {
            using (var conn = SimpleTopServicesDbConnection())
            {
                conn.Open();
                conn.Execute(@"CREATE TABLE if not exists [TopServices](
                       [ID] 				integer primary key AUTOINCREMENT NOT NULL,
                       [EVENT_DATE]           DATETIME    NOT NULL,
                       [FLAG]            INTEGER     NOT NULL,
                       [COMPUTER]        VARCHAR(50) NOT NULL,
                       [SERVICE_NAME] VARCHAR(50) NOT NULL,
                       [RECORDS]         INTEGER NOT NULL)");
            }
        }

        /// <summary>
        /// Unlike the other connection methods, this one builds its schema on a separate connection
        /// inside the creation branch. The table is created without "if not exists", so this runs
        /// only right after the file is made.
        /// </summary>
        public static SQLiteConnection MonitoringDbConnection()
        {
            string dbFilePath = MonitoringDbFile;
            if (!File.Exists(dbFilePath))
            {
                SQLiteConnection.CreateFile(dbFilePath);
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + dbFilePath))
                {
                    connection.Open();
                    connection.Execute(@"CREATE TABLE Monitoring(
                            [ID]                INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
                            [Event_Date]        DATETIME        NOT NULL,
                            [Computer]          VARCHAR(150)    NOT NULL,
                            [CheckId]           VARCHAR(36)     NOT NULL,
                            [CheckName]         VARCHAR(150)    NOT NULL,
                            [CheckType]         VARCHAR(150)    NOT NULL,
                            [SucceedCount]      INTEGER         NOT NULL,
                            [FailedCount]       INTEGER         NOT NULL,
                            [IsLinux]           BOOLEAN         NOT NULL,
                            [GeneratedEvents]   INTEGER         NOT NULL)", commandType: null);
                    connection.Execute("CREATE INDEX [event_date_idx] ON [Monitoring]([EVENT_DATE]  ASC)");
                    // Covers CheckId, COMPUTER and EVENT_DATE, the same columns the lookups in
                    // MonitoringRepository.UpdateOrInsert filter on for every item.
                    connection.Execute("CREATE INDEX [idx1] ON [Monitoring]([CheckId]  ASC, [COMPUTER]  ASC, [EVENT_DATE]  ASC)");
                }
            }
            return new SQLiteConnection("Data Source=" + dbFilePath);
        }
    }
}
