/*
 * Drives the alerter plug-in end to end and checks what arrives over SMTP. Each test starts an
 * SmtpListener on a free loopback port and names it as a mail server in freshly reset settings. It
 * then sends an alert through ServiceProvider.ProcessData, through the MailSender type by
 * reflection, or through AlertUtils, and inspects the captured mails. SmtpListener accepts
 * connections on one background thread and serves each on its own thread, adding finished mails to
 * Mails under a lock. Each AlerterTests instance deletes the settings folder and initializes the
 * service provider in its constructor, and Dispose stops and uninitializes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AlerterDataProtocols;
using GarreNo;
using NSGeneralSettings.NSAlertingOptions.NSEmail;
using NSGeneralSettings.NSAlertingOptions.NSEmail.NSServers;
using selmcrmi;
using selmcrmi.UsersSettings;
using SelmInterface;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// A local SMTP server on a free loopback port. It takes every mail (after AUTH LOGIN when it
    /// asks for logon) and keeps each as it came: recipients, login and data. A line not ended by
    /// CR LF ends the session, as the protocol has it.
    /// </summary>
    public class SmtpListener : IDisposable
    {
        public class Mail
        {
            /// <summary>
            /// Each RCPT TO address, in the order received, with spaces and angle brackets trimmed.
            /// </summary>
            public List<string> To = new List<string>();
            /// <summary>
            /// "user:password" from AUTH LOGIN, or empty when the client never authenticated; it is
            /// carried over to later mails on the same connection.
            /// </summary>
            public string Login = "";
            /// <summary>
            /// The lines between DATA and the lone "." line, each ended by "\n" instead of CR LF;
            /// leading dots are kept as sent, not unstuffed.
            /// </summary>
            public string Data = "";

            /// <summary>
            /// The data with every base64 part decoded.
            /// </summary>
            public string Decoded()
            {
                // A line-by-line state machine: base64 marks a part whose headers declared base64,
                // and body marks that the part's headers have ended.
                StringBuilder text = new StringBuilder();
                bool base64 = false, body = false;
                foreach (string line in Data.Split('\n'))
                {
                    // A line starting with "--" is taken as a MIME boundary, so the next part's
                    // headers are read afresh and decoding stops until they ask for it again.
                    if (line.StartsWith("--"))
                        base64 = body = false;
                    // The encoding header counts only while still in headers, matched
                    // case-insensitively.
                    base64 |= !body && line.ToLowerInvariant().StartsWith("content-transfer-encoding: base64");
                    // The first empty line ends the headers, so in a base64 part every later line,
                    // up to the next boundary, is decoded.
                    body |= line.Length == 0;
                    // Decoded lines are appended without a newline, which joins the wrapped base64
                    // lines back into one text; the trailing empty string from the final "\n"
                    // decodes to nothing.
                    text.Append(body && base64 ? Encoding.UTF8.GetString(Convert.FromBase64String(line)) : line + "\n");
                }
                return text.ToString();
            }
        }

        /// <summary>
        /// Written by the serving threads under a lock on itself; WaitForMails reads Count without
        /// the lock while polling, then copies under it.
        /// </summary>
        public readonly List<Mail> Mails = new List<Mail>();
        /// <summary>
        /// Connections that the client ended with QUIT and then closed.
        /// </summary>
        public int Closed;
        /// <summary>
        /// Port 0 lets the system pick a free port, which Port reads back from LocalEndpoint.
        /// </summary>
        private readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly bool m_logon;

        public SmtpListener(bool logon)
        {
            m_logon = logon;
            // Started in the constructor so Port is known and connections queue before the test
            // names the server.
            m_listener.Start();
            // The accept loop ends when Dispose stops the listener and AcceptTcpClient throws
            // SocketException; background threads do not keep the test process alive.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = m_listener.AcceptTcpClient();
                        // One thread per session, so a slow or waiting session does not hold up
                        // others.
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; }
        }

        public List<Mail> WaitForMails(int count)
        {
            // Polls 100 times at 100 ms, about ten seconds, and returns whatever has arrived,
            // possibly fewer than count; callers assert the count.
            for (int i = 0; i < 100 && Mails.Count < count; i++)
                Thread.Sleep(100);
            lock (Mails)
                return new List<Mail>(Mails);
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                Action<string> reply = text =>
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(text + "\r\n");
                    stream.Write(bytes, 0, bytes.Length);
                };
                Func<string> readLine = () =>
                {
                    StringBuilder line = new StringBuilder();
                    // Reads byte by byte so nothing past the current line is buffered away from
                    // later reads, such as the AUTH answers or the ReadByte after QUIT.
                    for (int b = stream.ReadByte(); b >= 0; b = stream.ReadByte())
                    {
                        // An LF without a preceding CR, or end of stream, gives null and ends the
                        // session; "EHLO x\n" alone ends it.
                        if (b == '\n')
                            return line.Length > 0 && line[line.Length - 1] == '\r' ? line.ToString(0, line.Length - 1) : null;
                        line.Append((char)b);
                    }
                    return null;
                };
                Func<string, string> decode = text => Encoding.ASCII.GetString(Convert.FromBase64String(text));

                // The greeting goes first because the client waits for it before speaking.
                reply("220 localhost ready");
                // One Mail collects the recipients and data of a single message.
                Mail mail = new Mail();
                string command;
                while ((command = readLine()) != null)
                {
                    string upper = command.ToUpperInvariant();
                    // Only EHLO gets the extension list; HELO falls through to the plain "250 ok".
                    if (upper.StartsWith("EHLO"))
                    {
                        // A reply of several lines, in pieces as servers may send it.
                        reply("250-localhost");
                        // The last line, which offers AUTH LOGIN when m_logon is set, comes only
                        // after the pause, so the client must read on until a line whose code is
                        // followed by a space.
                        Thread.Sleep(100);
                        reply(m_logon ? "250 AUTH LOGIN" : "250 HELP");
                    }
                    else if (upper == "AUTH LOGIN")
                    {
                        // Two fixed 334 prompts; the answers are decoded and joined with ':' so a
                        // test can compare, for example, "alerts:s3cret".
                        reply("334 VXNlcm5hbWU6");
                        string user = decode(readLine());
                        reply("334 UGFzc3dvcmQ6");
                        mail.Login = user + ":" + decode(readLine());
                        reply("235 accepted");
                    }
                    else if (upper.StartsWith("RCPT TO:"))
                    {
                        mail.To.Add(command.Substring(8).Trim(' ', '<', '>'));
                        reply("250 ok");
                    }
                    else if (upper == "DATA")
                    {
                        reply("354 go on");
                        StringBuilder data = new StringBuilder();
                        string line;
                        // Stops at a lone "."; a line such as "..dot line" is stored as sent.
                        while ((line = readLine()) != null && line != ".")
                            data.Append(line).Append("\n");
                        // A connection lost inside DATA discards the partial mail and ends the
                        // session.
                        if (line == null)
                            break;
                        mail.Data = data.ToString();
                        lock (Mails)
                            Mails.Add(mail);
                        // A fresh Mail for the next message on this connection, keeping the login
                        // because AUTH is done once per session.
                        mail = new Mail() { Login = mail.Login };
                        reply("250 queued");
                    }
                    else if (upper == "QUIT")
                    {
                        // The client's end closes after QUIT: the next read finds its end, or a reset.
                        try
                        {
                            reply("221 bye");
                            // After 221, end of stream counts as an orderly close; if the client
                            // sends more bytes instead, Closed is not raised.
                            if (stream.ReadByte() < 0)
                                Interlocked.Increment(ref Closed);
                        }
                        catch (IOException)
                        {
                            // A reset while replying or reading also counts as the client having
                            // closed.
                            Interlocked.Increment(ref Closed);
                        }
                        // Leaving the loop lets the using block close the client.
                        break;
                    }
                    else
                        reply("250 ok");
                }
            }
        }

        public void Dispose()
        {
            // Stopping the listener makes AcceptTcpClient throw and ends the accept thread; open
            // sessions end with their connections.
            m_listener.Stop();
        }
    }

    /// <summary>
    /// The alerter plug-in as the processor service has it: loaded by the service provider from the
    /// shipped opspdependencies.dep, its mails going to local SMTP servers named in the settings.
    /// </summary>
    public class AlerterTests : IDisposable
    {
        /// <summary>
        /// Hosts the plug-ins loaded from the dependency file; every test sends its alerts through
        /// it.
        /// </summary>
        private readonly ServiceProvider m_sp = new ServiceProvider();
        private readonly UsersManager m_users = new UsersManager();

        public AlerterTests()
        {
            // Removes users, groups and servers left by earlier tests before the settings are
            // reloaded.
            if (Directory.Exists(ConfigMgr.SettingsFolder))
                Directory.Delete(ConfigMgr.SettingsFolder, true);
            ConfigMgr.RefreshSettings();
            // Initialized after the settings refresh, so the plug-ins start from the empty
            // settings.
            m_sp.Initialize(Path.Combine(Config.DataFolder, "opspdependencies.dep"));
        }

        /// <summary>
        /// Ends the plug-ins as the service does when it stops (the collectors' threads too).
        /// </summary>
        public void Dispose()
        {
            m_sp.ProcessData("StopScan", null, false, "Main-Close", false);
            m_sp.UnInitialize(null);
        }

        private Guid AddUser(string name)
        {
            // The address is the name at example.com, so tests can predict each recipient.
            User user = new User() { Id = Guid.NewGuid(), Name = name, EmailAddress = name + "@example.com" };
            m_users.UpdateUser(user);
            return user.Id;
        }

        internal static C_Server AddServer(string id, int port)
        {
            // Points at the loopback address and the given port; it is returned so a test can add
            // logon settings.
            C_Server server = new C_Server(id);
            server.Name = "127.0.0.1";
            server.Port = port;
            server.SenderEmail = "esm@example.com";
            return server;
        }

        /// <summary>
        /// The log's lines written by the action.
        /// </summary>
        private static string LogOf(Action action)
        {
            // A unique mark logged first lets Substring drop log text written before this action.
            string mark = Guid.NewGuid().ToString();
            LANDETROLog.LogInfo("test mark {0}", mark);
            action();
            string log = LoggingTests.ReadLog();
            return log.Substring(log.IndexOf(mark));
        }

        [Fact]
        public void TextSendAlertMailsTheUsersNamedWithTheSubjectAndBodyOfTheXml()
        {
            using (SmtpListener smtp = new SmtpListener(false))
            {
                AddServer("local", smtp.Port);
                Guid ann = AddUser("ann"), bob = AddUser("bob");
                // Written as alert-logo.png in the operational folder, which the HTML alert's img
                // tag names.
                byte[] logo = { 137, 80, 78, 71, 1, 2, 3 };
                Directory.CreateDirectory(Config.DataFolder_Operational);
                File.WriteAllBytes(Path.Combine(Config.DataFolder_Operational, "alert-logo.png"), logo);

                // Two alert nodes one after the other, as the classification rules send them.
                string xml = "<alert type=\"email\">\n<nodeIndex>0</nodeIndex>\n<message_subject><![CDATA[Rule one on pc1]]></message_subject>\n" +
                    "<send_html_email>False</send_html_email><body><![CDATA[Event 4625\nLogon failed]]></body>\n" +
                    "<users>" + ann + "," + bob + "</users><groups></groups></alert>" +
                    "<alert type=\"email\">\n<users>" + bob + "</users>\n<groups></groups>\n<message_subject><![CDATA[Licence]]></message_subject>\n" +
                    "<body><![CDATA[<html><body><img src=\"alert-logo.png\"> expires</body></html>]]></body>\n<send_html_email>true</send_html_email>\n</alert>";
                // 0UL is the result the tests expect when the alert was sent.
                Assert.Equal(0UL, m_sp.ProcessData("TextSendAlert", xml, false, "Logic Processor", false));

                List<SmtpListener.Mail> mails = smtp.WaitForMails(2);
                Assert.Equal(2, mails.Count);
                // The first node names both users, and both go as recipients of one mail, in that
                // order.
                Assert.Equal(new[] { "ann@example.com", "bob@example.com" }, mails[0].To);
                string text = mails[0].Decoded();
                Assert.Contains("Subject: Rule one on pc1\n", text);
                Assert.Contains("Content-Type: text/plain", text);
                // The plain-text body's "\n" appears as "\r\n" once decoded.
                Assert.Contains("Event 4625\r\nLogon failed", text);

                // The HTML refers to the image by its content id, and the image goes with it.
                Assert.Equal(new[] { "bob@example.com" }, mails[1].To);
                text = mails[1].Decoded();
                Assert.Contains("content-type: text/html", text);
                Assert.Contains("<img src=\"cid:alert-logo.png\"> expires", text);
                Assert.Contains("content-ID: <alert-logo.png>", text);
                // Checked in the raw Data because Decoded would turn the image part's base64 into
                // UTF-8 text.
                Assert.Contains(Convert.ToBase64String(logo), mails[1].Data);
            }
        }

        [Fact]
        public void SendEmailAlertMailsEveryUserOfTheGroups()
        {
            using (SmtpListener smtp = new SmtpListener(false))
            {
                AddServer("local", smtp.Port);
                Guid ann = AddUser("ann"), bob = AddUser("bob");
                AddUser("carl");
                // A group object given an id, a name and the users' ids joined by "|"; carl is not
                // in it, so he gets nothing.
                DObj group = ConfigMgr.GetObject("ESM Settings.Users And Groups.Groups").GetObj("operators");
                group.Id = Guid.NewGuid();
                group.Set("Name", "Operators");
                group.Set("UsersIds", ann + "|" + bob);

                SendEmailAlert alert = new SendEmailAlert() { MessageSubject = "Database module", MessageBody = "Backup failed<br />", SendHtmlEmail = true };
                alert.GroupsIds.Add(group.Id);
                Assert.Equal(0UL, m_sp.ProcessData("SendEmailAlert", alert, false, "monitor", false));

                SmtpListener.Mail mail = Assert.Single(smtp.WaitForMails(1));
                Assert.Equal(new[] { "ann@example.com", "bob@example.com" }, mail.To);
                Assert.Contains("Subject: Database module\n", mail.Decoded());
                Assert.Contains("Backup failed<br />", mail.Decoded());
            }
        }

        [Fact]
        public void TheMailGoesThroughTheNextServerWhenOneIsDownAndFailsWhenNoneAnswers()
        {
            string alert = "<alert type=\"email\">\n<users>" + AddUser("ann") + "</users>\n<groups></groups>\n" +
                "<message_subject><![CDATA[Sync]]></message_subject>\n<body><![CDATA[3 computers added]]></body>\n<send_html_email>true</send_html_email>\n</alert>";
            // A port from DLibServerFixture.FreePort where no listener is started, so the first
            // server refuses and the alerter must try "second".
            AddServer("down", DLibServerFixture.FreePort());
            using (SmtpListener smtp = new SmtpListener(false))
            {
                AddServer("second", smtp.Port);
                Assert.Equal(0UL, m_sp.ProcessData("TextSendAlert", alert, false, "Synchronizer", false));
                Assert.Equal(new[] { "ann@example.com" }, Assert.Single(smtp.WaitForMails(1)).To);
            }

            // The listener is stopped by now, so both servers refuse and the send fails, returning
            // 4294967295UL and logging the refusal.
            object result = null;
            string log = LogOf(() => result = m_sp.ProcessData("TextSendAlert", alert, false, "Synchronizer", false));
            Assert.Equal(4294967295UL, result);
            Assert.Contains("Connection refused", log);
            Assert.Contains("Failed to send email alert.", log);
        }

        [Fact]
        public void TheInternalSenderSpeaksSmtpOnItsSocketWithAuthLogin()
        {
            // A static flag, so it stays set for tests run later in the same process.
            O_Email.UseInternalServer = true;
            AddServer("down", DLibServerFixture.FreePort());
            using (SmtpListener smtp = new SmtpListener(true))
            {
                C_Server server = AddServer("second", smtp.Port);
                server.LogonRequired = true;
                server.Username = "alerts";
                // Stored encrypted, while the listener receives "s3cret", so the sender decrypts
                // it before AUTH LOGIN.
                server.Password = EncryptionModule.Encrypter.Encrypt("s3cret");
                string alert = "<alert type=\"email\">\n<users>" + AddUser("ann") + "</users>\n<groups></groups>\n" +
                    "<message_subject><![CDATA[Licence]]></message_subject>\n<body><![CDATA[Line one\n.dot line]]></body>\n<send_html_email>false</send_html_email>\n</alert>";
                Assert.Equal(0UL, m_sp.ProcessData("TextSendAlert", alert, false, "Main", false));

                SmtpListener.Mail mail = Assert.Single(smtp.WaitForMails(1));
                Assert.Equal("alerts:s3cret", mail.Login);
                Assert.Equal(new[] { "ann@example.com" }, mail.To);
                Assert.Contains("Subject: Licence\n", mail.Data);
                // The body's ".dot line" arrives as "..dot line": the sender doubles a leading dot
                // and the listener keeps it.
                Assert.EndsWith("\nLine one\n..dot line\n", mail.Data);
                // QUIT comes after the mail is queued, so Closed is polled for up to ten seconds;
                // a value of 1 means only the session that sent ended with QUIT and a close.
                for (int i = 0; i < 100 && smtp.Closed == 0; i++)
                    Thread.Sleep(100);
                Assert.Equal(1, smtp.Closed);
            }
        }

        /// <summary>
        /// Calls a method of the internal sender by name.
        /// </summary>
        private static object Call(object sender, string method, params object[] args)
        {
            // Finds a public method by name alone and returns Invoke's boxed result, such as true
            // for Connect.
            return sender.GetType().GetMethod(method).Invoke(sender, args);
        }

        [Fact]
        public void TheInternalSenderWithoutCredentialsConnectsAndSendsWithoutAuth()
        {
            using (SmtpListener smtp = new SmtpListener(true))
            {
                // MailSender is reached by reflection from the plug-in's assembly and built with a
                // host and a port.
                object sender = Activator.CreateInstance(typeof(Alerter.AlerterPlugin).Assembly.GetType("Alerter.MailSender"), "127.0.0.1", smtp.Port);
                Assert.Equal(true, Call(sender, "Connect"));
                Assert.Equal(true, Call(sender, "Send", new System.Net.Mail.MailMessage("esm@example.com", "ann@example.com", "Backup", "Backup failed")));
                // An empty Login shows that no AUTH was sent although the listener offered AUTH
                // LOGIN.
                Assert.Equal("", Assert.Single(smtp.WaitForMails(1)).Login);
            }
        }

        [Fact]
        public void TheInternalSenderBreaksAUnicodeBodyIntoBase64LinesOf76Characters()
        {
            using (SmtpListener smtp = new SmtpListener(false))
            {
                object sender = Activator.CreateInstance(typeof(Alerter.AlerterPlugin).Assembly.GetType("Alerter.MailSender"), "127.0.0.1", smtp.Port);
                Call(sender, "SendUnicode");
                Assert.Equal(true, Call(sender, "Connect"));
                // 40 copies of a 25-character phrase make 1000 characters, far past one
                // 76-character base64 line.
                string body = new StringBuilder().Insert(0, "Event 4625 logon failed. ", 40).ToString();
                Assert.Equal(true, Call(sender, "Send", new System.Net.Mail.MailMessage("esm@example.com", "ann@example.com", "Logons", body)));

                SmtpListener.Mail mail = Assert.Single(smtp.WaitForMails(1));
                // Every line of the raw message, headers included, is at most 76 characters.
                Assert.All(mail.Data.Split('\n'), line => Assert.InRange(line.Length, 0, 76));
                Assert.Contains(body, mail.Decoded());
            }
        }

        [Fact]
        public void AHackedKeySendsTheLicenceMailInsteadOfTheAlert()
        {
            Licensing licensing = new Licensing();
            // Saved before sending so the alerter sees the flag; the finally deletes
            // Licensing.FileName so later tests do not see it.
            licensing.HackedKey = true;
            licensing.SaveUpdates();
            try
            {
                using (SmtpListener smtp = new SmtpListener(false))
                {
                    AddServer("local", smtp.Port);
                    SendEmailAlert alert = new SendEmailAlert() { MessageSubject = "Database module", MessageBody = "Backup failed" };
                    alert.UsersIds.Add(AddUser("ann"));
                    Assert.Equal(0UL, m_sp.ProcessData("SendEmailAlert", alert, false, "monitor", false));

                    string text = Assert.Single(smtp.WaitForMails(1)).Decoded();
                    Assert.Contains("Subject: An important event has occurred\n", text);
                    // The body is the whole text of LicenceInvalidMail.html in place of the
                    // alert's own text.
                    Assert.Contains(File.ReadAllText(Path.Combine(Config.GeneralFolder, "LicenceInvalidMail.html")), text);
                    Assert.DoesNotContain("Backup failed", text);
                }
            }
            finally
            {
                File.Delete(Licensing.FileName);
            }
        }

        [Fact]
        public void AlertUtilsMailsEveryUserThroughTheMailServers()
        {
            using (SmtpListener smtp = new SmtpListener(false))
            {
                AddServer("local", smtp.Port);
                AddUser("ann");
                AddUser("bob");
                new CmdLineCommon.AlertUtils().SendMail("Database rollover", "The database esmstg#1 is in use.", false);

                List<SmtpListener.Mail> mails = smtp.WaitForMails(2);
                // Assert.Single in ConvertAll checks that each user gets a separate mail with one
                // recipient, ann's first.
                Assert.Equal(new[] { "ann@example.com", "bob@example.com" }, mails.ConvertAll(m => Assert.Single(m.To)));
                Assert.Contains("The database esmstg#1 is in use.", mails[1].Decoded());
            }
        }
    }
}
