using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using DLib.Misc;
using DLibCommon;
using DLibCommon.FilterEval;
using DLibCommon.Interfaces;
using DLibCommon.Meta;
using DLibCommon.Settings;
using MiscUtils.FileSystem;
using selmcrmi;
using UpdaterLib;

namespace DLib
{
    /// <summary>
    /// Publishes the database server (IServer) over .NET Remoting TCP at the port and name of
    /// dlibsrv.ini (SettingsMgr), as DLibClient reaches it: tcp://Hostname:Port/Uri.
    /// </summary>
    public static class ServerMgr
    {
        private static volatile bool s_keepRunning;

        /// <summary>
        /// True while the server runs; IServer.Stop clears it and the program ends.
        /// </summary>
        public static bool KeepRunning
        {
            get { return s_keepRunning; }
            set { s_keepRunning = value; }
        }

        /// <summary>
        /// Whether something already answers at the server's host and port.
        /// </summary>
        public static bool IsServerRunning()
        {
            try
            {
                using (new TcpClient(SettingsMgr.Settings.Hostname, SettingsMgr.Settings.Port))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public static void StartListening()
        {
            // Filters are read in the formats the console writes them.
            FilterApi.InitParsing(FormatUtils.ParseDate, FormatUtils.ParseTime, FormatUtils.ParseTimeStamp);

            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            serverProvider.TypeFilterLevel = TypeFilterLevel.Full;
            IDictionary props = new Hashtable();
            props["name"] = "DLibServer";
            props["port"] = SettingsMgr.Settings.Port;
            // The objects handed to clients are reached at the host the clients use, not at an
            // address Mono picks from the machine's name.
            props["machineName"] = SettingsMgr.Settings.Hostname;
            TcpChannel channel = new TcpChannel(props, new BinaryClientFormatterSinkProvider(), serverProvider);
            ChannelServices.RegisterChannel(channel, false);
            RemotingServices.Marshal(new Server(), SettingsMgr.Settings.Uri, typeof(IServer));
            KeepRunning = true;
            LANDETROLog.LogInfo("Listening at tcp://{0}:{1}/{2}, databases in {3}", SettingsMgr.Settings.Hostname, SettingsMgr.Settings.Port, SettingsMgr.Settings.Uri, DBaseMgr.DefaultPath);
        }
    }

    /// <summary>
    /// The server's side of IServer: databases through DBaseMgr, versions and updates of this
    /// installation through UpdaterLib.
    /// </summary>
    public class Server : MarshalByRefObject, IServer
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Stop()
        {
            LANDETROLog.LogInfo("Stop requested.");
            DBaseMgr.CloseAllDbs();
            ServerMgr.KeepRunning = false;
        }

        public void Ping()
        {
        }

        public IFileSystem GetFileSystem()
        {
            return new FileSystem();
        }

        public string DBaseGetId(string path, string name)
        {
            return DBMeta.GetDatabaseId(path, name);
        }

        public string GetServerVersion()
        {
            return typeof(Server).Assembly.GetName().Version.ToString(3);
        }

        /// <summary>
        /// The patch ids of the updates in this installation's update history.
        /// </summary>
        public List<string> GetInstalledUpdates()
        {
            List<string> ids = new List<string>();
            foreach (ESMUpdatePackage package in new Operations().LoadMissingUpdates(new Configuration().UpdateHistoryFilePath, new List<ESMUpdatePackage>()))
                ids.Add(package.PatchID);
            return ids;
        }

        public string GetDatabaseBuildNumber()
        {
            return typeof(Server).Assembly.GetName().Version.Build.ToString();
        }

        public bool StartUpdater()
        {
            try
            {
                Process.Start(new Configuration().UpdaterExe);
                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                return false;
            }
        }

        public UpdaterState GetDatabaseUpdaterState()
        {
            Operations operations = new Operations();
            return operations.LoadUpdaterStateConfiguration(new Configuration().UpdaterStateFilePath, operations.InitializeUpdaterStateClass());
        }

        public string GetExecutionPath()
        {
            return Config.HomeFolder;
        }

        public IDBase DBaseOpen(DConnectionInfo connInfo, out bool alreadyOpened)
        {
            return DBaseMgr.Open(connInfo, out alreadyOpened);
        }

        public void RunOps(List<DBaseOperation> ops, bool blockOpen = true)
        {
            DBaseMgr.RunOps(ops, blockOpen);
        }

        public bool DBaseExists(string path, string name)
        {
            return DBaseMgr.Exists(path, name);
        }

        public bool DBasePathExists(string path)
        {
            return Directory.Exists(path);
        }

        public string DBaseGetDefaultPath()
        {
            return DBaseMgr.DefaultPath;
        }

        public bool DBaseIsEncrypted(string path, string name)
        {
            DBMeta meta = DBaseMgr.GetMeta(path, name);
            return meta != null && meta.Encrypted;
        }

        public bool DBaseIsPasswordOK(string path, string name, string password)
        {
            DBMeta meta = DBaseMgr.GetMeta(path, name);
            return meta != null && v2.DBase.IsPasswordOK(meta, password);
        }

        public List<string> EnumDBases(string path)
        {
            return DBaseMgr.Enum(path);
        }
    }

    /// <summary>
    /// The server's folders, for the folder browser of a client.
    /// </summary>
    public class FileSystem : MarshalByRefObject, IFileSystem
    {
        public List<string> GetSubFolders(string path)
        {
            try
            {
                return new List<string>(string.IsNullOrEmpty(path) ? Directory.GetLogicalDrives() : Directory.GetDirectories(path));
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                return new List<string>();
            }
        }
    }
}
