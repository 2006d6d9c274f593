/*
 * Queries remote Windows machines about their OS and role, and switches the calling thread's
 * identity. GetOsVersion and GetMachineType each open an authenticated session to the target's
 * IPC$ share, read a level-101 server record with NetServerGetInfo, free the buffer and cancel the
 * session; failures are logged and reported as -1. LogonUser logs a user on and keeps the token,
 * identity and impersonation context in static fields, and LogoutUser later undoes that
 * impersonation and closes the token, so the two must be called in that order. IsISAServer and
 * IsExchangeServer scan the remote machine's uninstall registry entries for keywords in program
 * display names.
 */
using System;

using System.Collections.Generic;


using System.Runtime.InteropServices;

using System.ComponentModel;

using System.Security.Principal;

using CalvaTro;
using Microsoft.Win32;
using System.Globalization;

namespace Computers.Data
{
/// <summary>
/// LogoutUser is the only instance member, so undoing impersonation needs an instance even though
/// the state it clears is static.
/// </summary>
internal class GetOSHelper
    {

        #region Public Fields
        /// <summary>
        /// Sequential layout with Unicode strings so the struct matches what the Unicode
        /// WNetAddConnection2 entry point expects when it is passed by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct NETRESOURCE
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
        /// Set by LogonUser and cleared by LogoutUser; being static, it holds one logon for the
        /// whole process, and a second LogonUser call replaces it.
        /// </summary>
        public static System.Security.Principal.WindowsIdentity loggedOnIdentity = null;
        /// <summary>
        /// The context whose Undo in LogoutUser restores the thread's previous identity.
        /// </summary>
        public static System.Security.Principal.WindowsImpersonationContext impersonatedUser = null;

        /// <summary>
        /// Bit flags as reported in SERVER_INFO_101.Type; a server can set several at once, so the
        /// checks below test them with bitwise AND against combined masks.
        /// </summary>
        public enum SV_101_TYPES : uint
        {
            SV_TYPE_WORKSTATION = 0x00000001,
            SV_TYPE_SERVER = 0x00000002,
            SV_TYPE_SQLSERVER = 0x00000004,
            SV_TYPE_DOMAIN_CTRL = 0x00000008,
            SV_TYPE_DOMAIN_BAKCTRL = 0x00000010,
            SV_TYPE_TIME_SOURCE = 0x00000020,
            SV_TYPE_AFP = 0x00000040,
            SV_TYPE_NOVELL = 0x00000080,
            SV_TYPE_DOMAIN_MEMBER = 0x00000100,
            SV_TYPE_PRINTQ_SERVER = 0x00000200,
            SV_TYPE_DIALIN_SERVER = 0x00000400,
            SV_TYPE_XENIX_SERVER = 0x00000800,
            SV_TYPE_SERVER_UNIX = SV_TYPE_XENIX_SERVER,
            SV_TYPE_NT = 0x00001000,
            SV_TYPE_WFW = 0x00002000,
            SV_TYPE_SERVER_MFPN = 0x00004000,
            SV_TYPE_SERVER_NT = 0x00008000,
            SV_TYPE_POTENTIAL_BROWSER = 0x00010000,
            SV_TYPE_BACKUP_BROWSER = 0x00020000,
            SV_TYPE_MASTER_BROWSER = 0x00040000,
            SV_TYPE_DOMAIN_MASTER = 0x00080000,
            SV_TYPE_SERVER_OSF = 0x00100000,
            SV_TYPE_SERVER_VMS = 0x00200000,
            SV_TYPE_WINDOWS = 0x00400000,	// Windows95 and above
            SV_TYPE_DFS = 0x00800000,	// Root of a DFS tree
            SV_TYPE_CLUSTER_NT = 0x01000000,	// NT Cluster
            SV_TYPE_TERMINALSERVER = 0x02000000,	// Terminal Server(Hydra)
            SV_TYPE_CLUSTER_VS_NT = 0x04000000,	// NT Cluster Virtual Server Name 
            SV_TYPE_DCE = 0x10000000,	// IBM DSS(Directory and Security Services) or equivalent
            SV_TYPE_ALTERNATE_XPORT = 0x20000000,	// return list for alternate transport
            SV_TYPE_LOCAL_LIST_ONLY = 0x40000000,	// Return local list only
            SV_TYPE_DOMAIN_ENUM = 0x80000000,
            SV_TYPE_ALL = 0xffffffff
        }

