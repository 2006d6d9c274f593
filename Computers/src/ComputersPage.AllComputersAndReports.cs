/*
 * Loads the full lists of monitored computers and SQL servers on background workers and shows them
 * in two virtual list views that build each row on demand from those lists. Each fill worker
 * returns a new list as its result, and only the RunWorkerCompleted handler swaps it into the
 * shared field and resizes the view, so the view never reads a half-built list. Clicks, key
 * presses and context menus on these views all route to the same edit, delete and report helpers.
 * A report request is turned into command-line arguments from the selected source or group and run
 * as an external viewer process on a third worker, which keeps the report menu disabled until that
 * process exits.
 */
#region usings

using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;

using CmdLineCommon;
using CalvaTro;
using CalvaTro.UI;
using CommonUtils;
using Computers.Properties;
using selmcrmi.ComputersSettings;
using selmcrmi.SQLServerAudit;
#endregion

namespace Computers
{
    public partial class ComputersPage : PageControl
    {        
        #region computerProperties
        #region all computers
        /// <summary>
        /// worker thread received a request to fill all computers
        /// </summary>
        private void backgroundWorkerFillAllComputers_DoWork(
            object sender,
            System.ComponentModel.DoWorkEventArgs e)
        {
            // Each fill builds a new list, so rows from earlier loads are not kept.
            if (listAllComputers == null)
            {
                // Ensures the completed handler has a list to count even when the first fill
                // fails, because the swap there happens only on success.
                listAllComputers = new List<ComputerDataGroup>();
            }
            // This runs on the worker thread while the virtual list may still read
            // listAllComputers; the new list and VirtualListSize are set only after the fill has finished.
            List<ComputerDataGroup> newList = new List<ComputerDataGroup>();
            // Each ComputerInfo becomes one display row; group name and license text are resolved
            // here on the worker so that item retrieval later only reads stored strings.
            List<ComputerInfo> tempList = crmiComputersManager.GetAllComputers();
            foreach (ComputerInfo item in tempList)
            {
                ComputerDataGroup comp = new ComputerDataGroup();
                comp.ComputerId = item.Id;
                comp.ComputerName = item.Name;
                comp.GroupName = GetGroupName(item.GroupId);
                comp.LicType = (GetLicenseType(item));
                comp.State = (bool)item.Enabled;
                comp.Description = item.Description;
                newList.Add(comp);
            }
            // The result is read by the completed handler on the UI thread.
            e.Result = newList;
        }

        /// <summary>
        /// Runs on the UI thread after the fill worker ends, so touching the list view and focus
        /// here is allowed.
        /// </summary>
        private void backgroundWorkerFillAllComputers_RunWorkerCompleted(
            object sender,
            System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            LANDETROLog.LogInfo("The worker thread completed.");
            if (e.Error == null)
            {
                // On error the previous list is kept, so the view keeps showing the last good
                // load, or an empty list on the first load.
                listAllComputers = (List<ComputerDataGroup>)e.Result;
            }
            // Setting VirtualListSize is what makes the view request rows again; it must follow
            // the swap so every index it asks for exists in the list.
            lvAllComputers.VirtualListSize = listAllComputers.Count;
            ShowEmptyList();
            navigationControl.Enabled = true;
            this.UseWaitCursor = false;
            // cbSelection is set when the reload came from the group-type combo, so focus goes
            // back there once instead of to the navigation tree.
            if (cbSelection)
            {
                cbGroupType.Focus();
                cbSelection = false;
            }
            else
            {
                navGroups.Focus();
            }
            // The row count goes to the status bar only while this page is the selected plugin.
            if (this.pluginSelected)
            {
                this.Framework.SetStatusBar(
                    String.Format(Resources.ComputersCount, listAllComputers.Count),
                    -1,
                    false);
            }
        }

