/*
 * Shows a check's general properties: the folder page it extends, plus an Enabled check box and a
 * fail-after text box, which Bind ties to the GeneralPropeties model through the helper's binding
 * source once the base page is bound.
 */
using System.Drawing;
using System.Windows.Forms;
using landetro.NSM.Properties;
using landetro.NSM.WinForms.Helpers;

namespace landetro.NSM.WinForms.StandardUI
{
    /// <summary>
    /// The general properties of a check: its name, description, whether it runs, and after how
    /// many failed tries in a row it counts as failed.
    /// </summary>
    public class CheckGeneralPropertiesUI : FolderGeneralPropertiesUI
    {
        private readonly CheckBox chkEnable = new CheckBox { Name = "chkEnable", Location = new Point(12, 204), AutoSize = true };
        private readonly TextBox txtFailAfter = new TextBox { Name = "txtFailAfter", Location = new Point(160, 232), Size = new Size(50, 20), TextAlign = HorizontalAlignment.Right };

        public CheckGeneralPropertiesUI()
        {
            PageHeader.Image = Images._32_Monitoring_checks;
            chkEnable.Text = Ex.Translate("Enabled");
            Controls.Add(chkEnable);
            // The label at y 235 sits left of txtFailAfter at x 160, on the same row as the text
            // box.
            Controls.Add(new Label { Text = Ex.Translate("Fail after this many tries:"), Location = new Point(9, 235), AutoSize = true });
            Controls.Add(txtFailAfter);
        }

        protected override void Bind(UIHelper uiHelper)
        {
            base.Bind(uiHelper);
            // An ObjectModel of any other type makes this cast throw, so this page suits only
            // check models.
            GeneralPropeties model = (GeneralPropeties)uiHelper.ObjectModel;
            WFEx.BindChecked(chkEnable, () => model.Enable, uiHelper.ModelBindingSource);
            WFEx.BindText(txtFailAfter, () => model.FailAfter, uiHelper.ModelBindingSource);
        }
    }
}
