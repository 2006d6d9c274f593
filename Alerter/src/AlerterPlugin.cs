using System;
using System.Collections.Generic;
using System.Xml;
using AlerterDataProtocols;
using SelmInterface;
using selmcrmi.UsersSettings;

namespace Alerter
{
    /// <summary>
    /// The processor service's alerting plug-in (listed in opspdependencies.dep).
    /// "TextSendAlert" takes the alert XML that the rules, the synchronizer and the licence checks
    /// write: one or more &lt;alert type="email"&gt; nodes, each with &lt;users&gt; and &lt;groups&gt;
    /// (ids separated by commas), &lt;message_subject&gt;, &lt;body&gt; and &lt;send_html_email&gt;;
    /// alerts of the other types (network, sms, snmp) have no sender here and are skipped.
    /// "SendEmailAlert" takes an AlerterDataProtocols.SendEmailAlert. Each alert becomes one
    /// AlerterMsg to the e-mail addresses of the users it names and of the users of the groups it
    /// names, sent with EmailSender before the request returns: 0 when every mail went out, else
    /// 0xFFFFFFFF.
    /// </summary>
    public class AlerterPlugin : IPluginInterface
    {
        private const ulong FAILED = 4294967295UL;

        public string ImplementorName
        {
            get { return "Alerter"; }
        }

        /// <summary>
        /// Registers the alert protocols; the report tool creates the plug-in itself and passes null.
        /// </summary>
        public ulong Initialize(object initializeObject)
        {
            ConfigurationObject configuration = initializeObject as ConfigurationObject;
            if (null != configuration)
            {
                configuration.DataProtocols.Add("TextSendAlert");
                configuration.DataProtocols.Add("SendEmailAlert");
            }
            return 0;
        }

        public ulong UnInitialize(object uninitializeObject)
        {
            return 0;
        }

        public object ProcessData(string dataProtocol, object inputObject, bool expectResults, string senderName, bool sync)
        {
            Logger.LANDETROLog.LogInfo("Alert request {0} from {1}.", dataProtocol, senderName);
            if ("TextSendAlert" == dataProtocol)
            {
                return SendTextAlerts((string)inputObject);
            }
            if ("SendEmailAlert" == dataProtocol)
            {
                SendEmailAlert alert = (SendEmailAlert)inputObject;
                AlerterMsg message = CreateEmail(alert.UsersIds, alert.GroupsIds, alert.MessageSubject, alert.MessageBody, alert.SendHtmlEmail);
                message.FilesToAttach.AddRange(alert.FilesToAttach);
                return Send(message);
            }
            return FAILED;
        }

        private ulong SendTextAlerts(string alerts)
        {
            // The rules send their alert nodes one after the other, with no root node.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<alerts>" + alerts + "</alerts>");

            ulong retVal = 0;
            foreach (XmlElement alert in doc.DocumentElement.SelectNodes("alert"))
            {
                if ("email" != alert.GetAttribute("type"))
                {
                    Logger.LANDETROLog.LogInfo("Alert of type {0} skipped: only e-mail alerts are sent.", alert.GetAttribute("type"));
                    continue;
                }
                AlerterMsg message = CreateEmail(ReadIds(alert, "users"), ReadIds(alert, "groups"), ReadText(alert, "message_subject"),
                    ReadText(alert, "body"), 0 == string.Compare(ReadText(alert, "send_html_email"), "true", true));
                if (0 != Send(message))
                {
                    retVal = FAILED;
                }
            }
            return retVal;
        }

        private static string ReadText(XmlElement alert, string name)
        {
            XmlNode node = alert.SelectSingleNode(name);
            return null == node ? "" : node.InnerText.Trim();
        }

        private static List<Guid> ReadIds(XmlElement alert, string name)
        {
            return selmcrmi.Utils.StringToStringArray(ReadText(alert, name)).ConvertAll(id => new Guid(id));
        }

        /// <summary>
        /// An e-mail to the users named and the users of the groups named, each address once; users
        /// without an address are left out.
        /// </summary>
        private static AlerterMsg CreateEmail(List<Guid> usersIds, List<Guid> groupsIds, string subject, string body, bool html)
        {
            UsersManager manager = new UsersManager();
            List<Guid> ids = new List<Guid>(usersIds);
            foreach (Guid groupId in groupsIds)
            {
                Group group = manager.GetGroupById(groupId);
                if (null == group)
                {
                    Logger.LANDETROLog.LogWarning("Alert group {0} not found.", groupId);
                    continue;
                }
                ids.AddRange(group.UsersIds);
            }

            AlerterMsg message = new AlerterMsg();
            message.Type = AlerterMsg.MessageType.mtEmail;
            message.MessageSubject = subject ?? "";
            message.MessageBody = body ?? "";
            message.IsPlainText = (false == html);
            foreach (Guid id in ids)
            {
                User user = manager.GetUserById(id);
                if (null == user || string.IsNullOrEmpty(user.EmailAddress))
                {
                    Logger.LANDETROLog.LogWarning("User {0} has no e-mail address, the alert is not sent to it.", id);
                }
                else if (false == message.RecipientList.Exists(r => r.Address == user.EmailAddress))
                {
                    message.RecipientList.Add(new Recipient(user.EmailAddress));
                }
            }
            return message;
        }

        private static ulong Send(AlerterMsg message)
        {
            if (0 == message.RecipientList.Count)
            {
                Logger.LANDETROLog.LogWarning("Alert \"{0}\" not sent: no recipient with an e-mail address.", message.MessageSubject);
                return FAILED;
            }
            IMessageSender sender = new EmailSender();
            return sender.Send(message);
        }
    }
}
