/*
 * Shows a fixed dialog with one button per first setup step and a Close button. A step button
 * stores its QuickStartAction in SelectedAction and closes the dialog with OK. Close or Esc closes
 * it with Cancel and leaves SelectedAction at None. The startup checkbox is read from
 * O_Initializer.ShowAtStartup on Load and written back on FormClosed, followed by
 * ConfigMgr.FlushSettings, so the choice is saved however the dialog is closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Computers.Dialogs;
using Computers.Properties;
using NSESMSettings.NSAdvancedSettings.NSInitializer;
using selmcrmi;

namespace Computers.QSDDialogs
{
    /// <summary>
    /// None is the enum's default value, so SelectedAction reads None after the dialog is closed
    /// without picking a step.
    /// </summary>
    public enum QuickStartAction
    {
        None,
        NewComputerGroup,
        NewComputers,
        NetworkSearch,
        NewDatabaseServers
    }

    /// <summary>
    /// The quick setup: the first steps of configuring the event sources, one button each; the
    /// page does the step picked (SelectedAction). Whether the dialog opens with the console
    /// (O_Initializer.ShowAtStartup) is stored when it closes.
    /// </summary>
    public class DQuickStartDialog : Form
    {
        private CheckBox chkShowAtStartup;

        public DQuickStartDialog()
        {
            Name = "DQuickStartDialog";
            Text = "Quick setup";
            ClientSize = new Size(420, 290);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            DialogLayout.AddLabel(this, "Choose what to configure first:", 12, 12, 396);
            AddStep("btnNewGroup", "Create a group of computers", 44, QuickStartAction.NewComputerGroup);
            AddStep("btnNewComputers", "Add computers to monitor", 84, QuickStartAction.NewComputers);
            AddStep("btnNetworkSearch", Resources.ActionAddCompScanLocalDomain, 124, QuickStartAction.NetworkSearch);
            AddStep("btnNewDatabaseServers", "Add SQL Server or Oracle servers", 164, QuickStartAction.NewDatabaseServers);
            chkShowAtStartup = DialogLayout.AddCheckBox(this, "chkShowAtStartup", "Show this dialog when the console starts", 12, 218, 396, null);
            Button btnClose = DialogLayout.AddButton(this, "btnClose", "Close", 333, 255, null);
            btnClose.DialogResult = DialogResult.Cancel;
            CancelButton = btnClose;
            // Only the stored value "1" ticks the box; any other stored value leaves it unticked.
            Load += delegate { chkShowAtStartup.Checked = O_Initializer.ShowAtStartup == "1"; };
            FormClosed += delegate
            {
                // FormClosed fires for every way of closing, so the checkbox state is stored even
                // when a step button closed the dialog.
                O_Initializer.ShowAtStartup = chkShowAtStartup.Checked ? "1" : "0";
                ConfigMgr.FlushSettings();
            };
        }

        public QuickStartAction SelectedAction { get; private set; }

        /// <summary>
        /// y is the button's top edge; the four steps are placed 40 pixels apart. Setting
        /// DialogResult on the modal form closes it and returns OK to ShowDialog.
        /// </summary>
        private void AddStep(string name, string text, int y, QuickStartAction action)
        {
            Button button = DialogLayout.AddButton(this, name, text, 40, y, delegate
            {
                SelectedAction = action;
                DialogResult = DialogResult.OK;
            });
            // Widens the button to 340 by 30 so the longer step texts fit.
            button.Size = new Size(340, 30);
        }
    }
}