        /// <summary>
        /// Called by the virtual list view for each visible row; columns are added in the header
        /// order: name, group, license, state text, description.
        /// </summary>
        private void lvAllComputers_RetrieveVirtualItem(object sender,
            RetrieveVirtualItemEventArgs e)
        {
            e.Item = new ListViewItem();
            // Enabled rows use the Computer image and disabled rows use ComputerDisabled.
            e.Item.ImageIndex = (listAllComputers[e.ItemIndex].State) ? (int)PageImages.Computer : (int)PageImages.ComputerDisabled;
            e.Item.Text = listAllComputers[e.ItemIndex].ComputerName;
            e.Item.SubItems.Add(listAllComputers[e.ItemIndex].GroupName);
            e.Item.SubItems.Add(listAllComputers[e.ItemIndex].LicType);
            if (listAllComputers[e.ItemIndex].State)
            {
                e.Item.SubItems.Add(Resources.Enabled);
            }
            else
            {
                e.Item.SubItems.Add(Resources.Disabled);
            }
            e.Item.SubItems.Add(listAllComputers[e.ItemIndex].Description);
        }

        /// <summary>
        /// Clicking the current sort column flips the direction, and clicking another column clears
        /// the old header mark and sorts that column ascending. For example, two clicks on the same
        /// header sort ascending, then descending.
        /// </summary>
        private void lvAllComputers_ColumnClick(
            object sender,
            ColumnClickEventArgs e)
        {
            if (sortColumnIndexAllComputers == e.Column)
            {
                sortAscendingAllComputers = !sortAscendingAllComputers;
            }
            else
            {
                this.ClearListHeaderAllComputers();                
                sortColumnIndexAllComputers = e.Column;
                sortAscendingAllComputers = true;
            }
            UpdateListHeaderAllComputers();
            // The shared list is sorted in place, and Refresh makes the virtual view fetch rows
            // again, so the new order appears without rebuilding items.
            listAllComputers.Sort(CompareDataGroup);
            lvAllComputers.Refresh();
        }

        private void lvAllComputers_DoubleClick(
            object sender,
            EventArgs e)
        {
            EditComputerAllView();
        }

        /// <summary>
        /// Opens the edit dialog for the selected Event Source
        /// </summary>
        private void EditComputerAllView()
        {
            // Editing works only with exactly one selected row; a multiple or empty selection does
            // nothing.
            if (lvAllComputers.SelectedIndices.Count == 1)
            {
                // Reloads the computer from the manager by id so the dialog gets current data
                // instead of the cached row.
                ComputerInfo compInfo = crmiComputersManager.GetComputerById(listAllComputers[lvAllComputers.SelectedIndices[0]].ComputerId);
                
                // The second argument is true unless both of the two low bits of the policy value
                // are set: a policy of 1 gives 1 & 3 = 1, which is true, and a policy of 7 gives
                // 3, which is false.
                DlgComputerProperties.Initialize(
                    false,  // for edit
                    (((int)userRights.GetRightPolicy("EventSources.Computers") & 3) != 3),
                    compInfo);

                // Both shared objects are unboxed to bool, so each must exist and hold a bool or
                // the cast throws.
                DlgComputerProperties.IsSyslogsEnable = (bool)Framework.GetSharedObject("licHasSyslog");
                DlgComputerProperties.IsW3CEnabled = (bool)Framework.GetSharedObject("licHasW3C");
                DlgComputerProperties.IsUnderServerProfile = IsEventSourceUnderServerProfile(compInfo);
                DlgComputerProperties.ShowDialog();
                // When the dialog added a custom log, a refresh request goes to the idWinBrowser
                // page so it can show that log.
                if (DlgComputerProperties.CustomLogAdded)
                {
                    this.Framework.SendRequest(ID, "idWinBrowser", "refreshCustomLogs", false, null);
                }
            }
        }

        private void lvAllComputers_SelectedIndexChanged(
          object sender,
          EventArgs e)
        {
            UpdateActionsList();
        }

        private void toolStripMenuItemEditComp_Click(
            object sender, 
            EventArgs e)
        {
            EditComputerAllView();
        }
        #endregion
        #endregion

        #region syncProperties
        private void backgroundWorkerSyncComputers_DoWork(
          object sender,
          System.ComponentModel.DoWorkEventArgs e)
        {            
        }
        #endregion

        #region logs
        private void contextMenuStripShowSyncLog_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
        #endregion        

        #region computer lists
        private void contextMenuAllComputers_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // With nothing selected the menu does not open at all.
            if (lvAllComputers.SelectedIndices.Count == 0)
            {
                e.Cancel = true;
                return;
            }
            // Edit and report each need a single computer, while other items stay usable for a
            // multiple selection.
            toolStripMenuItemEditComp.Enabled = (lvAllComputers.SelectedIndices.Count == 1);
            // report only if one computer is selected
            menuAllCompReport.Enabled = lvAllComputers.SelectedIndices.Count == 1;
    }
        #endregion

