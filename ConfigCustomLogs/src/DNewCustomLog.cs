using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CommonUtils;

namespace ConfigCustomLogs
{
    /// <summary>
    /// Asks for the name of a custom event log, new or renamed. OK refuses an empty name and a
    /// name another custom log has: one of ListedLogNames when the caller gives them, else one of the
    /// stored custom logs. The log's own name (LogName when the dialog opens, LogId) is allowed.
    /// </summary>
    public class DNewCustomLog : Form
    {
        private Label lblLogName = new Label();
        private TextBox txtLogName = new TextBox();
        private Button btnOK = new Button();
        private Button btnCancel = new Button();
        private string originalName = "";

        public DNewCustomLog()
        {
            lblLogName.Text = "Custom event log name:";
            lblLogName.Location = new Point(12, 15);
            lblLogName.AutoSize = true;
            txtLogName.Name = "txtLogName";
            txtLogName.Location = new Point(12, 35);
            txtLogName.Size = new Size(300, 20);
            btnOK.Name = "btnOK";
            btnOK.Text = "OK";
            btnOK.Location = new Point(156, 70);
            btnOK.Click += new EventHandler(btnOK_Click);
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            btnCancel.Location = new Point(237, 70);
            btnCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { lblLogName, txtLogName, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(324, 105);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "New Custom Event Log";
        }

        public string LogName
        {
            get { return txtLogName.Text.Trim(); }
            set
            {
                txtLogName.Text = value;
                originalName = value;
            }
        }

        /// <summary>
        /// The id of the stored log that is renamed; Guid.Empty for a new one.
        /// </summary>
        public Guid LogId { get; set; }

        /// <summary>
        /// The names of the custom logs the caller lists.
        /// </summary>
        public List<string> ListedLogNames { get; set; }

        private bool IsNameTaken(string name)
        {
            if (ListedLogNames != null)
                return string.Compare(name, originalName, true) != 0 && ListedLogNames.Exists(n => string.Compare(n, name, true) == 0);
            return selmcrmi.DbStructure.DbStructureInfo.GetLogTablesInfo(selmcrmi.DbStructure.LogType.ltCustom)
                .Exists(l => l.Id != LogId && string.Compare(l.LogName, name, true) == 0);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (LogName.Length == 0)
            {
                MsgBox.Show(Properties.Resources.EmptyLogName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (IsNameTaken(LogName))
            {
                MsgBox.Show(string.Format(Properties.Resources.LogNameExists, LogName), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
