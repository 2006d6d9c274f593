using System.Windows.Forms;
using selmcrmi;

namespace CommonUtils
{
    /// <summary>
    /// Message boxes captioned with the product's short name.
    /// </summary>
    public static class MsgBox
    {
        public static DialogResult Show(string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, new Branding().GetProperty("ProductNameShort"), buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, new Branding().GetProperty("ProductNameShort"), buttons, icon);
        }

        /// <summary>
        /// Sounds the system's beep (the type is the Windows MessageBeep sound).
        /// </summary>
        public static void MessageBeep(int type)
        {
            System.Media.SystemSounds.Beep.Play();
        }
    }
}