        #region groups panels
        private void menuGroupEditSync_Click(object sender, System.EventArgs e)
        {
            EditSyncProperties();
        }

        private void menuScanLocalDomain_Click(object sender, EventArgs e)
        {
            StartNetworkSearch();
        }

        private void menuComputerExcludeSync_Click(object sender, System.EventArgs e)
        {
            ExcludeEvSourcesSync();
        }

        /// <summary>
        /// Selected indices of lvComputers index straight into computersList, so the two must stay
        /// in the same order.
        /// </summary>
        private void ExcludeEvSourcesSync()
        {
            foreach (int idx in lvComputers.SelectedIndices)
            {
                AddToExclusions(computersList[idx].Name);
            }
        }

        /// <summary>
        /// Adds a computer name to the exclusion list and saves it, skipping the name if it is
        /// already present in any letter case.
        /// </summary>
        private void AddToExclusions(string compName)
        {
            bool found = false;
            foreach (string name in ComputersManager.ExcludedComputers)
            {
                // A case-insensitive compare, so for example "PC01" and "pc01" count as the same
                // name.
                if (String.Compare(compName, name, true) == 0)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                // The list is read, extended, assigned back and then saved, so the exclusion is
                // stored and not only held in memory.
                List<string> list = ComputersManager.ExcludedComputers;
                list.Add(compName);
                ComputersManager.ExcludedComputers = list;
                ComputersManager.SaveExcludedComputers();
            }
        }
        #endregion

