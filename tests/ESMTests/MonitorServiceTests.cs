/*
 * Runs ESMMgr.exe as a real service under mono-service, in the tests' home folder, and judges its
 * scheduler from the log file it writes. Each test prepares configuration files, calls RunUntil to
 * start the service, polls the log until a line shows the wanted pass, and then stops the service
 * with SIGTERM, or SIGKILL after 30 s. The constructor clears the log and dates the last update
 * now. Dispose restores the update configuration and deletes the updater's state, history and
 * missing-updates files, so each test starts from the same state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NSESMSettings.NSAdvancedSettings.NSAdvancedRequests;
using selmcrmi;
using selmcrmi.Reporting;
using UpdaterLib;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// The monitor service ESMMgr.exe under mono-service, in the tests' folder (its home), with
    /// the event database server of the reports' tests. Each test starts it and stops it (SIGTERM)
    /// once its log shows what the test waits for.
    /// </summary>
    [Collection("DLib server")]
    public class MonitorServiceTests : IDisposable
    {
        static readonly Configuration cfg = new Configuration();
        static readonly Operations ops = new Operations();
        /// <summary>
        /// Deleted by the constructor, so the lines RunUntil reads belong only to the current
        /// test's run.
        /// </summary>
        static readonly string Log = Path.Combine(ReportTests.Home, "DebugLogs", "logESMMgr.csv");
        /// <summary>
        /// A new name for every test instance. mono-service writes the service's pid into it, and
        /// RunUntil reads that pid to stop the service and watches for the file to go away.
        /// </summary>
        readonly string lockFile = Path.Combine(Path.GetTempPath(), "ESMMgr-" + Guid.NewGuid().ToString("N") + ".lock");
        /// <summary>
        /// Read when the test starts and written back in Dispose, since some tests overwrite the
        /// update configuration.
        /// </summary>
        readonly string updateConfig = File.ReadAllText(cfg.UpdateConfigFilePath);

        public MonitorServiceTests(DLibServerFixture server)
        {
            File.Delete(Log);
            // Updated a moment ago: no update is due unless a test says so.
            ops.SaveUpdaterStateConfiguration(cfg.UpdaterStateFilePath, new UpdaterState { LastUpdate = DateTime.UtcNow });
        }

        public void Dispose()
        {
            File.WriteAllText(cfg.UpdateConfigFilePath, updateConfig);
            foreach (string file in new[] { cfg.UpdaterStateFilePath, cfg.UpdateHistoryFilePath, cfg.UpdatesMissingFilePath })
                File.Delete(file);
        }

        void Start()
        {
            // mono-service starts the service in the background and returns. WaitForExit only
            // waits for that launcher, not for the service.
            ProcessStartInfo psi = new ProcessStartInfo("mono-service", "-l:\"" + lockFile + "\" \"" + Path.Combine(ReportTests.Home, "ESMMgr.exe") + "\"");
            psi.UseShellExecute = false;
            // MONO_IOMAP=all makes Mono tolerate the Windows-style path case and separators the
            // service may use.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process.Start(psi).WaitForExit();
        }

        /// <summary>
        /// Waits (at most two minutes) until the service's log has the line, then stops the
        /// service; its log lines.
        /// </summary>
        List<string> RunUntil(Func<List<string>, bool> done)
        {
            Start();
            try
            {
                // 240 polls of 500 ms give the two-minute limit. When the limit is reached the
                // service is stopped the same way, and the assertions judge whatever it has
                // logged.
                for (int i = 0; i < 240 && !done(Lines()); i++)
                    Thread.Sleep(500);
            }
            finally
            {
                string pid = File.ReadAllText(lockFile).Trim();
                Process.Start("kill", "-TERM " + pid).WaitForExit();
                // A service that stops cleanly removes its lock file. The loop waits up to 60 ×
                // 500 ms, or 30 s, for that to happen before killing the process and deleting the
                // file itself.
                for (int i = 0; i < 60 && File.Exists(lockFile); i++)
                    Thread.Sleep(500);
                if (File.Exists(lockFile))
                {
                    Process.Start("kill", "-KILL " + pid).WaitForExit();
                    File.Delete(lockFile);
                }
            }
            return Lines();
        }

        static List<string> Lines()
        {
            if (!File.Exists(Log))
                return new List<string>();
            // Opened so that the service can keep writing to the log, and even delete it, while
            // the test reads it.
            using (FileStream stream = new FileStream(Log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                return new StreamReader(stream).ReadToEnd().Split('\n').ToList();
        }

        static int Count(List<string> lines, string text)
        {
            return lines.Count(l => l.Contains(text));
        }

        [Fact]
        public void AReportDueNowIsGeneratedOnceAndItsGenerationTimeSaved()
        {
            string definitions = File.ReadAllText(ReportHelper.ReportsHeaderFile);
            string folder = Path.Combine(ReportTests.Home, "Reports", "Events", "Events_list");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            DateTime start = DateTime.Now.AddMinutes(-1);
            // Drops the fraction of a second, so 10:15:42.375 becomes 10:15:42. The later equality
            // with the saved GenerationTime then depends only on whole seconds.
            start = start.AddTicks(-(start.Ticks % TimeSpan.TicksPerSecond));
            List<ReportHeader> headers = ReportHelper.ReadData();
            headers.Find(r => r.Name == "Events list").ScheduleInfo = new ScheduleInfo { Enabled = true, StartTime = start };
            ReportHelper.SaveData(headers);
            List<string> lines;
            try
            {
                // Until the pass after the report's has looked at the schedules.
                lines = RunUntil(l => Count(l, "Checking for updates ...") >= 2);
                headers = ReportHelper.ReadData();
            }
            finally
            {
                // The report definitions are restored even when the run fails, because the test
                // changed the schedule of "Events list".
                File.WriteAllText(ReportHelper.ReportsHeaderFile, definitions);
            }

            // Running on through a second pass shows the report is not started again once its
            // generation time has been saved.
            Assert.Equal(1, Count(lines, "Report started: /type:events /repid:5b6e0c1e-3f4a-4c55-9d0e-0a1b2c3d4e03 /format:PDF /scheduled"));
            Assert.Equal(start, headers.Find(r => r.Name == "Events list").ScheduleInfo.GenerationTime);
            Assert.Single(Directory.GetFiles(folder, "Events_list *.pdf"));
        }

        [Fact]
        public void WithDailyChecksAndTheLastUpdateTwoDaysAgoTheUpdaterIsStarted()
        {
            using (UpdateServer server = new UpdateServer())
            {
                server.Serve();
                ESMAutoUpdateConfiguration config = ops.InitializeUpdateConfigClass();
                config.DownloadURL = server.Url + "ESMUpdateInfo.xml.gz";
                config.Interval = ESMAutoUpdateConfiguration.UpdateInterval.Daily;
                ops.SaveAutoUpdateConfiguration(cfg.UpdateConfigFilePath, config);
                // A last update two days old with a daily interval makes an update due on the
                // service's first pass.
                ops.SaveUpdaterStateConfiguration(cfg.UpdaterStateFilePath, new UpdaterState { LastUpdate = DateTime.UtcNow.AddDays(-2) });
                DateTime before = DateTime.UtcNow;

                List<string> lines = RunUntil(l => Count(l, "Check esmproc memory size ...") >= 1);

                Assert.Contains(lines, l => l.Contains("Starting " + cfg.HomeFolder + "/updater.exe"));
                Assert.True(ops.LoadUpdaterStateConfiguration(cfg.UpdaterStateFilePath, null).LastUpdate >= before);
            }
        }

        /// <summary>
        /// An update list that does not come: the service waits for the updater that waits for
        /// it, and a stop ends the wait.
        /// </summary>
        [Fact]
        public void TheServiceWaitsForTheRunningUpdaterAndStopsMeanwhile()
        {
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            ESMAutoUpdateConfiguration config = ops.InitializeUpdateConfigClass();
            config.DownloadURL = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/ESMUpdateInfo.xml.gz";
            config.Interval = ESMAutoUpdateConfiguration.UpdateInterval.Daily;
            ops.SaveAutoUpdateConfiguration(cfg.UpdateConfigFilePath, config);
            ops.SaveUpdaterStateConfiguration(cfg.UpdaterStateFilePath, new UpdaterState { LastUpdate = DateTime.UtcNow.AddDays(-2) });
            DateTime before = DateTime.UtcNow;
            Stopwatch stopping = null;
            try
            {
                // The predicate runs on every poll and assigns stopping each time. It stays null
                // until the log has two "Comparison date == LastUpdate" lines, and then a
                // stopwatch starts just as RunUntil begins stopping the service.
                List<string> lines = RunUntil(l => (stopping = Count(l, "Comparison date == LastUpdate") >= 2 ? Stopwatch.StartNew() : null) != null);

                // Stopped, not killed after 30 s.
                Assert.True(stopping != null && stopping.Elapsed.TotalSeconds < 25);
                Assert.Equal(1, Count(lines, "updater.exe"));
            }
            finally
            {
                // The updater, refused the list, ends.
                silent.Stop();
                // Waits up to 30 s for the updater to record its last update, so no run of it is
                // still going when the test ends.
                for (int i = 0; i < 60 && ops.LoadUpdaterStateConfiguration(cfg.UpdaterStateFilePath, null).LastUpdate < before; i++)
                    Thread.Sleep(500);
            }
        }

        /// <summary>
        /// The state file the service saves when there is none lets the updater install (its
        /// retries) and dates the last update now.
        /// </summary>
        [Fact]
        public void WithoutAStateFileTheUpdatersDefaultsAreSavedAndNoUpdateIsDue()
        {
            File.Delete(cfg.UpdaterStateFilePath);
            DateTime before = DateTime.Now;

            List<string> lines = RunUntil(l => Count(l, "Check esmproc memory size ...") >= 1);

            UpdaterState state = ops.LoadUpdaterStateConfiguration(cfg.UpdaterStateFilePath, null);
            Assert.Equal(3, state.Retries);
            Assert.True(state.LastUpdate >= before);
            Assert.DoesNotContain(lines, l => l.Contains("updater.exe"));
        }

        [Fact]
        public void TheDailyCallHomeIsRefusedAndLogged()
        {
            // The setting is flushed to the configuration the service reads at start, and it is
            // switched off again and flushed in finally.
            O_AdvancedRequests.Enabled = true;
            ConfigMgr.FlushSettings();
            List<string> lines;
            try
            {
                lines = RunUntil(l => Count(l, "AdvancedAutoCheck failed") >= 1);
            }
            finally
            {
                O_AdvancedRequests.Enabled = false;
                ConfigMgr.FlushSettings();
            }

            int call = lines.FindIndex(l => l.Contains("Call LANDETROKey"));
            int refused = lines.FindIndex(l => l.Contains("warning, Nagware, StaticFunctions, MakeRequest, AdvancedAutoCheck failed . Error code: -1"));
            // The call must have been made before its refusal was logged.
            Assert.True(call >= 0 && refused > call);
        }
    }
}
