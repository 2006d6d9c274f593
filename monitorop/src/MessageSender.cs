/*
 * Collects error messages and sends them in batches as one HTML email to the members of the
 * EventsManagerAdministrators group. MonitorDataManager's processing thread queues messages with
 * AddMessage and calls ProcessMessages on every pass. A batch goes out once 100 messages are
 * waiting or 100 seconds have passed since the last send, and each message becomes one line of the
 * body. The list takes no lock because both calls come from that one thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using monitorop.MonitorData;

namespace monitorop
{
    class MessageSender
    {
        const int SendInterval = 100; //seconds
        const int MaxMessages = 100;

        /// <summary>
        /// Pending messages, emptied each time a batch is built.
        /// </summary>
        List<Message> m_messages;
        /// <summary>
        /// Start of the current send interval. It is reset after every check that falls due, even
        /// when there was nothing to send.
        /// </summary>
        DateTime m_lastSendTime;
        ServiceProvider m_sp;
        private selmcrmi.ResStrings m_strings;

        public MessageSender(ServiceProvider sp)
        {
            m_messages = new List<monitorop.MonitorData.Message>();
            m_lastSendTime = DateTime.Now;
            m_sp = sp;

            m_strings = new selmcrmi.ResStrings();
            m_strings.SetModule("monitor");
        }

        public void AddMessage(Message message)
        {
            m_messages.Add(message);
        }

        /// <summary>
        /// Gives a localized label for the two sources the processing thread emails. Every other
        /// source, aliases included, gets the IDS_MS_NA text.
        /// </summary>
        private string getSourceString(MessageSource source)
        {
            switch (source)
            {
                case MessageSource.DatabaseModule:
                    return m_strings.GetString("IDS_MS_TYPE_DATABASE");
                case MessageSource.EnterpriseMaintenance:
                    return m_strings.GetString("IDS_MS_TYPE_MAINTENANCE");
                default:
                    return m_strings.GetString("IDS_MS_NA");
            }
        }
        public void ProcessMessages()
        {
            try
            {
                TimeSpan diff = DateTime.Now - m_lastSendTime;
                // Due when either limit is reached. For example, 3 messages waiting after 100
                // seconds, or 100 messages after 20 seconds, both trigger the check.
                if (m_messages.Count >= MaxMessages || diff.TotalSeconds >= SendInterval) {
                    if (m_messages.Count > 0) {
                        string content = "";
                        foreach (Message msg in m_messages) {
                            string msgString =
                                string.Format("{0} {1} {2} {3}",
                                    msg.TimeStamp,
                                    getSourceString(msg.Source),
                                    msg.JobId,
                                    msg.MessageText);
                            // Each message becomes "timestamp label jobId text", and the line
                            // break tag ends the line in the HTML body.
                            content += msgString + "<br />";
                        }
                        m_messages.Clear();

                        selmcrmi.UsersSettings.UsersManager um = new selmcrmi.UsersSettings.UsersManager();
                        selmcrmi.UsersSettings.Group g = um.GetGroupByName("EventsManagerAdministrators");

                        AlerterDataProtocols.SendEmailAlert email = new AlerterDataProtocols.SendEmailAlert();
                        email.GroupsIds.Add(g.Id);
                        email.MessageSubject = m_strings.GetString("IDS_MS_EMAIL_SUBJECT");
                        email.MessageBody = content;
                        email.SendHtmlEmail = true;
                        m_sp.ProcessData("SendEmailAlert", email, false, "monitor", false);
                    }
                    // Reached only when nothing above threw, so after a caught exception the next
                    // call is due again at once.
                    m_lastSendTime = DateTime.Now;
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogException(e);
            }
        }
    }
}
