using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DLib;
using DLib.Misc;
using DLibCommon;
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
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            SettingsMgr.Settings.Hostname = "localhost";
            SettingsMgr.Settings.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            SettingsMgr.SaveSettings();
            Start();
        }

        public static Process StartServer()
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "DLibServer.exe");
            psi.WorkingDirectory = Folder;
            psi.UseShellExecute = false;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(psi);
        }

        public void Start()
        {
            m_server = StartServer();
            for (int i = 0; i < 60 && !ServerMgr.IsServerRunning(); i++)
                Thread.Sleep(500);
            DLibClient.ResetConnection();
            Assert.NotNull(DLibClient.GetServer());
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
