using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace CommonUtils
{
    /// <summary>
    /// Asked before a node is checked: Cancel refuses it; ShowMessage tells whether the user
    /// checked it (a refusal may then be explained), not the program.
    /// </summary>
    public class CanCheckEventArgs : CancelEventArgs
    {
        public CanCheckEventArgs(TreeNode node, bool showMessage)
        {
            Node = node;
            ShowMessage = showMessage;
        }

        public TreeNode Node { get; private set; }
        public bool ShowMessage { get; private set; }
    }

    /// <summary>
    /// A tree of folders (e.g. computer groups) and their items, each with a check box and its
    /// CheckFoldersTreeData in Tag. Checking a folder checks its items; unchecking an item
    /// unchecks its folder. SelectedIds are the ids of the checked folders and of the checked items
    /// of the other folders. Dirty tells that the user changed the checks.
    /// </summary>
    public class CheckFoldersTreeView : TreeView
    {
        public class CheckFoldersTreeData
        {
            public Guid Id { get; set; }
            public Guid ParentId { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
        }

        private bool propagating;

        public event EventHandler Dirty;
        public event EventHandler<CanCheckEventArgs> CanCheck;

        public CheckFoldersTreeView()
        {
            CheckBoxes = true;
        }

        /// <summary>
        /// The node of the id, made under the node of parentId (at the top for Guid.Empty or an
        /// unknown parent) or, when it is there already, given the new text.
        /// </summary>
        public TreeNode AddTreeData(Guid parentId, Guid id, string name, string description)
        {
            TreeNode node = FindNode(Nodes, id);
            if (node == null)
            {
                node = new TreeNode();
                TreeNode parent = parentId == Guid.Empty ? null : FindNode(Nodes, parentId);
                (parent == null ? Nodes : parent.Nodes).Add(node);
            }
            node.Text = name;
            node.ToolTipText = description;
            node.Tag = new CheckFoldersTreeData { Id = id, ParentId = parentId, Name = name, Description = description };
            return node;
        }

        public Guid GetId(TreeNode node)
        {
            CheckFoldersTreeData data = node == null ? null : node.Tag as CheckFoldersTreeData;
            return data == null ? Guid.Empty : data.Id;
        }

        public Guid[] SelectedIds
        {
            get
            {
                List<Guid> ids = new List<Guid>();
                foreach (TreeNode node in Nodes)
                    AddCheckedIds(node, ids);
                return ids.ToArray();
            }
            set
            {
                List<Guid> ids = new List<Guid>(value ?? new Guid[0]);
                propagating = true;
                try
                {
                    foreach (TreeNode node in Nodes)
                        SetChecks(node, ids, false);
                }
                finally
                {
                    propagating = false;
                }
            }
        }

        /// <summary>
        /// Sorts the nodes and draws them again, after texts changed.
        /// </summary>
        public void RefreshAll()
        {
            Sort();
            Refresh();
        }

        protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
        {
            base.OnBeforeCheck(e);
            EventHandler<CanCheckEventArgs> handler = CanCheck;
            if (e.Cancel || e.Node.Checked || handler == null)
                return;
            CanCheckEventArgs args = new CanCheckEventArgs(e.Node, e.Action != TreeViewAction.Unknown);
            handler(this, args);
            e.Cancel = args.Cancel;
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            if (propagating)
                return;
            propagating = true;
            try
            {
                foreach (TreeNode child in e.Node.Nodes)
                    child.Checked = e.Node.Checked;
                if (!e.Node.Checked && e.Node.Parent != null)
                    e.Node.Parent.Checked = false;
            }
            finally
            {
                propagating = false;
            }
            EventHandler handler = Dirty;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void AddCheckedIds(TreeNode node, List<Guid> ids)
        {
            if (node.Checked)
            {
                ids.Add(GetId(node));
                return;
            }
            foreach (TreeNode child in node.Nodes)
                AddCheckedIds(child, ids);
        }

        private void SetChecks(TreeNode node, List<Guid> ids, bool parentChecked)
        {
            bool check = parentChecked || ids.Contains(GetId(node));
            node.Checked = check;
            foreach (TreeNode child in node.Nodes)
                SetChecks(child, ids, check);
        }

        private TreeNode FindNode(TreeNodeCollection nodes, Guid id)
        {
            foreach (TreeNode node in nodes)
            {
                if (GetId(node) == id)
                    return node;
                TreeNode found = FindNode(node.Nodes, id);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
