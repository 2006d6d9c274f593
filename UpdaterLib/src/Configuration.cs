/*
 * Gathers the file paths and the Windows service and process names the updater works with, all set
 * once in the constructor. Every path is built by plain string concatenation with backslashes
 * under the folder of the assembly that holds this class. The auto-update data folder is the
 * common root for the XML files, patches, backups and the compressed download. The properties are
 * plain storage, so changing one after construction never recomputes the paths derived from it.
 */
using System.IO;
using System.Reflection;

namespace UpdaterLib
{
    public class Configuration
    {
        private string _homeFolder;
        private string _updaterExe;
        private string _updateConfigFilePath;
        private string _updateHistoryFilePath;
        private string _updatesMissingFilePath;
        private string _updaterStateFilePath;
        private string _downloadTo;
        private string _autoUpdatePath;
        private string _patchesFolder;
        private string _backupFolder;
        private string _esmServiceName;
        private string _esmUpdateServiceName;
        private string _esmUpdateInstallerExePath;
        private string _esmUpdateInstallerBatPath;
        private string _esmProcessName;
        private string _esmUIProcessName;
        private string _esmMonitorProcessName;
        private string _esmDLibServer;

        public Configuration()
        {

            // GetExecutingAssembly returns the assembly that contains this code, so when another
            // program loads this library, the home folder is the library's folder. That folder can
            // differ from the host program's folder.
            this.HomeFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            this.UpdaterExe = this.HomeFolder + @"\updater.exe";
            // AutoUpdatePath must be set before the lines below, which read it. With a home of
            // C:\App it is C:\App\Data\AutoUpdate, and PatchesFolder becomes
            // C:\App\Data\AutoUpdate\Patches.
            AutoUpdatePath = this.HomeFolder + @"\Data\AutoUpdate";
            PatchesFolder = AutoUpdatePath + @"\Patches";
            BackupFolder = AutoUpdatePath + @"\Backup";
            // These are only paths; nothing in this class creates the folders or the files.
            UpdateConfigFilePath = this.AutoUpdatePath + @"\config.xml";
            UpdateHistoryFilePath = this.AutoUpdatePath + @"\updateHistory.xml";
            UpdatesMissingFilePath = this.AutoUpdatePath + @"\missingUpdates.xml ";
            UpdaterStateFilePath = this.AutoUpdatePath + @"\updaterState.xml";
            DownloadTo = this.AutoUpdatePath + @"\ESMUpdateInfo.xml.gz";
            // Service names of this kind are what Operations.StopService and StartService take,
            // and ServiceController accepts either a service's key name or its display name.
            EsmServiceName = "EventsManager Processor Agent Service";
            EsmUpdateServiceName = "LANDETRO ESM Monitor";
            EsmUpdateInstallerExePath = this.HomeFolder + @"\ESMUpdateInstaller.exe";
            EsmUpdateInstallerBatPath = this.HomeFolder + @"\ESMUpdateInstaller.bat";
            // Process names carry no .exe extension, matching Process.ProcessName. Operations
            // checks them by substring, so a shorter name here matches more processes.
            EsmProcessName = "esmproc";
            EsmUIProcessName = "esmui";
            EsmMonitorProcessName = "ESMMgr";            
            EsmDLibServer = "DlibServer";
        }

        /// <summary>
        /// Setting HomeFolder after construction leaves UpdaterExe and every other path built from
        /// it pointing at the old folder.
        /// </summary>
        public string HomeFolder
        {
            get { return _homeFolder; }
            set { _homeFolder = value; }
        }

        public string UpdaterExe
        {
            get { return _updaterExe; }
            set { _updaterExe = value; }
        }

        public string UpdateConfigFilePath
        {
            get { return _updateConfigFilePath; }
            set { _updateConfigFilePath = value; }
        }

        public string UpdateHistoryFilePath
        {
            get { return _updateHistoryFilePath; }
            set { _updateHistoryFilePath = value; }
        }

        public string UpdatesMissingFilePath
        {
            get { return _updatesMissingFilePath; }
            set { _updatesMissingFilePath = value; }
        }

        public string UpdaterStateFilePath
        {
            get
            {
                return _updaterStateFilePath;
            }
            set
            {
                _updaterStateFilePath = value;
            }
        }

        public string DownloadTo
        {
            get { return _downloadTo; }
            set { _downloadTo = value; }
        }

        /// <summary>
        /// Changing AutoUpdatePath alone leaves the seven paths built from it unchanged:
        /// PatchesFolder, BackupFolder, the four XML file paths and DownloadTo. Set them as well if
        /// they must follow it.
        /// </summary>
        public string AutoUpdatePath
        {
            get { return _autoUpdatePath; }
            set { _autoUpdatePath = value; }
        }

        public string PatchesFolder
        {
            get { return _patchesFolder; }
            set { _patchesFolder = value; }
        }

        public string BackupFolder
        {
            get { return _backupFolder; }
            set { _backupFolder = value; }
        }

        public string EsmServiceName
        {
            get
            {
                return _esmServiceName;
            }
            set
            {
                _esmServiceName = value;
            }
        }

        public string EsmUpdateServiceName
        {
            get
            {
                return _esmUpdateServiceName;
            }
            set
            {
                _esmUpdateServiceName = value;
            }
        }

        public string EsmUpdateInstallerExePath
        {
            get
            {
                return _esmUpdateInstallerExePath;
            }
            set
            {
                _esmUpdateInstallerExePath = value;
            }
        }

        public string EsmUpdateInstallerBatPath
        {
            get
            {
                return _esmUpdateInstallerBatPath;
            }
            set
            {
                _esmUpdateInstallerBatPath = value;
            }
        }

        public string EsmProcessName
        {
            get
            {
                return _esmProcessName;
            }
            set
            {
                _esmProcessName = value;
            }
        }

        public string EsmUIProcessName
        {
            get
            {
                return _esmUIProcessName;
            }
            set
            {
                _esmUIProcessName = value;
            }
        }

        public string EsmMonitorProcessName
        {
            get
            {
                return _esmMonitorProcessName;
            }
            set
            {
                _esmMonitorProcessName = value;
            }
        }

        public string EsmDLibServer
        {
            get
            {
                return _esmDLibServer;
            }
            set
            {
                _esmDLibServer = value;
            }
        }

    }
}
