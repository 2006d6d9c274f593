/*
 * Defines a serializable report for one machine: how many messages arrived, were rejected and were
 * archived, plus a source and a timestamp. The processing thread passes it unchanged to each
 * observer's OnSyslogMessagesInfo, and it holds no logic.
 */
using System;

namespace monitorop.MonitorData
{
    [Serializable]
    public class ServerMessageInfo
    {
        public ServerMessageInfo() { }

        /// <summary>
        /// Unlike Message, this has no default clock value. If it is never set, it reads as
        /// DateTime.MinValue.
        /// </summary>
        DateTime m_timeStamp;

        public DateTime TimeStamp
        {
            get { return m_timeStamp; }
            set { m_timeStamp = value; }
        }

        string m_machine;

        public string Machine
        {
            get { return m_machine; }
            set { m_machine = value; }
        }

        int m_messagesRejected;

        public int MessagesRejected
        {
            get { return m_messagesRejected; }
            set { m_messagesRejected = value; }
        }

        int m_messagesCount;

        public int MessagesCount
        {
            get { return m_messagesCount; }
            set { m_messagesCount = value; }
        }

        int m_archivedMessagesCount;

        public int ArchivedMessagesCount
        {
            get { return m_archivedMessagesCount; }
            set { m_archivedMessagesCount = value; }
        }

        /// <summary>
        /// If it is never set, it reads as ProcessorService, the enum's zero value.
        /// </summary>
        MessageSource m_source;

        public MessageSource Source
        {
            get { return m_source; }
            set { m_source = value; }
        }

        }
}
