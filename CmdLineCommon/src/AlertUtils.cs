/*
 * Sends one alert message to every configured user, trying the configured SMTP servers one after
 * another until one of them delivers to the whole user list. For each server, the settings are
 * copied into a MailServer and an SmtpClient is built from them. Each user then gets a separate
 * message. An exception moves on to the next server, and a pass with no exceptions ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Mail;
using System.Net;
using selmcrmi.UsersSettings;
using NSGeneralSettings.NSAlertingOptions;
using NSGeneralSettings.NSAlertingOptions.NSEmail.NSServers;

namespace CmdLineCommon
{
    public class AlertUtils
    {
        /// <summary>
        /// Only the first server whose sends all complete is used. If every server fails, the
        /// method returns normally after logging one warning per server, so callers see no error.
        /// </summary>
        public void SendMail(string subject, string body, bool isHtml)
        {
            // A single MailServer instance is reused and overwritten for each server in turn.
            MailServer mailServer = new MailServer();
            C_Server oServer;
            UsersManager usersManager;
            List<User> users;

            foreach (string serverId in O_Servers._DObj.Objs.Keys)
            {
                oServer = new C_Server(serverId);

                usersManager = new UsersManager();
                users = usersManager.GetUsers();
                mailServer.Id = oServer._DObj.Id;
                mailServer.ServerName = oServer.Name;
                mailServer.Port = oServer.Port.ToString();
                mailServer.UseAuthentication = oServer.LogonRequired;
                mailServer.Username = oServer.Username;
                // The stored password is decrypted here, so SmtpClient gets it in clear text, but
                // only when authentication is on.
                mailServer.Password = EncryptionModule.Encrypter.Decrypt(oServer.Password);
                mailServer.SenderEmail = oServer.SenderEmail;
                mailServer.SenderDisplayName = oServer.SenderDisplayName;

                // Port is kept as a string in MailServer and converted back here. A non-numeric
                // value throws at this point, outside the try block, and ends the whole method.
                SmtpClient smtpClient = new SmtpClient(mailServer.ServerName, Convert.ToInt32(mailServer.Port));
                // Timeout is in milliseconds, so each Send call gives up after 10 seconds.
                smtpClient.Timeout = 10000;

                if (mailServer.UseAuthentication)
                {
                    smtpClient.Credentials = new NetworkCredential(mailServer.Username, mailServer.Password);
                }
                else
                {
                    smtpClient.Credentials = CredentialCache.DefaultNetworkCredentials;
                }

                //Send email to all users added in alerting option
                try
                {
                    foreach (User user in users)
                    {

                        MailMessage msg = new MailMessage(mailServer.SenderEmail, user.EmailAddress, subject, body);
                        msg.From = new MailAddress(mailServer.SenderEmail, mailServer.SenderDisplayName);
                        if (isHtml)
                        {
                            msg.IsBodyHtml = true;
                        }
                        else
                        {
                            msg.IsBodyHtml = false;
                        }
                        // The Unicode option selects big-endian UTF-16 for the body; otherwise the
                        // platform default encoding is used.
                        if (O_AlertingOptions.SendUnicodeEmail)
                        {
                            msg.BodyEncoding = Encoding.BigEndianUnicode;
                        }
                        else
                        {
                            msg.BodyEncoding = Encoding.Default;
                        }
                        smtpClient.Send(msg);
                    }

                    break;//if email sending succeeds break the serverlist iteration
                }
                catch
                {
                    LANDETROLog.LogWarning("Sending database rollover alert messages failed!");
                }
            }
        }

        /// <summary>
        /// Holder for one server's connection settings; ToString shows only the host name.
        /// </summary>
        public class MailServer
        {
            public Guid Id;
            public string ServerName;
            public string Port;
            public string Username;
            public string Password;
            public string SenderEmail;
            public string SenderDisplayName;
            public bool UseAuthentication;

            public override string ToString()
            {
                return ServerName;
            }
        }
    }
}
