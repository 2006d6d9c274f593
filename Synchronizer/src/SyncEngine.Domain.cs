using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using CommonUtils.Computers;
using Microsoft.Win32;
using selmcrmi.ComputersSettings;

namespace Synchronizer
{
    /// <summary>
    /// What the synchronization learned about one machine of a domain. type holds the bits that
    /// are matched against a group's DomainSyncFlags: 1 workstation, 2 server, 4 mail server,
    /// 8 ISA server.
    /// </summary>
    public class ComputerSyncInfo
    {
        public string machineName;
        public bool isServer;
        public int type;
    }

    /// <summary>
    /// A machine whose information a worker thread is to get; the worker adds it to infoList,
    /// which all the machines of one domain share.
    /// </summary>
    public class ComputerInformationOrder
    {
        public string computerForWhichToGetInfo;
        public string computerGroup;
        public bool isServer;
        public List<ComputerSyncInfo> infoList;
    }

    public partial class SyncEngine
    {
        /// <summary>
        /// Lists the machines of a domain ("domain;group": the group whose credentials reach them)
        /// through the network's browser, hands each to the worker threads and, once they have all
        /// been examined, keeps them in domainInformation, which PerformSynchronization waits for.
        /// A machine already configured as a server is one even when it cannot be reached; the
        /// excluded computers of the synchronization settings are left out.
        /// </summary>
        protected void SyncDomainThreadFunc(object _domainAndGroup)
        {
            string[] param = ((string)_domainAndGroup).Split(';');
            string domain = param[0];
            List<ComputerSyncInfo> infoList = new List<ComputerSyncInfo>();
            try
            {
                List<Computer> computers = new Domains().BrowseDomain(domain);
                List<string> excluded = ComputersManager.ExcludedComputers.ConvertAll(name => name.ToUpperInvariant());
                ComputersManager computersManager = new ComputersManager();
                int queued = 0;
                foreach (Computer computer in computers)
                {
                    if (excluded.Contains(computer.Name.ToUpperInvariant()))
                        continue;
                    ComputerInfo known = computersManager.GetComputerByName(computer.Name);
                    ComputerInformationOrder order = new ComputerInformationOrder();
                    order.computerForWhichToGetInfo = computer.Name;
                    order.computerGroup = param[1];
                    order.isServer = known != null && known.IsServer;
                    order.infoList = infoList;
                    machineInfoQueue.Enqueue(order);
                    queued++;
                }

                while (!stopSynchronization)
                {
                    lock (machineInfoQueue)
                    {
                        if (infoList.Count >= queued)
                            break;
                    }
                    Thread.Sleep(500);
                }
                LANDETROLog.LogInfo("Found {0} computers in domain {1}", infoList.Count, domain);
            }
            catch (Exception e)
            {
                LANDETROLog.LogError("ERROR: cannot list the computers of domain {0}: {1}", domain, e.Message);
            }

            lock (domainInformation)
            {
                domainInformation[domain] = infoList;
            }
        }

        /// <summary>
        /// Reads from the machine's registry whether it runs a workstation or a server system
        /// (ProductType WinNT, or ServerNT / LanmanNT for a domain controller).
        /// </summary>
        public static void GetFunctionalTypeOfMachine(ComputerSyncInfo _info)
        {
            using (RegistryKey baseKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, _info.machineName))
            using (RegistryKey options = baseKey.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\ProductOptions"))
            {
                string productType = options == null ? null : options.GetValue("ProductType") as string;
                if (string.Compare(productType, "WinNT", true) == 0)
                {
                    _info.type |= 1;
                }
                else if (productType != null)
                {
                    _info.isServer = true;
                    _info.type |= 2;
                }
            }
        }
    }
}
