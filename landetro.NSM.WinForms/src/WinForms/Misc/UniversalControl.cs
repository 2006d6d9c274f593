/*
 * Adapts any WinForms control to IUniversalControl by forwarding every member straight to the
 * wrapped control. The adapter keeps no state of its own, so several adapters over one control
 * always agree.
 */
using System.Windows.Forms;
using landetro.NSM.Interfaces;

namespace landetro.NSM.WinForms.Misc
{
    /// <summary>
    /// IUniversalControl over any WinForms control.
    /// </summary>
    public class UniversalControl : IUniversalControl
    {
        private readonly Control control;

        public UniversalControl(Control control)
        {
            this.control = control;
        }

        public object ControlInstance
        {
            get { return control; }
        }

        public bool Enabled
        {
            get { return control.Enabled; }
            set { control.Enabled = value; }
        }

        public bool Visible
        {
            get { return control.Visible; }
            set { control.Visible = value; }
        }

        /// <summary>
        /// Sets the control's own Cursor, which WinForms shows while the pointer is over that
        /// control; ShowDefaultCursor undoes it.
        /// </summary>
        public void ShowWaitCursor()
        {
            control.Cursor = Cursors.WaitCursor;
        }

        public void ShowDefaultCursor()
        {
            control.Cursor = Cursors.Default;
        }
    }
}
