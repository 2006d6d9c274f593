/*
 * Collects server names on a single wizard page and, on Next, checks them against Settings and the
 * licence. If they pass, it adds one new SQLServerInfo per name to Group. Settings and Group must
 * be set before showing. DialogResult becomes OK, and Servers is filled, only on success. When
 * Next is refused, the page handler keeps the current page and sets stay, and FormClosing then
 * cancels one close. In the name box Enter presses Add; elsewhere it presses Next.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CommonUtils;
using CommonUtils.Wizard;
using Computers.Dialogs;
using Computers.Properties;
using selmcrmi;
using selmcrmi.ComputersSettings;
using selmcrmi.SQLServerAudit;

namespace Computers
{
    /// <summary>
    /// Adds SQL Server or Oracle servers (HOST or HOST\INSTANCE) to Group in Settings; the caller
    /// stores the settings. A server already configured is refused, and the licence must hold the
    /// server licences the new hosts take.
    /// </summary>
    public class NewSQLServerWizard : Form
    {
        private Wizard wizard;
        private WizardPage pageServers;
        private TextBox edServer;
        private ListBox lbServers;
        private Button btnAdd;
        private Button btnRemove;
        // Set when Next was refused: the wizard's close request that follows is cancelled.
        private bool stay;

        public NewSQLServerWizard()
        {
            Text = Resources.NewSqlServer;
            ClientSize = new Size(480, 380);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            wizard = new Wizard { Name = "wizard" };
            pageServers = new WizardPage { Name = "pageServers" };
            Panel panel = new Panel { Dock = DockStyle.Fill };
            // Add is only enabled while the name box holds non-blank text.
            edServer = DialogLayout.AddTextBox(panel, "edServer", 12, 12, 360, delegate { btnAdd.Enabled = edServer.Text.Trim().Length > 0; });
            btnAdd = DialogLayout.AddButton(panel, "btnAdd", "&Add", 384, 10, btnAdd_Click);
            lbServers = new ListBox { Name = "lbServers", Location = new Point(12, 42), Size = new Size(360, 200), SelectionMode = SelectionMode.MultiExtended };
            panel.Controls.Add(lbServers);
            btnRemove = DialogLayout.AddButton(panel, "btnRemove", "&Remove", 384, 42, btnRemove_Click);
            pageServers.Controls.Add(panel);
            pageServers.Controls.Add(new Header { Name = "headerServers", Title = Resources.SelectServers, Image = Resources.db32 });
            pageServers.CloseFromNext += new PageEventHandler(pageServers_CloseFromNext);
            wizard.Controls.Add(pageServers);
            wizard.Pages.Add(pageServers);
            Controls.Add(wizard);
            CancelButton = wizard.btnCancel;
            // Resets the page on every showing, so Servers only ever holds the last run's names.
            Load += delegate
            {
                lbServers.Items.Clear();
                edServer.Text = "";
                btnAdd.Enabled = false;
                Servers = new List<string>();
                AcceptButton = wizard.btnNext;
                ActiveControl = edServer;
            };
            FormClosing += delegate(object sender, FormClosingEventArgs e)
            {
                // After cancelling, the flag is cleared, so later closes such as Cancel go
                // through.
                e.Cancel = stay;
                stay = false;
            };
            // While a name is being typed, Enter adds it. Once the box loses focus, Enter goes
            // back to Next.
            edServer.Enter += delegate { AcceptButton = btnAdd; };
            edServer.Leave += delegate { AcceptButton = wizard.btnNext; };
        }

        public SQLServerAuditSettings Settings { get; set; }

        public SQLGroupInfo Group { get; set; }

        public bool IsReadOnly { get; set; }

        /// <summary>
        /// The names added by the last run.
        /// </summary>
        public List<string> Servers { get; private set; }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            string name = edServer.Text.Trim();
            // Each name is added only once. The check compares with case, so names that differ
            // only in case both appear.
            if (name.Length > 0 && !lbServers.Items.Contains(name))
                lbServers.Items.Add(name);
            edServer.SelectAll();
            edServer.Focus();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            // Removes from the highest selected index down, so the lower indices still point at
            // the right items.
            for (int i = lbServers.SelectedIndices.Count - 1; i >= 0; i--)
                lbServers.Items.RemoveAt(lbServers.SelectedIndices[i]);
        }

        private void pageServers_CloseFromNext(object sender, PageEventArgs e)
        {
            List<string> names = new List<string>();
            foreach (string name in lbServers.Items)
                names.Add(name);
            // Refusals are checked in order: read-only rights, then an empty list, then
            // ValidateServers.
            if (IsReadOnly)
                MsgBox.Show(this, Resources.NotEnoughRights, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            else if (names.Count == 0)
                MsgBox.Show(this, Resources.ServerListEmpty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            else if (ValidateServers(names))
            {
                foreach (string name in names)
                    Group.Servers.Add(new SQLServerInfo { Id = Guid.NewGuid(), Name = name });
                Servers = names;
                DialogResult = DialogResult.OK;
                return;
            }
            // Reached on every refusal, since the success path returns above.
            e.Page = pageServers;
            stay = true;
        }

        /// <summary>
        /// A host that is neither the host of a configured server nor a monitored computer takes
        /// a new server licence; a host monitored as a workstation can't be added.
        /// </summary>
        private bool ValidateServers(List<string> names)
        {
            foreach (string name in names)
            {
                // Any name already configured in some group refuses the whole list, naming the
                // first such server and its group.
                SQLGroupInfo group = Settings.LookupGroupByServerName(name);
                if (group != null)
                {
                    MsgBox.Show(this, string.Format(Resources.SQLServerAlreadyExistsGroup, name, group.Name), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }

            ComputersManager manager = new ComputersManager();
            List<string> newHosts = new List<string>();
            foreach (string name in names)
            {
                // The host is the part before the first backslash: DB01\SALES gives DB01, and a
                // plain DB01 gives itself.
                string host = name.Split('\\')[0];
                // A host that already has a configured server, as itself or with an instance,
                // takes no new licence. The same holds for a host counted earlier in this list, so
                // DB01\A and DB01\B count DB01 once.
                if (Settings.LookupServerByName(host) != null || Settings.LookupServerStartingWith(host + "\\") != null
                    || newHosts.Exists(h => string.Compare(h, host, StringComparison.OrdinalIgnoreCase) == 0))
                    continue;
                ComputerInfo computer = manager.GetComputerByName(host);
                // A host unknown to the computers list needs a new server licence.
                if (computer == null)
                    newHosts.Add(host);
                else if (computer.MachineFunctionalType % 0x10000 != ComputerTypes.IsServer
                    && !(computer.InheritIsServer ? manager.GetGroup(computer.GroupId) != null && manager.GetGroup(computer.GroupId).IsServer : computer.IsServer))
                {
                    MsgBox.Show(this, string.Format(Resources.LicenseWizardSqlAlreadyWks, host), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
            // With no new host, the licence is not read.
            if (newHosts.Count == 0)
                return true;
            General.LicenseValidator validator = new General.LicenseValidator(new Licensing().LicenseKey);
            // The number of servers in use plus new hosts beyond the licence's allowance. For
            // example, 8 in use, 3 new and 10 allowed give 1, which refuses the list.
            int exceed = ComputerTypes.ServersCount + newHosts.Count - validator.ServersAllowed;
            if (exceed > 0)
            {
                MsgBox.Show(this, string.Format(Resources.LicenseWizardSqlExceed, exceed), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }
    }
}
