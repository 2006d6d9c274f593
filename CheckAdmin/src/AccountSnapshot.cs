using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using selmcrmi;

namespace CheckAdmin
{
    /// <summary>
    /// The administrators of a machine (its local groups) or of a domain (the groups of its
    /// controller) at a time: the admin groups with their members (SnapshotObjects), the domain
    /// groups that are local administrators, and where and when it was taken. Snapshots sort newer
    /// first. A snapshot is read from the machine through netapi32.dll, kept up to date by the
    /// group membership events of the machine (ProcessEvent) and saved to
    /// DataFolder_OperationalEVTScanData: MACHINE.lcsp for a machine, yyyyMMddHHmmss_DOMAIN.dmsp for
    /// a domain, as lines "name=value", then "group=NAME|member|member..." and "user=NAME".
    /// </summary>
    public class AccountSnapshot : IComparable<AccountSnapshot>
    {
        /// <summary>
        /// The groups whose members are administrators: of a machine, of a domain.
        /// </summary>
        private static readonly string[] LOCAL_ADMIN_GROUPS = { "ADMINISTRATORS" };
        private static readonly string[] DOMAIN_ADMIN_GROUPS = { "ADMINISTRATORS", "DOMAIN ADMINS", "ENTERPRISE ADMINS" };

        /// <summary>Member added to a global, local, universal group (Windows 2003 and later ids).</summary>
        private static readonly uint[] MEMBER_ADDED_EVENTS = { 632, 636, 660, 4728, 4732, 4756 };
        private static readonly uint[] MEMBER_REMOVED_EVENTS = { 633, 637, 661, 4729, 4733, 4757 };

        private static readonly Regex RelExtTag = new Regex("%@(\\d+)@(.*?)~\\1~%", RegexOptions.Singleline);

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetLocalGroupGetMembers(string serverName, string groupName, int level, out IntPtr buffer,
            int prefMaxLen, out int entriesRead, out int totalEntries, IntPtr resumeHandle);

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetGroupGetUsers(string serverName, string groupName, int level, out IntPtr buffer,
            int prefMaxLen, out int entriesRead, out int totalEntries, IntPtr resumeHandle);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buffer);

        private SnapshotObjects objects = new SnapshotObjects();

        public AccountSnapshot()
        {
            DomainGroupsWhichAreLocalAdmins = new List<string>();
            TimeStamp = DateTime.Now;
        }

        /// <summary>
        /// An empty snapshot of that time, to look snapshots up by time.
        /// </summary>
        public AccountSnapshot(DateTime timeStamp) : this()
        {
            TimeStamp = timeStamp;
        }

        /// <summary>
        /// The snapshot of a machine, not loaded yet: its domain and the domain's controller are
        /// looked up, and a domain controller's snapshot is that of its domain.
        /// </summary>
        public AccountSnapshot(string machineName, string userName, string password) : this()
        {
            MachineName = machineName.ToUpperInvariant();
            UserName = userName;
            Password = password;
            MachineDomainObject machineDomainObject = new MachineDomainObject(MachineName, true, userName, password);
            DomainName = machineDomainObject.Domain;
            MachinePDC = machineDomainObject.PDC;
            IsDomainSnapshot = machineDomainObject.IsPDC;
        }

