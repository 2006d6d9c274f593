/*
 * Lets the user tick computers from every domain held by Domains, which must be set before the
 * form is shown because Load fills the list from it. Browse asks Domains to scan the typed domain,
 * which starts as the user's own, and then refills the list. A failed scan is logged and shown and
 * leaves the list as it was. OK copies the ticked names into SelectedComputers through the
 * dialog's accept callback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CommonUtils;
using CommonUtils.Computers;
using Computers.Dialogs;
using Computers.Properties;

namespace Computers
{
    /// <summary>
    /// Picks computers from the domains known (Domains); Browse asks the network for a domain's
    /// machines and keeps them in Domains. SelectedComputers are the names ticked on OK.
    /// </summary>
    public class DSelectComputers : Form
    {
        private TextBox edDomain;
        private CheckedListBox clbComputers;

        public DSelectComputers()
        {
            DialogLayout.MakeDialog(this, Resources.SelectComputers, 420, 380, SelectComputers);
            DialogLayout.AddLabel(this, "Domain:", 12, 12, 60);
            edDomain = DialogLayout.AddTextBox(this, "edDomain", 80, 12, 240, null);
            edDomain.Text = Environment.UserDomainName;
            DialogLayout.AddButton(this, "btnBrowse", "&Browse", 330, 10, btnBrowse_Click);
            clbComputers = new CheckedListBox { Name = "clbComputers", Location = new Point(12, 42), Size = new Size(396, 290), CheckOnClick = true };
            Controls.Add(clbComputers);
            SelectedComputers = new List<string>();
            Load += delegate { FillComputers(); };
        }

        public Domains Domains { get; set; }

        public List<string> SelectedComputers { get; private set; }

        /// <summary>
        /// Rebuilds the list from all domains. A name found in more than one domain is listed once,
        /// compared with case.
        /// </summary>
        private void FillComputers()
        {
            clbComputers.Items.Clear();
            foreach (Computer computer in Domains.GetAllComputers())
                if (!clbComputers.Items.Contains(computer.Name))
                    clbComputers.Items.Add(computer.Name);
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                // The wait cursor is restored in finally, whether the scan succeeds or throws.
                Cursor = Cursors.WaitCursor;
                Domains.BrowseDomain(edDomain.Text.Trim());
                FillComputers();
            }
            catch (Exception ex)
            {
                LANDETROLog.LogWarning("Browsing {0}: {1}", edDomain.Text, ex.Message);
                MsgBox.Show(this, string.Format(Resources.ScanLDErrorScanLNetwork, ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Called when OK is pressed. The list is rebuilt, so only the names ticked now are
        /// returned, and the dialog is always accepted.
        /// </summary>
        private bool SelectComputers()
        {
            SelectedComputers = new List<string>();
            foreach (string name in clbComputers.CheckedItems)
                SelectedComputers.Add(name);
            return true;
        }
    }
}
