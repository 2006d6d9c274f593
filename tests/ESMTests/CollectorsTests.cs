/*
 * Integration tests that start the processor's plug-in host once per test class and drive its
 * collectors end to end. They cover text logs read from folders on a computer's share, Windows
 * event logs of this machine and of an unreachable one, and audit rows of a database server read
 * from a local SQLite file. Each test adds computers, groups or settings through the real
 * managers, starts a scan with ProcessData, and checks the stored events through StoredValues and
 * the monitor's notices through WaitForNotice. Tests share the host and the events table, so each
 * uses machine names of its own and filters stored rows by machine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using DLibCommon.Row;
using DLibConnector;
using Mono.Data.Sqlite;
using monitorop;
using monitorop.MonitorData;
using SelmInterface;
using selmcrmi;
using selmcrmi.ComputersSettings;
using selmcrmi.RulesConfig;
using selmcrmi.SQLServerAudit;
using selmcrmi.TextLogsConfig;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// The processor's plug-in host with the plug-ins of the shipped opspdependencies.dep, and the
    /// monitor hub that keeps their notices (Data\Operational\Statistics\Messages.xml); Windows
    /// event logs are the files of a folder of their own (MONO_EVENTLOG_TYPE).
    /// </summary>
    public class CollectorsFixture : IDisposable
    {
        /// <summary>
        /// One host for every test of the class; ProcessData on it is how each test starts a
        /// collector.
        /// </summary>
        public readonly ServiceProvider Host = new ServiceProvider();
        /// <summary>
        /// A new folder per run, removed in Dispose.
        /// </summary>
        public readonly string EventLogFolder = Path.Combine(Path.GetTempPath(), "esm-eventlog-" + Guid.NewGuid());

        public CollectorsFixture()
        {
            // Set before the host loads its plug-ins, so the event logs they write and read are
            // files in this folder.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + EventLogFolder);
            // The hub's IPC server on a free port of its own, as the processor service tests' one.
            MonitorDataManager.MONITOR_DATA_PROVIDER_PORT = DLibServerFixture.FreePort();
            // The port is assigned before the server starts, and the server starts before
            // Initialize.
            MonitorDataManager.StartRemotingServer(Host);
            // Any result other than 0 fails the fixture, and with it every test of the class.
            Assert.Equal(0UL, Host.Initialize(Path.Combine(Config.DataFolder, "opspdependencies.dep")));
        }

        public void Dispose()
        {
            // Scans are stopped before the plug-ins are uninitialized and the monitor is stopped.
            Host.ProcessData("StopScan", null, false, "Main-Close", false);
            Host.UnInitialize(null);
            ProcessorFixture.StopMonitor();
            // Guarded because the folder may never have been created.
            if (Directory.Exists(EventLogFolder))
                Directory.Delete(EventLogFolder, true);
        }

        /// <summary>
        /// Waits until a notice holding the text has reached the monitor's notices.
        /// </summary>
        public static Message WaitForNotice(string text)
        {
            // 300 polls 100 ms apart allow about 30 seconds. The last match in stored order is
            // returned.
            for (int i = 0; i < 300; i++)
            {
                List<Message> found = Notices(text);
                if (found.Count > 0)
                    return found[found.Count - 1];
                Thread.Sleep(100);
            }
            throw new TimeoutException("No notice: " + text);
        }

        public static List<Message> Notices(string text)
        {
            // Reads the whole stored message list on every call. Null texts are skipped, and the
            // match is a case-sensitive substring.
            return new XMLStatisticsWriter(false).DeseralizeMessages().FindAll(m => m.MessageText != null && m.MessageText.Contains(text));
        }

        /// <summary>
        /// The value of a column of the stored events of the machine (of that log name, when
        /// given), one text per event ("" where the column is empty), sorted.
        /// </summary>
        public static List<string> StoredValues(string machine, string column, string logName = null)
        {
            List<string> found = new List<string>();
            // Reads up to 1,000,000 rows of the events table, from the first.
            foreach (DRow row in DLibAPI.TableGetRows(DLibAPI.MainDBaseGetTable("events"), 0, 1000000, null))
            {
                DataRow data = row.ToDataRow();
                // Rows of other machines, and of other logs when logName is given, are skipped;
                // both comparisons are exact and case-sensitive.
                if ((string)data.GetValue("monitored machine") != machine || (logName != null && (string)data.GetValue("log name") != logName))
                    continue;
                try
                {
                    found.Add(data.GetValue(column).ToString());
                }
                catch (Exception e) when (e is KeyNotFoundException || e is NullReferenceException)
                {
                    // A row lacking the column, or holding null in it, counts as "", so every
                    // matching event gives exactly one entry, e.g. a text log line whose file has
                    // no c-ip field.
                    found.Add("");
                }
            }
            // Ordinal sorting makes the result independent of scan order and culture, so tests
            // compare with fixed arrays; "" sorts first.
            found.Sort(StringComparer.Ordinal);
            return found;
        }
    }

    /// <summary>
    /// Tests of one xUnit collection never run in parallel with each other, so these don't overlap
    /// with the other users of the DLib server.
    /// </summary>
    [Collection("DLib server")]
    public class CollectorsTests : IClassFixture<CollectorsFixture>
    {
        private readonly CollectorsFixture m_fixture;

        public CollectorsTests(CollectorsFixture fixture)
        {
            m_fixture = fixture;
        }

        /// <summary>
        /// A computer whose disk C: is a local folder, served as its share \\name\c$ (the folder
        /// /name, a link to a folder of the test), with its text log settings in a group of its own.
        /// </summary>
        private class TextLogsComputer : IDisposable
        {
            /// <summary>
            /// A short random name keeps the computers of different tests and runs apart in the
            /// shared settings, the events table and the filesystem root.
            /// </summary>
            public readonly string Name = "textlogs-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            public readonly string Disk = Path.Combine(Path.GetTempPath(), "esm-disk-" + Guid.NewGuid());
            private readonly ComputerGroupInfo m_group = new ComputerGroupInfo();

            public TextLogsComputer(int schema, bool isServer, params string[] folders) : this(schema, isServer, null, folders)
            {
            }

            public TextLogsComputer(int schema, bool isServer, Rule rule, params string[] folders)
            {
                // The logs folder under c$ is where Append writes and what a folder mask such as
                // c:\logs\*.log points at.
                Directory.CreateDirectory(Path.Combine(Disk, "c$", "logs"));
                // A symbolic link /Name to Disk. WaitForExit makes sure the link exists before the
                // computer is added.
                Process.Start("ln", "-s " + Disk + " /" + Name).WaitForExit();
                m_group.Name = "Group of " + Name;
                ComputersManager manager = new ComputersManager();
                manager.AddGroup(m_group);
                // Inheritance is off for server status and text log settings, so isServer, the
                // schema and the folders given here apply.
                ComputerInfo computer = new ComputerInfo { Name = Name, GroupId = m_group.Id, InheritIsServer = false, IsServer = isServer,
                    W3CInheritSettings = false, TextLogParseSchema = schema };
                computer.W3CFolders.AddRange(folders);
                // With a rule, a rule folder holding it is saved and added to the computer's
                // profiles, and W3cArchiveAll is switched off.
                if (rule != null)
                {
                    RuleFolder ruleFolder = new RuleFolder { Name = "Rules of " + Name };
                    ruleFolder.Rules.Add(rule);
                    RulesConfig.SaveSingleFolder(ruleFolder);
                    computer.Profiles.Add(ruleFolder.Id);
                    computer.W3cArchiveAll = false;
                }
                manager.AddComputer(computer);
            }

            public void Append(string file, string text)
            {
                // Appends, so a later call on the same file adds lines after those already
                // scanned.
                File.AppendAllText(Path.Combine(Disk, "c$", "logs", file), text);
            }

            public object Scan(ServiceProvider host)
            {
                // The job id is built from the name, so each computer's scans carry their own.
                // Callers assert a result of 0.
                return host.ProcessData("W3celffScanStart", new W3celffDP.W3celffScanStart { ComputerName = Name, JobId = "job-" + Name }, true, "test", true);
            }

            public void Dispose()
            {
                new ComputersManager().DeleteGroup(m_group.Id);
                // File.Delete removes only the link; the disk folder itself is deleted next.
                File.Delete("/" + Name);
                Directory.Delete(Disk, true);
            }
        }

        [Fact]
        public void AW3CFolderMaskOverTwoFilesGivesOneEventPerLineAndTheNextScanOnlyTheLinesAddedSince()
        {
            // The filter matches only lines whose cs-uri-stem equals "/b".
            Rule rule = new Rule { Name = "Missing page", Classification = Rule.Classifications.eHigh };
            rule.LogFormats.Add("text");
            rule.LogNames.Add("w3c");
            rule.Filter.Lines.Add(new FilterLine { FieldName = "cs-uri-stem", FieldType = FieldType.STRING, FieldOperator = FieldOperator.EQUAL, StringValue = "/b" });
            using (TextLogsComputer computer = new TextLogsComputer(0, true, rule, @"c:\logs\*.log"))
            {
                computer.Append("ex1.log", "#Software: test\n#Fields: date time c-ip cs-uri-stem sc-status\n"
                    + "2026-12-07 10:15:00 10.0.0.1 /a 200\n2026-12-07 10:15:01 10.0.0.2 /b 404\n");
                // ex2.log has its own #Fields line without c-ip, and notes.txt is outside the
                // *.log mask, so the first scan stores three events.
                computer.Append("ex2.log", "#Fields: date time cs-uri-stem sc-status\n2026-12-07 11:00:00 /c 500\n");
                computer.Append("notes.txt", "not a log\n");
                Assert.Equal(0UL, computer.Scan(m_fixture.Host));
                Assert.Equal(new[] { "/a", "/b", "/c" }, CollectorsFixture.StoredValues(computer.Name, "cs-uri-stem"));

                // Only this line is new; the second scan must start at the saved position and add
                // just /d.
                computer.Append("ex1.log", "2026-12-07 10:16:00 10.0.0.1 /d 200\n");
                Assert.Equal(0UL, computer.Scan(m_fixture.Host));
                Assert.Equal(new[] { "/a", "/b", "/c", "/d" }, CollectorsFixture.StoredValues(computer.Name, "cs-uri-stem"));
                // The "" is the /c event, whose file has no c-ip field; the two equal entries are
                // /a and /d.
                Assert.Equal(new[] { "", "10.0.0.1", "10.0.0.1", "10.0.0.2" }, CollectorsFixture.StoredValues(computer.Name, "c-ip"));
                Assert.Equal(new[] { "200", "200", "404", "500" }, CollectorsFixture.StoredValues(computer.Name, "sc-status"));
                // Only the /b event met the rule; the others show N/A.
                Assert.Equal(new[] { "Missing page", "N/A", "N/A", "N/A" }, CollectorsFixture.StoredValues(computer.Name, "rule name"));
                List<TextLogFile> files = TextLogFilesMgr.LoadFilesForMachine(computer.Name);
                Assert.Equal(2, files.Count);
                // Only the two .log files are tracked, and each one's saved position equals its
                // length, so both were read to the end.
                Assert.All(files, f => Assert.Equal(new FileInfo(Path.Combine(computer.Disk, "c$", "logs", Path.GetFileName(f.Name))).Length, f.LastPosition));
            }
        }

        [Fact]
        public void CsvAndCustomSchemaLogsAreReadByTheirSchemas()
        {
            TextLogParseSchema csv = new TextLogParseSchema { Name = "Test CSV", Type = ParseSchemaType.CSV, HeaderLineCount = 1 };
            TextLogParseSchema custom = new TextLogParseSchema { Name = "Test custom", Type = ParseSchemaType.Custom };
            // Only files matching app*.txt use this regex. A line must match it whole, and its
            // named groups feed the fields below.
            custom.Formats.Add(new Format { FileMask = "app*.txt", Regex = @"^(?<level>\w+) (?<code>\d+) (?<text>.*)$" });
            custom.Fields.Add(new Field { Name = "level", GroupName = "level", Type = TypeCode.String });
            custom.Fields.Add(new Field { Name = "message", GroupName = "text", Type = TypeCode.String });
            custom.Fields.Add(new Field { Name = "code", GroupName = "code", Type = TypeCode.Int32 });
            // The schemas file is written directly. The computers below use schema 1 for the CSV
            // schema and 2 for the custom one; the other tests use 0.
            using (StreamWriter writer = new StreamWriter(TextLogSchemaManager.SchemasFile))
                new XmlSerializer(typeof(List<TextLogParseSchema>)).Serialize(writer, new List<TextLogParseSchema> { csv, custom });
            try
            {
                using (TextLogsComputer csvComputer = new TextLogsComputer(1, true, @"c:\logs\*.csv"))
                using (TextLogsComputer customComputer = new TextLogsComputer(2, true, @"c:\logs\*.txt"))
                {
                    // The header line is skipped (HeaderLineCount 1) and names the columns. The
                    // quoted value keeps its comma, so the first row's action is "logon, console".
                    csvComputer.Append("users.csv", "user,action\nann,\"logon, console\"\nbob,logoff\n");
                    Assert.Equal(0UL, csvComputer.Scan(m_fixture.Host));
                    Assert.Equal(new[] { "ann", "bob" }, CollectorsFixture.StoredValues(csvComputer.Name, "user"));
                    // Ordinal order puts "logoff" before "logon, console".
                    Assert.Equal(new[] { "logoff", "logon, console" }, CollectorsFixture.StoredValues(csvComputer.Name, "action"));

                    customComputer.Append("app1.txt", "ERROR 17 disk full\nnot matching\nINFO 18 started\n");
                    customComputer.Append("other.txt", "ERROR 19 other format\n");
                    // "not matching" fails the regex and other.txt fails the app*.txt mask, so two
                    // events are stored.
                    Assert.Equal(0UL, customComputer.Scan(m_fixture.Host));
                    Assert.Equal(new[] { "ERROR", "INFO" }, CollectorsFixture.StoredValues(customComputer.Name, "level"));
                    Assert.Equal(new[] { "disk full", "started" }, CollectorsFixture.StoredValues(customComputer.Name, "message"));
                    // code is parsed as Int32 and read back here as text.
                    Assert.Equal(new[] { "17", "18" }, CollectorsFixture.StoredValues(customComputer.Name, "code"));
                    Assert.Equal(new[] { "custom:Test custom#0", "custom:Test custom#0" }, CollectorsFixture.StoredValues(customComputer.Name, "log name"));

                    // A scan after lines were appended reads only the new lines.
                    csvComputer.Append("users.csv", "cid,logon\n");
                    // The header is not read again, so the appended line becomes a third user.
                    Assert.Equal(0UL, csvComputer.Scan(m_fixture.Host));
                    Assert.Equal(new[] { "ann", "bob", "cid" }, CollectorsFixture.StoredValues(csvComputer.Name, "user"));
                    customComputer.Append("app1.txt", "WARN 20 low memory\n");
                    Assert.Equal(0UL, customComputer.Scan(m_fixture.Host));
                    Assert.Equal(new[] { "ERROR", "INFO", "WARN" }, CollectorsFixture.StoredValues(customComputer.Name, "level"));
                }
            }
            finally
            {
                // The schemas file is removed even when an assertion fails.
                File.Delete(TextLogSchemaManager.SchemasFile);
            }
        }

        [Fact]
        public void AWorkstationIsRefusedAndAMissingFolderEndsTheJobWithItsFailureNotice()
        {
            using (TextLogsComputer workstation = new TextLogsComputer(0, false, @"c:\logs\*.log"))
            using (TextLogsComputer server = new TextLogsComputer(0, true, @"c:\missing\*.log"))
            {
                workstation.Append("ex1.log", "#Fields: date time sc-status\n2026-12-07 10:15:00 200\n");
                // The scan call itself returns 0. The refusal shows only as a warning notice, and
                // no events are stored.
                Assert.Equal(0UL, workstation.Scan(m_fixture.Host));
                Assert.Equal(MessageType.Warning, CollectorsFixture.WaitForNotice("Cannot scan machine " + workstation.Name + " because it is a workstation").Type);
                Assert.Empty(CollectorsFixture.StoredValues(workstation.Name, "sc-status"));

                Assert.Equal(0UL, server.Scan(m_fixture.Host));
                // The error names the share path \\name\c$ and the missing folder.
                Message notice = CollectorsFixture.WaitForNotice("Cannot connect to " + server.Name + " to locate folder \\\\");
                Assert.Equal(MessageType.Error, notice.Type);
                Assert.Contains(@"\\" + server.Name + @"\c$", notice.MessageText);
                Assert.Contains("missing", notice.MessageText);
                // Sent without a time, it is filed under the day it was made (the day's status report).
                Assert.Contains(new XMLStatisticsWriter(false).GetMessagesByDate(DateTime.Today), m => m.MessageText == notice.MessageText);
            }
        }

        /// <summary>
        /// Builds the list the VistaProtocols call takes: one order with one machine, one log and
        /// one job id.
        /// </summary>
        private static ArrayList Order(string machine, string log, string jobId)
        {
            ScanOrder order = new ScanOrder { MachineName = machine, ScanLogs = new ArrayList { log }, JobIDs = new ArrayList { jobId } };
            return new ArrayList { order };
        }

        [Fact]
        public void AScanOrderForThisMachineCollectsItsEventLogEntriesAndAnUnreachableOneEndsWithItsError()
        {
            // A source may be created only once, so it is created only when missing. Both entries
            // go to the Application log in the fixture's folder.
            if (!EventLog.SourceExists("ESMTests"))
                EventLog.CreateEventSource("ESMTests", "Application");
            EventLog.WriteEntry("ESMTests", "The test service started", EventLogEntryType.Warning, 4242);
            EventLog.WriteEntry("ESMTests", "The test service stopped", EventLogEntryType.Information, 4243);
            // The machine's scan data file is deleted, so nothing from an earlier run for this
            // machine remains.
            File.Delete(Path.Combine(Config.DataFolder_OperationalEVTScanData, Environment.MachineName.ToLowerInvariant() + ".dat"));
            ComputersManager manager = new ComputersManager();
            ComputerGroupInfo group = new ComputerGroupInfo { Name = "Group of this machine" };
            manager.AddGroup(group);
            ComputerInfo computer = new ComputerInfo { Name = Environment.MachineName, GroupId = group.Id, WindowsEventsInheritSettings = false };
            computer.WindowsEventsLogs.Add(Guid.NewGuid());
            manager.AddComputer(computer);
            try
            {
                // The events are stored in the background, so the test polls the stored event ids
                // for up to about 30 seconds.
                m_fixture.Host.ProcessData("VistaProtocols", Order(Environment.MachineName, "Application", "job-local"), false, "test", false);
                for (int i = 0; i < 300 && CollectorsFixture.StoredValues(Environment.MachineName, "event id", "Application").Count < 2; i++)
                    Thread.Sleep(100);
                Assert.Equal(new[] { "4242", "4243" }, CollectorsFixture.StoredValues(Environment.MachineName, "event id", "Application"));
                Assert.Equal(new[] { "The test service started", "The test service stopped" }, CollectorsFixture.StoredValues(Environment.MachineName, "message", "Application"));

                m_fixture.Host.ProcessData("VistaProtocols", Order("unreachable-host", "Application", "job-remote"), false, "test", false);
                Message notice = CollectorsFixture.WaitForNotice("Cannot collect the events of log Application on machine unreachable-host");
                Assert.Equal(MessageType.Error, notice.Type);
                Assert.Equal("job-remote", notice.JobId);
                // The unreachable machine's error keeps the order's job id and carries the
                // system's network error text.
                Assert.Contains("The network path was not found", notice.MessageText);
            }
            finally
            {
                manager.DeleteGroup(group.Id);
            }
        }

        [Fact]
        public void ReadSettingsAndScanReadsTheAuditRowsNewerThanTheSavedPositionAndStopScanStopsTheThreads()
        {
            // A unique server name keeps this run's database folder, saved position file and
            // stored events apart from others.
            string server = "oracle-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The database file sits in a folder named after the server and is named after the SID
            // given below; the tables copy an audit table and the DBA_AUDIT_TRAIL view over it.
            string database = Path.Combine(Config.DataFolder, "OracleServers", server, "ORCL.db");
            Directory.CreateDirectory(Path.GetDirectoryName(database));
            Directory.CreateDirectory(Path.Combine(Config.DataFolder_Operational, "OracleData"));
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + database))
            {
                connection.Open();
                // Two rows of session 7, entries 1 and 2; the later one gives the position saved
                // after the scan.
                new SqliteCommand("CREATE TABLE \"AUD$\" (SESSIONID NUMBER, ENTRYID NUMBER, \"TIMESTAMP#\" DATE, USERID VARCHAR2(30), ACTION_NAME VARCHAR2(30));"
                    + "CREATE VIEW DBA_AUDIT_TRAIL AS SELECT SESSIONID, ENTRYID, \"TIMESTAMP#\" AS TIMESTAMP, USERID AS USERNAME, ACTION_NAME FROM \"AUD$\";"
                    + "INSERT INTO \"AUD$\" VALUES (7, 1, '2026-12-07 00:05:00', 'SCOTT', 'LOGON');"
                    + "INSERT INTO \"AUD$\" VALUES (7, 2, '2026-12-07 10:16:00', 'SCOTT', 'SELECT');", connection).ExecuteNonQuery();
            }
            SQLServerAuditSettings settings = SQLServerAuditSettingsMgr.LoadSettings();
            // ScanIntervalInMinutes 0 makes every pass scan again, which the later waits rely on.
            SQLGroupInfo group = new SQLGroupInfo { Name = "Oracle of " + server, SqlServerType = (int)SqlServerType.Oracle, ScanIntervalInMinutes = 0 };
            group.Servers.Add(new SQLServerInfo { Name = server, OracleSIDorServiceName = "ORCL", UserName = "audit", Password = "secret", InheritCredentials = false });
            settings.Groups.Add(group);
            SQLServerAuditSettingsMgr.SaveSettings(settings);
            try
            {
                m_fixture.Host.ProcessData("ReadSettingsAndScan", null, false, "test", false);
                // Waits for the notice that counts both rows.
                CollectorsFixture.WaitForNotice("Scan finished on server " + server + ". Events processed: 2");
                Assert.Equal(new[] { "LOGON", "SELECT" }, CollectorsFixture.StoredValues(server, "action name"));
                Assert.Equal(new[] { "7", "7" }, CollectorsFixture.StoredValues(server, "session id"));
                Assert.Equal(new[] { "1", "2" }, CollectorsFixture.StoredValues(server, "entry id"));
                OracleCollector.OracleServerSetting position = (OracleCollector.OracleServerSetting)new XmlSerializer(typeof(OracleCollector.OracleServerSetting))
                    .Deserialize(new StringReader(File.ReadAllText(Path.Combine(Config.DataFolder_Operational, "OracleData", server + ".xml"))));
                // The saved position is the last row's timestamp and entry id, 2.
                Assert.Equal(new DateTime(2026, 12, 7, 10, 16, 0), position.lastTimeStamp);
                Assert.Equal(2, position.lastOperationID);

                // The scan interval of 0 minutes scans again at the next pass, finding nothing new.
                CollectorsFixture.WaitForNotice("Scan finished on server " + server + ". Events processed: 0");
                // A scan with nothing new stores nothing.
                Assert.Equal(2, CollectorsFixture.StoredValues(server, "action name").Count);

                // A row audited later in the same second as the saved one is read by the next scan.
                using (SqliteConnection connection = new SqliteConnection("Data Source=" + database))
                {
                    connection.Open();
                    new SqliteCommand("INSERT INTO \"AUD$\" VALUES (8, 1, '2026-12-07 10:16:00', 'SCOTT', 'UPDATE');", connection).ExecuteNonQuery();
                }
                // Exactly one event: the two rows read before are not stored again.
                CollectorsFixture.WaitForNotice("Scan finished on server " + server + ". Events processed: 1");
                Assert.Equal(new[] { "LOGON", "SELECT", "UPDATE" }, CollectorsFixture.StoredValues(server, "action name"));

                // After StopScan no pass starts another scan.
                m_fixture.Host.ProcessData("StopScan", null, false, "test", false);
                // The first 3 seconds let a scan already under way post its notice before the
                // count; the next 5 seconds must add none.
                Thread.Sleep(3000);
                int scans = CollectorsFixture.Notices("Scan finished on server " + server).Count;
                Thread.Sleep(5000);
                Assert.Equal(scans, CollectorsFixture.Notices("Scan finished on server " + server).Count);
            }
            finally
            {
                // Removing the group and saving restores the settings for the other tests; the
                // database folder is removed too.
                settings.Groups.Remove(group);
                SQLServerAuditSettingsMgr.SaveSettings(settings);
                Directory.Delete(Path.GetDirectoryName(database), true);
            }
        }
    }
}
