using System.Windows.Forms;
using Computers.Dialogs;

namespace Computers
{
    /// <summary>
    /// How the events of Windows Vista and later machines are read: by event subscription or by
    /// reading the logs.
    /// </summary>
    public class DWinVistaSettings : Form
    {
        private CheckBox chkSubscription;

        public DWinVistaSettings()
        {
            DialogLayout.MakeDialog(this, "Windows Vista and later", 360, 110, () => true);
            chkSubscription = DialogLayout.AddCheckBox(this, "chkSubscription", "Retrieve the events by subscription", 12, 16, 336, null);
        }

        public bool RetrieveBySubscription
        {
            get { return chkSubscription.Checked; }
            set { chkSubscription.Checked = value; }
        }
    }
}
