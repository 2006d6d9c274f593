/*
 * Edits one audited database server (DataObject as a SQLServerInfo) on two tabs. General holds
 * whether the server is enabled, whether its audit settings come from the parent group, its
 * audited databases and its archive option. Credentials holds whether the login comes from the
 * group, and which authentication, user name and password it uses. Load copies the server into the
 * controls, and every control change goes through OnChange to mark the page dirty and refresh
 * which controls can be edited. ValidateData refuses an empty user name, and SaveData writes the
 * controls back to the server.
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
    /// Properties of a SQL Server or Oracle server (DataObject, a SQLServerInfo of Group): state,
    /// its own login or the group's, its own audit settings or the group's. The page stores the
    /// settings on SaveData.
    /// </summary>
    public class DSQLServerProperties : PropertyPageBase
    {
        private CheckBox chkEnabled;
        private CheckBox chkInheritCredentials;
        private RadioButton rbWinAuth;
        private RadioButton rbSqlAuth;
        private TextBox edUserName;
        private TextBox edPassword;
        private CheckBox chkInheritSettings;
        private TextBox edDatabases;
        private CheckBox chkArchiveAll;
        /// <summary>
        /// True when Group is an Oracle group. It is set in Load and read by UpdateDialog, which
        /// then keeps the database list disabled.
        /// </summary>
        private bool oracle;

        public DSQLServerProperties()
        {
            TabPage general = new TabPage("General");
            chkEnabled = DialogLayout.AddCheckBox(general, "chkEnabled", Resources.Enabled, 12, 16, 340, OnChange);
            chkInheritSettings = DialogLayout.AddCheckBox(general, "chkInheritSettings", Resources.InheritedFromParentGroup, 12, 46, 340, OnChange);
            DialogLayout.AddLabel(general, "Audited databases (comma separated, empty for all):", 12, 76, 350);
            edDatabases = DialogLayout.AddTextBox(general, "edDatabases", 12, 100, 348, OnChange);
            chkArchiveAll = DialogLayout.AddCheckBox(general, "chkArchiveAll", Resources.ArchiveAll, 12, 132, 348, OnChange);
            tabProperties.TabPages.Add(general);

            TabPage credentials = new TabPage("Credentials");
            chkInheritCredentials = DialogLayout.AddCheckBox(credentials, "chkInheritCredentials", Resources.InheritedFromParentGroup, 12, 16, 340, OnChange);
            rbWinAuth = DialogLayout.AddRadioButton(credentials, "rbWinAuth", Resources.WinAuth, 12, 46, 340, OnChange);
            rbSqlAuth = DialogLayout.AddRadioButton(credentials, "rbSqlAuth", Resources.SQLServerAuth, 12, 70, 340, OnChange);
            DialogLayout.AddLabel(credentials, "User name:", 30, 100, 80);
            edUserName = DialogLayout.AddTextBox(credentials, "edUserName", 120, 100, 230, OnChange);
            DialogLayout.AddLabel(credentials, "Password:", 30, 130, 80);
            edPassword = DialogLayout.AddTextBox(credentials, "edPassword", 120, 130, 230, OnChange);
            edPassword.UseSystemPasswordChar = true;
            tabProperties.TabPages.Add(credentials);

            Load += new EventHandler(DSQLServerProperties_Load);
            ValidateData += new ValidateDataDelegate(DSQLServerProperties_ValidateData);
            SaveData += new SaveDataDelegate(DSQLServerProperties_SaveData);
        }

        /// <summary>
        /// The group of the server.
        /// </summary>
        public SQLGroupInfo Group { get; set; }

        /// <summary>
        /// Null when DataObject is some other type, so every handler here relies on the page having
        /// been given a SQLServerInfo.
        /// </summary>
        private SQLServerInfo Server
        {
            get { return DataObject as SQLServerInfo; }
        }

        private void DSQLServerProperties_Load(object sender, EventArgs e)
        {
            Text = Server.Name;
            // A missing Group counts as SQL Server, not Oracle.
            oracle = Group != null && Group.SqlServerType == SQLType.Oracle;
            chkEnabled.Checked = Server.Enabled;
            chkInheritSettings.Checked = Server.InheritSettings;
            // The names are shown joined with ", ", so master and sales become "master, sales".
            // SaveData parses this text back into names.
            edDatabases.Text = string.Join(", ", Server.Databases.ToArray());
            chkArchiveAll.Checked = Server.ArchiveAll;
            chkInheritCredentials.Checked = Server.InheritCredentials;
            rbSqlAuth.Text = oracle ? Resources.OracleServerAuth : Resources.SQLServerAuth;
            // The stored flag picks database (SQL Server or Oracle) authentication; otherwise
            // Windows authentication is the checked one.
            rbSqlAuth.Checked = Server.SQLServerAuth;
            rbWinAuth.Checked = !Server.SQLServerAuth;
            edUserName.Text = Server.UserName;
            // The stored password is never shown. A non-empty one is replaced by the DummyPassword
            // placeholder, which SaveData recognises so that it keeps the stored value.
            edPassword.Text = string.IsNullOrEmpty(Server.Password) ? "" : Resources.DummyPassword;
            tabProperties.SelectedIndex = 0;
            UpdateDialog();
            // Setting the controls above fires their change handlers, which mark the page dirty,
            // so the flag is cleared last to start the page unchanged.
            IsDirty = false;
        }

        private void OnChange(object sender, EventArgs e)
        {
            IsDirty = true;
            UpdateDialog();
        }

        private void UpdateDialog()
        {
            // On a read-only page the enabled states are left as they are.
            if (IsReadOnly)
                return;
            // The database list and archive option are only editable while the server keeps its
            // own audit settings, and the list stays disabled for Oracle.
            edDatabases.Enabled = !chkInheritSettings.Checked && !oracle;
            chkArchiveAll.Enabled = !chkInheritSettings.Checked;
            rbWinAuth.Enabled = rbSqlAuth.Enabled = !chkInheritCredentials.Checked;
            // User name and password are only editable for the server's own login with database
            // authentication.
            edUserName.Enabled = edPassword.Enabled = !chkInheritCredentials.Checked && rbSqlAuth.Checked;
        }

        private bool DSQLServerProperties_ValidateData()
        {
            // A user name is only required for the server's own login with database
            // authentication. Whitespace alone counts as empty.
            if (!chkInheritCredentials.Checked && rbSqlAuth.Checked && edUserName.Text.Trim().Length == 0)
            {
                MsgBox.Show(this, Resources.UserNameFieldEmpty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            return true;
        }

        private void DSQLServerProperties_SaveData(bool isNew, PropertyPageBase sender)
        {
            Server.Enabled = chkEnabled.Checked;
            Server.InheritSettings = chkInheritSettings.Checked;
            Server.Databases = Utils.StringToStringArray(edDatabases.Text);
            Server.ArchiveAll = chkArchiveAll.Checked;
            Server.InheritCredentials = chkInheritCredentials.Checked;
            Server.SQLServerAuth = rbSqlAuth.Checked;
            // With Windows authentication the user name is cleared; otherwise it is saved trimmed.
            Server.UserName = rbSqlAuth.Checked ? edUserName.Text.Trim() : "";
            // Windows authentication clears the password. An unchanged placeholder leaves the
            // stored password as it is, and any other text, even empty, replaces it.
            if (!rbSqlAuth.Checked)
                Server.Password = "";
            else if (edPassword.Text != Resources.DummyPassword)
                Server.Password = edPassword.Text;
        }
    }
}
