using System;
using System.Collections.Generic;

namespace selmcrmi.ProfilesSettings
{
    /// <summary>
    /// The kinds of event source the legacy profiles were made for.
    /// </summary>
    public enum ProfileType
    {
        WindowsEvent,
        Mssql,
        Snmp,
        Oracle,
        Syslog,
        W3C
    }

    /// <summary>
    /// A folder of legacy profiles of one kind.
    /// </summary>
    public class ProfileFolder
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int Priority { get; set; }
        public ProfileType Type { get; set; }
    }

    /// <summary>
    /// A legacy profile: a set of rules (RulesSettings.RulesManager) in a profile folder.
    /// </summary>
    public class Profile
    {
        public Guid Id { get; set; }
        public Guid FolderId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Priority { get; set; }
    }

    /// <summary>
    /// The profiles settings: "ESM Settings.Profiles" holds ArchiveUnclassified (whether events
    /// that no rule classifies are kept in the database; true by default) and the legacy profiles
    /// that importsettings turns into rule folders, "ESM Settings.Profile Folders" and
    /// "ESM Settings.Profiles.Items" (one child per id with the properties of ProfileFolder,
    /// Profile).
    /// </summary>
    public class ProfilesManager
    {
        public static bool ArchiveUnclassified()
        {
            return ConfigMgr.GetObject("ESM Settings.Profiles").Get("ArchiveUnclassified", true);
        }

        public List<ProfileFolder> GetProfileFoldersByType(ProfileType type)
        {
            return Load<ProfileFolder>("ESM Settings.Profile Folders").FindAll(f => f.Type == type);
        }

        public List<Profile> GetProfiles(Guid folderId)
        {
            return Load<Profile>("ESM Settings.Profiles.Items").FindAll(p => p.FolderId == folderId);
        }

        internal static List<T> Load<T>(string path) where T : new()
        {
            List<T> items = new List<T>();
            foreach (KeyValuePair<string, DObj> child in ConfigMgr.GetObject(path).Objs)
            {
                T item = new T();
                typeof(T).GetProperty("Id").SetValue(item, new Guid(child.Key), null);
                DObjMapper.Read(child.Value, item);
                items.Add(item);
            }
            return items;
        }
    }
}
