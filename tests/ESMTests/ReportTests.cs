using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CmdLineCommon;
using DLibCommon.Row;
using DLibConnector;
using monitorop;
using monitorop.MonitorData;
using ProcessOutputViewer;
using selmcrmi;
using selmcrmi.Reporting;
using selmcrmi.UsersSettings;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// esmreport.exe (004) and ExportHTML2PDF.exe (007) run from the tests' folder, with a
    /// stand-in xdg-open on the path that notes the files the reports are opened with. The
    /// stand-in licence validator makes every key an evaluation one: status and configuration
    /// reports show rows 1 and 3 in full, rows 2 and 4 as "Limited output", then the warning.
    /// </summary>
    public class ReportTests : IDisposable
    {
        public static readonly string Home = Path.GetDirectoryName(typeof(Config).Assembly.Location);
        static readonly string Opened = Path.Combine(Home, "xdg-open.log");
        const string Warning = "You are running LANDETRO ESM in evaluation mode.";

        public ReportTests()
        {
            File.Delete(Opened);
            foreach (string folder in new[] { "Reports", Path.Combine("Data", "Operational", "Statistics") })
                if (Directory.Exists(Path.Combine(Home, folder)))
                    Directory.Delete(Path.Combine(Home, folder), true);
        }

        public void Dispose()
        {
            ComputersTests.Settings();
        }

        /// <summary>
        /// Runs a program of the tests' folder to its end; its output lines.
        /// </summary>
        public static List<string> Run(string program, string arguments)
        {
            ViewerStandIn();
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Home, program) + "\" " + arguments);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(psi))
            {
                List<string> lines = p.StandardOutput.ReadToEnd().Split('\n').Select(l => l.TrimEnd('\r')).ToList();
                p.WaitForExit();
                return lines;
            }
        }

        /// <summary>
        /// The stand-in xdg-open, first on the path of this process and the programs it starts.
        /// </summary>
        static void ViewerStandIn()
        {
            string bin = Path.Combine(Home, "viewer");
            if (Environment.GetEnvironmentVariable("PATH").StartsWith(bin + ":"))
                return;
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> '" + Opened + "'\n");
            Process.Start("chmod", "+x \"" + Path.Combine(bin, "xdg-open") + "\"").WaitForExit();
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        static string[] OpenedFiles()
        {
            return File.Exists(Opened) ? File.ReadAllLines(Opened) : new string[0];
        }

        static string DayFolder(string type)
        {
            return Path.Combine(Home, "Reports", type, "Reports " + DateTime.Now.ToString("yyyy-MM-dd"));
        }

        [Fact]
        public void WithoutArgumentsOrWithAQuestionMarkPrintsTheSyntaxAndRefusesAnUnknownType()
        {
            Assert.Contains(Run("esmreport.exe", ""), l => l.Contains("esmreport.exe /type:<CONFIGURATION|STATUS|EVENTS>"));
            Assert.Contains(Run("esmreport.exe", "/?"), l => l.Contains("esmreport.exe /type:<CONFIGURATION|STATUS|EVENTS>"));
            List<string> lines = Run("esmreport.exe", "/type:inventory /format:HTML");
            Assert.Contains("Invalid parameter value for /type", lines);
            Assert.Contains(lines, l => l.Contains("Syntax:"));
            Assert.False(Directory.Exists(Path.Combine(Home, "Reports")));
        }

        [Fact]
        public void StatusReportsListTheMonitorsMessagesAndStatisticsOfAPeriod()
        {
            ComputersTests.Settings("Servers:PC1,PC2,PC3,PC4,PC5");
            XMLStatisticsWriter writer = new XMLStatisticsWriter(true);
            for (int i = 1; i <= 5; i++)
            {
                writer.AddMessage(new Message { Machine = "PC" + i, JobId = "job" + i, LogName = "Security", MessageText = "Scan failed " + i, TimeStamp = DateTime.Now });
                writer.AddMessage(new MachineStats { Machine = "PC" + i, LogName = "windows", ScannedMessages = 10 * i, TimeStamp = DateTime.Now });
            }
            string day = DateTime.Now.ToString("yyyy-MM-dd");

            Run("esmreport.exe", "/type:status /subtype:MESSAGES /period:current /format:HTML");
            string html = File.ReadAllText(Path.Combine(DayFolder("Status"), "MESSAGES-" + day + ".html"));
            Assert.Contains("Scan failed 1", html);
            Assert.Contains("Scan failed 3", html);
            Assert.DoesNotContain("Scan failed 2", html);
            Assert.DoesNotContain("Scan failed 5", html);
            Assert.Contains(Warning, html);

            Run("esmreport.exe", "/type:status /subtype:STATS /period:" + day + " /format:CSV");
            string[] csv = File.ReadAllLines(Path.Combine(DayFolder("Status"), "STATS-" + day + ".csv"));
            Assert.Equal("Source,Windows Events,W3C Events,Syslog Messages,SNMP Traps Messages,SQL Server Messages,Oracle Server Messages,Activity", csv[0]);
            Assert.StartsWith("PC1,10,0,0,0,0,0,", csv[1]);
            Assert.Equal("Limited output", csv[2]);
            Assert.StartsWith("PC3,30,", csv[3]);
            Assert.StartsWith(Warning, csv[5]);
            Assert.Equal(6, csv.Length);
            Assert.Equal(new[] { "MESSAGES-" + day + ".html", "STATS-" + day + ".csv" }, OpenedFiles().Select(Path.GetFileName));
        }

        /// <summary>
        /// The group report as the event sources page (039) starts it, through the viewer; the
        /// computer and all computers reports from the command line. A second run the same day
        /// opens the same file, a change of the event sources makes it again.
        /// </summary>
        [Fact]
        public void ConfigurationReportsOfAGroupAComputerAndAllComputersAreMadeAgainOnlyAfterAChange()
        {
            ComputersTests.Settings("Servers:PC1,PC2,PC3", "Desks:PC9");
            ConfigMgr.LastEventSourcesChange = DateTime.Now.AddMinutes(-1);
            ViewerStandIn();
            string arguments = new Params(new string[0]).EncodeParam("/type:configuration /format:HTML /group:\"Servers\" /DisplayProgress");
            Dialogs.Drive(() => new ViewerForm(new[] { "/title:Export Configuration For: Servers",
                "/process:" + Home + "\\esmreport.exe ", "/argumentsEncoded:" + arguments }).ShowDialog(), () => false);
            string group = Path.Combine(DayFolder("Configuration"), "ComputerGroup_Servers.html");
            string html = File.ReadAllText(group);
            Assert.Contains("<td>PC1</td>", html);
            Assert.Contains("<td>PC3</td>", html);
            Assert.DoesNotContain("PC9", html);
            Assert.Contains("Limited output", html);
            Assert.Equal(group, OpenedFiles().Single());

            DateTime made = File.GetLastWriteTime(group);
            Assert.Contains("The configuration has not changed since the last report.", Run("esmreport.exe", "/type:configuration /format:HTML /group:Servers"));
            Assert.Equal(made, File.GetLastWriteTime(group));
            ConfigMgr.LastEventSourcesChange = DateTime.Now.AddSeconds(1);
            Assert.Contains("The configuration has changed, generating a new report.", Run("esmreport.exe", "/type:configuration /format:HTML /group:Servers"));
            Assert.True(File.Exists(group));
            Assert.Single(Directory.GetDirectories(Path.Combine(Home, "Reports", "Configuration"), "*_old_*"));

            Run("esmreport.exe", "/type:configuration /format:CSV /source:pc9");
            Assert.Equal("\"PC9\",\"Desks\",\"Yes\",\"Workstation\",\"\",\"\",\"Yes\",\"Yes\",\"No\",\"\"",
                File.ReadAllLines(Path.Combine(DayFolder("Configuration"), "Computer_PC9.csv"))[1]);
            Run("esmreport.exe", "/type:configuration /format:HTML");
            html = File.ReadAllText(Path.Combine(DayFolder("Configuration"), "computers.html"));
            Assert.Contains("RuleSets.html", html);
            Assert.True(File.Exists(Path.Combine(DayFolder("Configuration"), "RuleSets.html")));
            Assert.Equal(5, OpenedFiles().Length);
        }

        [Fact]
        public void ExportHTML2PDFConvertsAPageAndLogsAMissingSource()
        {
            string html = Path.Combine(Home, "page.html");
            string pdf = Path.Combine(Home, "page.pdf");
            File.WriteAllText(html, "<html><body><h1>Events</h1></body></html>");
            File.Delete(pdf);
            List<string> lines = Run("ExportHTML2PDF.exe", "/source:\"" + html + "\" /target:\"" + pdf + "\" /DisplayProgress");
            Assert.Equal("%PDF", new string(File.ReadAllText(pdf).Take(4).ToArray()));
            Assert.Equal(new[] { "15", "30", "50", "100" }, lines.Where(l => l.StartsWith("!#:"))
                .Select(l => System.Text.RegularExpressions.Regex.Match(l, "<ProgressValue>(\\d+)<").Groups[1].Value));

            Run("ExportHTML2PDF.exe", "/source:\"" + Path.Combine(Home, "missing.html") + "\" /target:\"" + pdf + "\"");
            Assert.Contains(File.ReadAllLines(Path.Combine(Home, "DebugLogs", "logExportHTML2PDF.csv")),
                l => l.Contains("Unexpected exception: Could not find file") && l.Contains("missing.html"));
        }

        [Fact]
        public void ASchedulesNextGenerationFollowsTheLastOneAndSkipsThoseMissed()
        {
            DateTime start = DateTime.Today.AddDays(-10).AddHours(DateTime.Now.Hour).AddMinutes(DateTime.Now.Minute + 2);
            ScheduleInfo schedule = new ScheduleInfo { Enabled = true, StartTime = start };
            Assert.Equal(start.AddDays(10), schedule.GetNextGenerationDate());
            schedule.GenerationTime = start.AddDays(10);
            Assert.Equal(start.AddDays(11), schedule.GetNextGenerationDate());
            schedule.Frequency = ScheduleFrequency.Weekly;
            Assert.Equal(start.AddDays(14), schedule.GetNextGenerationDate());
            Assert.Null(new ReportHeader { ScheduleInfo = new ScheduleInfo() }.RealScheduleInfo);
        }
    }

    /// <summary>
    /// Events reports of the definitions shipped in ReportsHeader.xml, on events of the server
    /// dated in 2001, which no other test writes.
    /// </summary>
    [Collection("DLib server")]
    public class EventsReportTests
    {
        public EventsReportTests(DLibServerFixture server)
        {
        }

        [Fact]
        public void AnEventsReportOfTheServersEventsDrawsItsChartKeepsToItsDatesAndConvertsToPDF()
        {
            string machine = "host-" + Guid.NewGuid().ToString("N");
            List<DRow> rows = DLibAPI.MainDBaseCreateNRows("events", 4);
            for (int i = 0; i < 4; i++)
            {
                rows[i].SetValue("date", new DateTime(2001, 1, 1).AddDays(i == 3 ? 5 : i));
                rows[i].SetValue("time", DateTime.Now);
                rows[i].SetValue("monitored machine", machine);
                rows[i].SetValue("log name", "Security");
                rows[i].SetValue("event id", new[] { 4648, 4634, 4625, 4624 }[i]);
            }
            Assert.True(DLibAPI.MainDBaseInsertNRows("events", rows));
            string output = Path.Combine(ReportTests.Home, "Reports", "events.html");
            Directory.CreateDirectory(Path.GetDirectoryName(output));
            File.Delete(output.Replace(".html", ".pdf"));

            ReportTests.Run("esmreport.exe", "/type:events /repid:5b6e0c1e-3f4a-4c55-9d0e-0a1b2c3d4e03 /datefrom:2001-01-01 /dateto:2001-01-03 /format:PDF \"/target:" + output + "\"");
            string html = File.ReadAllText(output);
            Assert.Contains("3 events match the report.", html);
            Assert.Contains("<td>4625</td><td>An account failed to log on.</td></tr>\n<tr class='Alternate'><td>2001-01-02", html);
            Assert.DoesNotContain("<td>4624</td>", html);
            Assert.Contains("<img src='data:image/png;base64,", html);
            Assert.StartsWith("%PDF", File.ReadAllText(output.Replace(".html", ".pdf")));

            ReportTests.Run("esmreport.exe", "/type:events /repid:5b6e0c1e-3f4a-4c55-9d0e-0a1b2c3d4e02 /datefrom:2001-01-01 /dateto:2001-01-31 /format:HTML \"/target:" + output + "\"");
            html = File.ReadAllText(output);
            Assert.Contains("<tr><td>" + machine + "</td><td>4</td><td>100.00%</td></tr>", html);
            Assert.Contains("<img src='data:image/png;base64,", html);
        }

        /// <summary>
        /// As the monitor service starts a report that is due: its PDF mailed to the users of its
        /// schedule through the alerter plug-in.
        /// </summary>
        [Fact]
        public void AScheduledReportIsMailedAsPDFToTheUsersOfItsSchedule()
        {
            ComputersTests.Settings();
            string definitions = File.ReadAllText(ReportHelper.ReportsHeaderFile);
            string output = Path.Combine(ReportTests.Home, "Reports", "scheduled.html");
            Directory.CreateDirectory(Path.GetDirectoryName(output));
            using (SmtpListener smtp = new SmtpListener(false))
            {
                AlerterTests.AddServer("local", smtp.Port);
                User ann = new User() { Id = Guid.NewGuid(), Name = "ann", EmailAddress = "ann@example.com" };
                new UsersManager().UpdateUser(ann);
                ConfigMgr.FlushSettings();
                List<ReportHeader> headers = ReportHelper.ReadData();
                headers.Find(r => r.Name == "Events list").ScheduleInfo = new ScheduleInfo { Enabled = true, SendByEmail = true, EmailUsers = { ann.Id } };
                ReportHelper.SaveData(headers);
                try
                {
                    ReportTests.Run("esmreport.exe", "/type:events /repid:5b6e0c1e-3f4a-4c55-9d0e-0a1b2c3d4e03 /format:PDF /scheduled \"/target:" + output + "\"");
                }
                finally
                {
                    File.WriteAllText(ReportHelper.ReportsHeaderFile, definitions);
                    ComputersTests.Settings();
                }

                SmtpListener.Mail mail = Assert.Single(smtp.WaitForMails(1));
                Assert.Equal(new[] { "ann@example.com" }, mail.To);
                Assert.Contains("Subject: Report Events list generated at ", mail.Decoded());
                Assert.Contains("The report is attached.", mail.Decoded());
                Assert.Contains("scheduled.pdf", mail.Data);
            }
        }
    }
}
