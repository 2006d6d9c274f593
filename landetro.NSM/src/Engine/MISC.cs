/*
 * Runs a set of independent monitoring checks against a configured computer: SQL queries, inactive
 * local or domain users, IPsec and audit policy, inactive directory computers, performance
 * counters, ping, POP3, IMAP, SMTP, HTTP, FTP, NTP, LDAP, raw TCP, NNTP, folder size, PowerShell
 * scripts and SNMP. Almost every check follows the same path: it casts the custom properties,
 * resolves the computer id to a name and credentials, fails with ComputerNotFound when that lookup
 * gives null, runs its probe and reports through CheckResult.SetEndMessage. Checks that reach a
 * remote host through Windows APIs first connect its C$ share with the stored credentials and
 * disconnect it in a finally block. The Netapi32 and LSA declarations feed InactiveUsers and
 * AuditPolicy, which read and free native buffers. Shared private helpers turn status codes, ping
 * replies, audit indexes and SNMP comparisons into results and messages.
 */
using System.Collections.Generic;
using System.Net.Mail;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using ActiveDs;
using landetro.NSM.Checks;
using landetro.NSM.CustomProperties;
using landetro.NSM.Properties;
using landetro.NSM.SNMPLib;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Net.NetworkInformation;
using System.Management.Automation;
using System.DirectoryServices;
using System.Data.SqlClient;

namespace landetro.NSM.Engine
{
    /// <summary>
    /// Used through the static Instance because the constructor is private. The class declares no
    /// instance fields, so each check keeps its working state in locals of its own call.
    /// </summary>
    public class MISC : BaseEngine
    {
        #region LSA_UNICODE_STRING

        /// <summary>
        /// Mirrors the native counted UTF-16 string that the LSA calls take, so the field order and
        /// sizes must stay as they are.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct LSA_UNICODE_STRING
        {
            /// <summary>
            /// Byte counts, not character counts. The ushort type limits them to 65535 bytes.
            /// </summary>
            public ushort Length;
            public ushort MaximumLength;
            public IntPtr Buffer;

            /// <summary>
            /// Call Clean between two SetTo calls on the same value, because each call allocates a
            /// new block and overwrites Buffer with it.
            /// </summary>
            public void SetTo(string str)
            {
                // Buffer points to unmanaged memory owned by this struct. Clean must be called to
                // free it, or the memory leaks.
                Buffer = Marshal.StringToHGlobalUni(str);
                // Length is a byte count that includes the terminating null, for example "AB"
                // gives (2 + 1) * 2 = 6 bytes.
                Length = (ushort) ((str.Length + 1)*2);
                // The maximum equals the length because the allocated block holds exactly the
                // string plus its terminator.
                MaximumLength = Length;
            }

            public override string ToString()
            {
                // Reads UTF-16 characters from Buffer up to the first null. Marshal.PtrToStringUni
                // gives null when Buffer is IntPtr.Zero, which is the state after Clean.
                var ret = Marshal.PtrToStringUni(Buffer);
                return ret;
            }
            /// <summary>
            /// AuditPolicy calls this in a finally block, so the host-name buffer is released even
            /// when opening or querying the policy throws.
            /// </summary>
            public void Clean()
            {
                // Resetting every field makes a second call to Clean do nothing.
                if (Buffer != IntPtr.Zero) Marshal.FreeHGlobal(Buffer);
                Buffer = IntPtr.Zero;
                Length = 0;
                MaximumLength = 0;
            }
        }


        #endregion LSA_UNICODE_STRING

        #region LSA other structures

        /// <summary>
        /// Passed to LsaOpenPolicy. Only Length is set, to the marshalled size; the other fields
        /// stay zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct LSA_OBJECT_ATTRIBUTES
        {
            /// <summary>
            /// AuditPolicy fills this with Marshal.SizeOf of the whole struct before the open call.
            /// It must cover the embedded LSA_UNICODE_STRING too.
            /// </summary>
            public uint Length;
            public IntPtr RootDirectory;
            /// <summary>
            /// Left zeroed, so its Buffer is IntPtr.Zero and Clean is never needed for it.
            /// </summary>
            public LSA_UNICODE_STRING ObjectName;
            public uint Attributes;
            public IntPtr SecurityDescriptor;
            public IntPtr SecurityQualityOfService;
        }


        /// <summary>
        /// Layout of the buffer returned for PolicyAuditEventsInformation. EventAuditingOptions
        /// points to MaximumAuditEventCount ints, one per audit category.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct _POLICY_AUDIT_EVENTS_INFO
        {
            /// <summary>
            /// Default struct marshalling turns bool into a four-byte value, and that size sets the
            /// offset at which EventAuditingOptions is read.
            /// </summary>
            public bool AuditingMode;
            public IntPtr EventAuditingOptions;
            /// <summary>
            /// AuditPolicy uses this count both as the managed array length and as the number of
            /// ints copied, so a count of zero gives an empty array and no audit messages.
            /// </summary>
            public int MaximumAuditEventCount;
        }

        #endregion		

        #region enums

        /// <summary>
        /// Bit flags that are OR-ed together into the desired-access mask for LsaOpenPolicy.
        /// </summary>
        private enum LSA_AccessPolicy : long
        {
            /// <summary>
            /// The enum is typed long, but AuditPolicy casts the OR-ed mask to uint. Every value
            /// here fits in the low 32 bits, so the cast keeps them all.
            /// </summary>
            POLICY_VIEW_LOCAL_INFORMATION = 0x00000001,
            POLICY_VIEW_AUDIT_INFORMATION = 0x00000002,
            POLICY_GET_PRIVATE_INFORMATION = 0x00000004,
            POLICY_TRUST_ADMIN = 0x00000008,
            POLICY_CREATE_ACCOUNT = 0x00000010,
            POLICY_CREATE_SECRET = 0x00000020,
            POLICY_CREATE_PRIVILEGE = 0x00000040,
            POLICY_SET_DEFAULT_QUOTA_LIMITS = 0x00000080,
            POLICY_SET_AUDIT_REQUIREMENTS = 0x00000100,
            POLICY_AUDIT_LOG_ADMIN = 0x00000200,
            POLICY_SERVER_ADMIN = 0x00000400,
            POLICY_LOOKUP_NAMES = 0x00000800,
            POLICY_NOTIFICATION = 0x00001000
        }

        /// <summary>
        /// Numbering starts at 1 and the value is passed on as the native information class number,
        /// so members must not be reordered.
        /// </summary>
        private enum POLICY_INFORMATION_CLASS
        {
            PolicyAuditLogInformation = 1,
            /// <summary>
            /// Because the numbering starts at 1, this member is 2, the information class that
            /// AuditPolicy queries.
            /// </summary>
            PolicyAuditEventsInformation,
            PolicyPrimaryDomainInformation,
            PolicyPdAccountInformation,
            PolicyAccountDomainInformation,
            PolicyLsaServerRoleInformation,
            PolicyReplicaSourceInformation,
            PolicyDefaultQuotaInformation,
            PolicyModificationInformation,
            PolicyAuditFullSetInformation,
            PolicyAuditFullQueryInformation,
            PolicyDnsDomainInformation
        }

        /// <summary>
        /// The order matches the indexes used by GetAuditCategoryName.
        /// </summary>
        private enum _POLICY_AUDIT_EVENT_TYPE
        {
            /// <summary>
            /// Values run from 0 to 8 in declaration order, and those are the indexes
            /// GetAuditCategoryName maps to display names.
            /// </summary>
            AuditCategorySystem,
            AuditCategoryLogon,
            AuditCategoryObjectAccess,
            AuditCategoryPrivilegeUse,
            AuditCategoryDetailedTracking,
            AuditCategoryPolicyChange,
            AuditCategoryAccountManagement,
            AuditCategoryDirectoryServiceAccess,
            AuditCategoryAccountLogon
        }

        /// <summary>
        /// Status codes returned by the Netapi32 calls. CheckErrorEndThrow turns the listed ones
        /// into exceptions.
        /// </summary>
        public enum NET_API_STATUS : uint
        {
            /// <summary>
            /// Backed by uint so the raw native status converts directly, and CheckErrorEndThrow
            /// can switch on it.
            /// </summary>
            NERR_Success           = 0,
            NERR_InvalidComputer   = 2351,
            NERR_NotPrimary        = 2226,
            NERR_SpeGroupOp        = 2234,
            NERR_LastAdmin         = 2452,
            NERR_BadPassword       = 2203,
            NERR_PasswordTooShort  = 2245,
            NERR_UserNotFound      = 2221,
            ERROR_ACCESS_DENIED    = 5,
            ERROR_NOT_ENOUGH_MEMORY = 8,
            ERROR_INVALID_PARAMETER = 87,
            ERROR_INVALID_NAME     = 123,
            ERROR_INVALID_LEVEL    = 124,
            /// <summary>
            /// GetUserList keeps paging while this status comes back. CheckErrorEndThrow has no
            /// case for it, so it falls through without throwing.
            /// </summary>
            ERROR_MORE_DATA        = 234,
            ERROR_SESSION_CREDENTIAL_CONFLICT = 1219
        }

        #endregion enums

        #region Netapi32

        /// <summary>
        /// ResumeHandle is passed by value as the index to continue from. Level 1 fills the buffer
        /// with NET_DISPLAY_USER records.
        /// </summary>
        [DllImport("Netapi32.dll")]
        private extern static MISC.NET_API_STATUS NetQueryDisplayInformation(
            [MarshalAs(UnmanagedType.LPWStr)]string serverName,
            UInt32 Level,
            UInt32 ResumeHandle,
            UInt32 EntriesRequested,
            UInt32 prefMaxLength,
            out UInt32 entriesRead,
            out IntPtr Buffer);


        /// <summary>
        /// Releases a buffer handed out by the Netapi32 calls. GetUserList frees each page with it,
        /// and InactiveUsers frees each user record. The int result is not read by either caller.
        /// </summary>
        [DllImport("netapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int NetApiBufferFree(IntPtr pBuffer);

        /// <summary>
        /// On return, BufPtr points to a record of the requested level allocated by Netapi32.
        /// InactiveUsers asks for level 2, reads it as USER_INFO_2 and then releases it with
        /// NetApiBufferFree.
        /// </summary>
        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        static extern int NetUserGetInfo(
            [MarshalAs(UnmanagedType.LPWStr)]string ServerName, 
            [MarshalAs(UnmanagedType.LPWStr)]string UserName,
            int level, 
            out IntPtr BufPtr);

        /// <summary>
        /// The field order mirrors the native level-2 user record, which Marshal.PtrToStructure
        /// reads field by field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct USER_INFO_2
        {
            /// <summary>
            /// PtrToStructure copies LPWStr fields into managed strings, so the values read from
            /// this struct stay usable after NetApiBufferFree releases the native record.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri2_name;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri2_password;
            public int usri2_password_age;
            public int usri2_priv;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri2_home_dir;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri2_comment;
            public uint usri2_flags;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri2_script_path;
            public uint usri2_auth_flags;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri2_full_name;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri2_usr_comment;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri2_parms;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri2_workstations;
            /// <summary>
            /// Read in InactiveUsers as seconds after 1970-01-01 and turned into a DateTime before
            /// the age test.
            /// </summary>
            public uint usri2_last_logon;
            public uint usri2_last_logoff;
            public uint usri2_acct_expires;
            public int usri2_max_storage;
            public int usri2_units_per_week;
            /// <summary>
            /// Kept private and unread. It holds the pointer slot so that every later field lines
            /// up with the native record.
            /// </summary>
            private IntPtr usri2_logon_hours;
            public uint usri2_bad_pw_count;
            public uint usri2_num_logons;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri2_logon_server;
            public int usri2_country_code;
            public int usri2_code_page;
        }

        /// <summary>
        /// One level-1 display record. Records lie back to back in the buffer, so Marshal.SizeOf of
        /// this struct is the step between them.
        /// </summary>
        public struct NET_DISPLAY_USER
        {
            /// <summary>
            /// The struct has no StructLayout attribute, and C# structs default to sequential
            /// layout, so the fields are read in declared order. The IntPtr fields point into the
            /// page buffer and must be copied out before it is freed.
            /// </summary>
            public IntPtr usri1_name;
            public IntPtr usri1_comment;
            public uint usri1_flags;
            public IntPtr usri1_full_name;
            public uint usri1_user_id;
            /// <summary>
            /// GetUserList passes this value as the resume position of the next call, so reading it
            /// from the last record of a page decides where the next page starts.
            /// </summary>
            public uint usri1_next_index;
        }

        public struct NET_DISPLAY_MACHINE
        {
            public IntPtr usri2_name;
            public IntPtr usri2_comment;
            public int usri2_flags;
            public int usri2_user_id;
            public int usri2_next_index;
        }

        public struct NET_DISPLAY_GROUP
        {
            public IntPtr grp_name;
            public IntPtr grp_comment;
            public int grp_group_id;
            public int grp_attributes;
            public int grp_next_index;
        }

        /// <summary>
        /// Managed copy of the names, so the native buffer can be freed right after reading.
        /// </summary>
        public struct UserInfo
        {
            /// <summary>
            /// Filled from usri1_name with Marshal.PtrToStringUni. It is null when that pointer is
            /// zero.
            /// </summary>
            public string Username;
            /// <summary>
            /// Null when the record's full-name pointer is zero.
            /// </summary>
            public string FullName;
        }
        #endregion Netapi32

        #region Lsa32
        /// <summary>
        /// The system name is passed by ref as a counted string that SetTo filled. The int result
        /// goes to Ex.ThrowWin32Exception in AuditPolicy before the handle is used.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int LsaOpenPolicy(
           ref LSA_UNICODE_STRING SystemName,
           ref LSA_OBJECT_ATTRIBUTES ObjectAttributes,
           uint DesiredAccess,
           out IntPtr PolicyHandle
        );

        /// <summary>
        /// Called only in AuditPolicy's finally block, and only for a handle that is not
        /// IntPtr.Zero.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int LsaClose(
            IntPtr ObjectHandle                 // handle of object to close
        );

