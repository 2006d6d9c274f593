using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace CommonUtils.QSDMinimizeButton
{
    /// <summary>
    /// A quick guide shown over a page: its title, a description, a link that opens the guide's
    /// document (NavigateTo) and a close link, which raises closeControl.
    /// </summary>
    public class QuickGuide : UserControl
    {
        private Label lblTitle;
        private Label lblDescription;
        private LinkLabel lnkOpen;
        private LinkLabel lnkClose;
        private string navigateTo = "";

        public event EventHandler closeControl;

        public QuickGuide()
        {
            lblTitle = new Label { Location = new Point(12, 12), AutoSize = true, Font = new Font(Font.FontFamily, 12f, FontStyle.Bold) };
            lblDescription = new Label { Location = new Point(12, 44), Size = new Size(460, 80) };
            lnkOpen = new LinkLabel { Location = new Point(12, 130), AutoSize = true, Text = "Open the guide", Visible = false };
            lnkClose = new LinkLabel { Location = new Point(12, 154), AutoSize = true, Text = "Close the guide" };
            lnkOpen.LinkClicked += delegate { Process.Start(navigateTo); };
            lnkClose.LinkClicked += delegate
            {
                if (closeControl != null)
                    closeControl(this, EventArgs.Empty);
            };
            Controls.AddRange(new Control[] { lblTitle, lblDescription, lnkOpen, lnkClose });
        }

        public string Title
        {
            get { return lblTitle.Text; }
            set { lblTitle.Text = value; }
        }

        public string Description
        {
            get { return lblDescription.Text; }
            set { lblDescription.Text = value; }
        }

        /// <summary>
        /// The document of the guide (a file or address).
        /// </summary>
        public string NavigateTo
        {
            get { return navigateTo; }
            set
            {
                navigateTo = value;
                lnkOpen.Visible = !string.IsNullOrEmpty(value);
            }
        }
    }
}
