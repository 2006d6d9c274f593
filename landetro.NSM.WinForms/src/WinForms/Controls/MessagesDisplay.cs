using System;
using System.Drawing;
using System.Windows.Forms;

namespace landetro.NSM.WinForms.Controls
{
    /// <summary>
    /// The window of the messages of a check's test run (ApplicationServices.NewMessage: the
    /// check's steps, "Check succeeded: ..." or "Check failed: ..."). AsyncShow opens it empty
    /// beside the editor, or empties it, without waiting; SmartClose closes it with the editor.
    /// </summary>
    public static class MessagesDisplay
    {
        private static Form window;
        private static ListBox list;

        public static void AsyncShow(Control owner)
        {
            if (window == null || window.IsDisposed)
            {
                window = new Form
                {
                    Name = "MessagesDisplay",
                    Text = Ex.Translate("Test results"),
                    Size = new Size(480, 260),
                    StartPosition = FormStartPosition.Manual,
                    ShowInTaskbar = false,
                    MinimizeBox = false
                };
                list = new ListBox { Name = "messages", Dock = DockStyle.Fill, HorizontalScrollbar = true };
                window.Controls.Add(list);
                ApplicationServices.Instance.NewMessage += NewMessage;
                window.FormClosed += (sender, e) => ApplicationServices.Instance.NewMessage -= NewMessage;
                Form ownerForm = owner == null ? null : owner.FindForm();
                if (ownerForm != null)
                    window.Location = new Point(ownerForm.Right, ownerForm.Top);
                window.Show(ownerForm);
            }
            list.Items.Clear();
            window.BringToFront();
        }

        public static void SmartClose()
        {
            if (window != null && !window.IsDisposed)
                window.Close();
            window = null;
        }

        /// <summary>
        /// Messages come on other threads; the window's thread adds them.
        /// </summary>
        private static void NewMessage(object sender, MessagesEventArgs e)
        {
            Form target = window;
            ListBox items = list;
            if (target == null || target.IsDisposed || !target.IsHandleCreated)
                return;
            target.BeginInvoke(new MethodInvoker(() =>
            {
                if (!items.IsDisposed)
                    items.Items.Add(e.Message);
            }));
        }
    }
}
