using System;
using System.IO;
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
    /// DebugLogs\audit.csv.
    /// </summary>
    public static class Audit
    {
        public static void LogInfo(string format, string arg)
        {
            Write("audit.csv", string.Format(format, arg));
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
