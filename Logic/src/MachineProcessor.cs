/*
 * Decides, for one monitored machine, which log format handlers its events go to, or that all its
 * events are dropped. Initialize looks the machine up in the computer settings and the SQL server
 * audit settings. It builds one LogFormatProcessor per log format of each kind found, each with
 * its own settings and time encoder. It marks the machine IgnoreAll when neither kind is found or
 * both are disabled. ProcessEvents then sends a whole batch to the handler for the log format of
 * its first row.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DLibCommon.Row;
using DTable = DLibCommon.Interfaces.IDTable;
using selmcrmi;
using selmcrmi.Performance;
using DLibConnector;
using DLibCommon;
using DLibCommon.FilterEval;
using Utils = DLibCommon.Utils;
using ComputersSettings = selmcrmi.ComputersSettings;
using SQLServerAudit = selmcrmi.SQLServerAudit;
using ProfilesSettings = selmcrmi.ProfilesSettings;

namespace Logic
{
    class MachineProcessor
    {
        /// <summary>
        /// Formats that get a handler when the machine appears in the computer settings; these
        /// handlers are initialized from the computer and its group.
        /// </summary>
        public static string[] COMPUTER_LOG_FORMATS = new string[] { "windows", "syslog", "text", "snmp" };
        public static string[] SQL_LOG_FORMATS = new string[] { "sql", "oracle" };
        public static string[] SERVER_LOG_FORMATS = new string[] { "sql", "snmp", "syslog", "oracle" };

        public string MachineName { get; set; }

        /// <summary>
        /// Handlers keyed by lower-cased log format name, filled only by Initialize.
        /// </summary>
        Dictionary<string, LogFormatProcessor> m_logFormatProcessor = new Dictionary<string, LogFormatProcessor>();
        public bool IgnoreAll { get; set; }

        /// <summary>
        /// One encoder per settings kind, built from that group's normal operation time and shared
        /// by every handler of that kind.
        /// </summary>
        NormalOpTimeEncoder CompNOTEncoder { get; set; }
        NormalOpTimeEncoder SQLNOTEncoder { get; set; }

        public void Initialize()
        {
            //
            // Get log processors
            //
            ComputersSettings.ComputersManager compMgr = new ComputersSettings.ComputersManager();
            SQLServerAudit.SQLServerAuditSettings sqlSettings = SQLServerAudit.SQLServerAuditSettingsMgr.LoadSettings();
            ComputersSettings.ComputerInfo compInfo = compMgr.GetComputerByName(this.MachineName);
            SQLServerAudit.SQLServerInfo sqlInfo = sqlSettings.LookupServerByName(this.MachineName);

            LANDETROLog.LogInfo("Computer settings loaded.");
            // A name found in neither settings store gets no handlers, so ProcessEvents drops all
            // its events.
            if (compInfo == null && sqlInfo == null)
            {
                LANDETROLog.LogInfo("No computer found, ignoring events.");
                this.IgnoreAll = true;
                return;
            }

            ComputersSettings.ComputerGroupInfo compGrp = null;
            SQLServerAudit.SQLGroupInfo sqlGrp = null;

            bool compEnabled = false;
            bool sqlEnabled = false;

            List<string> formatList = new List<string>();

            // Computer formats enter the list only here, so whenever a computer format handler
            // exists, compInfo, compGrp and CompNOTEncoder are set for it.
            if (compInfo != null)
            {
                LANDETROLog.LogInfo("Initializing for computer.");
                formatList.AddRange(COMPUTER_LOG_FORMATS);
                //
                // Get computer enabled status
                //
                compGrp = compMgr.GetGroup(compInfo.GroupId);
                CompNOTEncoder = new NormalOpTimeEncoder(compGrp.NormalOperationTime);
                // A computer counts as enabled only when both it and its group are enabled.
                compEnabled = compInfo.Enabled && compGrp.Enabled;
            }

            if (sqlInfo != null)
            {
                LANDETROLog.LogInfo("Initializing for sql server.");
                formatList.AddRange(SQL_LOG_FORMATS);
                //
                // Get sql server enabled status
                //
                sqlGrp = sqlSettings.LookupGroupByServerName(sqlInfo.Name);
                SQLNOTEncoder = new NormalOpTimeEncoder(sqlGrp.NormalOperationTime);
                sqlEnabled = sqlInfo.Enabled && sqlGrp.Enabled;
            }

            // Being enabled on either side is enough, and then handlers are built for the formats
            // of both sides; only when both are disabled are all events ignored.
            if (!sqlEnabled && !compEnabled)
            {
                LANDETROLog.LogInfo("Computer/sql server disabled, ignoring events.");
                this.IgnoreAll = true;
                return;
            }

            // Runs after both lookups, so each handler gets the encoder of its own kind.
            foreach(string logFormat in formatList)
            {
                LANDETROLog.LogInfo("Processing log source {0}", logFormat);
                m_logFormatProcessor[logFormat] = new LogFormatProcessor()
                {
                    LogFormat = logFormat,
                    MachineProc = this,
                    ArchiveUnclassified = ProfilesSettings.ProfilesManager.ArchiveUnclassified()
                };
                // Any format outside COMPUTER_LOG_FORMATS is one of the SQL formats, which enter
                // the list only when sqlInfo is not null.
                if (COMPUTER_LOG_FORMATS.Contains(logFormat))
                {
                    m_logFormatProcessor[logFormat].InitializeForComputer(compInfo, compGrp);
                    m_logFormatProcessor[logFormat].NOTEncoder = this.CompNOTEncoder;
                }
                else
                {
                    m_logFormatProcessor[logFormat].InitializeForSQLServer(sqlInfo, sqlGrp);
                    m_logFormatProcessor[logFormat].NOTEncoder = this.SQLNOTEncoder;
                }
            }
        }

        /// <summary>
        /// Will try to invoke the log format processor
        /// </summary>
        public List<DRow> ProcessEvents(List<DRow> events)
        {
            PerformanceAdjust.Delay();

            // An empty batch is returned as-is, without checking IgnoreAll.
            if (events.Count == 0)
            {
                return events;
            }

            if (!this.IgnoreAll)
            {
                PerformanceAdjust.Delay();
                LANDETROLog.LogInfo("We have {0} events and IgnoreAll is false", events.Count);
                string logFormat = "";
                //
                // Get the log format
                //
                try
                {
                    // The first row's format is used for the whole batch; a failed read leaves
                    // logFormat at its initial value, which matches no handler name.
                    logFormat = ByteConverter.ToString(events[0].GetValue("log format")).ToLowerInvariant();
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("Unable to retreive log format, events will be ignored - this should not happen !!!!");
                    LANDETROLog.LogException(ex);
                }
                //
                // Check if we have a processor for it
                //
                if (m_logFormatProcessor.ContainsKey(logFormat))
                {
                    // The handler's output list is what LogicProcessor stores.
                    PerformanceAdjust.Delay();
                    LANDETROLog.LogInfo("Log format processor found for {0} - processing.", logFormat);
                    return m_logFormatProcessor[logFormat].ProcessEvents(events);
                }
            }

            LANDETROLog.LogError("All events are beeing ignored for machine {0}", this.MachineName);
            // An empty result makes LogicProcessor skip storing and report success, so dropped
            // events do not count as failures.
            return new List<DRow>();
        }
    }
}
