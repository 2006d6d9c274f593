namespace monitorop.MonitorData
{
    public enum MessageType { Error, Warning, Information }
    public enum MessageSource { 
        ProcessorService, 
        DatabaseModule, 
        EvtCollector, 
        W3CCollector, 
        SyslogCollector,
        EnterpriseMaintenance,
        OracleAuditCollector,
        SqlServerAuditCollector,
        SNMPTrapsServer
    }
}
