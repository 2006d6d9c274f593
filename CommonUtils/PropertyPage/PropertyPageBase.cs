using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CalvaTro;

namespace CommonUtils.PropertyPage
{
    /// <summary>
    /// The tabbed properties dialog of the console. A page adds its tabs to tabProperties, sets
    /// IsDirty when the user changes something and handles ValidateData and SaveData. OK on a
    /// changed page asks every ValidateData handler (one false keeps the dialog open), raises
    /// SaveData and closes with DialogResult.OK; Cancel closes without saving. A read-only page
    /// shows its tabs with their controls disabled and only Cancel enabled.
    /// </summary>
    public class PropertyPageBase : Form
    {
        public delegate void SaveDataDelegate(bool isNew, PropertyPageBase sender);

        public delegate bool ValidateDataDelegate();

        public event SaveDataDelegate SaveData;

        public event ValidateDataDelegate ValidateData;

        protected TabControl tabProperties;
        protected Button btnOK;
        protected Button btnCancel;
        protected Button btnApply;
        private bool isNew;

        public PropertyPageBase()
        {
            tabProperties = new TabControl();
            btnOK = new Button();
            btnCancel = new Button();
            btnApply = new Button();
            SuspendLayout();
            ClientSize = new Size(399, 408);
            tabProperties.Name = "tabProperties";
            tabProperties.Location = new Point(7, 7);
            tabProperties.Size = new Size(385, 361);
            tabProperties.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            btnOK.Name = "btnOK";
            btnOK.Text = "OK";
            btnOK.Location = new Point(236, 376);
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Click += new EventHandler(btnOK_Click);
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            btnCancel.Location = new Point(317, 376);
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            Controls.Add(tabProperties);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            // Apply saves and keeps the dialog open; a page that offers it shows it.
            btnApply.Name = "btnApply";
            btnApply.Text = "Apply";
            btnApply.Visible = false;
            btnApply.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnApply.Click += new EventHandler(btnApply_Click);
            Controls.Add(btnApply);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsDirty { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsReadOnly { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IFramework Framework { get; set; }

        /// <summary>
        /// The object the page shows and edits.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object DataObject { get; set; }

        /// <summary>
        /// Prepares the page for an object: a new one (SaveData then tells its handlers so) or an
        /// existing one, editable or read-only.
        /// </summary>
        public void Initialize(bool isNew, bool isReadOnly, object dataObject)
        {
            this.isNew = isNew;
            IsReadOnly = isReadOnly;
            DataObject = dataObject;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!IsReadOnly)
                return;
            btnOK.Enabled = false;
            foreach (TabPage page in tabProperties.TabPages)
            {
                foreach (Control control in page.Controls)
                    control.Enabled = false;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (Apply())
                DialogResult = DialogResult.OK;
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            Apply();
        }

        /// <summary>
        /// Checks and saves what changed; false when a check refuses it.
        /// </summary>
        private bool Apply()
        {
            if (!IsDirty)
                return true;
            if (ValidateData != null)
            {
                foreach (ValidateDataDelegate validate in ValidateData.GetInvocationList())
                {
                    if (!validate())
                        return false;
                }
            }
            if (SaveData != null)
                SaveData(isNew, this);
            // Saved once, the object is no longer new.
            isNew = false;
            IsDirty = false;
            return true;
        }
    }
}
