/*
 * Lets the user pick a previous installation's data folder and imports its settings and database
 * data by launching external helper programs one after another. On load, a default folder is
 * looked up; if its major version matches the current data folder, settings are imported silently
 * and the form closes, otherwise it stays open for the user. Each change to the path text runs
 * UpdateUI, which enables the import check boxes only for a folder that passes its checks. Every
 * way of closing the form goes through FormClosing, which starts two services and the main UI.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using UpgradeWizard.Properties;
using selmcrmi;
using selmcrmi.ESMSettings;

namespace UpgradeWizard
{
    public partial class UpgradeForm : Form
    {
        /// <summary>
        /// Base64 encodes a string
        /// </summary>
        public string EncodeParam(string value)
        {
            // Encodes the UTF-8 bytes as Base64 so the whole argument string travels as one token
            // with no spaces or quotes; for example "ab" becomes "YWI=".
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        public UpgradeForm()
        {
            InitializeComponent();
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            List<string> cmds = new List<string>();
            
            // An empty path means no folder was chosen, so the form closes without writing
            // commands, and FormClosing still starts the services.
            if (string.IsNullOrEmpty(this.tbPath.Text))
            {
                this.Close();
                return;
            }
            // import settings first
            if (this.cbRules.Checked || cbQueries.Checked || cbBackupDatabase.Checked || cbMainDatabase.Checked)
            {
                // Quoting the source folder keeps a path with spaces as a single argument.
                string cmdLine = String.Format("/operation:importFolder /destination:Data /sourceFolder:\"{0}\"", this.tbPath.Text);
                // The list alternates a program name and its argument line, so entries are always
                // added in pairs.
                cmds.Add("importsettings.exe");
                cmds.Add(cmdLine);
                // necesasry to import alerts only if no other settings are updated on import
                cmds.Add("importsettings.exe");
                cmds.Add("/intern:alerts");

            }
            // Rules and queries commands are added after the folder import, so they run after it.
            if (this.cbRules.Checked)
            {
                cmds.Add("importsettings.exe");
                cmds.Add("/intern:rules");
            }
            if (this.cbQueries.Checked)
            {
                cmds.Add("importsettings.exe");
                cmds.Add("/intern:queries");
            }
            // dump settings to file
            string importCommands = Config.DataFolder_Operational + "\\import_commands.dat";
            // Overwrites any earlier command file at this location before the command runner is
            // started.
            File.WriteAllLines(importCommands, cmds);
            Process p = Process.Start("ProcessOutputViewer.exe", "/title:\"Importing settings\" /process:commandrunner.exe /arguments:/DisplayProgress");
            // Blocks the UI thread until the viewer exits, so RefreshSettings runs only after the
            // settings import has finished.
            p.WaitForExit();
            // refresh settings
            ConfigMgr.RefreshSettings();
            // import databases data
            bool anonymizeData = EncryptionSettings.AnonymizeData;
            // These values are read after RefreshSettings, which follows the settings import.
            string pass1 = EncryptionSettings.Password1;
            string pass2 = EncryptionSettings.Password2;
            if (this.cbMainDatabase.Checked)
            {
                string args = "/importFromSQL /database:(maindb) /DisplayProgress";
                if (anonymizeData)
                {
                    args += String.Format(" /anonpass1:{0} /anonpass2:{1}", pass1, pass2);
                }

                // The database arguments are passed Base64-encoded, and each import waits for its
                // viewer to exit, so the main and backup imports never run at the same time.
                string cmdLine = String.Format("/title:\"{0}\" /process:\"{1}\" /argumentsEncoded:\"{2}\"", "Import Main Database data", "esmdlibm.exe", EncodeParam(args));
                p = Process.Start("ProcessOutputViewer.exe", cmdLine);
                p.WaitForExit();
            }
            if (this.cbBackupDatabase.Checked)
            {
                string args = "/importFromSQL /database:(backupdb) /DisplayProgress";
                if (anonymizeData)
                {
                    args += String.Format(" /anonpass1:{0} /anonpass2:{1}", pass1, pass2);
                }
                string cmdLine = String.Format("/title:\"{0}\" /process:\"{1}\" /argumentsEncoded:\"{2}\"", "Import Backup Database data", "esmdlibm.exe", EncodeParam(args));
                p = Process.Start("ProcessOutputViewer.exe", cmdLine);
                p.WaitForExit();
            }
            this.Close();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // Opens at the current path when one is set, and changes the path only on OK, which
            // then triggers UpdateUI.
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            // Set default folder
            if (!string.IsNullOrEmpty(tbPath.Text))
            {
                dlg.SelectedPath = tbPath.Text;
            }
            var result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                 this.tbPath.Text = dlg.SelectedPath;
            }
        }

        private void UpdateUI()
        {
            bool enableDB = false;
            bool enableSettings = false;

            // An empty version gets one retry after a one-second pause, which blocks the UI
            // thread.
            string version = ESMSettingsManager.GetVersionFromDataFolder(this.tbPath.Text);
            if ("" == version)
            {
                Thread.Sleep(1000);
                version = ESMSettingsManager.GetVersionFromDataFolder(this.tbPath.Text);
            }

            // The version check is a string comparison: "10" sorts after "09" and passes, while
            // "09", "08" or an empty string fail.
            if (Directory.Exists(this.tbPath.Text) &&
                File.Exists(this.tbPath.Text + "\\toolcfg_authentication") &&
                string.Compare(version, "09") > 0)
            {
                enableDB = enableSettings = true;
            }
            else
            {
                // Clears earlier choices so a folder that fails the checks leaves nothing
                // selected.
                this.cbBackupDatabase.Checked = false;
                this.cbMainDatabase.Checked = false;
                this.cbQueries.Checked = false;
                this.cbRules.Checked = false;
            }

            this.gbData.Enabled = enableDB;
            this.gbSettings.Enabled = enableSettings;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private string GetDefaultESMPath()
        {
            try
            {
                // The default is Data_Old under the home folder; a missing folder or any exception
                // yields an empty string.
                string path = Config.HomeFolder + "\\Data_Old";
                if (!Directory.Exists(path))
                    path = string.Empty;
                return path;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                return string.Empty;
            }
        }

        private void UpgradeForm_Load(object sender, EventArgs e)
        {
            // With no default folder the form closes at once, which still runs FormClosing.
            string path = GetDefaultESMPath();
            if (!string.IsNullOrEmpty(path))
            {
                tbPath.Text = path;
                
                // With equal major versions only settings are imported, with no database import,
                // and the form then closes without user input.
                if (ESMSettingsManager.GetMajorVersionFromDataFolder(tbPath.Text) == ESMSettingsManager.GetMajorVersionFromDataFolder(Config.DataFolder))
                {
                    List<string> cmds = new List<string>();
                    // only import settings, no need for databases data import
                    string cmdLine = String.Format("/operation:importFolder /destination:Data /sourceFolder:\"{0}\"", this.tbPath.Text);
                    cmds.Add("importsettings.exe");
                    cmds.Add(cmdLine);
                    // dump settings to file
                    string importCommands = Config.DataFolder_Operational + "\\import_commands.dat";
                    File.WriteAllLines(importCommands, cmds);
                    Process p = Process.Start("ProcessOutputViewer.exe", "/title:\"Importing settings\" /process:commandrunner.exe /arguments:/DisplayProgress");
                    p.WaitForExit();

                    //Import license also, if present.
                    try
                    {
                        // Both copies overwrite existing files; if the first copy throws, the
                        // second is skipped and the exception is logged.
                        System.IO.File.Copy(
                            System.IO.Path.Combine(tbPath.Text, "toolcfg_licensing.xml"),
                            System.IO.Path.Combine(Config.DataFolder, "toolcfg_licensing.xml"),
                            true);
                        System.IO.File.Copy(
                            System.IO.Path.Combine(tbPath.Text, @"Reports\ReportsHeader.xml"),
                            System.IO.Path.Combine(Config.DataFolder, @"Reports\ReportsHeader.xml"),
                            true);
                    }
                    catch (Exception ex)
                    {
                        LANDETROLog.LogExceptionEx("Exception when attempting to import license: ", ex);
                    }
                    this.Close();
                }
                else
                {
                    // A major version that sorts before "11", such as "10", shows a message, but
                    // the form stays open for a manual import.
                    if (ESMSettingsManager.GetMajorVersionFromDataFolder(tbPath.Text).CompareTo("11") < 0)
                    {
                        MessageBox.Show(Resources.IDS_IMPORT_FROM_OLDER_THAN_2011);
                    }
                }
            }
            else
                this.Close();
        }

        private void tbPath_TextChanged(object sender, EventArgs e)
        {
            // Runs the full folder check on every text change, including the one set in
            // UpgradeForm_Load.
            UpdateUI();
        }

        private void UpgradeForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // restart services
            ProcessStartInfo psi = new ProcessStartInfo("sc", "start \"LANDETRO ESM Monitor\"");
            // Runs on every close, including those from UpgradeForm_Load and the import, and
            // starts both services through sc minimized without waiting for them.
            psi.WindowStyle = ProcessWindowStyle.Minimized;
            Process.Start(psi);
            psi = new ProcessStartInfo("sc", "start \"EventsManager Processor Agent Service\"");
            psi.WindowStyle = ProcessWindowStyle.Minimized;
            Process.Start(psi);

            // start gui normally since the user has the status messages
            Process.Start("esmui.exe");
        }
    }
}
