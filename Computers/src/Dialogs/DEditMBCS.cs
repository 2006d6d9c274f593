/*
 * Edits whether multi-byte messages are decoded and with which code page. The caller sets
 * IsDecodeEnable and CodePage before showing and reads them after OK. The code page box is only
 * enabled while decoding is on, both at load and whenever the check box changes. OK checks that
 * the number is a code page the platform knows.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using CommonUtils;
using Computers.Properties;

namespace Computers.Dialogs
{
    /// <summary>
    /// Whether syslog messages in a multi-byte character set are decoded, and with which code
    /// page.
    /// </summary>
    public class DEditMBCS : Form
    {
        private CheckBox chkDecode;
        private NumericUpDown numCodePage;

        public DEditMBCS()
        {
            DialogLayout.MakeDialog(this, "Multi-byte messages", 360, 130, ValidateCodePage);
            chkDecode = DialogLayout.AddCheckBox(this, "chkDecode", "Decode multi-byte messages", 12, 12, 336, delegate { numCodePage.Enabled = chkDecode.Checked; });
            DialogLayout.AddLabel(this, "Code page:", 30, 42, 80);
            // Minimum keeps its default of 0, so the box holds 0 to 65535.
            numCodePage = new NumericUpDown { Name = "numCodePage", Location = new Point(120, 42), Size = new Size(100, 20), Maximum = 65535 };
            Controls.Add(numCodePage);
            Load += delegate { numCodePage.Enabled = chkDecode.Checked; };
        }

        public bool IsDecodeEnable
        {
            get { return chkDecode.Checked; }
            set { chkDecode.Checked = value; }
        }

        /// <summary>
        /// -1 when none is set.
        /// </summary>
        public int CodePage
        {
            get { return (int)numCodePage.Value; }
            // Negative values are stored as 0, since the box can't hold them; setting -1 and then
            // reading gives 0.
            set { numCodePage.Value = Math.Max(0, value); }
        }

        private bool ValidateCodePage()
        {
            // With decoding off, any number is accepted.
            if (!chkDecode.Checked)
                return true;
            try
            {
                // Encoding.GetEncoding throws for a number it does not know as a code page, and
                // the catch turns that into a message and a refused OK.
                Encoding.GetEncoding(CodePage);
                return true;
            }
            catch (Exception)
            {
                MsgBox.Show(this, Resources.InvalidCodePage, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
        }
    }
}
