/*
 * Holds one alert to be sent: its recipients, subject, body, delivery kind, files to attach, named
 * string fields and a log type. The lists and the dictionary are created once and are exposed only
 * through getters, so callers fill them in place rather than replace them.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;

namespace Alerter
{
    public class AlerterMsg
    {
        private List<Recipient> m_recipientList;
        private string m_messageBody;
        private string m_messageSubject;
        private MessageType m_type;
        /// <summary>
        /// Created at its declaration rather than in the constructor, and starts empty.
        /// </summary>
        private List<string> m_filesToAttach = new List<string>();
        private bool m_isPlainText;
        private Dictionary<string, string> m_fields;
        private string m_logType;

        /// <summary>
        /// Backed by int, so mtEmail is 0, which is also the value of Type when it is never set.
        /// </summary>
        public enum MessageType : int
        {
            mtEmail,
            mtNetwork,
            mtSMS,
            mtSNMPTrap
        }
        public AlerterMsg()
        {
            m_recipientList = new List<Recipient>();
            m_fields = new Dictionary<string, string>();
            // Messages count as plain text unless a caller sets IsPlainText to false.
            m_isPlainText = true;
        }

        public List<Recipient> RecipientList
        {
            get { return m_recipientList; }
        }

        public string MessageBody
        {
            get { return m_messageBody; }
            set { m_messageBody = value; }
        }

        public MessageType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public string MessageSubject
        {
            get { return m_messageSubject; }
            set { m_messageSubject = value; }
        }

        public bool IsPlainText
        {
            get { return m_isPlainText; }
            set { m_isPlainText = value; }
        }

        public Dictionary<string, string> Fields
        {
            get { return m_fields; }
        }

        public string LogType
        {
            get { return m_logType; }
            set { m_logType = value; }
        }

        public List<string> FilesToAttach
        {
            get { return m_filesToAttach; }
        }
    }
}
