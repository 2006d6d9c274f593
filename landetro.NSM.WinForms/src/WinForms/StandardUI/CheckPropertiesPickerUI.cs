/*
 * Lets the user pick a kind of check from a tree whose model is the picker helper, with a filter
 * box above it and a description label below. Bind connects the three parts. Typing writes the
 * text into the helper's TextFilter and expands the tree again. Selecting a node hands its Tag to
 * the helper's SelectedItem and shows that item's description.
 */
using System.Windows.Forms;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using landetro.NSM.WinForms.Controls;
using landetro.NSM.WinForms.Helpers;

namespace landetro.NSM.WinForms.StandardUI
{
    /// <summary>
    /// The kinds of check by category (CheckPropertiesPickerUIHelper as the tree's model), a
    /// filter box above them and the description of the chosen kind below.
    /// </summary>
    public class CheckPropertiesPickerUI : BaseUI
    {
        private readonly TextBox filter = new TextBox { Name = "filter", Dock = DockStyle.Top };
        private readonly TreeViewAdv tree = new TreeViewAdv { Name = "tree", Dock = DockStyle.Fill, HideSelection = false };
        private readonly Label description = new Label { Name = "description", Dock = DockStyle.Bottom, Height = 40 };

        public CheckPropertiesPickerUI()
        {
            // The node controls read each model item's Icon and Name properties by name.
            tree.NodeControls.Add(new NodeIcon { DataPropertyName = "Icon" });
            tree.NodeControls.Add(new NodeTextBox { DataPropertyName = "Name" });
            // WinForms docks children in reverse order of adding, so the Fill tree is laid out
            // last and takes the space left between the Top filter and the Bottom description.
            Controls.Add(tree);
            Controls.Add(filter);
            Controls.Add(description);
        }

        protected override void Bind(UIHelper uiHelper)
        {
            base.Bind(uiHelper);
            CheckPropertiesPickerUIHelper picker = (CheckPropertiesPickerUIHelper)uiHelper;
            tree.Model = picker;
            tree.ExpandAll();
            filter.TextChanged += (sender, e) =>
            {
                picker.TextFilter = filter.Text;
                // The tree is expanded again after each filter change, so every node that still
                // matches stays visible.
                tree.ExpandAll();
            };
            tree.AfterSelect += (sender, e) =>
            {
                picker.SelectedItem = e.Node.Tag;
                CheckPropertiesPickerUIHelper.PickerBaseItem item = e.Node.Tag as CheckPropertiesPickerUIHelper.PickerBaseItem;
                // A Tag that is not a PickerBaseItem still goes to SelectedItem, but it leaves the
                // description empty.
                description.Text = item == null ? string.Empty : item.Description;
            };
        }
    }
}
