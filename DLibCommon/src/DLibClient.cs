/*
 * Keeps a .NET Remoting proxy to the IServer named by SettingsMgr's host, port and URI alive from
 * a background thread. The thread pings the current proxy every second. When the ping fails or no
 * proxy exists, it registers a fresh TCP channel, gets a proxy from Activator.GetObject and pings
 * it before publishing it in server. ConnectionAttempted tells callers that a ping or attempt has
 * finished since the flag was last cleared. GetServer and ResetConnection block on it, then read
 * whatever server holds, which is null after a failed attempt.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;

using DLibCommon;
using DLibCommon.Interfaces;
using DLibCommon.Settings;

namespace DLibCommon
{
    public static class DLibClient
    {
        static DLibClient()
        {
            // The thread starts on first use of the class, so the first GetServer call may wait
            // through one whole connection attempt.
            serverHost = SettingsMgr.Settings.Hostname;
            serverPort = SettingsMgr.Settings.Port;
            serverUri = SettingsMgr.Settings.Uri;
            connectionThread = new Thread(ConnectionThreadProc);
            connectionThread.Name = "DLib connection thread";
            // Background, so the endless loop does not keep the process alive.
            connectionThread.IsBackground = true;
            connectionThread.Start();
        }

        static IServer server = null;
        static string serverHost;
        static int serverPort;
        static string serverUri;

        static Thread connectionThread;
        static TcpChannel registeredChannel = null;
        static bool ConnectionAttempted { get; set; }

        /// <summary>
        /// Reads the settings on each call, unlike the cached host used for connecting, which only
        /// ResetConnection refreshes.
        /// </summary>
        public static string ServerHost { get { return SettingsMgr.Settings.Hostname; } }

        public static IServer GetServer()
        {
            WaitForConnectionAttempt();
            return server;
        }

        public static void ResetConnection()
        {
            LANDETROLog.LogInfo("Resetting connection.");
            // Clearing server makes the connection thread skip its ping and reconnect with the
            // reloaded settings on its next pass.
            serverUri = SettingsMgr.Settings.Uri;
            serverPort = SettingsMgr.Settings.Port;
            serverHost = SettingsMgr.Settings.Hostname;
            server = null;
            //Wait 2 times ... the first wait might contain a ping to the server
            //which was possible successful, thus skipping the attempt to
            //reestablish connection;
            WaitForConnectionAttempt(true);
            WaitForConnectionAttempt(true);
        }

        private static void ConnectionThreadProc()
        {
            ConnectionAttempted = false;
            server = null;
            while (true)
            {
                // A successful ping counts as an attempt and skips reconnecting. A failed one
                // drops the proxy and falls through to reconnect at once.
                if (server != null)
                {
                    try
                    {
                        server.Ping();
                        ConnectionAttempted = true;
                        Thread.Sleep(1000);
                        continue;
                    }
                    catch (Exception ex)
                    {
                        LANDETROLog.LogExceptionEx("Ping to server failed attempting to, reconnecting", ex);
                        server = null;
                    }
                }

                ConnectionAttempted = false;
                LANDETROLog.LogInfo("Attempting to connect to server tcp://{0}:{1}/{2}", serverHost, serverPort, serverUri);

                try
                {
                    IServer res = null;

                    BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();
                    BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
                    serverProvider.TypeFilterLevel = TypeFilterLevel.Full;

                    IDictionary props = new Hashtable();
                    props["name"] = Guid.NewGuid().ToString();
                    // Port 0 lets the system choose a free port for the channel's listening side.
                    // Full type filter level allows all serializable types to be deserialized in
                    // incoming messages.
                    props["port"] = 0;
                    props["typeFilterLevel"] = TypeFilterLevel.Full;

                    props["name"] = Guid.NewGuid().ToString();
                    props["includeVersions"] = false;
                    props["strictBinding"] = false;
                    props["secure"] = false;

                    props["authorizedGroup"] = @"Everyone";
                    props["clientConnectionLimit"] = 100;  

                    // Only one channel is kept registered; the one from an earlier attempt is
                    // removed before a new one is registered.
                    if (registeredChannel != null)
                    {
                        ChannelServices.UnregisterChannel(registeredChannel);
                        registeredChannel = null;
                    }

                    TcpChannel channel = new TcpChannel(props, clientProvider, serverProvider);

                    ChannelServices.RegisterChannel(channel, false);
                    registeredChannel = channel;
                    // GetObject only builds a proxy without contacting the server, so the Ping
                    // that follows is what proves the connection before server is set.
                    res = (IServer)Activator.GetObject(typeof(IServer), String.Format("tcp://{0}:{1}/{2}", serverHost, serverPort, serverUri));
                    if (res != null)
                    {
                        res.Ping();
                        server = res;
                    }
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogExceptionEx("Failed to connect to server", ex);
                    server = null;
                }

                if (server != null)
                {
                    LANDETROLog.LogInfo("Successfully connected to server tcp://{0}:{1}/{2}", serverHost, serverPort, serverUri);
                }
                // Set after success and failure alike, so waiters are released either way and must
                // check for null.
                ConnectionAttempted = true;
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Polls every 100 ms. With force the flag is cleared first, so the wait lasts until the
        /// thread finishes its next ping or attempt instead of returning on an earlier one.
        /// </summary>
        private static void WaitForConnectionAttempt(bool force = false)
        {
            LANDETROLog.LogInfo("Waiting to connect to server.");
            if (force)
            {
                ConnectionAttempted = false;
            }
            while (!ConnectionAttempted)
            {
                Thread.Sleep(100);
            }
            LANDETROLog.LogInfo("Wait completed.");
        }
    }
}
