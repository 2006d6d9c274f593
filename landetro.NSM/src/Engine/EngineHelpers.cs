/*
 * Helpers the engine uses to reach other computers: connecting a network share with given
 * credentials through the Windows networking API, counting mail on POP3 or IMAP servers over a
 * plain or TLS socket, and building SSH key logins and quoted script arguments.
 * ConnectToFolderManager2 owns one share connection and drops it on Dispose.
 * ConnectToFolderManager_obsolete keeps such objects in a shared dictionary keyed by share name.
 * TcpMail owns the socket, reader and writer, and Connect must run before LogOn, GetMailCount and
 * Quit, since it creates the streams they use. POP3 and IMAPMail supply the greeting test and the
 * protocol commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Renci.SshNet;

namespace landetro.NSM.Engine
{
    /// <summary>
    /// Connects this machine to a share of another computer (\\host\C$) with the computer's login,
    /// through the Windows network connections API (mpr.dll), and drops the connection again.
    /// </summary>
    public class ConnectToFolderManager2 : IDisposable
    {
        /// <summary>
        /// Sequential Unicode layout so the fields match the native structure in order; only dwType
        /// and lpRemoteName are set, and the rest stay zero or null.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct NETRESOURCE
        {
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        /// <summary>
        /// Requests a disk (file share) connection.
        /// </summary>
        private const int RESOURCETYPE_DISK = 1;

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(ref NETRESOURCE netResource, string password, string username, int flags);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        /// <summary>
        /// Holds the share name while connected; it is null before a successful connect and after
        /// disconnecting, so a second disconnect or Dispose does nothing.
        /// </summary>
        private string connectedFolder;

        /// <summary>
        /// Throws the Windows error when the share cannot be connected.
        /// </summary>
        public void ConnectToFolder(string netName, string user, string password)
        {
            NETRESOURCE resource = new NETRESOURCE { dwType = RESOURCETYPE_DISK, lpRemoteName = netName };
            // A blank user is sent as null, and flags stay 0. A non-zero return is thrown as a
            // Win32Exception with that code, before connectedFolder is set, so a failed connect
            // leaves nothing to cancel.
            int error = WNetAddConnection2(ref resource, password, string.IsNullOrWhiteSpace(user) ? null : user, 0);
            if (error != 0)
                throw new System.ComponentModel.Win32Exception(error);
            connectedFolder = netName;
        }

        public void DisconectFromFolder()
        {
            if (connectedFolder == null)
                return;
            // The field is cleared before the native call, so a later call returns early. Force
            // true drops the connection even with open files, and the return code is ignored.
            string folder = connectedFolder;
            connectedFolder = null;
            WNetCancelConnection2(folder, 0, true);
        }

        public void Dispose()
        {
            DisconectFromFolder();
        }
    }

    /// <summary>
    /// The same connections for callers that keep only the share's name as their handle.
    /// </summary>
    public class ConnectToFolderManager_obsolete
    {
        public static readonly ConnectToFolderManager_obsolete Instance = new ConnectToFolderManager_obsolete();
        /// <summary>
        /// Connections keyed by share name; the lock guards only the dictionary, and the native
        /// connect and cancel calls run outside it.
        /// </summary>
        private readonly Dictionary<string, ConnectToFolderManager2> connections = new Dictionary<string, ConnectToFolderManager2>();

        public void ConnectToFolder(string netName, string user, string password)
        {
            ConnectToFolderManager2 connection = new ConnectToFolderManager2();
            connection.ConnectToFolder(netName, user, password);
            lock (connections)
                connections[netName] = connection;
        }

        public void DisconectFromFolder(string netName)
        {
            ConnectToFolderManager2 connection;
            lock (connections)
            {
                // An unknown name returns quietly; the entry is removed under the lock, and the
                // cancel runs after the lock is released.
                if (!connections.TryGetValue(netName, out connection))
                    return;
                connections.Remove(netName);
            }
            connection.DisconectFromFolder();
        }
    }

    /// <summary>
    /// A line-based mail protocol session over TCP, TLS from the start when encrypted.
    /// </summary>
    public abstract class TcpMail : IDisposable
    {
        public class TcpMailException : Exception
        {
            public TcpMailException(string message) : base(message) { }
        }

        private readonly string host;
        private readonly int port;
        private readonly bool encrypted;
        /// <summary>
        /// Created by Connect; the reader and writer exist only after Connect succeeds.
        /// </summary>
        private TcpClient client;
        private StreamReader reader;
        private StreamWriter writer;

        protected TcpMail(string host, int port, bool encrypted)
        {
            this.host = host;
            this.port = port;
            this.encrypted = encrypted;
        }

        /// <summary>
        /// Connects within the timeout (TimeoutException) and reads the server's greeting.
        /// </summary>
        public void Connect(int timeoutMs)
        {
            client = new TcpClient();
            // BeginConnect with a timed wait bounds the connect; on expiry the client is closed
            // and a TimeoutException is thrown.
            IAsyncResult connecting = client.BeginConnect(host, port, null, null);
            if (!connecting.AsyncWaitHandle.WaitOne(timeoutMs))
            {
                client.Close();
                throw new TimeoutException();
            }
            client.EndConnect(connecting);
            // The same limit then applies to every read and write on the socket.
            client.ReceiveTimeout = timeoutMs;
            client.SendTimeout = timeoutMs;
            Stream stream = client.GetStream();
            if (encrypted)
            {
                // TLS starts right away, before any protocol text, with host as the name the
                // server certificate is checked against.
                SslStream ssl = new SslStream(stream);
                ssl.AuthenticateAsClient(host);
                stream = ssl;
            }
            reader = new StreamReader(stream);
            // Mail protocols end lines with CRLF; AutoFlush sends each command at once, so its
            // reply can be read straight after.
            writer = new StreamWriter(stream) { NewLine = "\r\n", AutoFlush = true };
            CheckGreeting(ReadLine());
        }

        protected abstract void CheckGreeting(string greeting);

        protected string ReadLine()
        {
            // End of stream is turned into a connection-reset SocketException, so callers never
            // see a null line.
            string line = reader.ReadLine();
            if (line == null)
                throw new SocketException((int)SocketError.ConnectionReset);
            return line;
        }

        protected void WriteLine(string line)
        {
            writer.WriteLine(line);
        }

        public abstract void LogOn(string user, string password);
        public abstract int GetMailCount();
        public abstract void Quit();

        /// <summary>
        /// Closing the client also ends the streams over it; a second call does nothing because
        /// client is nulled.
        /// </summary>
        public void Close()
        {
            if (client != null)
                client.Close();
            client = null;
        }

        public void Dispose()
        {
            Close();
        }
    }

    /// <summary>
    /// POP3 session (RFC 1939): USER/PASS, STAT for the mail count, QUIT.
    /// </summary>
    public class POP3 : TcpMail
    {
        public class Pop3Exception : Exception
        {
            public Pop3Exception(string message) : base(message) { }
        }

        public POP3(string host, int port, bool encrypted) : base(host, port, encrypted) { }

        /// <summary>
        /// A null command only reads a reply; any reply not starting with +OK becomes a
        /// Pop3Exception holding the server's text.
        /// </summary>
        private string Command(string command)
        {
            if (command != null)
                WriteLine(command);
            string response = ReadLine();
            if (!response.StartsWith("+OK"))
                throw new Pop3Exception(response);
            return response;
        }

        protected override void CheckGreeting(string greeting)
        {
            if (!greeting.StartsWith("+OK"))
                throw new Pop3Exception(greeting);
        }

        public override void LogOn(string user, string password)
        {
            Command("USER " + user);
            Command("PASS " + password);
        }

        public override int GetMailCount()
        {
            // STAT answers "+OK count size": "+OK 3 1200" gives 3.
            return int.Parse(Command("STAT").Split(' ')[1]);
        }

        public override void Quit()
        {
            Command("QUIT");
        }
    }

    /// <summary>
    /// IMAP session (RFC 3501) on one folder: LOGIN, STATUS folder (MESSAGES) for the mail count,
    /// LOGOUT.
    /// </summary>
    public class IMAPMail : TcpMail
    {
        private readonly string folderName;
        /// <summary>
        /// Tag counter giving A1, A2 and so on, so a command's final tagged reply can be told apart
        /// from untagged lines.
        /// </summary>
        private int tag;

        public IMAPMail(string folderName, string host, int port, bool encrypted) : base(host, port, encrypted)
        {
            // A blank folder name means INBOX.
            this.folderName = string.IsNullOrWhiteSpace(folderName) ? "INBOX" : folderName;
        }

        private List<string> Command(string command)
        {
            // Lines without this tag, such as "* STATUS INBOX (MESSAGES 4)", are collected; the
            // tagged line ends the loop and must carry OK, otherwise TcpMailException holds it.
            string prefix = "A" + (++tag);
            WriteLine(prefix + " " + command);
            List<string> lines = new List<string>();
            while (true)
            {
                string line = ReadLine();
                if (!line.StartsWith(prefix + " "))
                {
                    lines.Add(line);
                    continue;
                }
                if (!line.Substring(prefix.Length + 1).StartsWith("OK"))
                    throw new TcpMailException(line);
                return lines;
            }
        }

        protected override void CheckGreeting(string greeting)
        {
            // PREAUTH is accepted as a greeting as well as OK.
            if (!greeting.StartsWith("* OK") && !greeting.StartsWith("* PREAUTH"))
                throw new TcpMailException(greeting);
        }

        private static string Quote(string text)
        {
            // Backslashes are doubled before quotes are escaped, so the backslashes added for
            // quotes are not doubled again: ab"c becomes "ab\"c". Null becomes "".
            return "\"" + (text ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        public override void LogOn(string user, string password)
        {
            Command("LOGIN " + Quote(user) + " " + Quote(password));
        }

        public override int GetMailCount()
        {
            foreach (string line in Command("STATUS " + Quote(folderName) + " (MESSAGES)"))
            {
                // The first collected line with MESSAGES and a number, in any case, gives the
                // count: "(MESSAGES 4)" gives 4. If no line matches, an exception is thrown.
                Match match = Regex.Match(line, @"MESSAGES\s+(\d+)", RegexOptions.IgnoreCase);
                if (match.Success)
                    return int.Parse(match.Groups[1].Value);
            }
            throw new TcpMailException(Ex.Translate("No mail count for folder {0}", folderName));
        }

        public override void Quit()
        {
            Command("LOGOUT");
        }
    }

    /// <summary>
    /// Helpers of the SSH engine.
    /// </summary>
    public static class SSHEx
    {
        /// <summary>
        /// Key authentication with a private key file's content (OpenSSH or PEM), with or
        /// without passphrase.
        /// </summary>
        public static PrivateKeyAuthenticationMethod GetPrivateKeyAuthentificationMethod(string user, Stream privateKey, string passPhrase)
        {
            // A null or empty passphrase uses the PrivateKeyFile constructor without one.
            PrivateKeyFile keyFile = string.IsNullOrEmpty(passPhrase) ? new PrivateKeyFile(privateKey) : new PrivateKeyFile(privateKey, passPhrase);
            return new PrivateKeyAuthenticationMethod(user, keyFile);
        }

        /// <summary>
        /// Adds a value to a script's command line, quoted for the remote shell.
        /// </summary>
        public static string AddStrParameters(string parameters, string value)
        {
            // Wraps the value in single quotes and turns each quote inside it into '\'' (close,
            // escaped quote, reopen), so the shell reads one literal word: it's becomes 'it'\''s'.
            // Null becomes '' and values are joined with one space.
            string quoted = "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
            return string.IsNullOrEmpty(parameters) ? quoted : parameters + " " + quoted;
        }
    }
}
