/*
 * Lists the custom logs stored in the log catalogue under the CUSTOM_LOGS table and lets the user
 * add, rename and remove them, holding every change in the list view and in deletedLogs until
 * SaveData writes it. Load reads the catalogue into rows whose Tag carries a LogsData record. Add
 * and Edit open DNewCustomLog with a snapshot of the listed names. Remove moves saved rows into
 * deletedLogs. SaveData then deletes those, inserts or updates every listed log along with its
 * filter, and writes audit entries, while UpdateDialog keeps the buttons and empty-list label in
 * step with the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CommonUtils;

namespace ConfigCustomLogs
{
    /// <summary>
    /// Contains the properties for Dialog Proeprties
    /// </summary>
    public partial class DCustomLogsProperties : CommonUtils.PropertyPage.PropertyPageBase
    {
        /// <summary>
        /// Per-row state kept in ListViewItem.Tag; ID is Guid.Empty while IsNew is true, until
        /// SaveData reads the stored ID back.
        /// </summary>
        class LogsData
        {
            public Guid ID;

            public string LogName;

            public bool IsNew;
        }
        
        /// <summary>
        /// Used at load to pick catalogue entries, compared ignoring case, and stamped as TableName
        /// on every entry SaveData writes.
        /// </summary>
        const string CUSTOM_LOGS = "CUSTOM_LOGS";

        /// <summary>
        /// Cast to LogType in SaveData so that type's highest index is weighed together with
        /// ltCustom's when numbering a saved log.
        /// </summary>
        const int extendedLogsType = 8;

        /// <summary>
        /// Saved logs removed from the list since the last load or save; it is created in
        /// LoadCustomLogs and emptied at the end of SaveData.
        /// </summary>
        List<LogsData> deletedLogs;

        /// <summary>
        /// Names of all custom logs currently in the list.
        /// </summary>
        private List<string> ListedLogNames
        {
            // Builds a fresh list on each read, in list order, so the edit dialog gets a snapshot
            // and not a live view.
            get
            {
                List<string> logs = new List<string>();

                foreach (ListViewItem item in lvLogs.Items)
                {
                    LogsData log = (LogsData)item.Tag;

                    logs.Add(log.LogName);
                }

                return logs;
            }
        }

        public DCustomLogsProperties()
        {
            InitializeComponent();
        }

        private void DCustomLogsProperties_Load(object sender, EventArgs e)
        {
            UpdateDialog();

            LoadCustomLogs();
        }

        private void LoadCustomLogs()
        {
            deletedLogs = new List<LogsData>();

            List<selmcrmi.DbStructure.LogTableInfo> logs = selmcrmi.DbStructure.DbStructureInfo.GetLogTablesInfo(selmcrmi.DbStructure.LogType.ltCustom);

            foreach (selmcrmi.DbStructure.LogTableInfo logInfo in logs)
            {
                // A case-insensitive match, so an entry whose table is "custom_logs" is listed as
                // well.
                if (string.Compare(logInfo.TableName, CUSTOM_LOGS, true) == 0)
                {
                    AddLogInList(logInfo.LogName, logInfo.Id, false);
                }
            }

            // Recomputed here because UpdateDialog ran in Load before any rows were added.
            lblEmptyList.Visible = lvLogs.Items.Count == 0;
        }

        private void AddLogInList(string name, Guid id, bool isNew)
        {
            // Items.Add appends, which AddLog relies on when it selects the last item.
            ListViewItem item = lvLogs.Items.Add(name);

            // Index 0 is the event-log icon, the only image in imageList.
            item.ImageIndex = 0;

            LogsData log = new LogsData();

            log.ID = id;
            log.IsNew = isNew;
            log.LogName = name;

            item.Tag = log;
        }

        private void AddLog()
        {
            DNewCustomLog dialog = new DNewCustomLog();

            dialog.ListedLogNames = ListedLogNames;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // No catalogue row exists yet, so the ID stays empty and IsNew makes SaveData
                // insert it.
                AddLogInList(dialog.LogName, Guid.Empty, true);

                // Clearing first leaves only the new row selected, so UpdateDialog enables Edit
                // for it.
                lvLogs.SelectedItems.Clear();

                lvLogs.Items[lvLogs.Items.Count - 1].Selected = true;

                UpdateDialog();

                EventsManagerAudit.AuditOperation.LogInfo("Custom logs: Add new log", dialog.LogName);

                IsDirty = true;
            }
        }

        private void  RemoveLog()
        {
            if (MsgBox.Show(Properties.Resources.DeleteLogQuestion, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Runs backward because removing an item also drops it from SelectedItems; with
                // two selected, index 1 goes first, then index 0.
                for (int index = lvLogs.SelectedItems.Count - 1; index >= 0; index--)
                {
                    ListViewItem item = lvLogs.SelectedItems[index];

                    LogsData log = (LogsData)item.Tag;

                    // A log that was never saved has no catalogue row, so removing it from the
                    // list is enough.
                    if (!log.IsNew)
                    {
                        deletedLogs.Add(log);
                    }

                    EventsManagerAudit.AuditOperation.LogInfo("Custom logs : Delete logs ", log.LogName);

                    lvLogs.Items.Remove(item);
                }

                UpdateDialog();

                IsDirty = true;
            }
        }

        private void EditLog()
        {
            // Needs exactly one selected row; the Edit button is enabled only then and the
            // double-click handler checks the same count.
            LogsData log = (LogsData)lvLogs.SelectedItems[0].Tag;

            DNewCustomLog dialog = new DNewCustomLog();

            dialog.Text = Properties.Resources.EditCustomLog;

            dialog.LogId = log.ID;

            dialog.LogName = lvLogs.SelectedItems[0].Text;

            // The names passed include the edited log's own current name.
            dialog.ListedLogNames =ListedLogNames;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Only the name changes; IsNew and ID stay, so a renamed log that was never saved
                // is still inserted on save.
                log.LogName = dialog.LogName;

                lvLogs.SelectedItems[0].Text = log.LogName;

                EventsManagerAudit.AuditOperation.LogInfo("Custom Logs : Edit log", log.LogName);

                IsDirty = true;
            }
        }

        /// <summary>
        /// Deletes run before any listed log is written; every saved log is then updated even if
        /// unchanged, so changedLogNames names all of them.
        /// </summary>
        private void DCustomLogsProperties_SaveData(bool isNew, CommonUtils.PropertyPage.PropertyPageBase sender)
        {
            string deletedLogNames = "";
            string changedLogNames = "";
            string addedLogNames = "";

            //deleted logs first
            foreach (LogsData log in deletedLogs)
            {
                // Each name is prefixed with ", " and the later Trim(',').Trim() drops the leading
                // separator: ", A, B" becomes "A, B".
                deletedLogNames += ", " + log.LogName;
            
                selmcrmi.DbStructure.LogTableInfo logInfo = selmcrmi.DbStructure.DbStructureInfo.GetLogTableInfoById(log.ID);

                selmcrmi.DbStructure.DbStructureInfo.DeleteLogTableInfo(logInfo);
            }

            foreach (ListViewItem item in lvLogs.Items)
            {
                LogsData log = (LogsData)item.Tag;

                selmcrmi.DbStructure.LogTableInfo logInfo = new selmcrmi.DbStructure.LogTableInfo();

                logInfo.DisplayString = "";
                logInfo.LogName = log.LogName;
                logInfo.Type = selmcrmi.DbStructure.LogType.ltCustom;
                logInfo.TableName = CUSTOM_LOGS;
                // The maximum is read again for each log; with a highest ltCustom index of 5 and a
                // highest index of 7 for the other type, the log gets 8.
                logInfo.Index = Math.Max(selmcrmi.DbStructure.DbStructureInfo.GetMaxIndexForType(logInfo.Type), selmcrmi.DbStructure.DbStructureInfo.GetMaxIndexForType((selmcrmi.DbStructure.LogType)extendedLogsType)) + 1;

                if (log.IsNew)
                {
                    //adding new log name
                    selmcrmi.DbStructure.DbStructureInfo.AddLogTableInfo(logInfo);

                    //adding filter for new log table
                    CustomLogsFilters.AddCustomLogFilter(logInfo.LogName);

                    // Marking the log as saved keeps a second save from adding it again; its ID
                    // is read back from the catalogue so later saves update the right row.
                    log.ID = selmcrmi.DbStructure.DbStructureInfo.GetLogTablesInfo(selmcrmi.DbStructure.LogType.ltCustom).First(l => string.Compare(l.TableName, CUSTOM_LOGS, true) == 0 && l.LogName == logInfo.LogName).Id;
                    log.IsNew = false;

                    addedLogNames += ", " + logInfo.LogName;
                }
                else
                {
                    //updating log name
                    logInfo.Id = log.ID;

                    //old name of the log
                    string oldLogName = selmcrmi.DbStructure.DbStructureInfo.GetLogTableInfoById(logInfo.Id).LogName;

                    selmcrmi.DbStructure.DbStructureInfo.UpdateLogTableInfo(logInfo);

                    //update the filter of the log table to the new name
                    CustomLogsFilters.UpdateCustomLogsFilter(oldLogName, logInfo.LogName);

                    changedLogNames += ", " + logInfo.LogName;
                }
            }

            // Emptied so a second save does not delete the same rows again.
            deletedLogs.Clear();

            //audit newly added log names
            if (!string.IsNullOrEmpty(addedLogNames))
            {
                EventsManagerAudit.Audit.LogInfo(Properties.Resources.AuditCreateCustomLog, addedLogNames.Trim(',').Trim());

                EventsManagerAudit.Audit.LogInfoDB(EventsManagerAudit.AuditCategories.CUSTOM_LOG_ADD, String.Format(Properties.Resources.AuditCreateCustomLog, addedLogNames.Trim(',').Trim()));
            }

            //audit of changed log names
            if (!string.IsNullOrEmpty(changedLogNames))
            {
                EventsManagerAudit.Audit.LogInfo(Properties.Resources.AuditUpdateCustomLog, changedLogNames.Trim(',').Trim());

                EventsManagerAudit.Audit.LogInfoDB(EventsManagerAudit.AuditCategories.CUSTOM_LOG_UPDATE, String.Format(Properties.Resources.AuditUpdateCustomLog, changedLogNames.Trim(',').Trim()));
            }

            //audit of deleted log names
            if (!string.IsNullOrEmpty(deletedLogNames))
            {
                EventsManagerAudit.Audit.LogInfo(Properties.Resources.AuditDeleteCustomLog, deletedLogNames.Trim(',').Trim());

                EventsManagerAudit.Audit.LogInfoDB(EventsManagerAudit.AuditCategories.CUSTOM_LOG_DELETE, String.Format(Properties.Resources.AuditDeleteCustomLog, deletedLogNames.Trim(',').Trim()));
            }
        }

        private void UpdateDialog()
        {
            // Edit works on one row only, while Remove accepts any non-empty selection.
            btnEdit.Enabled = lvLogs.SelectedItems.Count == 1;
            btnRemove.Enabled = lvLogs.SelectedItems.Count > 0;
            lblEmptyList.Visible = lvLogs.Items.Count == 0;
        }

        /// <summary>
        /// Accepts every state; names are checked in DNewCustomLog before they reach the list.
        /// </summary>
        private bool DCustomLogsProperties_ValidateData()
        {
            return true;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            AddLog();
        }

        private void lvLogs_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateDialog();
        }

        private void lvLogs_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Both selection events refresh the buttons, so they follow changes made by mouse or
            // keyboard.
            UpdateDialog();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            RemoveLog();
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            EditLog();
        }

        private void lvLogs_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking with several rows selected does nothing, since EditLog handles one
            // row only.
            if (lvLogs.SelectedItems.Count == 1)
            {
                EditLog();
            }
        }

        private void lvLogs_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Delete with nothing selected is ignored, so the confirmation box only appears
                // when there is something to remove.
                if (lvLogs.SelectedItems.Count > 0)
                {
                    RemoveLog();
                }
            }
        }
    }
}
