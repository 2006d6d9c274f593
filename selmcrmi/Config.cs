using System;
using System.IO;

namespace selmcrmi
{
    /// <summary>
    /// Folders and installation values. The home folder is the folder of the assemblies; the data
    /// folder is Data under it.
    /// </summary>
    public static class Config
    {
        public static string HomeFolder
        {
            get { return Path.GetDirectoryName(typeof(Config).Assembly.Location); }
        }

        public static string DataFolder
        {
            get { return Path.Combine(HomeFolder, "Data"); }
        }

        /// <summary>
        /// Files the programs write for each other while they run (import_commands.dat, activity
        /// stamps, dashboard caches).
        /// </summary>
        public static string DataFolder_Operational
        {
            get { return Path.Combine(DataFolder, "Operational"); }
        }

        public static string DataFolder_OperationalDashboard
        {
            get { return Path.Combine(DataFolder_Operational, "Dashboard"); }
        }

        public static string DataFolder_OperationalEVTScanData
        {
            get { return Path.Combine(DataFolder_Operational, "EVTScanData"); }
        }

        /// <summary>
        /// Where the logs go (GarreNo writes DebugLogs beside the assemblies).
        /// </summary>
        public static string DebugFolder
        {
            get { return Path.Combine(HomeFolder, "DebugLogs"); }
        }

        /// <summary>
        /// Mail bodies and other general texts.
        /// </summary>
        public static string GeneralFolder
        {
            get { return Path.Combine(DataFolder, "General"); }
        }

        public static string TemplatesFolder
        {
            get { return Path.Combine(DataFolder, "Templates"); }
        }

        public static string ReportsLogoPath
        {
            get { return Path.Combine(DataFolder, "Graphics", "logo_reports.png"); }
        }

        public const string DashboardDbName = "Dashboard.sdf";
        public const string DashboardBlankDbName = "DashboardBlank.sdf";
        public const string MonitoringCahcheDbName = "MonitoringCache.db";
        public const string DashboardCriticalEventsDbName = "DashboardCriticalEvents.db";
        public const string DashboardLogonsDbName = "DashboardLogons.db";
        public const string DashboardNetFilteringDbName = "DashboardNetFiltering.db";
        public const string DashboardServicesDbName = "DashboardServices.db";

        public static string DashboardCacheConnectionString
        {
            get { return "Data Source=" + Path.Combine(DataFolder_OperationalDashboard, DashboardDbName); }
        }

        private static DObj Installation
        {
            get { return ConfigMgr.GetObject("ESM Settings.Installation"); }
        }

        /// <summary>
        /// Made and stored on first use, then the same for every program of this installation.
        /// </summary>
        public static string InstallationGuid
        {
            get
            {
                string guid = Installation.Get("InstallationGuid", "");
                if (guid == "")
                {
                    guid = Guid.NewGuid().ToString();
                    Installation.Set("InstallationGuid", guid);
                    ConfigMgr.FlushSettings();
                }
                return guid;
            }
        }

        /// <summary>
        /// Whether each stored event gets a hash over its values.
        /// </summary>
        public static bool UseInternalHash
        {
            get { return Installation.Get("UseInternalHash", true); }
        }
    }

    /// <summary>
    /// The same folders for code that creates a configuration object, plus the product's language
    /// and build.
    /// </summary>
    public class GlobalConfig
    {
        public string HomeFolder
        {
            get { return Config.HomeFolder; }
        }

        public string DataFolder
        {
            get { return Config.DataFolder; }
        }

        public string LanguageId
        {
            get { return new Branding().GetProperty("LanguageId"); }
        }

        public string BuildNumber
        {
            get { return new Branding().GetProperty("BuildNumber"); }
        }

        /// <summary>
        /// Detailed logging is on when the log writes every entry (crmiini.xml Debug = 1).
        /// </summary>
        public static bool VerboseLogging
        {
            get { return LANDETROLog.IsDebugEnabled; }
        }
    }
}
