using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;
using System.IO;
using System.ComponentModel;
using Microsoft.Win32;
using selmcrmi.ComputersSettings;

namespace EvtMgrs
{
    /// <summary>
    /// Keeps one ConnectionInfo per full share name in a synchronized table; every OpenConnection
    /// that returns NO_ERROR adds a reference that a ReleaseConnection call must balance.
    /// </summary>
    public class ConnectionsMgr
    {
        /// <summary>
        /// Key is the full UNC share name such as \\machine\IPC$, value is a ConnectionInfo.
        /// </summary>
        protected Hashtable connections;

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(ref NETRESOURCE lpNetResource,
               string lpPassword, string lpUsername, int dwFlags);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetCancelConnection2(string lpName,
               int dwFlags, bool fForce);

        // Constructor
        public ConnectionsMgr()
        {
            // The synchronized wrapper covers single calls only; multi-step checks still lock the
            // table itself, and the locks nest because Monitor is reentrant on the same thread.
            connections = Hashtable.Synchronized(new Hashtable());
        }

        // error codes
        private static int RESOURCEDISPLAYTYPE_GENERIC = 0x00000000;
        private static int RESOURCEUSAGE_CONNECTABLE = 0x00000001;
        private static int RESOURCETYPE_ANY = 0;
        public static int NO_ERROR = 0;
        public static int ERROR_SESSION_CREDENTIAL_CONFLICT = 1219;
        public static int E_FAIL = -1;
        /// <summary>
        /// Connections whose last reference is at least this many minutes old are offered for
        /// release by CloseIdleConnections.
        /// </summary>
        private static int MINUTES_TO_IDLE = 60;

