using System;
using System.Collections.Generic;

namespace selmcrmi.SQLServerAudit
{
    /// <summary>
    /// The database servers whose audit is collected, in groups: settings object
    /// "ESM Settings.SQL Server Audit", one child per group keyed by its id (value Name), each with
    /// one child per server keyed by its id (value Name).
    /// </summary>
    public static class SQLServerAuditSettingsMgr
    {
        public static SQLServerAuditSettings LoadSettings()
        {
            SQLServerAuditSettings settings = new SQLServerAuditSettings();
            foreach (KeyValuePair<string, DObj> group in ConfigMgr.GetObject("ESM Settings.SQL Server Audit").Objs)
            {
                SQLGroupInfo groupInfo = new SQLGroupInfo { Id = new Guid(group.Key), Name = group.Value.Get("Name", "") };
                foreach (KeyValuePair<string, DObj> server in group.Value.Objs)
                    groupInfo.Servers.Add(new SQLServerInfo { Id = new Guid(server.Key), Name = server.Value.Get("Name", "") });
                settings.Groups.Add(groupInfo);
            }
            return settings;
        }
    }

    public class SQLServerAuditSettings
    {
        public SQLServerAuditSettings()
        {
            Groups = new List<SQLGroupInfo>();
        }

        public List<SQLGroupInfo> Groups { get; private set; }
    }

    public class SQLGroupInfo
    {
        public SQLGroupInfo()
        {
            Servers = new List<SQLServerInfo>();
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public List<SQLServerInfo> Servers { get; private set; }
    }

    public class SQLServerInfo
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