        #region list events        
        private void lvAllComputers_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete routes to the same action as the delete link, with null event args.
            if (e.KeyCode == Keys.Delete)
            {
                actionDeleteComputer_LinkClicked(sender, null);
            }
            else if (e.KeyCode == Keys.Return)
            {
                EditComputerAllView();
            }
            else if (e.KeyCode == Keys.A && e.Control)
            {
                // Ctrl+A selects every row by adding each index from 0 to VirtualListSize − 1.
                for (int i = 0; i < lvAllComputers.VirtualListSize; i++)
                {
                    lvAllComputers.SelectedIndices.Add(i);
                }
            }
        }

        #region context menu        
        private void menuAllCompDeleteEvSources_Click(object sender, System.EventArgs e)
        {
            actionDeleteComputer_LinkClicked(sender, null);
        }

        private void menuAllCompResetScanNow_Click(object sender, EventArgs e)
        {
            ResetAndScanNowComputers();
        }

        private void menuAllCompScanNow_Click(object sender, EventArgs e)
        {
            ScanNowComputers();
        }
        #endregion        
        #endregion
        #region navigation events
        private void navGroups_MouseMove(object sender, MouseEventArgs e)
        {
        }
        #endregion
        private void toolStripMenuItemEditAlerting_Click(object sender, EventArgs e)
        {
            // Asks the alert configuration page to select itself and open on its properties.
            this.Framework.SendRequest("idComputers", "idConfigAlerts", "select", true, new object[] { "properties" });
        }

        #region sqlComputerProperties
        #region sqlallservers
        /// <summary>
        /// worker thread received a request to fill all sql servers
        /// </summary>
        private void backgroundWorkerFillSqlAllServers_DoWork(
            object sender,
            System.ComponentModel.DoWorkEventArgs e)
        {
            List<SqlServerDataGroup> newList = new List<SqlServerDataGroup>();
            // The list is built on the worker thread; it and its size are given to the view only in
            // RunWorkerCompleted.
            newList = GetSqlServersByType((int)e.Argument);
            e.Result = newList;
        }

        private void backgroundWorkerFillSqlAllServers_RunWorkerCompleted(
            object sender,
            System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            LANDETROLog.LogInfo("The worker thread completed.");
            // Unlike the computer fill, an error here replaces the list with an empty one, so the
            // view is cleared.
            listAllSqlServers = (e.Error == null) ? (List<SqlServerDataGroup>)e.Result : new List<SqlServerDataGroup>();
            lvAllSqlServers.VirtualListSize = listAllSqlServers.Count;
            ShowEmptyList();
            navigationControl.Enabled = true;
            this.UseWaitCursor = false;

            // The SQL server count is always written to the status bar, with no check for the
            // selected plugin.
            this.Framework.SetStatusBar(
                    String.Format(Resources.SQLServerCount, listAllSqlServers.Count),
                    -1,
                    false);

            // After focus returns to the combo, the return skips the navigation tree focus below.
            if (cbSelection)
            {
                cbGroupType.Focus();
                cbSelection = false;
                return;
            }
            
            navGroups.Focus();
        }

        private void lvAllSqlServers_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            e.Item = new ListViewItem();
            // The image index depends on state and type: an enabled SqlServer gives 8 and any
            // other enabled type gives 11, while a disabled SqlServer gives 9 and any other
            // disabled type gives 12.
            e.Item.ImageIndex = listAllSqlServers[e.ItemIndex].State ? (listAllSqlServers[e.ItemIndex].Type == selmcrmi.SQLType.SqlServer ? 8 : 11) : (listAllSqlServers[e.ItemIndex].Type == selmcrmi.SQLType.SqlServer ? 9 : 12);
            e.Item.Text = listAllSqlServers[e.ItemIndex].ServerName;
            e.Item.SubItems.Add(listAllSqlServers[e.ItemIndex].GroupName);
            // Any type other than SqlServer is labelled with the Oracle string.
            e.Item.SubItems.Add(listAllSqlServers[e.ItemIndex].Type == selmcrmi.SQLType.SqlServer ? Resources.MicrosoftSqlServerString : Resources.OracleServerString);
            if (listAllSqlServers[e.ItemIndex].State)
            {
                e.Item.SubItems.Add(Resources.Enabled);
            }
            else
            {
                e.Item.SubItems.Add(Resources.Disabled);
            }
        }

        private void toolStripAllSqlProperties_Click(object sender, EventArgs e)
        {
            EditSqlAllView();
        }

        private void contextMenuAllSql_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The menu does not open without a selection; properties needs exactly one server, and
            // the separator and report item are hidden every time it opens.
            if (lvAllSqlServers.SelectedIndices.Count <= 0)
            {
                e.Cancel = true;
                return;
            }
            
            this.toolStripAllSqlProperties.Enabled = lvAllSqlServers.SelectedIndices.Count == 1;
            this.toolStripSeparator5.Visible = false;
            this.toolStripAllSqlReport.Visible = false;
        }
        private void lvAllSqlServers_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateActionsList();
        }

        private void lvAllSqlServers_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Delete uses DeleteSQLServer here, while the context menu delete item below goes
                // through the shared delete link handler.
                DeleteSQLServer();
            }
            else if (e.KeyCode == Keys.Return)
            {
                EditSqlAllView();
            }
            else if (e.KeyCode == Keys.A && e.Control)
            {
                // Ctrl+A selects every row index, as in the computer view.
                for (int i = 0; i < lvAllSqlServers.VirtualListSize; i++)
                {
                    lvAllSqlServers.SelectedIndices.Add(i);
                }
            }
        }

        private void toolStripAllSqlDelete_Click(object sender, EventArgs e)
        {
            actionDeleteComputer_LinkClicked(sender, null);
        }
        #endregion
        #endregion

        #region report generation

        /// <summary>
        /// Builds a /source argument for the single selected item, reading from the group list or
        /// the all-items list depending on whether the main node is selected. Each branch reads
        /// SelectedIndices[0], so at least one row must be selected.
        /// </summary>
        private void menuComputerReport_Click(
            object sender,
            EventArgs e)
        {            
            string target = "";
            // Any combo index other than 0 or 1 leaves the target empty, so the report gets
            // /source:"".
            switch (cbGroupType.SelectedIndex)
            {
                case 0:     // event sources
                    if (!isMainNodeSelected)
                        target = computersList[lvComputers.SelectedIndices[0]].Name;
                    else
                        target = crmiComputersManager.GetComputerById(listAllComputers[lvAllComputers.SelectedIndices[0]].ComputerId).Name;
                    break;
                case 1:     // sql event sources 
                    if (!isMainNodeSqlSelected)
                        target = sqlServersList[lvDatabaseServers.SelectedIndices[0]].Name;
                    else
                        target = listAllSqlServers[lvAllSqlServers.SelectedIndices[0]].ServerName;
                    break;                
            }
            // For a computer named PC01 the argument is /source:"PC01".
            RunReportWorker("/source:\"" + target + "\"");            
        }

        private void menuGroupReport_Click(
            object sender,
            EventArgs e)
        {            
            string target = "";
            // Chooses the main-node flag that belongs to the current group type; with the main
            // node selected, an empty argument makes the report cover all event sources.
            if (cbGroupType.SelectedIndex == 1 ? isMainNodeSqlSelected : isMainNodeSelected)
            {
                RunReportWorker("");
                return;
            }

            switch (cbGroupType.SelectedIndex)
            {
                case 0:     // event sources
                    // The tree node Tag must hold the group info type that matches the combo
                    // index, or the cast throws.
                    target = ((ComputerGroupInfo)navGroups.SelectedNode.Tag).Name;
                    break;
                case 1:     // sql event sources 
                    target = ((SQLGroupInfo)navGroups.SelectedNode.Tag).Name;
                    break;                
            }
            // For a group named Servers the argument is /group:"Servers".
            RunReportWorker("/group:\"" + target + "\"");
        }

        private void menuAllCompReport_Click(
            object sender,
            EventArgs e)
        {
            menuComputerReport_Click(sender, null);
        }

        private void toolStripAllSqlReport_Click(object sender, EventArgs e)
        {
            menuComputerReport_Click(sender, null);
        }

        /// <summary>
        /// A request that arrives while a report is running is ignored; the menu stays disabled
        /// until bwReport_RunWorkerCompleted enables it again.
        /// </summary>
        private void RunReportWorker(object source)
        {
            if (!bwReport.IsBusy)
            {
                this.menuComputerReport.Enabled = false;                
                bwReport.RunWorkerAsync(source);
            }
        }

        /// <summary>
        /// DoWork for the report worker thread
        /// </summary>
        private void bwReport_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.Diagnostics.Process reportProcess = new System.Diagnostics.Process();
            // The viewer and report executables are looked up next to this assembly, not in the
            // current directory.
            string workingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            reportProcess.StartInfo.FileName = Path.Combine(workingDirectory, "ProcessOutputViewer.exe");
            string source = e.Argument.ToString();
            string[] sourceParts = source.Split(new char[1] { ':' });
            string title = "Export Configuration For: ";
            // The check looks for "group" or "source" anywhere in the argument; only the empty
            // all-sources argument falls to the else branch.
            if ((source.IndexOf("group") >= 0)
                || (source.IndexOf("source") >= 0))
            {
                // sourceParts[1] is the text after the first ':' in "/group:\"name\"" or
                // "/source:\"name\""; the two Remove calls strip the closing and opening quote.
                // For /source:"PC01" this gives PC01. A name that itself holds ':' is cut at that
                // colon.
                title += sourceParts[1].Remove(sourceParts[1].Length - 1, 1).Remove(0, 1);
            }
            else
            {
                title += "All event sources";
            }

            // encode the parameters
            CmdLineCommon.Params p = new CmdLineCommon.Params(new string[0]);
            // Quotes are removed from the title so it cannot end the quoted /title value early.
            // The inner report arguments are encoded into one value, for example
            // "/type:configuration /format:HTML /group:\"Servers\" /DisplayProgress", and passed
            // after /argumentsEncoded.
            reportProcess.StartInfo.Arguments = "/title:\"" + title.Replace("\"", "") +
                "\" /process:\"" + workingDirectory + "\\esmreport.exe \" /argumentsEncoded:" + 
                p.EncodeParam("/type:configuration /format:HTML " + source + " /DisplayProgress");
            // The worker returns only after the viewer process exits, so the report menu stays
            // disabled for as long as the viewer is open.
            reportProcess.Start();
            do
            {
            } while (!reportProcess.HasExited);
        }

        /// <summary>
        /// RunWorkerCompleted for the report worker thread
        /// </summary>
        private void bwReport_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Enables the report menu again after the worker ends, whether or not it failed.
            this.menuComputerReport.Enabled = true;
        }

        private void actionReportOnSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            menuGroupReport_Click(sender, null);
        }

        private void actionLinkReportOnRules_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            menuComputerReport_Click(sender, null);
        }
        #endregion

        /// <summary>
        /// Disposes the designer component container when called from Dispose, then lets the base
        /// control release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
