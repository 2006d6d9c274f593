/*
 * Delivers an AlerterMsg by SMTP through the first configured mail server that accepts it. Send
 * picks a server with SelectFirstServer, builds a System.Net.Mail.MailMessage with
 * MessageToMailMessage, and hands it to either the internal MailSender or a .NET SmtpClient, as
 * the UseInternalServer setting read in the constructor decides. When a server fails,
 * SelectNextServer moves to the following server in the settings, and the message is rebuilt and
 * sent again. The selection methods share state with Send through m_serverName, the server fields
 * that FetchServerData fills and the client they create, so a server must be selected before
 * anything is sent. Send returns 0 on success and 0xFFFFFFFF when every server tried failed or
 * none is configured.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Alerter
{
    public class EmailSender : IMessageSender
    {
        /// <summary>
        /// Settings of the selected server, filled by FetchServerData; the password is kept as
        /// Encrypter.Decrypt returns it.
        /// </summary>
        private string m_smtpServer;
        private int m_smtpServerPort;
        private bool m_useSmptAuthentication;
        private string m_smtpUser;
        private string m_smtpPass;
        private string m_senderEmail;
        private string m_senderDisplayName;
        /// <summary>
        /// Key of the selected server in the server settings; it is empty before the first
        /// selection and after SelectNextServer has passed the last key.
        /// </summary>
        private string m_serverName;

        /// <summary>
        /// Each selection creates only one of these two clients, according to m_useInternalServer.
        /// </summary>
        private System.Net.Mail.SmtpClient m_smtpClient;
        private Alerter.MailSender m_emailSender;
        private bool m_useInternalServer;

        public EmailSender()
        {
            // Read once per instance, so every server tried during one Send uses the same kind of
            // client.
            m_useInternalServer = NSGeneralSettings.NSAlertingOptions.NSEmail.O_Email.UseInternalServer;
            if (m_useInternalServer)
            {
                Logger.LANDETROLog.LogInfo("Email will be sent using internal sender");
            }
            else
            {
                Logger.LANDETROLog.LogInfo("Email will be sent using .net sender");
            }
        }

        /// <summary>
        /// Builds the outgoing mail from the alert. It also rewrites message.MessageBody in place,
        /// so a retry on the next server starts from an already normalized body; normalizing it
        /// twice gives the same text.
        /// </summary>
        private System.Net.Mail.MailMessage MessageToMailMessage(AlerterMsg message)
        {
            System.Net.Mail.MailMessage msg = null;
            try
            {
                msg = new System.Net.Mail.MailMessage();
                msg.From = new System.Net.Mail.MailAddress(m_senderEmail, m_senderDisplayName);

                foreach (Recipient dest in message.RecipientList)
                {
                    msg.To.Add(new System.Net.Mail.MailAddress(dest.Address));
                }

                Logger.LANDETROLog.LogInfo("Creating mail message.");

                // Every line ending (CRLF, LF or a lone CR) becomes the marker and then CRLF. CRLF
                // is replaced first so that its LF is not counted as a second break: a, CRLF, b,
                // LF, c ends up as a, CRLF, b, CRLF, c.
                message.MessageBody = message.MessageBody.Replace("\r\n", "{9AAEF5B1-F3F5-49bd-8A93-13D8EE830D36}");
                message.MessageBody = message.MessageBody.Replace("\n", "{9AAEF5B1-F3F5-49bd-8A93-13D8EE830D36}");
                message.MessageBody = message.MessageBody.Replace("\r", "{9AAEF5B1-F3F5-49bd-8A93-13D8EE830D36}");
                message.MessageBody = message.MessageBody.Replace("{9AAEF5B1-F3F5-49bd-8A93-13D8EE830D36}", "\r\n");

                selmcrmi.Licensing licensing = new selmcrmi.Licensing();
                string body;
                string subject;
                // When the licence reports HackedKey, the alert's subject and body are replaced by
                // a fixed subject and the HTML of LicenceInvalidMail.html from the general folder;
                // if that file is missing, ReadAllText throws and this server's attempt fails.
                if (licensing.HackedKey)
                {
                    body = System.IO.File.ReadAllText(selmcrmi.Config.GeneralFolder + "\\LicenceInvalidMail.html");
                    subject = "An important event has occurred";
                    msg.IsBodyHtml = true;
                }
                else
                {
                    body = message.MessageBody;
                    subject = message.MessageSubject;
                }

                // Only the body encoding follows the SendUnicodeEmail option; the subject always
                // uses Encoding.Default.
                if (NSGeneralSettings.NSAlertingOptions.O_AlertingOptions.SendUnicodeEmail)
                {
                    msg.BodyEncoding = System.Text.Encoding.BigEndianUnicode;
                }
                else
                {
                    msg.BodyEncoding = System.Text.Encoding.Default;
                }

                msg.SubjectEncoding = System.Text.Encoding.Default;
                msg.Subject = subject;
                msg.Body = body;

                // In the licence branch IsBodyHtml is already true; this check keeps it from being
                // reset from IsPlainText. The flag must be final here because the image handling
                // below depends on it.
                if (false == licensing.HackedKey)
                {
                    Logger.LANDETROLog.LogInfo("Mail message is plain text: {0}.", message.IsPlainText);
                    msg.IsBodyHtml = (false == message.IsPlainText);
                }

                // Inline images and file attachments are added only on the SmtpClient path; the
                // internal sender gets the message without them.
                if (false == m_useInternalServer)
                {
                    if (msg.IsBodyHtml)
                    {
                        // The lazy group captures the value of each src attribute in the HTML
                        // body, matched case-insensitively.
                        string strRegex = "src=\"(.*?)\"";
                        System.Text.RegularExpressions.Regex myRegex = new System.Text.RegularExpressions.Regex(strRegex,
                            System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                        System.Text.RegularExpressions.Match myMatch = myRegex.Match(msg.Body);
                        List<System.Text.RegularExpressions.Group> groups = new List<System.Text.RegularExpressions.Group>();
                        while (myMatch.Success)
                        {
                            // Group 0 is the whole match, so the loop starts at 1; empty groups
                            // are skipped.
                            for (int i = 1; i <= myMatch.Groups.Count; i++)
                            {
                                System.Text.RegularExpressions.Group groupObj = myMatch.Groups[i];
                                if (groupObj.Length > 0)
                                {
                                    groups.Add(groupObj);
                                }
                            }
                            myMatch = myMatch.NextMatch();
                        }
                        if (groups.Count > 0)
                        {
                            for (int i = 0; i < groups.Count; i++)
                            {
                                // For example, src="logo.png" with a file logo.png in the
                                // operational data folder attaches that file with ContentId
                                // logo.png and rewrites the attribute to src="cid:logo.png", so
                                // the image is shown from the attachment; sources without such a
                                // file are left as they are.
                                string logoFile = selmcrmi.Config.DataFolder_Operational + "\\" + groups[i].Value;
                                if (System.IO.File.Exists(logoFile))
                                {
                                    System.Net.Mail.Attachment logoAttachment = new System.Net.Mail.Attachment(logoFile);
                                    logoAttachment.ContentId = groups[i].Value;
                                    msg.Attachments.Add(logoAttachment);
                                    msg.Body = msg.Body.Replace("\"" + groups[i].Value + "\"", "\"cid:" + groups[i].Value + "\"");
                                }
                            }
                        }
                    }

                    if (message.FilesToAttach.Count > 0)
                    {
                        foreach (string filePath in message.FilesToAttach)
                        {
                            // Paths that don't exist are left out without a log entry.
                            if (System.IO.File.Exists(filePath))
                            {
                                System.Net.Mail.Attachment filesAttachment = new System.Net.Mail.Attachment(filePath);
                                msg.Attachments.Add(filesAttachment);
                            }
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // A partly built message is disposed before the exception goes on to Send, which
                // counts it as a failure of this server and moves to the next.
                Logger.LANDETROLog.LogException(e);
                if (null != msg)
                {
                    msg.Dispose();
                }
                throw;
            }

            if (null == msg)
            {
                Logger.LANDETROLog.LogWarning("Mail message is null.");
            }

            return msg;
        }

        /// <summary>
        /// Copies the settings of the server named m_serverName into the fields; on an exception
        /// they keep their earlier values, which are null before the first successful fetch.
        /// </summary>
        private void FetchServerData()
        {
            Logger.LANDETROLog.LogInfo("Fetching server data ...");
            try
            {
                NSGeneralSettings.NSAlertingOptions.NSEmail.NSServers.C_Server server = 
                    new NSGeneralSettings.NSAlertingOptions.NSEmail.NSServers.C_Server(m_serverName);

                m_smtpServer = server.Name;
                m_smtpServerPort = server.Port;
                m_useSmptAuthentication = server.LogonRequired;
                m_smtpUser = server.Username;
                m_smtpPass = EncryptionModule.Encrypter.Decrypt(server.Password);
                m_senderEmail = server.SenderEmail;
                m_senderDisplayName = server.SenderDisplayName;

            }
            catch (Exception ex)
            {
                Logger.LANDETROLog.LogException(ex);
            }
        }

        private bool SelectFirstServer()
        {
            bool retVal = true;
            try
            {
                // The order of the settings keys decides which server comes first; the loop takes
                // only the first key.
                m_serverName = "";//Reset
                foreach (string serverName in NSGeneralSettings.NSAlertingOptions.NSEmail.NSServers.O_Servers._DObj.Objs.Keys)
                {
                    m_serverName = serverName;
                    break;
                }
                if ("" != m_serverName)
                {
                    Logger.LANDETROLog.LogInfo("Fetching server data and initializing smtp client.");
                    FetchServerData();

                    if (m_useInternalServer)
                    {
                        // The internal sender connects here, before any message is built; Send
                        // disconnects it after each send call that returns.
                        m_emailSender = new MailSender(m_smtpServer, m_smtpServerPort);

                        if (m_useSmptAuthentication)
                        {
                            m_emailSender.SetCredentials(m_smtpUser, m_smtpPass);
                        }

                        m_emailSender.Connect();
                    }
                    else
                    {
                        m_smtpClient = new System.Net.Mail.SmtpClient(m_smtpServer, m_smtpServerPort);
                        if (m_useSmptAuthentication)
                        {
                            m_smtpClient.UseDefaultCredentials = false;
                            m_smtpClient.Credentials = new System.Net.NetworkCredential(m_smtpUser, m_smtpPass);
                        }
                        else
                        {
                            // The default credentials, as UseDefaultCredentials = true would set
                            // them; Mono refuses that property.
                            m_smtpClient.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                        }
                    }
                }
                else
                {
                    // No server is configured, so Send reports failure without trying to send.
                    retVal = false;
                }
            }
            catch (Exception ex)
            {
                Logger.LANDETROLog.LogWarning("Unhanded exception when attempting to get data from CRMI : {0} ", ex.Message);
                retVal = false;
            }

            return retVal;
        }

        private bool SelectNextServer()
        {
            bool retVal = true;
            try
            {
                // Finds the key after the current one: meeting the current name clears
                // m_serverName, so the loop takes the following key. With keys A, B, C and B
                // current, the result is C; with C current the loop ends with an empty name and
                // the method returns false, which ends the retries in Send.
                foreach (string serverName in NSGeneralSettings.NSAlertingOptions.NSEmail.NSServers.O_Servers._DObj.Objs.Keys)
                {
                    if ("" == m_serverName)
                    {
                        m_serverName = serverName;
                        break;
                    }
                    else if (serverName == m_serverName)
                    {
                        m_serverName = "";
                    }
                }
                if ("" != m_serverName)
                {
                    Logger.LANDETROLog.LogInfo("Fetching server data and initializing smtp client.");
                    FetchServerData();

                    // Same client setup as in SelectFirstServer, for the newly chosen server.
                    if (m_useInternalServer)
                    {
                        m_emailSender = new MailSender(m_smtpServer, m_smtpServerPort);

                        if (m_useSmptAuthentication)
                        {
                            m_emailSender.SetCredentials(m_smtpUser, m_smtpPass);
                        }

                        m_emailSender.Connect();
                    }
                    else
                    {
                        m_smtpClient = new System.Net.Mail.SmtpClient(m_smtpServer, m_smtpServerPort);
                        if (m_useSmptAuthentication)
                        {
                            m_smtpClient.UseDefaultCredentials = false;
                            m_smtpClient.Credentials = new System.Net.NetworkCredential(m_smtpUser, m_smtpPass);
                        }
                        else
                        {
                            // The default credentials, as UseDefaultCredentials = true would set
                            // them; Mono refuses that property.
                            m_smtpClient.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                        }
                    }
                }
                else
                {
                    retVal = false;
                }
            }
            catch (Exception ex)
            {
                Logger.LANDETROLog.LogWarning("Unexpected exception when attempting to get data from CRMI : {0} ", ex.Message);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Tries the configured servers in order until one delivers the message.
        /// </summary>
        public ulong Send(AlerterMsg message)
        {
            ulong retVal = 0;
            if (SelectFirstServer())
            {
                do
                {
                    // Reset for each server, so a failure on an earlier server doesn't count
                    // against a later success.
                    retVal = 0;
                    try
                    {
                        System.Net.Mail.MailMessage msg = MessageToMailMessage(message);

                        if (m_useInternalServer)
                        {
                            // The internal sender reports failure by returning false;
                            // SmtpClient.Send reports it by throwing, and the catch below turns
                            // that into 0xFFFFFFFF.
                            if (false == m_emailSender.Send(msg))
                            {
                                retVal = 4294967295UL;
                            }
                            m_emailSender.Disconnect();
                        }
                        else
                        {
                            m_smtpClient.Send(msg);
                        }

                        // Disposing the attachments releases the files they hold open.
                        foreach (System.Net.Mail.Attachment attachment in msg.Attachments)
                        {
                            attachment.Dispose();
                        }

                        msg.Attachments.Clear();
                    }
                    catch (Exception ex)
                    {
                        Logger.LANDETROLog.LogExceptionAsWarning(ex);
                        retVal = 4294967295UL;
                    }
                } while (0 != retVal && SelectNextServer());

                // A nonzero value here means the last server tried also failed.
                if (0 != retVal)
                {
                    Logger.LANDETROLog.LogWarning("Failed to send email alert.");
                }
            }
            else
            {
                Logger.LANDETROLog.LogWarning("No server configured.");
                retVal = 4294967295UL;
            }

            return retVal;
        }
    }
}
