using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace selmcrmi.RulesConfig
{
    /// <summary>
    /// A folder of event processing rules (a profile); the event sources name the folders that
    /// process their events.
    /// </summary>
    public class RuleFolder
    {
        public RuleFolder()
        {
            Id = Guid.NewGuid();
            Name = "";
            Description = "";
            SubFolders = new List<RuleFolder>();
            Rules = new List<Rule>();
        }

        public Guid Id { get; set; }
        public Guid ParentId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Priority { get; set; }
        public List<RuleFolder> SubFolders { get; private set; }

        /// <summary>The rules of the folder, as SaveSingleFolder stores them.</summary>
        public List<Rule> Rules { get; private set; }
    }

    /// <summary>
    /// The rule folders: settings object "ESM Settings.Rule Folders", one child per folder keyed
    /// by its id with the values Name, Description, Priority and ParentId. Until folders are
    /// stored, the tree is the root "All rules" with one folder per kind of event source, with
    /// ids fixed so that every program names them alike.
    /// </summary>
    public static partial class RulesConfig
    {
        public const string FOLDER_WINDOWS = "Windows Events";
        public const string FOLDER_SQL = "SQL Server Audit";
        public const string FOLDER_SNMP = "SNMP Traps";
        public const string FOLDER_ORACLE = "Oracle Audit";
        public const string FOLDER_SYSLOG = "Syslog Messages";
        public const string FOLDER_TEXT = "Text Logs";

        public static readonly List<string> DEFAULT_FOLDERS = new List<string> {
            FOLDER_WINDOWS, FOLDER_SQL, FOLDER_SNMP, FOLDER_ORACLE, FOLDER_SYSLOG, FOLDER_TEXT };

        private static readonly Guid RootId = new Guid("3b7c1e52-8d0a-4f6e-9a41-5c2d7e8f0a10");

        private const string FoldersPath = "ESM Settings.Rule Folders";
        private const string RulesPath = "ESM Settings.Rules";

        private static List<RuleFolder> ruleFolders;
        private static List<Rule> rules;

        /// <summary>
        /// The folders, as read on first use; SaveRulesFolders stores the list as it is.
        /// </summary>
        public static List<RuleFolder> RuleFolders
        {
            get { return ruleFolders ?? (ruleFolders = LoadFolders()); }
        }

        /// <summary>
        /// The rules of every folder, as read on first use; SaveRulesFolders stores the list as
        /// it is.
        /// </summary>
        public static List<Rule> Rules
        {
            get { return rules ?? (rules = LoadRules()); }
        }

        /// <summary>
        /// The top folders by name, each with its subfolders; the first is the root.
        /// </summary>
        public static Dictionary<string, RuleFolder> RuleFoldersTree
        {
            get
            {
                List<RuleFolder> folders = LoadFolders();
                Dictionary<string, RuleFolder> tree = new Dictionary<string, RuleFolder>();
                foreach (RuleFolder folder in folders)
                {
                    RuleFolder parent = folders.Find(f => f.Id == folder.ParentId);
                    if (parent != null)
                        parent.SubFolders.Add(folder);
                    else
                        tree[folder.Name] = folder;
                }
                return tree;
            }
        }

        private static List<RuleFolder> LoadFolders()
        {
            List<RuleFolder> folders = new List<RuleFolder>();
            foreach (KeyValuePair<string, DObj> child in ConfigMgr.GetObject(FoldersPath).Objs)
                folders.Add(new RuleFolder {
                    Id = new Guid(child.Key),
                    Name = child.Value.Get("Name", ""),
                    Description = child.Value.Get("Description", ""),
                    Priority = child.Value.Get("Priority", 0),
                    ParentId = child.Value.Get("ParentId", Guid.Empty) });
            if (folders.Count == 0)
            {
                folders.Add(new RuleFolder { Id = RootId, Name = "All rules" });
                for (int i = 0; i < DEFAULT_FOLDERS.Count; i++)
                    folders.Add(new RuleFolder { Id = new Guid(RootId.ToString().Substring(0, 34) + (i + 11)), Name = DEFAULT_FOLDERS[i], ParentId = RootId, Priority = i });
            }
            return folders;
        }

        private static List<Rule> LoadRules()
        {
            List<Rule> loaded = new List<Rule>();
            XmlSerializer serializer = new XmlSerializer(typeof(Rule));
            foreach (DObj child in ConfigMgr.GetObject(RulesPath).Objs.Values)
                loaded.Add((Rule)serializer.Deserialize(new StringReader(child.Get("Xml", ""))));
            return loaded;
        }

        /// <summary>
        /// Writes RuleFolders (one child per folder: Name, Description, Priority, ParentId) and
        /// Rules (one child per rule: Xml) in place of the stored ones, and raises
        /// ConfigMgr.LastEventProcessingRulesChange.
        /// </summary>
        public static void SaveRulesFolders()
        {
            DObj folders = ConfigMgr.GetObject(FoldersPath);
            folders.Objs.Clear();
            folders.MarkModified();
            foreach (RuleFolder folder in RuleFolders)
            {
                DObj obj = folders.GetObj(folder.Id.ToString());
                obj.Set("Name", folder.Name);
                obj.Set("Description", folder.Description);
                obj.Set("Priority", folder.Priority);
                obj.Set("ParentId", folder.ParentId);
            }
            DObj stored = ConfigMgr.GetObject(RulesPath);
            stored.Objs.Clear();
            stored.MarkModified();
            XmlSerializer serializer = new XmlSerializer(typeof(Rule));
            foreach (Rule rule in Rules)
            {
                StringWriter xml = new StringWriter();
                serializer.Serialize(xml, rule);
                stored.GetObj(rule.Id.ToString()).Set("Xml", xml.ToString());
            }
            ConfigMgr.FlushSettings();
            ConfigMgr.LastEventProcessingRulesChange = DateTime.Now;
        }

        /// <summary>
        /// Stores the folder (a new one or in place of the one with its id) with its rules.
        /// </summary>
        public static void SaveSingleFolder(RuleFolder folder)
        {
            RuleFolders.RemoveAll(f => f.Id == folder.Id);
            RuleFolders.Add(folder);
            foreach (Rule rule in folder.Rules)
            {
                rule.FolderId = folder.Id;
                Rules.RemoveAll(r => r.Id == rule.Id);
                Rules.Add(rule);
            }
            SaveRulesFolders();
        }

        /// <summary>
        /// Stores the rule, a new one or in place of the one with its id.
        /// </summary>
        public static void SaveRule(Rule rule)
        {
            Rules.RemoveAll(r => r.Id == rule.Id);
            Rules.Add(rule);
            SaveRulesFolders();
        }

        public static List<RuleFolder> GetFoldersFromIds(List<Guid> ids)
        {
            return RuleFolders.FindAll(f => ids.Contains(f.Id));
        }

        /// <summary>
        /// The folder's name after those of its parents, separated by '\' ("All rules\Windows
        /// Events\Logons"); "" for an unknown id.
        /// </summary>
        public static string GetFullFolderName(Guid id)
        {
            RuleFolder folder = RuleFolders.Find(f => f.Id == id);
            if (folder == null)
                return "";
            string parent = GetFullFolderName(folder.ParentId);
            return parent.Length > 0 ? parent + "\\" + folder.Name : folder.Name;
        }

        /// <summary>
        /// Guid.Empty when no folder has that full name.
        /// </summary>
        public static Guid FolderIdFromFullName(string fullName)
        {
            RuleFolder folder = RuleFolders.Find(f => GetFullFolderName(f.Id) == fullName);
            return folder != null ? folder.Id : Guid.Empty;
        }

        /// <summary>
        /// The rules, read anew from the settings, of the given folders (with includeSubFolders
        /// those of their subfolders too) that take events of the log format, enabled ones only
        /// unless includeDisabled, ordered by the priority of their folder, then their own.
        /// </summary>
        public static List<Rule> GetRulesForLogFormat(List<Guid> folderIds, string logFormat, bool includeDisabled, bool includeSubFolders)
        {
            List<RuleFolder> folders = LoadFolders();
            List<Guid> ids = new List<Guid>(folderIds);
            for (int i = 0; includeSubFolders && i < ids.Count; i++)
                foreach (RuleFolder sub in folders.FindAll(f => f.ParentId == ids[i] && !ids.Contains(f.Id)))
                    ids.Add(sub.Id);

            List<Rule> found = LoadRules().FindAll(r => ids.Contains(r.FolderId) && (includeDisabled || r.Enabled)
                && r.LogFormats.Exists(f => string.Compare(f, logFormat, true) == 0));
            Func<Rule, int> folderPriority = r => { RuleFolder f = folders.Find(x => x.Id == r.FolderId); return f != null ? f.Priority : 0; };
            found.Sort((a, b) => folderPriority(a) != folderPriority(b) ? folderPriority(a).CompareTo(folderPriority(b)) : a.Priority.CompareTo(b.Priority));
            return found;
        }
    }
}
