/*
 * Thin subclasses of WinForms controls, plus a text box that shows grey cue text while it is empty
 * by sending the Win32 EM_SETCUEBANNER message.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace landetro.NSM.WinForms.Controls
{
    public class LinkLabelNSM : LinkLabel
    {
        public LinkLabelNSM() : base() { }
    }
    public class ButtonNSM : Button
    {
        public ButtonNSM() : base() { }
    }
    public class WatermarkTextBox : TextBox
    {
        private const uint ECM_FIRST = 0x1500;
        private const uint EM_SETCUEBANNER = ECM_FIRST + 1;

        private string watermarkText;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, uint wParam, [MarshalAs(UnmanagedType.LPWStr)]string lParam);

        public WatermarkTextBox()
        {
            
        }

        /// <summary>
        /// Each assignment sends the new text to the window immediately.
        /// </summary>
        public string WatermarkText
        {
            get { return watermarkText; }
            set
            {
                watermarkText = value;
                SetWatermark(watermarkText);
            }
        }

        private void SetWatermark(string watermarkText)
        {
            // Reading Handle creates the window if it does not exist yet; wParam 0 hides the cue
            // while the box has focus.
            SendMessage(this.Handle, EM_SETCUEBANNER, 0, watermarkText);
        }
    }

    public class WatermarkTextBoxNSM : WatermarkTextBox
    {
        public WatermarkTextBoxNSM() : base() { }
    }
}
