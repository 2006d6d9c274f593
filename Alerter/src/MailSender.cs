/*
 * Sends one mail message by speaking SMTP directly over a TCP socket. Call the constructor,
 * optionally SetCredentials and SendUnicode, then Connect, Send and Disconnect, in that order.
 * Connect reads the server greeting, sends EHLO and, when credentials are set and the server
 * offers AUTH, logs in with AUTH LOGIN. Send walks through MAIL FROM, RCPT TO, DATA, the headers,
 * the body and the closing dot. Every command goes through SendData or SendBase64Data, which may
 * wait for the server reply through ReceiveResponse and compare its start with an expected code;
 * errors in these calls are logged and reported as false.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Alerter
{
    internal class MailSender
    {
        // SMTP ends every line with CR LF, whatever the line end of the system.
        const String CrLf = "\r\n";
        /// <summary>
        /// Must be a literal IPv4 address, because Connect uses IPAddress.Parse with an
        /// InterNetwork socket; a host name makes Parse throw, and Connect then returns false.
        /// </summary>
        String m_serverIp;
        int m_port;
        String m_user;
        String m_pass;
        /// <summary>
        /// Set only by SetCredentials and read only by Connect, so credentials given after Connect
        /// have no effect.
        /// </summary>
        Boolean m_authenticate;
        /// <summary>
        /// Read by Send to choose base64 UTF-8 or 7bit for the body; nothing clears it once set.
        /// </summary>
        Boolean m_sendUnicode;
        /// <summary>
        /// Created by Connect; Send and Disconnect use it, so Connect must come first.
        /// </summary>
        Socket m_socket;

        public MailSender(String serverIp, int port)
        {
            m_serverIp = serverIp;
            m_port = port;
        }

        public void SetCredentials(String user, String pass)
        {
            m_authenticate = true;
            m_user = user;
            m_pass = pass;
        }

        public void SendUnicode()
        {
            m_sendUnicode = true;
        }

        /// <summary>
        /// Returns true only when the greeting starts with 220, EHLO gets 250, and then either no
        /// credentials are set, or the login succeeds, or the EHLO reply has no AUTH at all, in
        /// which case the credentials are never sent.
        /// </summary>
        public bool Connect()
        {
            bool retVal = false;
            try
            {
                m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                m_socket.Connect(new IPEndPoint(IPAddress.Parse(m_serverIp), m_port));

                String strSendData;
                String response = ReceiveResponse();

                if( response.StartsWith( "220" ) )
                {
                    retVal = true;
                }
                
                if( retVal )
                {
                    Boolean authExists = false;
                    // EHLO, not HELO, so the server lists its extensions, and with them any AUTH
                    // line.
                    strSendData = "EHLO " + Environment.MachineName + CrLf;
                    m_socket.Send(Encoding.ASCII.GetBytes(strSendData));
                    response = ReceiveResponse();

                    if (response.StartsWith("250"))
                    {
                        retVal = true;
                        // A substring test over the whole multi-line EHLO reply; the exact line is
                        // found again below.
                        authExists = response.Contains("AUTH");
                    }
                    else
                    {
                        retVal = false;
                    }
                    if (retVal)
                    {
                        if (authExists)
                        {
                            if (m_authenticate)
                            {
                                String[] lines = response.Split(new String[] { CrLf }, StringSplitOptions.RemoveEmptyEntries);
                                // Reset so that leaving the loop early reports failure unless the
                                // full login completes.
                                retVal = false;
                                foreach (String line in lines)
                                {
                                    if (line.Contains("AUTH"))
                                    {
                                        // Only the first line holding AUTH is looked at; if it
                                        // does not offer LOGIN, Connect fails instead of trying
                                        // another mechanism.
                                        if (false == line.Contains("LOGIN"))
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            // Each step of AUTH LOGIN must draw the expected
                                            // prompt before the next is sent: user, then password,
                                            // each as base64 of its ASCII bytes, ending with 235
                                            // for success.
                                            if (SendData("AUTH LOGIN" + CrLf, "334 VXNlcm5hbWU6", null))
                                            {
                                                retVal = SendData(Convert.ToBase64String(Encoding.ASCII.GetBytes(m_user)) + CrLf, "334 UGFzc3dvcmQ6", null);
                                                if (false == retVal)
                                                {
                                                    break;
                                                }
                                                retVal = SendData(Convert.ToBase64String(Encoding.ASCII.GetBytes(m_pass)) + CrLf, "235", null);
                                                break;
                                            }
                                            else
                                            {
                                                retVal = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // No credentials: the mail goes without AUTH, as a server may take it from allowed hosts.
                                retVal = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LANDETROLog.LogException(ex);
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// A whole reply of the server, which may come in several pieces: it ends with the line
        /// whose code is followed by a space.
        /// </summary>
        private String ReceiveResponse()
        {
            // A reply longer than 1000 bytes simply takes several passes of the loop.
            Byte[] receiveData = new Byte[1000];
            String response = "";
            while (true)
            {
                int count = m_socket.Receive(receiveData);
                response += Encoding.ASCII.GetString(receiveData, 0, count);
                String[] lines = response.Split(new String[] { CrLf }, StringSplitOptions.RemoveEmptyEntries);
                String last = lines.Length > 0 ? lines[lines.Length - 1] : "";
                // Stops on a closed connection (count 0) or once the text ends in CR LF and its
                // last line has no '-' after the code. For example, "250-SIZE\r\n" alone keeps
                // reading, while "250-SIZE\r\n250 AUTH LOGIN\r\n" returns. Requiring the CR LF
                // keeps a half-received line from being judged.
                if (0 == count || (response.EndsWith(CrLf) && (last.Length < 4 || '-' != last[3])))
                {
                    // Trim drops the final CR LF; callers match only the start of the reply.
                    return response.Trim();
                }
            }
        }

        /// <summary>
        /// With a null encoding the text goes as ASCII; with a null expectedResponse nothing is
        /// read and the call returns true as soon as the bytes are sent.
        /// </summary>
        private bool SendData(String dataToSend, String expectedResponse, Encoding encoding)
        {
            Boolean retVal = false;
            try
            {
                if (null == encoding)
                {
                    m_socket.Send(Encoding.ASCII.GetBytes(dataToSend));
                }
                else
                {
                    m_socket.Send(encoding.GetBytes(dataToSend));
                }
                if (null != expectedResponse)
                {
                    String response = ReceiveResponse();

                    retVal = response.StartsWith(expectedResponse);
                }
                else
                {
                    retVal = true;
                }
            }
            catch (Exception ex)
            {
                Logger.LANDETROLog.LogException(ex);
                retVal = false;
            }
            return retVal;
        }

        private bool SendBase64Data(String dataToSend, String expectedResponse, Encoding encoding)
        {
            Boolean retVal = false;
            try
            {
                if (null == encoding)
                {
                    // InsertLineBreaks breaks the base64 text into lines of 76 characters
                    // separated by CR LF, so the body fits SMTP line limits.
                    dataToSend = Convert.ToBase64String(Encoding.ASCII.GetBytes(dataToSend), Base64FormattingOptions.InsertLineBreaks);
                }
                else
                {
                    dataToSend = Convert.ToBase64String(encoding.GetBytes(dataToSend), Base64FormattingOptions.InsertLineBreaks);
                }

                // Base64 output is plain ASCII, so this step loses nothing whatever encoding
                // produced the bytes.
                m_socket.Send(Encoding.ASCII.GetBytes(dataToSend));

                if (null != expectedResponse)
                {
                    String response = ReceiveResponse();
                    retVal = response.StartsWith(expectedResponse);
                }
                else
                {
                    retVal = true;
                }
            }
            catch (Exception ex)
            {
                Logger.LANDETROLog.LogException(ex);
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Only msg.To[0] is used; an empty To list throws inside the try and gives false.
        /// </summary>
        public Boolean Send(System.Net.Mail.MailMessage msg)
        {
            Boolean retVal = false;
            try
            {
                retVal = true;
                String str;
                if( retVal )
                {
                    str = "MAIL FROM:<" + msg.From.Address + ">" + CrLf;
                    retVal = SendData(str, "250", null);
                }
                if( retVal )
                {
                    str = "RCPT TO:<" + msg.To[0].Address + ">" + CrLf;
                    retVal = SendData(str, "250", null);
                }
                if( retVal )
                {
                    str = "DATA" + CrLf;
                    retVal = SendData(str, "354", null);
                }
                if( retVal )
                {
                    str = "From: <" + msg.From.Address + ">" + CrLf;
                    str += "To: <" + msg.To[0].Address + ">" + CrLf;
                    
                    // The results of the header and body sends are not checked; only the reply to
                    // the closing dot decides what Send returns.
                    SendData(str, null, null);

                    // CR and LF become spaces so the subject stays a single header line and cannot
                    // end the header block early.
                    str = "Subject: " + (msg.Subject ?? String.Empty).Replace("\r", " ").Replace("\n", " ") + CrLf;
                    
                    SendData(str, null, msg.SubjectEncoding);

                    // The empty line made by the double CR LF at the end of these headers
                    // separates the header block from the body.
                    str = "Mime-Version: 1.0;" + CrLf;
                    if (m_sendUnicode)
                    {
                        if (msg.IsBodyHtml)
                        {
                            str += "Content-Type: text/html; charset=UNICODE-1-1;" + CrLf;
                        }
                        else
                        {
                            str += "Content-Type: text/plain; charset=UNICODE-1-1;" + CrLf;
                        }
                        str += "Content-Transfer-Encoding: base64;" + CrLf + CrLf;
                    }
                    else
                    {
                        if (msg.IsBodyHtml)
                        {
                            str += "Content-Type: text/html;" + CrLf;
                        }
                        else
                        {
                            str += "Content-Type: text/plain;" + CrLf;
                        }
                        str += "Content-Transfer-Encoding: 7bit;" + CrLf + CrLf;
                    }

                    SendData(str, null, null);

                    str = msg.Body;

                    if (m_sendUnicode)
                    {
                        // Base64 text has no lines starting with a dot, so this path needs no
                        // dot-stuffing.
                        SendBase64Data(str, null, Encoding.UTF8);
                    }
                    else
                    {
                        SendData(DotStuff(str), null, null);
                    }

                    // The leading CR LF puts the dot on its own line even when the body does not
                    // end with a line break; 250 means the server accepted the message.
                    str = CrLf + "." + CrLf;
                    retVal = SendData(str, "250", null);
                }
            }
            catch( Exception ex )
            {
                Logger.LANDETROLog.LogException(ex);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Doubles a dot at the start of any line so the server does not read it as the end of the
        /// data. For example, "a\r\n.b" becomes "a\r\n..b" and ".x" becomes "..x". Null or empty
        /// text is returned unchanged.
        /// </summary>
        private static String DotStuff(String text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return text;
            }
            text = text.Replace("\n.", "\n..").Replace("\r.", "\r..");
            if (text.StartsWith("."))
            {
                text = "." + text;
            }
            return text;
        }

        /// <summary>
        /// Sends QUIT without reading the reply and closes the socket; it returns true whatever the
        /// server says.
        /// </summary>
        public Boolean Disconnect()
        {
            m_socket.Send(Encoding.ASCII.GetBytes("QUIT" + CrLf));
            m_socket.Close();

            return true;
        }
    }
}
