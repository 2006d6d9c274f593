/*
 * Wraps a WinForms TreeView inside a NavigationPanel so callers can work with the tree through the
 * panel alone. Most properties and helper methods pass straight through to the inner
 * navigationTree. Each tree event is caught by a private navigationTree_ handler, wired in
 * InitializeComponent, and re-raised to subscribers of a matching public event whose delegate sits
 * in a private backing field. A right mouse press selects the node under the cursor before other
 * click handling. AutoResize sets the height of the whole panel from the summed heights of the
 * tree's nodes.
 */
namespace CalvaTro.UI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Subscribers see tree events through this class, so code that needs the TreeView itself
    /// reaches it through the protected navigationTree field or through the sender of the forwarded
    /// events (every one except AfterSelect, which sends the panel).
    /// </summary>
    public class TreeNavigationPanel : NavigationPanel
    {
        /// <summary>
        /// Backing delegates for the public events below. Each stays null until a handler is added
        /// and is read again on every raise, so a handler added at any time takes part in the next
        /// tree event.
        /// </summary>
        private TreeViewEventHandler AfterSelectEvent;
        private TreeViewCancelEventHandler BeforeSelectEvent;
        private NodeLabelEditEventHandler BeforeLabelEditEvent;
        private NodeLabelEditEventHandler AfterLabelEditEvent;
        private TreeViewCancelEventHandler BeforeExpandEvent;
        private TreeViewEventHandler AfterExpandEvent;
        private TreeViewEventHandler AfterCollapseEvent;
        private KeyEventHandler TreeKeyDownEvent;
        private DragEventHandler TreeDragOverEvent;
        private DragEventHandler TreeDragDropEvent;
        private DragEventHandler TreeDragEnterEvent;
        private EventHandler TreeDragLeaveEvent;
        private EventHandler TreeItemDragEvent;
        private EventHandler TreeDoubleClickEvent;
        private MouseEventHandler TreeMouseClickEvent;
        /// <summary>
        /// Protected so derived panels can reach TreeView members that this class does not pass
        /// through.
        /// </summary>
        protected System.Windows.Forms.TreeView navigationTree;
        private IContainer components;

        /// <summary>
        /// All child controls and event wiring come from InitializeComponent, so every pass-through
        /// member below relies on navigationTree being created here first.
        /// </summary>
        public TreeNavigationPanel()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The tree uses this ImageList, so node ImageIndex and ImageKey values refer to images in
        /// it.
        /// </summary>
        [Category("TreeView")]
        public ImageList Images
        {
            get
            {
                return this.navigationTree.ImageList;
            }
            set
            {
                this.navigationTree.ImageList = value;
            }
        }

        /// <summary>
        /// Content serialization makes the designer write Add calls into the existing collection
        /// rather than assign a new collection object. Localizable lets node text come from
        /// resources.
        /// </summary>
        [Localizable(true), Category("TreeView"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TreeNodeCollection Nodes
        {
            get
            {
                return this.navigationTree.Nodes;
            }
            set
            {
                // The incoming nodes are copied into an array before the tree is cleared because
                // value may be this same Nodes collection, and clearing it first would leave
                // nothing to add back. For example, assigning panel.Nodes to itself with 3 roots
                // snapshots those 3, clears the tree, then adds the same 3 again. A null value
                // throws NullReferenceException at value.Count.
                TreeNode[] nodes = new TreeNode[value.Count];
                value.CopyTo(nodes, 0);
                this.navigationTree.Nodes.Clear();
                foreach (TreeNode node in nodes)
                {
                    // A TreeNode can belong to only one collection at a time, and Add throws for a
                    // node still attached elsewhere, so each node is first detached from any other
                    // tree or parent. Nodes moved this way keep their own children.
                    node.Remove();
                    this.navigationTree.Nodes.Add(node);
                }
            }
        }

        /// <summary>
        /// Hidden from the property grid. Assigning it goes through the TreeView, so BeforeSelect
        /// and AfterSelect fire and are forwarded as they are for a user click. A BeforeSelect
        /// handler that cancels leaves the old selection in place.
        /// </summary>
        [Browsable(false)]
        public TreeNode SelectedNode
        {
            get
            {
                return this.navigationTree.SelectedNode;
            }
            set
            {
                this.navigationTree.SelectedNode = value;
            }
        }

        [Category("TreeView")]
        public bool HotTracking
        {
            get
            {
                return this.navigationTree.HotTracking;
            }
            set
            {
                this.navigationTree.HotTracking = value;
            }
        }

        /// <summary>
        /// The getter reports the tree's setting, but the setter also moves the tree horizontally
        /// within the panel.
        /// </summary>
        [Category("TreeView")]
        public bool ShowRootLines
        {
            get
            {
                return this.navigationTree.ShowRootLines;
            }
            set
            {
                // With root lines shown, the tree's Left edge is 5; without them it is 9.
                // Switching the flag therefore shifts the tree by 4 pixels, and the Left set here
                // replaces whatever position the resources gave it.
                if (value)
                {
                    this.navigationTree.Left = 5;
                }
                else
                {
                    this.navigationTree.Left = 9;
                }
                this.navigationTree.ShowRootLines = value;
            }
        }

        [Category("TreeView")]
        public bool ShowLines
        {
            get
            {
                return this.navigationTree.ShowLines;
            }
            set
            {
                this.navigationTree.ShowLines = value;
            }
        }

        /// <summary>
        /// When true, users can edit node text in place, and each edit raises the BeforeLabelEdit
        /// and AfterLabelEdit events below.
        /// </summary>
        [Category("TreeView")]
        public bool LabelEdit
        {
            get
            {
                return this.navigationTree.LabelEdit;
            }
            set
            {
                this.navigationTree.LabelEdit = value;
            }
        }

        /// <summary>
        /// The menu is attached to the tree, not the panel, so it opens over the tree. By the time
        /// it appears, navigationTree_MouseDown has already selected the node under the
        /// right-button press.
        /// </summary>
        [Category("TreeView")]
        public ContextMenuStrip TreeContextMenu
        {
            get
            {
                return this.navigationTree.ContextMenuStrip;
            }
            set
            {
                this.navigationTree.ContextMenuStrip = value;
            }
        }

        /// <summary>
        /// Comparer the tree uses when sorting. Sort below applies it, and with no comparer the
        /// tree orders nodes by their text.
        /// </summary>
        [Category("TreeView")]
        public System.Collections.IComparer NodeSorter
        {
            get
            {
                return this.navigationTree.TreeViewNodeSorter;
            }
            set
            {
                this.navigationTree.TreeViewNodeSorter = value;
            }
        }

        /// <summary>
        /// Re-raised from the tree with this panel, not the TreeView, as sender. e.Node and
        /// e.Action pass through unchanged.
        /// </summary>
        [Category("TreeView")]
        public event TreeViewEventHandler AfterSelect
        {
            add
            {
                // Lock-free add. The accessor takes the current delegate list, builds a new list
                // with value appended, and publishes it only if the field still holds the list it
                // started from. CompareExchange returns what the field held; if another thread
                // replaced it in the meantime, that newer list differs from expected and the loop
                // retries on it, so no concurrent subscription is lost. Adding null leaves the
                // list as it was.
                TreeViewEventHandler current = this.AfterSelectEvent;
                TreeViewEventHandler expected;
                do
                {
                    expected = current;
                    TreeViewEventHandler updated = (TreeViewEventHandler) System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<TreeViewEventHandler>(ref this.AfterSelectEvent, updated, expected);
                }
                while (current != expected);
            }
            // Mirror of add using Delegate.Remove, which drops the last matching occurrence of
            // value. Removing a handler that was never added changes nothing, and removing the
            // only handler sets the field back to null so the raise method skips it.
            remove
            {
                TreeViewEventHandler current = this.AfterSelectEvent;
                TreeViewEventHandler expected;
                do
                {
                    expected = current;
                    TreeViewEventHandler updated = (TreeViewEventHandler) System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<TreeViewEventHandler>(ref this.AfterSelectEvent, updated, expected);
                }
                while (current != expected);
            }
        }

        /// <summary>
        /// Raised before the selection changes, with the TreeView as sender. A handler that sets
        /// e.Cancel stops the change, because the same event args object goes back to the tree.
        /// </summary>
        [Category("TreeView")]
        public event TreeViewCancelEventHandler BeforeSelect
        {
            add
            {
                TreeViewCancelEventHandler current = this.BeforeSelectEvent;
                TreeViewCancelEventHandler expected;
                do
                {
                    expected = current;
                    TreeViewCancelEventHandler updated = (TreeViewCancelEventHandler) System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<TreeViewCancelEventHandler>(ref this.BeforeSelectEvent, updated, expected);
                }
                while (current != expected);
            }
            remove
            {
                TreeViewCancelEventHandler current = this.BeforeSelectEvent;
                TreeViewCancelEventHandler expected;
                do
                {
                    expected = current;
                    TreeViewCancelEventHandler updated = (TreeViewCancelEventHandler) System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<TreeViewCancelEventHandler>(ref this.BeforeSelectEvent, updated, expected);
                }
                while (current != expected);
            }
        }

        /// <summary>
        /// Forwarded with the TreeView as sender. Setting e.CancelEdit in a handler keeps the edit
        /// box from opening.
        /// </summary>
        [Category("TreeView")]
        public event NodeLabelEditEventHandler BeforeLabelEdit
        {
            add
            {
                NodeLabelEditEventHandler current = this.BeforeLabelEditEvent;
                NodeLabelEditEventHandler expected;
                do
                {
                    expected = current;
                    NodeLabelEditEventHandler updated = (NodeLabelEditEventHandler) System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<NodeLabelEditEventHandler>(ref this.BeforeLabelEditEvent, updated, expected);
                }
                while (current != expected);
            }
            remove
            {
                NodeLabelEditEventHandler current = this.BeforeLabelEditEvent;
                NodeLabelEditEventHandler expected;
                do
                {
                    expected = current;
                    NodeLabelEditEventHandler updated = (NodeLabelEditEventHandler) System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<NodeLabelEditEventHandler>(ref this.BeforeLabelEditEvent, updated, expected);
                }
                while (current != expected);
            }
        }

        /// <summary>
        /// e.Label is null when the user cancels the edit. Setting e.CancelEdit in a handler
        /// rejects the new text and keeps the old label.
        /// </summary>
        [Category("TreeView")]
        public event NodeLabelEditEventHandler AfterLabelEdit
        {
            add
            {
                NodeLabelEditEventHandler current = this.AfterLabelEditEvent;
                NodeLabelEditEventHandler expected;
                do
                {
                    expected = current;
                    NodeLabelEditEventHandler updated = (NodeLabelEditEventHandler) System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<NodeLabelEditEventHandler>(ref this.AfterLabelEditEvent, updated, expected);
                }
                while (current != expected);
            }
            remove
            {
                NodeLabelEditEventHandler current = this.AfterLabelEditEvent;
                NodeLabelEditEventHandler expected;
                do
                {
                    expected = current;
                    NodeLabelEditEventHandler updated = (NodeLabelEditEventHandler) System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<NodeLabelEditEventHandler>(ref this.AfterLabelEditEvent, updated, expected);
                }
                while (current != expected);
            }
        }

        /// <summary>
        /// Raised before a node opens, with the TreeView as sender. Setting e.Cancel in a handler
        /// keeps that node closed.
        /// </summary>
        [Category("TreeView")]
        public event TreeViewCancelEventHandler BeforeExpand
        {
            add
            {
                TreeViewCancelEventHandler current = this.BeforeExpandEvent;
                TreeViewCancelEventHandler expected;
                do
                {
                    expected = current;
                    TreeViewCancelEventHandler updated = (TreeViewCancelEventHandler) System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<TreeViewCancelEventHandler>(ref this.BeforeExpandEvent, updated, expected);
                }
                while (current != expected);
            }
            remove
            {
                TreeViewCancelEventHandler current = this.BeforeExpandEvent;
                TreeViewCancelEventHandler expected;
                do
                {
                    expected = current;
                    TreeViewCancelEventHandler updated = (TreeViewCancelEventHandler) System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<TreeViewCancelEventHandler>(ref this.BeforeExpandEvent, updated, expected);
                }
                while (current != expected);
            }
        }

        /// <summary>
        /// Raised after a node opens. Once a root node is expanded, its descendants count toward
        /// the height AutoResize computes.
        /// </summary>
        [Category("TreeView")]
        public event TreeViewEventHandler AfterExpand
        {
            add
            {
                TreeViewEventHandler current = this.AfterExpandEvent;
                TreeViewEventHandler expected;
                do
                {
                    expected = current;
                    TreeViewEventHandler updated = (TreeViewEventHandler) System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<TreeViewEventHandler>(ref this.AfterExpandEvent, updated, expected);
                }
                while (current != expected);
            }
            remove
            {
                TreeViewEventHandler current = this.AfterExpandEvent;
                TreeViewEventHandler expected;
                do
                {
                    expected = current;
                    TreeViewEventHandler updated = (TreeViewEventHandler) System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<TreeViewEventHandler>(ref this.AfterExpandEvent, updated, expected);
                }
                while (current != expected);
            }
        }

        /// <summary>
        /// Raised after a node closes. Once a root node is collapsed, its descendants no longer
        /// count toward the height AutoResize computes.
        /// </summary>
        [Category("TreeView")]
        public event TreeViewEventHandler AfterCollapse
        {
            add
            {
                TreeViewEventHandler current = this.AfterCollapseEvent;
                TreeViewEventHandler expected;
                do
                {
                    expected = current;
                    TreeViewEventHandler updated = (TreeViewEventHandler) System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<TreeViewEventHandler>(ref this.AfterCollapseEvent, updated, expected);
                }
                while (current != expected);
            }
            remove
            {
                TreeViewEventHandler current = this.AfterCollapseEvent;
                TreeViewEventHandler expected;
                do
                {
                    expected = current;
                    TreeViewEventHandler updated = (TreeViewEventHandler) System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<TreeViewEventHandler>(ref this.AfterCollapseEvent, updated, expected);
                }
                while (current != expected);
            }
        }

        /// <summary>
        /// Only key presses made while the tree has focus reach this event, and they arrive with
        /// the TreeView as sender.
        /// </summary>
        [Category("TreeView")]
        public event KeyEventHandler TreeKeyDown
        {
            add
            {
                KeyEventHandler current = this.TreeKeyDownEvent;
                KeyEventHandler expected;
                do
                {
                    expected = current;
                    KeyEventHandler updated = (KeyEventHandler) System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<KeyEventHandler>(ref this.TreeKeyDownEvent, updated, expected);
                }
                while (current != expected);
            }
            remove
            {
                KeyEventHandler current = this.TreeKeyDownEvent;
                KeyEventHandler expected;
                do
                {
                    expected = current;
                    KeyEventHandler updated = (KeyEventHandler) System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<KeyEventHandler>(ref this.TreeKeyDownEvent, updated, expected);
                }
                while (current != expected);
            }
        }

        /// <summary>
        /// Raised repeatedly while something is dragged over the tree. Handlers set e.Effect, and a
        /// drop only reaches TreeDragDrop when that effect is not None. e.X and e.Y are screen
        /// coordinates, so convert them with TreePointToClient before calling TreeHitTest.
        /// </summary>
        [Category("TreeView")]
        public event DragEventHandler TreeDragOver
        {
            add
            {
                DragEventHandler current = this.TreeDragOverEvent;
                DragEventHandler expected;
                do
                {
                    expected = current;
                    DragEventHandler updated = (DragEventHandler) System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<DragEventHandler>(ref this.TreeDragOverEvent, updated, expected);
                }
                while (current != expected);
            }
            remove
            {
                DragEventHandler current = this.TreeDragOverEvent;
                DragEventHandler expected;
                do
                {
                    expected = current;
                    DragEventHandler updated = (DragEventHandler) System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<DragEventHandler>(ref this.TreeDragOverEvent, updated, expected);
                }
                while (current != expected);
            }
        }

        /// <summary>
        /// Fired once, when a drag is released over the tree with an accepted effect. e.Data holds
        /// whatever the drag source passed, such as the data given to DoTreeDragAndDrop.
        /// </summary>
        [Category("TreeView")]
        public event DragEventHandler TreeDragDrop
        {
            add
            {
                DragEventHandler current = this.TreeDragDropEvent;
                DragEventHandler expected;
                do
                {
                    expected = current;
                    DragEventHandler updated = (DragEventHandler) System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<DragEventHandler>(ref this.TreeDragDropEvent, updated, expected);
                }
                while (current != expected);
            }
            remove
            {
                DragEventHandler current = this.TreeDragDropEvent;
                DragEventHandler expected;
                do
                {
                    expected = current;
                    DragEventHandler updated = (DragEventHandler) System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<DragEventHandler>(ref this.TreeDragDropEvent, updated, expected);
                }
                while (current != expected);
            }
        }

        /// <summary>
        /// Fired when a drag first crosses into the tree. These drag events can fire only because
        /// InitializeComponent sets AllowDrop on the tree.
        /// </summary>
        [Category("TreeView")]
        public event DragEventHandler TreeDragEnter
        {
            add
            {
                DragEventHandler current = this.TreeDragEnterEvent;
                DragEventHandler expected;
                do
                {
                    expected = current;
                    DragEventHandler updated = (DragEventHandler) System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<DragEventHandler>(ref this.TreeDragEnterEvent, updated, expected);
                }
                while (current != expected);
            }
            remove
            {
                DragEventHandler current = this.TreeDragEnterEvent;
                DragEventHandler expected;
                do
                {
                    expected = current;
                    DragEventHandler updated = (DragEventHandler) System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<DragEventHandler>(ref this.TreeDragEnterEvent, updated, expected);
                }
                while (current != expected);
            }
        }

        /// <summary>
        /// Fired when a drag leaves the tree without dropping. It carries no data and no position.
        /// </summary>
        [Category("TreeView")]
        public event EventHandler TreeDragLeave
        {
            add
            {
                EventHandler current = this.TreeDragLeaveEvent;
                EventHandler expected;
                do
                {
                    expected = current;
                    EventHandler updated = (EventHandler) System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.TreeDragLeaveEvent, updated, expected);
                }
                while (current != expected);
            }
            remove
            {
                EventHandler current = this.TreeDragLeaveEvent;
                EventHandler expected;
                do
                {
                    expected = current;
                    EventHandler updated = (EventHandler) System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.TreeDragLeaveEvent, updated, expected);
                }
                while (current != expected);
            }
        }

        /// <summary>
        /// Declared as a plain EventHandler even though the tree supplies ItemDragEventArgs, so
        /// handlers must cast e to ItemDragEventArgs to read the dragged Item and the mouse Button.
        /// A handler can start the drag by passing e.Item to DoTreeDragAndDrop.
        /// </summary>
        [Category("TreeView")]
        public event EventHandler TreeItemDrag
        {
            add
            {
                EventHandler current = this.TreeItemDragEvent;
                EventHandler expected;
                do
                {
                    expected = current;
                    EventHandler updated = (EventHandler) System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.TreeItemDragEvent, updated, expected);
                }
                while (current != expected);
            }
            remove
            {
                EventHandler current = this.TreeItemDragEvent;
                EventHandler expected;
                do
                {
                    expected = current;
                    EventHandler updated = (EventHandler) System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.TreeItemDragEvent, updated, expected);
                }
                while (current != expected);
            }
        }

        /// <summary>
        /// Double-click anywhere on the tree. The event carries no node, so handlers find it
        /// through SelectedNode or GetNodeAtMousePosition.
        /// </summary>
        [Category("TreeView")]
        public event EventHandler TreeDoubleClick
        {
            add
            {
                EventHandler current = this.TreeDoubleClickEvent;
                EventHandler expected;
                do
                {
                    expected = current;
                    EventHandler updated = (EventHandler) System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.TreeDoubleClickEvent, updated, expected);
                }
                while (current != expected);
            }
            remove
            {
                EventHandler current = this.TreeDoubleClickEvent;
                EventHandler expected;
                do
                {
                    expected = current;
                    EventHandler updated = (EventHandler) System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.TreeDoubleClickEvent, updated, expected);
                }
                while (current != expected);
            }
        }

        /// <summary>
        /// Forwards MouseClick with e.X and e.Y in the tree's client space, which TreeHitTest
        /// accepts directly. For a right click, navigationTree_MouseDown has already selected the
        /// node beneath it.
        /// </summary>
        [Category("TreeView")]
        public event MouseEventHandler TreeMouseClick
        {
            add
            {
                MouseEventHandler current = this.TreeMouseClickEvent;
                MouseEventHandler expected;
                do
                {
                    expected = current;
                    MouseEventHandler updated = (MouseEventHandler) System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<MouseEventHandler>(ref this.TreeMouseClickEvent, updated, expected);
                }
                while (current != expected);
            }
            remove
            {
                MouseEventHandler current = this.TreeMouseClickEvent;
                MouseEventHandler expected;
                do
                {
                    expected = current;
                    MouseEventHandler updated = (MouseEventHandler) System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<MouseEventHandler>(ref this.TreeMouseClickEvent, updated, expected);
                }
                while (current != expected);
            }
        }

        /// <summary>
        /// Sets the panel's own Height, not the tree's, to the computed tree height kept between
        /// minHeight and maxHeight.
        /// </summary>
        public void AutoResize(int minHeight, int maxHeight)
        {
            // An inverted range collapses to minHeight, so with min 200 and max 150 the panel ends
            // up 200 high whatever the tree holds.
            if (maxHeight < minHeight)
            {
                maxHeight = minHeight;
            }
            int height = this.CalculateTreeHeight();
            // Worked examples with min 100 and max 300: a computed height of 250 is used as is,
            // 400 is cut to 300, and 50 is raised to 100.
            if (height >= minHeight)
            {
                if (height > maxHeight)
                {
                    this.Height = maxHeight;
                }
                else
                {
                    this.Height = height;
                }
            }
            else
            {
                this.Height = minHeight;
            }
        }

        /// <summary>
        /// pnt must be in the tree's client coordinates, not the panel's or the screen's, so
        /// convert a screen point with TreePointToClient first. The result tells whether the point
        /// falls on a node and on which part of it, such as the label or the icon.
        /// </summary>
        public TreeViewHitTestInfo TreeHitTest(Point pnt)
        {
            return this.navigationTree.HitTest(pnt);
        }

        /// <summary>
        /// Converts a screen point to the tree's client coordinates. The tree sits offset inside
        /// the panel, so these differ from the panel's own client coordinates.
        /// </summary>
        public Point TreeviewPointToClient(Point pnt)
        {
            return this.navigationTree.PointToClient(pnt);
        }

        /// <summary>
        /// Adds up the Bounds height of every root node. For each expanded root that has children,
        /// it also adds the heights from CalculateTreeHeightHelper, then adds a fixed 100. With
        /// every node 17 high and two roots, the first expanded with three childless children, the
        /// result is 17 + 51 + 17 + 100 = 185.
        /// </summary>
        private int CalculateTreeHeight()
        {
            int height = 0;
            foreach (TreeNode node in this.navigationTree.Nodes)
            {
                height += node.Bounds.Height;
                // Children of a collapsed root are never visited, so nothing below it counts.
                if ((node.IsExpanded && (node.Nodes.Count > 0)))
                {
                    height += this.CalculateTreeHeightHelper(node);
                }
            }
            // The fixed 100 is added whatever the tree holds, so an empty tree still yields 100.
            return (height + 100);
        }

        /// <summary>
        /// Reorders the nodes at every level, using NodeSorter when one is set.
        /// </summary>
        public void Sort()
        {
            this.navigationTree.Sort();
        }

        /// <summary>
        /// Recursively sums the Bounds heights of all descendants of parentNode, depth first.
        /// Unlike CalculateTreeHeight, it does not test IsExpanded, so it descends into every
        /// child. A leaf node ends the recursion with 0.
        /// </summary>
        private int CalculateTreeHeightHelper(TreeNode parentNode)
        {
            int height = 0;
            foreach (TreeNode node in parentNode.Nodes)
            {
                height += node.Bounds.Height;
                height += this.CalculateTreeHeightHelper(node);
            }
            return height;
        }

        /// <summary>
        /// Pauses layout of the tree only, not of the panel. Each call needs a matching
        /// ResumeTreeLayout, or the tree's layout stays suspended.
        /// </summary>
        public void SuspendTreeLayout()
        {
            this.navigationTree.SuspendLayout();
        }

        /// <summary>
        /// Ends a SuspendTreeLayout and carries out any layout that was held back while it was
        /// suspended.
        /// </summary>
        public void ResumeTreeLayout()
        {
            this.navigationTree.ResumeLayout();
        }

        /// <summary>
        /// Same conversion as TreeviewPointToClient: a screen point becomes a point in the tree's
        /// client coordinates.
        /// </summary>
        public Point TreePointToClient(Point p)
        {
            return this.navigationTree.PointToClient(p);
        }

        /// <summary>
        /// Starts a drag with the tree as its source and returns only when the drag ends. The
        /// result is the effect the target accepted, or None if the drop was refused or cancelled.
        /// </summary>
        public DragDropEffects DoTreeDragAndDrop(object data, DragDropEffects allowedEffects)
        {
            return this.navigationTree.DoDragDrop(data, allowedEffects);
        }

        /// <summary>
        /// Opens every node at every level, so the next AutoResize counts every descendant of each
        /// root.
        /// </summary>
        public void ExpandAll()
        {
            this.navigationTree.ExpandAll();
        }

        /// <summary>
        /// Closes every node at every level, after which AutoResize counts only the root rows plus
        /// its fixed 100.
        /// </summary>
        public void CollapseAll()
        {
            this.navigationTree.CollapseAll();
        }

        public TreeNode GetNodeAtMousePosition()
        {
            // Control.MousePosition is the cursor's screen position at the moment of this call,
            // not at the time of an earlier event; it is converted here to tree client
            // coordinates. The method returns null when no node is under the cursor.
            return this.navigationTree.GetNodeAt(this.navigationTree.PointToClient(System.Windows.Forms.Control.MousePosition));
        }

        /// <summary>
        /// Unlike the other forwarders, this one passes the panel as sender, so handlers cannot
        /// cast sender to TreeView here.
        /// </summary>
        private void navigationTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (this.AfterSelectEvent != null)
            {
                this.AfterSelectEvent(this, e);
            }
        }

        /// <summary>
        /// Passes on the tree's own event args object, so a CancelEdit set by a handler takes
        /// effect on the tree.
        /// </summary>
        private void navigationTree_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (this.BeforeLabelEditEvent != null)
            {
                this.BeforeLabelEditEvent(sender, e);
            }
        }

        /// <summary>
        /// The same args object is returned to the tree, so a handler's CancelEdit rejects the
        /// typed text.
        /// </summary>
        private void navigationTree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (this.AfterLabelEditEvent != null)
            {
                this.AfterLabelEditEvent(sender, e);
            }
        }

        /// <summary>
        /// A handler's e.Cancel reaches the tree through the shared args object and keeps the node
        /// closed.
        /// </summary>
        private void navigationTree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (this.BeforeExpandEvent != null)
            {
                this.BeforeExpandEvent(sender, e);
            }
        }

        /// <summary>
        /// Runs after the node's children are shown; nothing is raised when no one has subscribed.
        /// </summary>
        private void navigationTree_AfterExpand(object sender, TreeViewEventArgs e)
        {
            if (this.AfterExpandEvent != null)
            {
                this.AfterExpandEvent(sender, e);
            }
        }

        /// <summary>
        /// A handler's e.Cancel reaches the tree through the shared args object and keeps the
        /// previous selection.
        /// </summary>
        private void navigationTree_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (this.BeforeSelectEvent != null)
            {
                this.BeforeSelectEvent(sender, e);
            }
        }

        /// <summary>
        /// Sender stays the TreeView, so handlers that inspect it see the tree, not the panel.
        /// </summary>
        private void navigationTree_KeyDown(object sender, KeyEventArgs e)
        {
            if (this.TreeKeyDownEvent != null)
            {
                this.TreeKeyDownEvent(sender, e);
            }
        }

        /// <summary>
        /// Runs after the node's children are hidden; nothing is raised when no one has subscribed.
        /// </summary>
        private void navigationTree_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            if (this.AfterCollapseEvent != null)
            {
                this.AfterCollapseEvent(sender, e);
            }
        }

        private void navigationTree_MouseUp(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// A right-button press selects the node under the cursor, which fires BeforeSelect and
        /// AfterSelect, so the context menu and TreeMouseClick then act on that node. A press on
        /// empty space, or with any other button, leaves the selection as it was. e.X and e.Y are
        /// already in tree client coordinates.
        /// </summary>
        private void navigationTree_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                TreeNode nodeAt = this.navigationTree.GetNodeAt(e.X, e.Y);
                if (nodeAt != null)
                {
                    this.navigationTree.SelectedNode = nodeAt;
                }
            }
        }

        /// <summary>
        /// Reached only when the last TreeDragOver handler left a non-None effect.
        /// </summary>
        private void navigationTree_DragDrop(object sender, DragEventArgs e)
        {
            if (this.TreeDragDropEvent != null)
            {
                this.TreeDragDropEvent(sender, e);
            }
        }

        /// <summary>
        /// Passes on the tree's args, so an effect a handler sets here takes effect on the tree.
        /// </summary>
        private void navigationTree_DragEnter(object sender, DragEventArgs e)
        {
            if (this.TreeDragEnterEvent != null)
            {
                this.TreeDragEnterEvent(sender, e);
            }
        }

        /// <summary>
        /// Passes on only the sender and empty args, since the tree supplies no drag data for this
        /// event.
        /// </summary>
        private void navigationTree_DragLeave(object sender, EventArgs e)
        {
            if (this.TreeDragLeaveEvent != null)
            {
                this.TreeDragLeaveEvent(sender, e);
            }
        }

        /// <summary>
        /// Passes on the tree's args, so the e.Effect a handler sets here decides whether a drop is
        /// allowed.
        /// </summary>
        private void navigationTree_DragOver(object sender, DragEventArgs e)
        {
            if (this.TreeDragOverEvent != null)
            {
                this.TreeDragOverEvent(sender, e);
            }
        }

        /// <summary>
        /// The ItemDragEventArgs passes through as EventArgs; subscribers cast it back to reach
        /// Item and Button.
        /// </summary>
        private void navigationTree_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (this.TreeItemDragEvent != null)
            {
                this.TreeItemDragEvent(sender, e);
            }
        }

        /// <summary>
        /// Forwards the double-click with the TreeView as sender and plain EventArgs.
        /// </summary>
        private void navigationTree_DoubleClick(object sender, EventArgs e)
        {
            if (this.TreeDoubleClickEvent != null)
            {
                this.TreeDoubleClickEvent(sender, e);
            }
        }

        /// <summary>
        /// Forwards every mouse click, including right clicks that have already changed the
        /// selection.
        /// </summary>
        private void navigationTree_MouseClick(object sender, MouseEventArgs e)
        {
            if (this.TreeMouseClickEvent != null)
            {
                this.TreeMouseClickEvent(sender, e);
            }
        }

        /// <summary>
        /// When disposing from managed code, releases the designer container if one exists, then
        /// lets the base panel release the tree and its other child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the tree with drag and drop enabled, no border, the selection still shown when
        /// focus leaves, hot tracking and 17-pixel rows, and applies its resource values.
        /// ShowRootLines is set on the TreeView directly here, so the Left shift in this class's
        /// setter does not run. Every tree event is hooked to its forwarder before the tree is
        /// added to the panel. The two SetChildIndex calls leave the tree at index 0 and the base
        /// class's labelTitle at index 1 in the z-order.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TreeNavigationPanel));
            this.navigationTree = new System.Windows.Forms.TreeView();
            base.SuspendLayout();
            this.navigationTree.AllowDrop = true;
            resources.ApplyResources(this.navigationTree, "navigationTree");
            this.navigationTree.BorderStyle = BorderStyle.None;
            this.navigationTree.HideSelection = false;
            this.navigationTree.HotTracking = true;
            this.navigationTree.ItemHeight = 0x11;
            this.navigationTree.Name = "navigationTree";
            this.navigationTree.ShowRootLines = false;
            this.navigationTree.BeforeLabelEdit += new NodeLabelEditEventHandler(this.navigationTree_BeforeLabelEdit);
            this.navigationTree.AfterLabelEdit += new NodeLabelEditEventHandler(this.navigationTree_AfterLabelEdit);
            this.navigationTree.AfterCollapse += new TreeViewEventHandler(this.navigationTree_AfterCollapse);
            this.navigationTree.BeforeExpand += new TreeViewCancelEventHandler(this.navigationTree_BeforeExpand);
            this.navigationTree.AfterExpand += new TreeViewEventHandler(this.navigationTree_AfterExpand);
            this.navigationTree.ItemDrag += new ItemDragEventHandler(this.navigationTree_ItemDrag);
            this.navigationTree.BeforeSelect += new TreeViewCancelEventHandler(this.navigationTree_BeforeSelect);
            this.navigationTree.AfterSelect += new TreeViewEventHandler(this.navigationTree_AfterSelect);
            this.navigationTree.DragDrop += new DragEventHandler(this.navigationTree_DragDrop);
            this.navigationTree.DragEnter += new DragEventHandler(this.navigationTree_DragEnter);
            this.navigationTree.DragOver += new DragEventHandler(this.navigationTree_DragOver);
            this.navigationTree.DragLeave += new EventHandler(this.navigationTree_DragLeave);
            this.navigationTree.DoubleClick += new EventHandler(this.navigationTree_DoubleClick);
            this.navigationTree.KeyDown += new KeyEventHandler(this.navigationTree_KeyDown);
            this.navigationTree.MouseClick += new MouseEventHandler(this.navigationTree_MouseClick);
            this.navigationTree.MouseDown += new MouseEventHandler(this.navigationTree_MouseDown);
            this.navigationTree.MouseUp += new MouseEventHandler(this.navigationTree_MouseUp);
            base.Controls.Add(this.navigationTree);
            base.Name = "TreeNavigationPanel";
            base.Controls.SetChildIndex(this.labelTitle, 0);
            base.Controls.SetChildIndex(this.navigationTree, 0);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
