using System;
using System.Collections.Generic;

namespace selmcrmi.ComputersSettings
{
    /// <summary>
    /// What a computer and a computer group both hold: the credentials used to reach the machines,
    /// the licence type and the settings of each kind of event source (Windows event logs, text
    /// logs (W3C), syslog, SNMP traps, the audit checks). A computer takes the group's settings of
    /// a kind while its Inherit... flag for that kind is set.
    /// </summary>
    public abstract class EventSourceSettings
    {
        protected EventSourceSettings()
        {
            Name = "";
            Description = "";
            Enabled = true;
            UserName = "";
            Password = "";
            Profiles = new List<Guid>();
            WindowsEventsLogs = new List<Guid>();
            WindowsArchiveAllEvents = true;
            W3CFolders = new List<string>();
            W3cArchiveAll = true;
            SyslogArchiveAll = true;
            SyslogProcessEvents = true;
            SyslogCodePage = -1;
            SNMPTrapsArchiveAll = true;
            SNMPTrapsProcessEvents = true;
            SNMPTrapsDecodePassword = "";
            Checks = new List<string>();
            EnableMonitoring = true;
            SSHUser = "";
            SSHPrivateKey = "";
            SSHKeyPassphrase = "";
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; }

        /// <summary>An account with administrator rights on the machines; empty: none.</summary>
        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>Licensed as a server (true) or a workstation.</summary>
        public bool IsServer { get; set; }

        /// <summary>The rule folders (profiles) that process the events.</summary>
        public List<Guid> Profiles { get; set; }

        public List<Guid> WindowsEventsLogs { get; set; }
        public bool WindowsArchiveAllEvents { get; set; }
        public bool WindowsPurgeEvents { get; set; }
        public bool WindowsWriteExtTags { get; set; }
        public bool WindowsVistaSubscription { get; set; }

        public List<string> W3CFolders { get; set; }
        public bool W3cArchiveAll { get; set; }
        public bool W3cPurgeEvents { get; set; }
        public bool W3cProcessSubdirs { get; set; }
        /// <summary>Index into TextLogsConfig.TextLogSchemaManager.Schemas.</summary>
        public int TextLogParseSchema { get; set; }

        public bool SyslogProcessEvents { get; set; }
        public bool SyslogArchiveAll { get; set; }
        public bool SyslogDecodeMBCS { get; set; }
        /// <summary>Code page of multi-byte messages; -1 when not decoded.</summary>
        public int SyslogCodePage { get; set; }
        /// <summary>Index into SyslogConfig.SchemaCollection.</summary>
        public int SyslogParseSchema { get; set; }

        public bool SNMPTrapsProcessEvents { get; set; }
        public bool SNMPTrapsArchiveAll { get; set; }
        public bool SNMPTrapsDecodeMessages { get; set; }
        public string SNMPTrapsDecodePassword { get; set; }

        /// <summary>The audit checks (ChecksMgr) run on the machines.</summary>
        public bool ChecksEnabled { get; set; }
        public List<string> Checks { get; set; }
        public bool AuditThresholdEnabled { get; set; }
        /// <summary>Seconds.</summary>
        public int AuditThresholdInterval { get; set; }

        // Active monitoring (034): whether the checks run on the machines, and the SSH login of
        // Linux machines (user, private key file, its passphrase; without a key, UserName/Password).
        public bool EnableMonitoring { get; set; }
        public string SSHUser { get; set; }
        public string SSHPrivateKey { get; set; }
        public string SSHKeyPassphrase { get; set; }
    }

    public class ComputerInfo : EventSourceSettings
    {
        public ComputerInfo()
        {
            InheritCredentials = true;
            InheritIsServer = true;
            WindowsEventsInheritSettings = true;
            W3CInheritSettings = true;
            SyslogInheritSettings = true;
            SNMPTrapsInheritSettings = true;
            InheritChecks = true;
            InheritMonitoring = true;
        }

        public Guid GroupId { get; set; }

        public bool InheritCredentials { get; set; }
        public bool InheritIsServer { get; set; }
        public bool WindowsEventsInheritSettings { get; set; }
        public bool W3CInheritSettings { get; set; }
        public bool SyslogInheritSettings { get; set; }
        public bool SNMPTrapsInheritSettings { get; set; }
        public bool InheritChecks { get; set; }
        public bool InheritMonitoring { get; set; }

        /// <summary>
        /// What a scan found the machine to be; the low 16 bits equal ComputerTypes.IsServer for a
        /// machine that runs a server system, which then always takes a server licence.
        /// </summary>
        public int MachineFunctionalType { get; set; }
    }

    public class ComputerGroupInfo : EventSourceSettings
    {
        public ComputerGroupInfo()
        {
            DomainName = "";
            NormalOperationTime = "";
            ScanInterval = 60;
        }

        /// <summary>The domain whose machines the synchronization adds to the group.</summary>
        public string DomainName { get; set; }

        /// <summary>Which machines of the domain are added (DomainSyncFlags bits); 0: none.</summary>
        public int DomainSyncFlags { get; set; }

        /// <summary>An EventSourcesSyncType.</summary>
        public int SyncType { get; set; }

        /// <summary>The work hours of the group's computers (NormalOpTimeEncoder).</summary>
        public string NormalOperationTime { get; set; }

        /// <summary>Minutes between two scans of the group's computers by the service; 0: only on request.</summary>
        public int ScanInterval { get; set; }

        /// <summary>
        /// Where the domain synchronization writes the machines it found for the group, one
        /// "name;isServer" line each (Data\Operational\sync_&lt;group id&gt;.dat).
        /// </summary>
        public string SyncFileName
        {
            get { return System.IO.Path.Combine(Config.DataFolder_Operational, "sync_" + Id + ".dat"); }
        }
    }

    public enum EventSourcesSyncType
    {
        None = 0,
        Domain = 1
    }

    /// <summary>
    /// The bits of ComputerGroupInfo.DomainSyncFlags.
    /// </summary>
    [Flags]
    public enum DomainSyncFlags
    {
        None = 0,
        Workstations = 1,
        Servers = 2,
        DomainControllers = 4
    }
}
