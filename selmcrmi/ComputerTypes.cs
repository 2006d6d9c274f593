using System;
using System.Collections.Generic;
using selmcrmi.ComputersSettings;
using selmcrmi.SQLServerAudit;

namespace selmcrmi
{
    /// <summary>
    /// How many machines the configuration licenses as servers and as workstations. A computer is a
    /// server when a scan found a server system on it (MachineFunctionalType), else as its own or,
    /// when it inherits, its group's IsServer says. The host of each audited SQL Server or Oracle
    /// server ("HOST\INSTANCE" is on HOST) takes a server licence too, once, and the same one when
    /// it is also a monitored computer.
    /// </summary>
    public static class ComputerTypes
    {
        /// <summary>The low 16 bits of MachineFunctionalType for a server system.</summary>
        public const int IsServer = 1;

        public static int ServersCount
        {
            get { int servers, workstations; Count(out servers, out workstations); return servers; }
        }

        public static int WorkstationsCount
        {
            get { int servers, workstations; Count(out servers, out workstations); return workstations; }
        }

        public static int ComputersCount
        {
            get { int servers, workstations; Count(out servers, out workstations); return servers + workstations; }
        }

        private static void Count(out int servers, out int workstations)
        {
            HashSet<string> serverNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (SQLGroupInfo group in SQLServerAuditSettingsMgr.LoadSettings().Groups)
                foreach (SQLServerInfo server in group.Servers)
                    serverNames.Add(server.Name.Split('\\')[0]);

            ComputersManager manager = new ComputersManager();
            Dictionary<Guid, bool> groupIsServer = new Dictionary<Guid, bool>();
            foreach (ComputerGroupInfo group in ComputersManager.GetGroups())
                groupIsServer[group.Id] = group.IsServer;

            workstations = 0;
            foreach (ComputerInfo computer in manager.GetAllComputers())
            {
                bool inheritedServer;
                groupIsServer.TryGetValue(computer.GroupId, out inheritedServer);
                if (computer.MachineFunctionalType % 0x10000 == IsServer
                    || (computer.InheritIsServer ? inheritedServer : computer.IsServer)
                    || serverNames.Contains(computer.Name))
                    serverNames.Add(computer.Name);
                else
                    workstations++;
            }
            servers = serverNames.Count;
        }
    }

    /// <summary>
    /// Values of SQLGroupInfo.SqlServerType.
    /// </summary>
    public static class SQLType
    {
        public const int SqlServer = 0;
        public const int Oracle = 1;
    }
}
