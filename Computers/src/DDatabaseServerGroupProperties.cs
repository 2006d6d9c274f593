/*
 * Edits a SQLGroupInfo through a two-tab page built in code. On Load the group's values are copied
 * into the controls. Each control change runs OnChange, which marks the page dirty and refreshes
 * which credential fields are enabled. ValidateData blocks a save with an empty name or an empty
 * SQL user. SaveData writes the controls back into the same object.
 */
using System;
using System.Windows.Forms;
using CommonUtils;
using CommonUtils.PropertyPage;
using Computers.Dialogs;
using Computers.Properties;
using selmcrmi;
using selmcrmi.SQLServerAudit;

namespace Computers
{
    /// <summary>
    /// Properties of a group of SQL Server or Oracle servers (DataObject, a SQLGroupInfo; a new one
    /// has no Id yet): name, description, state, the login its servers inherit and what is done
    /// with their audit records. The page stores the group on SaveData.
    /// </summary>
    public class DDatabaseServerGroupProperties : PropertyPageBase
    {
        private TextBox edName;
        private TextBox edDescription;
        private CheckBox chkEnabled;
        private RadioButton rbWinAuth;
        private RadioButton rbSqlAuth;
        private TextBox edUserName;
        private TextBox edPassword;
        private TextBox edDatabases;
        private CheckBox chkArchiveAll;

        public DDatabaseServerGroupProperties()
        {
            TabPage general = new TabPage(Resources.GroupTitle);
            DialogLayout.AddLabel(general, "Name:", 12, 16, 90);
            edName = DialogLayout.AddTextBox(general, "edName", 110, 16, 250, OnChange);
            DialogLayout.AddLabel(general, "Description:", 12, 46, 90);
            edDescription = DialogLayout.AddTextBox(general, "edDescription", 110, 46, 250, OnChange);
            chkEnabled = DialogLayout.AddCheckBox(general, "chkEnabled", Resources.Enabled, 110, 76, 250, OnChange);
            DialogLayout.AddLabel(general, "Audited databases (comma separated, empty for all):", 12, 110, 350);
            edDatabases = DialogLayout.AddTextBox(general, "edDatabases", 12, 134, 348, OnChange);
            chkArchiveAll = DialogLayout.AddCheckBox(general, "chkArchiveAll", Resources.ArchiveAll, 12, 166, 348, OnChange);
            tabProperties.TabPages.Add(general);

            TabPage credentials = new TabPage("Credentials");
            rbWinAuth = DialogLayout.AddRadioButton(credentials, "rbWinAuth", Resources.WinAuth, 12, 16, 340, OnChange);
            rbSqlAuth = DialogLayout.AddRadioButton(credentials, "rbSqlAuth", Resources.SQLServerAuth, 12, 40, 340, OnChange);
            DialogLayout.AddLabel(credentials, "User name:", 30, 70, 80);
            edUserName = DialogLayout.AddTextBox(credentials, "edUserName", 120, 70, 230, OnChange);
            DialogLayout.AddLabel(credentials, "Password:", 30, 100, 80);
            edPassword = DialogLayout.AddTextBox(credentials, "edPassword", 120, 100, 230, OnChange);
            edPassword.UseSystemPasswordChar = true;
            tabProperties.TabPages.Add(credentials);

            // Group reads DataObject on every access, so DataObject must be a SQLGroupInfo before
            // Load runs; otherwise Load dereferences null.
            Load += new EventHandler(DDatabaseServerGroupProperties_Load);
            ValidateData += new ValidateDataDelegate(DDatabaseServerGroupProperties_ValidateData);
            SaveData += new SaveDataDelegate(DDatabaseServerGroupProperties_SaveData);
        }

        private SQLGroupInfo Group
        {
            get { return DataObject as SQLGroupInfo; }
        }

        private void DDatabaseServerGroupProperties_Load(object sender, EventArgs e)
        {
            Text = Group.Name;
            bool oracle = Group.SqlServerType == SQLType.Oracle;
            edName.Text = Group.Name;
            edDescription.Text = Group.Description;
            chkEnabled.Checked = Group.Enabled;
            // The list is joined with ", ", so ["A","B"] shows as "A, B".
            edDatabases.Text = string.Join(", ", Group.Databases.ToArray());
            // For Oracle groups the database list cannot be edited. The SQL-auth radio text is
            // switched to the Oracle wording.
            edDatabases.Enabled = !oracle;
            chkArchiveAll.Checked = Group.ArchiveAll;
            rbSqlAuth.Text = oracle ? Resources.OracleServerAuth : Resources.SQLServerAuth;
            rbSqlAuth.Checked = Group.SQLServerAuth;
            rbWinAuth.Checked = !Group.SQLServerAuth;
            edUserName.Text = Group.UserName;
            // A stored password is never put in the box. A placeholder marks that one exists, and
            // an empty password leaves the box empty.
            edPassword.Text = string.IsNullOrEmpty(Group.Password) ? "" : Resources.DummyPassword;
            tabProperties.SelectedIndex = 0;
            UpdateDialog();
            // Setting Text and Checked above fires OnChange, which sets IsDirty to true. This
            // final line resets it, so only a new group (empty Id) starts dirty.
            IsDirty = Group.Id == Guid.Empty;
        }

        private void OnChange(object sender, EventArgs e)
        {
            IsDirty = true;
            UpdateDialog();
        }

        private void UpdateDialog()
        {
            // User name and password can only be edited under SQL authentication and when the page
            // is not read-only.
            edUserName.Enabled = edPassword.Enabled = rbSqlAuth.Checked && !IsReadOnly;
        }

        private bool DDatabaseServerGroupProperties_ValidateData()
        {
            if (edName.Text.Trim().Length == 0)
            {
                MsgBox.Show(this, Resources.InvalidGroupName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            // A user name is required only for SQL authentication; the password may be left empty.
            if (rbSqlAuth.Checked && edUserName.Text.Trim().Length == 0)
            {
                MsgBox.Show(this, Resources.UserNameFieldEmpty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            return true;
        }

        private void DDatabaseServerGroupProperties_SaveData(bool isNew, PropertyPageBase sender)
        {
            Group.Name = edName.Text.Trim();
            Group.Description = edDescription.Text;
            Group.Enabled = chkEnabled.Checked;
            Group.Databases = Utils.StringToStringArray(edDatabases.Text);
            Group.ArchiveAll = chkArchiveAll.Checked;
            Group.SQLServerAuth = rbSqlAuth.Checked;
            // With Windows authentication both user name and password are cleared.
            Group.UserName = rbSqlAuth.Checked ? edUserName.Text.Trim() : "";
            // Under SQL authentication an untouched placeholder keeps the stored password, and any
            // other text, including an empty box, replaces it.
            if (!rbSqlAuth.Checked)
                Group.Password = "";
            else if (edPassword.Text != Resources.DummyPassword)
                Group.Password = edPassword.Text;
        }
    }
}
