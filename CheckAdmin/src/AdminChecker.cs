using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using System.IO;
using System.Globalization;
using selmcrmi;
using selmcrmi.ComputersSettings;

namespace CheckAdmin
{
    /// <summary>
    /// Manages the current and working accounts for each machine.
    /// 
    /// </summary>
    public class AdminChecker
    {
        /// <summary>
        /// Retention window in hours, used both for shelved snapshots in memory and for domain
        /// snapshot files on disk.
        /// </summary>
        private const int NUMBER_OF_HOURS_BACK = 24;

        /// <summary>
        /// Maintenance done each minute.
        /// </summary>
        private const int MAINTENANCE_INTERVAL = 60000;

        /// <summary>
        /// Timeout for the locks taken - in milliseconds.
        /// If we can't get in the lock shelf in this amount of time don't bother.
        /// </summary>
        private const int LOCK_TIMEOUT = 600000;

        /// <summary>
        /// The domain administrators snapshots files name template.
        /// </summary>
        public const string DOMAIN_ADMINS_FILE_NAME_TEMPLATE = "{0}_{1}.dmsp";

        /// <summary>
        /// Search pattern for the snapshot files of a domain: eg: *_domainName.dmsp
        /// </summary>
        public const string DOMAIN_FILE_NAME_SEARCH_TEMPLATE = "*_{0}.dmsp";

        /// <summary>
        /// The local groups snapshot file on each machine, loacal groups file name template:
        /// machineName.lcsp
        /// </summary>
        public const string MACHINE_FILE_NAME_TEMPLATE = "{0}.lcsp";

        /// <summary>
        /// The timestamp template used in the snapshots files.
        /// </summary>
        public const string TIMESTAMP_TEMPLATE = "yyyyMMddHHmmss";

        /// <summary>
        /// If this is true stop all threads.
        /// </summary>
        private bool stopChecker;

        /// <summary>
        /// Maintenance thread.
        /// </summary>
        private Thread managementThread;

        /// <summary>
        /// The list with domain groups accounts found in the current admins snapshot - it's updated when
        /// the snapshot is updated and by a thread.
        /// </summary>
        private Hashtable groupDomainsThatAreAdminLocally;

        /// <summary>
        /// A lock used to lock the snapshot when is modified.
        /// </summary>
        private ReaderWriterLock lockSnapshots;

        /// <summary>
        /// Library with shelf of snapshots of domain administrators: <domain name , shelf of domain snapshots>.
        /// </summary>
        private Hashtable domainSnapshotLibrary;

        /// <summary>
        /// Library with currents snapshot of administrators on machines being checked.
        /// </summary>
        private Hashtable currentSnapshotLibrary;

        /// <summary>
        /// Library of temporary snapshots .
        /// </summary>
        private Hashtable temporarySnapshots;

        /// <summary>
        /// List of all machines known with local members/groups - hashtable as usef JUST as a concurrent hash set.
        /// </summary>
        private Hashtable localOrMemberMachines;

        /// <summary>
        /// Path to the folder where to save/load snapshot files.
        /// </summary>
        private string snapshotFolder = ".";

        /// <summary>
        /// All class initialisation is done here.
        /// </summary>
        public AdminChecker()
        {
            // Create the maintenance thread - the timer
            managementThread = new Thread(ManageSnapshotsThreadFunction);
            // Nothing ends its loop, so it must not keep the program from ending.
            managementThread.IsBackground = true;
            // The list with domain groups which contain a machine which is admin locally
            groupDomainsThatAreAdminLocally = Hashtable.Synchronized(new Hashtable());
            // THe library with domain snapshots
            domainSnapshotLibrary = Hashtable.Synchronized(new Hashtable());
            // current (working) snapshot library
            currentSnapshotLibrary = Hashtable.Synchronized(new Hashtable());
            // init the lock for the list with administrators
            lockSnapshots = new ReaderWriterLock();
            // init the list with local or members machines
            localOrMemberMachines = Hashtable.Synchronized(new Hashtable());
            // Contain temporary snapshots - they will belong to specific machines
            temporarySnapshots = Hashtable.Synchronized(new Hashtable());

            // The thread starts before snapshotFolder is assigned; its loop sleeps for a full
            // MAINTENANCE_INTERVAL before it first touches the disk.
            managementThread.Start();

            // The folder to save/load snapshot files
            snapshotFolder = Config.DataFolder_OperationalEVTScanData;
        }

