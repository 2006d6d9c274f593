/*
 * A property page that loads the auto-update settings from the file at config.UpdateConfigFilePath
 * into its controls, tracks edits through IsDirty and writes them back to the same file when the
 * page raises SaveData. Load creates the shared commonOp, config and updateConfiguration objects,
 * so every other handler depends on it having run first. The interval is copied into
 * updateConfiguration as soon as the combo selection changes, while the remaining options are
 * copied only at save time. "Update Now" asks for confirmation and runs the external updater on
 * bwRunUpdater, disabling the button until the worker completes.
 */
using System;
using System.Windows.Forms;

using CommonUtils;
using CommonUtils.PropertyPage;
using System.Reflection;
using EventsManagerAudit;
using System.IO;
using System.Diagnostics;

namespace ConfigUpdater
{
    public partial class DConfig : PropertyPageBase
    {
        /// <summary>
        /// Set to true when an updater run finishes, whatever the outcome of that run.
        /// </summary>
        public bool NewUpdates;
        private UpdaterLib.ESMAutoUpdateConfiguration updateConfiguration;
        private UpdaterLib.Operations commonOp;
        private UpdaterLib.Configuration config;

        public DConfig()
        {
            InitializeComponent();
        }        

        #region WIZARD METHODS
        private void DConfig_Load(object sender, EventArgs e)
        {
            this.commonOp = new UpdaterLib.Operations();
            this.config = new UpdaterLib.Configuration();
            this.updateConfiguration = new UpdaterLib.ESMAutoUpdateConfiguration();
            this.updateConfiguration = commonOp.LoadAutoUpdateConfiguration(config.UpdateConfigFilePath);

            // Only Daily and Weekly map to an index; any other interval leaves the combo selection
            // as the designer set it.
            switch (updateConfiguration.Interval)
            {
                case UpdaterLib.ESMAutoUpdateConfiguration.UpdateInterval.Daily :
                    cbUpdatePeriod.SelectedIndex = 0;
                    break;
                case UpdaterLib.ESMAutoUpdateConfiguration.UpdateInterval.Weekly :
                    cbUpdatePeriod.SelectedIndex = 1;
                    break;
            } 
            
            ckCheckForUpdates.Checked = updateConfiguration.CheckUpdatesAutomatically;

            // The panel is disabled only here and is never enabled in this method, so the
            // designer's enabled state applies when the checkbox is checked.
            if (!ckCheckForUpdates.Checked)
            {
                this.pnlControls.Enabled = false;
            }

            this.rbUpdAutomatically.Checked = updateConfiguration.InstallUpdatesAutomatically;
            this.rbUpdNotify.Checked = !updateConfiguration.InstallUpdatesAutomatically;
            this.ckSendAlerts.Checked = updateConfiguration.SendAlertsToAdministrator;
            this.ckShowMsgs.Checked = updateConfiguration.ShowMessagesInTheApplication;

            this.cbUpdatePeriod.Enabled = updateConfiguration.CheckUpdatesAutomatically;
            this.btUpdate.Text = "Update Now";
            this.cbUpdatePeriod.SelectedIndexChanged += new System.EventHandler(this.cbUpdatePeriod_SelectedIndexChanged);

            // Setting Checked and SelectedIndex above fires the change handlers, which mark the
            // page dirty, so the flag is cleared once the controls are filled.
            IsDirty = false;
        }
        #endregion
        #region EVENTS
        private void DConfig_SaveData(bool isNew, PropertyPageBase sender)
        {
            this.updateConfiguration.InstallUpdatesAutomatically = rbUpdAutomatically.Checked;
            // Both flags come from the pair of radio buttons, so they are opposites whenever
            // exactly one button is checked.
            this.updateConfiguration.OnlyNotify = rbUpdNotify.Checked;
            this.updateConfiguration.ShowMessagesInTheApplication = ckShowMsgs.Checked;
            this.updateConfiguration.SendAlertsToAdministrator = ckSendAlerts.Checked;
            this.updateConfiguration.CheckUpdatesAutomatically = ckCheckForUpdates.Checked;
            commonOp.SaveAutoUpdateConfiguration(this.config.UpdateConfigFilePath, this.updateConfiguration);
        }

        private bool DConfig_ValidateData()
        {

            // No input is rejected; SaveData is never blocked by validation.
            return true;
        }
        #endregion
        #region CONTROLS EVENTS
        private void OnChange(object sender, EventArgs e)
        {
            IsDirty = true;
        }

        private void ckCheckForUpdates_CheckedChanged(object sender, EventArgs e)
        {
            IsDirty = true;
            if (this.ckCheckForUpdates.Checked)
            {
                pnlControls.Enabled = true;
            }
            else
            {
                pnlControls.Enabled = false;
            }
            // The combo follows the checkbox together with the panel, matching how Load sets both.
            this.cbUpdatePeriod.Enabled = ckCheckForUpdates.Checked;
        }

        private void cbUpdatePeriod_SelectedIndexChanged(object sender, EventArgs e)
        {
            IsDirty = true;
            // Index 0 stores Daily, index 1 Weekly, and anything else, including -1 for no
            // selection, falls back to Daily.
            switch (cbUpdatePeriod.SelectedIndex)
            {
                case 0:
                    this.updateConfiguration.Interval = UpdaterLib.ESMAutoUpdateConfiguration.UpdateInterval.Daily;
                    break;
                case 1:
                    this.updateConfiguration.Interval = UpdaterLib.ESMAutoUpdateConfiguration.UpdateInterval.Weekly;
                    break;
                default:
                    this.updateConfiguration.Interval = UpdaterLib.ESMAutoUpdateConfiguration.UpdateInterval.Daily;
                    break;
            }
        }

        private void btUpdate_Click(object sender, EventArgs e)
        {
            DialogResult res = MsgBox.Show(Properties.Resources.UpdateQuestion, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (res == DialogResult.Yes)
            {
                RunWorker();
            }
            
        }

        public void RunWorker()
        {
            EventsManagerAudit.AuditOperation.LogInfo("AutoUpdate : run Updater", "");
            
            // A second click while a run is in progress is ignored, although the audit entry above
            // is still written.
            if (!bwRunUpdater.IsBusy)
            {
                this.btUpdate.Text = "Updating...";
                this.btUpdate.Enabled = false;
                bwRunUpdater.RunWorkerAsync();


            }
        }

        private void bwRunUpdater_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            Process proc = new Process();
            // ProcessOutputViewer.exe and Updater.exe are both expected in the directory of this
            // assembly; for a directory C:\App the viewer is given the process path
            // C:\App\Updater.exe.
            string currDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            proc.StartInfo.FileName = Path.Combine(currDir, "ProcessOutputViewer.exe");
            proc.StartInfo.Arguments = "/title:\"Auto Update\" /process:\"" + currDir + "\\Updater.exe \" /arguments:\"/InstallNow /DisplayProgress\"";
            proc.Start();
            // Polls HasExited with no wait, keeping the worker thread busy until the viewer exits,
            // so RunWorkerCompleted is raised only after the update run ends.
            do
            {
                
            }
            while (!proc.HasExited);

            
        }
        #endregion

        private void bwRunUpdater_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Runs after DoWork returns, restoring the button to the state Load gave it.
            this.btUpdate.Text = "Update Now";
            this.btUpdate.Enabled = true;
            NewUpdates = true;
        }
    }
}
