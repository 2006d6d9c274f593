// Stand-in for Aga.Controls.Tree (the TreeViewAdv tree control with its model interface), which no
// package registry serves under these names: the members the monitoring page (035) calls. The
// tree is a WinForms TreeView that shows the ITreeModel it is given: the model's children of each
// path, one node per item, its text and image read from the item's properties that the node
// controls name (DataPropertyName); a change of the model's structure builds the nodes again.
// Compiled into landetro.NSM.WinForms.dll.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Aga.Controls.Tree.NodeControls;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// The path of an item from the root: the items above it and itself; empty for the root.
    /// </summary>
    public class TreePath
    {
        private readonly object[] path;

        public TreePath()
        {
            path = new object[0];
        }

        public TreePath(TreePath parent, object node)
        {
            path = parent.path.Concat(new[] { node }).ToArray();
        }

        public object[] FullPath
        {
            get { return path; }
        }

        public object LastNode
        {
            get { return path.Length == 0 ? null : path[path.Length - 1]; }
        }

        public bool IsEmpty()
        {
            return path.Length == 0;
        }
    }

    public class TreePathEventArgs : EventArgs
    {
        public TreePathEventArgs()
            : this(new TreePath())
        {
        }

        public TreePathEventArgs(TreePath path)
        {
            Path = path;
        }

        public TreePath Path { get; private set; }
    }

    public class TreeModelEventArgs : TreePathEventArgs
    {
        public TreeModelEventArgs(TreePath parent, object[] children)
            : base(parent)
        {
            Children = children;
        }

        public object[] Children { get; private set; }
    }

    /// <summary>
    /// The items a tree shows: the children of a path and whether an item has none.
    /// </summary>
    public interface ITreeModel
    {
        IEnumerable GetChildren(TreePath treePath);
        bool IsLeaf(TreePath treePath);
        event EventHandler<TreeModelEventArgs> NodesChanged;
        event EventHandler<TreeModelEventArgs> NodesInserted;
        event EventHandler<TreeModelEventArgs> NodesRemoved;
        event EventHandler<TreePathEventArgs> StructureChanged;
    }

    /// <summary>
    /// A column of the tree (header, width, sort order, tool tip).
    /// </summary>
    public class TreeColumn
    {
        public string Header { get; set; }
        public SortOrder SortOrder { get; set; }
        public string TooltipText { get; set; }
        public int Width { get; set; }
    }

    /// <summary>
    /// The tree of the model's items; a node's Tag is its item.
    /// </summary>
    public class TreeViewAdv : TreeView
    {
        private ITreeModel model;
        private readonly Collection<NodeControl> nodeControls = new Collection<NodeControl>();

        public TreeViewAdv()
        {
            ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
        }

        public Collection<NodeControl> NodeControls
        {
            get { return nodeControls; }
        }

        public ITreeModel Model
        {
            get { return model; }
            set
            {
                if (model != null)
                {
                    model.StructureChanged -= model_StructureChanged;
                    model.NodesChanged -= model_NodesChanged;
                    model.NodesInserted -= model_NodesChanged;
                    model.NodesRemoved -= model_NodesChanged;
                }
                model = value;
                if (model != null)
                {
                    model.StructureChanged += model_StructureChanged;
                    model.NodesChanged += model_NodesChanged;
                    model.NodesInserted += model_NodesChanged;
                    model.NodesRemoved += model_NodesChanged;
                }
                FullUpdate();
            }
        }

        private void model_StructureChanged(object sender, TreePathEventArgs e)
        {
            FullUpdate();
        }

        private void model_NodesChanged(object sender, TreeModelEventArgs e)
        {
            FullUpdate();
        }

        /// <summary>
        /// Builds the nodes of the model's items again.
        /// </summary>
        public void FullUpdate()
        {
            BeginUpdate();
            try
            {
                Nodes.Clear();
                if (model != null)
                    AddChildren(Nodes, new TreePath());
            }
            finally
            {
                EndUpdate();
            }
        }

        private void AddChildren(TreeNodeCollection nodes, TreePath parent)
        {
            foreach (object item in model.GetChildren(parent))
            {
                TreeNode node = new TreeNode { Tag = item };
                foreach (NodeControl control in nodeControls)
                    control.Apply(this, node, item);
                nodes.Add(node);
                TreePath path = new TreePath(parent, item);
                if (!model.IsLeaf(path))
                    AddChildren(node.Nodes, path);
            }
        }

        internal string AddImage(Image image)
        {
            string key = image.GetHashCode().ToString();
            if (!ImageList.Images.ContainsKey(key))
                ImageList.Images.Add(key, image);
            return key;
        }
    }
}

namespace Aga.Controls.Tree.NodeControls
{
    /// <summary>
    /// Shows a property of the node's item, the one DataPropertyName names.
    /// </summary>
    public abstract class NodeControl
    {
        public string DataPropertyName { get; set; }

        protected object GetValue(object item)
        {
            var property = item == null || DataPropertyName == null ? null : item.GetType().GetProperty(DataPropertyName);
            return property == null ? null : property.GetValue(item, null);
        }

        internal abstract void Apply(TreeViewAdv tree, TreeNode node, object item);
    }

    public class NodeTextBox : NodeControl
    {
        internal override void Apply(TreeViewAdv tree, TreeNode node, object item)
        {
            node.Text = Convert.ToString(GetValue(item));
        }
    }

    public class NodeIcon : NodeControl
    {
        internal override void Apply(TreeViewAdv tree, TreeNode node, object item)
        {
            Image image = GetValue(item) as Image;
            if (image != null)
                node.ImageKey = node.SelectedImageKey = tree.AddImage(image);
        }
    }
}
