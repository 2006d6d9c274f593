/*
 * Edits a group's domain synchronization, together with the interval and mail option. Those two
 * are static on ComputersManager, so all groups share them. Load copies Group and the shared
 * values into the controls, then runs OnChange so the domain fields follow the sync check box. OK
 * runs SaveSync, which validates and writes back. Group must be set before showing, and IsReadOnly
 * disables OK so nothing can be stored.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonUtils;
using Computers.Dialogs;
using Computers.Properties;
using selmcrmi.ComputersSettings;

namespace Computers.PropertyPages
{
    /// <summary>
    /// The domain synchronization of a group (Group): which machines of which domain the service
    /// adds to it; and the synchronization options of all groups (interval, mail), which are
    /// stored at once.
    /// </summary>
    public class DEditSyncProperties : Form
    {
        private CheckBox chkSync;
        private TextBox edDomain;
        private CheckBox chkWorkstations;
        private CheckBox chkServers;
        private CheckBox chkDomainControllers;
        private NumericUpDown numInterval;
        private CheckBox chkEmail;
        private Button btnOK;

        public DEditSyncProperties()
        {
            btnOK = DialogLayout.MakeDialog(this, Resources.ActionSyncChange, 400, 270, SaveSync);
            chkSync = DialogLayout.AddCheckBox(this, "chkSync", "Synchronize the group with a domain", 12, 12, 370, OnChange);
            DialogLayout.AddLabel(this, "Domain:", 30, 42, 70);
            edDomain = DialogLayout.AddTextBox(this, "edDomain", 110, 42, 270, null);
            chkWorkstations = DialogLayout.AddCheckBox(this, "chkWorkstations", "Workstations", 30, 72, 350, null);
            chkServers = DialogLayout.AddCheckBox(this, "chkServers", "Servers", 30, 96, 350, null);
            chkDomainControllers = DialogLayout.AddCheckBox(this, "chkDomainControllers", "Domain controllers", 30, 120, 350, null);
            DialogLayout.AddLabel(this, "Synchronize every (minutes):", 12, 158, 180);
            // The box allows 0 to 100000 minutes, but SaveSync still refuses 0.
            numInterval = new NumericUpDown { Name = "numInterval", Location = new Point(200, 158), Size = new Size(80, 20), Minimum = 0, Maximum = 100000 };
            Controls.Add(numInterval);
            chkEmail = DialogLayout.AddCheckBox(this, "chkEmail", "Mail the results of each synchronization", 12, 188, 370, null);
            Load += new EventHandler(DEditSyncProperties_Load);
        }

        public ComputerGroupInfo Group { get; set; }

        public bool IsReadOnly { get; set; }

        private void DEditSyncProperties_Load(object sender, EventArgs e)
        {
            // Any sync type other than None shows as synchronized.
            chkSync.Checked = Group.SyncType != (int)EventSourcesSyncType.None;
            edDomain.Text = Group.DomainName;
            // Each machine-type check box shows one bit of DomainSyncFlags.
            chkWorkstations.Checked = (Group.DomainSyncFlags & (int)DomainSyncFlags.Workstations) != 0;
            chkServers.Checked = (Group.DomainSyncFlags & (int)DomainSyncFlags.Servers) != 0;
            chkDomainControllers.Checked = (Group.DomainSyncFlags & (int)DomainSyncFlags.DomainControllers) != 0;
            // The stored interval is capped at the box's Maximum, since a NumericUpDown throws
            // when Value is set above it.
            numInterval.Value = Math.Min(numInterval.Maximum, ComputersManager.SyncInterval);
            chkEmail.Checked = ComputersManager.SyncEmailNotification;
            btnOK.Enabled = !IsReadOnly;
            // Called directly because setting chkSync to the value it already has raises no
            // CheckedChanged, which would leave the enabled states stale.
            OnChange(sender, e);
        }

        private void OnChange(object sender, EventArgs e)
        {
            // Domain and machine types are only editable while synchronization is on, and their
            // values are kept while disabled.
            edDomain.Enabled = chkWorkstations.Enabled = chkServers.Enabled = chkDomainControllers.Enabled = chkSync.Checked;
        }

        private bool SaveSync()
        {
            // Combines the ticked types into one bit mask; workstations plus domain controllers
            // give Workstations | DomainControllers.
            int flags = (chkWorkstations.Checked ? (int)DomainSyncFlags.Workstations : 0)
                | (chkServers.Checked ? (int)DomainSyncFlags.Servers : 0)
                | (chkDomainControllers.Checked ? (int)DomainSyncFlags.DomainControllers : 0);
            // Synchronization needs a domain and at least one machine type.
            if (chkSync.Checked && (edDomain.Text.Trim().Length == 0 || flags == 0))
            {
                MsgBox.Show(this, Resources.MsgInvalidDomain, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            // The interval must be at least one minute even when this group does not synchronize,
            // since all groups share it.
            if (numInterval.Value < 1)
            {
                MsgBox.Show(this, Resources.MsgInvalidInterval, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            Group.SyncType = (int)(chkSync.Checked ? EventSourcesSyncType.Domain : EventSourcesSyncType.None);
            // Turning synchronization off also clears the domain and flags, not only the type.
            Group.DomainName = chkSync.Checked ? edDomain.Text.Trim() : "";
            Group.DomainSyncFlags = chkSync.Checked ? flags : 0;
            // The shared interval and mail option are written straight to ComputersManager once OK
            // is accepted.
            ComputersManager.SyncInterval = (int)numInterval.Value;
            ComputersManager.SyncEmailNotification = chkEmail.Checked;
            return true;
        }
    }
}
