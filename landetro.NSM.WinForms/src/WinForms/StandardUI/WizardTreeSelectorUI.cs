/*
 * Shows the folders of the checks file as a tree. AddFolders builds it by walking
 * PropertiesRoot.Instance recursively and keeping only FolderAllProperties children. The folder
 * whose Id equals the model's SelectedTreeNode starts selected. Each later selection writes the
 * node's folder Id back to that model field.
 */
using System.Windows.Forms;
using landetro.NSM.Properties;
using landetro.NSM.WinForms.Controls;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.WinForms.Models;

namespace landetro.NSM.WinForms.StandardUI
{
    /// <summary>
    /// The folders of the checks file as a tree; the selected folder is the model's
    /// SelectedTreeNode.
    /// </summary>
    public class WizardTreeSelectorUI : BaseUI
    {
        private readonly TreeView tree = new TreeView { Name = "tree", Dock = DockStyle.Fill, HideSelection = false };

        public WizardTreeSelectorUI()
        {
            Controls.Add(tree);
        }

        protected override void Bind(UIHelper uiHelper)
        {
            base.Bind(uiHelper);
            WizardTreeSelectorModel model = (WizardTreeSelectorModel)uiHelper.ObjectModel;
            // Cleared first, so a second Bind does not add the folders twice.
            tree.Nodes.Clear();
            AddFolders(tree.Nodes, PropertiesRoot.Instance, model);
            tree.ExpandAll();
            tree.AfterSelect += (sender, e) => model.SelectedTreeNode = ((FolderAllProperties)e.Node.Tag).Id;
        }

        private void AddFolders(TreeNodeCollection nodes, AllProperties parent, WizardTreeSelectorModel model)
        {
            foreach (AllProperties child in parent.Children)
            {
                FolderAllProperties folder = child as FolderAllProperties;
                // Non-folder children are skipped together with their subtrees, so a folder under
                // a non-folder never appears.
                if (folder == null)
                    continue;
                TreeNode node = nodes.Add(folder.GeneralPropeties.Name);
                node.Tag = folder;
                node.ToolTipText = folder.GeneralPropeties.Description;
                // This runs before Bind attaches the AfterSelect handler, so the initial selection
                // does not write to the model.
                if (folder.Id == model.SelectedTreeNode)
                    tree.SelectedNode = node;
                AddFolders(node.Nodes, folder, model);
            }
        }
    }
}
