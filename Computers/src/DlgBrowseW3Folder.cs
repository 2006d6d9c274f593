/*
 * Asks for a folder of text logs and the file name pattern within it. The caller reads the two
 * public text boxes after OK. The folder can be typed or picked with the folder browser, and the
 * pattern starts as *.log. OK is refused while either field is blank.
 */
using System.Windows.Forms;
using CommonUtils;
using Computers.Dialogs;

namespace Computers
{
    /// <summary>
    /// A folder of text logs (as the computer sees it, e.g. C:\inetpub\logs\LogFiles) and the
    /// name pattern of its log files.
    /// </summary>
    public class DlgBrowseW3Folder : Form
    {
        public TextBox edFolder;
        public TextBox edFile;

        public DlgBrowseW3Folder()
        {
            // This check reads edFolder and edFile, which are created below. It only runs when OK
            // is clicked, after the constructor has finished.
            DialogLayout.MakeDialog(this, "Text log folder", 420, 130, delegate
            {
                if (edFolder.Text.Trim().Length > 0 && edFile.Text.Trim().Length > 0)
                    return true;
                MsgBox.Show(this, "Enter the folder and the log file names.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            });
            DialogLayout.AddLabel(this, "Folder:", 12, 16, 70);
            edFolder = DialogLayout.AddTextBox(this, "edFolder", 90, 16, 240, null);
            DialogLayout.AddButton(this, "btnBrowse", "&Browse...", 336, 14, delegate
            {
                // The folder browser is disposed after use, and a cancelled choice leaves the
                // typed folder unchanged.
                using (FolderBrowserDialog dlg = new FolderBrowserDialog())
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        edFolder.Text = dlg.SelectedPath;
            });
            DialogLayout.AddLabel(this, "Files:", 12, 46, 70);
            edFile = DialogLayout.AddTextBox(this, "edFile", 90, 46, 240, null);
            edFile.Text = "*.log";
        }
    }
}
