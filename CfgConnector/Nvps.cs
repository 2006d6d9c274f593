using selmcrmi;

namespace CfgConnector
{
    /// <summary>
    /// Settings of the database connector (DLibConnector) by name.
    /// </summary>
    public static class Nvps
    {
        public static readonly DatabaseNvps Database = new DatabaseNvps();
    }

    /// <summary>
    /// Rotation of the main event database (DLibAPI.ShouldRotateMainDBase, RotateMainDBase), kept
    /// in the settings object "ESM Settings.Database Rotation"; rotation is off by default.
    /// </summary>
    public class DatabaseNvps
    {
        private static DObj Settings
        {
            get { return ConfigMgr.GetObject("ESM Settings.Database Rotation"); }
        }

        public bool RotationEnabled { get { return Settings.Get("RotationEnabled", false); } }

        /// <summary>
        /// How many databases rotation keeps; 0: no limit.
        /// </summary>
        public int RotationMaxDatabases { get { return Settings.Get("RotationMaxDatabases", 0); } }

        /// <summary>
        /// Whether rotation deletes the oldest databases past RotationMaxDatabases.
        /// </summary>
        public bool RotationDeleteDatabases { get { return Settings.Get("RotationDeleteDatabases", false); } }

        public bool RotateOnRecordLimit { get { return Settings.Get("RotateOnRecordLimit", false); } }

        public long RotationRecordLimit { get { return Settings.Get("RotationRecordLimit", 10000000L); } }

        public bool RotateOnSpaceLimit { get { return Settings.Get("RotateOnSpaceLimit", false); } }

        /// <summary>
        /// In GB.
        /// </summary>
        public long RotationSpaceLimit { get { return Settings.Get("RotationSpaceLimit", 10L); } }

        public bool RotateAfterXWeeks { get { return Settings.Get("RotateAfterXWeeks", false); } }

        public int RotationAfterXWeeks { get { return Settings.Get("RotationAfterXWeeks", 4); } }

        public bool RotateEachXMonths { get { return Settings.Get("RotateEachXMonths", false); } }

        public int RotationEachXMonths { get { return Settings.Get("RotationEachXMonths", 1); } }
    }
}
