/*
 * Drives the active monitoring engine end to end: checks are built in code and then either saved
 * as the checks file or run directly. Their results are read back from four places: the messages
 * the engine raises, the dashboard repository, the connection count of a local TCP or UDP server,
 * and the events table of the event database. Scheduled tests first write their own settings
 * through Computers and SaveChecks, because the scheduler takes its target computers and checks
 * from them. Background work is awaited by polling with fixed bounds of roughly 20 to 30 seconds.
 * The class fixture stops the engine's threads and removes the settings after the last test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using DLibCommon.Row;
using DLibConnector;
using landetro.NSM;
using landetro.NSM.CheckScheduler_DashboardCollector;
using landetro.NSM.CustomProperties;
using landetro.NSM.Properties;
using landetro.NSM.SNMPLib;
using selmcrmi;
using selmcrmi.ComputersSettings;
using SqliteCacheRepositories.Data;
using SqliteCacheRepositories.Model;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// Stops the engine's background threads (dashboard flush, scheduler, the action events'
    /// classification) when the tests end, and leaves no computers in the settings.
    /// </summary>
    public class MonitoringFixture : IDisposable
    {
        public void Dispose()
        {
            // The scheduler is stopped before the dashboard collector, so no scheduled check is
            // started while the collector that counts its results is being stopped.
            ActiveMonitorSheduler.Instance.Stop();
            DashboardCollectorNew.Instance.Stop();
            Logic.LogicProcessor.StopProcessing();
            // Deleting the settings folder recursively and then refreshing ConfigMgr drops the
            // groups and computers the tests added; without the refresh, ConfigMgr would keep
            // serving what it had loaded.
            if (Directory.Exists(ConfigMgr.SettingsFolder))
                Directory.Delete(ConfigMgr.SettingsFolder, true);
            ConfigMgr.RefreshSettings();
        }
    }

    /// <summary>
    /// Active monitoring (034, 036): the checks file, network and Windows checks, test runs, the
    /// scheduler, the dashboard database and the action events (in the event database). Servers
    /// the checks ask are started here on free ports.
    /// </summary>
    [Collection("DLib server")]
    public class MonitoringTests : IClassFixture<MonitoringFixture>
    {
        /// <summary>
        /// The one checks file under DATA_PATH that both the tests and the engine read; the first
        /// test rewrites it and puts the shipped text back afterwards.
        /// </summary>
        static readonly string ChecksFile = Path.Combine(PropertiesRoot.DATA_PATH, "GFINSM_Checks_Properties.xml");

        /// <summary>
        /// The messages the engine raises (test runs' results), collected while an action runs,
        /// until one matches.
        /// </summary>
        internal static string WaitForMessage(Action action, Func<string, bool> match)
        {
            // Filled from the engine's threads and scanned from the test thread, so every access
            // below takes the lock on the list.
            List<string> messages = new List<string>();
            EventHandler<MessagesEventArgs> handler = (s, e) => { lock (messages) messages.Add(e.Message); };
            // The handler is subscribed before the action runs, so a message raised synchronously
            // inside the action is not missed.
            ApplicationServices.Instance.NewMessage += handler;
            try
            {
                action();
                // Polls 300 times at 100 ms, about 30 seconds, returning the first collected
                // message that matches, even if other messages came earlier.
                for (int i = 0; i < 300; i++)
                {
                    lock (messages)
                    {
                        string found = messages.FirstOrDefault(match);
                        if (found != null)
                            return found;
                    }
                    Thread.Sleep(100);
                }
                // The lock keeps the handler from adding to the list while string.Join enumerates
                // it; the exception lists every message seen, which shows why nothing matched.
                lock (messages)
                    throw new Exception("No such message among: " + string.Join(" | ", messages));
            }
            finally
            {
                // Runs on both return and throw, so a handler from one test never collects another
                // test's messages.
                ApplicationServices.Instance.NewMessage -= handler;
            }
        }

        /// <summary>
        /// Fresh settings with one group holding computers of the names given; returns the group.
        /// </summary>
        static ComputerGroupInfo Computers(params string[] names)
        {
            // Removing the folder first means the new group and its computers are the only ones in
            // the settings, so the scheduler targets exactly these names.
            if (Directory.Exists(ConfigMgr.SettingsFolder))
                Directory.Delete(ConfigMgr.SettingsFolder, true);
            ConfigMgr.RefreshSettings();
            ComputersManager manager = new ComputersManager();
            ComputerGroupInfo group = new ComputerGroupInfo { Name = "Monitored" };
            manager.AddGroup(group);
            foreach (string name in names)
                manager.AddComputer(new ComputerInfo { Name = name, GroupId = group.Id });
            return group;
        }

        /// <summary>
        /// Saves the checks as the checks file and has the service's copy read it again.
        /// </summary>
        static void SaveChecks(params AllProperties[] checks)
        {
            PropertiesRoot root = new PropertiesRoot();
            foreach (AllProperties check in checks)
                root.AddChildren(check);
            root.Save();
            // Clears the private static _lastRead through reflection, which is how the saved file
            // gets picked up. The field name must match PropertiesRoot's own; otherwise GetField
            // returns null and SetValue throws a NullReferenceException.
            typeof(PropertiesRoot).GetField("_lastRead", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        static PropertiesRoot ReadChecksFile()
        {
            // Calls the non-public, parameterless static Read through reflection; an exception
            // thrown inside Read reaches the caller wrapped in a TargetInvocationException.
            return (PropertiesRoot)typeof(PropertiesRoot).GetMethod("Read", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        static TCPIP_AllProperties TcpCheck(int port, string name)
        {
            TCPIP_AllProperties check = new TCPIP_AllProperties();
            check.GeneralPropeties.Name = name;
            check.CustomProperties.Port = port;
            // A 2000 ms timeout bounds how long a check against a port nobody answers can take.
            check.CustomProperties.TimeoutMs = 2000;
            return check;
        }

        /// <summary>
        /// A port on this machine that counts the connections it accepts (and answers with the
        /// text given, then closes).
        /// </summary>
        sealed class CountingServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free loopback port; Port reads it back once Start has
            /// run.
            /// </summary>
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// Incremented with Interlocked on the accept thread and read from the test thread.
            /// </summary>
            public int Connections;

            public CountingServer(string answer = "")
            {
                listener.Start();
                // A background thread, so a server left accepting never keeps the test process
                // alive; once Dispose stops the listener, AcceptTcpClient throws and the empty
                // catch ends the loop.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            using (TcpClient client = listener.AcceptTcpClient())
                            {
                                // Counted as soon as the connection is accepted, before any
                                // request is read, so a check that only connects still counts.
                                Interlocked.Increment(ref Connections);
                                StreamReader request = new StreamReader(client.GetStream());
                                string line;
                                // With an answer, the request is read up to its first empty line,
                                // the end of HTTP headers, before answering; with the default
                                // empty answer, nothing is read and the connection closes at once.
                                while (answer != "" && !string.IsNullOrEmpty(line = request.ReadLine()))
                                {
                                }
                                byte[] data = Encoding.ASCII.GetBytes(answer);
                                client.GetStream().Write(data, 0, data.Length);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }) { IsBackground = true }.Start();
            }

            public int Port
            {
                get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
            }

            /// <summary>
            /// The connections counted once at least those expected are: a check's connection is
            /// made as soon as the system accepts it, before this server's thread counts it.
            /// </summary>
            public int WaitForConnections(int expected)
            {
                // Waits up to about 30 seconds; it returns the current count even when fewer
                // connections came, leaving the judgment to the caller's assert.
                for (int i = 0; i < 300 && Connections < expected; i++)
                    Thread.Sleep(100);
                return Connections;
            }

            public void Dispose()
            {
                listener.Stop();
            }
        }

        static MonitoringDashboardItem[] DashboardRows(AllProperties check)
        {
            // Matches on the check's Id as text; there is one row per computer the check ran on,
            // as the scheduler test's two rows show.
            return MonitoringRepository.GetData().Where(i => i.CheckId == check.Id.ToString()).ToArray();
        }

        /// <summary>
        /// The dashboard flushes every 5 s.
        /// </summary>
        static void WaitForDashboard(Func<bool> done)
        {
            // Up to 100 polls at 200 ms, about 20 seconds or four flushes; it returns silently on
            // timeout, so the asserts that follow report the failure.
            for (int i = 0; i < 100 && !done(); i++)
                Thread.Sleep(200);
        }

        /// <summary>
        /// The scheduler as the engine starts it, again after an earlier test's Stop.
        /// </summary>
        static void StartScheduler()
        {
            ActiveMonitorSheduler.Instance.Start();
        }

        public MonitoringTests()
        {
            // xUnit creates a new instance for each test, so the dashboard data folder exists
            // before every test, even after the fixture or a test has removed things.
            Directory.CreateDirectory(Config.DataFolder_OperationalDashboard);
        }

        [Fact]
        public void ChecksFileKeepsFoldersChecksTargetsAndSchedules_FirstStartTakesTheDefaults()
        {
            // The shipped text is kept so that the finally block can restore it, whatever the test
            // does to the file in between.
            string shipped = File.ReadAllText(ChecksFile);
            try
            {
                // With no file present, Read creates it, and the asserts below check that it holds
                // the default folders and checks.
                File.Delete(ChecksFile);
                PropertiesRoot first = ReadChecksFile();
                Assert.True(File.Exists(ChecksFile));
                Assert.IsType<FolderAllProperties>(first.Find(PropertiesRoot.EXCHANGE_2010_FOLDER_ID));
                Assert.IsType<ExchangeServer_AllProperties>(first.Find(PropertiesRoot.EXCHANGE_2013_FOLDER_ID).Children.Single());
                Assert.False(first.Find(new Guid("90f9522c-2053-4c47-afcc-5408932e9ed1")).GeneralPropeties.Enable);

                FolderAllProperties folder = new FolderAllProperties();
                folder.GeneralPropeties.Name = "Web";
                folder.TargetComputers.InheritFromParent = false;
                Guid computer = Guid.NewGuid();
                folder.TargetComputers.SelectedList.Add(computer);
                TCPIP_AllProperties check = TcpCheck(8080, "Intranet");
                check.GeneralPropeties.FailAfter = 3;
                check.ScheduleScaning.InheritFromParent = false;
                check.ScheduleScaning.ScheduleEvery = ScheduleEvery.Hours;
                check.ScheduleScaning.SheduleInterval = 2;
                // The password must come back on reading, yet must not appear as plain text in the
                // saved file, as the assert below checks.
                check.CustomProperties.TestPassword = "secret";
                folder.AddChildren(check);
                first.AddChildren(folder);
                first.Save();

                PropertiesRoot again = ReadChecksFile();
                FolderAllProperties folderAgain = (FolderAllProperties)again.Find(folder.Id);
                Assert.Equal("Web", folderAgain.GeneralPropeties.Name);
                Assert.Equal(new[] { computer }, folderAgain.TargetComputers.SelectedList);
                TCPIP_AllProperties checkAgain = (TCPIP_AllProperties)folderAgain.Children.Single();
                Assert.Equal(check.Id, checkAgain.Id);
                Assert.Equal(8080, checkAgain.CustomProperties.Port);
                Assert.Equal(3, checkAgain.GeneralPropeties.FailAfter);
                Assert.False(checkAgain.ScheduleScaning.InheritFromParent);
                Assert.Equal(ScheduleEvery.Hours, checkAgain.ScheduleScaning.ScheduleEvery);
                Assert.Equal(2, checkAgain.ScheduleScaning.SheduleInterval);
                Assert.Equal("secret", checkAgain.CustomProperties.TestPassword);
                Assert.DoesNotContain("secret", File.ReadAllText(ChecksFile));
                // GetAllPropertiesParent must return the very folder instance of the tree just
                // read, not an equal copy.
                Assert.Same(folderAgain, PropertiesRoot.GetAllPropertiesParent(checkAgain));
            }
            finally
            {
                File.WriteAllText(ChecksFile, shipped);
            }
        }

        [Fact]
        public void TcpCheckPassesOnAListeningPort_FailsOnAClosedOneAfterItsTries()
        {
            ComputerGroupInfo group = Computers("127.0.0.1");
            Guid computer = new ComputersManager().GetComputers(group.Id).Single().Id;
            using (CountingServer server = new CountingServer())
            {
                TCPIP_AllProperties open = TcpCheck(server.Port, "Open port");
                open.GeneralPropeties.FailAfter = 3;
                // FreePort gives a port nothing listens on, so this check's connection is refused.
                TCPIP_AllProperties closed = TcpCheck(DLibServerFixture.FreePort(), "Closed port");
                closed.GeneralPropeties.FailAfter = 2;
                SaveChecks(open, closed);

                // Each Run is a single attempt, so the open port is connected to exactly once;
                // both results reach the dashboard only at a later flush.
                open.CreateCheck(computer).Run();
                closed.CreateCheck(computer).Run();

                WaitForDashboard(() => DashboardRows(open).Length > 0 && DashboardRows(closed).Length > 0);
                Assert.Equal(1, server.Connections);
                MonitoringDashboardItem passed = DashboardRows(open).Single();
                // Passing gives 1 success and 0 failures; the closed check gives the reverse after
                // its single run.
                Assert.Equal(new[] { 1, 0 }, new[] { passed.SucceedCount, passed.FailedCount });
                Assert.Equal("127.0.0.1", passed.Computer);
                Assert.Equal("TCP/IP", passed.CheckType);
                MonitoringDashboardItem failed = DashboardRows(closed).Single();
                Assert.Equal(new[] { 0, 1 }, new[] { failed.SucceedCount, failed.FailedCount });
            }
        }

        [Fact]
        public void HttpCheckFindsOrMissesAStringOnALocalPage()
        {
            // A complete HTTP/1.0 response; the server consumes the request headers before sending
            // it, then closes.
            using (CountingServer server = new CountingServer("HTTP/1.0 200 OK\r\nContent-Type: text/html\r\n\r\n<html>Welcome to the intranet</html>"))
            {
                CheckHTTP_AllProperties check = new CheckHTTP_AllProperties();
                check.CustomProperties.Host = "http://127.0.0.1:" + server.Port + "/";
                check.CustomProperties.CheckType = CheckHTTP_CheckTypes.CheckPage;
                check.CustomProperties.CheckStringOperator = CheckHTTP_CheckStringOnPage_Operators.Contains;
                check.CustomProperties.StringToCheck = "Welcome";
                check.CustomProperties.TestHostName = "127.0.0.1";
                // The page holds "Welcome", so the Contains operator passes; with "Goodbye" below,
                // the failure message names the string that was missing.
                WaitForMessage(check.CustomProperties.TestWithTestProperties, m => m.StartsWith("Check succeeded"));

                check.CustomProperties.StringToCheck = "Goodbye";
                WaitForMessage(check.CustomProperties.TestWithTestProperties, m => m == "Check failed: Goodbye: string not found");
            }
        }

        [Fact]
        public void PingOfThisMachinePasses()
        {
            Ping_AllProperties check = new Ping_AllProperties();
            // Two echoes sent and two required back; on loopback both normally return.
            check.CustomProperties.SendCount = 2;
            check.CustomProperties.Receive_Count = 2;
            check.CustomProperties.TestHostName = "127.0.0.1";
            WaitForMessage(check.CustomProperties.TestWithTestProperties, m => m.StartsWith("Check succeeded"));
        }

        [Fact]
        public void SnmpCheckWithNoAgentFailsWithTheSocketError()
        {
            SNMP_AllProperties check = new SNMP_AllProperties();
            // Nothing listens on this UDP port, so the request fails with a socket error instead
            // of waiting for an answer.
            check.CustomProperties.Port = DLibServerFixture.FreePort();
            check.CustomProperties.TimeoutMs = 2000;
            check.CustomProperties.TestHostName = "127.0.0.1";
            WaitForMessage(check.CustomProperties.TestWithTestProperties, m => m.StartsWith("Check failed: Socket error"));

            // An agent whose answer is the INTEGER -5.
            byte[] answer = { 0x30, 0x27, 0x02, 0x01, 0x00, 0x04, 0x06, 0x70, 0x75, 0x62, 0x6C, 0x69, 0x63, 0xA2, 0x1A, 0x02, 0x01, 0x01,
                0x02, 0x01, 0x00, 0x02, 0x01, 0x00, 0x30, 0x0F, 0x30, 0x0D, 0x06, 0x08, 0x2B, 0x06, 0x01, 0x02, 0x01, 0x01, 0x03, 0x00, 0x02, 0x01, 0xFB };
            // Bound to a free loopback port; the thread answers only the first datagram, to
            // whatever endpoint sent it.
            using (UdpClient agent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                new Thread(() =>
                {
                    try { IPEndPoint from = null; agent.Receive(ref from); agent.Send(answer, answer.Length, from); }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
                check.CustomProperties.Port = ((IPEndPoint)agent.Client.LocalEndPoint).Port;
                // Numeric comparison with LessThan against 0: the agent's value passes, and the
                // success message carries that value.
                check.CustomProperties.DataType = SNMP_DataTypes.Numeric;
                check.CustomProperties.Operator = SNMP_Operators.LessThan;
                check.CustomProperties.Value = "0";
                Assert.Equal("Check succeeded: -5", WaitForMessage(check.CustomProperties.TestWithTestProperties, m => m.StartsWith("Check ")));
            }
        }

        [Fact]
        public void SnmpSetRequestCarriesItsValue()
        {
            SNMPPacket packet = new SNMPPacket { PacketType = SnmpType.SetRequestPDU, Community = "private", ObjectID = "1.3.6.1.2.1.1.5.0", ValueType = SnmpType.OctetString, Value = "host1" };
            byte[] bytes = packet.GetBytes();
            // For a packet shorter than 128 bytes, the BER short-form length in the second byte
            // covers everything after the tag and length bytes, which is the total length minus 2.
            Assert.Equal(bytes.Length - 2, bytes[1]);
            // The first 0xA3 byte, the SetRequest PDU tag, is replaced with 0xA2, the GetResponse
            // tag, before the bytes are parsed back.
            bytes[Array.IndexOf(bytes, (byte)0xA3)] = 0xA2;
            Assert.Equal("host1", new SNMPPacket(ref bytes).Value);
        }

        [Fact]
        public void WindowsServiceCheckFailsWithTheErrorOfTheWindowsCall()
        {
            Services_AllProperties check = new Services_AllProperties();
            check.CustomProperties.ServiceName = "Spooler";
            check.CustomProperties.TestHostName = "127.0.0.1";
            // On this platform the Windows service call throws NotImplementedException, and the
            // check reports that exception's message as its failure.
            WaitForMessage(check.CustomProperties.TestWithTestProperties, m => m == "Check failed: The method or operation is not implemented.");
        }

        [Fact]
        public void TestRunGivesItsResultAndStoresNothing()
        {
            using (CountingServer server = new CountingServer())
            {
                TCPIP_AllProperties check = TcpCheck(server.Port, "Tested");
                check.GeneralPropeties.FailAfter = 3;
                check.CustomProperties.TestHostName = "127.0.0.1";
                WaitForMessage(check.CustomProperties.TestWithTestProperties, m => m == "Check succeeded: connected");
                // The single test run connects once.
                Assert.Equal(1, server.WaitForConnections(1));
                // Six seconds covers a 5 s dashboard flush, so a stored result would show up; the
                // counts that follow prove nothing was stored and nothing ran again.
                Thread.Sleep(6000);
                Assert.Empty(DashboardRows(check));
                Assert.Equal(1, server.Connections);
            }
        }

        [Fact]
        public void SchedulerRunsADueCheckOnEachTargetComputerAgainAfterItsInterval_DashboardKeepsAndDeletesTheCounts()
        {
            // Two names for the same loopback host, so the check runs once per computer and gives
            // two dashboard rows.
            ComputerGroupInfo group = Computers("127.0.0.1", "localhost");
            using (CountingServer server = new CountingServer())
            {
                FolderAllProperties folder = new FolderAllProperties();
                folder.TargetComputers.InheritFromParent = false;
                // The folder targets the group's Id; the scheduler resolves it to both of the
                // group's computers.
                folder.TargetComputers.SelectedList.Add(group.Id);
                TCPIP_AllProperties check = TcpCheck(server.Port, "Scheduled");
                check.ScheduleScaning.InheritFromParent = false;
                check.ScheduleScaning.ScheduleEvery = ScheduleEvery.Seconds;
                check.ScheduleScaning.SheduleInterval = 2;
                folder.AddChildren(check);
                SaveChecks(folder);

                StartScheduler();
                // At least two successes on each computer means at least four connections, which
                // the server's count then confirms.
                WaitForDashboard(() => DashboardRows(check).Length == 2 && DashboardRows(check).All(r => r.SucceedCount >= 2));
                ActiveMonitorSheduler.Instance.Stop();

                Assert.True(server.WaitForConnections(4) >= 4);
                MonitoringDashboardItem[] rows = DashboardRows(check);
                Assert.Equal(new[] { "127.0.0.1", "localhost" }, rows.Select(r => r.Computer).OrderBy(c => c));
                Assert.All(rows, r => Assert.True(r.SucceedCount >= 2 && r.FailedCount == 0));
                // Rows are dated by day at 12:00, whatever time the checks actually ran.
                Assert.All(rows, r => Assert.Equal(DateTime.Today.AddHours(12), r.Event_Date));

                // Worked example: a row dated today at 12:00 is not before midnight today, so it
                // stays; with tomorrow's date as the cutoff, the same row goes.
                MonitoringRepository.DeleteExpiredEvents(DateTime.Today);
                Assert.Equal(2, DashboardRows(check).Length);
                MonitoringRepository.DeleteExpiredEvents(DateTime.Today.AddDays(1));
                // GetData has to return nothing here, not only for this check, so no other rows
                // may remain in the store.
                Assert.Empty(MonitoringRepository.GetData());

                // Started again after its Stop, it runs the check again.
                int before = server.Connections;
                StartScheduler();
                // Two target computers means a restarted scheduler adds at least two connections.
                Assert.True(server.WaitForConnections(before + 2) >= before + 2);
                ActiveMonitorSheduler.Instance.Stop();
            }
        }

        [Fact]
        public void FailingCheckGeneratesOneEventOfItsComputerEveryRunEveryMinutes_RecoveryOneMore_DashboardCountsThem()
        {
            ComputerGroupInfo group = Computers("127.0.0.1");
            group.WindowsEventsLogs.Add(Guid.NewGuid());
            new ComputersManager().UpdateGroup(group);
            int port = DLibServerFixture.FreePort();
            // The listener is created on the free port but not started, so the closed check fails
            // until Start below makes it recover.
            TcpListener recovered = new TcpListener(IPAddress.Loopback, port);
            using (CountingServer server = new CountingServer())
            {
                FolderAllProperties folder = new FolderAllProperties();
                folder.TargetComputers.InheritFromParent = false;
                folder.TargetComputers.SelectedList.Add(group.Id);
                folder.ScheduleScaning.InheritFromParent = false;
                folder.ScheduleScaning.ScheduleEvery = ScheduleEvery.Seconds;
                // Every check in the folder inherits a one-second schedule and these action-event
                // settings, so failures arrive fast enough to build up counts.
                folder.ScheduleScaning.SheduleInterval = 1;
                folder.ActionEvents.InheritFromParent = false;
                folder.ActionEvents.GenerateTriggerType = GenerateTriggerTypes.Fails;
                folder.ActionEvents.FailedSeverity = Severity.Critical;
                folder.ActionEvents.RunEvery = ActionEventsRunEvery.Minutes;
                folder.ActionEvents.GenerateAuditEventAfterRecoverState = true;
                // Both check names end with the port number, so the events query below would catch
                // events from either check; only the failing check's events must appear.
                TCPIP_AllProperties open = TcpCheck(server.Port, "Open " + port);
                TCPIP_AllProperties closed = TcpCheck(port, "Closed " + port);
                foreach (TCPIP_AllProperties check in new[] { open, closed })
                {
                    check.ActionEvents.InheritFromParent = true;
                    folder.AddChildren(check);
                }
                SaveChecks(folder);

                StartScheduler();
                // Three failures fall within the same minute, yet with RunEvery set to minutes
                // they must yield a single event.
                WaitForDashboard(() => DashboardRows(closed).Any(r => r.FailedCount >= 3) && DashboardRows(open).Any(r => r.SucceedCount >= 3));
                recovered.Start();
                // Two generated events means one for the failures and one for the recovery, which
                // GenerateAuditEventAfterRecoverState asks for.
                WaitForDashboard(() => DashboardRows(closed).Any(r => r.SucceedCount >= 1 && r.GeneratedEvents == 2));
                ActiveMonitorSheduler.Instance.Stop();
                recovered.Stop();

                Assert.Equal(0, DashboardRows(open).Single().GeneratedEvents);
                Assert.Equal(2, DashboardRows(closed).Single().GeneratedEvents);
                Assert.True(DashboardRows(closed).Single().FailedCount >= 3);
                // Events are matched by a source ending with a space and the port, which picks out
                // this test's checks from every other row in the shared table.
                List<DataRow> events = DLibAPI.TableGetRows(DLibAPI.MainDBaseGetTable("events"), 0, 100000, null).Select(r => r.ToDataRow())
                    .Where(e => e.HasCol("source") && ((string)e.GetValue("source") ?? "").EndsWith(" " + port)).ToList();
                Assert.Equal(new[] { "Closed " + port + ":127.0.0.1:windows:Active Monitoring:0", "Closed " + port + ":127.0.0.1:windows:Active Monitoring:4" },
                    events.Select(e => string.Join(":", (string)e.GetValue("source"), (string)e.GetValue("monitored machine"), (string)e.GetValue("log format"), (string)e.GetValue("log name"), (int)e.GetValue("severity"))));
                // The first event carries the failure text and the second the recovery text,
                // matching the order asserted just above.
                Assert.Contains("Check failed: Connection refused", (string)events[0].GetValue("message"));
                Assert.Contains("Check succeeded: connected", (string)events[1].GetValue("message"));
            }
        }

        [Fact]
        public void NetFilteringCacheMadeByItsFirstReadListsItsCountsWithoutADate()
        {
            NetFilteringRepository repository = new NetFilteringRepository();
            // Removing the database file makes the first read below start from an empty cache.
            File.Delete(SqLiteBaseRepository.NetFilteringDbFile);
            Assert.Empty(repository.GetAvailableApplications(null, DateTime.Today));
            repository.UpdateOrInsertMultipleNetFilterings(new[] { new NetFiltering { EventDate = DateTime.Today, Computer = "pc1", Username = "user1",
                Port = 80, Protocol = 6, SourceAddress = "10.0.0.1", DestinationAddress = "10.0.0.2", Direction = 0, ApplicationName = "app1", Records = 3 } });
            // Null dates list the inserted record without any date filter, with its count of 3.
            Assert.Equal(new[] { "app1" }, repository.GetAvailableApplications(null, null));
            Assert.Equal(3, repository.GetNetFilteringsByApplication(null, null).Single().Records);
        }
    }
}
