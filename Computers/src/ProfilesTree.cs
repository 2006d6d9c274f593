/*
 * Shows a hierarchy of RuleFolder objects as a tree with three check states (unchecked, checked,
 * partly checked) and lets callers read or set the checked folders as a list of Ids. The check
 * state lives in each node's StateImageIndex, which every method reads and writes, and the node's
 * Checked flag is kept next to it. LoadProfiles builds one node per folder and recursion adds its
 * subfolders, then sorts the nodes with the shared NodeSorter. Mouse clicks on the state image and
 * the context menu change the states and raise AfterCheck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using selmcrmi.RulesConfig;
using System.Drawing;
using System.ComponentModel;

using CalvaTro;
using CalvaTro.UI.ToolStrips;

namespace Computers.UserControls
{
  class ProfilesTree : TreeView
  {    
    /// <summary>
    /// Positions in the state image list; the check logic compares StateImageIndex against these
    /// values.
    /// </summary>
    int checkedImageIndex = 1;
    int middleCheckImageIndex = 2;
    int uncheckedImageIndex = 0;
    int folderImageIndex = 0;

    /// <summary>
    /// The same sorter instance is installed by LoadProfiles and reconfigured by the context menu,
    /// so a later Sort() uses whichever mode was chosen last.
    /// </summary>
    NodeSorter nodeSorter = new NodeSorter(false);

    public class NodeSorter : IComparer
    {
      bool sortByName;
      public bool SortByName
      {
        get { return sortByName; }
        set { sortByName = value; }
      }

      public NodeSorter(bool sortByName) { this.sortByName = sortByName; }

      /// <summary>
      /// Every node's Tag must be a RuleFolder. Name order ignores case; priority order is
      /// ascending, so priorities 5 and 2 give 1 and place the priority-2 folder first. Equal
      /// priorities return 0.
      /// </summary>
      public int Compare(Object x, Object y)
      {
        TreeNode node1 = x as TreeNode;
        TreeNode node2 = y as TreeNode;

        RuleFolder folder1 = node1.Tag as RuleFolder;
        RuleFolder folder2 = node2.Tag as RuleFolder;

        if (sortByName)
          return string.Compare(folder1.Name, folder2.Name, true);
        else
        {
          if (folder1.Priority != folder2.Priority)
          {
            if (folder1.Priority > folder2.Priority)
              return 1;
            else
              return -1;
          }
          else return 0;
        }
      }
    }

    public ProfilesTree()
    {
      // Builds the context menu, so it must run before contextMenuStrip is used below.
      InitializeComponent();
      if (this.DesignMode) return;

      contextMenuStrip.Renderer = new ContextMenuStripRenderer();
      this.ContextMenuStrip = contextMenuStrip;
    }

    public void RefreshProfiles(List<RuleFolder> folders)
    {
      // The old nodes are removed even in design mode; new folders are loaded only outside it.
      Nodes.Clear();
      if (!this.DesignMode)
        LoadProfiles(folders);
    }

    /// <summary>
    /// Walks the subtree under node. A checked child contributes its own Id and is not descended
    /// into. Any other child, including a partly checked one, is searched recursively.
    /// </summary>
    public List<Guid> GetFoldersIds(TreeNode node)
    {
      List<Guid> ids = new List<Guid>();

      foreach (TreeNode n in node.Nodes)
      {
        if (n.StateImageIndex == checkedImageIndex)
          ids.Add((n.Tag as RuleFolder).Id);
        else
          ids.AddRange(GetFoldersIds(n));
      }
      return ids;
    }

    /// <summary>
    /// Returns true if any node below was listed. A listed node is checked together with its whole
    /// subtree. An unlisted node becomes partly checked when something beneath it is listed. Nodes
    /// with no listed node beneath them are left as they are.
    /// </summary>
    public bool SetFolderIds(TreeNode node, List<Guid> ids)
    {
      bool changed = false;
      foreach (TreeNode n in node.Nodes)
      {
        if (ids.Contains((n.Tag as RuleFolder).Id))
        {
          n.Checked = true;
          n.StateImageIndex = checkedImageIndex;
          CheckAllSubnodes(n, true);
          changed = true;
        }
        else if (SetFolderIds(n, ids))
        {
          n.Checked = true;
          n.StateImageIndex = middleCheckImageIndex;
          changed = true;
        }
      }

      return changed;
    }

    public void CheckAllSubnodes(TreeNode node, bool check)
    {
      foreach (TreeNode n in node.Nodes)
      {
        CheckAllSubnodes(n, check);
        n.Checked = check;
        n.StateImageIndex = check ? checkedImageIndex : uncheckedImageIndex;
      }
    }

    public List<Guid> ProfilesList
    {
      get 
      {
        if (this.DesignMode) return null;

        List<Guid> ids = new List<Guid>();

        // Example: top-level A is checked and its child B is checked, so the result is [A, B]. If
        // A is partly checked, only B is found, by GetFoldersIds.
        foreach (TreeNode nd in Nodes)
        {
          if (nd.StateImageIndex == checkedImageIndex)
            ids.Add((nd.Tag as RuleFolder).Id);

          ids.AddRange(GetFoldersIds(nd));
        }

        return ids;        
      }
      set 
      {
        // A null list is ignored. Nodes whose Id is absent keep their current state, since nothing
        // is cleared first.
        if (value == null)
          return;

        foreach (TreeNode nd in Nodes)
        {
          if (value.Contains((nd.Tag as RuleFolder).Id))
          {
            nd.Checked = true;
            nd.StateImageIndex = checkedImageIndex;
            CheckAllSubnodes(nd, true);
          }
          else if (SetFolderIds(nd, value))
          {
            nd.Checked = true;
            nd.StateImageIndex = middleCheckImageIndex;
          }
        }        

        this.Refresh();
      }
    }

    /// <summary>
    /// Besides enabling the control, switches the background to the window colour or the greyed
    /// control colour.
    /// </summary>
    public bool Enabled
    {
      get { return base.Enabled; }
      set
      {
        base.Enabled = value;
        if (base.Enabled)
          this.BackColor = SystemColors.Window;
        else this.BackColor = SystemColors.Control;
      }
    }

    /// <summary>
    /// Searches only top-level nodes. The match and its direct children are set to checked, and
    /// deeper levels are not touched. AfterCheck is raised for the match only, and the loop stops
    /// at the first equal Id.
    /// </summary>
    public bool CheckProfileFolder(Guid id)
    {
      bool updated = false;
      for (int i = 0; i < Nodes.Count; i++)
      {
        RuleFolder folder = Nodes[i].Tag as RuleFolder;
        if (folder.Id == id)
        {
          Nodes[i].Checked = true;
          Nodes[i].StateImageIndex = checkedImageIndex;
          foreach (TreeNode n in Nodes[i].Nodes)
          {
            n.Checked = true;
            n.StateImageIndex = checkedImageIndex;
          }
          OnAfterCheck(new TreeViewEventArgs(Nodes[i]));
          updated = true;
          break;
        }
      }

      return updated;
    }

    /// <summary>
    /// Recurses depth-first, so the node tree has the same shape as the folder tree. Every new node
    /// starts unchecked.
    /// </summary>
    private void UpdateSubFolderNodes(TreeNode parent, RuleFolder parentFolder)
    {
      foreach (RuleFolder folder in parentFolder.SubFolders)
      {
        TreeNode node = new TreeNode(folder.Name);
        node.ImageIndex = folderImageIndex;
        node.SelectedImageIndex = folderImageIndex;
        node.StateImageIndex = uncheckedImageIndex;
        node.Checked = false;
        node.Tag = folder;
        node.ToolTipText = folder.Description;
        parent.Nodes.Add(node);
        UpdateSubFolderNodes(node, folder);
      }
    }

    private void LoadProfiles(List<RuleFolder> folders)
    {
      Nodes.Clear();
      // Must be set before Sort() below so that the first ordering uses nodeSorter, which is
      // priority order unless the menu has changed it.
      this.TreeViewNodeSorter = nodeSorter;

      try
      {                
        foreach (RuleFolder folder in folders)
        {
          TreeNode node = new TreeNode(folder.Name);
          node.ImageIndex = folderImageIndex;
          node.SelectedImageIndex = folderImageIndex;
          node.StateImageIndex = uncheckedImageIndex;
          node.Checked = false;	        
          node.Tag = folder;
          Nodes.Add(node);
          UpdateSubFolderNodes(node, folder);
        }

        this.Sort();
      }
      catch (Exception err)
      {
        // Any exception is logged rather than raised, and the nodes added before the failure stay
        // in the tree.
        LANDETROLog.LogError("Failed to load the profiles: " + err.Message);
      }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      TreeViewHitTestInfo hitInfo = this.HitTest(e.X, e.Y);
      // Only a left click on the state image toggles a node. A click elsewhere keeps the normal
      // TreeView behaviour.
      if ((e.Button == MouseButtons.Left) && (hitInfo.Location == TreeViewHitTestLocations.StateImage))
      {        
        // A partly checked node is not equal to checked, so clicking it makes it fully checked.
        if (hitInfo.Node.StateImageIndex == checkedImageIndex)
        {
          hitInfo.Node.StateImageIndex = uncheckedImageIndex;
          hitInfo.Node.Checked = false;
        }
        else
        {
          hitInfo.Node.StateImageIndex = checkedImageIndex;
          hitInfo.Node.Checked = true;
        }

        CheckAllSubnodes(hitInfo.Node, hitInfo.Node.StateImageIndex == checkedImageIndex);
        foreach (TreeNode nd in hitInfo.Node.Nodes)
        {
          nd.StateImageIndex = hitInfo.Node.StateImageIndex;
          nd.Checked = nd.StateImageIndex == checkedImageIndex;
        }

        // Every ancestor is recalculated, from the direct parent up to the top-level folder.
        for (TreeNode p = hitInfo.Node.Parent; p != null; p = p.Parent)
          UpdateNodeState(p);

        // Raised once for the clicked node, after the whole subtree and every ancestor have been
        // updated.
        OnAfterCheck(new TreeViewEventArgs(hitInfo.Node));
        return;
      }
    }

    /// <summary>
    /// A parent counts as checked only when every child is checked, so partly checked children make
    /// it partly checked. With no children it becomes unchecked.
    /// </summary>
    private void UpdateNodeState(TreeNode parentNode)
    {
      bool checkAll = true;
      bool uncheckAll = true;
      foreach (TreeNode n in parentNode.Nodes)
      {
        if (n.StateImageIndex != checkedImageIndex)
          checkAll = false;
        if (n.StateImageIndex != uncheckedImageIndex)
          uncheckAll = false;
      }

      // Example: children in the checked and the partly checked state clear both flags, so the
      // parent becomes partly checked.
      if (uncheckAll)
        parentNode.StateImageIndex = uncheckedImageIndex;
      else if (checkAll)
        parentNode.StateImageIndex = checkedImageIndex;
      else
        parentNode.StateImageIndex = middleCheckImageIndex;
    }

    #region ContextMenu

    private IContainer components;
    private ContextMenuStrip contextMenuStrip;
    private ToolStripMenuItem menuSortByName;
    private ToolStripMenuItem menuSortByPriority;
    private ToolStripMenuItem menuExpandAll;
    private ToolStripMenuItem menuCollapseAll;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripMenuItem menuCheckAll;
    private ToolStripMenuItem menuUncheckAll;
    private ToolStripSeparator toolStripSeparator2;
    
    /// <summary>
    /// Creates the context menu items and applies their text from the control's resources. It also
    /// hooks each Click handler and the Opening handler.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProfilesTree));
      this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.menuExpandAll = new System.Windows.Forms.ToolStripMenuItem();
      this.menuCollapseAll = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.menuCheckAll = new System.Windows.Forms.ToolStripMenuItem();
      this.menuUncheckAll = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.menuSortByName = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSortByPriority = new System.Windows.Forms.ToolStripMenuItem();
      this.contextMenuStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // contextMenuStrip
      // 
      this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuExpandAll,
            this.menuCollapseAll,
            this.toolStripSeparator1,
            this.menuCheckAll,
            this.menuUncheckAll,
            this.toolStripSeparator2,
            this.menuSortByName,
            this.menuSortByPriority});
      this.contextMenuStrip.Name = "contextMenuStrip";
      resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
      this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
      // 
      // menuExpandAll
      // 
      this.menuExpandAll.Name = "menuExpandAll";
      resources.ApplyResources(this.menuExpandAll, "menuExpandAll");
      this.menuExpandAll.Click += new System.EventHandler(this.menuExpandAll_Click);
      // 
      // menuCollapseAll
      // 
      this.menuCollapseAll.Name = "menuCollapseAll";
      resources.ApplyResources(this.menuCollapseAll, "menuCollapseAll");
      this.menuCollapseAll.Click += new System.EventHandler(this.menuCollapseAll_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // menuCheckAll
      // 
      this.menuCheckAll.Name = "menuCheckAll";
      resources.ApplyResources(this.menuCheckAll, "menuCheckAll");
      this.menuCheckAll.Click += new System.EventHandler(this.menuCheckAll_Click);
      // 
      // menuUncheckAll
      // 
      this.menuUncheckAll.Name = "menuUncheckAll";
      resources.ApplyResources(this.menuUncheckAll, "menuUncheckAll");
      this.menuUncheckAll.Click += new System.EventHandler(this.menuUncheckAll_Click);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
      // 
      // menuSortByName
      // 
      this.menuSortByName.Name = "menuSortByName";
      resources.ApplyResources(this.menuSortByName, "menuSortByName");
      this.menuSortByName.Click += new System.EventHandler(this.menuSortByName_Click);
      // 
      // menuSortByPriority
      // 
      this.menuSortByPriority.Name = "menuSortByPriority";
      resources.ApplyResources(this.menuSortByPriority, "menuSortByPriority");
      this.menuSortByPriority.Click += new System.EventHandler(this.menuSortByPriority_Click);
      // 
      // ProfilesTree
      // 
      this.LineColor = System.Drawing.Color.Black;
      this.ShowNodeToolTips = true;
      this.contextMenuStrip.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Re-sorts the existing nodes in place through TreeViewNodeSorter; check states are kept
    /// because the nodes are only reordered.
    /// </summary>
    private void menuSortByPriority_Click(object sender, EventArgs e)
    {
      nodeSorter.SortByName = false;
      Sort();
    }

    private void menuSortByName_Click(object sender, EventArgs e)
    {
      nodeSorter.SortByName = true;
      Sort();
    }

    private void menuCollapseAll_Click(object sender, EventArgs e)
    {
      this.CollapseAll();
    }

    private void menuExpandAll_Click(object sender, EventArgs e)
    {
      this.ExpandAll();
    }

    private void menuUncheckAll_Click(object sender, EventArgs e)
    {
      CheckAll(false);
    }

    private void menuCheckAll_Click(object sender, EventArgs e)
    {
      CheckAll(true);
    }

    /// <summary>
    /// Sets every node in the tree to one state. No partly checked state is left behind, and
    /// AfterCheck is raised once for each top-level node.
    /// </summary>
    private void CheckAll(bool check)
    {
     foreach (TreeNode n in Nodes)
     {
       CheckAllSubnodes(n, check);
       n.StateImageIndex = check ? checkedImageIndex : uncheckedImageIndex;
       n.Checked = check;
       OnAfterCheck(new TreeViewEventArgs(n));
     }
    }

    /// <summary>
    /// Runs each time the menu opens. The two sort items show the active mode, and every action is
    /// disabled while the tree has no nodes.
    /// </summary>
    private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
    {
      menuSortByName.Checked = nodeSorter.SortByName;
      menuSortByPriority.Checked = !nodeSorter.SortByName;
      menuSortByName.Enabled = Nodes.Count > 0;
      menuSortByPriority.Enabled = Nodes.Count > 0;

      menuCheckAll.Enabled = Nodes.Count > 0;
      menuUncheckAll.Enabled = Nodes.Count > 0;
      menuExpandAll.Enabled = Nodes.Count > 0;
      menuCollapseAll.Enabled = Nodes.Count > 0;
    }

    #endregion
  }
}
