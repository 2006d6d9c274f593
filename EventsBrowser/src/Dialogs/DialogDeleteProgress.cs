/*
 * Shows a marquee progress dialog while DLibOp.DeleteCurrentQueryData runs on a background worker,
 * then reports the outcome in a message box. The caller sets DLibOp, FormTitle and
 * RestoreDeleteLabelText before showing the dialog; the title also selects the message, as it is
 * matched against the delete and restore dialog titles in the resources. Load records the count
 * and starts the worker, the worker closes the dialog through the UI thread, and the completion
 * handler shows the result.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace EventsBrowser.Dialogs
{
    public partial class DialogDeleteProgress : Form
    {
        #region Collection of Properties
        EventsBrowser.Data.DLibOperations _DLibOp;
        /// <summary>
        /// Set on the worker thread and read in RunWorkerCompleted after the work has finished.
        /// </summary>
        bool _wasDeleted;
        /// <summary>
        /// Event count taken at Load, used as the number in the success messages.
        /// </summary>
        long _count;
        #endregion

        #region Constructor
        public DialogDeleteProgress()
        {
            InitializeComponent();
        }
        #endregion

        #region Getters/Setters
        public EventsBrowser.Data.DLibOperations DLibOp
        {
            get
            {
                return _DLibOp;
            }
            set
            {
                _DLibOp = value;
            }
        }
        public bool WasDeleted
        {
            get
            {
                return _wasDeleted;
            }
            set
            {
                _wasDeleted = value;
            }
        }

        /// <summary>
        /// Also serves as the operation selector: RunWorkerCompleted compares it with the delete
        /// and restore titles, and a title matching neither shows no message.
        /// </summary>
        public string FormTitle
        {
            get
            {
                return this.Text;
            }
            set
            {
                this.Text = value;
            }
        }

        public string RestoreDeleteLabelText
        {
            get
            {
                return this.labelRestoreDelete.Text;
            }
            set
            {
                this.labelRestoreDelete.Text = value;
            }
        }
        #endregion

        #region Event Handlers

        private void DialogDelteProgress_Load(object sender, EventArgs e)
        {
            // The operation starts as soon as the dialog appears. The designer hides the control
            // box, so the user cannot close it meanwhile. The count of the events it marks is taken
            // now: the page runs its query again as soon as the dialog closes, before the message
            // below may show.
            _count = DLibOp.Count;
            this.backgroundWorkerDeleteEvents.RunWorkerAsync();
        }

        private void backgroundWorkerDeleteEvents_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs off the UI thread; only the true or false result is kept, in WasDeleted.
            if (DLibOp.DeleteCurrentQueryData())
            {
                WasDeleted = true;
            }
            else
            {
                WasDeleted = false;
            }
            // Form methods must run on the UI thread, so Close is posted there with BeginInvoke
            // rather than called directly.
            this.BeginInvoke(new MethodInvoker(this.Close));
        }

        private void backgroundWorkerDeleteEvents_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (WasDeleted)
            {
                if (FormTitle.Equals(Properties.Resources.DialogDeleteTitle))
                {// Events were deleted
                    CommonUtils.MsgBox.Show(string.Format(Properties.Resources.MsgDelete, _count), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                else if (FormTitle.Equals(Properties.Resources.DialogRestoreTitle))
                {//  Events were restored
                    CommonUtils.MsgBox.Show(string.Format(Properties.Resources.MsgRestore, _count), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }
            else
            {
                if (FormTitle.Equals(Properties.Resources.DialogDeleteTitle))
                {// Events were NOT deleted
                    CommonUtils.MsgBox.Show(Properties.Resources.MsgDeleteError, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
                else if (FormTitle.Equals(Properties.Resources.DialogRestoreTitle))
                {//  Events were NOT restored
                    CommonUtils.MsgBox.Show(Properties.Resources.MsgRestoreError, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }
        }
        #endregion
    }
}
