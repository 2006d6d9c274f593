/*
 * Shows a fixed-size dialog of check boxes, one per log format name, and reads or sets which ones
 * are checked through Formats.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ScanningProfiles
{
    /// <summary>
    /// Picks the log formats a rule takes events of (windows, syslog, text, snmp, sql, oracle).
    /// </summary>
    public class DlgSelectLogFormat : Form
    {
        /// <summary>
        /// The list is filled from this array, so this order is also the order Formats returns.
        /// </summary>
        public static readonly string[] LogFormats = { "windows", "syslog", "text", "snmp", "sql", "oracle" };

        private CheckedListBox lstFormats;
        private Button btnOK;
        private Button btnCancel;

        public DlgSelectLogFormat()
        {
            lstFormats = new CheckedListBox { Name = "lstFormats", CheckOnClick = true, Location = new Point(12, 12), Size = new Size(200, 110) };
            lstFormats.Items.AddRange(LogFormats);
            btnOK = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(56, 132) };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(137, 132) };
            Controls.AddRange(new Control[] { lstFormats, btnOK, btnCancel });
            // Enter and Esc close the dialog with OK or Cancel through the buttons' DialogResult
            // values.
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(224, 167);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Log Formats";
        }

        /// <summary>
        /// The checked formats, in the list's order; setting checks those of the names given.
        /// </summary>
        public List<string> Formats
        {
            get
            {
                List<string> formats = new List<string>();
                foreach (object item in lstFormats.CheckedItems)
                    formats.Add((string)item);
                return formats;
            }
            set
            {
                // Matching ignores case, so "SYSLOG" checks "syslog". A null list unchecks
                // everything, and names that are not in the list are ignored.
                for (int i = 0; i < lstFormats.Items.Count; i++)
                    lstFormats.SetItemChecked(i, value != null && value.Exists(f => string.Compare(f, (string)lstFormats.Items[i], true) == 0));
            }
        }
    }
}
