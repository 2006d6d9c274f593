/*
 * Edits a ComputerGroupInfo through a two-tab page built in code. The Load, OnChange and SaveData
 * flow follows the database group page, with the same password placeholder. Validation also checks
 * that the name is not taken, using a ComputersManager that the caller may supply or that is
 * created on first use. Switching an existing group between server and workstation runs a licence
 * count over the computers that inherit the type. The switch is refused if the new total would
 * pass the licence or if a computer being made a workstation is a configured SQL audit server.
 */
using System;
using System.Windows.Forms;
using CommonUtils;
using CommonUtils.PropertyPage;
using Computers.Dialogs;
using Computers.Properties;
using selmcrmi;
using selmcrmi.ComputersSettings;
using selmcrmi.SQLServerAudit;

namespace Computers
{
    /// <summary>
    /// Properties of a computer group (DataObject, a ComputerGroupInfo; a new one has no Id yet):
    /// name, description, state, the licence type its computers inherit and the account used to
    /// reach them. The page stores the group on SaveData.
    /// </summary>
    public class DGroupProperties : PropertyPageBase
    {
        private TextBox edName;
        private TextBox edDescription;
        private CheckBox chkEnabled;
        private RadioButton rbServer;
        private RadioButton rbWks;
        private CheckBox chkLogonCredentials;
        private TextBox edUserName;
        private TextBox edPassword;

        public DGroupProperties()
        {
            TabPage general = new TabPage(Resources.GroupTitle);
            DialogLayout.AddLabel(general, "Name:", 12, 16, 90);
            edName = DialogLayout.AddTextBox(general, "edName", 110, 16, 250, OnChange);
            DialogLayout.AddLabel(general, "Description:", 12, 46, 90);
            edDescription = DialogLayout.AddTextBox(general, "edDescription", 110, 46, 250, OnChange);
            chkEnabled = DialogLayout.AddCheckBox(general, "chkEnabled", Resources.Enabled, 110, 76, 250, OnChange);
            DialogLayout.AddLabel(general, Resources.LicenseType, 12, 110, 340);
            rbServer = DialogLayout.AddRadioButton(general, "rbServer", Resources.ServerString, 30, 134, 300, OnChange);
            rbWks = DialogLayout.AddRadioButton(general, "rbWks", Resources.WksString, 30, 158, 300, OnChange);
            tabProperties.TabPages.Add(general);

            TabPage credentials = new TabPage("Credentials");
            chkLogonCredentials = DialogLayout.AddCheckBox(credentials, "chkLogonCredentials", "Log on to the computers with this account:", 12, 16, 340, OnChange);
            DialogLayout.AddLabel(credentials, "User name:", 30, 46, 80);
            edUserName = DialogLayout.AddTextBox(credentials, "edUserName", 120, 46, 230, OnChange);
            DialogLayout.AddLabel(credentials, "Password:", 30, 76, 80);
            edPassword = DialogLayout.AddTextBox(credentials, "edPassword", 120, 76, 230, OnChange);
            edPassword.UseSystemPasswordChar = true;
            tabProperties.TabPages.Add(credentials);

            Load += new EventHandler(DGroupProperties_Load);
            ValidateData += new ValidateDataDelegate(DGroupProperties_ValidateData);
            SaveData += new SaveDataDelegate(DGroupProperties_SaveData);
        }

        /// <summary>
        /// Names are checked against the groups it manages.
        /// </summary>
        public ComputersManager CrmiComputersManger { get; set; }

        private ComputerGroupInfo Group
        {
            get { return DataObject as ComputerGroupInfo; }
        }

        private ComputersManager Manager
        {
            // When no manager was injected, one is created on first use and cached in the
            // property.
            get { return CrmiComputersManger ?? (CrmiComputersManger = new ComputersManager()); }
        }

        private void DGroupProperties_Load(object sender, EventArgs e)
        {
            Text = Group.Name;
            edName.Text = Group.Name;
            edDescription.Text = Group.Description;
            chkEnabled.Checked = Group.Enabled;
            rbServer.Checked = Group.IsServer;
            rbWks.Checked = !Group.IsServer;
            // The credentials box starts checked exactly when the group has a stored user name.
            chkLogonCredentials.Checked = !string.IsNullOrEmpty(Group.UserName);
            edUserName.Text = Group.UserName;
            // The placeholder appears whenever a user name exists, even with an empty stored
            // password. Saving it untouched keeps whatever is stored.
            edPassword.Text = chkLogonCredentials.Checked ? Resources.DummyPassword : "";
            tabProperties.SelectedIndex = 0;
            UpdateDialog();
            // A new group is saved by OK even when nothing was changed.
            IsDirty = Group.Id == Guid.Empty;
        }

