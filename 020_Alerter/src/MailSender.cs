using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Alerter
{
    internal class MailSender
    {
        String m_serverIp;
        String m_user;
        String m_pass;
        Boolean m_authenticate;
        Boolean m_sendUnicode;
        Socket m_socket;

        public MailSender(String serverIp)
        {
            m_serverIp = serverIp;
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

        public bool Connect()
        {
            bool retVal = false;
            try
            {
                m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                m_socket.Connect(new IPEndPoint(IPAddress.Parse(m_serverIp), 25));

                String strSendData;
                Byte[] receiveData = new Byte[1000];

                m_socket.Receive(receiveData);

                String response = Encoding.ASCII.GetString(receiveData).Trim();

                if( response.StartsWith( "220" ) )
                {
                    retVal = true;
                }
                
                if( retVal )
                {
                    Boolean authExists = false;
                    strSendData = "EHLO " + Environment.MachineName + Environment.NewLine;
                    m_socket.Send(Encoding.ASCII.GetBytes(strSendData));
                    m_socket.Receive(receiveData);

                    response = Encoding.ASCII.GetString(receiveData).Trim();

                    if (response.StartsWith("250"))
                    {
                        retVal = true;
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
                                String[] lines = response.Split(new String[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                                retVal = false;
                                foreach (String line in lines)
                                {
                                    if (line.Contains("AUTH"))
                                    {
                                        if (false == line.Contains("LOGIN"))
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            if (SendData("AUTH LOGIN" + Environment.NewLine, "334 VXNlcm5hbWU6", null))
                                            {
                                                retVal = SendData(Convert.ToBase64String(Encoding.ASCII.GetBytes(m_user)) + Environment.NewLine, "334 UGFzc3dvcmQ6", null);
                                                if (false == retVal)
                                                {
                                                    break;
                                                }
                                                retVal = SendData(Convert.ToBase64String(Encoding.ASCII.GetBytes(m_pass)) + Environment.NewLine, "235", null);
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
                                retVal = false;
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
                    byte[] receiveData = new byte[1000];
                    m_socket.Receive(receiveData);

                    String response = Encoding.ASCII.GetString(receiveData).Trim();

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
                    dataToSend = Convert.ToBase64String(Encoding.ASCII.GetBytes(dataToSend));
                }
                else
                {
                    dataToSend = Convert.ToBase64String(encoding.GetBytes(dataToSend));
                }

                m_socket.Send(Encoding.ASCII.GetBytes(dataToSend));

                if (null != expectedResponse)
                {
                    byte[] receiveData = new byte[1000];
                    m_socket.Receive(receiveData);

                    String response = Encoding.ASCII.GetString(receiveData).Trim();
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

        public Boolean Send(System.Net.Mail.MailMessage msg)
        {
            Boolean retVal = false;
            try
            {
                retVal = true;
                String str;
                if( retVal )
                {
                    str = "MAIL FROM:<" + msg.From.Address + ">" + Environment.NewLine;
                    retVal = SendData(str, "250", null);
                }
                if( retVal )
                {
                    str = "RCPT TO:<" + msg.To[0].Address + ">" + Environment.NewLine;
                    retVal = SendData(str, "250", null);
                }
                if( retVal )
                {
                    str = "DATA" + Environment.NewLine;
                    retVal = SendData(str, "354", null);
                }
                if( retVal )
                {
                    str = "From: <" + msg.From.Address + ">" + Environment.NewLine;
                    str += "To: <" + msg.To[0].Address + ">" + Environment.NewLine;
                    
                    SendData(str, null, null);

                    str = "Subject: " + (msg.Subject ?? String.Empty).Replace("\r", " ").Replace("\n", " ") + Environment.NewLine;
                    
                    SendData(str, null, msg.SubjectEncoding);

                    str = "Mime-Version: 1.0;" + Environment.NewLine;
                    if (m_sendUnicode)
                    {
                        if (msg.IsBodyHtml)
                        {
                            str += "Content-Type: text/html; charset=UNICODE-1-1;" + Environment.NewLine;
                        }
                        else
                        {
                            str += "Content-Type: text/plain; charset=UNICODE-1-1;" + Environment.NewLine;
                        }
                        str += "Content-Transfer-Encoding: base64;" + Environment.NewLine + Environment.NewLine;
                    }
                    else
                    {
                        if (msg.IsBodyHtml)
                        {
                            str += "Content-Type: text/html;" + Environment.NewLine;
                        }
                        else
                        {
                            str += "Content-Type: text/plain;" + Environment.NewLine;
                        }
                        str += "Content-Transfer-Encoding: 7bit;" + Environment.NewLine + Environment.NewLine;
                    }

                    SendData(str, null, null);

                    str = msg.Body;

                    if (m_sendUnicode)
                    {
                        SendBase64Data(str, null, Encoding.UTF8);
                    }
                    else
                    {
                        SendData(DotStuff(str), null, null);
                    }

                    str = Environment.NewLine + "." + Environment.NewLine;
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

        public Boolean Disconnect()
        {
            m_socket.Send(Encoding.ASCII.GetBytes("QUIT"));

            return true;
        }
    }
}
