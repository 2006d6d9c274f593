using System.Reflection;
using CalvaTro;
using Nagware;
using General;
using selmcrmi;
using NSESMSettings;
using NSAdvancedSettings = NSESMSettings.NSAdvancedSettings;
using selmcrmi.ComputersSettings;

namespace Initializer
{
    /// <summary>
    /// Module initializer.
    /// </summary>
    public class AppInitializer : IAppInitializer
    {

        /// <summary>
        /// Reference to the framework interface.
        /// </summary>
        private IFramework framework;

        /// <summary>
        /// This function is called when the application is loaded.
        /// </summary>
        /// <param name="framework">The application framework.</param>
        /// <returns>
        /// True if the inicialization was sucessfull.
        /// </returns>
        public bool RunInitialization(IFramework framework)
        {
            // Save the framework object
            this.framework = framework;

            // Check if the license window has to be shown
            LicenseData licenseData = StaticFunctions.GetLicenseData();
            Licensing appLicense = new Licensing();		
			// Runs before the reminder check so the licence flags are shared with the framework
			// before any dialog or request reads them; its return value is ignored here.
			LicenseExpired();
            bool editLicense = false;
			if (!licenseData.IsLicensed || appLicense.SuspectKey)
			{
				NWDialog nagMessage = new NWDialog(licenseData);
				nagMessage.Framework = this.framework;
				nagMessage.ShowDialog();
				editLicense = nagMessage.EditLicense;
			}

			// Reloaded because the reminder dialog may have changed the licence, so the trial
			// check uses the current state.
			licenseData = StaticFunctions.GetLicenseData();
			if (!licenseData.IsLicensed)
			{
				// Remaining days are evaluation days minus days passed, so with 30 and 26 the
				// warning fires at 4; zero or negative remaining days also warn.
				if ((licenseData.EvaluationDays - licenseData.DaysPassed) <= 5)
				{
					int operation = StaticFunctions.GetOperationType(licenseData);
					framework.SendRequest("initializer", "idGeneral", "warnlicenseuser", false, operation, licenseData.EvaluationDays - licenseData.DaysPassed);
				}
			}

            // The quick setup wizard is skipped when the user chose to edit the licence from the
            // reminder dialog.
            if (ShowQSW() && !editLicense)
                framework.SendRequest("initializer", "idComputers", "select", false, "initWizard");

            return true;
        }

        /// <summary>
        /// Determines if the QSW should be shonw at startup or not.
        /// </summary>
        /// <returns>
        /// True if the QSW has to be shown
        /// </returns>
        private bool ShowQSW()
        {
            // Only the exact string "1" enables the wizard; any other value, including an empty
            // one, disables it.
            return NSAdvancedSettings.NSInitializer.O_Initializer.ShowAtStartup == "1";
        }

        /// <summary>
        /// Determines if the QSW has to be shown because the application is not configured or not.
        /// </summary>
        /// <returns>
        /// True if event sources have been configured.
        /// </returns>
        private bool IsEventSourcesConfig()
        {
            ComputersManager cMgr = new ComputersManager();
            bool hasServers = cMgr.HasComputers();

            // SQL Server audit groups are searched only when no computers are configured; the
            // first group with at least one server is enough.
            if (!hasServers)
            {
                selmcrmi.SQLServerAudit.SQLServerAuditSettings sqlSettings = selmcrmi.SQLServerAudit.SQLServerAuditSettingsMgr.LoadSettings();
                foreach (selmcrmi.SQLServerAudit.SQLGroupInfo sqlgi in sqlSettings.Groups)
                    if (sqlgi.Servers.Count > 0)
                    {
                        hasServers = true;
                        break;
                    }
            }

            return hasServers;
        }

		/// <summary>
		/// Determines if the license has expired
		/// </summary>
		/// <returns>True if the license has expired.</returns>
		private bool LicenseExpired()
        {
			Licensing myLicense = new Licensing();
			LicenseValidator validator = new LicenseValidator(myLicense.LicenseKey);
			// Each feature flag is shared under a fixed key; readers of these keys depend on these
			// exact names.
			framework.SetSharedObject("licIsExpired", validator.IsExpired);
			framework.SetSharedObject("licHasSyslog", validator.HasSyslog);
			framework.SetSharedObject("licHasW3C", validator.HasW3CLogs);
			framework.SetSharedObject("licHasConnector", validator.HasConnector);
			return validator.IsExpired;
        }
        public static void MakeRequest()
        {
            Nagware.StaticFunctions.MakeRequest(1);
        }

    }
}