        public string MachineName { get; set; }
        public string DomainName { get; set; }
        public string MachinePDC { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public DateTime TimeStamp { get; set; }
        public bool IsDomainSnapshot { get; set; }

        /// <summary>
        /// Changed by events since it was loaded or saved.
        /// </summary>
        public bool IsSnapshotChanged { get; private set; }

        /// <summary>
        /// The domain groups that are members of the machine's administrators.
        /// </summary>
        public List<string> DomainGroupsWhichAreLocalAdmins { get; private set; }

        private string[] AdminGroups
        {
            get { return IsDomainSnapshot ? DOMAIN_ADMIN_GROUPS : LOCAL_ADMIN_GROUPS; }
        }

        public int CompareTo(AccountSnapshot other)
        {
            return other.TimeStamp.CompareTo(TimeStamp);
        }

        /// <summary>
        /// Whether the account (DOMAIN\USER) is a member of an admin group, directly or through
        /// the groups it holds.
        /// </summary>
        public bool IsAdmin(string userName)
        {
            userName = userName.ToUpperInvariant();
            foreach (string group in AdminGroups)
            {
                if (IsMember(userName, group, new List<string>()))
                    return true;
            }
            return false;
        }

        private bool IsMember(string account, string groupName, List<string> seen)
        {
            GroupAccount group = objects.GetAccountObject(groupName) as GroupAccount;
            if (group == null || seen.Contains(groupName))
                return false;
            seen.Add(groupName);
            foreach (string member in group.GetMemberNames())
            {
                if (member == account || IsMember(account, member, seen))
                    return true;
                // A member group is named with or without its domain.
                int slash = member.IndexOf('\\');
                if (slash >= 0 && IsMember(account, member.Substring(slash + 1), seen))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Applies a group membership event (relExtTags: the event's values by position, as
        /// ExtTagsMgr.RecomposeExtTags gives them; 1 member name, 2 member SID, 3 group name):
        /// the member is added to or removed from the group. False for other events.
        /// </summary>
        public bool ProcessEvent(uint eventID, string relExtTags, DateTime when)
        {
            bool added = Array.IndexOf(MEMBER_ADDED_EVENTS, eventID) >= 0;
            if (!added && Array.IndexOf(MEMBER_REMOVED_EVENTS, eventID) < 0)
                return false;

            Dictionary<int, string> tags = new Dictionary<int, string>();
            foreach (Match match in RelExtTag.Matches(relExtTags ?? ""))
                tags[int.Parse(match.Groups[1].Value)] = match.Groups[2].Value.Trim();
            string member = tags.ContainsKey(1) && tags[1] != "-" && tags[1] != "" ? tags[1] : (tags.ContainsKey(2) ? tags[2] : "");
            if (member == "" || !tags.ContainsKey(3))
            {
                LANDETROLog.LogWarning("Event {0} on {1} names no member or group", eventID, MachineName);
                return false;
            }
            member = member.ToUpperInvariant();
            string groupName = tags[3].ToUpperInvariant();

            GroupAccount group = objects.GetAccountObject(groupName) as GroupAccount;
            if (group == null)
            {
                group = new GroupAccount(groupName, "", IsDomainSnapshot ? LocationType.domainAccount : LocationType.localAccount);
                objects.AddGroupAccount(group);
            }
            if (added)
                group.AddMember(member);
            else
                group.RemoveMember(member);
            LANDETROLog.LogInfo("{0} {1} {2} group {3} on {4} at {5}", added ? "Added" : "Removed", member, added ? "to" : "from",
                groupName, MachineName, when.ToString("G"));
            TimeStamp = when;
            IsSnapshotChanged = true;
            return true;
        }

        /// <summary>
        /// Reads the admin groups from the machine (a domain snapshot: from the domain
        /// controller); false when the machine does not answer.
        /// </summary>
        public bool LoadSnapshotFromMachine()
        {
            SnapshotObjects loaded = new SnapshotObjects();
            foreach (string groupName in AdminGroups)
            {
                IntPtr buffer;
                int read, total;
                int rc = IsDomainSnapshot
                    ? NetGroupGetUsers(MachineName, groupName, 0, out buffer, -1, out read, out total, IntPtr.Zero)
                    : NetLocalGroupGetMembers(MachineName, groupName, 3, out buffer, -1, out read, out total, IntPtr.Zero);
                if (rc != 0)
                {
                    LANDETROLog.LogError("Cannot read group {0} of {1}, error {2}", groupName, MachineName, rc);
                    return false;
                }
                GroupAccount group = new GroupAccount(groupName, "", IsDomainSnapshot ? LocationType.domainAccount : LocationType.localAccount);
                // Both structures start with the member's name (DOMAIN\NAME for local groups).
                for (int i = 0; i < read; i++)
                    group.AddMember(Marshal.PtrToStringUni(Marshal.ReadIntPtr(buffer, i * IntPtr.Size)).ToUpperInvariant());
                NetApiBufferFree(buffer);
                loaded.AddGroupAccount(group);
            }
            objects = loaded;
            DomainGroupsWhichAreLocalAdmins.Clear();
            if (!string.IsNullOrEmpty(DomainName))
            {
                foreach (string member in ((GroupAccount)objects.GetAccountObject("ADMINISTRATORS")).GetMemberNames())
                {
                    if (member.StartsWith(DomainName + "\\"))
                        DomainGroupsWhichAreLocalAdmins.Add(member);
                }
            }
            TimeStamp = DateTime.Now;
            IsSnapshotChanged = true;
            return true;
        }

        /// <summary>
        /// 1 when the admin groups on the machine differ from the snapshot's, 0 when not, -1 when
        /// they cannot be read.
        /// </summary>
        public int HasSnapshotChanged(DateTime since)
        {
            AccountSnapshot current = Copy();
            if (!current.LoadSnapshotFromMachine())
                return -1;
            return current.ToText(false) != ToText(false) ? 1 : 0;
        }

        /// <summary>
        /// A snapshot of this domain snapshot's time whose administrators are the members of the
        /// given groups.
        /// </summary>
        public AccountSnapshot GetSnapshotFromGroups(List<string> groups)
        {
            AccountSnapshot result = new AccountSnapshot(TimeStamp) { MachineName = MachineName, DomainName = DomainName, MachinePDC = MachinePDC };
            GroupAccount admins = new GroupAccount("ADMINISTRATORS", "", LocationType.localAccount);
            foreach (string group in groups)
            {
                admins.AddMember(group.ToUpperInvariant());
                Account account = objects.GetAccountObject(group.Substring(group.IndexOf('\\') + 1).ToUpperInvariant());
                if (account != null)
                    result.objects.AddGroupAccount(account.Clone());
            }
            result.objects.AddGroupAccount(admins);
            result.DomainGroupsWhichAreLocalAdmins.AddRange(groups);
            return result;
        }

        public bool CheckListOfDomainGroupsWhichAreAdmins(List<string> groups)
        {
            return groups.Count == DomainGroupsWhichAreLocalAdmins.Count && groups.TrueForAll(g => DomainGroupsWhichAreLocalAdmins.Contains(g));
        }

        /// <summary>
        /// Drops the user accounts, keeping the groups and their member names.
        /// </summary>
        public void RemoveFullInfoUsersFromSnapshot()
        {
            SnapshotObjects groupsOnly = new SnapshotObjects();
            foreach (GroupAccount group in objects.Groups)
                groupsOnly.AddGroupAccount(group);
            objects = groupsOnly;
        }

        public AccountSnapshot Copy()
        {
            AccountSnapshot copy = (AccountSnapshot)MemberwiseClone();
            copy.objects = objects.Clone();
            copy.DomainGroupsWhichAreLocalAdmins = new List<string>(DomainGroupsWhichAreLocalAdmins);
            return copy;
        }

        /// <summary>
        /// Saves to path, or where null to the snapshot's own file.
        /// </summary>
        public bool SaveToDisk(string path)
        {
            try
            {
                if (path == null)
                {
                    path = IsDomainSnapshot
                        ? string.Format(AdminChecker.DOMAIN_ADMINS_FILE_NAME_TEMPLATE, TimeStamp.ToString(AdminChecker.TIMESTAMP_TEMPLATE), DomainName)
                        : string.Format(AdminChecker.MACHINE_FILE_NAME_TEMPLATE, MachineName);
                    Directory.CreateDirectory(Config.DataFolder_OperationalEVTScanData);
                    path = Config.DataFolder_OperationalEVTScanData + "\\" + path;
                }
                File.WriteAllText(path, ToText(true));
                IsSnapshotChanged = false;
                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: cannot save snapshot of {0} to {1}: {2}", MachineName, path, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Loads a saved snapshot: only its header (names, time), or also its groups (with their
        /// members when withMembers). False when the file is missing or unreadable.
        /// </summary>
        public bool LoadSnapshotFromDisk(string path, bool headerOnly, bool withMembers)
        {
            if (!File.Exists(path))
                return false;
            try
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int eq = line.IndexOf('=');
                    if (eq < 0)
                        continue;
                    string name = line.Substring(0, eq);
                    string[] values = line.Substring(eq + 1).Split('|');
                    if (headerOnly && (name == "group" || name == "user"))
                        break;
                    switch (name)
                    {
                        case "machine": MachineName = values[0]; break;
                        case "domain": DomainName = values[0] == "" ? null : values[0]; break;
                        case "pdc": MachinePDC = values[0] == "" ? null : values[0]; break;
                        case "timestamp": TimeStamp = DateTime.ParseExact(values[0], AdminChecker.TIMESTAMP_TEMPLATE, CultureInfo.InvariantCulture); break;
                        case "isdomain": IsDomainSnapshot = values[0] == "1"; break;
                        case "domaingroups":
                            DomainGroupsWhichAreLocalAdmins.Clear();
                            DomainGroupsWhichAreLocalAdmins.AddRange(Array.FindAll(values, v => v != ""));
                            break;
                        case "group":
                            GroupAccount group = new GroupAccount(values[0], "", IsDomainSnapshot ? LocationType.domainAccount : LocationType.localAccount);
                            for (int i = 1; withMembers && i < values.Length; i++)
                                group.AddMember(values[i]);
                            objects.AddGroupAccount(group);
                            break;
                        case "user":
                            objects.AddUserAccount(new UserAccount(values[0], "", IsDomainSnapshot ? LocationType.domainAccount : LocationType.localAccount));
                            break;
                    }
                }
                IsSnapshotChanged = false;
                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: cannot load snapshot from {0}: {1}", path, ex.Message);
                return false;
            }
        }

        private string ToText(bool withHeader)
        {
            StringBuilder text = new StringBuilder();
            if (withHeader)
            {
                text.AppendLine("machine=" + MachineName);
                text.AppendLine("domain=" + DomainName);
                text.AppendLine("pdc=" + MachinePDC);
                text.AppendLine("timestamp=" + TimeStamp.ToString(AdminChecker.TIMESTAMP_TEMPLATE));
                text.AppendLine("isdomain=" + (IsDomainSnapshot ? "1" : "0"));
                text.AppendLine("domaingroups=" + string.Join("|", DomainGroupsWhichAreLocalAdmins.ToArray()));
            }
            List<GroupAccount> groups = objects.Groups;
            groups.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
            foreach (GroupAccount group in groups)
            {
                List<string> members = group.GetMemberNames();
                members.Sort(string.CompareOrdinal);
                members.Insert(0, group.Name);
                text.AppendLine("group=" + string.Join("|", members.ToArray()));
            }
            return text.ToString();
        }
    }
}