        /// <summary>
        /// Act as a filter: some users ignore, for some machines ignore, some just return false.
        /// Any event'll call this for them to be tracked.
        /// </summary>
        /// <param name="_userName"></param>
        /// <param name="_machineName"></param>
        /// <returns></returns>
        public bool IsAdmin(string _userName, string _machineName, DateTime _when)
        {
            AccountSnapshot localSnapshot = null;
            AccountSnapshot tempSnapshot = null;
            // It may have been called with a syntax like //machine; Remove the leading //..
            string machineName = _machineName.ToUpperInvariant().TrimStart(new char[]{'\\'});
            // Names are upper-cased with the invariant culture so that library keys and domain
            // comparisons match whatever case the event used.
            string userName = _userName.ToUpperInvariant();
            // The null SID is never treated as admin, and this check runs before any snapshot is
            // looked up or loaded.
            if (userName == "\\NULL SID")
            {
                LANDETROLog.LogInfo("User {0} {1} admin on {2}", userName, "is NOT", _machineName);
                return false;
            }
            // An empty tag means a bare name or an account of this same machine; only a non-empty
            // tag leads to domain and temporary snapshot lookups.
            string locationTag = GetUserDomain(userName, machineName);
            LANDETROLog.LogInfo("Checking user {0} on machine {1}, at {2}..", userName, machineName, _when.ToString("G"));
            // This may read from disk, query the machine or query the domain PDC; null means no
            // snapshot could be had for this machine.
            AccountSnapshot workingSnapshot = GetWorkingSnapshot(locationTag, userName, machineName, _when);
            // Create a new snapshot
            if (workingSnapshot == null)
            {
                LANDETROLog.LogInfo("As working snapshot could not be loaded, user {0} is NOT admin on {1}", _userName, _machineName);
                return false;
            }

            // Get the local snapshot: maybe it's local to the machine - just look it up
            if (currentSnapshotLibrary.ContainsKey(machineName))
            {
                localSnapshot = (AccountSnapshot)currentSnapshotLibrary[machineName];

                // Membership in the machine's current snapshot answers true at once, before any
                // time-based domain snapshot is consulted.
                if (localSnapshot.IsAdmin(userName))
                {
                    LANDETROLog.LogInfo("User {0} IS local admin on machine {1}", userName, machineName);
                    return true;
                }
            }
            // Then we have to get the latest update up to the _when point..
            bool result = false;
            string resultSource = "";
            // Only builds the log text naming which snapshot gave the answer.
            if (workingSnapshot != null)
            {
                resultSource = string.Format("machine {0}, domain {1}, timestamp {2}", workingSnapshot.MachineName, workingSnapshot.DomainName ?? "", workingSnapshot.TimeStamp.ToString("G"));
            }

            // When the working snapshot is not a domain snapshot, the result stays false here;
            // only the local check above could have returned true.
            if (workingSnapshot != null && workingSnapshot.IsDomainSnapshot)
            {
                // The domain snapshot chosen for _when answers first; the temporary snapshot is
                // tried only when it says no.
                result = workingSnapshot.IsAdmin(userName);
                // If the result is false - then also check the temp snapshot of the machine - which expands the groups (and their members)
                // because the DC snapshot can't do those checks.
                if (!result && !string.IsNullOrEmpty(locationTag) && localSnapshot.IsDomainSnapshot == false &&
                    LoadTemporarySnapshotForMachine(locationTag, machineName, _when, workingSnapshot.UserName, workingSnapshot.Password, out tempSnapshot))
                {
                    // The temporary snapshot holds the members of domain groups that are local
                    // admins on this machine, so this catches admins who are only indirect
                    // members.
                    result = tempSnapshot.IsAdmin(userName);
                    resultSource = string.Format("machine {0}, groups from domain {1}, timestamp {2}", tempSnapshot.MachineName, tempSnapshot.DomainName ?? "", tempSnapshot.TimeStamp.ToString("G"));
                }
            }
            LANDETROLog.LogInfo("User {0} {1} admin on snapshot {2}", userName, result ? "IS" : "is NOT", resultSource);
            return result;
        }

