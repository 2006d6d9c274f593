namespace selmcrmi
{
    /// <summary>
    /// Anonymization of the stored event data (settings object "ESM Settings.Anonymization"). Data
    /// is anonymized with both passwords together, and both are needed to read it back.
    /// </summary>
    public static class EncryptionSettings
    {
        private static DObj Settings
        {
            get { return ConfigMgr.GetObject("ESM Settings.Anonymization"); }
        }

        public static bool AnonymizeData
        {
            get { return Settings.Get("AnonymizeData", false); }
        }

        public static string Password1
        {
            get { return Settings.Get("Password1", ""); }
        }

        public static string Password2
        {
            get { return Settings.Get("Password2", ""); }
        }

        public static string AnonymizationPassword
        {
            get { return Password1 + Password2; }
        }
    }
}