        /// <summary>
        /// Buffer receives native memory laid out for the requested information class. AuditPolicy
        /// reads it as _POLICY_AUDIT_EVENTS_INFO.
        /// </summary>
        [DllImport("Advapi32.dll", SetLastError = true)]
        private static extern int LsaQueryInformationPolicy(
            IntPtr PolicyHandle,
            uint InformationClass,
            out IntPtr Buffer
        );
        #endregion Lsa32

        /// <summary>
        /// Default starting command
        /// </summary>
        /// <param name="args"></param>
        /// <param name="result"></param>
        public void SQLServer(ICheckRunArguments args, CheckResult result)
        {
            // The cast uses "as", so properties of another type give null and the next line
            // throws.
            SQLServer_CustomProperties props = args.AllProperties.CustomPropertiesObject as SQLServer_CustomProperties;

            // Resolves the configured computer id into a host name and credentials. A null result
            // means the id is not known, and the id is appended to the failure message.
            ComputerInfoWrapper cw = props.GetComputerInfo(args.ComputerId);
            if (cw == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            #region Main Code
            // Without SqlInstance this is the whole data source, for example "db01". With
            // SqlInstance "SQLEXPRESS" it becomes "db01\SQLEXPRESS".
            string hostName = cw.Name;
            string userName = cw.UserName;
            string password = cw.Password;
            //
            if (!string.IsNullOrWhiteSpace(props.SqlInstance))
            {
                // A named instance is addressed as host\instance.
                hostName += @"\" + props.SqlInstance;
            }
            // Starts empty and is replaced by the builder's output once every property is set.
            string conString = string.Empty;
            var conBuilder = new SqlConnectionStringBuilder();
            conBuilder.DataSource = hostName ?? string.Empty;
            // A missing database name gives an empty InitialCatalog, which leaves the database
            // choice to the login's default.
            conBuilder.InitialCatalog = props.DatabaseName ?? string.Empty;
            // Integrated security is used only when both user and password are blank. If only one
            // is set, a SQL login is built and the other value becomes empty.
            if (string.IsNullOrWhiteSpace(userName) && string.IsNullOrWhiteSpace(password))
            {
                conBuilder.IntegratedSecurity = true;
            }   
            else
            {
                // When only the password is set, the user id becomes empty. When only the user is
                // set, the password becomes empty.
                conBuilder.UserID = userName ?? string.Empty;
                conBuilder.Password = password ?? string.Empty;
            }
            // Taking the string from the builder lets it quote values that contain separators such
            // as ';' so they stay inside their own keyword.
            conString = conBuilder.ConnectionString;
            // Starts true, so with CheckOnlyOpenConnection a successful Open ends with ret true
            // and an empty message.
            bool ret = true;
            string resultText = string.Empty;
            //
            try
            {
                // The using block disposes the connection on every path, including the path where
                // the reader has already closed it.
                using (var con = new SqlConnection())
                {
                    con.ConnectionString = conString;
                    // With CheckOnlyOpenConnection set, a successful Open alone passes the check.
                    con.Open();
                    //
                    if (!props.CheckOnlyOpenConnection)
                    {
                        string expectedResult;
                        expectedResult = props.SQLResult;
                        if (expectedResult == null) expectedResult = string.Empty;
                        // Trimming makes " OK " and "OK" compare equal. A null expected value
                        // becomes "", which matches only a cell whose trimmed text is empty.
                        expectedResult = expectedResult.Trim();
                        bool matched = false;
                        // The reader is opened with CloseConnection, so closing it also closes the
                        // connection.
                        using (var command = con.CreateCommand())
                        {
                            command.CommandType = System.Data.CommandType.Text;
                            // The statement text is run as given, and every row and column of its
                            // result set is scanned.
                            command.CommandText = props.SQLStatement;
                            //
                            using (var reader = command.ExecuteReader(System.Data.CommandBehavior.CloseConnection))
                            {
                                while (reader.Read())
                                {
                                    // Sized to the current row's column count, so each row is read
                                    // in full.
                                    object[] retRow = new object[reader.FieldCount];
                                    // GetValues copies every column of the current row into retRow
                                    // in column order.
                                    reader.GetValues(retRow);
                                    if (retRow == null) continue;
                                    foreach (object value in retRow)
                                    {
                                        if (value == null) continue;
                                        // Database nulls arrive as DBNull.Value. Skipping them
                                        // means a NULL cell never matches, not even an empty
                                        // expected value.
                                        if (DBNull.Value.Equals(value)) continue;
                                        string cellText = value.ToString().Trim();
                                        // Trimmed, case-insensitive comparison. One matching cell
                                        // in any row is enough. The break leaves only the cell
                                        // loop, so the remaining rows are still read.
                                        if (string.Compare(expectedResult, cellText, true) != 0) continue;
                                        matched = true;
                                        break;
                                    }
                                }
                                // Closing the reader here, before the using block ends, also
                                // closes the connection because of the CloseConnection behaviour.
                                reader.Close();
                            }
                        }
                        // Example: expected "ok" and a cell " OK " give matched true, so a
                        // Contains-type check passes and a DoesNotContain check fails.
                        ret = matched;
                        // DoesNotContain inverts the result: the check passes only when no cell
                        // matched.
                        if (props.SQLCheckType == SQLCheckTypes.DoesNotContain)
                        {
                            ret = !matched;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether in connecting or in the query, is reported as a failed
                // check carrying the exception text.
                ret = false;
                resultText = ex.Message;
                // The error flag is set first. The end message at the bottom still runs afterwards
                // with ret false and the exception text.
                result.SetErrorOcurred(ex.Message);
            }
            // Reached on every path. After a normal run resultText is still empty, so success and
            // a failed match both end with no text.
            result.SetEndMessage(ret, resultText);
            #endregion Main Code
        }
        /// <summary>
        /// Searches wna inactive user in a specific domain or local machine
        /// </summary>
        /// <param name="args"></param>
        /// <param name="result"></param>
        public void InactiveUsers(ICheckRunArguments args, CheckResult result)
        {
            // Same pattern as the other checks: properties of another type give null here, and the
            // next line then throws.
            InactiveUsers_CustomProperties props = args.AllProperties.CustomPropertiesObject as InactiveUsers_CustomProperties;

            ComputerInfoWrapper cw = props.GetComputerInfo(args.ComputerId);
            if (cw == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            //-------------;
            #region MainCode
            string hostName = cw.Name; if (hostName == ".") hostName = "localhost";
            string userName = cw.UserName;
            string password = cw.Password;
            #region Vars
            // Overwritten below once the user list has been scanned.
            bool returnValue = true;
            string retMsg = string.Empty;
            #endregion Vars
            //
            ConnectToFolderManager2 cf = null;
            try
            {
                // For a remote host, the admin share is connected first so the Net API calls run
                // under the stored credentials. The finally block disconnects it.
                if (!Ex.IsCurrentHost(hostName))
                {
                    string netName = string.Format(@"\\{0}\C$", hostName);
                    cf = new ConnectToFolderManager2();
                    cf.ConnectToFolder(netName, userName, password);
                }
                //-----------------;
                List<UserInfo> userList = GetUserList(hostName);
                //--------------------;
                if(userList.Count==0)
                    throw new Exception(Ex.Translate("No users. (unknown error)"));
                //--------------------;
                foreach (UserInfo userInfo in userList)
                {
                    IntPtr retPtr;
                    // Level 2 fills a USER_INFO_2. The buffer is freed on both the skip path and
                    // the normal path below.
                    NetUserGetInfo(hostName, userInfo.Username, 2, out retPtr);
                    // Copies the level-2 record into managed fields, including its strings, while
                    // the native buffer is still valid.
                    var nui2 = (USER_INFO_2)Marshal.PtrToStructure(retPtr, typeof(USER_INFO_2));
                    // account disabled flag
                    bool isDisabled = ((nui2.usri2_flags & 2u) == 2u);
                    // Bit value 2 in usri2_flags is tested here. Accounts with it set are never
                    // reported.
                    if (isDisabled)
                    {
                        NetApiBufferFree(retPtr);
                        continue;
                    }
                    //
                    DateTime lastLogon = new DateTime(1970, 1, 1, 0, 0, 0);
                    // usri2_last_logon counts seconds from 1970-01-01, for example 86400 gives
                    // 1970-01-02. A value of zero gives 1970, so an account that never logged on
                    // counts as inactive.
                    lastLogon = lastLogon.AddSeconds(nui2.usri2_last_logon);
                    //--;
                    TimeSpan sinceLastLogon = DateTime.Now - lastLogon;
                    //--;
                    if (sinceLastLogon.TotalDays > props.DaysElapsed)
                    {
                        // Names are joined with ';', and the list keeps a trailing separator.
                        retMsg += nui2.usri2_name + ";";
                    }
                    NetApiBufferFree(retPtr);
                }
                // Stays empty only if no enabled account passed the day threshold.
                if (retMsg == string.Empty)
                {
                    retMsg = "No inactive users";
                    returnValue = true;
                }
                else
                {
                    // Example: users "a" and "b" give "Inactive users: a;b;".
                    retMsg = "Inactive users: " + retMsg;
                    // A single inactive user fails the check.
                    returnValue = false;
                }
                result.SetEndMessage(returnValue, retMsg);
                //----;
            }
            finally
            {
                // Runs whether the scan finished or threw, so a remote share connection is never
                // left open by this check.
                if (cf != null)
                {
                    try
                    {
                        // Disconnect errors are only logged, so they never replace the check
                        // result.
                        cf.DisconectFromFolder();
                        cf = null;
                    }
                    catch (Exception ex)
                    {
                        NSMLog.LogException(ex);
                    }
                }
            }
            #endregion MainCode
        }
        /// <summary>
        /// Gets a user list using win32 functions
        /// </summary>
        /// <param name="DomainController"></param>
        /// <returns></returns>
        public List<UserInfo> GetUserList(string DomainController)
        {
            // Receives each page buffer from the API. It keeps the page start for the free call
            // while pStructList walks through the records.
            IntPtr QueryResult = IntPtr.Zero;
            IntPtr pStructList = IntPtr.Zero;
            uint ReturnedEntryCount = 0;
            // Zero starts the listing at the first entry. Later values come from the records
            // already read.
            uint Position = 0;
            // Starts as ERROR_MORE_DATA so the paging loop body runs at least once.
            MISC.NET_API_STATUS status = MISC.NET_API_STATUS.ERROR_MORE_DATA;
            // Asks for up to 100 entries per call and keeps calling while the status is
            // ERROR_MORE_DATA.
            uint nrOfElements = 100;
            //
            List<UserInfo> returnValue = new List<UserInfo>();
            //
            MISC.NET_DISPLAY_USER oNetDisplayUser = new MISC.NET_DISPLAY_USER();
            // The byte distance between consecutive records in a page.
            int ElementSize = Marshal.SizeOf(typeof(MISC.NET_DISPLAY_USER));
            while (status == MISC.NET_API_STATUS.ERROR_MORE_DATA)
            {
                // A preferred maximum length close to uint.MaxValue leaves the buffer size to the
                // function.
                status = NetQueryDisplayInformation(
                    DomainController, 
                    1, 
                    Position, 
                    nrOfElements, 
                    uint.MaxValue-1,
                    out ReturnedEntryCount, 
                    out QueryResult);
                // Listed error codes throw. Success, ERROR_MORE_DATA and unlisted codes return, so
                // the paging loop decides whether to continue.
                CheckErrorEndThrow(status);
                // A page with no entries is not parsed.
                if (ReturnedEntryCount != 0)
                {
                    pStructList = QueryResult;
                    // Example: with 3 entries returned, records are read at byte offsets 0,
                    // ElementSize and 2 × ElementSize from the page start.
                    while (ReturnedEntryCount != 0)
                    {
                        if (pStructList != IntPtr.Zero)
                        {
                            MISC.UserInfo clsUserInfo = new MISC.UserInfo();
                            oNetDisplayUser =
                                (MISC.NET_DISPLAY_USER)Marshal.PtrToStructure(pStructList, typeof(MISC.NET_DISPLAY_USER));

                            // PtrToStringUni copies the text into a managed string, so the entry
                            // stays valid after the page is freed below.
                            clsUserInfo.Username = Marshal.PtrToStringUni(oNetDisplayUser.usri1_name);
                            clsUserInfo.FullName = Marshal.PtrToStringUni(oNetDisplayUser.usri1_full_name);

                            returnValue.Add(clsUserInfo);
                        }

                        // The next-index value of the last record read becomes the resume position
                        // for the next call.
                        Position = oNetDisplayUser.usri1_next_index;
                        // Steps to the next record by the struct size, because records are
                        // contiguous.
                        pStructList = (IntPtr)((Int64)pStructList + ElementSize);

                        ReturnedEntryCount--;
                    }
                    // Freed once per call, after every record has been copied into managed
                    // strings.
                    if (QueryResult != IntPtr.Zero)
                        NetApiBufferFree(QueryResult);
                }
            }
            // Entries keep the order in which the pages returned them. Nothing is sorted or
            // de-duplicated.
            return returnValue;
        }

        /// <summary>
        /// Throws a translated exception for known failure codes. Success and any unlisted code
        /// return silently, which includes ERROR_MORE_DATA.
        /// </summary>
        private static void CheckErrorEndThrow(NET_API_STATUS status)
        {
            // Each listed code throws a new Exception whose message passes through Ex.Translate.
            // The caller sees only the text, not the numeric status.
            switch (status)
            {
                case NET_API_STATUS.NERR_Success:
                    return;
                case NET_API_STATUS.NERR_InvalidComputer:
                    throw new Exception(Ex.Translate("This computer name is invalid."));
                case NET_API_STATUS.NERR_NotPrimary:
                    throw new Exception(Ex.Translate("This operation is only allowed on the primary domain controller of the domain."));
                case NET_API_STATUS.NERR_SpeGroupOp:
                    throw new Exception(Ex.Translate("This operation is not allowed on this special group."));
                case NET_API_STATUS.NERR_LastAdmin:
                    throw new Exception(Ex.Translate("This operation is not allowed on the last administrative account."));
                case NET_API_STATUS.NERR_BadPassword:
                    throw new Exception(Ex.Translate("The password parameter is invalid."));
                case NET_API_STATUS.NERR_PasswordTooShort:
                    throw new Exception(Ex.Translate("The password does not meet the password policy requirements. Check the minimum password length, password complexity and password history requirements."));
                case NET_API_STATUS.NERR_UserNotFound:
                    throw new Exception(Ex.Translate("The user name could not be found."));
                case NET_API_STATUS.ERROR_ACCESS_DENIED:
                    throw new Exception(Ex.Translate("Access denied."));
                case NET_API_STATUS.ERROR_NOT_ENOUGH_MEMORY:
                    throw new Exception(Ex.Translate("Not enough memory"));
                case NET_API_STATUS.ERROR_INVALID_PARAMETER:
                    throw new Exception(Ex.Translate("Invalid parameter"));
                case NET_API_STATUS.ERROR_INVALID_NAME:
                    throw new Exception(Ex.Translate("Invalid name"));
                case NET_API_STATUS.ERROR_INVALID_LEVEL:
                    throw new Exception(Ex.Translate("Invalid level"));
                case NET_API_STATUS.ERROR_SESSION_CREDENTIAL_CONFLICT:
                    throw new Exception(Ex.Translate("Session credential conflict"));
                default:
                    return;
            }
        }
        /// <summary>
        /// Runs anetsh ipsec dynamic show all command
        /// </summary>
        /// <param name="args"></param>
        /// <param name="result"></param>
        public void IPSecPolicy(ICheckRunArguments args, CheckResult result)
        {
            // The same property cast and computer lookup as the other checks. This check uses the
            // computer's name and credentials only as netsh arguments.
            IPSecPolicy_CustomProperties props = args.AllProperties.CustomPropertiesObject as IPSecPolicy_CustomProperties;

            ComputerInfoWrapper cw = props.GetComputerInfo(args.ComputerId);
            if (cw == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            //
            #region Main Code

            string hostName = cw.Name;
            string userName = cw.UserName;
            string password = cw.Password;

            bool returnValue = false;
            string retMsg = string.Empty;

            // Launches netsh by name. The remote host and credentials go on its command line, and
            // the commands go through standard input.
            ProcessStartInfo psi = new ProcessStartInfo("netsh");
            if (string.IsNullOrWhiteSpace(userName))
            {
                // -r points netsh at the host. Credentials are passed with -u and -p only when a
                // user name is set.
                psi.Arguments = string.Format("-r \"{0}\"", hostName);
            }
            else
            {
                // Each value is wrapped in double quotes, so a host or user name containing spaces
                // stays a single argument.
                psi.Arguments = string.Format("-r \"{0}\" -u \"{1}\" -p \"{2}\"", hostName, userName, password);
            }
            // Standard input is redirected so commands can be typed into the interactive netsh
            // prompt.
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            // Redirecting standard input and output requires UseShellExecute to be false.
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            Process p = new Process();
            p.StartInfo = psi;
            List<string> retTexts = new List<string>();
            // The handler runs on a thread-pool thread while netsh is still writing, so the shared
            // list is locked. A null Data marks the end of the output stream and is not stored.
            p.OutputDataReceived += (s, e) => { if (e.Data != null) { lock (retTexts) { retTexts.Add(e.Data); } } };
            //-------;
            p.Start();
            // Must follow Start. From here, output lines arrive through the OutputDataReceived
            // handler.
            p.BeginOutputReadLine();
            // The query runs inside the interactive prompt that netsh opens for the remote
            // context.
            p.StandardInput.WriteLine("ipsec dynamic show all");
            // Pauses one second before sending exit.
            Thread.Sleep(1000);
            p.StandardInput.WriteLine("exit");
            p.StandardInput.WriteLine("exit");
            // Waits up to 10 seconds, then kills the process. Output is read as it comes, so
            // netsh never blocks on a full pipe.
            if (!p.WaitForExit(10000))
            {
                p.Kill();
            }
            // The parameterless WaitForExit also waits until the asynchronous output has been
            // fully delivered, so retTexts is complete before it is read below.
            p.WaitForExit();
            StringBuilder policyLines = new StringBuilder();
            // Fewer than two output lines ends the check as a pass whose message holds the single
            // line, if there is one.
            if (retTexts.Count < 2)
            {
                // These values do not last. With fewer than two lines policyLines stays empty, so
                // the block after this if-else replaces them with false and the no-policy message.
                returnValue = true;
                retMsg = Ex.Translate("IPSEC check failed: {0}", retTexts.Count == 1 ? retTexts[0] : string.Empty);
            } 
            else           
            {
                // Lines are scanned in output order, which is why a warning only counts when no
                // label line came before it.
                for (int indx = 0; indx < retTexts.Count; indx++ )
                {
                    // Lines starting with the known labels are collected. A WARNING or
                    // access-denied line fails the check only if it comes before any label was
                    // collected.
                    string line = retTexts[indx];
                    //
                    if (line.StartsWith("Source Machine") ||
                        line.StartsWith("GPO Name") ||
                        line.StartsWith("Local IPsec Policy Name") ||
                        line.StartsWith("Local IPsec Policy DN") ||
                        line.StartsWith("IPsec Policy Assigned") ||
                        line.StartsWith("IPsec Policy Assigned"))
                    {
                        // The full line is kept, label and value, with a line break after each.
                        policyLines.AppendLine(line);
                        continue;
                    }
                    //------;
                    if (policyLines.Length == 0 && (line.StartsWith("WARNING:") || line.StartsWith("Access is denied")))
                    {
                        // This is the only early exit. The line itself becomes the failure
                        // message.
                        result.SetEndMessage(false, line);
                        return;
                    }
                }
            }
            // The result depends only on whether any label line was found.
            if (policyLines.Length > 0)
            {
                returnValue = true;
                // Every collected label line is put into the message.
                retMsg = Ex.Translate("Found ipsec policy info {0}", policyLines.ToString()); 
            }
            else 
            {
                returnValue = false;
                retMsg = Ex.Translate("Found NO assigned ipsec policy on machine {0}",hostName); 
            }
            //
            result.SetEndMessage(returnValue, retMsg);
            #endregion Main Code
        }


        /// <summary>
        /// Returns the displayable name of the audit name
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private string GetAuditCategoryName(int index)
        {
            // The index follows the _POLICY_AUDIT_EVENT_TYPE order. Indexes above 8 give the
            // unknown name.
            switch (index)
            {
                case 0: return Ex.Translate("System events");
                case 1: return Ex.Translate("Logon events");
                case 2: return Ex.Translate("Object Access events");
                case 3: return Ex.Translate("Privilege use events");
                case 4: return Ex.Translate("Process tracking events");
                case 5: return Ex.Translate("Policy change events");
                case 6: return Ex.Translate("Account management events");
                case 7: return Ex.Translate("Directory service access events");
                case 8: return Ex.Translate("Account logon events");
                // Negative indexes also land here, as do indexes that belong to categories added
                // after the nine listed.
                default: return Ex.Translate("Audit name unknown");
            }
        }
        /// <summary>
        /// Gets the available auditing policies.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="result"></param>
        public void AuditPolicy(ICheckRunArguments args, CheckResult result)
        {
            // The same property cast and computer lookup as the other checks. The name becomes the
            // LSA system name, and the credentials are used for the share.
            AuditPolicy_CustomProperties props = args.AllProperties.CustomPropertiesObject as AuditPolicy_CustomProperties;

            ComputerInfoWrapper cw = props.GetComputerInfo(args.ComputerId);
            if (cw == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            //-------------;
            #region MainCode
            string hostName = cw.Name;
            string userName = cw.UserName;
            string password = cw.Password;
            #region Vars
            bool returnValue = true;
            string retMsg = string.Empty;
            #endregion Vars
            //
            ConnectToFolderManager2 cf = null;
            try
            {
                // Same admin-share connection as in InactiveUsers, so the LSA calls use the stored
                // credentials.
                if (!Ex.IsCurrentHost(hostName))
                {
                    string netName = string.Format(@"\\{0}\C$", hostName);
                    cf = new ConnectToFolderManager2();
                    cf.ConnectToFolder(netName, userName, password);
                }
                //
                LSA_UNICODE_STRING system = new LSA_UNICODE_STRING();
                // The finally block below frees the host string and closes the policy handle only
                // if it was opened.
                IntPtr policyHandle = IntPtr.Zero;
                try
                {
                    //
                    system.SetTo(hostName);
                    //
                    LSA_OBJECT_ATTRIBUTES lsaObjectAttributes = new LSA_OBJECT_ATTRIBUTES();
                    // Length is the only attribute field that is set. The others stay zero, as the
                    // struct's remarks describe.
                    lsaObjectAttributes.Length = (uint)Marshal.SizeOf(typeof(LSA_OBJECT_ATTRIBUTES));
                    // Requests every listed access right, so the combined mask is 0x1FFF.
                    uint desiredAccess = (uint)(LSA_AccessPolicy.POLICY_AUDIT_LOG_ADMIN |
                    LSA_AccessPolicy.POLICY_CREATE_ACCOUNT |
                    LSA_AccessPolicy.POLICY_CREATE_PRIVILEGE |
                    LSA_AccessPolicy.POLICY_CREATE_SECRET |
                    LSA_AccessPolicy.POLICY_GET_PRIVATE_INFORMATION |
                    LSA_AccessPolicy.POLICY_LOOKUP_NAMES | //2048
                    LSA_AccessPolicy.POLICY_NOTIFICATION |//4096
                    LSA_AccessPolicy.POLICY_SERVER_ADMIN | //1024
                    LSA_AccessPolicy.POLICY_SET_AUDIT_REQUIREMENTS |
                    LSA_AccessPolicy.POLICY_SET_DEFAULT_QUOTA_LIMITS |
                    LSA_AccessPolicy.POLICY_TRUST_ADMIN |
                    LSA_AccessPolicy.POLICY_VIEW_AUDIT_INFORMATION |
                    LSA_AccessPolicy.POLICY_VIEW_LOCAL_INFORMATION //1
                    );
                    //
                    Ex.ThrowWin32Exception(LsaOpenPolicy(ref system, ref lsaObjectAttributes, desiredAccess, out policyHandle));
                    //
                    uint infomationClass = (uint)POLICY_INFORMATION_CLASS.PolicyAuditEventsInformation;
                    // Receives a native buffer that describes the audit settings per category.
                    IntPtr buffer = IntPtr.Zero;
                    // The query runs on the handle opened above. Its return code is checked the
                    // same way before buffer is read.
                    Ex.ThrowWin32Exception(LsaQueryInformationPolicy(
                        policyHandle, infomationClass, out buffer));
                    //--;
                    _POLICY_AUDIT_EVENTS_INFO AuditEvent;
                    // Reads the header that holds the auditing mode, the pointer to the
                    // per-category array and the array's length.
                    AuditEvent = (_POLICY_AUDIT_EVENTS_INFO)Marshal.PtrToStructure(
                        buffer, typeof(_POLICY_AUDIT_EVENTS_INFO));
                    //-----;
                    int[] settings = new int[AuditEvent.MaximumAuditEventCount];
                    // Copies one int per category out of the native array, using the count
                    // reported in the structure.
                    Marshal.Copy(AuditEvent.EventAuditingOptions, settings, 0, AuditEvent.MaximumAuditEventCount);
                    //--;
                    List<string> failList = new List<string>();
                    List<string> successList = new List<string>();
                    // n is both the array index and the category index passed to
                    // GetAuditCategoryName.
                    for (int n = 0; n < settings.Length; n++)
                    {
                        string oneName = GetAuditCategoryName(n);
                        // Bit 1 means success auditing and bit 2 means failure auditing. Every
                        // category adds two messages, for example a value of 3 gives "SUCCESS
                        // ENABLED" and "FAILURE ENABLED".
                        if ((settings[n] & 1) == 0)
                        {
                            failList.Add(Ex.Translate("'{0}' SUCCESS audit NOT ENABLED", oneName));
                        }
                        // Each bit is tested both ways, so each one adds exactly one message, to
                        // either the fail list or the success list.
                        if ((settings[n] & 1) == 1)
                        {
                            successList.Add(Ex.Translate("'{0}' SUCCESS audit ENABLED", oneName));
                        }
                        if ((settings[n] & 2) == 0)
                        {
                            failList.Add(Ex.Translate("'{0}' FAILURE audit NOT ENABLED", oneName));
                        }
                        if ((settings[n] & 2) == 2)
                        {
                            successList.Add(Ex.Translate("'{0}' FAILURE audit ENABLED", oneName));
                        }
                    }
                    //---------------;
                    retMsg = "";
                    // Disabled settings are listed first and enabled ones after them. Test runs
                    // separate entries with new lines, other runs with "; ".
                    foreach (string failone in failList)
                    {
                        // No separator goes before the first entry. Later entries get a new line
                        // on test runs or "; " otherwise.
                        if (!string.IsNullOrWhiteSpace(retMsg))
                        {
                            if (result.IsTest)
                            {
                                retMsg += Environment.NewLine;
                            }
                            else 
                            {
                                retMsg += "; ";
                            }
                        }
                        retMsg += failone;
                    }
                    //---------;
                    foreach (string sucone in successList)
                    {
                        if (!string.IsNullOrWhiteSpace(retMsg))
                        {
                            if (result.IsTest)
                            {
                                retMsg += Environment.NewLine;
                            }
                            else
                            {
                                retMsg += "; ";
                            }
                        }
                        retMsg += sucone;
                    }
                    // Passes when at least one success or failure audit is enabled in any
                    // category.
                    returnValue = successList.Count > 0;
                }
                finally
                {
                    // Runs whether opening or querying threw, so the host-name buffer is freed on
                    // every path through this block.
                    system.Clean();
                    if (policyHandle != IntPtr.Zero)
                    {
                        LsaClose(policyHandle);
                    }
                }
            }
            finally
            {
                if (cf != null)
                {
                    try
                    {
                        cf.DisconectFromFolder();
                        cf = null;
                    }
                    catch (Exception ex)
                    {
                        NSMLog.LogException(ex);
                    }
                }
            }
            // Reached only when no exception left the try blocks. An exception goes to the caller
            // after both cleanups, and no end message is set.
            result.SetEndMessage(returnValue, retMsg);
            #endregion MainCode
        }
        /// <summary>
        /// Gets a list of inactive computers from A.D.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="result"></param>
        public void InactiveComputers(ICheckRunArguments args, CheckResult result)
        {
            InactiveComputers_CustomProperties props = args.AllProperties.CustomPropertiesObject as InactiveComputers_CustomProperties;

            ComputerInfoWrapper cw = props.GetComputerInfo(args.ComputerId);
            if (cw == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            //-------------;
            #region MainCode

            string hostName = cw.Name;
            string userName = cw.UserName;
            string password = cw.Password;
            #region Vars
            // Overwritten once the search is done.
            bool returnValue = true;
            string retMsg = string.Empty;
            #endregion Vars
            // Taken once, so every computer is judged against the same instant.
            DateTime dtNow = DateTime.Now;
            List<string> inactiveMachines = new List<string>();
            // The LDAP path is built from the host name and bound with the stored credentials.
            using (DirectoryEntry de = new DirectoryEntry("LDAP://" + hostName, userName, password))
            using (var ds = new DirectorySearcher(de))
            {
                // Matches every computer object under the bound entry.
                ds.Filter = "(objectClass=computer)";
                // A non-zero PageSize turns on paged searching, so results beyond a single server
                // page are still returned.
                ds.SizeLimit = int.MaxValue;
                ds.PageSize = int.MaxValue;
                // All matching computers are returned at once and then walked one by one.
                var results = ds.FindAll();
                foreach (SearchResult sr in results)
                {
                    // Opens a separate directory entry for each result, so the properties are read
                    // from the object itself rather than from the search result.
                    DirectoryEntry entry = sr.GetDirectoryEntry();
                    String compname = entry.Properties["Name"].Value.ToString();
                    // A placeholder that is always replaced before it is used, because a null
                    // value skips the computer first.
                    long lastLogonFileTime = long.MinValue;
                    IADsLargeInteger lastLogonValue;
                    // LastLogOn comes back as an ADSI large integer. A null value, meaning no
                    // logon was recorded, skips the computer, so it is never listed as inactive.
                    lastLogonValue = (IADsLargeInteger)entry.Properties["LastLogOn"].Value;
                    if (lastLogonValue == null) continue;
                    // Joins the two 32-bit halves into a 64-bit FILETIME value.
                    lastLogonFileTime = ((long)lastLogonValue.HighPart << 32) + lastLogonValue.LowPart;
                    // FromFileTime returns local time, which matches the local dtNow it is
                    // compared with.
                    DateTime lastLogon = DateTime.FromFileTime(lastLogonFileTime);
                    // The message uses the local time's default string form.
                    string showmsg = Ex.Translate("{0} last logon: {1}", compname, lastLogon.ToString());
                    // A computer is inactive when its last logon plus DaysElapsed lies before now.
                    // For example, with 30 days, a last logon 31 days ago is listed.
                    if (lastLogon.AddDays(props.DaysElapsed) < dtNow) inactiveMachines.Add(showmsg);
                    // Test runs report every computer, not only the inactive ones.
                    if (result.IsTest) result.RaiseMessage(showmsg);
                }
                if (inactiveMachines.Count == 0)
                {
                    returnValue = true;
                    retMsg = Ex.Translate("Not found any inactive machines");
                }
                else
                {
                    returnValue = false;
                    string sep = "; ";
                    // Test runs use new lines, so each machine appears on its own line.
                    if (result.IsTest) sep = Environment.NewLine;
                    retMsg = "";
                    foreach (string one in inactiveMachines)
                    {
                        if (!string.IsNullOrEmpty(retMsg))
                        {
                            retMsg += sep;
                        }
                        retMsg += one;
                    }
                    //
                    retMsg = Ex.Translate("Inactive machines: ") + sep + retMsg;
                }
                // Set inside the using block, before the searcher and entry are disposed.
                result.SetEndMessage(returnValue, retMsg);
            }
            #endregion MainCode
        }
        /// <summary>
        /// Tests a pc counter optionally with a specific instance.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="result"></param>
        public void PerformanceCounter(ICheckRunArguments args, CheckResult result)
        {
            PerformanceCounter_CustomProperties props = args.AllProperties.CustomPropertiesObject as PerformanceCounter_CustomProperties;
            //
            ComputerInfoWrapper cw = props.GetComputerInfo(args.ComputerId);
            if (cw == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            #region Main Code
            //
            string hostName = cw.Name;
            // Starts true and changes only through the operator switch or the catch block.
            bool ret = true;
            string resultText = "";
            // Stays empty for the local host, and then the finally block skips the disconnect.
            string folderHandle = string.Empty;
            try
            {
                // Returns the share path to disconnect later, or an empty string for the local
                // host.
                folderHandle = ConnectToFolder(hostName, cw.UserName, cw.Password);
                //----------;
                var exists = PerformanceCounterCategory.CounterExists(props.PerformanceCounter,
                    props.PerformanceCategory, hostName);
                if (!exists)
                {
                    // This return skips the end message at the bottom, so this text is final. The
                    // finally block still runs and disconnects.
                    result.SetEndMessage(false, Ex.Translate("Counter not found"));
                    return;
                }
                //--;
                if (!string.IsNullOrWhiteSpace(props.PerformanceCounterInstance))
                {
                    // The instance is checked only when one is configured.
                    exists = PerformanceCounterCategory.InstanceExists(props.PerformanceCounterInstance,
                    props.PerformanceCategory, hostName);
                    if (!exists)
                    {
                        // Set for consistency only. The end message here already carries false,
                        // and the return skips the final one.
                        ret = false;
                        result.SetEndMessage(false, Ex.Translate("Instance not found"));
                        return;
                    }
                }
                //---;
                var pc = new PerformanceCounter(props.PerformanceCategory, props.PerformanceCounter,
                    props.PerformanceCounterInstance, hostName);
                // For calculated counters, the first NextValue on a new PerformanceCounter returns
                // 0, so a first sample is taken and the value is read from a second one.
                pc.NextValue();
                Thread.Sleep(1000);
                // The one-second pause between the two samples gives rate counters an interval to
                // measure over.
                var nextvalue = pc.NextValue();
                // The value is kept as the message whichever way the comparison goes.
                resultText = "Current value: " + nextvalue.ToString();
                //------;
                switch (props.Operator)
                {
                    case Equality_Operators.EqualTo:
                        // Exact float equality: a reading of 49.999 does not equal 50.
                        ret = nextvalue == props.Value;
                        break;
                    // Passes when the sample is at least the configured value. For example, 50
                    // against 50 passes.
                    case Equality_Operators.GratherThanOrEqual:
                        ret = nextvalue >= props.Value;
                        break;
                    case Equality_Operators.GreaterThan:
                        ret = nextvalue > props.Value;
                        break;
                    case Equality_Operators.LessThan:
                        ret = nextvalue < props.Value;
                        break;
                    case Equality_Operators.LessThanOrEqual:
                        ret = nextvalue <= props.Value;
                        break;
                    case Equality_Operators.NotEqualTo:
                        // The exact inverse of the EqualTo case, so any difference at all passes.
                        ret = !(nextvalue == props.Value);
                        break;
                    default:
                        // An unknown operator throws, and the catch below reports it as a failed
                        // check.
                        throw new NotImplementedException(props.Operator.ToString());
                }
            }
            catch (Exception ex)
            {
                ret = false;
                resultText = ex.Message;
                // The exception text replaces "Current value" as the result message.
                result.SetErrorOcurred(ex.Message);
            }
            finally
            {
                try
                {
                    if (!string.IsNullOrWhiteSpace(folderHandle))
                    {
                        // Disconnect errors are swallowed, so the check result stands.
                        ConnectToFolderManager_obsolete.Instance.DisconectFromFolder(folderHandle);
                    }
                }
                catch { }
            }
            // Reached only when no return fired inside the try block.
            result.SetEndMessage(ret, resultText);
            #endregion Main Code
        }
        /// <summary>
        /// An empty name, ".", or the current host all count as local and return an empty string. A
        /// remote host connects its C$ share and returns that path, which serves as the handle for
        /// disconnecting.
        /// </summary>
        private string ConnectToFolder(string host, string user, string password)
        {
            if (string.IsNullOrWhiteSpace(host))
            {
                host = ".";
            }
            // "." and the current host both count as local, and either one makes the method return
            // an empty string.
            bool localHost = host == ".";
            localHost = localHost || Ex.IsCurrentHost(host);
            if (localHost)
            {
                host = ".";
            }
            if (!localHost)
            {
                string netName = string.Format(@"\\{0}\C$", host);
                netName = string.Format(netName, host);
                // Uses the shared manager instance. PerformanceCounter later passes this same path
                // to its DisconectFromFolder.
                ConnectToFolderManager_obsolete.Instance.ConnectToFolder(netName, user, password);
                return netName;
            }
            return string.Empty;
        }
        /// <summary>
        /// This static object represents the current class.
        /// </summary>
        public static readonly MISC Instance = new MISC();
        /// <summary>
        /// Private c'tor to avoid creating unnecessary objects.
        /// </summary>
        private MISC() { }
        /// <summary>
        /// Try to send a ping command (ICMP) to a remote host
        /// </summary>
        /// <param name="args"></param>
        /// <param name="result"></param>
        public void Ping(ICheckRunArguments args, CheckResult result)
        {
            // The same property cast and computer lookup as the other checks. Only the host name
            // is used.
            Ping_CustomProperties props = args.AllProperties.CustomPropertiesObject as Ping_CustomProperties;

            ComputerInfoWrapper cw = props.GetComputerInfo(args.ComputerId);
            if (cw == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            //
            #region Main Code
            //
            string hostName = cw.Name;
            // The first line of the run log names the host and the per-try timeout.
            result.AddMessage("-- Computer -- " + hostName + " " + props.TimeOutInMs + " ms");
            icmp_PingTypes pingType = props.PingType;
            // One Ping object serves every try and is disposed after the last one.
            using (var pingSender = new Ping())
            {
                // n counts tries, starting from 0. received counts the tries that match the
                // configured ping type.
                int n = 0; int received = 0;
                // Sends SendCount echo requests, one after another.
                for (; n < props.SendCount; n++)
                {
                    // The try number shown starts at 0.
                    result.AddMessage(Ex.Translate("Nr of try: ") + n);
                    PingReply reply = null;
                    bool ret = true;
                    string msg = string.Empty;
                    //
                    try
                    {
                        // Only PingException is caught here; any other exception leaves the
                        // method.
                        reply = pingSender.Send(hostName, props.TimeOutInMs);
                        // Send blocks for at most TimeOutInMs per try. The reply's status decides
                        // ret through PingResult.
                        ret = PingResult(reply, out msg);
                    }
                    catch (PingException ex)
                    {
                        ret = false;
                        msg = ex.Message;
                        // The try counts as failed, and the loop goes on with the next try.
                        result.SetErrorOcurred(ex.Message);
                    }
                    //--;
                    result.AddMessage(msg);
                    //---;
                    if (pingType == icmp_PingTypes.PingResponse)
                    {
                        // PingResponse counts successful replies. The other ping type counts
                        // failed replies, so that check passes when the host does not answer.
                        if (ret) received++;
                    }
                    else 
                    {
                        // Example: with this type, 4 sends that all time out and Receive_Count 4
                        // give received 4, so the check passes.
                        if(!ret) received++;
                    }
                }
                // Passes when the count reaches Receive_Count, for example 4 sends with
                // Receive_Count 3 pass on 3 or 4 counted results.
                if (received >= props.Receive_Count)
                {
                    result.SetEndMessage(true, CheckSucceded);
                }
                else
                {
                    result.SetEndMessage(false, CheckFailed);
                }
            }
            #endregion Main Code
        }
        /// <summary>
        /// Excecuted when pingSender returns a response
        /// </summary>
        /// <param name="pingReply"></param>
        /// <param name="msg"></param>
        private bool PingResult(PingReply pingReply, out string msg)
        {
            #region errors
            // All texts are translated again on every call, before the status is examined.
            string ipStatusUnknown =
                Ex.Translate("The ICMP echo request failed for an unknown reason.");
            string ipStatusDestinationNetworkUnreachable =
                Ex.Translate("The ICMP echo request failed because the network that contains the destination computer is not reachable.");
            string ipStatusDestinationHostUnreachable =
                Ex.Translate("The ICMP echo request failed because the network that contains the destination computer is not reachable.");
            string ipStatusDestinationPortUnreachable =
                Ex.Translate("The ICMP echo request failed because the port on the destination computer is not available.");
            string ipStatusNoResources =
                Ex.Translate("The ICMP echo request failed because of insufficient network resources.");
            string ipStatusBadOption =
                Ex.Translate("The ICMP echo request failed because it contains an invalid option.");
            string ipStatusHardwareError =
                Ex.Translate("The ICMP echo request failed because of a hardware error.");
            string ipStatusPacketTooBig =
                Ex.Translate("The ICMP echo request failed because the packet containing the request is larger than the maximum transmission unit (MTU) of a node (router or gateway) located between the source and destination. The MTU defines the maximum size of a transmittable packet.");
            string ipStatusTimedOut =
                Ex.Translate("The ICMP echo reply was not received within the allotted time.");
            string ipStatusBadRoute =
                Ex.Translate("The ICMP echo request failed because there is no valid route between the source and destination computers.");
            string ipStatusTtlExpired =
                Ex.Translate("The ICMP echo request failed because its Time to Live (TTL) value reached zero, causing the forwarding node (router or gateway) to discard the packet.");
            string ipStatusTtlReassemblyTimeExceeded =
                Ex.Translate("The ICMP echo request failed because the packet was divided into fragments for transmission and all of the fragments were not received within the time allotted for reassembly. RFC 2460 (available at www.ietf.org) specifies 60 seconds as the time limit within which all packet fragments must be received.");
            string ipStatusParameterProblem =
                Ex.Translate("The ICMP echo request failed because a node (router or gateway) encountered problems while processing the packet header. This is the status if, for example, the header contains invalid field data or an unrecognized option.");
            string ipStatusSourceQuench =
                Ex.Translate("The ICMP echo request failed because the packet was discarded. This occurs when the source computer's output queue has insufficient storage space, or when packets arrive at the destination too quickly to be processed.");
            string ipStatusBadDestination =
                Ex.Translate("The ICMP echo request failed because the destination IP address cannot receive ICMP echo requests or should never appear in the destination address field of any IP datagram. For example, calling Overload:System.Net.NetworkInformation.Ping.Send and specifying IP address '000.0.0.0' returns this status.");
            string ipStatusDestinationUnreachable =
                Ex.Translate("The ICMP echo request failed because the destination computer that is specified in an ICMP echo message is not reachable; the exact cause of problem is unknown.");
            string ipStatusTimeExceeded =
                Ex.Translate("The ICMP echo request failed because its Time to Live (TTL) value reached zero, causing the forwarding node (router or gateway) to discard the packet.");
            string ipStatusBadHeader =
                Ex.Translate("The ICMP echo request failed because the header is invalid.");
            string ipStatusUnrecognizedNextHeader =
                Ex.Translate("The ICMP echo request failed because the Next Header field does not contain a recognized value. The Next Header field indicates the extension header type (if present) or the protocol above the IP layer, for example, TCP or UDP.");
            string ipStatusIcmpError =
                Ex.Translate("The ICMP echo request failed because of an ICMP protocol error.");
            string ipStatusDestinationScopeMismatch =
                Ex.Translate("The ICMP echo request failed because the source address and destination address that are specified in an ICMP echo message are not in the same scope. This is typically caused by a router forwarding a packet using an interface that is outside the scope of the source address. Address scopes (link-local, site-local, and global scope) determine where on the network an address is valid.");
            string ipStatusDestinationProtocolUnreachable =
                Ex.Translate("The ICMP echo request failed because contact with the destination computer is administratively prohibited or The ICMP echo request failed because the destination computer that is specified in an ICMP echo message is not reachable, because it does not support the packet's protocol.");
            #endregion errors
            //
            bool successfullIcmp = true;
            // Starts as the Success name and is replaced for each status listed in the inner
            // switch.
            string resMsg = IPStatus.Success.ToString();
            // Success returns true. Every other status returns false with a translated
            // explanation.
            switch (pingReply.Status)
            {
                case IPStatus.Success:
                    resMsg = IPStatus.Success.ToString();
                    successfullIcmp = true;
                    break;
                default:
                    successfullIcmp = false;
                    // Every non-success status returns false whatever text it is given.
                    switch (pingReply.Status)
                    {
                        case IPStatus.Unknown:
                            resMsg = ipStatusUnknown;
                            break;
                        case IPStatus.DestinationNetworkUnreachable:
                            resMsg = ipStatusDestinationNetworkUnreachable;
                            break;
                        case IPStatus.DestinationHostUnreachable:
                            resMsg = ipStatusDestinationHostUnreachable;
                            break;
                        case IPStatus.DestinationProtocolUnreachable:
                            resMsg = ipStatusDestinationProtocolUnreachable;
                            break;
                        case IPStatus.DestinationPortUnreachable:
                            resMsg = ipStatusDestinationPortUnreachable;
                            break;
                        case IPStatus.NoResources:
                            resMsg = ipStatusNoResources;
                            break;
                        case IPStatus.BadOption:
                            resMsg = ipStatusBadOption;
                            break;
                        case IPStatus.HardwareError:
                            resMsg = ipStatusHardwareError;
                            break;
                        case IPStatus.PacketTooBig:
                            resMsg = ipStatusPacketTooBig;
                            break;
                        case IPStatus.TimedOut:
                            resMsg = ipStatusTimedOut;
                            break;
                        case IPStatus.BadRoute:
                            resMsg = ipStatusBadRoute;
                            break;
                        case IPStatus.TtlExpired:
                            resMsg = ipStatusTtlExpired;
                            break;
                        case IPStatus.TtlReassemblyTimeExceeded:
                            resMsg = ipStatusTtlReassemblyTimeExceeded;
                            break;
                        case IPStatus.ParameterProblem:
                            resMsg = ipStatusParameterProblem;
                            break;
                        case IPStatus.SourceQuench:
                            resMsg = ipStatusSourceQuench;
                            break;
                        case IPStatus.BadDestination:
                            resMsg = ipStatusBadDestination;
                            break;
                        case IPStatus.DestinationUnreachable:
                            resMsg = ipStatusDestinationUnreachable;
                            break;
                        case IPStatus.TimeExceeded:
                            resMsg = ipStatusTimeExceeded;
                            break;
                        case IPStatus.BadHeader:
                            resMsg = ipStatusBadHeader;
                            break;
                        case IPStatus.UnrecognizedNextHeader:
                            resMsg = ipStatusUnrecognizedNextHeader;
                            break;
                        case IPStatus.IcmpError:
                            resMsg = ipStatusIcmpError;
                            break;
                        case IPStatus.DestinationScopeMismatch:
                            resMsg = ipStatusDestinationScopeMismatch;
                            break;
                    }
                    break;
            }
            // msg is always assigned, because an out parameter must be set before the method
            // returns.
            msg = resMsg;
            return successfullIcmp;
        }
        /// <summary>
        /// Performs a POP3 check.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="result"></param>
        public void POP3MailBox(ICheckRunArguments args, CheckResult result)
        {
            // Translated once and reused as the prefix of the count message.
            var sMailCount = Ex.Translate("Mail count: ");
            // This check reads its custom properties through the typed POP3MailBox_Properties
            // rather than CustomPropertiesObject. A different properties type gives null here.
            POP3MailBox_Properties ai = args.AllProperties as POP3MailBox_Properties;
            POP3MailBox_CustomProperties props = ai.CustomProperties;

            ComputerInfoWrapper info = props.GetComputerInfo(args.ComputerId);
            if (info == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            #region Main Code
            string host = info.Name;
            string user = info.UserName;
            string password = info.Password;
            //
            int port = props.Port;
            // When false, no count is read, ret stays true, and the result depends only on the
            // connection and logon.
            bool performMailCount = props.PerformMailCount;
            int timeout = props.TimeoutMs;
            //
            Equality_Operators op = props.Operator;
            int compareWith = props.MailCountValue;
            //
            bool serverAuth = props.PerformServerAuthentication;
            bool connectionEncrypted = props.EncryptedConnection;
            //
            using (var pop = new POP3(host, port, connectionEncrypted))
            {
                try
                {
                    // Connects within the timeout. LogOn runs only when server authentication is
                    // on.
                    pop.Connect(timeout);
                    if (serverAuth)
                        pop.LogOn(user, password);
                    //
                    string returnText = string.Empty;
                    bool ret = true;
                    if (performMailCount)
                    {
                        // The number of messages reported by the server, compared below with
                        // MailCountValue.
                        int mailCount = pop.GetMailCount();
                        returnText = sMailCount + mailCount.ToString();
                        // The server's count is compared with the configured value. An unlisted
                        // operator leaves the check passing.
                        switch (op)
                        {
                            case Equality_Operators.EqualTo:
                                // Example: count 5 and value 5 pass, count 6 fails.
                                if (!(mailCount == compareWith))
                                    ret = false;
                                break;
                            case Equality_Operators.NotEqualTo:
                                if (mailCount == compareWith)
                                    ret = false;
                                break;
                            case Equality_Operators.LessThan:
                                if (!(mailCount < compareWith))
                                    ret = false;
                                break;
                            case Equality_Operators.LessThanOrEqual:
                                // Example: count 6 and value 5 fail, counts up to 5 pass.
                                if (mailCount > compareWith)
                                    ret = false;
                                break;
                            case Equality_Operators.GreaterThan:
                                if (!(mailCount > compareWith))
                                    ret = false;
                                break;
                            case Equality_Operators.GratherThanOrEqual:
                                if (mailCount < compareWith)
                                    ret = false;
                                break;
                            default:
                                break;
                        }
                    }
                    //
                    pop.Quit();
                    // The session ends before the result is written, so a failing Quit goes to the
                    // catch blocks instead.
                    pop.Close();
                    //
                    if (ret == false)
                    {
                        // The result text reads "<CheckFailed> Mail count: N", or has nothing
                        // after the check text when no count was taken.
                        result.SetEndMessage(false, CheckFailed + " " + returnText);
                    }
                    else
                    {
                        result.SetEndMessage(true, CheckSucceded + " " + returnText);
                    }
                }
                catch (TimeoutException)
                {
                    result.SetEndMessage(false, Ex.Translate("Timout exception"));
                    result.SetErrorOcurred(Ex.Translate("Timeout exception"));
                }
                catch (POP3.Pop3Exception ex)
                {
                    result.SetEndMessage(false, ex.Message);
                    result.SetErrorOcurred(ex.Message);
                }
                catch (SocketException ex)
                {
                    var socketError = ex.SocketErrorCode;
                    // GetSocketError turns the socket error code into the message used for both
                    // the result and the error flag.
                    var sMsg = GetSocketError(socketError);
                    result.SetEndMessage(false, sMsg);
                    result.SetErrorOcurred(sMsg);
                }
            }
            #endregion Main Code
        }
        /// <summary>
        /// Check the HTTP connection and page content.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="result"></param>
        public void CheckHTTP(ICheckRunArguments args, CheckResult result)
        {

            // Like the POP3 check, this reads typed properties from AllProperties. A different
            // type gives null here.
            CheckHTTP_AllProperties ai = args.AllProperties as CheckHTTP_AllProperties;
            CheckHTTP_CustomProperties props = ai.CustomProperties;
            //
            var badUri = Ex.Translate("Invalid URL.");
            #region Main code
            ComputerInfoWrapper cw = props.GetComputerInfo(args.ComputerId);
            if (cw == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            // The computer is traced and gates the not-found case, but the URL comes from
            // props.Host, not from the computer's name.
            Trace.WriteLine(cw.Name);
            string address = props.Host;
            //
            #region Vars                        
            string userName = props.UserName;
            string password = props.Password;
            // Built every time, but attached to the request only when UseAuthentication is set.
            NetworkCredential credential = new NetworkCredential(userName, password);
            //
            bool useSSL = props.UseServerVerification;
            //
            bool receivedProtocol =
                address.ToLowerInvariant().StartsWith("http://");
            // A scheme is added only when none is given. UseServerVerification chooses https.
            receivedProtocol = receivedProtocol ||
                address.ToLowerInvariant().StartsWith("https://");
            //
            string linkAddress;
            // The address is trimmed before a scheme is added to it.
            linkAddress = address.Trim();
            if (!receivedProtocol)
            {
                if (useSSL)
                {
                    linkAddress = "https://" + linkAddress;
                }
                else
                {
                    linkAddress = "http://" + linkAddress;
                }
            }
            //
            CheckHTTP_CheckTypes checkType = props.CheckType;
            CheckHTTP_CheckStringOnPage_Operators checkOperator =
                props.CheckStringOperator;
            string stringToCheck = props.StringToCheck;
            //
            bool useAuth = props.UseAuthentication;
            bool useProxy = props.UseProxyServer;

            bool returnValue = true;
            // The success message stays in place unless a status or content check below changes
            // it.
            string retMsg = CheckSucceded;
            #endregion Vars
            //
            try
            {
                // HttpWebRequest follows redirects by default, so the status read below is that of
                // the final reply.
                var request = WebRequest.Create(linkAddress) as HttpWebRequest;
                if (useAuth)
                {
                    request.Credentials = credential;
                }
                // For 4xx and 5xx replies, HttpWebRequest throws a WebException, so the non-OK
                // branch below sees only other statuses.
                var response = request.GetResponse() as HttpWebResponse;
                try
                {
                    // A non-OK reply that did not throw still lets the page-content check run
                    // below.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        returnValue = false;
                        retMsg = response.StatusDescription;
                        // A non-OK status does not stop the page check. Later results and the
                        // final SetEndMessage can overwrite this message.
                        result.SetEndMessage(returnValue, retMsg);
                    }
                    if (checkType == CheckHTTP_CheckTypes.CheckPage)
                    {
                        // Disposing the reader also disposes the response stream. The response
                        // itself is closed in the finally block.
                        using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                        {
                            string pageText = sr.ReadToEnd();
                            // The text match is case-sensitive.
                            bool contains = pageText.Contains(stringToCheck);
                            // Contains fails when the text is absent. Any other operator fails
                            // when the text is present.
                            if (checkOperator == CheckHTTP_CheckStringOnPage_Operators.Contains)
                            {
                                if (!contains)
                                {
                                    returnValue = false;
                                    retMsg = stringToCheck + Ex.Translate(": string not found");
                                    result.SetEndMessage(returnValue, retMsg);
                                }
                            }
                            else
                            {
                                if (contains)
                                {
                                    returnValue = false;
                                    retMsg = stringToCheck + Ex.Translate(": string found");
                                    result.SetEndMessage(returnValue, retMsg);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Runs even when reading the body throws, so the response is released on every
                    // path.
                    response.Close();
                }
            }
            catch (WebException ex)
            {
                // Covers connection failures, name-resolution failures and, as noted above, error
                // status codes.
                returnValue = false;
                string exMessage = ex.Message;
                // Recognises the URI format error by its message text, ignoring case.
                if (string.Compare(exMessage, "Invalid URI: The format of the URI could not be determined", true) == 0)
                {
                    retMsg = badUri;
                }
                else
                {
                    retMsg = exMessage;
                }
                result.SetErrorOcurred(retMsg);
            }
            #endregion Main code
            // The last word on the result. It repeats or overrides any end message set earlier in
            // this method.
            result.SetEndMessage(returnValue, retMsg);
        }
        /// <summary>
        /// FTP check
        /// </summary>
        /// <param name="args"></param>
        /// <param name="result"></param>
        public void FTP(ICheckRunArguments args, CheckResult result)
        {
            // Typed properties from AllProperties, as in the HTTP check. The host and login come
            // from these properties, not from the computer record.
            CheckFTP_AllProperties ai = args.AllProperties as CheckFTP_AllProperties;
            CheckFTP_CustomProperties props = ai.CustomProperties;

            ComputerInfoWrapper cw = props.GetComputerInfo(args.ComputerId);
            if (cw == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            #region Main Code

            string address = props.Host;
            //
            #region Vars                        
            string user = props.UserName;
            string password = props.Password;
            NetworkCredential credential = new NetworkCredential(user, password);
            //
            string linkAddress = address;
            if (!address.ToLowerInvariant().StartsWith("ftp://"))
            {
                linkAddress = "ftp://" + address;
            }
            //
            bool useAuth = props.UseAuthentication;
            bool useProxy = props.UseProxyServer;            

            bool returnValue = true;
            string retMsg = CheckSucceded;
            #endregion Vars
            //
            try
            {
                // The address must use the ftp scheme for this cast to give an FtpWebRequest.
                var request = WebRequest.Create(linkAddress) as FtpWebRequest;
                if (useAuth)
                {
                    // Without UseAuthentication no credentials are attached to the request.
                    request.Credentials = credential;
                }
                // Lists the directory so that both login and data transfer are exercised.
                request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                // Sends the login and the listing request, and returns once the server answers on
                // the data channel.
                var response = request.GetResponse() as FtpWebResponse;
                // Only OpeningData counts as success. Any other status code fails the check.
                if (response.StatusCode != FtpStatusCode.OpeningData)
                {
                    returnValue = false;
                    retMsg = response.StatusDescription;
                    // The early return skips the shared end message at the bottom, so this status
                    // text is final.
                    result.SetEndMessage(returnValue, retMsg);
                    return;                    
                }
                using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                {
                    // On success, the directory listing becomes the result message.
                    retMsg = sr.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                returnValue = false;
                retMsg = ex.Message;
                result.SetErrorOcurred(ex.Message);
            }
            #endregion Main Code
            //
            result.SetEndMessage(returnValue, retMsg);
        }
        /// <summary>
        /// Gets the current NTP time
        /// </summary>        
        public void GetNetworkTime(ICheckRunArguments args, CheckResult result)
        {
            // The same cast and computer lookup as the other checks. The computer's name is the
            // NTP server.
            NTPTimeServer_CustomProperties props = args.AllProperties.CustomPropertiesObject as NTPTimeServer_CustomProperties;

            ComputerInfoWrapper cw = props.GetComputerInfo(args.ComputerId);
            if (cw == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            //
            string ntpServer = cw.Name;
            // Resolution runs before the try block, so a lookup failure is not handled by the
            // SocketException catch below.
            var addresses = Dns.GetHostEntry(ntpServer).AddressList;
            if (addresses == null || addresses.Length == 0)
            {
                result.SetEndMessage(false, CouldNotResolveIpAddress + ": " + ntpServer);
                return;
            }
            int port = props.Port;
            int timeoutMs = props.TimeoutMs;
            //
            string textRet = string.Empty;
            bool ret = true;
            // Uses the first resolved address. The socket is IPv4 only.
            var ipEndpoint = new IPEndPoint(addresses[0], props.Port);
            try
            {
                using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    // Connecting a UDP socket only fixes the default peer, so the timeout below
                    // covers local setup only.
                    var asyncResult = socket.BeginConnect(ipEndpoint, null, null);
                    var waitHandle = asyncResult.AsyncWaitHandle;
                    // Both timeouts are set before any send or receive, so Receive below gives up
                    // after timeoutMs.
                    socket.ReceiveTimeout = timeoutMs;
                    socket.SendTimeout = timeoutMs;
                    try
                    {
                        // On expiry the socket is closed and a TimeoutException is thrown. Only
                        // SocketException is caught below, so that timeout leaves the method.
                        if (!asyncResult.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(timeoutMs), false))
                        {
                            socket.Close();
                            throw new TimeoutException();
                        }
                        // Completes the connect and throws any connect error as SocketException.
                        socket.EndConnect(asyncResult);
                    }
                    finally
                    {
                        // Releases the wait handle in both the success and timeout paths.
                        waitHandle.Close();
                    }
                    //
                    byte[] ntpData = new byte[48];
                    ntpData[0] = 0x1B;
                    // A new byte array is already zeroed, so this loop leaves the remaining 47
                    // bytes as zero.
                    for (var i = 1; i < 48; i++)
                    {
                        ntpData[i] = 0;
                    }
                    // Sends all 48 bytes to the endpoint fixed by the connect.
                    socket.Send(ntpData);
                    // Blocks up to ReceiveTimeout. A timeout raises SocketException, which is
                    // reported as a failed check.
                    socket.Receive(ntpData);
                    // Each of the 48 reply bytes is written to the trace output.
                    for (var i = 0; i < 48; i++)
                    {
                        Trace.Write(ntpData[i]);
                        if (!string.IsNullOrWhiteSpace(textRet))
                        {
                            textRet += ":";
                        }
                    }
                }
            }
            catch (SocketException ex)
            {
                var socketError = ex.SocketErrorCode;
                var sMsg = GetSocketError(socketError);
                ret = false;
                textRet = sMsg;
                result.SetErrorOcurred(textRet);
            }
            // Set after both the success path and a caught socket error.
            result.SetEndMessage(ret, textRet);
        }
        /// <summary>
        /// Query an LDAP server.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="result"></param>
        public void LDAPQuery(ICheckRunArguments args, CheckResult result)
        {
            // The same cast and computer lookup as the other checks. Name and credentials are used
            // for the directory bind.
            LDAPQuery_CustomProperties props = args.AllProperties.CustomPropertiesObject as LDAPQuery_CustomProperties;

            ComputerInfoWrapper cw = props.GetComputerInfo(args.ComputerId);
            if (cw == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            //
            #region main code
            #region Properties
            string server = cw.Name;
            string userName = cw.UserName;
            string password = cw.Password;
            #endregion Properties

            try
            {

                // Binds to rootDSE. Credentials are set only when server authentication is on.
                using (DirectoryEntry entry = new DirectoryEntry("LDAP://" + server + "/rootDSE"))
                {
                    if (props.PerformServerAuthentication)
                    {
                        entry.Username = userName;
                        entry.Password = password;
                    }
                    // Reading the property forces the bind, so connection or logon errors surface
                    // here as COMException.
                    string namingContext = (string)entry.Properties["defaultNamingContext"][0];
                    // The naming context that was read is added to the run messages before success
                    // is reported.
                    result.AddMessage(namingContext);
                }

                // Success carries an empty end message. The naming context is only in the run
                // messages.
                result.SetEndMessage(true, "");

            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // Only COMException is caught. Other exceptions, for example from a missing
                // property value, leave the method.
                result.SetErrorOcurred(ex.Message);
                result.SetEndMessage(false, ex.Message);
                return;
            }
            #endregion			

        }
        /// <summary>
        /// Do an imap mail inbox check.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="result"></param>
        public void IMAPMailBox(ICheckRunArguments args, CheckResult result)
        {
            var sMailCount = Ex.Translate("Mail count: ");
            // Typed properties from AllProperties, as in the POP3 check. A different type gives
            // null here.
            IMAPMailServer_AllProperties ai = args.AllProperties as IMAPMailServer_AllProperties;
            IMAPMailServer_CustomProperties props = ai.CustomProperties;

            ComputerInfoWrapper info = props.GetComputerInfo(args.ComputerId);
            if (info == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            #region Main Code
            string host = info.Name;
            string user = info.UserName;
            string password = info.Password;
            //
            int port = props.Port;
            bool performMailCount = props.PerformMailCount;
            int timeout = props.TimeoutMs;
            //
            Equality_Operators op = props.Operator;
            int compareWith = props.MailCountValue;
            //
            bool serverAuth = props.PerformServerAuthentication;
            // The folder to open on the server, passed to the client constructor below.
            string folderName = props.FolderName;
            bool connectionEncrypted = props.EncryptedConnection;


            // Uses the configured mailbox folder. The flow matches the POP3 check.
            using (var imap = new IMAPMail(folderName, host, port, connectionEncrypted))
            {
                try
                {
                    // Connect is bounded by the configured timeout. LogOn runs only with server
                    // authentication on.
                    imap.Connect(timeout);
                    if (serverAuth)
                        imap.LogOn(user, password);
                    //
                    string returnText = string.Empty;
                    bool ret = true;
                    if (performMailCount)
                    {
                        // The number of messages reported for the configured folder.
                        int mailCount = imap.GetMailCount();
                        returnText = sMailCount + mailCount.ToString();
                        // An unlisted operator leaves the check passing.
                        switch (op)
                        {
                            case Equality_Operators.EqualTo:
                                // Example: count 3 and value 3 pass, count 4 fails.
                                if (!(mailCount == compareWith))
                                    ret = false;
                                break;
                            case Equality_Operators.NotEqualTo:
                                if (mailCount == compareWith)
                                    ret = false;
                                break;
                            case Equality_Operators.LessThan:
                                if (!(mailCount < compareWith))
                                    ret = false;
                                break;
                            case Equality_Operators.LessThanOrEqual:
                                if (mailCount > compareWith)
                                    ret = false;
                                break;
                            case Equality_Operators.GreaterThan:
                                if (!(mailCount > compareWith))
                                    ret = false;
                                break;
                            case Equality_Operators.GratherThanOrEqual:
                                if (mailCount < compareWith)
                                    ret = false;
                                break;
                            default:
                                break;
                        }
                    }
                    //
                    imap.Quit();
                    imap.Close();
                    //
                    if (ret == false)
                    {
                        result.SetEndMessage(false, CheckFailed + " " + returnText);
                    }
                    else
                    {
                        result.SetEndMessage(true, CheckSucceded + " " + returnText);
                    }
                }
                catch (TcpMail.TcpMailException ex) 
                {
                    result.SetEndMessage(false, ex.Message);
                    result.SetErrorOcurred(ex.Message);
                }
                catch (TimeoutException)
                {
                    result.SetEndMessage(false, Ex.Translate("Timout exception"));
                    result.SetErrorOcurred(Ex.Translate("Timeout exception"));
                }
                catch (POP3.Pop3Exception ex)
                {
                    result.SetEndMessage(false, ex.Message);
                    result.SetErrorOcurred(ex.Message);
                }
                catch (SocketException ex)
                {
                    var socketError = ex.SocketErrorCode;
                    var sMsg = GetSocketError(socketError);
                    result.SetEndMessage(false, sMsg);
                    result.SetErrorOcurred(sMsg);
                }
            }
            #endregion Main Code
        }
        /// <summary>
        /// SMTP Mail
        /// </summary>
        /// <param name="args"></param>
        /// <param name="result"></param>
        public void SMTPMailBox(ICheckRunArguments args, CheckResult result)
        {

            SMTPMailServer_AllProperties ai = args.AllProperties as SMTPMailServer_AllProperties;
            SMTPMailServer_CustomProperties props = ai.CustomProperties;

            ComputerInfoWrapper info = props.GetComputerInfo(args.ComputerId);
            if (info == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            #region Main Code
            string host = info.Name;
            string user = info.UserName;
            string password = info.Password;
            //
            bool sendOneMail = props.SendAnEmailToOneOrMoreRecipients;
            int port = props.Port;
            bool encryptedConnection = props.EncryptedConnection;
            //
            int timeout = props.TimeoutMs;
            //
            SMTPEMailRecipient recipient = props.SMTPEMailRecipient;

            bool performServerAuth = props.PerformServerAuthentication;

            try
            {
                // One mode sends real mail. The other only opens a TCP session and reads the
                // server greeting.
                if (sendOneMail)
                {
                    // These checks run before any network call, so a missing recipient fails
                    // without contacting the server.
                    if (recipient == null)
                    {
                        result.SetEndMessage(false, Ex.Translate("No recipient"));
                        return;
                    }
                    string fromemail = recipient.From;
                    if (string.IsNullOrWhiteSpace(fromemail))
                    {
                        result.SetEndMessage(false, Ex.Translate("No 'from' recipient"));
                        return;
                    }
                    //--
                    string toemail = recipient.To;
                    if (string.IsNullOrWhiteSpace(toemail))
                    {
                        result.SetEndMessage(false, Ex.Translate("No 'to' recipients"));
                        return;
                    }
                    //

                    #region SMTP Part
                    using (SmtpClient sc = new SmtpClient(host, port))
                    {
                        // SmtpClient's EnableSsl upgrades a plain session with STARTTLS. The
                        // greeting mode below starts TLS right after the TCP connect instead.
                        sc.EnableSsl = encryptedConnection;
                        // Timeout bounds each synchronous Send, in milliseconds.
                        sc.Timeout = timeout;
                        if (performServerAuth)
                        {
                            NetworkCredential nwCredential =
                                new NetworkCredential(user, password);
                            sc.Credentials = nwCredential;
                        }
                        //--;
                        foreach (string fromone in fromemail.Split(';'))
                        {
                            // Both lists are split on ';' and every sender is paired with every
                            // recipient, for example 2 senders and 3 recipients send 6 messages.
                            MailAddress fromAddress = new MailAddress(fromone);
                            foreach (string toone in toemail.Split(';'))
                            {
                                // Every recipient gets its own message, so each pairing produces
                                // one separate send.
                                MailAddress toAddress = new MailAddress(toone);
                                MailMessage message =
                                    new MailMessage(fromAddress, toAddress);
                                message.Body = recipient.MessageBody;
                                message.Subject = recipient.Subject;
                                // The messages are sent one after another. The first one that
                                // throws stops the remaining sends.
                                sc.Send(message);
                            }
                        }
                    }
                    #endregion SMTP Part
                }
                else
                {
                    using (var client = new TcpClient())
                    {
                        // The connect runs asynchronously so that the wait below can bound it with
                        // the timeout.
                        var connectResult = client.BeginConnect(host, port, null, null);
                        var waitHandle = connectResult.AsyncWaitHandle;
                        client.SendTimeout = timeout;
                        // Set before any read or write, so a server that stays silent fails after
                        // the timeout.
                        client.ReceiveTimeout = timeout;
                        try{
                            // Waits up to the timeout for the connect. On expiry, the client is
                            // closed and TimeoutException is thrown, which is caught below.
                            if (!connectResult.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(timeout), false))
                            {
                                client.Close();
                                throw new TimeoutException();
                            }
                            client.EndConnect(connectResult);
                        }
                        finally{
                            waitHandle.Close();
                        }
                        //
                        using (var stream = client.GetStream())
                        {
                            Stream nStream = null;
                            if (encryptedConnection)
                            {
                                // TLS starts right away on the raw stream, and the host name is
                                // checked against the certificate.
                                SslStream sslStream = new SslStream(client.GetStream());
                                sslStream.AuthenticateAsClient(host);
                                nStream = sslStream;
                            }
                            else
                            {
                                nStream = client.GetStream();
                            }
                            // Disposing the writer also disposes the stream underneath it when the
                            // block ends.
                            using (var sw = new StreamWriter(nStream))
                            {
                                using (var sr = new StreamReader(nStream))
                                {
                                    // The server sends its 220 greeting on connect, so the first
                                    // line read is normally that greeting, not the answer to EHLO.
                                    sw.WriteLine("EHLO " + host);
                                    sw.Flush();
                                    string response = sr.ReadLine();
                                    // A null means the server closed the connection. It becomes an
                                    // empty string and fails the 220 test.
                                    if (response == null) response = string.Empty;
                                    // Only the first line counts. Any code other than 220 becomes
                                    // the failure message.
                                    if (!response.StartsWith("220"))
                                    {
                                        result.SetEndMessage(false, response);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached by both modes after they finish without an early return.
                result.SetEndMessage(true, string.Empty);
            }
            catch (TimeoutException)
            {
                // The end message and the error flag are spelled differently.
                result.SetEndMessage(false, Ex.Translate("Timout exception"));
                result.SetErrorOcurred("Timeout exception");
            }
            catch (SocketException ex)
            {
                var socketError = ex.SocketErrorCode;
                var sMsg = GetSocketError(socketError);
                result.SetEndMessage(false, sMsg);
                result.SetErrorOcurred(sMsg);
            }
            #endregion Main Code
        }
        /// <summary>
        /// Check the TCP/IP connection and send a packet.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="result"></param>
        public void TCPIP(ICheckRunArguments args, CheckResult result)
        {
            TCPIP_CustomProperties props = args.AllProperties.CustomPropertiesObject as TCPIP_CustomProperties;

            ComputerInfoWrapper cw = props.GetComputerInfo(args.ComputerId);
            if (cw == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            //-------------;
            #region MainCode
            //
            string host = cw.Name;
            // Starts true. The finally block reports whatever ret and netMessage hold when the
            // method exits.
            bool ret = true;
            string netMessage = "";
            //
            int port = props.Port;
            bool sendCommand = props.SendCommandWhenConnected;
            string command = props.CommadText;
            bool checkResponse = props.CheckResponseText;
            string response = props.ResponseText;
            int timeout = props.TimeoutMs;
            bool encryptedConnection = props.EncryptedConnection;
            // A format string whose placeholder takes the expected response text.
            string checkResponseFailed = Ex.Translate("response don't contains: {0}");
            try
            {
                using (var client = new TcpClient())
                {
                    // The connect is bounded by the wait below. Its timeout exception is caught by
                    // the general handler further down.
                    var connectResult = client.BeginConnect(host, port, null, null);
                    var waitHandle = connectResult.AsyncWaitHandle;
                    client.SendTimeout = timeout;
                    client.ReceiveTimeout = timeout;
                    try
                    {
                        if (!connectResult.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(timeout), false))
                        {
                            client.Close();
                            throw new TimeoutException();
                        }
                        client.EndConnect(connectResult);
                    }
                    finally
                    {
                        waitHandle.Close();
                    }
                    //
                    ret = client.Connected;
                    // The result is set first so that the finally block reports it even on the
                    // early return.
                    netMessage = ret ? "connected" : "not connected";
                    //
                    if (!client.Connected)
                    {
                        return;
                    }
                    using (var stream = client.GetStream())
                    {
                        Stream nStream = null;
                        if (encryptedConnection)
                        {
                            SslStream sslStream = new SslStream(client.GetStream());
                            // The host name passed here is the one the server certificate is
                            // checked against.
                            sslStream.AuthenticateAsClient(host);
                            nStream = sslStream;
                        }
                        else
                        {
                            nStream = client.GetStream();
                        }
                        if (sendCommand)
                        {
                            using (var sw = new StreamWriter(nStream))
                            {
                                using (var sr = new StreamReader(nStream))
                                {
                                    // The command is sent as one line with a line ending and
                                    // flushed at once.
                                    sw.WriteLine(command);
                                    sw.Flush();
                                    string flushResult = string.Empty;
                                    //
                                    flushResult = sr.ReadLine();
                                    // Keeps reading after the first line until end of stream or a
                                    // read error such as the receive timeout, pausing 2 ms per
                                    // character.
                                    int nextChar = 0;
                                    while (true)
                                    {
                                        try
                                        {
                                            nextChar = sr.Read();
                                        }
                                        catch (Exception)
                                        {
                                            break;
                                        }
                                        if (nextChar == -1) break;
                                        flushResult += (char)nextChar;
                                        System.Threading.Thread.Sleep(2);
                                    }
                                    //
                                    if (checkResponse && !flushResult.ToUpperInvariant().Contains(response.ToUpperInvariant()))
                                    {
                                        ret = false;
                                        netMessage = string.Format(checkResponseFailed, response) +
                                        Environment.NewLine + Ex.Translate("response text:") +
                                        flushResult;
                                        // Returns through the finally block, which reports false
                                        // and the message with the full reply.
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
                //
            }
            catch (Exception ex)
            {
                // Any exception fails the check, including the connect timeout and TLS errors, and
                // its text becomes the message.
                ret = false;
                netMessage = ex.Message;
                result.SetErrorOcurred(ex.Message);
            }
            finally 
            {

                // Runs on every path, including early returns and exceptions, so exactly one end
                // message is written.
                result.SetEndMessage(ret, netMessage);
            }
            #endregion MainCode
        }
        /// <summary>
        /// Check an NNTP server
        /// </summary>
        /// <param name="args"></param>
        /// <param name="result"></param>
        public void NNTPNews(ICheckRunArguments args, CheckResult result)
        {
            // The same cast and computer lookup as the other checks. The credentials are read but
            // this check never sends them.
            NNTPNewsServer_CustomProperties props = args.AllProperties.CustomPropertiesObject as NNTPNewsServer_CustomProperties;

            ComputerInfoWrapper cw = props.GetComputerInfo(args.ComputerId);
            if (cw == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            //-------------;
            string hostName = cw.Name;
            string userName = cw.UserName;
            string password = cw.Password;

            int port = props.Port;
            bool sendCommand = props.SendCommandWhenConnected;
            string command = props.CommadText;
            bool checkResponse = props.CheckResponseText;
            string response = props.ResponseText;
            int timeout = props.TimeoutMs;
            bool encryptedConnection = props.EncryptedConnection;

            // Assigned only after the greeting has passed, and used as the success message.
            string resultText;
            //

            #region MainCode
            using (var client = new TcpClient())
            {
                var connectResult = client.BeginConnect(hostName, port, null, null);
                var waitHandle = connectResult.AsyncWaitHandle;
                client.SendTimeout = timeout;
                client.ReceiveTimeout = timeout;
                try
                {
                    // On expiry the client is closed and the timeout exception is thrown out of
                    // the method.
                    if (!connectResult.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(timeout), false))
                    {
                        client.Close();
                        throw new TimeoutException();
                    }
                    client.EndConnect(connectResult);
                }
                finally
                {
                    waitHandle.Close();
                }
                //
                using (var stream = client.GetStream())
                {
                    Stream nStream = null;
                    if (encryptedConnection)
                    {
                        SslStream sslStream = new SslStream(client.GetStream());
                        // The certificate is checked against the configured host name.
                        sslStream.AuthenticateAsClient(hostName);
                        nStream = sslStream;
                    }
                    else
                    {
                        nStream = client.GetStream();
                    }
                    using (var sw = new StreamWriter(nStream))
                    using (var sr = new System.IO.StreamReader(nStream))
                    {
                        // The greeting must start with "200". Any other code, including other
                        // positive greetings, fails the check.
                        string retStr = sr.ReadLine(); if (retStr == null) retStr = string.Empty;
                        if (!retStr.StartsWith("200"))
                        {
                            result.SetEndMessage(false, Ex.Translate("Unable to connect: ") + "\n" + retStr);
                            return;
                        }
                        resultText = string.Empty;
                        if (sendCommand)
                        {

                            // The command is written only after a good greeting.
                            sw.WriteLine(command);
                            sw.Flush();
                            // Only the first reply line is checked.
                            resultText = sr.ReadLine();
                            if (checkResponse)
                            {
                                if (resultText == null) resultText = string.Empty;
                                // Case-insensitive containment, as in the TCP check.
                                if (!resultText.ToUpperInvariant().Contains(response.ToUpperInvariant()))
                                {
                                    result.SetEndMessage(false, Ex.Translate("Response don't contains: ") + response + "\n" + resultText);
                                    return;
                                }
                            }
                        }
                        // Success is recorded before QUIT. A failing QUIT is logged and flagged as
                        // an error, but the end message stays.
                        result.SetEndMessage(true, resultText);
                        try
                        {
                            // QUIT is sent without reading the server's answer.
                            sw.WriteLine("QUIT");
                            sw.Flush();
                        }
                        catch (Exception ex) 
                        {
                            NSMLog.LogException(ex);
                            result.SetErrorOcurred(ex.Message);
                        }
                    }

                }
            }
            #endregion MainCode
        }
        /// <summary>
        /// Checks the size of a folder.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="result"></param>
        public void FolderSize(ICheckRunArguments args, CheckResult result)
        {
            // The same cast and computer lookup as the other checks. Credentials are used only for
            // the share connection.
            FolderSize_CustomProperties props = args.AllProperties.CustomPropertiesObject as FolderSize_CustomProperties;

            ComputerInfoWrapper cw = props.GetComputerInfo(args.ComputerId);
            if (cw == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            //-------------;
            string hostName = cw.Name;
            var conOpt = Ex.GetConnectionOptions(cw);

            bool ret = true;
            string retMsg = string.Empty;
            //

            string folder = props.FolderName;
            // The unit's name also appears in the result message.
            UMTypes type = props.UMType;
            // Divisor for the configured unit. Sizes are compared in that unit.
            ulong mult = Ex.GetMultiplier(type);
            // Compared with the size already divided into the configured unit.
            var sizeLimit = props.SizeValue;
            //
            long folderSize = 0;
            double sizeOut = 0;
            var path = folder;
            // Decides whether the folder path is used as given or rewritten into a share path.
            bool localComputer = Ex.IsCurrentHost(hostName);
            string netText = string.Empty;
            #region Main code

            // The manager is disposed when the block ends, including after the early return for a
            // missing folder.
            using (ConnectToFolderManager2 cf = new ConnectToFolderManager2())
            {
                // Declared as null first so that the lambda can call itself through this variable.
                Func<string, long> sumFolderSize = null;
                // Recursive sum of file sizes. An unreadable subfolder throws and ends the check.
                sumFolderSize = dirName =>
                {
                    long size = 0;
                    #region Files
                    // Add size of all files in the directory.
                    string[] fileEntries = System.IO.Directory.GetFiles(dirName);
                    foreach (string fileName in fileEntries)
                    {
                        System.IO.FileInfo fi = new System.IO.FileInfo(fileName);
                        // Adds each file's length in bytes to the running total.
                        size = size + fi.Length;
                    }
                    #endregion Files
                    #region Directories
                    // Recurse into subdirectories of this directory.
                    string[] subdirEntries = System.IO.Directory.GetDirectories(dirName);
                    foreach (string subdir in subdirEntries)
                        size = size + sumFolderSize(subdir);
                    #endregion Directories
                    return size;
                };
                //
                if (!localComputer)
                {
                    netText = string.Format(@"\\{0}\C$", hostName);
                    // Connects C$ with the stored credentials, even when the folder sits on
                    // another drive.
                    cf.ConnectToFolder(netText, cw.UserName, cw.Password);
                    // Turns a local path into a remote admin share path, for example "D:\Logs\App"
                    // becomes "\\host\D$\Logs\App".
                    string unc = Path.GetPathRoot(folder);
                    // Removes the root from the path, leaving the part below the drive.
                    string subpath = folder.Replace(unc, string.Empty);
                    unc = unc.Replace(@":\", "$");
                    path = string.Format(@"\\{0}\{1}\{2}", hostName, unc, subpath);
                }
                // Checked after the path has been rewritten, so a remote folder is looked up
                // through its share path.
                if (!Directory.Exists(path))
                {
                    result.SetEndMessage(false, Ex.Translate("Folder not found: ") + folder);
                    return;
                }
                //-------;
                folderSize = sumFolderSize(path);
            }
            #endregion Main code
            //

            sizeOut = Math.Round(folderSize / ((double)mult), 2);
            // Passes when the rounded size is no more than the limit, for example 1536 bytes with
            // a divisor of 1024 gives 1.5.
            ret = sizeOut <= sizeLimit;
            // Shows the rounded size, the unit name and the exact byte count.
            retMsg = string.Format(Ex.Translate("current size: {0} {1} ({2} bytes)"), 
                sizeOut, type, folderSize);
            result.SetEndMessage(ret, retMsg);
            // The browse column gets the raw byte count, not the rounded value.
            result.AddBrowseColumn("check size", folderSize);
        }
        /// <summary>
        /// Checks a port other than 3389 TCP
        /// </summary>
        /// <param name="args"></param>
        /// <param name="result"></param>
        public void TerminalServicesPortCheck(ICheckRunArguments args, CheckResult result)
        {
            // The same cast and computer lookup as the other checks. The port, command and
            // expected text come from the properties.
            TerminalServicesPortCheck_CustomProperties props = args.AllProperties.CustomPropertiesObject as TerminalServicesPortCheck_CustomProperties;

            ComputerInfoWrapper cw = props.GetComputerInfo(args.ComputerId);
            if (cw == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            //-------------;
            bool ret = true;
            string netMessage = "";
            //
            string host = cw.Name;
            int port = props.Port;
            bool sendCommand = props.SendCommandWhenConnected;
            string command = props.CommadText;
            bool checkResponse = props.CheckResponseText;
            string response = props.ResponseText;
            int timeout = props.TimeoutMs;
            // A format string whose placeholder takes the expected response text.
            string checkResponseFailed = Ex.Translate("response don't contains: {0}");
            //
            using (var client = new TcpClient())
            {
                var connectResult = client.BeginConnect(host, port, null, null);
                var waitHandle = connectResult.AsyncWaitHandle;
                client.SendTimeout = timeout;
                client.ReceiveTimeout = timeout;
                try
                {
                    // On expiry the client is closed and the timeout exception is thrown. This
                    // method catches nothing, so it goes to the caller.
                    if (!connectResult.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(timeout), false))
                    {
                        client.Close();
                        throw new TimeoutException();
                    }
                    client.EndConnect(connectResult);
                }
                finally
                {
                    waitHandle.Close();
                }
                //
                ret = client.Connected;
                netMessage = ret ? "connected" : "not connected";
                //
                if (!client.Connected)
                {
                    // The check ends here when the client does not report itself connected.
                    result.SetEndMessage(ret, netMessage);
                    return;
                }
                using (var stream = client.GetStream())
                {
                    Stream nStream = null;
                    // This check has no encryption option and always uses the plain stream.
                    nStream = client.GetStream();
                    if (sendCommand)
                    {
                        using (var sw = new StreamWriter(nStream))
                        {
                            using (var sr = new StreamReader(nStream))
                            {
                                // The command is sent even when no response check is configured.
                                sw.WriteLine(command);
                                sw.Flush();
                                // Reads one line, and only when the response is to be checked.
                                if (checkResponse)
                                {
                                    string flushResult = sr.ReadLine();
                                    // A null line means the server closed the connection. It
                                    // becomes empty and fails any non-empty expected text.
                                    if (flushResult == null) flushResult = string.Empty;
                                    // Case-insensitive containment: expected "ok" matches "OK
                                    // ready".
                                    if (!flushResult.ToUpperInvariant().Contains(response.ToUpperInvariant()))
                                    {
                                        ret = false;
                                        netMessage = string.Format(checkResponseFailed, response)
                                        + "\n" + flushResult;
                                        result.SetEndMessage(ret, netMessage);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // With no command sent, or a response that matched, the result is "connected".
            result.SetEndMessage(ret, netMessage);
        }
        /// <summary>
        /// Runs a powershell command in C#
        /// </summary>
        /// <param name="args"></param>
        /// <param name="result"></param>
        public void PowerShellMethod(ICheckRunArguments args, CheckResult result)
        {
            // This check looks up no computer. The script runs inside the current process.
            PowerShell_CustomProperties ai = args.AllProperties.CustomPropertiesObject as PowerShell_CustomProperties;
            //
            bool ret = true;
            string retMsg = "";
            string fileNotFoundFormat = Ex.Translate("File not found: {0}");
            // Default text, always replaced by the file content once the file exists.
            string ScriptText = @"
#Param($Param1,$Param2)
Write-Output $Param1
#'llll'
get-process
get-process | where ($_.handles -gt 400)
#Out-String
";
            try
            {
                // A missing file fails the check through the finally block.
                if (!File.Exists(ai.ScriptToRun))
                {
                    ret = false;
                    retMsg = string.Format(fileNotFoundFormat, ai.ScriptToRun);
                    return;
                }
                // Replaces the default text before it is used, so the script body is always the
                // file's content.
                ScriptText = File.ReadAllText(ai.ScriptToRun);
                //
                using (var powershell = PowerShell.Create())
                {
                    if (!string.IsNullOrWhiteSpace(ai.Parameters))
                    {
                        // The script is added first so that the parameters below attach to it.
                        powershell.Commands.AddScript(ScriptText);
                        // The names are not trimmed, so "a, b" yields "a" and " b".
                        var filters = ai.Parameters.Split(',');
                        foreach (var parameter in filters)
                        {
                            // Each comma-separated name is added as a switch parameter with no
                            // value.
                            powershell.AddParameter(parameter);
                        }
                    }
                    //
                    else
                    {
                        powershell.Commands.AddScript(ScriptText);
                    }
                    StringBuilder sb = new StringBuilder();
                    //--;
                    var psOutput = powershell.Invoke();
                    //--
                    foreach (var item in psOutput)
                    {
                        // Each output object is written as its string form on its own line.
                        sb.AppendLine(item.ToString());
                    }
                    //--;
                    retMsg = sb.ToString();
                    // Case-insensitive test for ResultText anywhere in the joined output.
                    ret = retMsg.ToLowerInvariant().Contains(ai.ResultText.ToLowerInvariant());
                    // NotContainsString inverts the test, so the check passes only when the text
                    // is absent.
                    if (ai.SuccessType == CommandLineSuccessTypes.NotContainsString)
                    {
                        ret = !ret;
                    }
                }
            }
            catch (Exception ex)
            {
                ret = false;
                retMsg = ex.Message;
                result.SetErrorOcurred(ex.Message);
            }
            finally
            {
                // Also runs after the early return for a missing file, so every path ends with
                // exactly one end message.
                result.SetEndMessage(ret, retMsg);
            }
        }
        /// <summary>
        /// Performs an SNMP query
        /// </summary>
        /// <param name="args"></param>
        /// <param name="result"></param>
        public void SNMP(ICheckRunArguments args, CheckResult result)
        {
            // The same cast and computer lookup as the other checks. Only the host name is used.
            SNMP_CustomProperties props = args.AllProperties.CustomPropertiesObject as SNMP_CustomProperties;

            ComputerInfoWrapper cw = props.GetComputerInfo(args.ComputerId);
            if (cw == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            //-------------;
            string hostName = cw.Name;

            string communityString = props.CommunityString;
            int port = props.Port;
            int timeout = props.TimeoutMs;
            string objectID = props.ObjectID;
            SNMP_Operators op = props.Operator;
            string value = props.Value;

            bool ret = true;
            string netMessage = "";
            // A format string that shows only the value read from the device.
            string checkResponse = "{0}";
            try
            {
                // The socket is disposed when the block ends, including on the timeout path.
                using (var mySocket = new Socket(
                AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    mySocket.SendTimeout = timeout;
                    mySocket.ReceiveTimeout = timeout;
                    //
                    var socketResult = mySocket.BeginConnect(hostName, port, null, null);
                    var waitHandle = socketResult.AsyncWaitHandle;
                    //
                    mySocket.ReceiveTimeout = timeout;
                    mySocket.SendTimeout = timeout;
                    try
                    {
                        // On expiry the socket is closed and the timeout exception is thrown. Only
                        // SocketException is caught below, so that timeout leaves the method.
                        if (!socketResult.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(timeout), false))
                        {
                            mySocket.Close();
                            throw new TimeoutException();
                        }
                        mySocket.EndConnect(socketResult);
                    }
                    finally
                    {
                        waitHandle.Close();
                    }
                    //
                    #region Main code
                    #region SNMP Part
                    SNMPPacket packet = new SNMPPacket();
                    packet.PacketType = SnmpType.GetRequestPDU;
                    packet.Community = communityString;
                    packet.ObjectID = objectID;
                    mySocket.Send(packet.GetBytes(), SocketFlags.None);
                    /***********receive************************/
                    byte[] data = new byte[10240];
                    // The reply is read into a 10240-byte buffer. A receive timeout raises
                    // SocketException.
                    mySocket.Receive(data, SocketFlags.None);
                    // Parses the reply bytes into a packet, from which the value is read.
                    SNMPPacket reply = new SNMPPacket(ref data);
                    // Convert.ToString turns a null value into an empty string.
                    string actualResult = Convert.ToString(reply.Value);

                    // An unlisted data type leaves the check passing.
                    switch (props.DataType)
                    {
                        case SNMP_DataTypes.Numeric:
                            ret = ResolveNumeric(op, value, actualResult);
                            break;
                        case SNMP_DataTypes.String:
                            ret = ResolveString(op, value, actualResult);
                            break;
                    }
                    // The value read becomes the message whatever the comparison result is.
                    netMessage = string.Format(checkResponse, actualResult);
                    #endregion SNMP Part
                    #endregion Main code
                }
            }
            catch (SocketException ex)
            {
                var socketError = ex.SocketErrorCode;
                var sMsg = GetSocketError(socketError);
                ret = false;
                netMessage = sMsg;
                result.SetErrorOcurred(sMsg);
            }
            result.SetEndMessage(ret, netMessage);
        }
        /// <summary>
        /// Check SNMP numerical type
        /// </summary>
        /// <param name="op"></param>
        /// <param name="value"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private static bool ResolveNumeric(SNMP_Operators op, string value, string data)
        {
            bool ret;
            long configuredNumber, replyNumber;
            // Both values must parse as long. Otherwise the method throws, and that exception is
            // not caught as a SocketException in SNMP.
            if (!long.TryParse(value, out configuredNumber))
            {
                throw new Exception(Ex.Translate("The value: '{0}' is not a numeric value.", value));
            }
            if (!long.TryParse(data, out replyNumber))
            {
                throw new Exception(Ex.Translate("The SNMP result value: '{0}' is not a numeric value.", data));
            }
            switch (op)
            {
                case SNMP_Operators.EqualTo:
                    // Example: value "10" and reply "10" give true. Value "10" and reply "7" give
                    // false.
                    ret = configuredNumber == replyNumber;
                    break;
                case SNMP_Operators.NotEqualTo:
                    ret = !(configuredNumber == replyNumber);
                    break;
                case SNMP_Operators.LessThan:
                    // The SNMP reply is the left operand, for example LessThan passes when the
                    // reply is below the configured value.
                    ret = replyNumber < configuredNumber;
                    break;
                case SNMP_Operators.LessOrEqualTo:
                    ret = replyNumber <= configuredNumber;
                    break;
                case SNMP_Operators.GreaterThan:
                    ret = replyNumber > configuredNumber;
                    break;
                case SNMP_Operators.GreaterOrEqualTo:
                    ret = replyNumber >= configuredNumber;
                    break;
                default:
                    // Contains and NotContains are text operators and throw here when used with
                    // numeric data.
                    throw new Exception(Ex.Translate("Invalid operator"));
            }
            return ret;
        }
        /// <summary>
        /// Valiates SNMP string type
        /// </summary>
        /// <param name="op"></param>
        /// <param name="value"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private static bool ResolveString(SNMP_Operators op, string value, string data)
        {
            bool ret;
            switch (op)
            {
                case SNMP_Operators.Contains:
                    // Lower-cases both sides first, so "Up" matches "Link is UP".
                    ret = data.ToLowerInvariant().Contains(value.ToLowerInvariant());
                    break;
                case SNMP_Operators.NotContains:
                    ret = !data.ToLowerInvariant().Contains(value.ToLowerInvariant());
                    break;
                case SNMP_Operators.EqualTo:
                    // Ordering and equality use invariant culture and ignore case.
                    ret = 0 == string.Compare(data, value, StringComparison.InvariantCultureIgnoreCase);
                    break;
                case SNMP_Operators.NotEqualTo:
                    ret = !(0 == string.Compare(data, value, StringComparison.InvariantCultureIgnoreCase));
                    break;
                case SNMP_Operators.LessThan:
                    // Example: data "apple" and value "Banana" give a negative comparison with
                    // case ignored, so LessThan is true.
                    ret = string.Compare(data, value, StringComparison.InvariantCultureIgnoreCase) < 0;
                    break;
                case SNMP_Operators.LessOrEqualTo:
                    // Equality or a negative comparison, so "abc" against "ABC" passes because
                    // case is ignored.
                    ret = 0 == string.Compare(data, value, StringComparison.InvariantCultureIgnoreCase);
                    ret = ret || string.Compare(data, value, StringComparison.InvariantCultureIgnoreCase) < 0;
                    break;
                case SNMP_Operators.GreaterThan:
                    ret = string.Compare(data, value, StringComparison.InvariantCultureIgnoreCase) > 0;
                    break;
                case SNMP_Operators.GreaterOrEqualTo:
                    // Equality or a positive comparison, so "b" against "A" passes.
                    ret = 0 == string.Compare(data, value, StringComparison.InvariantCultureIgnoreCase);
                    ret = ret || string.Compare(data, value, StringComparison.InvariantCultureIgnoreCase) > 0;
                    break;
                default:
                    throw new Exception(Ex.Translate("Invalid operator"));
            }
            return ret;
        }
    }
}
