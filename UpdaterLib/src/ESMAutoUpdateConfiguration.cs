/*
 * Holds the auto-update settings as a plain bag of values that Operations writes to and reads from
 * XML with XmlSerializer. XmlSerializer relies on the implicit public parameterless constructor
 * and the public get/set pairs used here. Nothing in the class checks that the flags agree with
 * one another.
 */
namespace UpdaterLib
{
    public class ESMAutoUpdateConfiguration
    {
        /// <summary>
        /// XmlSerializer writes the interval by member name, Daily or Weekly, so renaming a member
        /// stops files written with the old name from being read.
        /// </summary>
        public enum UpdateInterval
        {
          Daily,
          Weekly
        }

        private string _productCode;
        private string _downloadURL;
        /// <summary>
        /// Every flag is false on a new instance; Operations.InitializeUpdateConfigClass sets the
        /// values used for a first file.
        /// </summary>
        private bool _checkUpdatesAutomatically;
        /// <summary>
        /// A fresh instance holds Daily, the member with value 0, even without the initializer in
        /// Operations.
        /// </summary>
        private UpdateInterval _interval;
        private bool _installUpdatesAutomatically;
        private bool _onlyNotify;
        private bool _showMessagesInTheApplication;
        private bool _sendAlertsToAdministrator;
        private bool _updatesInstalled;

        public string ProductCode
        {
            get { return _productCode; }
            set { _productCode = value; }
        }

        public string DownloadURL
        {
            get { return _downloadURL; }
            set { _downloadURL = value; }
        }

        
        public bool CheckUpdatesAutomatically
        {
            get { return _checkUpdatesAutomatically; }
            set { _checkUpdatesAutomatically = value; }
        }

        
        public UpdateInterval Interval
        {
            get { return _interval; }
            set { _interval = value; }
        }

        
         public bool InstallUpdatesAutomatically
        {
            get { return _installUpdatesAutomatically; }
            set { _installUpdatesAutomatically = value; }
        }

        
        public bool OnlyNotify
        {
            get { return _onlyNotify; }
            set { _onlyNotify = value; }
        }

        
        public bool ShowMessagesInTheApplication
        {
            get { return _showMessagesInTheApplication; }
            set { _showMessagesInTheApplication = value; }
        }

        
        public bool SendAlertsToAdministrator
        {
            get { return _sendAlertsToAdministrator; }
            set { _sendAlertsToAdministrator = value; }
        }

        
        public bool UpdatesInstalled
        {
            get { return _updatesInstalled; }
            set { _updatesInstalled = value; }
        }      
    }
}
