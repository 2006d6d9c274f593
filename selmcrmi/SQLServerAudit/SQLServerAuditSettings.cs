using System;
using System.Collections.Generic;
using System.IO;

namespace selmcrmi.SQLServerAudit
{
    /// <summary>
    /// The database servers whose audit is collected, in groups: settings object
    /// "ESM Settings.SQL Server Audit", one child per group keyed by its id, each with one child
    /// per server keyed by its id; the values are the properties of SQLGroupInfo and SQLServerInfo.
    /// </summary>
    public class SQLServerAuditSettingsMgr
    {
        private const string SettingsPath = "ESM Settings.SQL Server Audit";

        public static SQLServerAuditSettings LoadSettings()
        {
            SQLServerAuditSettings settings = new SQLServerAuditSettings();
            foreach (KeyValuePair<string, DObj> group in ConfigMgr.GetObject(SettingsPath).Objs)
            {
                SQLGroupInfo groupInfo = new SQLGroupInfo { Id = new Guid(group.Key) };
                DObjMapper.Read(group.Value, groupInfo);
                foreach (KeyValuePair<string, DObj> server in group.Value.Objs)
                {
                    SQLServerInfo serverInfo = new SQLServerInfo { Id = new Guid(server.Key) };
                    DObjMapper.Read(server.Value, serverInfo);
                    groupInfo.Servers.Add(serverInfo);
                }
                settings.Groups.Add(groupInfo);
            }
            return settings;
        }

        /// <summary>
        /// Stores the groups and servers as they are in settings (what is no longer in it is
        /// removed) and writes them at once.
        /// </summary>
        public static void SaveSettings(SQLServerAuditSettings settings)
        {
            DObj stored = ConfigMgr.GetObject(SettingsPath);
            stored.Objs.Clear();
            foreach (SQLGroupInfo group in settings.Groups)
            {
                if (group.Id == Guid.Empty)
                    group.Id = Guid.NewGuid();
                DObj groupObj = stored.GetObj(group.Id.ToString());
                DObjMapper.Write(group, groupObj);
                foreach (SQLServerInfo server in group.Servers)
                {
                    if (server.Id == Guid.Empty)
                        server.Id = Guid.NewGuid();
                    DObjMapper.Write(server, groupObj.GetObj(server.Id.ToString()));
                }
            }
            stored.MarkModified();
            ConfigMgr.FlushSettings();
        }

        /// <summary>
        /// When the settings were last written; DateTime.MinValue before the first time.
        /// </summary>
        public static DateTime GetLastModTime()
        {
            string file = Path.Combine(ConfigMgr.SettingsFolder, SettingsPath + ".xml");
            return File.Exists(file) ? File.GetLastWriteTime(file) : DateTime.MinValue;
        }
    }

    public enum SqlServerType
    {
        SqlServer = SQLType.SqlServer,
        Oracle = SQLType.Oracle
    }

    public class SQLServerAuditSettings
    {
        public SQLServerAuditSettings()
        {
            Groups = new List<SQLGroupInfo>();
        }

        public List<SQLGroupInfo> Groups { get; private set; }

        public SQLGroupInfo LookupGroupByName(string name)
        {
            return Groups.Find(g => string.Compare(g.Name, name, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// The group that holds the server of that name.
        /// </summary>
        public SQLGroupInfo LookupGroupByServerName(string name)
        {
            return Groups.Find(g => g.Servers.Exists(s => string.Compare(s.Name, name, StringComparison.OrdinalIgnoreCase) == 0));
        }

        public SQLServerInfo LookupServerByName(string name)
        {
            return LookupServer(s => string.Compare(s.Name, name, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// The first server whose name starts with the text ("HOST\" finds the named instances of
        /// HOST).
        /// </summary>
        public SQLServerInfo LookupServerStartingWith(string start)
        {
            return LookupServer(s => s.Name.StartsWith(start, StringComparison.OrdinalIgnoreCase));
        }

        private SQLServerInfo LookupServer(Predicate<SQLServerInfo> match)
        {
            foreach (SQLGroupInfo group in Groups)
            {
                SQLServerInfo server = group.Servers.Find(match);
                if (server != null)
                    return server;
            }
            return null;
        }
    }

    /// <summary>
    /// A group of SQL Server (SqlServerType 0) or Oracle (1) servers, with the credentials and
    /// the audit settings its servers inherit.
    /// </summary>
    public class SQLGroupInfo
    {
        public SQLGroupInfo()
        {
            Name = "";
            Description = "";
            Enabled = true;
            UserName = "";
            Password = "";
            Databases = new List<string>();
            Servers = new List<SQLServerInfo>();
            ProfilesList = new List<Guid>();
            NormalOperationTime = "";
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; }
        public int SqlServerType { get; set; }

        /// <summary>Minutes between two reads of an Oracle server's audit trail.</summary>
        public int ScanIntervalInMinutes { get; set; } = 60;
        /// <summary>Audit records older than this many days are deleted on an Oracle server; 0: never.</summary>
        public int DeleteEventsOlderThanDays { get; set; }

        /// <summary>Log in with a database account (UserName, Password) instead of Windows.</summary>
        public bool SQLServerAuth { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>The audited databases; empty: all.</summary>
        public List<string> Databases { get; set; }

        /// <summary>Only archive the audit records, do not process them with rules.</summary>
        public bool ArchiveAll { get; set; }

        /// <summary>The rule folders (profiles) that process the audit records.</summary>
        public List<Guid> ProfilesList { get; set; }

        /// <summary>The work hours of the group's servers (NormalOpTimeEncoder).</summary>
        public string NormalOperationTime { get; set; }

        public List<SQLServerInfo> Servers { get; private set; }
    }

    public class SQLServerInfo
    {
        public SQLServerInfo()
        {
            Name = "";
            Enabled = true;
            InheritCredentials = true;
            InheritSettings = true;
            UserName = "";
            Password = "";
            Databases = new List<string>();
            InheritProcessing = true;
            ProfilesList = new List<Guid>();
        }

        public Guid Id { get; set; }

        /// <summary>HOST or HOST\INSTANCE.</summary>
        public string Name { get; set; }

        /// <summary>Oracle: the listener's port, and the SID (IsSID) or service name of the database.</summary>
        public int Port { get; set; } = 1521;
        public bool IsSID { get; set; }
        public string OracleSIDorServiceName { get; set; } = "";
        public bool Enabled { get; set; }

        public bool InheritCredentials { get; set; }
        public bool SQLServerAuth { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>Audit settings (Databases, ArchiveAll) from the group.</summary>
        public bool InheritSettings { get; set; }
        public List<string> Databases { get; set; }
        public bool ArchiveAll { get; set; }

        /// <summary>Rule folders (ProfilesList) from the group.</summary>
        public bool InheritProcessing { get; set; }
        public List<Guid> ProfilesList { get; set; }
    }
}
