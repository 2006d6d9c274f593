using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CommonUtils.Wizard
{
    public delegate void PageEventHandler(object sender, PageEventArgs e);

    /// <summary>
    /// Names the page the wizard goes to; a handler sets it back to its own page to stay there.
    /// </summary>
    public class PageEventArgs : EventArgs
    {
        public PageEventArgs(WizardPage page)
        {
            Page = page;
        }

        public WizardPage Page { get; set; }
    }

    /// <summary>
    /// One page of a Wizard. Leaving it with Next raises CloseFromNext, with Back CloseFromBack.
    /// </summary>
    public class WizardPage : Panel
    {
        public WizardPage()
        {
            Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Next on this page finishes the wizard, whatever pages follow.
        /// </summary>
        public bool IsFinishPage { get; set; }

        public event PageEventHandler CloseFromNext;

        public event PageEventHandler CloseFromBack;

        /// <summary>
        /// The page is shown after Next on the page before it.
        /// </summary>
        public event EventHandler ShowFromNext;

        internal void OnShowFromNext()
        {
            if (ShowFromNext != null)
                ShowFromNext(this, EventArgs.Empty);
        }

        internal void OnCloseFromNext(PageEventArgs e)
        {
            if (CloseFromNext != null)
                CloseFromNext(this, e);
        }

        internal void OnCloseFromBack(PageEventArgs e)
        {
            if (CloseFromBack != null)
                CloseFromBack(this, e);
        }
    }

    public class WizardPageCollection : Collection<WizardPage>
    {
        public void AddRange(WizardPage[] pages)
        {
            foreach (WizardPage page in pages)
                Add(page);
        }
    }

    /// <summary>
    /// The pages of a wizard dialog, one shown at a time, above the Back, Next and Cancel buttons.
    /// Next on the last page (or a finish page) asks the dialog to close; the dialog decides the
    /// result (its FormClosing may keep it open). Cancel closes it with DialogResult.Cancel.
    /// </summary>
    public class Wizard : UserControl
    {
        public Button btnBack;
        public Button btnNext;
        public Button btnCancel;
        private Panel panelButtons;
        private WizardPage current;

        public Wizard()
        {
            Pages = new WizardPageCollection();
            panelButtons = new Panel { Dock = DockStyle.Bottom, Height = 44 };
            btnBack = new Button { Name = "btnBack", Text = "< &Back", Size = new Size(75, 23), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            btnNext = new Button { Name = "btnNext", Text = "&Next >", Size = new Size(75, 23), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Size = new Size(75, 23), Anchor = AnchorStyles.Top | AnchorStyles.Right, DialogResult = DialogResult.Cancel };
            panelButtons.Controls.AddRange(new Control[] { btnBack, btnNext, btnCancel });
            panelButtons.Resize += delegate
            {
                btnCancel.Location = new Point(panelButtons.Width - 87, 11);
                btnNext.Location = new Point(panelButtons.Width - 172, 11);
                btnBack.Location = new Point(panelButtons.Width - 249, 11);
            };
            btnBack.Click += new EventHandler(btnBack_Click);
            btnNext.Click += new EventHandler(btnNext_Click);
            Controls.Add(panelButtons);
            Dock = DockStyle.Fill;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public WizardPageCollection Pages { get; private set; }

        /// <summary>
        /// Keeps the buttons disabled whatever the Enabled properties say.
        /// </summary>
        public bool IsDisableButtons { get; set; }

        public bool NextEnabled
        {
            get { return btnNext.Enabled; }
            set { btnNext.Enabled = value && !IsDisableButtons; }
        }

        public bool BackEnabled
        {
            get { return btnBack.Enabled; }
            set { btnBack.Enabled = value && !IsDisableButtons; }
        }

        public bool CancelEnabled
        {
            get { return btnCancel.Enabled; }
            set { btnCancel.Enabled = value && !IsDisableButtons; }
        }

        public WizardPage CurrentPage
        {
            get { return current; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (current == null && Pages.Count > 0)
                ActivatePage(Pages[0]);
        }

        public void ActivatePage(WizardPage page)
        {
            foreach (WizardPage other in Pages)
                other.Visible = other == page;
            current = page;
            page.BringToFront();
            int index = Pages.IndexOf(page);
            BackEnabled = index > 0;
            btnNext.Text = page.IsFinishPage || index == Pages.Count - 1 ? "&Finish" : "&Next >";
        }

        /// <summary>
        /// Shows the page (after the pages were reordered, say).
        /// </summary>
        public void NextTo(WizardPage page)
        {
            ActivatePage(page);
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            if (current == null)
                return;
            int index = Pages.IndexOf(current);
            WizardPage next = current.IsFinishPage || index + 1 >= Pages.Count ? null : Pages[index + 1];
            PageEventArgs args = new PageEventArgs(next);
            current.OnCloseFromNext(args);
            if (next == null)
            {
                Form form = FindForm();
                if (form != null)
                    form.Close();
            }
            else if (args.Page != null && args.Page != current)
            {
                ActivatePage(args.Page);
                args.Page.OnShowFromNext();
            }
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            int index = Pages.IndexOf(current);
            if (index <= 0)
                return;
            PageEventArgs args = new PageEventArgs(Pages[index - 1]);
            current.OnCloseFromBack(args);
            if (args.Page != null && args.Page != current)
                ActivatePage(args.Page);
        }
    }

    /// <summary>
    /// The band at the top of a wizard page: a bold title, a description and an image on the
    /// right.
    /// </summary>
    public class Header : UserControl
    {
        private Label lblTitle;
        private Label lblDescription;
        private PictureBox picture;

        public Header()
        {
            lblTitle = new Label { Location = new Point(12, 10), AutoSize = true, Font = new Font(Font, FontStyle.Bold) };
            lblDescription = new Label { Location = new Point(24, 30), Size = new Size(380, 28) };
            picture = new PictureBox { Dock = DockStyle.Right, Width = 64, SizeMode = PictureBoxSizeMode.CenterImage };
            Controls.AddRange(new Control[] { lblTitle, lblDescription, picture });
            Dock = DockStyle.Top;
            Height = 64;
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

        public Image Image
        {
            get { return picture.Image; }
            set { picture.Image = value; }
        }
    }
}