        // connect to a specific machine using credentials configured for that machine in the engine
        // or credentials configured in a group of machines or anonymous if none are defined
        // returns -1 in case of error
        public int OpenConnection(string _machine, string _shareName, string _computerGroup)
        {
            int returnCode = E_FAIL;
            // An empty share name falls back to the IPC$ share, e.g. machine "srv1" gives
            // \\srv1\IPC$.
            string fullShareName = string.Format("\\\\{0}\\IPC$", _machine);
            if (_shareName.Length != 0)
                fullShareName = string.Format("\\\\{0}\\{1}", _machine, _shareName);

            try
            {
                // First we need to determine whether or not we already have
                // a connection to the machine, and that the connection is open
                lock (connections)
                {
                    if (connections.ContainsKey(fullShareName))
                    {
                        ConnectionInfo connection = (ConnectionInfo)connections[fullShareName];
                        returnCode = NO_ERROR;
                        
                        // The reference is added before the check, so a failed check is released
                        // with force below and the entry is removed whatever its count.
                        connection.AddReference();

                        // check if the connection is still usable
                        try
                        {
                            // The reachability test swaps IPC for C, so \\srv1\IPC$ is checked as
                            // \\srv1\C$; for other share names the replace usually changes
                            // nothing.
                            string localPath = fullShareName.Replace("IPC", "C");
                            DirectoryInfo shareDirectory = new DirectoryInfo(localPath);
                            if (!shareDirectory.Exists)
                            {
                                LANDETROLog.LogWarning("Share doesn't exist anymore {0}. Connection will be reset", fullShareName);
                                returnCode = E_FAIL;
                            }
                            else
                                LANDETROLog.LogInfo("{0} is accessible", fullShareName);
                        }
                        catch (Exception ex)
                        {
                            LANDETROLog.LogWarning("Could not connect to the share anymore {0}, error: {1}. Connection will be reset", fullShareName, ex.Message);
                            returnCode = E_FAIL;
                        }

                        // Dropping the stale entry here makes the block below open a new
                        // connection in the same call.
                        if (returnCode != NO_ERROR)
                            ReleaseConnection(fullShareName, true, true);
                    }
                }
                //new connection or couldn't verify an existing connection
                if (returnCode != NO_ERROR)
                {
                    //no connections are currently open or we removed the current one
                    NETRESOURCE netResource = new NETRESOURCE();

                    netResource.lpRemoteName = fullShareName;
                    netResource.dwUsage = RESOURCEUSAGE_CONNECTABLE;
                    netResource.dwDisplayType = RESOURCEDISPLAYTYPE_GENERIC;
                    netResource.dwType = RESOURCETYPE_ANY;
                    netResource.lpProvider = null;
                    netResource.lpComment = null;
                    netResource.lpLocalName = null;

                    string userName = ""; string password = "";

                    //---- retrieve the password from the config manager

                    ComputersManager computersManager = new ComputersManager();
                    // Credential order: computer entry, then the group named by the caller only
                    // when the computer is unknown, otherwise the computer's own group when
                    // InheritCredentials is set; with none, empty strings become null and the
                    // current identity is used.
                    ComputerInfo computer = computersManager.GetComputerByName(_machine);
                    if (computer == null)
                    {
                        if (_computerGroup != null && _computerGroup.Length > 0)
                        {
                            // use the group of computers credentials
                            ComputerGroupInfo group = computersManager.GetGroupByName(_computerGroup);
                            if (group != null)
                            {
                                userName = group.UserName;
                                password = group.Password;
                            }
                        }
                    }
                    else
                    {
                        // use the credentials configure in the computer entry
                        userName = computer.UserName;
                        password = computer.Password;
                        if (computer.InheritCredentials)
                        {
                            // use the group of computers credentials
                            // this is the case when credentials have been configured for this computer
                            // but the user wants them to be overriden by the group credentials
                            ComputerGroupInfo group = computersManager.GetGroup(computer.GroupId);
                            userName = group.UserName;
                            password = group.Password;
                        }
                    }
                    
                    // check if we need to find out what is the machine domain to append to the user name
                    int indexOfAtSymbol = userName.IndexOf('@');
                    // Without an @ suffix the machine name serves as the domain, so "admin" for
                    // srv1 becomes srv1\admin.
                    string domain = _machine;

                    // Index 0 is excluded, so a name starting with @ is left as it is; "bob@corp"
                    // becomes corp\bob.
                    if (indexOfAtSymbol > 0)
                    {
                        if (indexOfAtSymbol < userName.Length)
                            domain = userName.Substring(indexOfAtSymbol + 1);

                        // the user name will contain the nandatory domain of format:
                        // user@domain, it will be converted to domain\user
                        userName = userName.Substring(0, indexOfAtSymbol);
                    }

                    if (userName.Length > 0 && userName.IndexOf('\\') == -1)
                        userName = string.Format("{0}\\{1}", domain, userName);

                    returnCode = WNetAddConnection2(ref netResource, password.Length > 0 ? password : null, userName.Length > 0 ? userName : null, 0);

                    // A credential conflict (1219) means a session to that machine already exists
                    // under other credentials; it is treated as success and reused.
                    if (returnCode == NO_ERROR || returnCode == ERROR_SESSION_CREDENTIAL_CONFLICT)
                    {
                        LANDETROLog.LogInfo("Connection opened to {0}, return code {1}", fullShareName, returnCode);

                        EnableLANguardLogging(_machine);
                        
                        // we got the connection, we need to add it to our connections hash
                        ConnectionInfo newConnection = new ConnectionInfo(fullShareName);
                        lock (connections)
                        {
                            // The WNet call runs outside the lock, so two threads may both
                            // connect; the loser recurses and takes the existing entry's reference
                            // path instead of adding a duplicate.
                            if (!connections.ContainsKey(fullShareName))
                                connections[fullShareName] = newConnection;
                            else
                            {
                                // another thread already opened the connection and added it to the hashtable
                                LANDETROLog.LogInfo("Another thread already opened a connection to  {0}", fullShareName);

                                // recursive call
                                return OpenConnection(_machine, _shareName, _computerGroup);
                            }
                        }

                        // Normalizes 1219 to success for the caller.
                        returnCode = NO_ERROR;
                    }
                    else
                    {
                        Win32Exception ex = new Win32Exception(returnCode);
                        LANDETROLog.LogError("ERROR: error opening connection to {0}, error {1}", fullShareName, ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR:unexpected error openning connection to {2}. error: {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : "", fullShareName);
            }

            return returnCode;
        }

        // release a connection without forcing this connection to actually be closed
        public int ReleaseConnection(string _machine, string _shareName, bool _closeIfNotUsedAnymore, bool _forceClosingConnection)
        {
            string fullShareName = string.Format("\\\\{0}\\IPC$", _machine);
            if (_shareName.Length != 0)
                fullShareName = string.Format("\\\\{0}\\{1}", _machine, _shareName);

            // Release the connection
            return ReleaseConnection(fullShareName, _closeIfNotUsedAnymore, _forceClosingConnection);
        }

        // release a connection without forcing this connection to actually be closed
        public int ReleaseConnection(string _fullShareName, bool _closeIfNotUsedAnymore, bool _forceClosingConnection)
        {
            // Stays E_FAIL only if an exception is thrown; otherwise it is NO_ERROR or the
            // WNetCancelConnection2 result.
            int returnCode = E_FAIL;
            string fullShareName = _fullShareName;

            try
            {
                // Decrease the reference to the connection
                // Or disconnect if necessary 

                // First find which drive is the connection
                // Decrease the reference by 1
                // If this is now 0 then decide what to do:
                //		left the connection open
                //		close the connection
                bool doClose = _forceClosingConnection;

                ConnectionInfo connection = null;
                lock (connections)
                {
                    if (connections.ContainsKey(fullShareName))
                    {
                        // A forced release removes the entry without touching its reference count.
                        if (_forceClosingConnection)
                            connections.Remove(fullShareName);
                        else
                        {
                            connection = (ConnectionInfo)connections[fullShareName];
                            connection.Release();

                            // Only the last release with the close flag set closes the connection;
                            // otherwise it stays open with a lower count.
                            if (_closeIfNotUsedAnymore && !connection.IsInUse())
                            {
                                doClose = true;
                                connections.Remove(fullShareName);
                            }
                        }
                    }
                }
                // Close the connection if that is what is required
                if (doClose)
                {
                    // The cancel runs outside the lock so a slow network call does not block other
                    // threads; fForce true closes even with open files.
                    returnCode = WNetCancelConnection2(fullShareName, 0, true);
                    Win32Exception ex = new Win32Exception(returnCode);
                    LANDETROLog.LogInfo("Closed connection to {0}, result {1}", fullShareName, ex.Message);
                }
                else {
                    LANDETROLog.LogInfo("Released reference of connection to {0}", fullShareName);
                    returnCode = NO_ERROR;
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR:unexpected error releasing connection to {2}. error: {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : "", _fullShareName);
            }
            return returnCode;
        }

        // close idle connections that may be with error
        public void CloseIdleConnections()
        {
            try
            {
                lock (connections)
                {
                    // Iterates over a copy because ReleaseConnection removes entries from the
                    // table during the loop.
                    foreach (ConnectionInfo connection in new ArrayList(connections.Values))
                    {
                        if ((DateTime.Now - connection.lastReferenceTime).TotalMinutes >= MINUTES_TO_IDLE && !connection.IsInUse())
                        {
                            LANDETROLog.LogInfo("Connection to {0} possible idled", connection.RemoteName);

                            // try to close the idle connection
                            ReleaseConnection(connection.RemoteName, true, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR:unexpected error closing idle connections. error: {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : "");
            }
        }

        /// <summary>
        /// Sets EventLog to 1 under the Config key of the first LANDETRO subkey whose name contains
        /// LNSS on the remote machine; every failure is logged and swallowed so opening the
        /// connection still succeeds.
        /// </summary>
        protected void EnableLANguardLogging(string machine)
        {
            RegistryKey lnssConfigKey = null;
            RegistryKey regKeyLanguard = null;
            RegistryKey regKeyMachine = null;
            try
            {
                regKeyMachine = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, machine);
                if (regKeyMachine == null)
                {
                    LANDETROLog.LogError("ERROR opening remote registry on machine {0} to check for LNSS", machine);
                    return;
                }

                try
                {
                    regKeyLanguard = regKeyMachine.OpenSubKey(@"SOFTWARE\LANDETRO");
                }
                catch (Exception ex)
                {
                    // should be a permissions issue
                    LANDETROLog.LogInfo("LANDETRO reg key not accessible on machine {0}, err {1}", machine, ex.Message);
                    // An empty message marks a condition already logged, so the catch below skips
                    // the error log.
                    throw new Exception("", null);
                }

                if (regKeyLanguard == null)
                {
                    LANDETROLog.LogInfo("LANDETRO reg key not present on machine {0}", machine);
                    throw new Exception("", null);
                }

                string[] subKeys = regKeyLanguard.GetSubKeyNames();
                string lnssKey = "";
                // Only the first matching subkey is used when several names contain LNSS.
                foreach (string key in subKeys)
                    if (key.Contains("LNSS"))
                    {
                        lnssKey = key;
                        break;
                    }
                if (lnssKey.Length == 0)
                {
                    LANDETROLog.LogInfo("LNSS reg key not present on machine {0}", machine);
                    throw new Exception("", null);
                }
                else
                {
                    LANDETROLog.LogInfo("Found LNSS reg key {1} on machine {0}", machine, string.Format(@"SOFTWARE\LANDETRO\{0}\Config", lnssKey));
                    // Open the key
                    lnssConfigKey = regKeyMachine.OpenSubKey(string.Format(@"SOFTWARE\LANDETRO\{0}\Config", lnssKey), true);
                    if (lnssConfigKey != null)
                    {
                        lnssConfigKey.SetValue("EventLog", 1);
                        LANDETROLog.LogInfo("LNSS logging enabled on machine {0}", machine);
                    }
                    else
                        LANDETROLog.LogWarning("Could not open the LNSS key on machine {0}", machine);
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Length != 0)
                    LANDETROLog.LogError("ERROR: unexpected error opening remote registry on {2} to check if LNSS is present, {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : "", machine);

            }

            // Keys are closed after the catch so they are freed on every path, including the early
            // throws.
            if (regKeyLanguard != null)
                regKeyLanguard.Close();

            if (lnssConfigKey != null)
                lnssConfigKey.Close();

            if (regKeyMachine != null)
                regKeyMachine.Close();
        }
    }
}
