using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using DLibCommon;
using DLibCommon.Row;
using DLibConnector;
using Logic;
using SelmInterface;
using selmcrmi.ComputersSettings;
using selmcrmi.RulesConfig;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// A plug-in of this test assembly that takes the alerts (TextSendAlert) while a test lets it;
    /// otherwise it registers no protocol.
    /// </summary>
    public class AlertCatcherPlugin : IPluginInterface
    {
        public static bool Enabled;
        public static List<string> Alerts = new List<string>();

        public string ImplementorName { get { return "Alert catcher"; } }

        public ulong Initialize(object initializeObject)
        {
            if (Enabled)
                ((ConfigurationObject)initializeObject).DataProtocols.Add("TextSendAlert");
            return 0;
        }

        public ulong UnInitialize(object uninitializeObject)
        {
            return 0;
        }

        public object ProcessData(string dataProtocol, object inputObject, bool expectResults, string senderName, bool sync)
        {
            lock (Alerts)
                Alerts.Add(senderName + ": " + inputObject);
            return 0UL;
        }
    }

    /// <summary>
    /// Ends the logic processor's threads once the tests that use it are done.
    /// </summary>
    public class LogicProcessorFixture : IDisposable
    {
        public void Dispose()
        {
            LogicProcessor.StopProcessing();
        }
    }

    /// <summary>
    /// Windows events of a monitored computer through LogicProcessor into the events table of the
    /// running event database server, classified by the rules of the computer's rule folder.
    /// </summary>
    [Collection("DLib server")]
    public class LogicTests : IClassFixture<LogicProcessorFixture>
    {
        private static readonly DateTime Monday10 = new DateTime(2026, 12, 7, 10, 15, 0);

        /// <summary>
        /// A computer (in a group of its own, work hours Monday 09:00-17:59) whose Windows events
        /// the rule folder holding the rules processes.
        /// </summary>
        /// <summary>
        /// A machine name of this test's own, so that the events it finds are those it wrote.
        /// </summary>
        private static string NewMachine(string name)
        {
            return name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private static ComputerGroupInfo AddComputer(string name, params Rule[] rules)
        {
            RuleFolder folder = new RuleFolder { Name = "Rules of " + name };
            folder.Rules.AddRange(rules);
            RulesConfig.SaveSingleFolder(folder);
            char[] hours = new string('0', 7 * 24).ToCharArray();
            for (int hour = 10; hour <= 18; hour++)
                hours[hour - 1] = '1';
            ComputersManager manager = new ComputersManager();
            ComputerGroupInfo group = new ComputerGroupInfo { Name = "Group of " + name, NormalOperationTime = new string(hours) };
            manager.AddGroup(group);
            ComputerInfo computer = new ComputerInfo { Name = name, GroupId = group.Id, WindowsEventsInheritSettings = false, WindowsArchiveAllEvents = false };
            computer.WindowsEventsLogs.Add(Guid.NewGuid());
            computer.Profiles.Add(folder.Id);
            manager.AddComputer(computer);
            return group;
        }

        private static Rule EventIdRule(string name, int eventId)
        {
            Rule rule = new Rule { Name = name, Classification = Rule.Classifications.eHigh };
            rule.LogFormats.Add("windows");
            rule.LogNames.Add("security");
            rule.Filter.Lines.Add(new FilterLine { FieldName = "event id", FieldType = FieldType.INT, FieldOperator = FieldOperator.EQUAL, StringValue = eventId.ToString() });
            return rule;
        }

        private static List<DRow> Events(string machine, DateTime when, params int[] eventIds)
        {
            List<DRow> rows = DLibAPI.MainDBaseCreateNRows("events", eventIds.Length);
            for (int i = 0; i < eventIds.Length; i++)
            {
                rows[i].SetValue("monitored machine", machine);
                rows[i].SetValue("log format", "windows");
                rows[i].SetValue("log name", "Security");
                rows[i].SetValue("event id", eventIds[i]);
                rows[i].SetValue("date", when);
                rows[i].SetValue("time", when.AddSeconds(i));
            }
            return rows;
        }

        /// <summary>
        /// The stored events of the machine, as "event id:rule name:importance:in work hours".
        /// </summary>
        private static List<string> StoredEvents(string machine)
        {
            List<string> found = new List<string>();
            foreach (DRow row in DLibAPI.TableGetRows(DLibAPI.MainDBaseGetTable("events"), 0, 100000, null))
            {
                DataRow data = row.ToDataRow();
                if ((string)data.GetValue("monitored machine") == machine)
                    found.Add(string.Format("{0}:{1}:{2}:{3}", (int)data.GetValue("event id"), (string)data.GetValue("rule name"),
                        (int)data.GetValue("importance"), (int)data.GetValue("in work hours")));
            }
            return found;
        }

        [Fact]
        public void RowsOfAComputerGetTheNameAndImportanceOfTheRuleTheyMatchAndLandInTheEventsTable()
        {
            string machine = NewMachine("logic-host1");
            Rule notArchived = EventIdRule("Logoffs", 4634);
            notArchived.ActionProfile.Archive = false;
            ComputerGroupInfo group = AddComputer(machine, EventIdRule("Failed logons", 4625), notArchived);
            try
            {
                // The logoff's rule keeps it out of the database, also as an unclassified event.
                Assert.True(LogicProcessor.ProcessEventsSync(Events(machine, Monday10, 4625, 4624, 4634)));
                Assert.True(LogicProcessor.ProcessEventsSync(Events(machine, Monday10.AddHours(-3), 4625)));

                List<string> stored = StoredEvents(machine);
                stored.Sort();
                // The unclassified event keeps the profile's default; 07:15 is out of work hours.
                Assert.Equal(new[] { "4624:N/A:0:1", "4625:Failed logons:2:0", "4625:Failed logons:2:1" }, stored);
            }
            finally
            {
                new ComputersManager().DeleteGroup(group.Id);
            }
        }

        [Fact]
        public void AThresholdRuleClassifiesOnlyFromTheConfiguredCountOn()
        {
            Rule rule = EventIdRule("Three failed logons", 4625);
            rule.ThresholdEnabled = true;
            rule.ThresholdMode = Rule.ThresoldModes.eCount;
            rule.ThresholdOccurences = 3;
            rule.ThresholdInterval = 60;
            string machine = NewMachine("logic-host2");
            ComputerGroupInfo group = AddComputer(machine, rule);
            try
            {
                // The third failure within a minute is the first the rule classifies; the count
                // starts anew after it.
                Assert.True(LogicProcessor.ProcessEventsSync(Events(machine, Monday10, 4625, 4625, 4625, 4625)));
                List<string> stored = StoredEvents(machine);
                stored.Sort();
                Assert.Equal(new[] { "4625:N/A:0:1", "4625:N/A:0:1", "4625:N/A:0:1", "4625:Three failed logons:2:1" }, stored);
            }
            finally
            {
                new ComputersManager().DeleteGroup(group.Id);
            }
        }

        [Fact]
        public void ARulesCommandRunsWithTheEventsValuesAndItsEmailAlertGoesToThePluginHost()
        {
            string output = Path.Combine(Path.GetTempPath(), "logic-command-" + Guid.NewGuid() + ".txt");
            Rule rule = EventIdRule("Account locked", 4740);
            rule.ActionProfile.RunFile = true;
            rule.ActionProfile.RunFilePath = "\"/bin/sh\" -c \"echo %event id% on %monitored machine% %no such field% at work %no other field% > " + output + "\"";
            rule.ActionProfile.SendEmailNotification = true;
            // A program path without quotes; the rule's name, blanks and all, is one argument, and
            // stays text in the SNMP alert's fields.
            string output2 = output + "2";
            Rule unlocked = EventIdRule("Account unlocked & enabled", 4767);
            unlocked.ActionProfile.RunFile = true;
            unlocked.ActionProfile.SendSNMPTrapsAlert = true;
            unlocked.ActionProfile.RunFilePath = "/bin/sh -c \"echo \\\"$1\\\" > " + output2 + "\" sh %rule name%";
            string machine = NewMachine("logic-host3");
            ComputerGroupInfo group = AddComputer(machine, rule, unlocked);
            string depFile = Path.GetTempFileName();
            File.WriteAllLines(depFile, new[] { "ESMTests.dll" });
            AlertCatcherPlugin.Enabled = true;
            AlertCatcherPlugin.Alerts.Clear();
            ServiceProvider host = new ServiceProvider();
            try
            {
                host.Initialize(depFile);
                Assert.True(LogicProcessor.ProcessEventsSync(Events(machine, Monday10, 4740, 4767)));

                // The command runs on its own: its line is there once it ends with its line end.
                for (int i = 0; i < 300 && !(File.Exists(output) && File.ReadAllText(output).EndsWith("\n") && File.Exists(output2) && File.ReadAllText(output2).EndsWith("\n")); i++)
                    Thread.Sleep(100);
                Assert.Equal("Account unlocked & enabled\n", File.ReadAllText(output2));
                // Fields the event lacks are left out, and only they.
                Assert.Equal("4740 on " + machine + " at work\n", File.ReadAllText(output));
                string alert = Assert.Single(AlertCatcherPlugin.Alerts);
                Assert.StartsWith("Logic Processor: <alert type=\"email\">", alert);
                Assert.Contains("<message_subject><![CDATA[LANDETRO EventsManager alert: Account locked on " + machine + "]]></message_subject>", alert);
                XmlDocument alerts = new XmlDocument();
                alerts.LoadXml("<alerts>" + alert.Substring("Logic Processor: ".Length) + "</alerts>");
                Assert.Equal("Account unlocked & enabled", alerts.SelectSingleNode("//alert[@type='snmp']//field[name='rule name']/value").InnerText);
            }
            finally
            {
                AlertCatcherPlugin.Enabled = false;
                host.UnInitialize(null);
                File.Delete(depFile);
                File.Delete(output);
                File.Delete(output2);
                new ComputersManager().DeleteGroup(group.Id);
            }
        }
    }
}
