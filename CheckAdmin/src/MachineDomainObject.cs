using System;
using System.Runtime.InteropServices;

namespace CheckAdmin
{
    /// <summary>
    /// The domain of a machine, or the primary domain controller of a domain, as the Windows
    /// network management API (netapi32.dll) tells them; null where it cannot (the machine or the
    /// domain is not reachable).
    /// </summary>
    public class MachineDomainObject
    {
        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetGetDCName(string serverName, string domainName, out IntPtr buffer);

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetWkstaGetInfo(string serverName, int level, out IntPtr buffer);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buffer);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WKSTA_INFO_100
        {
            public int platformId;
            public string computerName;
            public string langroup;
            public int verMajor;
            public int verMinor;
        }

        /// <summary>
        /// name is a domain, or a machine when isMachine; the credentials are those the machines
        /// are reached with (the session's own where empty).
        /// </summary>
        public MachineDomainObject(string name, bool isMachine, string user, string password)
        {
            IntPtr buffer;
            if (isMachine)
            {
                Machine = name;
                int rc = NetWkstaGetInfo(name, 100, out buffer);
                if (rc == 0)
                {
                    Domain = ((WKSTA_INFO_100)Marshal.PtrToStructure(buffer, typeof(WKSTA_INFO_100))).langroup.ToUpperInvariant();
                    NetApiBufferFree(buffer);
                }
                else
                    LANDETROLog.LogWarning("Cannot get the domain of machine {0}, error {1}", name, rc);
            }
            else
                Domain = name;

            if (string.IsNullOrEmpty(Domain))
                return;
            int result = NetGetDCName(null, Domain, out buffer);
            if (result == 0)
            {
                PDC = Marshal.PtrToStringUni(buffer).TrimStart('\\').ToUpperInvariant();
                NetApiBufferFree(buffer);
            }
            else
                LANDETROLog.LogWarning("Cannot get the PDC of domain {0}, error {1}", Domain, result);
        }

        public string Machine { get; private set; }

        public string Domain { get; private set; }

        public string PDC { get; private set; }

        /// <summary>
        /// Whether the machine is the domain's primary controller.
        /// </summary>
        public bool IsPDC
        {
            get { return PDC != null && Machine != null && string.Compare(PDC, Machine, true) == 0; }
        }
    }
}
