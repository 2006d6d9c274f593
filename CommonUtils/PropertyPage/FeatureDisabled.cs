using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommonUtils.PropertyPage
{
    /// <summary>
    /// Shown on a properties tab in place of a feature the licence does not include, with links to
    /// more details and to updating the licence.
    /// </summary>
    public class FeatureDisabled : UserControl
    {
        public event EventHandler MoreDetailsLinkClicked;

        public event EventHandler UpdateLicenseLinkClicked;

        public FeatureDisabled()
        {
            Label lblText = new Label { Location = new Point(8, 8), Size = new Size(340, 32), Text = "This feature is not included in your license." };
            LinkLabel lnkDetails = new LinkLabel { Location = new Point(8, 44), AutoSize = true, Text = "More details" };
            LinkLabel lnkUpdate = new LinkLabel { Location = new Point(8, 64), AutoSize = true, Text = "Update the license" };
            lnkDetails.LinkClicked += delegate
            {
                if (MoreDetailsLinkClicked != null)
                    MoreDetailsLinkClicked(this, EventArgs.Empty);
            };
            lnkUpdate.LinkClicked += delegate
            {
                if (UpdateLicenseLinkClicked != null)
                    UpdateLicenseLinkClicked(this, EventArgs.Empty);
            };
            Controls.AddRange(new Control[] { lblText, lnkDetails, lnkUpdate });
        }
    }
}