        /// <summary>
        /// Loads a temporary snapshot for a machine - usefull for local snapshot - to block detection buggs and for calling machines.
        /// Grab the time stamp
        /// Use the timestamp to extract the results from the domain with the credentials that the domain or machine uses
        /// Expand all groups - outside of the domain as the memebership is stored only in the machine and, that needs
        /// the credentials of the machine to reach the membership story.
        /// </summary>
        /// <param name="_machineName">The machine where to load the temp snapshot from</param>
        public bool LoadTemporarySnapshotForMachine(string _domain, string _machineName, DateTime _when, string _user, string _password, out AccountSnapshot _tempSnapshot)
        {
            // An out parameter must be assigned on every path, including the one through the catch
            // block.
            _tempSnapshot = null;

            try
            {
                // Get the local snapshot - it contains info about the groups in the domain that are admins locally
                AccountSnapshot localSnapshot = GetLocalSnapshot(_machineName, _user, _password);
                // Without the list of domain groups that are local admins there is nothing to
                // expand, so no temporary snapshot is built.
                if (localSnapshot == null || localSnapshot.DomainGroupsWhichAreLocalAdmins == null)
                {
                    return false;
                }
                AccountSnapshot domainSnapshot;
                // Check if there is already a temporarly snapshot for this machine
                if (temporarySnapshots.ContainsKey(_machineName))
                {
                    // A cached temporary snapshot is only a candidate; it is rebuilt below if it
                    // is stale.
                    _tempSnapshot = (AccountSnapshot)temporarySnapshots[_machineName];
                    LANDETROLog.LogInfo("Found temp snapshot for machine {0} in library, timestamp {1}", _machineName, _tempSnapshot.TimeStamp.ToString("G"));
                }

                // Get the domain - expand snapshot for groups!
                domainSnapshot = GetDomainSnapshot(_domain, _when, _user, _password, null);
                // If it's not available bail out!
                if (domainSnapshot == null)
                {
                    // When no domain snapshot exists for _when, a cached temporary snapshot is
                    // still reported as a success.
                    return _tempSnapshot != null;
                }
                // If the temporary snapshot is not existent or is older than the current Active Directory snapshot or
                // the list of groups is different
                // recalculate it
                if (_tempSnapshot == null ||
                    _tempSnapshot.TimeStamp < domainSnapshot.TimeStamp ||
                    !_tempSnapshot.CheckListOfDomainGroupsWhichAreAdmins(localSnapshot.DomainGroupsWhichAreLocalAdmins))
                {
                    // Rebuilt when missing, older than the domain snapshot, or built from a
                    // different group list; the result is cached per machine until the session on
                    // that machine ends.
                    _tempSnapshot = domainSnapshot.GetSnapshotFromGroups(localSnapshot.DomainGroupsWhichAreLocalAdmins);
                    // Save this in the library - for a little bit more performance.
                    temporarySnapshots[_machineName] = _tempSnapshot;
                }
                // Reached with a non-null _tempSnapshot on every path.
                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: unexpected error getting the temp snapshot for machine {0}, error: {1}", _machineName, ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Call this when done checking the current evtscan file.
        /// It'll concrete all changes in the current snapshot on the specific machine - only if there were
        /// any changes.
        /// </summary>
        /// <param name="_machineName"></param>
        public void FinishCheckingSessionOnMachine(string _machineName)
        {
            LANDETROLog.LogInfo("Finishing checking session on machine {0}..", _machineName);
            // The Hashtable indexer returns null for a missing key rather than throwing, so an
            // unknown machine just logs and returns.
            AccountSnapshot currentSessionSnapshot = (AccountSnapshot)currentSnapshotLibrary[_machineName];
            if (currentSessionSnapshot != null)
            {
                // Save changes if any..
                if (currentSessionSnapshot.IsSnapshotChanged)
                {
                    // The save to disk runs before RemoveFullInfoUsersFromSnapshot, so the file
                    // written here still holds the user details that the shelved copy loses.
                    LANDETROLog.LogInfo("Snapshot changed; saving to disk");
                    // saving changes calculated in the Snapshot object - saved under the machine file name
                    currentSessionSnapshot.SaveToDisk(null);
                    // Remove details on users - so that we will save a reduced file to disk
                    if (currentSessionSnapshot.IsDomainSnapshot)
                    {
                        // Only domain snapshots go onto a shelf; local snapshots are kept on disk
                        // only.
                        currentSessionSnapshot.RemoveFullInfoUsersFromSnapshot();
                        LANDETROLog.LogInfo("Shelfing the updated snapshot..");
                        ShelfDomainSnapshot(currentSessionSnapshot);
                    }
                }
                // Clear the current snapshot after the processing is done
                currentSnapshotLibrary.Remove(_machineName);
                // Clear the temporary snapshot for the machine
                if (temporarySnapshots.ContainsKey(_machineName))
                {
                    // The temporary snapshot is dropped with the session, so the next session
                    // rebuilds it from current data.
                    temporarySnapshots.Remove(_machineName);
                }
            }
            LANDETROLog.LogInfo("Session finished");
        }

        /// <summary>
        /// Add a group of the domain as admin on a machine.
        /// </summary>
        /// <param name="_groupName">Group name in the domain.</param>
        /// <param name="_machineName"></param>
        public void AddDomainGroupAsAdminOnMachine(string _groupName, string _machineName)
        {
            // Each group maps to a list of machine names; Add does not check for duplicates, so
            // the same machine can be listed more than once.
            List<string> machines = (List<string>)groupDomainsThatAreAdminLocally[_groupName];
            lock (groupDomainsThatAreAdminLocally)
            {
                // Check if there is any machine - it'll break all if no machines are in the sheff
                if (machines == null)
                {
                    // The first machine for a group creates the list and stores it under the group
                    // name.
                    machines = new List<string>();
                    machines.Add(_machineName);
                    groupDomainsThatAreAdminLocally[_groupName] = machines;
                }
                else
                {
                    machines.Add(_machineName);
                }
            }
        }

        /// <summary>
        /// Remove a machine from a list of group accounts.
        /// </summary>
        /// <param name="_groupName"></param>
        /// <param name="_machineName"></param>
        public void RemoveDomainGroupAsAdminOnMachine(string _groupName, string _machineName)
        {
            List<string> machines = (List<string>)groupDomainsThatAreAdminLocally[_groupName];
            if (machines != null)
            {
                lock (machines)
                {
                    // Removes a single occurrence; a machine added twice stays listed until it is
                    // removed twice.
                    machines.Remove(_machineName);
                    // Remove the domain group if there are no more machines
                    if (machines.Count == 0)
                    {
                        // An emptied list takes its group out of the table, so the next add for
                        // that group starts a new list.
                        lock (groupDomainsThatAreAdminLocally)
                        {
                            groupDomainsThatAreAdminLocally.Remove(_groupName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shelf a domain snapshot - it creates it is not already in the shelf.
        /// </summary>
        /// <param name="_snapshot"></param>
        public void ShelfDomainSnapshot(AccountSnapshot _snapshot)
        {
            try
            {
                // Get the domain name; get the shelf of snapshots which are in the realoam
                Shelf shelf = (Shelf)domainSnapshotLibrary[_snapshot.DomainName];
                // The first snapshot for a domain creates its shelf; later snapshots for that
                // domain are added to the same shelf.
                if (shelf == null)
                {
                    shelf = new Shelf();
                    domainSnapshotLibrary[_snapshot.DomainName] = shelf;
                }
                shelf.AddSnapshot(_snapshot);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so a caller cannot tell whether the snapshot
                // was shelved.
                LANDETROLog.LogError("Error adding snapshot to shelf {0}, error {1}", _snapshot.MachineName, ex.Message);
            }
        }

        /// <summary>
        /// Reschedules a snapshot for checking - meaning it'll be checked very soon for changes in the domain or local accounts.
        /// Typically you request to see if any changes in the accounts happened due to a special event a machine.
        /// Return true if it rescheduling succeeded.
        /// 
        /// _machine is the machine name - useful only for local snapshots/temporary snapshots.
        /// This function is particularly useful in helping to detect changes when those happen in addition to the process Creation
        /// event with the runas privileges.
        /// </summary>
        public bool ProcessEvent(uint _eventID, string _machine, string _relExtTags, DateTime _when )
        {
            AccountSnapshot workingSnapshot = null;
            string machineName;
            try
            {
                // Same normalisation as IsAdmin (upper case, no leading backslashes), so both find
                // the same library key.
                string machine = _machine.ToUpperInvariant();
                machineName = machine.TrimStart(new char[]{'\\'});

                // Get the local snapshot: maybe it's local to the machine - just look it up
                if (currentSnapshotLibrary.ContainsKey(machineName))
                {
                    workingSnapshot = (AccountSnapshot)currentSnapshotLibrary[machineName];
                }
                else
                {
                    // With an empty domain GetWorkingSnapshot never switches to a time-specific
                    // domain snapshot; the machine's basic snapshot is used.
                    workingSnapshot = GetWorkingSnapshot("", "", machineName, _when);
                }

                if (workingSnapshot != null)
                {
                    // The snapshot decides what the event means for it; the returned value is
                    // passed straight back to the caller.
                    return workingSnapshot.ProcessEvent(_eventID, _relExtTags, _when);
                }
                else
                {
                    LANDETROLog.LogWarning("Could not process event {0} on {1} because snapshot could not be loaded", _eventID, _machine);
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: unexpected error processing event {0} on machine {1}, error:{2}", _eventID, _machine, ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Contain all the memento work - maintenance work to do here.
        /// </summary>
        private void ManageSnapshotsThreadFunction()
        {
            // stopChecker is read once per cycle, so a stop request takes effect only after the
            // current sleep and pass finish.
            while (!stopChecker)
            {
                try
                {
                    // Sleep a minute in between actions..
                    Thread.Sleep(MAINTENANCE_INTERVAL);
                    // Copy the list of domain names
                    List<string> domainSnapshots = new List<string>();
                    // Keys are copied under the table lock, so the loops below do not enumerate a
                    // Hashtable that other threads may be adding to.
                    lock (domainSnapshotLibrary)
                    {
                        foreach (string domainName in domainSnapshotLibrary.Keys)
                        {
                            domainSnapshots.Add(domainName);
                        }
                    }

                    foreach (string domainName in domainSnapshots)
                    {
                        // Check if we need to refresh the snapshot: based on last "change time"
                        Shelf shelf = (Shelf)domainSnapshotLibrary[domainName];
                        AccountSnapshot newestSnapshot = shelf.GetNewestSnapshot();
                        if (newestSnapshot == null)
                        {
                            continue; // no snapshots..
                        }
                        // Check if the current snapshot we have is too old..
                        int hasSnapshotChanged = newestSnapshot.HasSnapshotChanged(newestSnapshot.TimeStamp);
                        string userName;
                        string password;
                        if (hasSnapshotChanged == -1 && string.IsNullOrEmpty(newestSnapshot.UserName))
                        {
                            if (GetCredentialsForDomain(newestSnapshot.DomainName, out userName, out password))
                            {
                                newestSnapshot.UserName = userName;
                                newestSnapshot.Password = password;
                                hasSnapshotChanged = newestSnapshot.HasSnapshotChanged(newestSnapshot.TimeStamp);
                            }
                        }
                        if (hasSnapshotChanged == 1)
                        {
                            LANDETROLog.LogInfo("Detected change in the domain accounts for {0}, refreshing snapshot", domainName);
                            // GET a new snapshot and stick it in the shelf..
                            AccountSnapshot snapshot = new AccountSnapshot(newestSnapshot.MachinePDC, newestSnapshot.UserName, newestSnapshot.Password);
                            snapshot.LoadSnapshotFromMachine();
                            ShelfDomainSnapshot(snapshot);
                        }
                    }

                    // Traverse the library and remove old snapshots..
                    foreach (string domainName in domainSnapshots)
                    {
                        // Remove snapshots that are too old from memory
                        Shelf shelf = (Shelf)domainSnapshotLibrary[domainName];
                        if (shelf != null)
                        {
                            // Trims the in-memory shelf with the same window used for the files on
                            // disk below.
                            shelf.RemoveSnapshotsOlderThanHours(NUMBER_OF_HOURS_BACK);
                        }

                        // Remove snapshots from DISK which are too old as well
                        DateTime referenceTime = DateTime.Now;
                        // Midnight of today, e.g. at 10:30 this is 00:00 of the same day.
                        DateTime olderThan = new DateTime(referenceTime.Year, referenceTime.Month, referenceTime.Day); // set midnight
                        // Going back 23 hours from midnight gives 01:00 of the previous day; files
                        // stamped at or before that moment are deleted.
                        olderThan = olderThan.AddHours(-(NUMBER_OF_HOURS_BACK - 1)); // Set the day just before the reference time.
                        RemoveDomainSnapshotsFromDisk(domainName, olderThan); // get rid of all old snapshots..
                    }
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("ERROR: unexpected error in maintenance thread: {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Load the local snapshot of a machine from disk; if that fails load it from the machine itself.
        /// </summary>
        private AccountSnapshot LoadLocalSnapshotFromDisk(string _machine)
        {
            // null is returned only when an exception escapes; a failed disk load falls back to
            // reading the machine itself.
            AccountSnapshot loadedSnapshot = null;
            try
            {
                // Compose the file name where the snapshot is saved
                string path = string.Format("{0}\\{1}", snapshotFolder, string.Format(MACHINE_FILE_NAME_TEMPLATE, _machine));
                loadedSnapshot = new AccountSnapshot();

                // A machine snapshot file is named MACHINE.lcsp in the snapshot folder.
                if (!loadedSnapshot.LoadSnapshotFromDisk(path, false, true))
                {
                    // Compose a new snapshot for the machine
                    loadedSnapshot = new AccountSnapshot(_machine, "", "");
                    // Init the local snapshot: list of members from admins and groups
                    loadedSnapshot.LoadSnapshotFromMachine();
                }
            }
            catch (Exception)
            { }
            return loadedSnapshot;
        }

        /// <summary>
        /// Load the domain snapshots from disk.
        /// </summary>
        /// <param name="_domainName"></param>
        /// <param name="_sinceWhen"></param>
        private void LoadDomainSnapshotsFromDisk(string _domainName, DateTime _sinceWhen)
        {
            // Every matching file is loaded; _sinceWhen is only logged and does not filter the
            // files.
            ProcessSnapshotsOnDisk(_domainName, _sinceWhen, SnapshotOperationOnDisk.loadSnapshot);
        }

        /// <summary>
        /// Remove domain snapshots which are older than given date.
        /// </summary>
        /// <param name="_domainName"></param>
        /// <param name="_olderThan"></param>
        private void RemoveDomainSnapshotsFromDisk(string _domainName, DateTime _olderThan)
        {
            // Deletes the domain's files whose name timestamp is at or before _olderThan.
            ProcessSnapshotsOnDisk(_domainName, _olderThan, SnapshotOperationOnDisk.removeSnapshot);
        }

        /// <summary>
        /// Process snapshots on disk for a specific domain.
        /// This could refer to newer snapshots or to older snapshots that need to be cleaned up.
        /// </summary>
        /// <param name="_domainName">The domain name.</param>
        /// <param name="_dateReference">Date to reference for the comparation to choose files to remove.</param>
        /// <param name="_operation">What to at this function: what to do with a snapshot file on disk: remove it, store it in list, etc.</param>
        private void ProcessSnapshotsOnDisk(string _domainName, DateTime _dateReference, SnapshotOperationOnDisk _operation)
        {
            try
            {
                LANDETROLog.LogInfo("{0} domain snapshots from disk for domain {1}, when {2}", _operation, _domainName, _dateReference.ToString("G"));
                AccountSnapshot newSnapshot = null;
                Shelf shelf = null;
                // Create the list of newest snapshots if required
                if (_operation == SnapshotOperationOnDisk.loadSnapshot)
                {
                    // Check-then-create runs under the table lock so two loaders cannot each put a
                    // different shelf in place for one domain.
                    lock (domainSnapshotLibrary)
                    {
                        // Get the shelf list with newest snapshots - if no newest shelf is created then create one..
                        shelf = (Shelf)domainSnapshotLibrary[_domainName];
                        if (shelf == null)
                        {
                            shelf = new Shelf();
                            domainSnapshotLibrary[_domainName] = shelf;
                        }
                    }
                }

                // Get a list of all files in the snapshot folder
                DirectoryInfo directoryInfo = new DirectoryInfo(snapshotFolder);
                // The pattern is "*_DOMAIN.dmsp"; only files of this domain are returned.
                FileInfo[] files = directoryInfo.GetFiles(string.Format(DOMAIN_FILE_NAME_SEARCH_TEMPLATE, _domainName));
                LANDETROLog.LogInfo("Found {0} files on {1} related to the domain {2}", files.Length, snapshotFolder, _domainName);
                // iterate the files, interpret the names - find the snapshots for that domain
                foreach (FileInfo fileInfo in files)
                {
                    // File names follow "yyyyMMddHHmmss_DOMAIN.dmsp", so the text before the first
                    // underscore is the timestamp.
                    int indexOfUnderscore = fileInfo.Name.IndexOf('_');
                    if (indexOfUnderscore != -1)
                    {

                        string timestamp = fileInfo.Name.Substring(0, indexOfUnderscore);
                        DateTime snapshotUpdateTimestamp;
                        // A name whose prefix does not match TIMESTAMP_TEMPLATE exactly is skipped
                        // for both loading and deleting.
                        if (!DateTime.TryParseExact(timestamp, TIMESTAMP_TEMPLATE, null, DateTimeStyles.None, out snapshotUpdateTimestamp))
                        {
                            LANDETROLog.LogError("ERROR: error processing the timestamp from file name {0}", fileInfo.FullName);
                            continue; // if you can't process a time stemp just skip this file.
                        }
                        // We found a snapshot - process it
                        if (_operation == SnapshotOperationOnDisk.loadSnapshot)
                        {
                            // Process the snapshot
                            LANDETROLog.LogInfo("Processing {0}..", fileInfo.FullName);
                            newSnapshot = new AccountSnapshot();
                            // The timestamp in the name is not compared when loading; every
                            // parsable file is read and shelved.
                            if (newSnapshot.LoadSnapshotFromDisk(fileInfo.FullName, false, true))
                            {
                                // Add the snapshot to the newest list..
                                shelf.AddSnapshot(newSnapshot);
                            }
                        }
                        else if (_operation == SnapshotOperationOnDisk.removeSnapshot && snapshotUpdateTimestamp <= _dateReference)
                        {
                            // The comparison is inclusive: a file stamped exactly at
                            // _dateReference is deleted too.
                            LANDETROLog.LogInfo("Deleteing old snapshot {0}", fileInfo.FullName);
                            fileInfo.Delete();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: unexpected error processing snapshot on disk for domain {0}, operation {1}, error: {2}",
                    _domainName, _operation, ex.Message);
            }
        }

        /// <summary>
        /// Determine the domain part name from a full user name.
        /// </summary>
        /// <param name="_userName"></param>
        /// <returns></returns>
        private string GetUserDomain(string _userName, string _machineName)
        {
            int indexOfSlash = _userName.IndexOf('\\');

            // in case it's NOT domain\user
            if (indexOfSlash == -1)
            {
                // see if it's user@domain
                int indexOfAt = _userName.IndexOf('@');
                if (indexOfAt == -1)
                {
                    return "";
                }
                // return the domain only
                return _userName.Substring(indexOfAt + 1);
            }

            string domainOrMachine = _userName.Substring(0, indexOfSlash);
            // The comparison is case-sensitive, so it relies on callers passing both names
            // upper-cased as IsAdmin does.
            if (_machineName == domainOrMachine)
            {
                // it's a local machine user - in our case domain represents only domain users
                return "";
            }
            return domainOrMachine;
        }

        /// <summary>
        /// Get the local snapshot for the machine.
        /// </summary>
        /// <param name="_machineName"></param>
        /// <param name="_user"></param>
        /// <param name="_password"></param>
        /// <returns></returns>
        private AccountSnapshot GetLocalSnapshot(string _machineName, string _user, string _password)
        {
            AccountSnapshot localSnapshot = null;
            // Find it in the library(memory) or load it from disk - if that fails get it from the machine itself, save the info
            if (!currentSnapshotLibrary.ContainsKey(_machineName))
            {
                // On a miss the machine snapshot is read from disk or, failing that, from the
                // machine, then kept in the library.
                localSnapshot = LoadLocalSnapshotFromDisk(_machineName);

                if (localSnapshot == null)
                {
                    return null;
                }
                // Save the current snapshot..
                currentSnapshotLibrary[_machineName] = localSnapshot;
            }
            else
            {
                localSnapshot = (AccountSnapshot)currentSnapshotLibrary[_machineName];
            }
            return localSnapshot;
        }

        /// <summary>
        /// Disk and PDC are consulted only when no shelf exists for the domain; an existing but
        /// empty shelf is used as is.
        /// </summary>
        private AccountSnapshot GetDomainSnapshot(string _domain, DateTime _when, string _user, string _password, string _pdc)
        {
            LANDETROLog.LogInfo("Getting domain snapshot for {0}, at {1}", _domain, _when.ToString("G"));
            // Now get or create form the list of domains
            AccountSnapshot resultSnapshot = null;
            // Get the shelf for this domain..
            Shelf shelf = null;
            if (domainSnapshotLibrary.ContainsKey(_domain))
            {
                shelf = (Shelf)domainSnapshotLibrary[_domain];
                LANDETROLog.LogInfo("Shelf oldest time for {0} is {1}", _domain, shelf.GetOldestTimestamp().ToString("G"));
            }
            // If there is no shelf - load the timeframe from disk and see if you can take from it.
            if (shelf == null)
            {
                // This always creates the domain's shelf unless it throws, so the shelf read after
                // it is expected to exist.
                LoadDomainSnapshotsFromDisk(_domain, _when);
                // Get the shelf again..
                shelf = (Shelf)domainSnapshotLibrary[_domain];
                // still there's nothing - bail out..
                if (shelf.Count == 0)
                {
                    // If a PDC wasn't passed as parameter and if we don'k have one stored get it from the domain name.
                    string pdc = _pdc;
                    // A PDC passed in is used as is; only an empty one is looked up by domain
                    // name.
                    if (string.IsNullOrEmpty(_pdc))
                    {
                        pdc = GetPDCForDomain(_domain, _user, _password);
                        LANDETROLog.LogInfo("Domain PDC: {0}", pdc);
                    }
                    if (string.IsNullOrEmpty(pdc))
                    {
                        return resultSnapshot;
                    }

                    string userName = _user;
                    string password = _password;
                    // Credentials from the computer store are used only when none were passed in.
                    if (string.IsNullOrEmpty(userName))
                    {
                        GetCredentialsForDomain(_domain, out userName, out password);
                    }
                    // Load the info from the machine - it'll do the expanding of groups as well - so that we have a 
                    // nice and shiny snapshot saved - once.
                    resultSnapshot = new AccountSnapshot(pdc, userName, password);
                    resultSnapshot.LoadSnapshotFromMachine();
                    // If the snapshot did not get updated, bail out
                    if (string.IsNullOrEmpty(resultSnapshot.DomainName))
                    {
                        LANDETROLog.LogError("Failed to load the domain snapshot from machine {0}", pdc);
                        return resultSnapshot;
                    }
                    // Save to the shelf
                    ShelfDomainSnapshot(resultSnapshot);
                }
            }
            // Now the lib should have a snapshot..hopefully
            resultSnapshot = shelf.GetSnapshotMatchingTime(_when);
            // Picks from the shelf the snapshot matching _when; this can be null if none fits.
            return resultSnapshot;
        }

        /// <summary>
        /// Discover the PDC for a specific domain..
        /// </summary>
        /// <param name="_domain"></param>
        /// <returns></returns>
        private string GetPDCForDomain(string _domain, string _user, string _password)
        {
            // The PDC is resolved with the given credentials; null or empty means the domain
            // snapshot cannot be built.
            return new MachineDomainObject(_domain, false, _user, _password).PDC;
        }

        /// <summary>
        /// Get a machine's credentials.
        /// </summary>
        /// <param name="_machineName"></param>
        /// <returns></returns>
        private void GetCredentialsForMachine(string _machineName, out string _userName, out string _password)
        {
            string userName = null;
            string password = null;
            try
            {
                ComputersManager computersManager = new ComputersManager();
                ComputerInfo computerInfo = computersManager.GetComputerByName(_machineName);

                if (computerInfo == null)
                {
                    LANDETROLog.LogWarning("WARNING: cannot get creds for {0} - not found in CRMI", _machineName);
                    _userName = null;
                    _password = null;
                    return;
                }
                userName = computerInfo.UserName;
                password = computerInfo.Password;

                // if the machine inherits creds - then get them from the group that it belongs to
                if (computerInfo.InheritCredentials)
                {
                    // A machine that inherits credentials takes both user name and password from
                    // its group, replacing its own.
                    ComputerGroupInfo groupInfo = computersManager.GetGroup(computerInfo.GroupId);
                    userName = groupInfo.UserName;
                    password = groupInfo.Password;
                }

                // E.g. "admin@corp" gives "corp\admin"; a bare "admin" on machine M gives
                // "M\admin". Requiring index > 0 leaves a leading '@' unsplit.
                int indexOfAt = userName.IndexOf('@');
                string userCompOrDomain = _machineName;
                if (indexOfAt > 0)
                {
                    if (indexOfAt < userName.Length) // expect something like user@domain
                    {
                        userCompOrDomain = userName.Substring(indexOfAt + 1);
                    }
                    userName = userName.Substring(0, indexOfAt);
                }

                // do this against only if there aren't any slashed inside the name: eg: domain\user@domain returns domain\user as expected
                if (userName.Length > 0 && userName.IndexOf('\\') == -1)
                {
                    userName = string.Format("{0}\\{1}", userCompOrDomain, userName);
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: unexpected error getting the creds for machine {0}, error {1}", _machineName, ex.Message);
            }
            // On an exception the values read before it are returned, which may be null or only
            // partly formatted.
            _userName = userName;
            _password = password;
        }

        /// <summary>
        /// Get the credentials of a domain from the CRMI - so that we can use a Domain account to load the members of all machines remotely.
        /// We need this becomes the name of the domain may very well count on whatever, is checked in.
        /// StoreDomainName
        /// </summary>
        /// <param name="_domain"></param>
        /// <param name="_userName"></param>
        /// <param name="_password"></param>
        /// <returns></returns>
        private bool GetCredentialsForDomain(string _domain, out string _userName, out string _password)
        {
            bool result = false;
            // Both outputs start null so that callers see no credentials on every failure path.
            _userName = null; // assume credentials were undefined
            _password = null;
            if (string.IsNullOrEmpty(_domain))
            {
                LANDETROLog.LogWarning("Cannot get domain credentials, domain not specified");
                return result;
            }
            try
            {
                LANDETROLog.LogInfo("Searching for creds in groups..");
                // Get the crmi info
                ComputersManager computerManager = new ComputersManager();
                List<ComputerGroupInfo> allGroups = computerManager.GetComputersGroups();
                // Store a copy of all...
                List<Guid> allGroupIds = new List<Guid>();
                // Group credentials are searched before computer credentials, and the first
                // matching entry wins.
                foreach (ComputerGroupInfo groupInfo in allGroups)
                {
                    allGroupIds.Add(groupInfo.Id);
                    if (!string.IsNullOrEmpty(groupInfo.UserName))
                    {
                        string domain = GetUserDomain(groupInfo.UserName, "");
                        // Try to compare case insensitive
                        if (domain.ToUpperInvariant() == _domain)
                        {
                            // E.g. "CORP\admin" with domain "CORP" gives "ADMIN"; the stored name
                            // is reduced to the bare upper-cased user.
                            _userName = FormatUserName(groupInfo.UserName, domain);
                            _password = groupInfo.Password;
                            LANDETROLog.LogInfo("Found domain creds for {0} in group {1}..", domain, groupInfo.Name);
                            return true;
                        }
                    }
                }
                // go through all groups, process the computers as well..for creds..
                foreach (Guid groupId in allGroupIds)
                {
                    // Machines are scanned group by group, in the order the groups were returned.
                    List<ComputerInfo> computers = computerManager.GetComputers(groupId);
                    foreach (ComputerInfo computerInfo in computers)
                    {
                        // good enough this function to not be accessing the machines - extracts users..
                        if (!string.IsNullOrEmpty(computerInfo.UserName))
                        {
                            string domain = GetUserDomain(computerInfo.UserName, "");
                            // Try to compare case insensitive
                            if (domain.ToUpperInvariant() == _domain)
                            {
                                _userName = FormatUserName(computerInfo.UserName, domain);
                                _password = computerInfo.Password;
                                LANDETROLog.LogInfo("Found domain creds for {0} in computer {1}..", domain, computerInfo.Name);
                                return true;
                            }
                        }
                    }
                }
                LANDETROLog.LogInfo("Could not find creds for {0} in crmi", _domain);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: unexpected error getting creds for domain {0}, error: {1}", _domain, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Strap the domain part and other unhandy characters from the user name.
        /// </summary>
        /// <param name="_userName"></param>
        /// <param name="_domain"></param>
        /// <returns></returns>
        private static string FormatUserName(string _userName, string _domain)
        {
            string resultName = _userName;
            // Every occurrence of the domain text is removed, including any that appears inside
            // the user part itself.
            resultName = resultName.Replace(_domain, "");
            resultName = resultName.Replace("\\", "");
            resultName = resultName.Replace("@", "");
            resultName = resultName.ToUpperInvariant();
            return resultName;
        }

        /// <summary>
        /// Get the working snapshot for a user and machine - but load ther snapshot for the time when one's ran as...
        /// </summary>
        /// <param name="_userName"></param>
        /// <param name="_machineName"></param>
        /// <param name="_when"></param>
        /// <returns></returns>
        private AccountSnapshot GetWorkingSnapshot(string _domain, string _userName, string _machineName, DateTime _when)
        {
            AccountSnapshot resultSnapshot = null;

            AccountSnapshot basicSnapshot = null;

            string machineUser = null;
            string machinePassword = null;
            bool isDomain = false;
            try
            {
                LANDETROLog.LogInfo("Getting working snapshot for {0} on machine {1}, domain {2}", _userName, _machineName, _domain);
                // Get the basic snapshot - not necessarily the working one - that may change..
                if (!currentSnapshotLibrary.ContainsKey(_machineName))
                {
                    // Credentials are read only when the machine is not yet in the library;
                    // otherwise machineUser and machinePassword stay null.
                    GetCredentialsForMachine(_machineName, out machineUser, out machinePassword);
                    // Create a basic snapshot - what is known without scanning a machine
                    basicSnapshot = new AccountSnapshot(_machineName, machineUser, machinePassword);
                    LANDETROLog.LogInfo("Created basic local snapshot for {0} - found domain {1}", _machineName, basicSnapshot.DomainName ?? "");
                    // The new snapshot only says whether the machine belongs to a domain; its
                    // accounts are filled in below.
                    isDomain = basicSnapshot.IsDomainSnapshot;
                    // Fill it with the data from the OS itself..
                    if (!isDomain)
                    {
                        basicSnapshot = GetLocalSnapshot(_machineName, machineUser, machinePassword);
                        LANDETROLog.LogInfo("Filled basic local snapshot for {0}", _machineName);
                    }
                    else
                    {
                        string basicDomainName = basicSnapshot.DomainName;
                        // For a domain member the basic snapshot is the shelved domain snapshot
                        // for _when, looked up through the PDC recorded for the machine.
                        basicSnapshot = GetDomainSnapshot(basicSnapshot.DomainName, _when, machineUser, machinePassword, basicSnapshot.MachinePDC);
                        if (basicSnapshot == null)
                        {
                            LANDETROLog.LogError("Cannot load domain snapshot for {0}", basicDomainName);
                            return null;
                        }
                        // The copy gets this machine's name and is kept per machine, so later
                        // changes do not alter the snapshot on the shelf.
                        basicSnapshot = basicSnapshot.Copy(); // so not to mess the shelf.
                        basicSnapshot.MachineName = _machineName;
                        currentSnapshotLibrary[_machineName] = basicSnapshot;
                        LANDETROLog.LogInfo("Filled basic DC snapshot for {0}", _machineName);
                    }
                }
                else
                {
                    basicSnapshot = (AccountSnapshot)currentSnapshotLibrary[_machineName];
                    isDomain = basicSnapshot.IsDomainSnapshot;
                }
                // Find out what domain is passed here...see how it matches the local snapshot domain
                resultSnapshot = basicSnapshot;
                // Switches to the domain snapshot for _when only when the user's domain is the
                // machine's own domain; any other domain keeps the basic snapshot.
                if (!string.IsNullOrEmpty(_domain) && basicSnapshot.DomainName == _domain)
                {
                    resultSnapshot = GetDomainSnapshot(_domain, _when, machineUser, machinePassword, basicSnapshot.MachinePDC);
                    LANDETROLog.LogInfo("Working snapshot for {0} is for domain for {1}", _machineName, _domain);
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: error getting the working snapshot for user {0} on machine {1}, error: {2}", _userName, _machineName, ex.Message);
            }
            // null when an exception occurred before the basic snapshot was assigned.
            return resultSnapshot;
        }
    }
}
