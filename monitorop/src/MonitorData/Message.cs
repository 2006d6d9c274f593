/*
 * Defines the serializable message that the monitor passes to its observers, its statistics writer
 * and the email batcher, along with the type and source enums it carries. Both enums give several
 * spellings one underlying value, so comparisons and switches treat an alias exactly like the
 * value it names. Message itself only holds data; its one piece of logic is the default for its
 * timestamp.
 */
using System;

namespace monitorop.MonitorData
{
    // One value per meaning; the other spellings that callers use name the same value.
    public enum MessageType {
        Error,
        Warning,
        Information,
        ERROR = Error,
        Critical = Error,
        critical = Error,
        Info = Information,
        informational = Information
    }
    /// <summary>
    /// Sources are numbered 0 to 8 in order, and each alias below equals one of them. For example,
    /// Collector compares equal to EvtCollector, and Oracle compares equal to OracleAuditCollector.
    /// </summary>
    public enum MessageSource { 
        ProcessorService, 
        DatabaseModule, 
        EvtCollector, 
        W3CCollector, 
        SyslogCollector,
        EnterpriseMaintenance,
        OracleAuditCollector,
        SqlServerAuditCollector,
        SNMPTrapsServer,
        FROMPROCESSOR = ProcessorService,
        Logic = ProcessorService,
        Collector = EvtCollector,
        MonitorPlugin = W3CCollector,
        Syslog = SyslogCollector,
        Oracle = OracleAuditCollector,
        oraCollector = OracleAuditCollector,
        Sql = SqlServerAuditCollector,
        SNMPTrap = SNMPTrapsServer
    }

    /// <summary>
    /// A notice for the monitor: what happened (MessageText, Type), where (Machine, LogName, JobId),
    /// who sent it (Source) and when (TimeStamp: when it is made, unless its sender sets another).
    /// </summary>
    [Serializable]
    public class Message
    {
        public Message()
        {
        }

        string m_jobId;

        public string JobId
        {
            get { return m_jobId; }
            set { m_jobId = value; }
        }

        string m_logName;

        public string LogName
        {
            get { return m_logName; }
            set { m_logName = value; }
        }

        string m_machine;

        public string Machine
        {
            get { return m_machine; }
            set { m_machine = value; }
        }

        string m_messageText;

        public string MessageText
        {
            get { return m_messageText; }
            set { m_messageText = value; }
        }

        MessageSource m_source;

        public MessageSource Source
        {
            get { return m_source; }
            set { m_source = value; }
        }

        /// <summary>
        /// Local time, not UTC. It is the first field MessageSender prints on each line of an
        /// email.
        /// </summary>
        DateTime m_timeStamp = DateTime.Now;

        public DateTime TimeStamp
        {
            get { return m_timeStamp; }
            set { m_timeStamp = value; }
        }

        MessageType m_type;

        public MessageType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
    }
}
