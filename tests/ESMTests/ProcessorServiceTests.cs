/*
 * Drives the processor service, in process and as its own process. The fixture builds one SelmProc
 * with its service provider and the monitor's IPC server on a free port, loads a recording plug-in
 * through a generated dependencies file, and tears all of it down at the end. Each test feeds the
 * service files, notices, settings or licence data, then checks what the recording plug-in
 * received, the statistics files, the log file or the settings. RecordingPlugin.Calls is shared,
 * so it is cleared before every test. The last class starts esmproc.exe under mono-service and
 * follows its debug log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using digester;
using GarreNo;
using monitorop;
using monitorop.MonitorData;
using NSESMSettings.NSAdvancedSettings.NSMonitor;
using NSESMSettings.NSAdvancedSettings.NSUsersAndGroups;
using ODBCModuleWrapper;
using selmcrmi;
using selmcrmi.ComputersSettings;
using selmcrmi.DbStructure;
using selmcrmi.UsersSettings;
using SelmInterface;
using SelmProcessor;
using Synchronizer;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// The processor service as its constructor makes it (the service provider and the monitor's
    /// IPC server, here on a free port), with the provider's plug-ins loaded from a dependencies
    /// file that names the recording plug-in of these tests.
    /// </summary>
    public class ProcessorFixture : IDisposable
    {
        public readonly SelmProc Service;
        public readonly ServiceProvider Provider;
        /// <summary>
        /// The one free port that both the monitor setting and the monitor data provider are given,
        /// and that IPC clients connect to.
        /// </summary>
        public readonly int Port;
        private readonly string m_depFile;

        public ProcessorFixture()
        {
            Port = DLibServerFixture.FreePort();
            // The port is written to the settings and flushed before SelmProc is built, so the
            // constructor's IPC server uses it.
            O_Monitor.ServerPort = Port.ToString();
            ConfigMgr.FlushSettings();
            MonitorDataManager.MONITOR_DATA_PROVIDER_PORT = Port;
            // The administrator must be stored before the service is created, since its alerts go
            // to that user.
            StoreAdministrator();
            Service = new SelmProc();
            // The provider that the SelmProc constructor just made.
            Provider = ServiceProvider.LastSp;
            m_depFile = RecordingPlugin.DependenciesFile();
            // RecordingPlugin.Enabled is true only around Initialize and is set false right after
            // it.
            RecordingPlugin.Enabled = true;
            Provider.Initialize(m_depFile);
            RecordingPlugin.Enabled = false;
        }

        /// <summary>
        /// The user the service's own alerts go to, stored (other tests store users, which hide
        /// the default one).
        /// </summary>
        public static void StoreAdministrator()
        {
            UsersManager users = new UsersManager();
            // The user is added only when absent, so repeated calls store no duplicate. Its e-mail
            // address is empty.
            if (users.GetUserByName(O_UsersAndGroups.EventsManagerAdministrator) == null)
                users.UpdateUser(new User() { Id = Guid.NewGuid(), Name = O_UsersAndGroups.EventsManagerAdministrator, EmailAddress = "" });
            ConfigMgr.FlushSettings();
        }

        public static void Until(Func<bool> condition)
        {
            // 300 polls of 100 ms give about 30 s. The final Assert evaluates the condition again,
            // so a timeout fails the test.
            for (int i = 0; i < 300 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        public static string LogFrom(long offset)
        {
            // FileShare.ReadWrite allows reading while the service keeps writing. Seeking to a
            // length taken earlier returns only the lines written since.
            using (FileStream log = new FileStream(LANDETROLog.LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                log.Seek(offset, SeekOrigin.Begin);
                return new StreamReader(log).ReadToEnd();
            }
        }

        /// <summary>
        /// Stops the monitor hub and waits for the end of its processing thread (whose writer
        /// writes the statistics once more as it ends), so that no thread of this hub, with its
        /// service provider, goes on taking the notices of a hub that another test starts later.
        /// </summary>
        public static void StopMonitor()
        {
            // The thread is read from the private static field before the server stops. The Join
            // then waits up to 30 s for it to end.
            Thread processing = (Thread)typeof(MonitorDataManager).GetField("m_dataProcessingThread", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            MonitorDataManager.StopRemotingServer();
            Assert.True(processing.Join(30000));
        }

        public void Dispose()
        {
            // Tears down in order: the provider, then the monitor hub, then the statistics
            // directory with its contents, then the generated dependencies file.
            Provider.UnInitialize(null);
            StopMonitor();
            Directory.Delete(Path.GetDirectoryName(XMLStatisticsWriter.LogStatsFile), true);
            File.Delete(m_depFile);
        }
    }

    public class ProcessorServiceTests : IClassFixture<ProcessorFixture>
    {
        private readonly ProcessorFixture m_fixture;

        public ProcessorServiceTests(ProcessorFixture fixture)
        {
            m_fixture = fixture;
            // Plug-in threads append to this static list, so it is locked. Clearing it for each
            // test leaves Inputs with only what this test caused.
            lock (RecordingPlugin.Calls)
                RecordingPlugin.Calls.Clear();
        }

        [Fact]
        public void ConsoleScanRequestsBecomeOrdersForTheEnabledComputersAndTheFileIsDeleted()
        {
            LogTableInfo log = new LogTableInfo() { LogName = "Application", Type = LogType.EventLog };
            DbStructureInfo.AddLogTableInfo(log);
            ComputersManager computers = new ComputersManager();
            // A scan interval of 0 schedules nothing, so only the reset file asks for scans.
            ComputerGroupInfo group = new ComputerGroupInfo() { Name = "Scanned", ScanInterval = 0 };
            group.WindowsEventsLogs.Add(log.Id);
            group.W3CFolders.Add("C:\\inetpub\\logs");
            computers.AddGroup(group);
            ComputerInfo reset = new ComputerInfo() { Name = "pc1", GroupId = group.Id };
            ComputerInfo disabled = new ComputerInfo() { Name = "pc2", GroupId = group.Id, Enabled = false };
            // pc3 does not inherit the group's text log folders, and it sets none of its own.
            ComputerInfo scan = new ComputerInfo() { Name = "pc3", GroupId = group.Id, W3CInheritSettings = false };
            foreach (ComputerInfo computer in new[] { reset, disabled, scan })
                computers.AddComputer(computer);
            // One line per computer as Id;flag. pc1 is flagged 1, the reset, and the others 0; pc2
            // is listed but disabled.
            File.WriteAllLines(ScanOrderManager.ResetFile, new[] { reset.Id + ";1", disabled.Id + ";0", scan.Id + ";0" });
            try
            {
                ScanOrderManager manager = new ScanOrderManager(m_fixture.Service, m_fixture.Provider);
                // With the timer off, only the explicit TimerElapsed calls run passes.
                manager.maintenenceTimer.Enabled = false;
                manager.TimerElapsed(m_fixture.Service);

                Assert.False(File.Exists(ScanOrderManager.ResetFile));
                // A single input reached the VistaProtocols plug-in: an ArrayList of scan orders.
                // Disabled pc2 got no order.
                List<ScanOrder> orders = ((ArrayList)RecordingPlugin.Inputs("VistaProtocols").Single()).Cast<ScanOrder>().ToList();
                Assert.Equal(new[] { "pc1", "pc3" }, orders.Select(o => o.MachineName).OrderBy(n => n));
                // The reset order reads the logs from their start, the other resumes.
                Assert.False(orders.Single(o => o.MachineName == "pc1").ResumeFromTheLastCollectedEvent);
                Assert.True(orders.Single(o => o.MachineName == "pc3").ResumeFromTheLastCollectedEvent);
                // Both orders carry the group's one event log, so the first order stands for
                // either.
                Assert.Equal(new[] { "Application" }, orders[0].ScanLogs.Cast<string>());
                // Only pc1 has (its group's) text log folders.
                ProcessorFixture.Until(() => RecordingPlugin.Inputs("W3celffScanStart").Count == 1);
                // The W3C start arrives on another thread, so the test waits for it before reading
                // it.
                Assert.Equal("pc1", ((W3celffDP.W3celffScanStart)RecordingPlugin.Inputs("W3celffScanStart")[0]).ComputerName);

                // Nothing asked, nothing scheduled: the next pass orders nothing.
                manager.TimerElapsed(m_fixture.Service);
                // Still a single input: the deleted reset file produced no second batch.
                Assert.Single(RecordingPlugin.Inputs("VistaProtocols"));
                // Closes the timer that was disabled above, releasing it.
                manager.maintenenceTimer.Close();
            }
            finally
            {
                // Removes this test's computers, group and log entry so later tests see the
                // settings as before.
                foreach (ComputerInfo computer in new[] { reset, disabled, scan })
                    computers.DeleteComputer(computer.Id);
                computers.DeleteGroup(group.Id);
                DbStructureInfo.DeleteLogTableInfo(log);
            }
        }

        [Fact]
        public void NoticesReachTheStatisticsFilesAndAnIpcClientResetsAMachine()
        {
            // Other tests' scans may have left statistics of their machines.
            long before = Nagware.StaticFunctions.GetLicenseData().TotalEvents;
            // The unique text lets the test find this notice among messages of other tests.
            Message notice = new Message() { JobId = "N/A", LogName = "Security", Machine = "pc1", MessageText = "notice " + Guid.NewGuid(),
                Source = MessageSource.FROMPROCESSOR, TimeStamp = DateTime.Now, Type = MessageType.ERROR };
            MonitorDataManager.AddNotificationObject(notice);
            // Two statistics for the same machine and log: scanned 10 + 5 = 15, critical 2 + 0 =
            // 2.
            MonitorDataManager.AddNotificationObject(new MachineStats() { Machine = "pc1", LogName = "Security", ScannedMessages = 10, CriticalSecMessages = 2, TimeStamp = DateTime.Now });
            MonitorDataManager.AddNotificationObject(new MachineStats() { Machine = "pc1", LogName = "Security", ScannedMessages = 5, TimeStamp = DateTime.Now });

            XMLStatisticsWriter statistics = new XMLStatisticsWriter(false);
            ProcessorFixture.Until(() => statistics.DeseralizeLogStats().Any(s => s.Machine == "pc1" && s.ScannedMessages == 15));
            Message stored = statistics.GetMessagesByDate(DateTime.Today).Single(m => m.MessageText == notice.MessageText);
            // The stored message carries the other names of the type and the source: ERROR becomes
            // Error and FROMPROCESSOR becomes ProcessorService.
            Assert.Equal(MessageType.Error, stored.Type);
            Assert.Equal(MessageSource.ProcessorService, stored.Source);
            Assert.Contains(statistics.DeseralizeMessages(), m => m.MessageText == notice.MessageText);
            Assert.Equal(2, statistics.GetMachineStatsByDate(DateTime.Today).Single(s => s.Machine == "pc1").CriticalSecMessages);
            // The licence reminder of the console counts the same statistics.
            Assert.Equal(before + 15, Nagware.StaticFunctions.GetLicenseData().TotalEvents);

            // A client of the monitor's IPC server clears the machine's statistics.
            MonitorDataProvider provider = (MonitorDataProvider)Activator.GetObject(typeof(MonitorDataProvider),
                "ipc://localhost:" + m_fixture.Port + "/" + MonitorDataManager.MONITOR_DATA_PROVIDER_URI);
            provider.ResetMachineStats("pc1");
            // The reset is applied asynchronously, so the test waits until pc1's statistics are
            // gone.
            ProcessorFixture.Until(() => !statistics.DeseralizeLogStats().Any(s => s.Machine == "pc1"));
        }

        [Fact]
        public void ErrorsOfTheDatabaseModuleAreMailedToTheAdministratorsGroup()
        {
            // A hundred errors whose source is the database module.
            for (int i = 0; i < 100; i++)
                MonitorDataManager.AddNotificationObject(new Message() { JobId = "N/A", LogName = "N/A", Machine = "N/A", MessageText = "database error " + i,
                    Source = MessageSource.DatabaseModule, TimeStamp = DateTime.Now, Type = MessageType.Error });
            // A hundred errors are mailed at once.
            ProcessorFixture.Until(() => string.Concat(RecordingPlugin.Inputs("SendEmailAlert").Cast<AlerterDataProtocols.SendEmailAlert>().Select(m => m.MessageBody)).Contains("database error 99"));
            // The last mail of those recorded goes to the administrators group alone, as HTML.
            AlerterDataProtocols.SendEmailAlert mail = (AlerterDataProtocols.SendEmailAlert)RecordingPlugin.Inputs("SendEmailAlert").Last();
            Assert.Equal(new UsersManager().GetGroupByName("EventsManagerAdministrators").Id, mail.GroupsIds.Single());
            Assert.True(mail.SendHtmlEmail);
        }

        [Fact]
        public void SyncRequestSynchronizesTheDomainGroupsAndWithoutABrowserFindsNoMachines()
        {
            ComputersManager computers = new ComputersManager();
            // A domain group with no computers yet, for the engine to synchronize.
            ComputerGroupInfo group = new ComputerGroupInfo() { Name = "Domain computers", DomainName = "CORP", DomainSyncFlags = 3 };
            computers.AddGroup(group);
            string syncFile = Path.Combine(Config.DataFolder, "sync.dat");
            // The log's current length marks where this test's lines begin.
            long start = new FileInfo(LANDETROLog.LogFile).Length;
            SyncEngine engine = new SyncEngine(m_fixture.Provider);
            engine.StartSyncEngine();
            try
            {
                // The first pass synchronizes at once; a request starts the next.
                ProcessorFixture.Until(() => ProcessorFixture.LogFrom(start).Contains("Ended synchronization"));
                start = new FileInfo(LANDETROLog.LogFile).Length;
                // An empty sync.dat requests a pass; the engine deletes the file when it takes the
                // request.
                File.WriteAllText(syncFile, "");
                ProcessorFixture.Until(() => !File.Exists(syncFile) && ProcessorFixture.LogFrom(start).Contains("Ended synchronization"));
                string log = ProcessorFixture.LogFrom(start);
                Assert.Contains("Could not find any computer for domain CORP", log);
                // No computers were found, so the group has no sync file and no members.
                Assert.False(File.Exists(group.SyncFileName));
                Assert.Empty(computers.GetComputers(group.Id));

                // Stopped between its passes, the engine takes no more requests.
                engine.StopSyncEngine();
                File.WriteAllText(syncFile, "");
                // 5 s gives a running engine time to take the request; the file still being there
                // shows it took none.
                Thread.Sleep(5000);
                Assert.True(File.Exists(syncFile));
            }
            finally
            {
                engine.StopSyncEngine();
                computers.DeleteGroup(group.Id);
                File.Delete(syncFile);
            }
        }

        [Fact]
        public void EventsCountIsTheCountAQueryReturnsThroughUnixOdbc()
        {
            // A SQLite database from the ODBC wrapper tests, deleted in finally.
            string db = ODBCModuleWrapperTests.CreateDatabase();
            try
            {
                using (DBAccessWr connection = new DBAccessWr())
                {
                    Assert.True(connection.Connect("Driver=SQLite3;Database=" + db));
                    // GetEventsCount returns the count the query gives. It returns -1 when the
                    // query fails or the connection is null.
                    Assert.Equal(2, m_fixture.Service.GetEventsCount(connection, "SELECT COUNT(*) FROM TAGS_PER_EVENT WHERE EVENT_ID = 4624"));
                    Assert.Equal(-1, m_fixture.Service.GetEventsCount(connection, "SELECT COUNT(*) FROM NO_SUCH_TABLE"));
                    Assert.Equal(-1, m_fixture.Service.GetEventsCount(null, "SELECT 1"));
                }
            }
            finally
            {
                File.Delete(db);
            }
        }

        [Fact]
        public void DigestMailsYesterdaysStatisticsOnceADay()
        {
            DateTime yesterday = DateTime.Today.AddDays(-1);
            // A statistics file dated yesterday, named like the daily statistics files, with one
            // machine's counts.
            string file = Path.Combine(Path.GetDirectoryName(XMLStatisticsWriter.LogStatsFile), "LogStats-" + yesterday.ToString("yyyy-MM-dd") + ".xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (StreamWriter writer = new StreamWriter(file))
                new XmlSerializer(typeof(List<MachineStats>)).Serialize(writer, new List<MachineStats>() {
                    new MachineStats() { Machine = "pc1", LogName = "Security", ScannedMessages = 10, CriticalSecMessages = 2, NoiseMessages = 3 } });
            // The earliest possible last digest date makes a digest due now.
            ConfigMgr.GetObject("Service State.Digest").Set("LastDigestDate", DateTime.MinValue);
            try
            {
                DigestEngine digest = new DigestEngine(m_fixture.Provider);
                digest.CheckDigest();
                // The second call sends nothing more; Single shows one alert across both calls.
                digest.CheckDigest();
                string alert = (string)RecordingPlugin.Inputs("TextSendAlert").Single();
                Assert.Contains("pc1, Security: 10 events, 2 critical, 3 noise", alert);
                Assert.Contains("<alert type=\"email\">", alert);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ASuspectKeyMailsTheAdministratorTheDaysLeftToEnterAValidKey()
        {
            Licensing licensing = new Licensing();
            // The last valid date is 10 days back, and the alert below gives 20 days left.
            licensing.LastValidDate = DateTime.UtcNow.AddDays(-10);
            licensing.SaveUpdates();
            try
            {
                // Raises the suspect-key alert for the stored key; it goes to the administrator's
                // user Id as text.
                m_fixture.Service.AlertOnLicense(SelmProc.ALERT_SUSPECT_KEY, new General.LicenseValidator(licensing.LicenseKey));
                string alert = (string)RecordingPlugin.Inputs("TextSendAlert").Single();
                Assert.Contains("<users>" + new UsersManager().GetUserByName(O_UsersAndGroups.EventsManagerAdministrator).Id + "</users>", alert);
                Assert.Contains("within 20 days", alert);
            }
            finally
            {
                // Deletes the licence file saved above.
                File.Delete(Licensing.FileName);
            }
        }
    }

    /// <summary>
    /// esmproc.exe under mono-service, with the stand-in licence validator that accepts no key.
    /// </summary>
    public class ProcessorServiceStartTests
    {
        [Fact]
        public void ServiceRefusesTheLicenceSendsTheAlertShowsItsMessageAndStops()
        {
            // The service runs from the directory of the assembly that holds SelmProc, and writes
            // its debug log under DebugLogs there.
            string home = Path.GetDirectoryName(typeof(SelmProc).Assembly.Location);
            int port = DLibServerFixture.FreePort();
            O_Monitor.ServerPort = port.ToString();
            ProcessorFixture.StoreAdministrator();
            string logFile = Path.Combine(home, "DebugLogs", "logesmproc.csv");
            // The log may exist from earlier runs, so only text after its current length is read.
            long start = File.Exists(logFile) ? new FileInfo(logFile).Length : 0;
            // A unique lock file, in which mono-service writes the process Id used below for kill.
            string lockFile = Path.Combine(Path.GetTempPath(), "esmproc-" + Guid.NewGuid() + ".lock");
            ProcessStartInfo psi = new ProcessStartInfo("mono-service", "--debug -l:" + lockFile + " esmproc.exe");
            psi.WorkingDirectory = home;
            psi.UseShellExecute = false;
            // Tells the runtime to map file names case-insensitively and with either path
            // separator.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process service = Process.Start(psi);
            try
            {
                // The licence message waits for its OK.
                Process ok = Process.Start("xdotool", "search --sync --onlyvisible --name \"^EventsManager Processor Service$\" windowfocus --sync key Return");
                // The window tool must find the window and press Return within 60 s, with exit
                // code 0.
                Assert.True(ok.WaitForExit(60000));
                Assert.Equal(0, ok.ExitCode);
                string log = "";
                // Assigning inside the lambda keeps the last text read, which the order checks
                // below use.
                ProcessorFixture.Until(() => (log = ReadFrom(logFile, start)).Contains("Close done"));
                int alert = log.IndexOf("Protocol TextSendAlert from Main");
                int refusal = log.IndexOf("is invalid or has expired. Service will stop");
                int stop = log.IndexOf("CLOSE DETECTED");
                // Checks the order in the log: the alert is sent, then the refusal is written,
                // then the close is detected.
                Assert.True(alert >= 0 && refusal > alert && stop > refusal, log);
                // The stop ended the Oracle collector's thread; the README's kill runs the stop
                // again, which closes too, and ends the process.
                ProcessorFixture.Until(() => ReadFrom(logFile, start).Contains("Main thread stopped"));
                // Sends kill to the process Id read from the lock file, then waits for kill itself
                // to exit.
                Process.Start("kill", File.ReadAllText(lockFile).Trim()).WaitForExit();
                Assert.True(service.WaitForExit(30000));
                // The number of split parts minus one counts occurrences. For example, "a Close
                // done b Close done c" splits into 3 parts, so two closes.
                Assert.Equal(2, ReadFrom(logFile, start).Split(new[] { "Close done" }, StringSplitOptions.None).Length - 1);
            }
            finally
            {
                // Kills the service if a failed assertion left it running, then waits so the lock
                // file can be deleted.
                if (!service.HasExited)
                    service.Kill();
                service.WaitForExit();
                File.Delete(lockFile);
                // The monitor's IPC socket, which the killed service leaves.
                File.Delete(Path.Combine(Path.GetTempPath(), "localhost:" + port));
            }
        }

        /// <summary>
        /// Returns "" while the file does not exist yet, since the service may not have created its
        /// log.
        /// </summary>
        private static string ReadFrom(string file, long offset)
        {
            if (!File.Exists(file))
                return "";
            using (FileStream log = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Only the text written after the offset is returned, read while the service may
                // still be writing.
                log.Seek(offset, SeekOrigin.Begin);
                return new StreamReader(log).ReadToEnd();
            }
        }
    }
}
