using System;
using System.Collections.Generic;
using System.Threading;

namespace selmcrmi.ComputersSettings
{
    /// <summary>
    /// The computers whose events are collected and their groups: settings objects
    /// "ESM Settings.Computers" and "ESM Settings.Computer Groups", one child per computer or group
    /// keyed by its id, with one value per property of ComputerInfo or ComputerGroupInfo (a
    /// computer's GroupId names its group). "ESM Settings.Computers Sync" holds the domain
    /// synchronization options. Every change is written at once.
    /// </summary>
    public class ComputersManager
    {
        public const string ComputersPath = "ESM Settings.Computers";
        public const string GroupsPath = "ESM Settings.Computer Groups";
        private const string SyncPath = "ESM Settings.Computers Sync";

        // Pages read the settings on worker threads while dialogs change them.
        private static readonly object s_lock = new object();

        private static DObj Computers
        {
            get { return ConfigMgr.GetObject(ComputersPath); }
        }

        private static DObj Groups
        {
            get { return ConfigMgr.GetObject(GroupsPath); }
        }

        private static DObj Sync
        {
            get { return ConfigMgr.GetObject(SyncPath); }
        }

        private static List<T> Load<T>(DObj parent, Predicate<T> match) where T : EventSourceSettings, new()
        {
            List<T> items = new List<T>();
            lock (s_lock)
            {
                foreach (KeyValuePair<string, DObj> child in parent.Objs)
                {
                    T item = new T();
                    item.Id = new Guid(child.Key);
                    DObjMapper.Read(child.Value, item);
                    if (match == null || match(item))
                        items.Add(item);
                }
            }
            return items;
        }

        private static void Store(DObj parent, EventSourceSettings item)
        {
            lock (s_lock)
            {
                if (item.Id == Guid.Empty)
                    item.Id = Guid.NewGuid();
                DObjMapper.Write(item, parent.GetObj(item.Id.ToString()));
                ConfigMgr.FlushSettings();
            }
        }

        private static void Remove(DObj parent, Guid id)
        {
            lock (s_lock)
            {
                if (parent.Objs.Remove(id.ToString()))
                {
                    parent.MarkModified();
                    ConfigMgr.FlushSettings();
                }
            }
        }

        public List<ComputerInfo> GetAllComputers()
        {
            return Load<ComputerInfo>(Computers, null);
        }

        public List<ComputerInfo> GetComputers(Guid groupId)
        {
            return Load<ComputerInfo>(Computers, c => c.GroupId == groupId);
        }

        public ComputerInfo GetComputerById(Guid id)
        {
            return Load<ComputerInfo>(Computers, c => c.Id == id).Find(c => true);
        }

        /// <summary>
        /// The computer of that name, the case of the letters aside; null when there is none.
        /// </summary>
        public ComputerInfo GetComputerByName(string name)
        {
            return Load<ComputerInfo>(Computers, c => string.Compare(c.Name, name, StringComparison.OrdinalIgnoreCase) == 0).Find(c => true);
        }

        public bool HasComputers()
        {
            return Computers.Objs.Count > 0;
        }

        /// <summary>
        /// Stores a new computer; one without an id gets a new one.
        /// </summary>
        public void AddComputer(ComputerInfo computer)
        {
            Store(Computers, computer);
        }

        public void UpdateComputer(ComputerInfo computer)
        {
            Store(Computers, computer);
        }

        public void DeleteComputer(Guid id)
        {
            Remove(Computers, id);
        }

        public static List<ComputerGroupInfo> GetGroups()
        {
            return Load<ComputerGroupInfo>(Groups, null);
        }

        public List<ComputerGroupInfo> GetComputersGroups()
        {
            return GetGroups();
        }

        public ComputerGroupInfo GetGroup(Guid id)
        {
            return Load<ComputerGroupInfo>(Groups, g => g.Id == id).Find(g => true);
        }

        public ComputerGroupInfo GetGroupByName(string name)
        {
            return Load<ComputerGroupInfo>(Groups, g => string.Compare(g.Name, name, StringComparison.OrdinalIgnoreCase) == 0).Find(g => true);
        }

