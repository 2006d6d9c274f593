using NSESMSettings.NSAdvancedSettings.NSImportExport;

namespace selmcrmi.ImportExportSettings
{
    /// <summary>
    /// The settings of the import and export of settings.
    /// </summary>
    public static class ImpExpSettingsMgr
    {
        /// <summary>
        /// The id of this installation, which a settings import keeps (value EsmInstanceId of
        /// "ESM Settings.Advanced Settings.Import Export").
        /// </summary>
        public static string EsmInstanceId
        {
            get { return O_ImportExport.EsmInstanceId; }
            set { O_ImportExport.EsmInstanceId = value; }
        }
    }
}
