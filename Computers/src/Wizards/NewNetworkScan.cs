/*
 * Finds computers on a domain and adds the ticked ones to a group. Load fills the domain box and
 * the group list and selects the group given in GroupId. Scan browses the domain, probes each
 * machine the manager does not already know, and stores the resulting MachineType in the row's
 * Tag. AddComputers is handed to DialogLayout.MakeDialog; it reads those Tags back, counts the
 * licences needed, checks the counts against the licence key, adds the computers and fills
 * ComputersIds and GroupId. All lookups and adds go through one ComputersManager, which is either
 * the one the caller supplied or one created on first use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommonUtils;
using CommonUtils.Computers;
using Computers.Data;
using Computers.Dialogs;
using Computers.Properties;
using selmcrmi;
using selmcrmi.Authentication;
using selmcrmi.ComputersSettings;

namespace Computers.Wizards
{
    /// <summary>
    /// The network search: lists the machines of a domain (or workgroup) as the network reports
    /// them, asks each what it is (with the auto-discovery account), and adds the machines the
    /// user keeps ticked to a group, within the licence. GroupId is the group on entry and the
    /// group added to on return; ComputersIds the computers added.
    /// </summary>
    public class NewNetworkScan : Form
    {
        private TextBox edDomain;
        private ComboBox cbGroups;
        private ListView lvMachines;
        private Label lblStatus;
        /// <summary>
        /// Kept in the same order as cbGroups.Items, so combo index i is groups[i]; AddComputers
        /// relies on this to find the chosen group.
        /// </summary>
        private List<ComputerGroupInfo> groups;

        public NewNetworkScan()
        {
            DialogLayout.MakeDialog(this, Resources.ActionAddCompScanLocalDomain, 520, 400, AddComputers);
            DialogLayout.AddLabel(this, "Domain:", 12, 12, 70);
            edDomain = DialogLayout.AddTextBox(this, "edDomain", 90, 12, 250, null);
            DialogLayout.AddButton(this, "btnScan", "&Scan", 350, 10, btnScan_Click);
            DialogLayout.AddLabel(this, "Add to group:", 12, 42, 75);
            cbGroups = new ComboBox { Name = "cbGroups", Location = new Point(90, 42), Size = new Size(250, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            Controls.Add(cbGroups);
            lvMachines = new ListView { Name = "lvMachines", Location = new Point(12, 72), Size = new Size(496, 250), View = View.Details, CheckBoxes = true, FullRowSelect = true };
            lvMachines.Columns.Add("Computer", 160);
            lvMachines.Columns.Add("Status", 310);
            Controls.Add(lvMachines);
            lblStatus = DialogLayout.AddLabel(this, "", 12, 330, 496);
            // Created once here and later only cleared, so a caller that holds the list keeps the
            // same object.
            ComputersIds = new List<Guid>();
            Load += new EventHandler(NewNetworkScan_Load);
        }

        public ComputersManager CrmiComputers { get; set; }

        public bool IsReadOnly { get; set; }

        public Guid GroupId { get; set; }

        public List<Guid> ComputersIds { get; private set; }

        private ComputersManager Manager
        {
            // Creates a ComputersManager only when the caller set none, and stores it in
            // CrmiComputers so later calls reuse it.
            get { return CrmiComputers ?? (CrmiComputers = new ComputersManager()); }
        }

        private void NewNetworkScan_Load(object sender, EventArgs e)
        {
            ComputersIds.Clear();
            lvMachines.Items.Clear();
            lblStatus.Text = "";
            // Fills in the user's domain only when the box is empty, so text already in the box is
            // kept.
            if (edDomain.Text.Length == 0)
                edDomain.Text = Environment.UserDomainName;
            groups = ComputersManager.GetGroups();
            cbGroups.Items.Clear();
            foreach (ComputerGroupInfo group in groups)
                cbGroups.Items.Add(group.Name);
            // Selects the entry group or falls back to the first one. If GroupId is at index 2,
            // Max(2, 0) gives 2. If it is not found, Max(-1, 0) gives 0. If there are no groups,
            // Max(-1, -1) gives -1, nothing is selected, and AddComputers then refuses to add.
            cbGroups.SelectedIndex = Math.Max(groups.FindIndex(g => g.Id == GroupId), groups.Count > 0 ? 0 : -1);
        }

        /// <summary>
        /// Lists the domain's machines with what each is; the ones that can be added are ticked.
        /// </summary>
        private void btnScan_Click(object sender, EventArgs e)
        {
            lvMachines.Items.Clear();
            string domain = edDomain.Text.Trim();
            lblStatus.Text = string.Format(Resources.ScanLDStartScanningNetwork, domain);
            // Repaints the label now, because the browse below runs on the UI thread and blocks
            // painting until it returns.
            lblStatus.Refresh();
            List<Computer> found;
            try
            {
                found = new Domains().BrowseDomain(domain);
            }
            catch (Exception ex)
            {
                // A browse failure is logged and shown in the status line, and the list stays
                // empty.
                LANDETROLog.LogWarning("Network search of {0}: {1}", domain, ex.Message);
                lblStatus.Text = string.Format(Resources.ScanLDErrorScanLNetwork, ex.Message);
                return;
            }
            foreach (Computer computer in found)
            {
                ListViewItem item = lvMachines.Items.Add(computer.Name);
                MachineType type = MachineType.AlreadySet;
                // Machines the manager already knows by name skip the probe and keep AlreadySet.
                if (Manager.GetComputerByName(computer.Name) == null)
                {
                    int result = GetOSHelper.GetMachineType(computer.Name, AuthenticationSettings.AutoDiscoveryUser, AuthenticationSettings.AutoDiscoveryPass, false);
                    // Maps the probe result: 1 to Workstation, 2 to Server, 3 to DomainControler,
                    // and any other value to NotDetected.
                    type = result == 1 ? MachineType.Workstation : result == 2 ? MachineType.Server : result == 3 ? MachineType.DomainControler : MachineType.NotDetected;
                }
                // AddComputers casts this Tag back to MachineType, so every row must carry one.
                item.Tag = type;
                item.SubItems.Add(type == MachineType.AlreadySet ? Resources.ScanLDStatusMachineMonitored
                    : type == MachineType.Workstation ? Resources.ScanLDStatusMachineWorkstation
                    : type == MachineType.Server ? Resources.ScanLDStatusMachineServer
                    : type == MachineType.DomainControler ? Resources.ScanLDStatusDC
                    : Resources.ScanLDDomainMachineNotReachable);
                // Only detected machines start ticked. The user can still tick others:
                // AddComputers skips AlreadySet rows but adds ticked NotDetected rows.
                item.Checked = type == MachineType.Workstation || type == MachineType.Server || type == MachineType.DomainControler;
            }
            lblStatus.Text = string.Format(Resources.ScanLDFoundComputers, found.Count);
        }

        /// <summary>
        /// Adds the ticked machines to the chosen group; machines found to run a server system
        /// take a server licence, the others the group's type.
        /// </summary>
        private bool AddComputers()
        {
            // Returns false and adds nothing when the form is read-only or no group is selected.
            if (IsReadOnly || cbGroups.SelectedIndex < 0)
                return false;
            ComputerGroupInfo group = groups[cbGroups.SelectedIndex];
            List<ListViewItem> items = new List<ListViewItem>();
            int servers = 0, workstations = 0;
            foreach (ListViewItem item in lvMachines.CheckedItems)
            {
                MachineType type = (MachineType)item.Tag;
                // Checks the name again because a machine may have been added since the scan.
                if (type == MachineType.AlreadySet || Manager.GetComputerByName(item.Text) != null)
                    continue;
                items.Add(item);
                // Counts licences. For example, 2 servers and 3 workstations ticked for a
                // non-server group give servers 2 and workstations 3; the same machines in a
                // server group give servers 5.
                if (type == MachineType.Server || type == MachineType.DomainControler || group.IsServer)
                    servers++;
                else
                    workstations++;
            }
            if (items.Count == 0)
            {
                MsgBox.Show(this, Resources.ComputersListEmpty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            General.LicenseValidator validator = new General.LicenseValidator(new Licensing().LicenseKey);
            // All checks run before any add, so nothing is added when one fails. For example,
            // ServersCount 8, servers 3 and ServersAllowed 10 give 11 > 10, and the message
            // reports 1 over.
            if (servers > 0 && ComputerTypes.ServersCount + servers > validator.ServersAllowed)
            {
                MsgBox.Show(this, string.Format(Resources.LicenseWizardSvrExceed, ComputerTypes.ServersCount + servers - validator.ServersAllowed), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (workstations > 0 && ComputerTypes.WorkstationsCount + workstations > validator.WorkstationsAllowed)
            {
                MsgBox.Show(this, string.Format(Resources.LicenseWksExceedMsg, ComputerTypes.WorkstationsCount + workstations - validator.WorkstationsAllowed), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // Cleared only after the checks pass, so when a check fails ComputersIds keeps what it
            // held before.
            ComputersIds.Clear();
            foreach (ListViewItem item in items)
            {
                MachineType type = (MachineType)item.Tag;
                ComputerInfo computer = new ComputerInfo { Name = item.Text, GroupId = group.Id };
                // Only machines detected as server or domain controller are marked as servers
                // here; the others keep ComputerInfo's default type.
                if (type == MachineType.Server || type == MachineType.DomainControler)
                    computer.MachineFunctionalType = ComputerTypes.IsServer;
                Manager.AddComputer(computer);
                // Collects each added computer's Id, in the order the computers were added.
                ComputersIds.Add(computer.Id);
            }
            // Tells the caller which group the computers went to, which may differ from the group
            // selected on entry.
            GroupId = group.Id;
            // Writes one audit entry with all the added names, joined by commas.
            EventsManagerAudit.Audit.LogInfo(Resources.AuditAddComputer, string.Join(", ", items.ConvertAll(i => i.Text).ToArray()));
            return true;
        }
    }
}
