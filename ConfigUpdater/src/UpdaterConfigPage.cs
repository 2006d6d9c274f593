/*
 * A Configurations page part with one task item that opens the auto-update options in DConfig as a
 * modal dialog. The dialog opens either when the item is clicked or when the page receives a
 * "select" request for "properties". userRights is read from the shared object
 * "loginUserRightsPolicy" when the page is selected and before a request opens the dialog.
 * EditUpdaterOptions uses userRights to choose between read-only and editable.
 */
using System.Windows.Forms;
using CalvaTro;
using CalvaTro.UI;
using CommonUtils;

namespace ConfigUpdater
{
    /// <summary>
    /// The auto-update options section of the Configurations page: opens DConfig, read-only
    /// unless the user may change the options.
    /// </summary>
    [PagePart]
    public class UpdaterConfigPage : PageControl
    {
        private UserRightsPolicy userRights;

        public UpdaterConfigPage()
        {
            TaskPadItem taskPadItem = new TaskPadItem();
            taskPadItem.Title = "Edit auto-update options...";
            taskPadItem.Description = "Here you can choose how often updates are checked for and whether they are installed, and run the updater now";
            taskPadItem.ImageMain = Properties.Resources.Logging32;
            taskPadItem.Dock = DockStyle.Top;
            taskPadItem.Clicked += EditUpdaterOptions;
            TaskPadHeaderNoLine header = new TaskPadHeaderNoLine();
            header.Title = "Auto-Update Options";
            panelPageContent.Controls.Add(taskPadItem);
            panelPageContent.Controls.Add(header);
        }

        public override void OnSelect()
        {
            userRights = (UserRightsPolicy)Framework.GetSharedObject("loginUserRightsPolicy");
            base.OnSelect();
        }

        public override object OnRequest(string senderId, string method, params object[] list)
        {
            // Acts only when the method is "select" and the first argument is the string
            // "properties"; every request returns null.
            if (method == "select" && list.Length > 0 && (list[0] as string) == "properties")
            {
                userRights = (UserRightsPolicy)Framework.GetSharedObject("loginUserRightsPolicy");
                EditUpdaterOptions();
            }
            return null;
        }

        private void EditUpdaterOptions()
        {
            DConfig dlg = new DConfig();
            // The dialog is editable only when both low bits of the right are set. A right of 3 or
            // 7 gives editable; 1 or 2 gives read-only.
            dlg.IsReadOnly = ((int)userRights.GetRightPolicy("Options.AutoUpdate") & 3) != 3;
            dlg.ShowDialog();
        }
    }
}
