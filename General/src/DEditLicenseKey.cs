using System;
using System.Drawing;
using System.Windows.Forms;
using CalvaTro;
using CommonUtils.PropertyPage;
using General.Properties;
using selmcrmi;

namespace General
{
    /// <summary>
    /// The licence key dialog the licensing page opens: shows the stored key and, on OK after a
    /// change, stores the key typed (selmcrmi.Licensing). It judges nothing; the page asks
    /// LicenseValidator about the stored key when it refreshes.
    /// </summary>
    public class DEditLicenseKey : PropertyPageBase
    {
        private TabPage tabPageGeneral = new TabPage();
        private PropertyPageHeader header = new PropertyPageHeader();
        private Label lblLicenseKey = new Label();
        private TextBox txtLicenseKey = new TextBox();

        public DEditLicenseKey(IFramework framework)
        {
            Framework = framework;
            Text = Resources.LicenseKey;
            ClientSize = new Size(399, 200);
            header.Image = Resources.key16;
            header.Title = Resources.LicenseKey;
            header.Location = new Point(6, 6);
            lblLicenseKey.Text = "Enter the license key:";
            lblLicenseKey.Location = new Point(12, 72);
            lblLicenseKey.AutoSize = true;
            txtLicenseKey.Name = "txtLicenseKey";
            txtLicenseKey.Location = new Point(12, 92);
            txtLicenseKey.Size = new Size(352, 20);
            tabPageGeneral.Text = "General";
            tabPageGeneral.Controls.Add(header);
            tabPageGeneral.Controls.Add(lblLicenseKey);
            tabPageGeneral.Controls.Add(txtLicenseKey);
            tabProperties.TabPages.Add(tabPageGeneral);
            Load += new EventHandler(DEditLicenseKey_Load);
            txtLicenseKey.TextChanged += new EventHandler(txtLicenseKey_TextChanged);
            SaveData += new SaveDataDelegate(DEditLicenseKey_SaveData);
        }

        private void DEditLicenseKey_Load(object sender, EventArgs e)
        {
            txtLicenseKey.Text = new Licensing().LicenseKey;
            // Showing the stored key is no change.
            IsDirty = false;
        }

        private void txtLicenseKey_TextChanged(object sender, EventArgs e)
        {
            IsDirty = true;
        }

        private void DEditLicenseKey_SaveData(bool isNew, PropertyPageBase sender)
        {
            Licensing licensing = new Licensing();
            licensing.LicenseKey = txtLicenseKey.Text.Trim();
            licensing.SaveUpdates();
        }
    }
}
