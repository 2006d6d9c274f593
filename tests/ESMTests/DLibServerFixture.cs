using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DLib;
using DLib.Misc;
using DLibCommon;
using DLibCommon.Interfaces;
using DLibCommon.Settings;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// DLibServer.exe (copied beside the tests, with its data in their Data\DLib) running as a
    /// child process on a free loopback port that dlibsrv.ini names for it and for the tests'
    /// DLibClient.
    /// </summary>
    public class DLibServerFixture : IDisposable
    {
        public static readonly string Folder = Path.GetDirectoryName(typeof(DLibServerFixture).Assembly.Location);
        private readonly string m_shippedSettings;
        private Process m_server;

        public DLibServerFixture()
        {
            if (Directory.Exists(DBaseMgr.DefaultPath))
                Directory.Delete(DBaseMgr.DefaultPath, true);
            m_shippedSettings = File.ReadAllText(Path.Combine(Folder, "dlibsrv.ini"));
            Start();
        }

        /// <summary>
        /// A loopback port nothing listens on now (the tests' servers take one each; a port nothing
        /// listens on is also a server that is down).
        /// </summary>
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static Process StartServer()
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "DLibServer.exe");
            psi.WorkingDirectory = Folder;
            psi.UseShellExecute = false;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(psi);
        }

        /// <summary>
        /// Starts the server on a free port. Other programs of this machine (other test runs) may
        /// take the port before the server listens on it; the server then ends, seeing "another
        /// server", and the tests would reach that program: the server is started again on
        /// another port until the one that answers is this one, with its data in Data\DLib here.
        /// </summary>
        public void Start()
        {
            for (int attempt = 1; ; attempt++)
            {
                SettingsMgr.Settings.Hostname = "localhost";
                SettingsMgr.Settings.Port = FreePort();
                SettingsMgr.SaveSettings();
                m_server = StartServer();
                for (int i = 0; i < 60 && !m_server.HasExited && !ServerMgr.IsServerRunning(); i++)
                    Thread.Sleep(500);
                DLibClient.ResetConnection();
                if (!m_server.HasExited && IsThisServer())
                    return;
                if (!m_server.HasExited)
                    m_server.Kill();
                m_server.WaitForExit();
                Assert.True(attempt < 5, "The event database server did not start.");
            }
        }

        private static bool IsThisServer()
        {
            try
            {
                IServer server = DLibClient.GetServer();
                return server != null && server.DBaseGetDefaultPath() == DBaseMgr.DefaultPath;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Stops the server through IServer.Stop, which ends its program.
        /// </summary>
        public void Stop()
        {
            DLibClient.GetServer().Stop();
            Assert.True(m_server.WaitForExit(30000));
        }

        public void Dispose()
        {
            try
            {
                Stop();
            }
            finally
            {
                if (!m_server.HasExited)
                    m_server.Kill();
                File.WriteAllText(Path.Combine(Folder, "dlibsrv.ini"), m_shippedSettings);
            }
        }
    }

    [CollectionDefinition("DLib server")]
    public class DLibServerCollection : ICollectionFixture<DLibServerFixture>
    {
    }
}
