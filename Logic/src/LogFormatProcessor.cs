/*
 * Decides, for one log format on one machine, which incoming event rows are archived and which
 * trigger actions. After LogFormat is set, one of the two Initialize methods chooses ArchiveAll
 * and IgnoreAll from the computer or its group, then loads the matching rules with their compiled
 * filter evaluators. ProcessEvents then either drops the whole batch, returns all of it, or walks
 * each row through the rules in order. The first rule whose log name, work-hours type, filter,
 * threshold and action profile all pass classifies the row and may queue it for archiving, queue a
 * program to start, and add alert fragments. Programs are started and alerts sent once the whole
 * batch is classified. Per-rule threshold state lives in the processor and carries over between
 * batches, and monitor messages report counts before and after each batch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

using DLibCommon.Row;
using DTable = DLibCommon.Interfaces.IDTable;
using monitorop.MonitorData;
using monitorop;
using selmcrmi;
using selmcrmi.RulesConfig;
using selmcrmi.Performance;
using EvtMgrs;
using DLibConnector;
using DLibCommon;
using DLibCommon.FilterEval;
using Utils = DLibCommon.Utils;
using selmcrmi.ComputersSettings;
using Filtering;
using selmcrmi.ProfilesSettings;

namespace Logic
{
    /// <summary>
    /// The owner sets LogFormat, MachineProc, NOTEncoder and ArchiveUnclassified. LogFormat must be
    /// assigned before either Initialize method, because both switch on it or filter rules by it.
    /// MachineProc and NOTEncoder must be set before ProcessEvents, which reads the machine name
    /// and the work-hours table.
    /// </summary>
    class LogFormatProcessor
    {
        /// <summary>
        /// Nume log
        /// </summary>
        public string LogFormat { get; set; }

        /// <summary>
        /// Indicates if we need to keep all messages
        /// </summary>
        public bool ArchiveAll { get; set; }

        /// <summary>
        /// Indicates if we need to skip all messages
        /// </summary>
        public bool IgnoreAll { get; set; }

        /// <summary>
        /// Reference to computer proc processor
        /// </summary>
        public MachineProcessor MachineProc { get; set; }

        /// <summary>
        /// Indicates if unclassified events are stored in archive
        /// </summary>
        public bool ArchiveUnclassified { get; set; }

        /// <summary>
        /// Client NOT encoder
        /// </summary>
        public  NormalOpTimeEncoder NOTEncoder { get; set; }

        /// <summary>
        /// Threshold message counter
        /// </summary>
        private Dictionary<Guid, TData> m_thresholdData = new Dictionary<Guid, TData>();

        /// <summary>
        /// Rules list 
        /// </summary>
        private List<Rule> m_rules = new List<Rule>();

        /// <summary>
        /// Threshold message counter
        /// </summary>
        private Dictionary<Guid, TData> ThresholdData
        {
            get { return m_thresholdData; }
        }

        #region Init

        /// <summary>
        /// Initialize rules list
        /// </summary>
        /// <param name="compInfo">Computer info</param>
        /// <param name="groupInfo">Computer group info</param>
        public void InitializeForComputer(ComputerInfo compInfo, ComputerGroupInfo groupInfo)
        {
            LANDETROLog.LogInfo("Initializing processor for computer.");

            // profiles stays empty when LogFormat matches none of the four cases, and IgnoreAll
            // and ArchiveAll then keep whatever values they already held.
            List<Guid> profiles = new List<Guid>();

            // Each case reads the computer's own settings unless its inherit flag is set, in which
            // case the group's settings apply; the profile list always comes from the same side as
            // the flags.
            switch (LogFormat)
            {
                case "windows":
                    LANDETROLog.LogInfo("Initializing processor for windows logs.");

                    if (compInfo.WindowsEventsInheritSettings == false)
                    {
                        // For Windows logs an empty list of configured event logs means nothing is
                        // collected, so every row of a batch is ignored.
                        IgnoreAll = (compInfo.WindowsEventsLogs.Count == 0);
                        ArchiveAll = (compInfo.WindowsArchiveAllEvents);
                        profiles = compInfo.Profiles;
                    }
                    else
                    {
                        IgnoreAll = (groupInfo.WindowsEventsLogs.Count == 0);
                        ArchiveAll = groupInfo.WindowsArchiveAllEvents;
                        profiles = groupInfo.Profiles;
                    }
                    break;

                case "syslog":
                    LANDETROLog.LogInfo("Initializing processor for syslog logs.");

                    // Syslog and SNMP traps use an explicit process-events switch rather than a
                    // list count to decide IgnoreAll.
                    if (compInfo.SyslogInheritSettings == false)
                    {
                        IgnoreAll = (compInfo.SyslogProcessEvents == false);
                        ArchiveAll = compInfo.SyslogArchiveAll;
                        profiles = compInfo.Profiles;
                    }
                    else
                    {
                        IgnoreAll = (groupInfo.SyslogProcessEvents == false);
                        ArchiveAll = groupInfo.SyslogArchiveAll;
                        profiles = groupInfo.Profiles;
                    }
                    break;

                case "text":
                    LANDETROLog.LogInfo("Initializing processor for text logs.");

                    if (compInfo.W3CInheritSettings == false)
                    {
                        // Text logs are ignored when no folders are configured.
                        IgnoreAll = (compInfo.W3CFolders.Count == 0);
                        ArchiveAll = compInfo.W3cArchiveAll;
                        profiles = compInfo.Profiles;
                    }
                    else
                    {
                        IgnoreAll = (groupInfo.W3CFolders.Count == 0);
                        ArchiveAll = groupInfo.W3cArchiveAll;
                        profiles = groupInfo.Profiles;
                    }
                    break;

                case "snmp":
                    LANDETROLog.LogInfo("Initializing processor for snmp logs.");

                    if (compInfo.SNMPTrapsInheritSettings == false)
                    {
                        IgnoreAll = (compInfo.SNMPTrapsProcessEvents == false);
                        ArchiveAll = compInfo.SNMPTrapsArchiveAll;
                        profiles = compInfo.Profiles;
                    }
                    else
                    {
                        IgnoreAll = (groupInfo.SNMPTrapsProcessEvents == false);
                        ArchiveAll = groupInfo.SNMPTrapsArchiveAll;
                        profiles = groupInfo.Profiles;
                    }

                    break;
            }

            // Rules are loaded only when rows will actually be run through them; with ArchiveAll
            // or IgnoreAll set, ProcessEvents returns before reading m_rules, so it stays empty.
            if ((ArchiveAll == false) && (IgnoreAll == false))
            {
                LANDETROLog.LogInfo("Extracting rules & initializing filter evaluators.");

                List<Rule> tmpRules = RulesConfig.GetRulesForLogFormat(profiles, LogFormat, false, false);
                DTable eventsTable = DLibAPI.MainDBaseGetTable("events");

                foreach (Rule rule in tmpRules)
                {
                    // Only rules whose own LogFormats list names this format are kept, even from
                    // the list fetched for it.
                    if (rule.LogFormats.Contains(LogFormat))
                    {
                        // The compiled evaluator is stored on the rule's filter as UserData, built
                        // with the main database's events table, and cast back to FilterEvaluator
                        // in ProcessEvents.
                        rule.Filter.UserData = FilterApi.InitFilterEvaluator(rule.Filter.Lines, eventsTable);
                        // Rule log names are lowered here because ProcessEvents lowers each row's
                        // log name before TestLogNameMatch compares them with exact string
                        // equality.
                        rule.LogNames = Utils.StringArrayToLower(rule.LogNames);
                        // m_rules is only appended to, so rule order follows the list from
                        // RulesConfig, and that order decides which rule wins in ProcessEvents.
                        m_rules.Add(rule);
                    }
                }
            }
        }

        /// <summary>
        /// Initialize rules list
        /// </summary>
        /// <param name="sqlServerInfo">SQL Server info</param>
        /// <param name="sqlGroupInfo">SQL Server group info</param>
        public void InitializeForSQLServer(selmcrmi.SQLServerAudit.SQLServerInfo sqlServerInfo, selmcrmi.SQLServerAudit.SQLGroupInfo sqlGroupInfo)
        {
            LANDETROLog.LogInfo("Initializing processor for sql server.");

            List<Guid> profiles = new List<Guid>();

            // SQL Server settings have no ignore switch: IgnoreAll is left untouched, and only
            // ArchiveAll and the profile list are taken from the server or, when it inherits, from
            // its group.
            if (sqlServerInfo.InheritProcessing == false)
            {
                ArchiveAll = sqlServerInfo.ArchiveAll;
                profiles = sqlServerInfo.ProfilesList;
            }
            else
            {
                ArchiveAll = sqlGroupInfo.ArchiveAll;
                profiles = sqlGroupInfo.ProfilesList;
            }

            // Rule loading mirrors InitializeForComputer, keyed by whatever LogFormat the caller
            // assigned.
            if (ArchiveAll == false)
            {
                LANDETROLog.LogInfo("Extracting rules & initializing filter evaluators.");

                List<Rule> tmpRules = RulesConfig.GetRulesForLogFormat(profiles, LogFormat, false, false);
                DTable eventsTable = DLibAPI.MainDBaseGetTable("events");

                foreach (Rule rule in tmpRules)
                {
                    if (rule.LogFormats.Contains(LogFormat))
                    {
                        rule.Filter.UserData = FilterApi.InitFilterEvaluator(rule.Filter.Lines, eventsTable);
                        rule.LogNames = Utils.StringArrayToLower(rule.LogNames);
                        m_rules.Add(rule);
                    }
                }
            }
        }

        #endregion
        #region Monitor message

        /// <summary>
        /// Send the first monitor message per log format
        /// </summary>
        /// <param name="numberOfEvents">Number of events to be processed</param>
        private void SendInitialMonitorMessage(Int32 numberOfEvents)
        {
            // Sent before any filtering, so it reports the full batch size, including batches that
            // are then ignored.
            Message message = new Message()
            {
                JobId = "N/A",
                LogName = this.LogFormat,
                Machine = this.MachineProc.MachineName,
                MessageText = string.Format(Resources.IDS_MONITOR_MESSAGE, numberOfEvents, this.LogFormat, this.MachineProc.MachineName),
                Source = MessageSource.Logic,
                TimeStamp = DateTime.Now,
                Type = MessageType.Information,
            };

            MonitorDataManager.AddNotificationObject(message);
        }

        /// <summary>
        /// Send the total events processed per log format
        /// </summary>
        /// <param name="pi">Proccesed events info</param>
        private void SendFinalMonitorMessage(ProcessedEventsInfo pi)
        {
            // The message counters come from the batch just processed; the scan counts are fixed
            // at zero here, and IsScanning is reported as true.
            MachineStats ms = new MachineStats()
            {
                CriticalSecMessages = pi.CriticalEvents,
                HighSecMessages = pi.HighEvents,
                MediumSecMessages = pi.MediumEvents,
                LowSecMessages = pi.LowEvents,
                UnclassifiedMessages = pi.UnclassifiedEvents,
                NoiseMessages = pi.NoiseEvents,
                ScannedMessages = pi.ProcessedEvents,
                LogName = this.LogFormat,
                Machine = this.MachineProc.MachineName,
                NoFailedScans = 0,
                NoSuccessfullScans = 0,
                IsScanning = true,
                LastScanSucceded = false,
                LastScanDate = DateTime.Now,
                TimeStamp = DateTime.Now,
            };

            MonitorDataManager.AddNotificationObject(ms);

            /// Send server info if true
            if (MachineProcessor.SERVER_LOG_FORMATS.Contains(this.LogFormat))
            {
                ServerMessageInfo message = new ServerMessageInfo()
                {
                    ArchivedMessagesCount = pi.ArchivedEvents,
                    Machine = this.MachineProc.MachineName,
                    MessagesCount = pi.ProcessedEvents,
                    MessagesRejected = pi.ProcessedEvents - pi.ArchivedEvents,
                    TimeStamp = DateTime.Now,
                };

                // Only these four formats set Source; any other format in SERVER_LOG_FORMATS sends
                // the message with Source as the object initializer left it.
                switch (this.LogFormat)
                {
                    case "oracle":
                        message.Source = MessageSource.Oracle;
                        break;

                    case "sql":
                        message.Source = MessageSource.Sql;
                        break;

                    case "snmp":
                        message.Source = MessageSource.SNMPTrap;
                        break;

                    case "syslog":
                        message.Source = MessageSource.Syslog;
                        break;
                }

                MonitorDataManager.AddNotificationObject(message);
            }        
        }

        #endregion

        #region Events processing needed methods

        /// <summary>
        /// Test match log names
        /// </summary>
        /// <param name="logNames">Rule log names</param>
        /// <param name="logName">Log name</param>
        /// <returns>true if match, false otherwise</returns>
        private bool TestLogNameMatch(List<string> logNames, string logName)
        {
            // A rule log name matches the row's log name exactly, or as a prefix followed by a
            // colon. So "security" matches "security" and "security:remote" but not
            // "securityaudit". Both sides are lower case by the time this runs. The caller treats
            // an empty rule list as matching every log without calling this.
            for (int i = 0; i < logNames.Count; i++)
            {
                if (logName == logNames[i])
                {
                    return true;
                }
                if (logName.StartsWith(logNames[i] + ":"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Matches one %name% placeholder starting exactly at the given index, since \G anchors it
        /// there. The name may contain inner blanks but must not start or end with whitespace,
        /// contain a percent sign or span a line break. So "%log name%" matches, while "% x%" and
        /// "%%" do not.
        /// </summary>
        static Regex fieldPlaceholderRegex = new Regex(@"\G%[^%\s](?:[^%\r\n]*?[^%\s])?%");

        /// <summary>
        /// Parts a command line into the program and its arguments: blanks part them, double quotes
        /// and %field% placeholders keep blanks inside one, and \" stands for a quote.
        /// </summary>
        private static List<string> SplitCommandLine(string commandLine)
        {
            // part is null between arguments and becomes non-null as soon as an argument starts,
            // which is how an empty quoted pair "" still yields an empty argument.
            List<string> parts = new List<string>();
            StringBuilder part = null;
            bool quoted = false;
            for (int i = 0; i < commandLine.Length; i++)
            {
                char c = commandLine[i];
                // The placeholder test runs first at every index, so a placeholder is copied whole
                // even outside quotes. Its blanks do not split the argument, and any quotes or
                // backslashes inside it are copied as they are.
                Match field = fieldPlaceholderRegex.Match(commandLine, i);
                if (field.Success)
                {
                    (part = part ?? new StringBuilder()).Append(field.Value);
                    // Skips past the placeholder; the loop's own increment supplies the last step.
                    i += field.Length - 1;
                }
                else if (c == '\\' && i + 1 < commandLine.Length && commandLine[i + 1] == '"')
                {
                    (part = part ?? new StringBuilder()).Append('"');
                    // The backslash and the quote are both consumed, adding one literal quote
                    // without toggling quoted mode.
                    i++;
                }
                else if (c == '"')
                {
                    part = part ?? new StringBuilder();
                    // A quote only toggles quoted mode and is not kept; part is created so the
                    // argument exists even if a blank follows at once.
                    quoted = !quoted;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    // Runs of blanks outside quotes produce no empty arguments, because part is
                    // already null after the first blank.
                    if (part != null)
                        parts.Add(part.ToString());
                    part = null;
                }
                else
                    (part = part ?? new StringBuilder()).Append(c);
            }
            // Example: run.exe "a b" %log name% x\"y gives run.exe, a b, %log name% and x"y. A
            // quote left open runs to the end of the string.
            if (part != null)
                parts.Add(part.ToString());
            return parts;
        }

        /// <summary>
        /// Quotes an argument so that the started program reads it back whole, quotes and all.
        /// </summary>
        private static string QuoteArgument(string arg)
        {
            // Follows the Windows rule that backslashes are literal unless they precede a quote.
            // Each run of backslashes before a quote or before the end of the string is doubled,
            // and each quote becomes \", so the outer quotes stay the only delimiters. For
            // example, a\"b becomes "a\\\"b" and c:\dir\ becomes "c:\dir\\".
            return "\"" + Regex.Replace(arg, @"(\\*)(""|\z)", m => m.Groups[1].Value + m.Groups[1].Value + (m.Groups[2].Length > 0 ? "\\\"" : "")) + "\"";
        }

        #endregion

        /// <summary>
        /// Return the event list that needs to be archived
        /// </summary>
        /// <param name="events">Event list</param>
        /// <returns>Events that need to be archived</returns>
        public List<DRow> ProcessEvents(List<DRow> events)
        {
            // The returned list holds the same DRow objects the caller passed in, after the
            // SetValue calls made on them below.
            List<DRow> archiveEvents = new List<DRow>();

            ProcessedEventsInfo pi = new ProcessedEventsInfo();
            // ProcessedEvents always covers the whole batch, whichever path returns.
            pi.ProcessedEvents = events.Count;

            PerformanceAdjust.Delay();

            LANDETROLog.LogInfo(string.Format("Processing {0} events with {1} rules", events.Count, m_rules.Count));

            SendInitialMonitorMessage(events.Count);

            // IgnoreAll is tested before SetDefaultValues, so ignored rows are left untouched and
            // the returned list is empty.
            if (this.IgnoreAll == true)
            {
                LANDETROLog.LogInfo("Ignore all is set, discarding all events");

                SendFinalMonitorMessage(pi);

                return archiveEvents;
            }

            PerformanceAdjust.Delay();

            // Every row gets its work-hours flag and a blank classification before either
            // remaining path, so rows returned under ArchiveAll also carry importance 0 and an
            // empty rule name.
            SetDefaultValues(events);

            LANDETROLog.LogInfo("Checking for archive all.");

            // ArchiveAll returns every row without consulting rules, and the classification
            // counters stay at zero.
            if (this.ArchiveAll == true)
            {
                PerformanceAdjust.Delay();

                LANDETROLog.LogInfo("Archive all is set, sending messages and returning all events.");

                pi.ArchivedEvents = events.Count;

                SendFinalMonitorMessage(pi);

                archiveEvents.AddRange(events);

                return archiveEvents;
            }

            LANDETROLog.LogInfo("Processing events using rules.");
            /// Start processing messages
            List<CommandInfo> commands = new List<CommandInfo>();
            List<string> alertStrings = new List<string>();

            PerformanceAdjust.Delay();

            for (int i = 0; i < events.Count; i++)
            {
                DRow vRow = events[i];

                if (GlobalConfig.VerboseLogging)
                {
                    LANDETROLog.LogInfo(string.Format("Processing event {0} of {1}", i, events.Count));
                }

                PerformanceAdjust.Delay();

                // dataRow is the view the rule tests read; it is rebuilt once the row is
                // classified.
                DataRow dataRow = vRow.ToDataRow();

                bool eventStored = false;
                bool eventClassified = false;

                // Rules are tried in m_rules order, and the first one that passes every step
                // classifies the row. A rule that fails any step, including an unmet threshold or
                // a missing action profile, lets the next rule be tried.
                foreach (Rule rule in m_rules)
                {
                    bool matched = false;

                    // Test log name
                    string logName = (string)dataRow.GetValue("log name");
                    // Lowered to match the rule log names that were lowered during initialization.
                    logName = logName.ToLowerInvariant();

                    // A rule with no log names applies to every log.
                    matched = rule.LogNames.Count == 0 || this.TestLogNameMatch(rule.LogNames, logName);

                    // Test NOT
                    if (matched)
                    {
                        // SetDefaultValues wrote "in work hours" as 1 or 0. A rule passes only if
                        // its type is Both or the type matching the row's flag.
                        bool inWorkHours = (dataRow.GetValue("in work hours") == 1);

                        if (inWorkHours == true)
                        {
                            matched = ((rule.NOTTypeMatch == Rule.NOTTypes.eInWorkHours) || (rule.NOTTypeMatch == Rule.NOTTypes.Both));
                        }
                        else
                        {
                            matched = ((rule.NOTTypeMatch == Rule.NOTTypes.eOutOfWorkHours) || (rule.NOTTypeMatch == Rule.NOTTypes.Both));
                        }
                    }

                    // Test filter
                    if (matched)
                    {
                        FilterEvaluator filter = rule.Filter.UserData as FilterEvaluator;
                        // The evaluator was placed in UserData when the rule was loaded.
                        matched = filter.IsMatch(dataRow);
                    }

                    // Test threshold
                    if (matched)
                    {
                        if (GlobalConfig.VerboseLogging)
                        {
                            LANDETROLog.LogInfo(string.Format("Rule {0} matched, checking threshold.", rule.Name));
                        }

                        // With thresholds on, the rule fires only once enough matching rows build
                        // up. Until then matched stays false, and later rules may still take the
                        // row.
                        if (rule.ThresholdEnabled)
                        {
                            matched = false;

                            // Count mode measures its window with the row's own date and time
                            // rather than the clock.
                            DateTime eventTimeStamp = this.GetTimeStamp(dataRow);
                            // State is kept per rule id in m_thresholdData and persists across
                            // ProcessEvents calls for this processor.
                            TData tData = GetTDForRule(rule.Id);

                            switch (rule.ThresholdMode)
                            {
                                // Event number
                                case Rule.ThresoldModes.eCount:
                                    // Count mode keeps a sliding window of row timestamps. The
                                    // oldest entries are dropped until the span from the oldest to
                                    // the current row is within ThresholdInterval seconds, and the
                                    // rule fires when the window holds ThresholdOccurences
                                    // entries.
                                    if (tData.Data.Count == 0)
                                    {
                                        tData.StartTime = eventTimeStamp;
                                    }

                                    tData.Data.Add(eventTimeStamp);
                                    TimeSpan diff = eventTimeStamp - tData.StartTime;

                                    // Example with an interval of 60 and 3 occurrences: rows at 0
                                    // s, 30 s and 50 s fire on the third row and clear the window.
                                    // Rows at 0 s and 70 s leave only the 70 s entry, because 70
                                    // exceeds 60.
                                    if (diff.TotalSeconds > rule.ThresholdInterval)
                                    {
                                        do
                                        {
                                            tData.Data.RemoveAt(0);
                                            tData.StartTime = tData.Data[0];

                                            // For a non-negative interval, the current row's own
                                            // entry gives a difference of zero, which ends the
                                            // loop at the latest when it is the only entry left.
                                            diff = eventTimeStamp - tData.StartTime;
                                        }
                                        while (diff.TotalSeconds > rule.ThresholdInterval);
                                    }

                                    if (tData.Data.Count >= rule.ThresholdOccurences)
                                    {
                                        matched = true;

                                        // Firing empties the window, so the next fire needs a full
                                        // new set of rows.
                                        tData.Data.Clear();
                                    }

                                    break;

                                // Time interval
                                case Rule.ThresoldModes.eTimeInterval:
                                    // Interval mode counts rows since StartTime. MinValue marks a
                                    // rule not yet seen, and in that case the row's timestamp
                                    // becomes the start.
                                    if (tData.StartTime == DateTime.MinValue)
                                    {
                                        tData.EventCount = 0;
                                        tData.StartTime = eventTimeStamp;
                                    }

                                    tData.EventCount++;

                                    // ThresholdInterval is taken as whole seconds.
                                    TimeSpan interval = new TimeSpan(0, 0, 0, rule.ThresholdInterval);

                                    // Fires when the count reaches ThresholdOccurences, or when
                                    // StartTime lies at least the interval before the current
                                    // clock time; this is checked only when a matching row
                                    // arrives. Firing restarts the count and sets StartTime to the
                                    // clock, not the row time. Example: with 300 and 5, the fifth
                                    // row fires, or the first row arriving 300 s or more after the
                                    // start.
                                    if ((tData.StartTime <= (DateTime.Now - interval)) || (tData.EventCount >= rule.ThresholdOccurences))
                                    {
                                        matched = true;

                                        tData.EventCount = 0;
                                        tData.StartTime = DateTime.Now;
                                    }

                                    break;
                            }
                        }
                    }

                    if (matched && GlobalConfig.VerboseLogging)
                    {
                        LANDETROLog.LogInfo(string.Format("Event matched rule {0}", rule.Name));
                    }

                    ActionProfile actionProfile = rule.ActionProfile;

                    // Run action profile
                    if (matched && actionProfile == null)
                    {
                        // A rule without an action profile is treated as not matching. Its
                        // threshold state has already been updated above, and the loop moves on to
                        // the next rule.
                        matched = false;

                        if(GlobalConfig.VerboseLogging)
                        {
                            LANDETROLog.LogInfo("Action profile is null, ignoring events.");
                        }
                    }

                    if (matched)
                    {
                        // Marks the row as classified, so it is not stored as unclassified later,
                        // even when the profile does not archive it.
                        eventClassified = true;
                        PerformanceAdjust.Delay();
                        if (GlobalConfig.VerboseLogging)
                        {
                            LANDETROLog.LogInfo("Setting rule name and importance");
                        }

                        // The rule name and importance are written to the row itself, so the
                        // archived row carries the classification.
                        vRow.SetValue("rule name", rule.Name);
                        vRow.SetValue("importance", (int)rule.Classification);
                        vRow.ResetDataRow();

                        // ResetDataRow and a fresh ToDataRow let the commands and alerts built
                        // below read the row with its new rule name and importance.
                        dataRow = vRow.ToDataRow();

                        // Only high and critical classifications go to the graphics cache, with
                        // the row's event id and rebuilt timestamp.
                        if ((Rule.Classifications.eHigh == rule.Classification) || (Rule.Classifications.eCritical == rule.Classification))
                        {
                            EvtManagers.GetGraphicsCacheMgr().AddImportantEvent((int)dataRow.GetValue("event id"), GetTimeStamp(dataRow), MachineProc.MachineName, rule.Name, LogFormat, (int)rule.Classification);
                        }

                        if (actionProfile.Archive)
                        {
                            if (GlobalConfig.VerboseLogging)
                            {
                                LANDETROLog.LogInfo("Queing event for archiving.");
                            }

                            // Only profiles with Archive set add the row; a classified row whose
                            // profile does not archive it is left out of the returned list.
                            archiveEvents.Add(vRow);
                            eventStored = true;
                        }

                        if (actionProfile.RunFile)
                        {
                            // The program and its arguments are parted before the event's values go in,
                            // so that each value stays inside the argument that names it.
                            List<string> runFileParts = SplitCommandLine(actionProfile.RunFilePath);
                            // RunFilePath must yield at least one part, because the first part is
                            // taken unchanged as the program name, and no placeholders are filled
                            // in it.
                            string command = runFileParts[0];
                            // Each remaining part is passed through StringHelper.FormatString with
                            // this row, then quoted, and the quoted parts are joined by single
                            // blanks into one argument string.
                            string args = string.Join(" ", runFileParts.Skip(1).Select(arg => QuoteArgument(StringHelper.FormatString(arg, dataRow))));

                            CommandInfo ci = new CommandInfo()
                            {
                                Command = command,
                                Args = args,
                            };

                            // Queued rather than started here, so programs run only after the
                            // whole batch is classified.
                            commands.Add(ci);
                        }

                        if (actionProfile.SendEmailNotification)
                        {
                            LANDETROLog.LogInfo("Preparing email alert for event.");

                            // The node index is the number of alert fragments already queued in
                            // this batch, across all rows and alert types.
                            alertStrings.Add(CreateAlertNode(dataRow, "email", alertStrings.Count, StringHelper.ListToString<Guid>(actionProfile.EmailNotificationUsers), StringHelper.ListToString<Guid>(actionProfile.EmailNotificationGroups)));
                        }

                        if (actionProfile.SendNetMessage)
                        {
                            LANDETROLog.LogInfo("Preparing net alert for event.");

                            alertStrings.Add(CreateAlertNode(dataRow, "network", alertStrings.Count, StringHelper.ListToString<Guid>(actionProfile.NetMessageUsers), StringHelper.ListToString<Guid>(actionProfile.NetMessageGroups)));
                        }

                        if (actionProfile.SendSMSNotification)
                        {
                            LANDETROLog.LogInfo("Preparing sms alert for event.");

                            alertStrings.Add(CreateAlertNode(dataRow, "sms", alertStrings.Count, StringHelper.ListToString<Guid>(actionProfile.SmsMessageUsers), StringHelper.ListToString<Guid>(actionProfile.SmsMessageGroups)));
                        }

                        if (actionProfile.SendSNMPTrapsAlert)
                        {
                            LANDETROLog.LogInfo("Preparing snmp alert for event.");

                            // SNMP alerts carry no user or group lists.
                            alertStrings.Add(CreateAlertNode(dataRow, "snmp", alertStrings.Count, "", ""));
                        }

                        // Counts go by the winning rule's classification, one per classified row.
                        switch (rule.Classification)
                        {
                            case Rule.Classifications.eCritical:
                                pi.CriticalEvents++;
                                break;

                            case Rule.Classifications.eHigh:
                                pi.HighEvents++;
                                break;

                            case Rule.Classifications.eMedium:
                                pi.MediumEvents++;
                                break;

                            case Rule.Classifications.eLow:
                                pi.LowEvents++;
                                break;

                            case Rule.Classifications.eUnclassified:
                                pi.UnclassifiedEvents++;
                                break;

                            case Rule.Classifications.eNoise:
                                pi.NoiseEvents++;
                                break;
                        }

                        // Stops at the first winning rule, so a row triggers at most one rule's
                        // actions.
                        break; // Finish processing rules for this event
                    }
                }

                // The archived count covers rows kept by a rule's profile plus unclassified rows
                // kept under ArchiveUnclassified; classified rows that no profile archives are
                // dropped.
                if (eventStored == false)
                {
                    if (this.ArchiveUnclassified == true && eventClassified == false)
                    {
                        PerformanceAdjust.Delay();
                        // Unclassified rows kept this way get the rule name N/A and importance 0.
                        vRow.SetValue("rule name", "N/A");
                        vRow.SetValue("importance", 0);
                        archiveEvents.Add(vRow);
                        pi.ArchivedEvents++;
                    }
                }
                else
                {
                    pi.ArchivedEvents++;
                }
            } // Process all events


            #region Apply run actions and send alerts
            LANDETROLog.LogInfo("Events processed, performing actions ...");

            LANDETROLog.LogInfo(string.Format("Running {0} commands ...", commands.Count));
            // Programs start in the order their rows were classified, each with its command and
            // its joined argument string.
            foreach (CommandInfo command in commands)
            {
                Process.Start(command.Command, command.Args);
            }

            LANDETROLog.LogInfo(string.Format("Sending {0} alerts ...", alertStrings.Count));

            // All fragments are concatenated into one payload and sent in a single ProcessData
            // call; when ServiceProvider.LastSp is null, nothing is sent.
            if (alertStrings.Count > 0)
            {
                StringBuilder finalString = new StringBuilder();

                foreach (string str in alertStrings)
                {
                    finalString.Append(str);
                }

                if (ServiceProvider.LastSp != null)
                {
                    PerformanceAdjust.Delay();
                    ServiceProvider.LastSp.ProcessData("TextSendAlert", finalString.ToString(), false, "Logic Processor", false);
                }
            }

            LANDETROLog.LogInfo("Sending monitor messages ...");

            // Each path that returns sends this report, so every batch gets one initial and one
            // final monitor message.
            SendFinalMonitorMessage(pi);

            PerformanceAdjust.Delay();
            LANDETROLog.LogInfo(string.Format("Events processed succesfully, returning {0} events for archiving", archiveEvents.Count));

            return archiveEvents;

            #endregion
        }

        #region Threshold logic

        /// <summary>
        /// Threshold data (timestamp/#events)
        /// </summary>
        private class TData
        {
            /// <summary>
            /// EventCount and StartTime serve interval mode; Data together with StartTime serves
            /// count mode, where StartTime tracks the oldest entry.
            /// </summary>
            public Int32 EventCount = 0;
            public List<DateTime> Data = new List<DateTime>();
            public DateTime StartTime = DateTime.MinValue;
        }

        /// <summary>
        /// Generate/retrieve threshold data for given rule
        /// </summary>
        /// <param name="ruleId">Rule unique identifier</param>
        /// <returns>TData class instance</returns>
        private TData GetTDForRule(Guid ruleId)
        {
            // Created on first use for a rule id and kept for the lifetime of the processor.
            if (!m_thresholdData.ContainsKey(ruleId))
            {
                m_thresholdData[ruleId] = new TData();
            }

            return m_thresholdData[ruleId];
        }

        #endregion

        #region Set default values

        /// <summary>
        /// Set default values
        /// </summary>
        /// <param name="events"></param>
        private void SetDefaultValues(List<DRow> events)
        {
            LANDETROLog.LogInfo("Setting in work hours, importance and rule name");

            // Each row is handled in its own try block, so a row that fails is logged and left as
            // it was while the rest still get their defaults.
            foreach (DRow events_row in events)
            {
                try
                {
                    bool inWorkHours = this.GetInWorkHours(events_row);
                    events_row.SetValue("in work hours", inWorkHours ? 1 : 0);
                    events_row.SetValue("importance", 0);
                    events_row.SetValue("rule name", "");
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogExceptionEx("Unable to set rule, importance or in work hour: ", ex);
                }
            }
        }

        /// <summary>
        /// Builds the timestamp from the date part of the "date" column and the hour, minute and
        /// second of the "time" column, dropping milliseconds. On any failure it logs and returns
        /// DateTime.MinValue. This overload converts the raw DRow values with ByteConverter.
        /// </summary>
        private DateTime GetTimeStamp(DRow evt)
        {
            try
            {
                DateTime tmpDate = ByteConverter.ToDateTime(evt.GetValue("date"));
                DateTime tmpTime = ByteConverter.ToDateTime(evt.GetValue("time"));
                return new DateTime(tmpDate.Year, tmpDate.Month, tmpDate.Day, tmpTime.Hour, tmpTime.Minute, tmpTime.Second);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Unable to get timestamp, returning min value");
                LANDETROLog.LogException(ex);

                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Works like the DRow overload, but reads DateTime values already typed in a DataRow.
        /// </summary>
        private DateTime GetTimeStamp(DataRow evt)
        {
            try
            {
                DateTime tmpDate = (DateTime)evt.GetValue("date");
                DateTime tmpTime = (DateTime)evt.GetValue("time");
                return new DateTime(tmpDate.Year, tmpDate.Month, tmpDate.Day, tmpTime.Hour, tmpTime.Minute, tmpTime.Second);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Unable to get timestamp, returning min value");
                LANDETROLog.LogException(ex);

                return DateTime.MinValue;
            }
        }

        private bool GetInWorkHours(DRow evt)
        {
            try
            {
                DateTime currentTime = this.GetTimeStamp(evt);
                // DayOfWeek runs from Sunday 0 to Saturday 6; subtracting one and wrapping gives
                // Monday 0 to Sunday 6, the day index used for the NOTEncoder lookup.
                int dayOfWeek = (int)currentTime.DayOfWeek;
                --dayOfWeek;

                if (dayOfWeek < 0)
                {
                    dayOfWeek += 7;
                }

                int hourOfDay = currentTime.Hour;
                // Hours 0 to 23 become 1 to 24 for the lookup. For example, Sunday 23:30 looks up
                // [6, 24] and Monday 00:15 looks up [0, 1].
                ++hourOfDay;

                if (hourOfDay > 24)
                {
                    hourOfDay = 1;
                }

                // Any failure, including one in the lookup, is caught and logged, and the row then
                // counts as out of work hours.
                return this.NOTEncoder[dayOfWeek, hourOfDay];
            }
            catch (Exception ex)
            {
                LANDETROLog.LogInfo("Unable to determine if is in working hours, returning false");
                LANDETROLog.LogException(ex);

                return false;
            }
        }

        /// <summary>
        /// Uses the same day and hour mapping as the DRow overload, for a DataRow.
        /// </summary>
        private bool GetInWorkHours(DataRow evt)
        {
            try
            {
                DateTime currentTime = this.GetTimeStamp(evt);
                int dayOfWeek = (int)currentTime.DayOfWeek;
                --dayOfWeek;

                if (dayOfWeek < 0)
                {
                    dayOfWeek += 7;
                }

                int hourOfDay = currentTime.Hour ;
                ++hourOfDay; 

                if (hourOfDay > 24)
                {
                    hourOfDay = 1;
                }

                return this.NOTEncoder[dayOfWeek, hourOfDay];
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Unable to determine if is in working hours, returning false");
                LANDETROLog.LogException(ex);

                return false;
            }
        }

        #endregion

        #region Alert contents

        /// <summary>
        /// Create alert node
        /// </summary>
        /// <param name="evt">Event</param>
        /// <param name="alertType">Alert type</param>
        /// <param name="nodeIndex">node index in the alert profile</param>
        /// <param name="users">List with users</param>
        /// <param name="groups">List with groups</param>
        /// <returns>Executable alert node</returns>
        private string CreateAlertNode(DataRow evt, string alertType, Int32 nodeIndex, string users, string groups)
        {
            // Builds one alert fragment as text. On any failure, including a log format with no
            // entry in StringHelper.AlertsInfo, it logs and returns an empty string, which the
            // caller still queues.
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("<alert type=\"{0}\">\n", alertType));

                string logFormat = (string)evt.GetValue("log format");

                LANDETROLog.LogInfo(string.Format("Creating {0} alert for log format {1}", alertType, logFormat));

                // Alert templates are chosen by the row's own "log format" column rather than by
                // this processor's LogFormat.
                StringHelper.AlertingInfo aInfo = StringHelper.AlertsInfo[logFormat];

                switch (alertType)
                {
                    case "email":
                        // Only email nodes carry nodeIndex.
                        sb.Append(string.Format("<nodeIndex>{0}</nodeIndex>\n", nodeIndex));
                        // Subject and body texts sit in CDATA sections, so they are not
                        // XML-escaped.
                        sb.Append(string.Format("<message_subject><![CDATA[{0}]]></message_subject>\n", StringHelper.FormatString(aInfo.EmailSubject, evt)));
                        sb.Append(string.Format("<send_html_email>{0}</send_html_email>", aInfo.SendHtmlEmail));
                        sb.Append(string.Format("<body><![CDATA[{0}]]></body>\n", StringHelper.FormatString(aInfo.EmailMessage, evt)));
                        break;

                    case "network":
                        sb.Append(string.Format("<body><![CDATA[{0}]]></body>\n", StringHelper.FormatString(aInfo.NetMessage, evt)));
                        break;

                    case "sms":
                        sb.Append(string.Format("<body><![CDATA[{0}]]></body>\n", StringHelper.FormatString(aInfo.SmsMessage, evt)));
                        break;

                    case "snmp":
                        sb.Append(string.Format("<body><![CDATA[{0}]]></body>\n", StringHelper.FormatString(aInfo.SnmpMessage, evt)));
                        sb.Append(string.Format("<logType>{0}</logType>\n", logFormat));
                        sb.Append("<fields>\n");

                        // SNMP alerts list every column of the row, replacing an integer value
                        // with its configured display text where FilteringConfig has one. Names
                        // and values are escaped with SecurityElement.Escape because they sit
                        // outside CDATA.
                        foreach (string key in evt.ColNameToValuesMap.Keys)
                        {
                            DataValue dataVal = evt.GetValue(key);
                            string val = "";

                            if (dataVal.IsInteger)
                            {
                                if (selmcrmi.FilteringConfig.FilteringConfig.HasDisplayValue(key, dataVal.ToString()))
                                {
                                    val = selmcrmi.FilteringConfig.FilteringConfig.GetDisplayValue(key, dataVal.ToString());
                                }
                                else
                                {
                                    val = dataVal.ToString();
                                }
                            }
                            else
                            {
                                val = dataVal.ToString();
                            }

                            sb.Append(string.Format("<field>"));
                            sb.Append(string.Format("<name>{0}</name>", SecurityElement.Escape(key)));
                            sb.Append(string.Format("<value>{0}</value>", SecurityElement.Escape(val)));
                            sb.Append(string.Format("</field>\n"));
                        }

                        sb.Append(string.Format("</fields>\n"));
                        break;
                }

                /// Alert the users and groups
                sb.Append(string.Format("<users>{0}</users>", users));
                // The user and group lists are appended as the caller passed them, for every alert
                // type.
                sb.Append(string.Format("<groups>{0}</groups>", groups));
                sb.Append("</alert>");
                return sb.ToString();
            }
            catch (Exception ex)
            {
                LANDETROLog.LogExceptionEx("Cannot create alerting node: ", ex);
                return "";
            }
        }

        #endregion

        
        /// <summary>
        /// Structure to hold processed events info
        /// </summary>
        class ProcessedEventsInfo
        {
            /// <summary>
            /// Counts classified rows by the winning rule's classification; each row counts in at
            /// most one of these six fields.
            /// </summary>
            public Int32 CriticalEvents = 0;
            public Int32 HighEvents = 0;
            public Int32 MediumEvents = 0;
            public Int32 LowEvents = 0;
            public Int32 UnclassifiedEvents = 0;
            public Int32 NoiseEvents = 0;

            /// <summary>
            /// SendFinalMonitorMessage uses ArchivedEvents for both the archived figure and the
            /// rejected figure.
            /// </summary>
            public Int32 ArchivedEvents = 0;
            public Int32 IgnoredEvents = 0;
            public Int32 ProcessedEvents = 0;
        }

        /// <summary>
        /// Structure to commands to be executed
        /// </summary>
        struct CommandInfo
        {
            /// <summary>
            /// Command is the program name taken unchanged from the profile; Args is the already
            /// quoted argument string.
            /// </summary>
            public string Command;
            public string Args;
        }
    }
}
