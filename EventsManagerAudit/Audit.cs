using System;
using System.Collections.Generic;
using System.IO;
using DLibCommon.Row;
using DLibConnector;
using selmcrmi;

namespace EventsManagerAudit
{
    /// <summary>
    /// Categories of the audit entries LogInfoDB writes.
    /// </summary>
    public static class AuditCategories
    {
        public const int CUSTOM_LOG_ADD = 3;
        public const int CUSTOM_LOG_DELETE = 4;
        public const int CUSTOM_LOG_UPDATE = 5;
    }

    public static class AuditObject
    {
        public const int OBJECT = 3;
    }

    /// <summary>
    /// The console's audit trail of configuration changes: LogInfo adds a line to
    /// DebugLogs\audit.csv, LogInfoDB an event to the main event database.
    /// </summary>
    public static class Audit
    {
        public static void LogInfo(string format, string arg)
        {
            Write("audit.csv", string.Format(format, arg));
        }

        /// <summary>
        /// Adds an event of log format "audit", log name "EventsManager" to the events table of
        /// the main database: the category as its event id, the text as its message, the user as
        /// its source, unclassified (importance 0). A database that can't be reached is logged;
        /// the caller goes on.
        /// </summary>
        public static void LogInfoDB(int category, string text)
        {
            try
            {
                List<DRow> rows = DLibAPI.MainDBaseCreateNRows("events", 1);
                rows[0].SetValue("date", DateTime.Today);
                rows[0].SetValue("time", DateTime.Now);
                rows[0].SetValue("monitored machine", Environment.MachineName);
                rows[0].SetValue("log format", "audit");
                rows[0].SetValue("log name", "EventsManager");
                rows[0].SetValue("event id", category);
                rows[0].SetValue("importance", 0);
                rows[0].SetValue("source", Environment.UserName);
                rows[0].SetValue("message", text);
                if (!DLibAPI.MainDBaseInsertNRows("events", rows))
                    LANDETROLog.LogError("Audit event not written: {0}", text);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Audit event not written: {0}, {1}", text, ex.Message);
            }
        }

        /// <summary>
        /// Appends a line "local time","user","text" to a file of the logs folder.
        /// </summary>
        internal static void Write(string fileName, string text)
        {
            string line = string.Format("\"{0:yyyy-MM-dd HH:mm:ss}\",\"{1}\",\"{2}\"{3}",
                DateTime.Now, Environment.UserName, (text ?? "").Replace("\"", "\"\""), Environment.NewLine);
            try
            {
                Directory.CreateDirectory(Config.DebugFolder);
                lock (typeof(Audit))
                    File.AppendAllText(Path.Combine(Config.DebugFolder, fileName), line);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Audit entry not written: {0}", ex.Message);
            }
        }
    }

    /// <summary>
    /// What the user does in the console (pages selected and left, dialogs' actions), one line
    /// per operation in DebugLogs\auditoperations.csv.
    /// </summary>
    public static class AuditOperation
    {
        public static void LogInfo(string operation, string detail = "")
        {
            Audit.Write("auditoperations.csv", string.IsNullOrEmpty(detail) ? operation : operation + " " + detail);
        }
    }
}
