using selmcrmi.FilteringConfig;

namespace selmcrmi.SyslogInfo
{
    /// <summary>
    /// The names of the syslog facilities and severities (RFC 5424), registered as the display
    /// values of the events' "facility" and "severity" columns, so that alerts and the browser
    /// show the names instead of the numbers.
    /// </summary>
    public class SyslogInfoManager
    {
        public static readonly string[] Facilities = { "kernel", "user", "mail", "daemon", "auth", "syslog", "lpr", "news",
            "uucp", "cron", "authpriv", "ftp", "ntp", "security", "console", "solaris-cron",
            "local0", "local1", "local2", "local3", "local4", "local5", "local6", "local7" };

        public static readonly string[] Severities = { "emergency", "alert", "critical", "error", "warning", "notice",
            "informational", "debug" };

        public void LoadFacilityData()
        {
            Register("facility", Facilities);
        }

        public void LoadSeverityData()
        {
            Register("severity", Severities);
        }

        private static void Register(string column, string[] names)
        {
            DisplayValues values = new DisplayValues();
            for (int i = 0; i < names.Length; i++)
                values.ValuesMap.Add(new StringPair { Key = i.ToString(), Value = names[i] });
            lock (FilteringConfig.FilteringConfig.DisplayValues)
                FilteringConfig.FilteringConfig.DisplayValues[column] = values;
        }
    }
}
