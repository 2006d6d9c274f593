/*
 * Lets the user tick the event logs a computer reads: first the Windows event logs, then the
 * custom logs the database describes, plus a separate choice for the console's virtual logs.
 * SelectedLogs and VirtualLog are read on Load to preset the ticks and are replaced on OK. A name
 * typed under Other event log is either found among the listed logs or stored at once as a new
 * custom log. CustomLogAdded then tells the caller that the database changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Computers.Dialogs;
using Computers.Properties;
using selmcrmi.DbStructure;

namespace Computers
{
    /// <summary>
    /// Picks the event logs a computer's events are read from, among the Windows and custom event
    /// logs the database knows, and the console's virtual logs (the audit checks' results). A log
    /// the database does not know yet is added as a custom event log (table CUSTOM_LOGS, next
    /// index), which CustomLogAdded then tells.
    /// </summary>
    public class DSelectEvtLog : Form
    {
        private CheckedListBox clbLogs;
        private CheckBox chkVirtualLog;
        private TextBox edNewLog;
        /// <summary>
        /// Kept in the same order as the items of clbLogs, so the item at index i shows logs[i].
        /// SelectLogs relies on this to turn checked indices into ids.
        /// </summary>
        private List<LogTableInfo> logs;

        public DSelectEvtLog()
        {
            DialogLayout.MakeDialog(this, "Event logs", 380, 380, SelectLogs);
            clbLogs = new CheckedListBox { Name = "clbLogs", Location = new Point(12, 12), Size = new Size(356, 230), CheckOnClick = true };
            Controls.Add(clbLogs);
            chkVirtualLog = DialogLayout.AddCheckBox(this, "chkVirtualLog", Resources.ESMVirtualLogs, 12, 250, 356, null);
            DialogLayout.AddLabel(this, "Other event log:", 12, 284, 100);
            edNewLog = DialogLayout.AddTextBox(this, "edNewLog", 116, 284, 170, null);
            DialogLayout.AddButton(this, "btnAddLog", "&Add", 293, 282, btnAddLog_Click);
            SelectedLogs = new List<Guid>();
            Load += new EventHandler(DSelectEvtLog_Load);
        }

        public List<Guid> SelectedLogs { get; set; }

        public bool VirtualLog { get; set; }

        public bool CustomLogAdded { get; set; }

        private void DSelectEvtLog_Load(object sender, EventArgs e)
        {
            // Reset on every showing, so it reflects only logs added this time.
            CustomLogAdded = false;
            chkVirtualLog.Checked = VirtualLog;
            logs = DbStructureInfo.GetLogTablesInfo(LogType.EventLog);
            logs.AddRange(DbStructureInfo.GetLogTablesInfo(LogType.ltCustom));
            clbLogs.Items.Clear();
            foreach (LogTableInfo log in logs)
                clbLogs.Items.Add(string.IsNullOrEmpty(log.DisplayString) ? log.LogName : log.DisplayString, SelectedLogs.Contains(log.Id));
        }

        private void btnAddLog_Click(object sender, EventArgs e)
        {
            string name = edNewLog.Text.Trim();
            if (name.Length == 0)
                return;
            // Names are compared without case, so typing an existing log's name only ticks that
            // log.
            int index = logs.FindIndex(l => string.Compare(l.LogName, name, StringComparison.OrdinalIgnoreCase) == 0);
            if (index < 0)
            {
                LogTableInfo log = new LogTableInfo { LogName = name, DisplayString = name, TableName = "CUSTOM_LOGS", Type = LogType.ltCustom };
                // The new log takes the next index after both the custom and the custom
                // application logs; for example, highest indices of 7 and 12 give 13.
                log.Index = Math.Max(DbStructureInfo.GetMaxIndexForType(LogType.ltCustom), DbStructureInfo.GetMaxIndexForType(LogType.CustomAppLog)) + 1;
                // The log is stored and audited when Add is pressed, not on OK, so it remains even
                // if the dialog is then cancelled.
                DbStructureInfo.AddLogTableInfo(log);
                EventsManagerAudit.Audit.LogInfo(Resources.AuditCreateCustomLog, name);
                logs.Add(log);
                // The log is appended to both logs and the list, so their indices stay matched.
                index = clbLogs.Items.Add(name);
                CustomLogAdded = true;
            }
            clbLogs.SetItemChecked(index, true);
            edNewLog.Clear();
        }

        private bool SelectLogs()
        {
            SelectedLogs = new List<Guid>();
            foreach (int index in clbLogs.CheckedIndices)
                SelectedLogs.Add(logs[index].Id);
            VirtualLog = chkVirtualLog.Checked;
            return true;
        }
    }
}
