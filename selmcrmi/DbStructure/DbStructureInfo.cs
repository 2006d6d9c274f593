using System;
using System.Collections.Generic;

namespace selmcrmi.DbStructure
{
    public enum LogType
    {
        // Windows event logs (Application, Security, System, ...).
        EventLog = 1,
        LT_EventLog = EventLog,
        LT_EventLogVista = 2,
        LT_ActiveMonitoring = 3,
        LT_Syslog = 4,
        LT_SNMPTrap = 5,
        LT_W3C = 6,
        LT_SQLAudit = 9,
        LT_OracleAudit = 10,
        // Custom event logs; the extended custom logs, (LogType)8, share their index sequence.
        ltCustom = 7,
        Custom = ltCustom,
        CustomLog = ltCustom,
        CustomAppLog = 8
    }

    /// <summary>
    /// A log whose events the database keeps: the log's name, the table its events go to and its
    /// index among the logs of its type.
    /// </summary>
    public class LogTableInfo
    {
        public Guid Id { get; set; }
        public string LogName { get; set; }
        public string DisplayString { get; set; }
        public string TableName { get; set; }
        public LogType Type { get; set; }
        public int Index { get; set; }
    }

    /// <summary>
    /// The logs the database knows, kept in the settings object "ESM Settings.Db Structure" with
    /// one child per log id (values LogName, DisplayString, TableName, Type, Index). Every change
    /// is written at once.
    /// </summary>
    public static class DbStructureInfo
    {
        private static DObj Logs
        {
            get { return ConfigMgr.GetObject("ESM Settings.Db Structure"); }
        }

        public static List<LogTableInfo> GetLogTablesInfo(LogType type)
        {
            List<LogTableInfo> logs = new List<LogTableInfo>();
            foreach (KeyValuePair<string, DObj> log in Logs.Objs)
            {
                if (log.Value.Get("Type", 0) == (int)type)
                    logs.Add(ToLogTableInfo(log.Key, log.Value));
            }
            return logs;
        }

        /// <summary>
        /// The log with this id; an empty LogTableInfo when there is none.
        /// </summary>
        public static LogTableInfo GetLogTableInfoById(Guid id)
        {
            DObj log;
            if (!Logs.Objs.TryGetValue(id.ToString(), out log))
                return new LogTableInfo();
            return ToLogTableInfo(id.ToString(), log);
        }

        /// <summary>
        /// The highest index of the logs of this type, 0 when there are none.
        /// </summary>
        public static int GetMaxIndexForType(LogType type)
        {
            int max = 0;
            foreach (LogTableInfo log in GetLogTablesInfo(type))
                max = Math.Max(max, log.Index);
            return max;
        }

        /// <summary>
        /// Stores a new log under a new id, which the info then carries.
        /// </summary>
        public static void AddLogTableInfo(LogTableInfo info)
        {
            info.Id = Guid.NewGuid();
            UpdateLogTableInfo(info);
        }

        public static void UpdateLogTableInfo(LogTableInfo info)
        {
            DObj log = Logs.GetObj(info.Id.ToString());
            log.Set("LogName", info.LogName);
            log.Set("DisplayString", info.DisplayString);
            log.Set("TableName", info.TableName);
            log.Set("Type", (int)info.Type);
            log.Set("Index", info.Index);
            ConfigMgr.FlushSettings();
        }

        public static void DeleteLogTableInfo(LogTableInfo info)
        {
            if (Logs.Objs.Remove(info.Id.ToString()))
            {
                Logs.MarkModified();
                ConfigMgr.FlushSettings();
            }
        }

        private static LogTableInfo ToLogTableInfo(string id, DObj log)
        {
            return new LogTableInfo()
            {
                Id = new Guid(id),
                LogName = log.Get("LogName", ""),
                DisplayString = log.Get("DisplayString", ""),
                TableName = log.Get("TableName", ""),
                Type = (LogType)log.Get("Type", 0),
                Index = log.Get("Index", 0)
            };
        }
    }
}
