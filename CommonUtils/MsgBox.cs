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
    }
}
