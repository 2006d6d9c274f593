using System;
using System.Collections.Generic;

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
        }

        public Guid Id { get; set; }
        public Guid ParentId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Priority { get; set; }
        public List<RuleFolder> SubFolders { get; private set; }
    }

    /// <summary>
    /// The rule folders: settings object "ESM Settings.Rule Folders", one child per folder keyed
    /// by its id with the values Name, Description, Priority and ParentId. Until folders are
    /// stored, the tree is the root "All rules" with one folder per kind of event source, with
    /// ids fixed so that every program names them alike.
    /// </summary>
    public static class RulesConfig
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

        /// <summary>
        /// The top folders by name, each with its subfolders; the first is the root.
        /// </summary>
        public static Dictionary<string, RuleFolder> RuleFoldersTree
        {
            get
            {
                List<RuleFolder> folders = new List<RuleFolder>();
                foreach (KeyValuePair<string, DObj> child in ConfigMgr.GetObject("ESM Settings.Rule Folders").Objs)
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
    }
}