        // Use these masks when checking the server's os version number.
        public const int MAJOR_VERSION_MASK = 0x0F;

        /// <summary>
        /// Token written by LogonUser; LogoutUser closes it only when it is not IntPtr.Zero.
        /// </summary>
        public static IntPtr tokenHandle;
        #endregion
        #region "DLL Imports"

        /// <summary>
        /// Returns 0 on success, otherwise a Win32 error code that the callers turn into text with
        /// Win32Exception.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        public static extern int WNetAddConnection2(ref NETRESOURCE netResource, string password, string username, int flags);

        /// <summary>
        /// The remote name must match the one used when adding the connection; a nonzero force
        /// value is passed by the callers.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        public static extern int WNetCancelConnection(string remotename, int force);

        /// <summary>
        /// On success the API allocates the result buffer itself, so the callers release it with
        /// NetApiBufferFree after reading it.
        /// </summary>
        [DllImport("Netapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern int NetServerGetInfo(string serverName, int level, out IntPtr pSERVER_INFO_XXX);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buf);

        /// <summary>
        /// Native logon; the static LogonUser(String, String, String) further down is an overload
        /// with the same name and reaches this one through its six-parameter signature.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

        [DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public extern static bool CloseHandle(IntPtr handle);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public extern static bool DuplicateToken(IntPtr ExistingTokenHandle, int SECURITY_IMPERSONATION_LEVEL, ref IntPtr DuplicateTokenHandle);


        #endregion

        /// <summary>
        /// Field order mirrors the level-101 record; Marshal.PtrToStructure marshals the string
        /// pointers into managed strings, so the copied struct stays usable after the native buffer
        /// is freed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SERVER_INFO_101
        {
                public int PlatformId;
                [MarshalAs(UnmanagedType.LPTStr)]
                public string Name;
                public int VersionMajor;
                public int VersionMinor;
                public SV_101_TYPES Type;
                [MarshalAs(UnmanagedType.LPTStr)]
                public string Comment;
        }
        /// <summary>
        /// Get the OS of target machine over the IPC$ share, using a user account on target machine with admin rights
        /// </summary>
        /// <param name="computername">the computer whose OS to get</param>
        /// <param name="username">user account on target machine with admin rights</param>
        /// <param name="pass">password for user account on target machine</param>
        /// <returns>
        /// Returns the major version number of the machine OS, or -1 on any error
        /// </returns>
        public static int GetOsVersion(string computername, string username, string pass)
        {
            // Three placeholders: computer name, error text and numeric code; each failure path
            // fills them once before logging.
            string errorMsg = "Couldn't get os for computer {0} . Error message : {1}({2})";
            NETRESOURCE ipc = new NETRESOURCE();
            ipc.dwScope = 0x2;
            ipc.dwType = 0x1;
            ipc.dwDisplayType = 0x3;
            ipc.dwUsage = 0x1;
            ipc.lpLocalName = "";
            // For computername "PC1" this becomes \\PC1\IPC$, and the same string is reused when
            // the connection is cancelled.
            ipc.lpRemoteName = @"\\" + computername + @"\IPC$";
            ipc.lpProvider = null;
            // Stays -1 unless both the connection and the server query succeed.
            int majorVersion=-1;
            int connectResult;

            // The given account authenticates the session that the following NetServerGetInfo call
            // relies on to reach the remote machine.
            connectResult = WNetAddConnection2(ref ipc, pass, username, 0);
            if (connectResult == 0)
            {
                IntPtr ptrServerInfo;

                // Level 101 selects the SERVER_INFO_101 layout read below; the server name is
                // given with leading backslashes.
                int serverInfoResult = NetServerGetInfo(@"\\"+computername, 101, out ptrServerInfo);
                if (serverInfoResult == 0)
                { //No errors
                    SERVER_INFO_101 info = (SERVER_INFO_101)Marshal.PtrToStructure(ptrServerInfo, typeof(SERVER_INFO_101));
                    try
                    {
                        // Returns the raw VersionMajor; unlike GetMachineType, no mask is applied
                        // here.
                        majorVersion = info.VersionMajor;
                       
                    }
                    catch (Exception ex)
                    {
                        errorMsg = String.Format(errorMsg, computername, ex.Message, "0");
                        LANDETROLog.LogWarning(errorMsg);
                    }

                    // Freed only in the success branch, after the struct has been copied out.
                    NetApiBufferFree(ptrServerInfo);
                }
                else
                {
                    errorMsg = String.Format(errorMsg, computername, new Win32Exception(serverInfoResult).Message, serverInfoResult.ToString());
                    LANDETROLog.LogWarning(errorMsg);
                }
                // The connection is cancelled whenever it was opened, whether the query succeeded
                // or not.
                WNetCancelConnection(ipc.lpRemoteName, 1);
            }
            else
            {
                // Win32Exception(code).Message supplies the system text for the numeric connection
                // error, which is appended in brackets.
                errorMsg = String.Format(errorMsg, computername, new Win32Exception(connectResult).Message, connectResult.ToString());
                LANDETROLog.LogWarning(errorMsg);
            }
            return majorVersion;
        }
        /// <summary>
        /// Function returns WorkStation or server or Domain Controller 
        /// by opening a connection to target machine using WNetAddConnection2 API then detect the membership using NetServerGetInfo API
        /// </summary>
        /// <param name="computername">Computer you want to detect</param>
        /// <returns> 
        /// Returns:
        /// 1 for a workstation or an unknown type,
        /// 2 for a server,
        /// 3 for a domain controller,
        /// -2 when checkOS is set and the OS major version is above 5,
        /// -1 on connection or query errors
        /// </returns>
        public static int GetMachineType(string computername, string username, string pass,bool checkOS)
        {
            string errorMsg = "Couldn't get os for computer {0} . Error message : {1}({2})";
            NETRESOURCE ipc = new NETRESOURCE();
            ipc.dwScope = 0x2;
            ipc.dwType = 0x1;
            ipc.dwDisplayType = 0x3;
            ipc.dwUsage = 0x1;
            ipc.lpLocalName = "";
            ipc.lpRemoteName = @"\\" + computername + @"\IPC$";
            ipc.lpProvider = null;
            // -1 is returned unchanged when the connection or the server query fails.
            int machineType = -1;
            int connectResult;

            connectResult = WNetAddConnection2(ref ipc, pass, username, 0);
            if (connectResult == 0)
            {
                IntPtr ptrServerInfo;

                int serverInfoResult = NetServerGetInfo(@"\\" + computername, 101, out ptrServerInfo);
                if (serverInfoResult == 0)
                { //No errors
                    SERVER_INFO_101 info = (SERVER_INFO_101)Marshal.PtrToStructure(ptrServerInfo, typeof(SERVER_INFO_101));
                    try
                    {
                        // Any machine that answered starts as 1; only the checks below move it to
                        // -2, 2 or 3.
                        machineType = 1;
                        // The mask keeps the low four bits: a VersionMajor of 0x15 gives 5, while
                        // 6 stays 6.
                        int majorVersion = info.VersionMajor & MAJOR_VERSION_MASK;
                        #region set the type to the proper value
                        
                        // With checkOS set, a masked major above 5 yields -2 and the server and DC
                        // tests are skipped, because machineType never reaches 2.
                        if (checkOS && majorVersion > 5)
                        {
                            machineType = -2;
                        }
                        else if ((info.Type & (SV_101_TYPES.SV_TYPE_SERVER_NT |
                                           SV_101_TYPES.SV_TYPE_DOMAIN_CTRL |                                                                     
                                           SV_101_TYPES.SV_TYPE_DOMAIN_BAKCTRL |
                                           SV_101_TYPES.SV_TYPE_DOMAIN_MASTER)) != 0)
                        {
                            // Inside the server-or-DC branch, major 4 or 5 counts as a server
                            // unless the minor version is 1: 5.2 gives 2, but 5.1 stays 1.
                            if ((majorVersion == 4) || (majorVersion  == 5))
                            {
                                if (info.VersionMinor != 1)
                                { // WinXP or Win2000/2003 or win NT
                                    machineType = 2;
                                }
                            }
                            // Major 6 counts as a server for any minor version; other majors, such
                            // as 10 with checkOS false, leave the result at 1.
                            if (majorVersion == 6)
                            {
                                machineType = 2;
                            }
                        }
                        //check if server is a Domain controller return type 3
                        if (machineType == 2)
                        {
                            // The DC test runs only on results already set to 2: a 5.2 machine
                            // flagged SERVER_NT and DOMAIN_CTRL ends at 3, one flagged only
                            // SERVER_NT stays 2.
                            if ((info.Type & (SV_101_TYPES.SV_TYPE_DOMAIN_BAKCTRL |
                                        SV_101_TYPES.SV_TYPE_DOMAIN_CTRL |
                                        SV_101_TYPES.SV_TYPE_DOMAIN_MASTER)) != 0)
                            {
                                machineType = 3;
                            }
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        errorMsg = String.Format(errorMsg, computername, ex.Message, "0");
                        LANDETROLog.LogWarning(errorMsg);
                    }

                    // The buffer is released whether or not the classification above threw, since
                    // the catch does not rethrow.
                    NetApiBufferFree(ptrServerInfo);
                }
                else
                {   //there was an error
                    errorMsg = String.Format(errorMsg, computername, new Win32Exception(serverInfoResult).Message, serverInfoResult.ToString());
                    LANDETROLog.LogWarning(errorMsg);
                }
                // Cancelled for every opened connection, so no IPC$ session is left behind after a
                // successful connect.
                WNetCancelConnection(ipc.lpRemoteName, 1);
            }
            else
            {
                //there was an error
                errorMsg = String.Format(errorMsg, computername, new Win32Exception(connectResult).Message, connectResult.ToString());
                // The connection was never opened, so there is no buffer to free or session to
                // cancel on this path.
                LANDETROLog.LogWarning(errorMsg);
            }
            return machineType;
        }



        /// <summary>
        /// Function to create user impersonation
        /// </summary>
        ///
        /// <returns></returns>
        public static bool LogonUser(String domain, String username, String pass)
        {
            // Holds the native logon result, which is returned unless an exception occurs.
            bool loggedOn = false;
		    int errorCode;
            try
            {
                LANDETROLog.LogInfo("Start impersonation... >>");
                // Reset before the call so that, if no token is produced, LogoutUser's IntPtr.Zero
                // check skips CloseHandle.
                tokenHandle = IntPtr.Zero;

                // The native argument order is user, domain, password, which differs from this
                // method's parameter order.
                loggedOn = LogonUser(username, domain, pass,
		             2, 0, ref tokenHandle);

                if (!loggedOn)
                {
                    // Reading the last error here is only meaningful because the import declares
                    // SetLastError = true, and it must come right after the call.
                    errorCode = Marshal.GetLastWin32Error();
                    LANDETROLog.LogInfo("LogonUser failed with error code : {0}", errorCode);
                }

                // Runs whether or not the logon succeeded; any exception from here on is caught
                // below and turns the result into false.
                loggedOnIdentity = new WindowsIdentity(tokenHandle);
                // From here the current thread runs as the logged-on user until LogoutUser calls
                // Undo.
                impersonatedUser = loggedOnIdentity.Impersonate();
            }
            catch (Exception ex)
            {
                LANDETROLog.LogWarning("Error on impersonation : "+ex.Message);
                return false;
            }
            return loggedOn;
        }
        /// <summary>
        /// undo impersonation done by LogonUser
        /// </summary>
        ///
        /// <returns></returns>
        public bool LogoutUser()
        {
            try
            {
                // If LogonUser never set a context, impersonatedUser is null and this throws,
                // which the catch turns into false.
                impersonatedUser.Undo();

                // Free the tokens.
                if (tokenHandle != IntPtr.Zero)
                    CloseHandle(tokenHandle);

                // Clearing both statics lets a later LogonUser start from an empty state.
                impersonatedUser = null;
                loggedOnIdentity = null;
                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogInfo("Error on undo impersonate" + ex.Message);
                return  false;
            }
        }
        /// <summary>
        /// This method checks the installed applications of the machine for ISA Server
        /// </summary>
        ///
        /// <param name="machineName"></param>
        public static bool IsISAServer(string machineName)
        {
            // Keywords are matched case-insensitively against each installed program's DisplayName
            // on the remote machine.
            LANDETROLog.LogInfo("Check if server has exchange or isa settings >>");
            // Each installed program has a subkey here whose DisplayName value holds its readable
            // name.
            string appLocation = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            List<string> appListing = new List<string>();
            RegistryKey appKey = null;
            bool isIsa = false;
            //List of applications: For the moment, just search ISA Server and Threat Management Gateway
            appListing.Add("ISA SERVER");
            appListing.Add("THREAT MANAGEMENT GATEWAY");

            //Retrieves from the registry the application list
            RegistryKey HKLM = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, machineName);
            // Returns false rather than throwing when the remote hive handle is null.
            if( HKLM == null )
            {
                LANDETROLog.LogError("ERROR: error getting the sub application keys");
                return false;
            }
            
            RegistryKey allAppKeys = HKLM.OpenSubKey(appLocation);
            // A missing uninstall key is reported the same way, as false.
            if (allAppKeys == null)
            {
                LANDETROLog.LogError("ERROR: error getting the sub application keys");
                return false;
            }
            // Every subkey is visited; there is no early exit after a match, so the result is true
            // if any entry matches.
            string[] subKeys = allAppKeys.GetSubKeyNames();
            for (int i = 0; i < subKeys.Length; ++i)
            {
                appKey = allAppKeys.OpenSubKey(subKeys[i]);
                if (appKey != null)
                {
                    String appName = null;
                    try
                    {
                        // A missing value gives null; a non-string value fails the cast, the
                        // exception is swallowed, and the entry is skipped.
                        appName = (string)appKey.GetValue("DisplayName");
                    }
                    catch (Exception ) { }
                    if (appName != null)
                    {
                        foreach (String listedApp in appListing)
                        {
                            // Substring match: a DisplayName containing "Threat Management
                            // Gateway" in any case sets the flag.
                            if (appName.ToLower(CultureInfo.InvariantCulture).Contains(listedApp.ToLower(CultureInfo.InvariantCulture)))
                            {
                                isIsa = true;
                            }
                        }
                    }
                }
                appKey.Close();
            }

            // Logs the outcome before returning it.
            if (isIsa)
                LANDETROLog.LogInfo("Found ISA settings");
            else
                LANDETROLog.LogInfo("Not found ISA settings");

            LANDETROLog.LogInfo("<< End Getting Info");
            return isIsa;
        }
        /// <summary>
        /// This method checks the installed applications of the machine for Exchange
        /// </summary>
        ///
        /// <param name="machineName"></param>
        public static bool IsExchangeServer(string machineName)
        {
            // Same registry scan as IsISAServer, but with a single keyword.
            LANDETROLog.LogInfo("Check if server has exchange settings >>");
            string appLocation = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            List<string> appListing = new List<string>();
            RegistryKey appKey = null;
            bool isExchange = false;
            //List of applications: For the moment, just search Exchange
            appListing.Add("EXCHANGE");

            //Retrieves from the registry the application list
            RegistryKey HKLM = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, machineName);
            if (HKLM == null)
            {
                LANDETROLog.LogError("ERROR: error getting the sub application keys");
                return false;
            }
            
            RegistryKey allAppKeys = HKLM.OpenSubKey(appLocation);
            if (allAppKeys == null)
            {
                LANDETROLog.LogError("ERROR: error getting the sub application keys");
                return false;
            }
            string[] subKeys = allAppKeys.GetSubKeyNames();
            // Visits every uninstall subkey with no early exit, so one matching entry is enough to
            // return true.
            for (int i = 0; i < subKeys.Length; ++i)
            {
                appKey = allAppKeys.OpenSubKey(subKeys[i]);
                if (appKey != null)
                {
                    String appName = null;
                    try
                    {
                        // Entries whose DisplayName is missing or not a string leave appName null
                        // and are skipped.
                        appName = (string)appKey.GetValue("DisplayName");
                    }
                    catch (Exception ) { }
                    if (appName != null)
                    {
                        foreach (String listedApp in appListing)
                        {
                            // Both sides are lowercased with the invariant culture, so the
                            // comparison ignores case.
                            if (appName.ToLower(CultureInfo.InvariantCulture).Contains(listedApp.ToLower(CultureInfo.InvariantCulture)))
                            {
                                isExchange = true;
                            }
                        }
                    }
                }
                appKey.Close();
            }

            if (isExchange)
                LANDETROLog.LogInfo("Found exchange settings");
            else
                LANDETROLog.LogInfo("Not found exchange settings");

            LANDETROLog.LogInfo("<< End Getting Info");
            // True only if at least one program name contained the keyword.
            return isExchange;
        }



    }

}
