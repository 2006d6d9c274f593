/*
 * Works out, for each configured computer group that is bound to a domain, which machines of that
 * domain belong to it, and writes one 'name;isServer' line per machine into that group's sync
 * file. A background loop in SyncThreadFunc starts a run when a trigger file appears or the
 * configured interval has passed. PerformSynchronization then reloads group settings if the UI
 * activity time has changed, starts one SyncDomainThreadFunc thread per domain, and waits until
 * domainInformation holds as many entries as threads were started. Twenty worker threads created
 * by the constructor take ComputerInformationOrder items from machineInfoQueue, probe each
 * machine, and add a ComputerSyncInfo to the order's infoList. The same loop watches a results log
 * file and, after a settling delay, mails its lines to the administrator user through the plugin
 * interface. Setting the shared stopSynchronization flag ends the sync loop, the worker loops and
 * the wait for domain results.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using selmcrmi;
using selmcrmi.ComputersSettings;
using Microsoft.Win32;
using GarreNo;


namespace Synchronizer
{
    public partial class SyncEngine
    {
        /// <summary>
        /// Plugin host used only by AlertOnSyncResults to pass on the email alert XML; when it is
        /// null, alerts are skipped with a warning.
        /// </summary>
        protected IPluginInterface spReference;
        // stopped by another application
        protected bool stopSynchronization;
        // ThreadFunc for performing Synchronization
        protected Thread syncThread;
        // Dictionary containing the status knowledge for the groups computer types for domains.
        protected Hashtable groupsFlagsToBeSynced;
        // Dictionary containing the status knowledge for the groups to be synced with domains.
        protected Hashtable groupsDomainsToBeSynced;
        // Dictionary with list of all machines per domain, regardless of what group is interested about the sync result
        // domain name + List of ComputerSyncInfo
        protected Hashtable domainInformation;
        // queue containing the machines still to be interrogated for type info
        protected Queue machineInfoQueue;

        /// <summary>
        /// Last ConfigMgr.LastUIActivity value seen by PerformSynchronization; group settings are
        /// reloaded only when the current value differs. The 1980 start value makes the first run
        /// reload unless the activity time happens to equal it.
        /// </summary>
        protected DateTime lastCRMIChangeDate;

        /// <summary>
        /// Each shared collection is wrapped with Synchronized so that single calls made from
        /// different threads are serialized. The sync thread is only created here and is started
        /// later by StartSyncEngine.
        /// </summary>
        public SyncEngine(IPluginInterface _spReference)
        {
            spReference = _spReference;
            stopSynchronization = false;
            groupsFlagsToBeSynced = Hashtable.Synchronized(new Hashtable());
            groupsDomainsToBeSynced = Hashtable.Synchronized(new Hashtable());
            domainInformation = Hashtable.Synchronized(new Hashtable());
            machineInfoQueue = Queue.Synchronized(new Queue());
            syncThread = new Thread(SyncThreadFunc);
            lastCRMIChangeDate = new DateTime( 1980, 1, 1 );

            // Starts the consumers of machineInfoQueue right away, before StartSyncEngine is
            // called; they run GetMachineInfoThreadFunc until stopSynchronization is set. No other
            // code here creates them, so once a stop ends them this instance has no queue
            // consumers left.
            ThreadStart ts = new ThreadStart(GetMachineInfoThreadFunc);

            // The do-while counts i down from 20 to 1, so exactly twenty worker threads are
            // started.
            uint i = 20;
            do
            {
                new Thread(ts).Start();
                --i;
            } while (i > 0);
            LANDETROLog.LogInfo("Created machine info threads. Sync engine initialized");
        }

        public void StartSyncEngine()
        {
            try
            {
                // A Thread object can be started only once. On the first call its state is
                // Unstarted and Start succeeds; a Start after the thread has ended raises
                // ThreadStateException, which the catch below logs.
                if (syncThread.ThreadState != ThreadState.Running)
                {
                    // Cleared before Start so that the new loop does not exit on its first check.
                    stopSynchronization = false;
                    syncThread.Start();
                }
            }
            catch (Exception e)
            {
                // Logs the exception message and, when present, the inner exception's message; an
                // empty string fills the second slot otherwise.
                object[] p = { e.Message, (e.InnerException != null) ? e.InnerException.Message : "" };
                LANDETROLog.LogError("ERROR: unexpected error starting sync: {0}, {1}", p);
            }
        }

        public void StopSyncEngine()
        {
            try
            {
                if (syncThread.IsAlive)
                {
                    // Sets the flag and then waits 2 seconds, the same as the sleep at the end of
                    // each SyncThreadFunc pass, so the loop can notice the flag and exit on its
                    // own. Abort then forces the thread down if it is still busy, for example
                    // inside PerformSynchronization.
                    stopSynchronization = true;
                    Thread.Sleep(2000);
                    syncThread.Abort();
                }
                else
                {
                    // Reached when the thread was never started or has already ended; the current
                    // state is only logged.
                    object[] p = { syncThread.ThreadState };
                    LANDETROLog.LogWarning("Sync thread is already in state {0}", p);
                }
            }
            catch (Exception e)
            {
                object[] p = { e.Message, (e.InnerException != null) ? e.InnerException.Message : "" };
                LANDETROLog.LogError("ERROR: unexpected error stopping sync: {0}, {1}", p);
            }
        }

        /// <summary>
        /// Performs the actions needed in order to get information about a machine.
        /// - domain retrieval
        /// - get flags about applications running on the machine
        /// </summary>
        public ComputerSyncInfo GetMachineInfo(string _machineName, string _computerGroup)
        {
            int retVal;
            ComputerSyncInfo info = null;
            bool connectionOpened = false;

            EvtMgrs.ConnectionsMgr oConnectionsMgr;
            // Connection manager obtained from EvtManagers; the connection opened below is
            // released at the end of this method only if the open succeeded.
            oConnectionsMgr = EvtMgrs.EvtManagers.GetConnectionsMgr();

            try
            {
                retVal = 0;
                // A non-zero return is an error code and is logged in hexadecimal, so 5 appears as
                // 0x5. The method then returns null with nothing to release.
                retVal = oConnectionsMgr.OpenConnection(_machineName, "", _computerGroup);
                if (retVal != 0)
                {
                    object[] par = { _machineName, retVal };
                    LANDETROLog.LogError("Could not open connection to machine {0}\\IPC$, error 0x{1:X}", par);
                    return null;
                }
                // Set before any probing so that the release below still runs when probing throws.
                connectionOpened = true;

                info = new ComputerSyncInfo();
                info.machineName = _machineName;

                GetFunctionalTypeOfMachine(info);

                // Only machines whose isServer is set at this point get the installed-application
                // check.
                if (info.isServer)
                {
                    CheckServerApplications(info);
                }
            }
            catch (Exception e)
            {
                object[] p = { e.Message, (e.InnerException != null) ? e.InnerException.Message : "", _machineName };
                LANDETROLog.LogError("ERROR: unexpected error in getting info for machine: {2}; error: {0}, {1}", p);
            }

            // An exception after info was created still returns the partly filled info. Null is
            // returned only when the connection could not be opened, or when OpenConnection itself
            // threw.
            if (connectionOpened)
            {
                oConnectionsMgr.ReleaseConnection(_machineName, "", false, false);
            }
            return info;
        }

        /// <summary>
        /// The bool return is marshalled as a single byte for native callers. The findings go into
        /// _info.type as bits, and GetMachineInfo ignores the returned value.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool CheckServerApplications(ComputerSyncInfo _info)
        {
            bool retVal = false;
            string appDisplayName;
            int i, j;
            List<string> mainAppsNameKeywords; // one element is enough in order to confirm a certain functionality for machine
            List<string> secondaryAppsNameKeywords; // an additional application has to be present on the machine along with the main one
            // in order to confirm a certain functionality for machine
            RegistryKey appKeysRK = null;
            RegistryKey oneAppRK = null;

            // A null info gives false and no registry access is made.
            if (_info == null)
            {
                return false;
            }
            RegistryKey installationKey;

            try
            {
                // Reads the target machine's HKEY_LOCAL_MACHINE remotely. Failures here, such as
                // an unreachable machine, go to the catch below and leave _info.type unchanged.
                RegistryKey baseKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, _info.machineName);

                // Each subkey of the Uninstall key describes one installed program; if the key is
                // missing, the check ends and returns false.
                installationKey = baseKey.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
                if (installationKey == null)
                {
                    object[] par = { };
                    LANDETROLog.LogError("ERROR: error getting the sub application keys", par);
                    return false;
                }

                mainAppsNameKeywords = new List<string>();
                secondaryAppsNameKeywords = new List<string>();

                // Keywords are upper case because each display name is upper-cased with the
                // invariant culture before the Contains test, which makes matching
                // case-insensitive. A name containing EXCHANGE sets bit 4. A name containing
                // either secondary keyword sets bit 8, whether or not bit 4 is set.
                mainAppsNameKeywords.Add("EXCHANGE");


                secondaryAppsNameKeywords.Add("ISA SERVER");
                secondaryAppsNameKeywords.Add("THREAT MANAGEMENT GATEWAY");


                string[] subKeyNames = installationKey.GetSubKeyNames();
                for (i = 0; i < subKeyNames.Length; ++i)
                {
                    oneAppRK = installationKey.OpenSubKey(subKeyNames[i]);
                    if (oneAppRK != null)
                    {
                        // get display name for this app
                        appDisplayName = null;
                        try
                        {
                            // GetValue returns object, so a DisplayName stored as a non-string
                            // type makes the cast throw. That exception is swallowed, and the
                            // subkey name is used instead.
                            if (oneAppRK.GetValue("DisplayName") != null)
                            {
                                appDisplayName = (string)oneAppRK.GetValue("DisplayName");
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // Programs without a readable DisplayName are matched by their subkey
                        // name.
                        if (appDisplayName == null)
                        {
                            appDisplayName = subKeyNames[i];
                        }


                        for (j = 0; j < mainAppsNameKeywords.Count; ++j)
                        {
                            // For example, 'Foo Exchange Tool' upper-cases to 'FOO EXCHANGE TOOL',
                            // which contains EXCHANGE, so bit 4 is ORed into type. Because the
                            // bits are ORed, further matches from other programs change nothing,
                            // and the break only skips the remaining keywords for this program.
                            if (appDisplayName.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Contains(mainAppsNameKeywords[j]))
                            {
                                object[] par = { appDisplayName };
                                LANDETROLog.LogInfo("Found mail application {0}", par);
                                _info.type |= 4;
                                break;
                            }
                        }

                        for (j = 0; j < secondaryAppsNameKeywords.Count; ++j)
                        {
                            if (appDisplayName.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Contains(secondaryAppsNameKeywords[j]))
                            {
                                object[] par = { appDisplayName };
                                LANDETROLog.LogInfo("Found isa server application {0}", par);
                                _info.type |= 8;
                                break;
                            }
                        }

                        // Each program key is closed inside the loop, so one remote key handle is
                        // open at a time while the subkeys are walked.
                        oneAppRK.Close();
                    }
                }
            }
            catch (Exception e)
            {
                object[] p = { e.Message, (e.InnerException != null) ? e.InnerException.Message : "", _info.machineName };
                LANDETROLog.LogError("ERROR: unexpected error in getting functional info for machine: {2}; error: {0}, {1}", p);
            }
            // This cleanup sits after the catch, so it runs on both the normal path and the
            // failing path.
            if (appKeysRK != null)
            {
                appKeysRK.Close();
            }
            if (oneAppRK != null)
            {
                oneAppRK.Close();
            }
            return retVal;
        }

        /// <summary>
        /// Asks AD for the results of the sync requested about machines
        /// Processes the data, decides which machine should be put in which groups and saves the results they in the corresponding groups files
        /// </summary>
        protected void PerformSynchronization()
        {
            string machineDomain;
            int syncType, targetGroupFlags;
            string currentGroup;
            string targetGroup;

            List<string> groupsNames;
            Hashtable domainsToGroups;
            selmcrmi.ComputersSettings.ComputerGroupInfo gInfo;
            ComputerSyncInfo info;
            List<ComputerSyncInfo> machinesInDomain;
            Hashtable domainThreads;
            StringBuilder groupBuilder;
            object[] par;
            selmcrmi.UsersSettings.UsersManager userMgr;
            bool found;
            object[] pr;

            GarreNo.LANDETROLog.LogInfo("Start performing synchronization..");

            try
            {
                // Group settings are rebuilt only when the UI activity time differs from the last
                // value seen; otherwise the maps from the previous run are reused as they are.
                if (ConfigMgr.LastUIActivity != lastCRMIChangeDate)
                {
                    lastCRMIChangeDate = ConfigMgr.LastUIActivity;

                    List<selmcrmi.ComputersSettings.ComputerGroupInfo> groups = ComputersManager.GetGroups();
                    gInfo = null;
                    pr = new object[] { };
                    GarreNo.LANDETROLog.LogInfo("Start performing synchronization 1..", pr);
                    // Both maps are cleared and refilled while holding both locks, taken in this
                    // order, so code that takes the same locks sees them change as one step.
                    lock (groupsDomainsToBeSynced)
                    {
                        lock (groupsFlagsToBeSynced)
                        {
                            groupsFlagsToBeSynced.Clear();
                            groupsDomainsToBeSynced.Clear();
                            par = new object[] { };
                            GarreNo.LANDETROLog.LogInfo("Start performing synchronization 2..", par);
                            for (int g = 0; g < groups.Count; ++g)
                            {
                                gInfo = groups[g];
                                // Only a non-null empty DomainName is skipped here. A group with a
                                // null DomainName is still stored and is filtered out later, when
                                // domains are collected. The stored DomainSyncFlags are later
                                // tested against the machine type bits.
                                if ( ( gInfo.DomainName != null ) && ( gInfo.DomainName.Length == 0 ) )
                                {
                                    continue;
                                }
                                groupsFlagsToBeSynced[gInfo.Name] = gInfo.DomainSyncFlags;
                                groupsDomainsToBeSynced[gInfo.Name] = gInfo.DomainName;
                            }
                         }
                    }
                }
                object[] p = { };
                LANDETROLog.LogInfo("Domains retrieved. Starting synchronization..", p);

                // Entries from the previous run are dropped before the new domain threads start,
                // so the count test below counts only this run's entries.
                lock (domainInformation)
                {
                    domainInformation.Clear();
                }

                // domainThreads maps each domain to the single thread started for it;
                // domainsToGroups maps each domain to every group bound to it.
                domainThreads = Hashtable.Synchronized(new Hashtable());

                // for the moment sync only with the domains where we have groups interested in
                domainsToGroups = Hashtable.Synchronized(new Hashtable());

                // Hashtable key order is not defined. The order of groups in each domain list,
                // which decides between matching groups below, therefore need not follow the
                // configuration order.
                IEnumerator groupNames = groupsDomainsToBeSynced.Keys.GetEnumerator();

                machineDomain = null;
                List<string> groupsForDomain = null;
                while (groupNames.MoveNext())
                {
                    machineDomain = (string)groupsDomainsToBeSynced[(string)groupNames.Current];
                    if (machineDomain == null)
                    {
                        continue;
                    }

                    if (!domainsToGroups.ContainsKey(machineDomain))
                    {
                        groupsForDomain = new List<string>();
                        domainsToGroups[machineDomain] = groupsForDomain;
                    }
                    else
                    {
                        groupsForDomain = (List<string>)domainsToGroups[machineDomain];
                    }
                    groupsForDomain.Add(((string)groupNames.Current));

                    // Only the first group seen for a domain starts a thread, and only that
                    // group's name goes into the 'domain;group' argument. For groups A and B on
                    // domain X, one thread gets 'X;A' or 'X;B', depending on key order, while
                    // domainsToGroups[X] holds both groups.
                    if (!domainThreads.ContainsKey(machineDomain))
                    {
                        Thread thrForDomChange = new Thread(new ParameterizedThreadStart(SyncDomainThreadFunc));
                        lock (domainThreads)
                        {
                            domainThreads[machineDomain] = thrForDomChange;
                        }
                        string funcParamForDomChange = String.Format("{0};{1}", machineDomain, (string)groupNames.Current);
                        thrForDomChange.Start(funcParamForDomChange);
                    }
                }

                par = new object[] { };
                LANDETROLog.LogInfo("Waiting for sync results..", par);

                // Polls every 100 ms with no time limit until domainInformation holds at least as
                // many entries as threads were started; only stopSynchronization ends the wait
                // early.
                while (domainInformation.Count < domainThreads.Count)
                {
                    // On a stop, every domain thread is aborted and the method returns before any
                    // group file is written, so the files from the previous run stay in place.
                    if (stopSynchronization)
                    {
                        pr = new object[] { };
                        LANDETROLog.LogWarning("Sychronization should stop; aborting sync threads..", pr);
                        IEnumerator enTh = domainThreads.Values.GetEnumerator();
                        while (enTh.MoveNext())
                        {
                            try
                            {
                                ((Thread)enTh.Current).Abort();
                            }
                            catch (Exception e)
                            {
                                object[] p1 = { e.Message, (e.InnerException != null) ? e.InnerException.Message : "" };
                                LANDETROLog.LogError("ERROR: error aborting sync thread {0}, {1}", p1);
                            }
                        }
                        object[] p2 = { };
                        LANDETROLog.LogWarning("All sychronization threads aborted", p2);
                        return;
                    }
                    Thread.Sleep(100);
                }

                pr = new object[] { };
                LANDETROLog.LogInfo("Sync complete, processing results..", pr);

                // Results are gathered per group in groupsResults, mapping group name to
                // StringBuilder, and are written together by SaveResultsToSyncFiles.
                IEnumerator domains = domainInformation.Keys.GetEnumerator();
                machinesInDomain = null;
                info = null;
                Hashtable groupsResults = Hashtable.Synchronized(new Hashtable());

                currentGroup = null;
                groupBuilder = null;
                found = false;
                targetGroup = null;
                targetGroupFlags = 0;
                while (domains.MoveNext())
                {
                    machineDomain = (string)domains.Current;
                    machinesInDomain = (List<ComputerSyncInfo>)domainInformation[machineDomain];
                    // A domain with no machines adds no builders, so the sync files of its groups
                    // are left untouched.
                    if ( ( machinesInDomain == null ) || ( machinesInDomain.Count == 0 ) )
                    {

                        pr = new object[] { machineDomain };
                        LANDETROLog.LogWarning("Could not find any computer for domain {0}", pr);
                        continue;
                    }

                    groupsForDomain = (List<string>)domainsToGroups[machineDomain];
                    if (groupsForDomain == null)
                    {
                        pr = new object[] { machineDomain };
                        LANDETROLog.LogWarning("Could not find any group to be synced with domain {0}", pr);
                        continue;
                    }


                    for (int m = 0; m < machinesInDomain.Count; ++m)
                    {
                        info = machinesInDomain[m];

                        // Null entries in a domain's machine list are skipped.
                        if ( info == null ) {
                            continue;
                        }
                        // The choice state is reset for each machine, so each machine is written
                        // to at most one group.
                        targetGroup = null;
                        targetGroupFlags = 0;

                        found = false;

                        for (int g = 0; g < groupsForDomain.Count; ++g)
                        {
                            currentGroup = groupsForDomain[g];

                            syncType = (int)groupsFlagsToBeSynced[currentGroup];
                            // A builder is created for every group examined, before the match
                            // test. As a result, a group whose domain has machines but none
                            // matching still gets its file rewritten as empty.
                            if (groupsResults.ContainsKey(currentGroup))
                            {
                                groupBuilder = (StringBuilder)groupsResults[currentGroup];
                            }
                            else
                            {
                                groupBuilder = new StringBuilder();
                                groupsResults[currentGroup] = groupBuilder;
                            }

                            // Group selection for one machine: a group with flag 16 or 1 takes the
                            // machine at once and stops the search. Otherwise a matching group is
                            // remembered and later matches may replace it, so the last matching
                            // group of the domain's list usually wins. For example, groups A
                            // (flags 4) then B (flags 8) and a machine of type 12: A is taken
                            // first while targetGroupFlags is 0, then B replaces it, and the machine
                            // is written to B only.
                            if ( ( info.type & syncType ) > 0 )
                            {
                                // A match means the machine type and the group flags share a bit.
                                // Type 6 with flags 4 gives 6 & 4 = 4, which is a match; type 2
                                // with flags 8 gives 0, which is not.
                                found = true;
                                // Each match clears the target name. If the group's flags hold
                                // none of the bits 1, 2, 4, 8 or 16 and the 65535 branch does not
                                // apply, the name stays empty. An empty name has no builder, so
                                // the machine is reported by the 'Cannot find machine group' log
                                // instead of being written.
                                targetGroup = "";

                                par = new object[] { info.machineName, info.isServer ? 1 : 0 , currentGroup, info.type };
                                LANDETROLog.LogInfo("Machine matched {0};{1} to group {2};machine flags {3}", par);

                                groupsResults[currentGroup] = groupBuilder;
                                if ((syncType & 16) != 0 || (syncType & 1) != 0)
                                {
                                    targetGroup = currentGroup;
                                    targetGroupFlags = syncType;
                                    break;
                                }

                                // 65535 covers all the single bits tested here, so the first match
                                // with targetGroupFlags still 0 is always taken by this branch.
                                if ((syncType & 65535) != 0 && targetGroupFlags == 0)
                                {
                                    targetGroup = currentGroup;
                                    targetGroupFlags = syncType;
                                    continue;
                                }

                                if ((syncType & 2) != 0)
                                {
                                    // After the branch above, targetGroupFlags always has low bits
                                    // set, so a later group with flag 2 replaces the earlier choice.
                                    if (targetGroupFlags == 0 ||  (
                                        (targetGroupFlags & 65535) != 0))
                                    {
                                        targetGroup = currentGroup;
                                        targetGroupFlags = syncType;
                                        continue;
                                    }
                                }

                                // Reached only after an earlier group has already set
                                // targetGroupFlags; a later group with flag 4 or 8 then replaces
                                // that earlier choice.
                                if ((syncType & 4) != 0)
                                {
                                    targetGroup = currentGroup;
                                    targetGroupFlags = syncType;
                                    continue;
                                }

                                if ((syncType & 8) != 0)
                                {
                                    targetGroup = currentGroup;
                                    targetGroupFlags = syncType;
                                    continue;
                                }

                                // A matching group whose flags fit none of the branches above is
                                // only logged, and targetGroup keeps the empty value set above.
                                object[] pr2 = { syncType, info.machineName };
                                LANDETROLog.LogError("Invalid flags {0} for checking machine {1}", pr2);
                                continue;
                            }

                            par = new object[] { info.machineName, currentGroup, info.type };
                            LANDETROLog.LogInfo("Machine {0}, flags {2} doesn't match sync types for group {1}", par);
                        }
                        // Machines that match no group of their domain are not written anywhere.
                        if (!found)
                        {
                            continue;
                        }

                        par = new object[] { info.machineName, ( info.isServer ? 1 : 0 ), targetGroup, info.type };
                        LANDETROLog.LogInfo("Adding {0};{1} to group {2};machine flags {3}", par);
                        // Each line is the machine name followed by 1 for a server or 0 otherwise,
                        // ending with a newline, for example 'PC7;0'.
                        if (groupsResults.ContainsKey(targetGroup))
                        {
                            groupBuilder = (StringBuilder)groupsResults[targetGroup];
                            groupBuilder.AppendFormat("{0};{1}\n", (object)info.machineName, ( info.isServer ? 1 : 0) );
                        }
                        else
                        {
                            pr = new object[] { targetGroup };
                            LANDETROLog.LogError("Cannot find machine group {0}", pr);
                        }
                    }
                }

                // Reached only when the wait above finished without a stop request; an exception
                // earlier in the method skips writing entirely.
                SaveResultsToSyncFiles(groupsResults);

            }
            catch (Exception e)
            {
                object[] p = { e.Message, (e.InnerException != null) ? e.InnerException.Message : "" };
                LANDETROLog.LogError("ERROR: unexpected error performing sync: {0}, {1}", p);
            }

            par = new object[] { };
            GarreNo.LANDETROLog.LogInfo("Ended synchronization", par);
        }
        /// <summary>
        /// Thread which periodically calls for sync engine functions
        /// </summary>
        protected void SyncThreadFunc()
        {
            string syncFilePath = null;
            string resultsFilePath = null;
            FileInfo matchFileInfo = null;
            FileInfo machineFileInfo = null;
            // Starting in 1980 makes the first pass exceed the interval, so a sync runs as soon as
            // the thread starts.
            DateTime lastSyncDate = new DateTime( 1980, 1, 1 );

            try
            {
                bool syncNow = false;

                // sync.dat in the data folder acts as a request flag. Its presence asks for an
                // immediate run, and it is deleted as soon as it is seen, so one request causes
                // one run.
                syncFilePath = string.Format("{0}\\{1}", selmcrmi.Config.DataFolder, "sync.dat");
                // The results log in the debug folder is mailed out further below and then
                // deleted.
                resultsFilePath = string.Format("{0}\\{1}", selmcrmi.Config.DebugFolder, "last_synccomputers_log.csv");

                // Only result files written after this thread started are processed; afterwards
                // the value tracks the write time of the last file handled.
                DateTime timeSinceLastSyncResultsFileCheck = DateTime.Now;

                TimeSpan sinceLastSync;

                // Countdown in milliseconds before a changed results file is read. 120000 minus
                // 2000 per pass gives 60 passes with a 2 second sleep each, so about two minutes
                // plus the time the passes themselves take.
                int waitTimeMilis = 120000;
                while (!stopSynchronization)
                {
                    // check if the sync was asked for (by the UI, by a client, etc)
                    try
                    {
                        matchFileInfo = new FileInfo(syncFilePath);
                        if (matchFileInfo.Exists)
                        {
                            syncNow = true;
                            matchFileInfo.Delete();
                        }
                    }
                    catch (Exception e)
                    {
                        object[] p = { e.Message, (e.InnerException != null) ? e.InnerException.Message : "" };
                        LANDETROLog.LogError("ERROR: error checking if sync now called {0}, {1}", p);
                    }

                    sinceLastSync = ((DateTime.Now) - lastSyncDate);
                    // SyncInterval is compared in minutes. lastSyncDate is set before the run, so
                    // the interval counts from the start of a run; a run that lasts longer than
                    // the interval is followed by another on the next pass.
                    if (syncNow || sinceLastSync.TotalMinutes > ComputersManager.SyncInterval)
                    {
                        lastSyncDate = DateTime.Now;
                        PerformSynchronization();
                    }
                    syncNow = false;

                    // check if sync results are available
                    try
                    {
                        machineFileInfo = new FileInfo(resultsFilePath);
                        // The countdown moves only on passes where the file exists and is newer
                        // than the last processed write. If the file disappears in the meantime,
                        // the countdown pauses at its current value instead of restarting.
                        if ((machineFileInfo.Exists) && (machineFileInfo.LastWriteTime > timeSinceLastSyncResultsFileCheck))
                        {
                            if (waitTimeMilis == 120000)
                            {
                                object[] p111 = { waitTimeMilis / 1000 };
                                LANDETROLog.LogInfo("Waiting {0} seconds for sync results to be available for reading..", p111);
                            }
                            waitTimeMilis -= 2000;

                            if (waitTimeMilis < 1)
                            {
                                try
                                {
                                    // The config mutex is held while the file is read, mailed and
                                    // deleted. Release sits after the empty catch, so it runs even
                                    // when that work fails.
                                    ConfigMgr.CfgMutex.WaitOne();

                                    // The write time is recorded before the length check, so an
                                    // empty file is not retried: it stays on disk, and only a
                                    // newer write starts another countdown.
                                    timeSinceLastSyncResultsFileCheck = machineFileInfo.LastWriteTime;

                                    if (machineFileInfo.Length > 0)
                                    {
                                        object[] p11 = { };
                                        LANDETROLog.LogInfo("Synchronization results are available..", p11);
                                        AlertOnSyncResults(resultsFilePath);
                                        machineFileInfo.Delete();
                                        object[] p112 = { };
                                        LANDETROLog.LogInfo("Synchronization results processed. Deleted the results file", p112);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                ConfigMgr.CfgMutex.Release();
                                // Reset so that the next newer results file again waits the full
                                // two minutes.
                                waitTimeMilis = 120000;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        object[] p = { e.Message, (e.InnerException != null) ? e.InnerException.Message : "" };
                        LANDETROLog.LogError("ERROR: error checking if sync results are available {0}, {1}", p);
                    }

                    // This sleep paces both the trigger-file check and the countdown above.
                    Thread.Sleep(2000);
                }

                object[] p1 = { };
                LANDETROLog.LogInfo("Sync thread stopped", p1);
            }
            catch (Exception e)
            {
                object[] p = { e.Message, (e.InnerException != null) ? e.InnerException.Message : "" };
                LANDETROLog.LogError("ERROR: unexpected error in syncthread: {0}, {1}", p);
            }
        }

        /// <summary>
        /// Performs the actions needed in order to get machine information.
        /// </summary>
        protected void GetMachineInfoThreadFunc()
        {
            try
            {
                ComputerInformationOrder currentComputer = null;

                ComputerSyncInfo info;
                while (!stopSynchronization)
                {
                    // The shared queue is polled every 500 ms; the continue inside the lock leaves
                    // the lock before the next pass.
                    Thread.Sleep(500);

                    currentComputer = null;
                    // The count check and the Dequeue happen under one lock, so two of the twenty
                    // workers cannot both pass the check and race for the last item.
                    lock (machineInfoQueue)
                    {
                        if (machineInfoQueue.Count <= 0)
                        {
                            continue;
                        }
                        // Items that are not ComputerInformationOrder become null through 'as',
                        // and are logged and dropped below.
                        currentComputer = machineInfoQueue.Dequeue() as ComputerInformationOrder;
                    }
                    if (currentComputer == null)
                    {
                        object[] p = { };
                        LANDETROLog.LogWarning("Dequeued NULL info order", p);
                        continue;
                    }

                    info = null;
                    try
                    {
                        object[] par = { currentComputer.computerForWhichToGetInfo, currentComputer.computerGroup };
                        LANDETROLog.LogInfo("Processing machine {0}, group {1}..", par);
                        info = GetMachineInfo(currentComputer.computerForWhichToGetInfo, currentComputer.computerGroup);
                    }
                    catch (Exception e)
                    {
                        object[] p = { e.Message, (e.InnerException != null) ? e.InnerException.Message : "" };
                        LANDETROLog.LogError("ERROR: unexpected error in getting machine info error: {0}, {1}. Stopping synchronization", p);
                    }

                    // A failed probe still yields an entry, so each order dequeued here adds one
                    // item to its infoList.
                    if (info == null)
                    {
                        info = new ComputerSyncInfo();
                        info.machineName = currentComputer.computerForWhichToGetInfo;

                        // For a machine the order marks as a server, bit 1 of the fresh info's
                        // type is flipped and bit 2 is set, so a type of 0 becomes 3. Other failed
                        // machines keep the type of a new ComputerSyncInfo.
                        if ( currentComputer.isServer )
                        {
                            info.isServer = true;

                            info.type = info.type ^ 1;
                            info.type |= 2;
                        }
                    }

                    // Adds made by different workers to the order's shared list are serialized by
                    // the queue's lock.
                    lock (machineInfoQueue)
                    {
                        currentComputer.infoList.Add(info);
                    }
                }
            }
            catch (Exception e)
            {
                // An unexpected error here sets stopSynchronization, which also ends the other
                // workers, the sync loop and any wait in PerformSynchronization.
                object[] p = { e.Message, (e.InnerException != null) ? e.InnerException.Message : "" };
                LANDETROLog.LogError("ERROR: unexpected error in getting machine info thread error: {0}, {1}. Stopping synchronization", p);
                stopSynchronization = true;
                return;
            }

        }

        /// <summary>
        /// Writes each group's StringBuilder to the SyncFileName configured for that group,
        /// replacing the file's previous content. Names with no configured group are skipped with a
        /// log. An exception while writing one group ends the loop, so the groups after it are not
        /// written.
        /// </summary>
        protected void SaveResultsToSyncFiles(Hashtable _resultsPerGroup)
        {
            string groupName;
            try
            {
                if (_resultsPerGroup == null)
                {
                    object[] p1 = { };
                    LANDETROLog.LogError("ERROR: error null results groups", p1);
                    return;
                }
                IEnumerator groupNames = _resultsPerGroup.Keys.GetEnumerator();
                groupName = null;
                StreamWriter resultsFileStream;
                string groupSyncFilePath;

                selmcrmi.ComputersSettings.ComputersManager computersManager = new selmcrmi.ComputersSettings.ComputersManager();

                while (groupNames.MoveNext())
                {
                    groupName = (string)groupNames.Current;

                    selmcrmi.ComputersSettings.ComputerGroupInfo groupInfo = computersManager.GetGroupByName(groupName);
                    if (groupInfo == null)
                    {
                        object[] p111 = { };
                        LANDETROLog.LogError("ERROR: could not get group info from CRMI", p111);
                        continue;
                    }
                    groupSyncFilePath = groupInfo.SyncFileName;

                    resultsFileStream = new StreamWriter(groupSyncFilePath);
                    StringBuilder sb = ((StringBuilder)_resultsPerGroup[groupName]);
                    resultsFileStream.Write(sb.ToString());
                    resultsFileStream.Close();
                    object[] p = { groupName, groupSyncFilePath };
                    LANDETROLog.LogInfo("Saved sync data for group {0} in file {1}", p);
                }
            }
            catch (Exception e)
            {
                object[] p = { e.Message, (e.InnerException != null) ? e.InnerException.Message : "" };
                LANDETROLog.LogError("ERROR: unexpected saving sync results: {0}, {1}", p);
            }
        }

        /// <summary>
        /// Builds an HTML email from every line of the results log and hands it to the plugin host
        /// as a 'TextSendAlert' XML message addressed to the events manager administrator user.
        /// Nothing is sent when notifications are off, when spReference is null, or when that user
        /// cannot be found.
        /// </summary>
        protected void AlertOnSyncResults(string _logFileName)
        {
            try
            {
                if (!selmcrmi.ComputersSettings.ComputersManager.SyncEmailNotification)
                {
                    return;
                }

                if (spReference == null)
                {
                    object[] p = { };
                    LANDETROLog.LogWarning("Could not send alerts as there is no valid sp reference", p);
                    return;
                }

                StreamReader sr = new StreamReader(_logFileName);
                List<string> allFileResults = new List<string>();
                while (!sr.EndOfStream)
                {
                    allFileResults.Add(sr.ReadLine());
                }
                sr.Close();

                ResStrings mailer = new ResStrings();
                mailer.SetModule("alerter");
                string emailSubject = mailer.GetString("IDS_SYNC_EMAIL_SUBJECT");
                string emailBody = mailer.GetString("IDS_SYNC_EMAIL_BODY");

                StringBuilder sb = new StringBuilder();
                // Each line becomes a tab, the line text and a <br>, so lines a and b give a tab,
                // a, <br>, a tab, b, <br>. That text fills the {0} placeholder of the
                // IDS_SYNC_EMAIL_BODY template.
                for (int i = 0; i < allFileResults.Count; ++i)
                {
                    sb.AppendFormat("\t{0}<br>", allFileResults[i]);
                }
                string emailMessageBody = String.Format(emailBody, sb.ToString());

                object[] par = { emailMessageBody };
                LANDETROLog.LogInfo("Sending out notification email: {0}", par);
                // The same builder is reused for the alert XML, so it is emptied first.
                sb.Length = 0;

                // The alert names one user by Guid and no groups, and wraps the subject and body
                // in CDATA so their HTML needs no escaping. send_html_email is set to true so that
                // the <br> breaks are rendered.
                sb.Append("<alert type=\"email\">\n");
                selmcrmi.UsersSettings.User emailUser = (new selmcrmi.UsersSettings.UsersManager()).GetUserByName(NSESMSettings.NSAdvancedSettings.NSUsersAndGroups.O_UsersAndGroups.EventsManagerAdministrator);
                if (emailUser != null)
                {
                    Guid corpAdmin = emailUser.Id;
                    sb.Append("<users>" + corpAdmin.ToString() + "</users>\n");
                    sb.Append("<groups></groups>\n");
                    sb.Append("<message_subject><![CDATA[" + emailSubject + "]]></message_subject>\n");
                    sb.Append("<body><![CDATA[" + emailMessageBody + "]]></body>\n");
                    sb.Append("<send_html_email>true</send_html_email>\n");
                    sb.Append("</alert>");

                    if (sb.Length > 0)
                    {
                        spReference.ProcessData("TextSendAlert", sb.ToString(), false, "Synchronizer", false);
                    }
                }
                else
                {
                    object[] p = { };
                    LANDETROLog.LogError("ERROR: could not find the admin user", p);
                }
            }
            catch (Exception e)
            {
                object[] p = { e.Message, (e.InnerException != null) ? e.InnerException.Message : "" };
                LANDETROLog.LogError("ERROR: unexpected alerting on sync results: {0}, {1}", p);
            }
        }
    }
}
