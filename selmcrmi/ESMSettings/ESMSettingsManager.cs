using System.Collections.Generic;
using System.IO;
using selmcrmi.ComputersSettings;
using selmcrmi.ESMSettings.Data;

namespace selmcrmi.ESMSettings
{
    /// <summary>
    /// What a confirmation callback of an import answers.
    /// </summary>
    public enum ActionType
    {
        Continue
    }

    /// <summary>
    /// Reads the settings of another installation's data folder, or of an exported settings file,
    /// for an import (ConfigMgr.MergeObjects), and adjusts the licence types of the imported
    /// computers to the licence key.
    /// </summary>
    public static class ESMSettingsManager
    {
        /// <summary>
        /// The product version of the data folder ("11.1", see ProductVersion); "" when it has none.
        /// </summary>
        public static string GetVersionFromDataFolder(string folder)
        {
            ProductVersion version = ProductVersion.FromDataFolder(folder);
            return version != null ? version.ToString() : "";
        }

        /// <summary>
        /// The major version of the product of the data folder ("11"); "" when it has none.
        /// </summary>
        public static string GetMajorVersionFromDataFolder(string folder)
        {
            ProductVersion version = ProductVersion.FromDataFolder(folder);
            return version != null ? version.Major : "";
        }

        /// <summary>
        /// Every settings object of the data folder's settings store (Settings\*.xml), children
        /// included, keyed by path; null when the folder has no settings store.
        /// </summary>
        public static Dictionary<string, DObj> LoadObjectsListFromFolder(string folder)
        {
            string settings = Path.Combine(folder, "Settings");
            if (!Directory.Exists(settings))
                return null;
            Dictionary<string, DObj> objs = new Dictionary<string, DObj>();
            foreach (string file in Directory.GetFiles(settings, "*.xml"))
                foreach (KeyValuePair<string, DObj> obj in ConfigMgr.LoadObjects(file))
                    objs[obj.Key] = obj.Value;
            return objs;
        }

        /// <summary>
        /// The settings objects of a settings file (one or more objects, as ConfigMgr writes them);
        /// null when there is no such file.
        /// </summary>
        public static Dictionary<string, DObj> LoadObjectsList(string file)
        {
            return File.Exists(file) ? ConfigMgr.LoadObjects(file) : null;
        }

        /// <summary>
        /// The licence key stored in the data folder (toolcfg_licensing.xml); "" when there is none.
        /// </summary>
        public static string LoadLicenseKey(string folder)
        {
            DObj licensing;
            ConfigMgr.LoadObjects(Path.Combine(folder, Path.GetFileName(Licensing.FileName))).TryGetValue("Licensing", out licensing);
            return licensing != null ? licensing.Get("LicenseKey", "") : "";
        }

        /// <summary>
        /// Gives settings imported from a version without licence types the default ones: every
        /// computer takes its group's type, and the groups are workstations under a key that tells
        /// servers and workstations apart (is82Key), servers under an older key, which licenses
        /// every computer alike.
        /// </summary>
        public static void AdjustServerFlagsAfterImport(bool is82Key)
        {
            ComputersManager manager = new ComputersManager();
            foreach (ComputerGroupInfo group in ComputersManager.GetGroups())
            {
                group.IsServer = !is82Key;
                manager.UpdateGroup(group);
            }
            foreach (ComputerInfo computer in manager.GetAllComputers())
            {
                computer.InheritIsServer = true;
                manager.UpdateComputer(computer);
            }
        }

        /// <summary>
        /// Licenses computers as servers, one after the other, until no more than
        /// workstationsAllowed workstations are left.
        /// </summary>
        public static void WorkstationsToServers(int workstationsAllowed)
        {
            ComputersManager manager = new ComputersManager();
            foreach (ComputerInfo computer in manager.GetAllComputers())
            {
                if (ComputerTypes.WorkstationsCount <= workstationsAllowed)
                    return;
                computer.InheritIsServer = false;
                computer.IsServer = true;
                manager.UpdateComputer(computer);
            }
        }
    }
}
