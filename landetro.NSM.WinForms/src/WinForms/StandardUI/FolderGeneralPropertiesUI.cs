/*
 * Shows a folder's name and description in two text boxes on a standard page with a folder header
 * image. Bind casts the helper's ObjectModel to GeneralPropeties and puts the helper's title in
 * the header. It then links each box to its model property through the helper's
 * ModelBindingSource.
 */
using System.Drawing;
using System.Windows.Forms;
using landetro.NSM.Properties;
using landetro.NSM.WinForms.Helpers;

namespace landetro.NSM.WinForms.StandardUI
{
    /// <summary>
    /// The general properties of a folder: its name and description.
    /// </summary>
    public class FolderGeneralPropertiesUI : StandardBaseUI
    {
        /// <summary>
        /// Each box sits 18 pixels below its label: the name label is at y 66 and its box at 84,
        /// the description label at 112 and its box at 130.
        /// </summary>
        protected readonly TextBox txtName = new TextBox { Name = "txtName", Location = new Point(12, 84), Size = new Size(345, 20) };
        protected readonly TextBox txtDescription = new TextBox { Name = "txtDescription", Location = new Point(12, 130), Size = new Size(345, 60), Multiline = true, ScrollBars = ScrollBars.Vertical };

        public FolderGeneralPropertiesUI()
        {
            PageHeader.Image = Images.large_folder;
            Controls.Add(new Label { Text = Ex.Translate("Name:"), Location = new Point(9, 66), AutoSize = true });
            Controls.Add(txtName);
            Controls.Add(new Label { Text = Ex.Translate("Description:"), Location = new Point(9, 112), AutoSize = true });
            Controls.Add(txtDescription);
        }

        protected override void Bind(UIHelper uiHelper)
        {
            base.Bind(uiHelper);
            // The cast throws if the helper's model is not a GeneralPropeties.
            GeneralPropeties model = (GeneralPropeties)uiHelper.ObjectModel;
            PageHeader.Title = uiHelper.Title;
            WFEx.BindText(txtName, () => model.Name, uiHelper.ModelBindingSource);
            WFEx.BindText(txtDescription, () => model.Description, uiHelper.ModelBindingSource);
        }
    }
}