        private void OnChange(object sender, EventArgs e)
        {
            IsDirty = true;
            UpdateDialog();
        }

        private void UpdateDialog()
        {
            edUserName.Enabled = edPassword.Enabled = chkLogonCredentials.Checked && !IsReadOnly;
        }

        /// <summary>
        /// The name must be given and not taken; a changed licence type must fit the licence for
        /// the computers that inherit it, and a SQL Server host stays a server.
        /// </summary>
        private bool DGroupProperties_ValidateData()
        {
            string name = edName.Text.Trim();
            // The lookup runs only for a non-empty name.
            ComputerGroupInfo other = name.Length > 0 ? Manager.GetGroupByName(name) : null;
            if (name.Length == 0)
            {
                MsgBox.Show(this, Resources.InvalidGroupName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            // Renaming a group to its own name passes. A new group has an empty Id, so any
            // existing group with that name rejects it.
            if (other != null && other.Id != Group.Id)
            {
                MsgBox.Show(this, Resources.GroupAlreadyExist, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            if (chkLogonCredentials.Checked && edUserName.Text.Trim().Length == 0)
            {
                MsgBox.Show(this, Resources.InvalidUserName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            // Only existing groups whose type actually flips need the licence check.
            if (Group.Id != Guid.Empty && rbServer.Checked != Group.IsServer)
                return ValidateLicense();
            return true;
        }

        private bool ValidateLicense()
        {
            // This counts the inheriting computers whose licence type would change with the group.
            int changing = 0;
            SQLServerAuditSettings sqlSettings = SQLServerAuditSettingsMgr.LoadSettings();
            foreach (ComputerInfo computer in Manager.GetComputers(Group.Id))
            {
                // Computers that keep their own type are skipped. So are those whose
                // MachineFunctionalType, reduced to its low 16 bits, equals
                // ComputerTypes.IsServer.
                if (!computer.InheritIsServer || computer.MachineFunctionalType % 0x10000 == ComputerTypes.IsServer)
                    continue;
                // A computer blocks the switch to workstation if it is a SQL audit server, either
                // by exact name or as a named instance. For example, "HOST" matches "HOST\INST".
                if (rbWks.Checked && (sqlSettings.LookupServerByName(computer.Name) != null || sqlSettings.LookupServerStartingWith(computer.Name + "\\") != null))
                {
                    MsgBox.Show(this, Resources.LicenseGroupAlreadySql, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
                changing++;
            }
            if (changing == 0)
                return true;
            General.LicenseValidator validator = new General.LicenseValidator(new Licensing().LicenseKey);
            // Excess is the current count plus the changing computers minus the allowed count. For
            // example, 8 servers + 3 changing - 10 allowed = 1, so the save is refused and 1 is
            // reported.
            int exceed = rbServer.Checked ? ComputerTypes.ServersCount + changing - validator.ServersAllowed
                : ComputerTypes.WorkstationsCount + changing - validator.WorkstationsAllowed;
            if (exceed <= 0)
                return true;
            MsgBox.Show(this, string.Format(rbServer.Checked ? Resources.LicenseGroupSvrExceed : Resources.LicenseGroupWksExceed, exceed), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return false;
        }

        private void DGroupProperties_SaveData(bool isNew, PropertyPageBase sender)
        {
            Group.Name = edName.Text.Trim();
            Group.Description = edDescription.Text;
            Group.Enabled = chkEnabled.Checked;
            Group.IsServer = rbServer.Checked;
            // Without the credentials box both user name and password are cleared.
            if (!chkLogonCredentials.Checked)
            {
                Group.UserName = "";
                Group.Password = "";
            }
            else
            {
                Group.UserName = edUserName.Text.Trim();
                // The placeholder stands for the stored password.
                if (edPassword.Text != Resources.DummyPassword)
                    Group.Password = edPassword.Text;
            }
        }
    }
}
