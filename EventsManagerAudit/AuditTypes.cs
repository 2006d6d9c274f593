namespace EventsManagerAudit
{
    /// <summary>
    /// Categories (event ids) of the audit events of the event sources page: something added,
    /// changed or deleted.
    /// </summary>
    public enum EventType
    {
        Add = 10,
        Update = 11,
        Delete = 12
    }

    /// <summary>
    /// Categories of audit events of single actions.
    /// </summary>
    public static class AuditActions
    {
        public const int cAddComputer = 13;
    }
}