        public void AddGroup(ComputerGroupInfo group)
        {
            Store(Groups, group);
        }

        public void UpdateGroup(ComputerGroupInfo group)
        {
            Store(Groups, group);
        }

        /// <summary>
        /// Deletes the group and the computers in it.
        /// </summary>
        public void DeleteGroup(Guid id)
        {
            foreach (ComputerInfo computer in GetComputers(id))
                DeleteComputer(computer.Id);
            Remove(Groups, id);
        }

        /// <summary>
        /// Minutes between two domain synchronizations.
        /// </summary>
        public static int SyncInterval
        {
            get { return Sync.Get("SyncInterval", 60); }
            set { Sync.Set("SyncInterval", value); ConfigMgr.FlushSettings(); }
        }

        /// <summary>
        /// Whether the administrator gets a mail about each synchronization.
        /// </summary>
        public static bool SyncEmailNotification
        {
            get { return Sync.Get("SyncEmailNotification", false); }
            set { Sync.Set("SyncEmailNotification", value); ConfigMgr.FlushSettings(); }
        }

        /// <summary>
        /// Names of the machines the synchronization never adds; a copy, stored when set.
        /// </summary>
        public static List<string> ExcludedComputers
        {
            get { return new List<string>(Sync.Get("ExcludedComputers", "").Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries)); }
            set { Sync.Set("ExcludedComputers", string.Join("|", value.ToArray())); }
        }

        public static void SaveExcludedComputers()
        {
            ConfigMgr.FlushSettings();
        }

        /// <summary>
        /// The audit checks the computer runs (its own or, inheriting, its group's; none while
        /// they are disabled); null for an unknown computer.
        /// </summary>
        public static List<string> GetChecksForComputer(string name)
        {
            ComputersManager manager = new ComputersManager();
            ComputerInfo computer = manager.GetComputerByName(name);
            if (computer == null)
                return null;
            EventSourceSettings settings = computer.InheritChecks ? (EventSourceSettings)manager.GetGroup(computer.GroupId) : computer;
            return settings != null && settings.ChecksEnabled ? new List<string>(settings.Checks) : new List<string>();
        }

        /// <summary>
        /// The names (lower case) of the computers whose syslog messages are taken (enabled, in an
        /// enabled group, processing syslog by their own or their group's settings) and of the
        /// others.
        /// </summary>
        public static void GetBlackWhiteListForSyslog(ref List<string> whiteList, ref List<string> blackList)
        {
            ComputersManager manager = new ComputersManager();
            foreach (ComputerInfo computer in manager.GetAllComputers())
            {
                ComputerGroupInfo group = manager.GetGroup(computer.GroupId);
                bool takes = computer.Enabled && group != null && group.Enabled
                    && (computer.SyslogInheritSettings ? group.SyslogProcessEvents : computer.SyslogProcessEvents);
                (takes ? whiteList : blackList).Add(computer.Name.ToLowerInvariant());
            }
        }
    }

    /// <summary>
    /// Keeps a program's view of the event sources current while another program (the domain
    /// synchronization of the service) changes them: once started, the computers and groups are
    /// read again from their files whenever ConfigMgr.LastEventSourcesChange moves.
    /// </summary>
    public static class ComputerSync
    {
        private static Timer s_timer;
        private static DateTime s_lastChange;

        public static void StartWatch()
        {
            lock (typeof(ComputerSync))
            {
                if (s_timer != null)
                    return;
                s_lastChange = ConfigMgr.LastEventSourcesChange;
                s_timer = new Timer(CheckForChange, null, 5000, 5000);
            }
        }

        private static void CheckForChange(object state)
        {
            DateTime change = ConfigMgr.LastEventSourcesChange;
            if (change == s_lastChange)
                return;
            s_lastChange = change;
            ConfigMgr.RefreshObject(ComputersManager.ComputersPath);
            ConfigMgr.RefreshObject(ComputersManager.GroupsPath);
        }
    }
}
