namespace Monitor
{
    /// <summary>
    /// The kinds of event source a computer or its group is set to monitor.
    /// </summary>
    public enum MonitoringConsoleItemType
    {
        WindowsEventLogs,
        W3CLogs,
        Syslog,
        SnmpTraps,
        Checks
    }
}
