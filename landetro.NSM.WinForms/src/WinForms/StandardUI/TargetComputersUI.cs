/*
 * A settings page that lets the user choose which computer groups and computers a check targets,
 * shown as a checkable tree with groups at the top level and their computers below. Bind reads the
 * TargetComputers model, decides whether the inherit-from-parent option applies, fills the tree
 * from ComputersManagerWrapper and wires the tree events. Checked nodes are copied back into the
 * model's SelectedList, and changes to InheritFromParent enable or disable the tree. The context
 * menu creates, edits and deletes groups and computers through public static methods of
 * Computers.ComputersUtils in plcomputers.dll, found by reflection, and passes save callbacks that
 * update tree nodes after a property page saves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using landetro.NSM.Interfaces;
using landetro.NSM.AppFramework.DBContext;
using landetro.NSM.Helpers;
using landetro.NSM.Properties;
using landetro.NSM.UI;
using landetro.NSM.WinForms._MainPage;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.WinForms.Properties;
using CommonUtils;
using CommonUtils.PropertyPage;
using Ex = landetro.NSM.Ex;

namespace landetro.NSM.WinForms.StandardUI
{
    public class TargetComputersUI : StandardBaseUI
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.LinkLabel clickHereToLoadSample;
        private CommonUtils.CheckFoldersTreeView treeView;
        private System.Windows.Forms.CheckBox inheritCheckBox;
        private System.Windows.Forms.Panel treePanel;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem createGroupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem createComputerToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator separatorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem propertiesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem checkNowToolStripMenuItem;
        private System.Windows.Forms.Label inheritLabel;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Panel inheritPanel;
        private System.Windows.Forms.Label noComputerLabel;

        /// <summary>
        /// Used as a set of group ids; the values are always null. PopulateTree and new-group saves
        /// fill it, and isGroup reads it to tell group nodes from computer nodes.
        /// </summary>
        private readonly Dictionary<Guid, object> _groupIds = new Dictionary<Guid, object>();

        public TargetComputersUI()
        {
            // This must run first, because the lines below set text on controls that it creates.
            InitializeComponent();

            PageHeader.Image = Images.Computer32x32;

            // Localizable start. Copy all this method to another UI to translate it...
            PageHeader.Title = Ex.Translate("Target computers");

            inheritLabel.Text = Ex.Translate("Inherit from parent:");
            createComputerToolStripMenuItem.Text = Ex.Translate("Add new event source");
            createGroupToolStripMenuItem.Text = Ex.Translate("Create group");
            propertiesToolStripMenuItem.Text = Ex.Translate("Properties");
            noComputerLabel.Text = Ex.Translate("This check uses the 'localhost' computer from 'default' group.") +
                                   Environment.NewLine +
                                   Ex.Translate("Make sure that this computer exist and is set correctly there.");
            clickHereToLoadSample.Text = Ex.Translate("click here to load defaults");
            //Localizable end.
            treePanel.Location = new Point(7, 51);
            // Together with the line above, this replaces the location and size that
            // InitializeComponent gives treePanel.
            treePanel.Size = new Size(357, 250);
            // The groups' and computers' menu is the tree's.
            treeView.ContextMenuStrip = contextMenuStrip;
        }

        protected override void Bind(UIHelper uiHelper)
        {
            base.Bind(uiHelper);

            // Bind expects the model to be TargetComputers; with any other type the as cast yields
            // null.
            TargetComputers target = Helper.ObjectModel as TargetComputers;

            // When the check needs no computers, the tree panel is hidden and noComputerLabel is
            // shown instead.
            if (target.HasComputers)
            {
                bool canInherit = true;
                // Inheriting is allowed unless the parent is the root folder; a null parent or one
                // that is not a FolderAllProperties leaves canInherit true.
                FolderAllProperties parent = ((IChild)target).Parent as FolderAllProperties;
                if (parent != null)
                {
                    canInherit = !parent.IsRootFolder;
                }

                // A true InheritFromParent under a root-folder parent is cleared on the model
                // before the checkbox is bound, so the box and the tree start from a state that is
                // allowed.
                if (!canInherit && target.InheritFromParent)
                {
                    target.InheritFromParent = false;
                }
                inheritCheckBox.Enabled = true;
                // The checkbox stays enabled, but its whole panel is hidden when inheriting is not
                // allowed.
                inheritPanel.Visible = canInherit;

                WFEx.BindChecked(inheritCheckBox, () => target.InheritFromParent, uiHelper.ModelBindingSource);

                ((INotifyPropertyChanged)target).PropertyChanged += TargetComputersUI_PropertyChanged;

                // This sets the tree's starting state; later changes arrive through
                // TargetComputersUI_PropertyChanged.
                treeView.Enabled = !target.InheritFromParent;

                // The tree is filled before the Dirty handler is attached, so pushing the saved
                // selection into the tree does not write SelectedList back into the model.
                PopulateTree();

                treeView.Dirty += new EventHandler(monitoringTreeView_Dirty);
                treeView.CanCheck += new EventHandler<CanCheckEventArgs>(treeView_CanCheck);
            }
            else
            {
                treePanel.Visible = false;
            }

            // The label is shown exactly when the tree panel is hidden.
            noComputerLabel.Visible = !treePanel.Visible;
        }

        /// <summary>
        /// Vetoes checking a top-level group node that has no computer children. Computer nodes and
        /// nodes without CheckFoldersTreeData are not blocked. The message box appears only when
        /// the tree sets ShowMessage.
        /// </summary>
        private void treeView_CanCheck(object sender, CanCheckEventArgs e)
        {
            if (e == null || e.Node == null)
                return;

            CheckFoldersTreeView.CheckFoldersTreeData data = e.Node.Tag as CheckFoldersTreeView.CheckFoldersTreeData;

            if(data == null)
                return;

            // Only top-level nodes are tested, because in this tree those are the groups.
            bool isChild = e.Node.Parent != null;

            if (isChild)
                return;

            // Example: a group shown as "Servers (0)" has no child nodes, so Cancel is true;
            // "Servers (2)" has two children and may be checked.
            e.Cancel = e.Node.Nodes.Count == 0;
            if (e.ShowMessage && e.Cancel)
            {
                //Localizable
                string message = Ex.Translate("Empty computer groups cannot be selected");
                MsgBox.Show(message, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Rebuilds the model's SelectedList from the tree's checked ids each time the tree reports
        /// a change, then raises a property change for SelectedList so that listeners see the new
        /// value. The handler is detached while it runs and reattached in finally, so a Dirty
        /// raised during the update does not re-enter it, and it stays attached even after an
        /// exception.
        /// </summary>
        public void monitoringTreeView_Dirty(object sender, EventArgs e)
        {
            try
            {
                treeView.Dirty -= new EventHandler(monitoringTreeView_Dirty);
                TargetComputers target = Helper.ObjectModel as TargetComputers;

                // The list is cleared and refilled rather than merged. For example, with ids A and
                // B checked, unchecking B leaves only A.
                target.SelectedList.Clear();

                foreach (Guid id in treeView.SelectedIds)
                {
                    target.SelectedList.Add(id);
                }

                ((IExNotifyPropertyChanged)target).RaisePropertyChanged(Ex.N(() => target.SelectedList));
            }
            finally
            {
                treeView.Dirty += new EventHandler(monitoringTreeView_Dirty);
            }
        }

        /// <summary>
        /// Builds one top-level node per group, labelled "Name (count)", with one child per
        /// computer in that group. Image indexes follow the imageList order: 0 group, 1 computer, 2
        /// disabled group, 3 disabled computer. After the nodes are built, the model's saved
        /// selection is pushed into the tree and the nodes are sorted.
        /// </summary>
        private void PopulateTree()
        {
            // Clearing lets a repeated call rebuild the set of group ids from the current groups.
            _groupIds.Clear();
            selmcrmi.ComputersSettings.ComputerInfo[] computers;
            TreeNode node;

            foreach (selmcrmi.ComputersSettings.ComputerGroupInfo groupInfo in ComputersManagerWrapper.GetGroups())
            {
                Guid groupId = groupInfo.Id;
                _groupIds[groupId] = null;
                computers = ComputersManagerWrapper.GetComputers(groupId);
                // Guid.Empty as the parent id makes the group a top-level node, while its
                // computers pass groupId. A group named Default with 3 computers shows "Default
                // (3)"; InvariantCulture keeps the count's format the same in every locale.
                node = treeView.AddTreeData(Guid.Empty, groupId, groupInfo.Name + " (" + computers.Length.ToString(CultureInfo.InvariantCulture) + ")", groupInfo.Description);
                node.ImageIndex = groupInfo.Enabled ? 0 : 2;
                // The selected image matches the normal one, so the enabled or disabled icon does
                // not change on selection.
                node.SelectedImageIndex = node.ImageIndex;

                foreach (selmcrmi.ComputersSettings.ComputerInfo computerInfo in computers)
                {
                    node = treeView.AddTreeData(groupId, computerInfo.Id, computerInfo.Name, computerInfo.Description);
                    node.ImageIndex = computerInfo.Enabled ? 1 : 3;
                    node.SelectedImageIndex = node.ImageIndex;
                }
            }

            TargetComputers target = Helper.ObjectModel as TargetComputers;
            // The selection is applied after all nodes exist, so that the saved ids of both groups
            // and computers can be matched.
            treeView.SelectedIds = target.SelectedList.ToArray();
            treeView.Sort();
        }

        /// <summary>
        /// Enables or disables the tree when the change is reported for InheritFromParent, so a
        /// checked inherit box makes the tree unusable. The handler detaches from the sender while
        /// it works and reattaches in finally.
        /// </summary>
        void TargetComputersUI_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            INotifyPropertyChanged model = sender as INotifyPropertyChanged;
            TargetComputers target = Helper.ObjectModel as TargetComputers;
            try
            {
                model.PropertyChanged -= TargetComputersUI_PropertyChanged;
                if (e.PropertyName.OR(() => target.InheritFromParent))
                {
                    treeView.Enabled = !target.InheritFromParent;
                }
            }
            finally
            {
                model.PropertyChanged += TargetComputersUI_PropertyChanged;
            }
        }

        /// <summary>
        /// Loads the model's default values; a model that does not convert to BaseClass is ignored.
        /// The handler is detached during the load and reattached in finally.
        /// </summary>
        private void clickHereToLoadSample_Click(object sender, EventArgs e)
        {
            LinkLabel label = sender as LinkLabel;
            try
            {
                label.Click -= new EventHandler(clickHereToLoadSample_Click);
                BaseClass model = this.ObjectModel.As<BaseClass>();
                if (model != null)
                {
                    model.LoadDefaultvalues(false);
                }
            }
            finally
            {
                label.Click += new EventHandler(clickHereToLoadSample_Click);
            }
        }

        /// <summary>
        /// With no node selected, only the create items stay hidden and Delete remains. With a
        /// computer selected, the menu shows Delete, the separator and Properties. With a group
        /// selected, the two create items are added. Check now is always hidden.
        /// </summary>
        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            bool groupSelected = this.treeView.SelectedNode != null && isGroup(this.treeView.SelectedNode);

            propertiesToolStripMenuItem.Visible = this.treeView.SelectedNode != null;
            separatorToolStripMenuItem.Visible = this.treeView.SelectedNode != null;
            createComputerToolStripMenuItem.Visible = groupSelected;
            createGroupToolStripMenuItem.Visible = groupSelected;
            checkNowToolStripMenuItem.Visible = false;
        }

        /// <summary>
        /// The selected node only acts as a gate; the new group is added at the top level. The
        /// method does nothing if plcomputers.dll or CreateGroups cannot be found.
        /// </summary>
        private void createGroupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.treeView.SelectedNode == null)
                return;

            MethodInfo method = GetMethodInfo("CreateGroups");
            if (method == null)
                return;

            // The property page calls this on save. isNewGroup chooses between updating an
            // existing group and adding a new one through a new ComputersManager.
            PropertyPageBase.SaveDataDelegate saveData = new PropertyPageBase.SaveDataDelegate((bool isNewGroup, PropertyPageBase pageBase) =>
            {
                selmcrmi.ComputersSettings.ComputerGroupInfo groupInfo = pageBase.DataObject as selmcrmi.ComputersSettings.ComputerGroupInfo;
                selmcrmi.ComputersSettings.ComputersManager computersManager = new selmcrmi.ComputersSettings.ComputersManager();

                if (!isNewGroup)
                {
                    computersManager.UpdateGroup(groupInfo);
                }
                else
                {
                    // A new group is saved first and then read back by name to get its stored Id.
                    // The tree and _groupIds need that Id. The page's DataObject is replaced so
                    // later saves from the same page see the stored group.
                    computersManager.AddGroup(groupInfo);
                    groupInfo = computersManager.GetGroupByName(groupInfo.Name);
                    pageBase.DataObject = groupInfo;
                    _groupIds[groupInfo.Id] = null;
                }

                // Both paths then add a top-level node with the group's current computer count,
                // refresh the tree and select that node.
                selmcrmi.ComputersSettings.ComputerInfo[] computers = ComputersManagerWrapper.GetComputers(groupInfo.Id);
                TreeNode node = treeView.AddTreeData(Guid.Empty, groupInfo.Id, groupInfo.Name + " (" + computers.Length.ToString(CultureInfo.InvariantCulture) + ")", groupInfo.Description);
                treeView.RefreshAll();
                this.treeView.SelectedNode = node;

            });
            // The call is static, so its target is null; the argument order must match
            // CreateGroups, with the application first and then the save callback.
            method.Invoke(null, new object[] { MonitoringMainPageNew.FrameworkApp, saveData });

        }

        private void createComputerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.treeView.SelectedNode == null)
                return;

            TreeNode groupNode = this.treeView.SelectedNode;

            if (groupNode == null)
                return;

            MethodInfo method = GetMethodInfo("CreateComputer");
            if (method == null)
                return;

            // The selected node is expected to be a group, since the menu shows this item only for
            // groups; its id becomes the group for the new computer.
            Guid groupId = treeView.GetId(groupNode);

            // CreateComputer returns whether a computer was created; the cast assumes that it
            // returns a bool.
            bool computerCreated = (bool)method.Invoke(null, new object[] { MonitoringMainPageNew.FrameworkApp, groupId });

            if (computerCreated)
            {
                // On success the group's computers are read again and each is added under the
                // group node. The group node is then selected again.
                selmcrmi.ComputersSettings.ComputerInfo[] computers = ComputersManagerWrapper.GetComputers(groupId);

                foreach (selmcrmi.ComputersSettings.ComputerInfo computerInfo in computers)
                {
                    treeView.AddTreeData(groupId, computerInfo.Id, computerInfo.Name, computerInfo.Description);
                }

                treeView.RefreshAll();
                this.treeView.SelectedNode = groupNode;
            }
        }

        /// <summary>
        /// Chooses between the group and computer editors by looking the node's id up in _groupIds.
        /// </summary>
        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.treeView.SelectedNode == null)
                return;

            TreeNode node = this.treeView.SelectedNode;
            Guid id = treeView.GetId(node);

            if (isGroup(node))
            {
                EditGroup(id);
            }
            else
            {
                EditComputer(id);
            }
        }

        /// <summary>
        /// A wait cursor is shown for the whole action, and finally restores it even on the early
        /// return. Errors from the delete calls are logged, not rethrown, and in that case the node
        /// stays in the tree. If DeleteGroup or DeleteComputer returns early without deleting, the
        /// node is still removed.
        /// </summary>
        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                if (this.treeView.SelectedNode == null)
                    return;

                TreeNode node = this.treeView.SelectedNode;
                Guid id = treeView.GetId(node);

                try
                {
                    if (isGroup(node))
                    {
                        DeleteGroup(id);
                    }
                    else
                    {
                        DeleteComputer(id);
                    }

                    // Top-level nodes live in treeView.Nodes, and children live in their parent's
                    // Nodes.
                    TreeNodeCollection nodes = node.Parent == null ? this.treeView.Nodes : node.Parent.Nodes;
                    nodes.Remove(node);
                }
                catch (Exception ex)
                {
                    NSMLog.LogException(ex);
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void checkNowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Looks up the group; an unknown id, a missing plcomputers.dll or a missing method does
        /// nothing. The page's save callback updates the currently selected node, so it assumes
        /// that node is still the edited group. Exceptions from the lookup or the call are logged.
        /// </summary>
        private void EditGroup(Guid id)
        {
            MethodInfo method = GetMethodInfo("EditGroup");
            if (method == null)
                return;

            try
            {

                selmcrmi.ComputersSettings.ComputerGroupInfo groupInfo = ComputersManagerWrapper.GetGroupById(id);
                if (groupInfo == null)
                    return;

                PropertyPageBase.SaveDataDelegate saveData = new PropertyPageBase.SaveDataDelegate((bool isNewGroup, PropertyPageBase pageBase) =>
                {
                    selmcrmi.ComputersSettings.ComputerGroupInfo pageBaseGroupInfo = pageBase.DataObject as selmcrmi.ComputersSettings.ComputerGroupInfo;

                    selmcrmi.ComputersSettings.ComputerInfo[] computers = ComputersManagerWrapper.GetComputers(pageBaseGroupInfo.Id);
                    TreeNode node = this.treeView.SelectedNode;
                    // This uses the same "Name (count)" form as PopulateTree: renaming a group
                    // with 2 computers to Web shows "Web (2)".
                    node.Text = pageBaseGroupInfo.Name + " (" + computers.Length.ToString(CultureInfo.InvariantCulture) + ")";
                    node.ToolTipText = pageBaseGroupInfo.Description;
                    CheckFoldersTreeView.CheckFoldersTreeData data = node.Tag as CheckFoldersTreeView.CheckFoldersTreeData;

                    // The node's tree data is updated as well as its text, so later uses of that
                    // data see the new name and description.
                    data.Name = pageBaseGroupInfo.Name;
                    data.Description = pageBaseGroupInfo.Description;

                    treeView.RefreshAll();
                });
                method.Invoke(null, new object[] { MonitoringMainPageNew.FrameworkApp, groupInfo, saveData });
            }
            catch (Exception ex)
            {
                NSMLog.LogException(ex);
            }
        }

        /// <summary>
        /// Works like EditGroup, but the computer's label is its name alone, with no count.
        /// </summary>
        private void EditComputer(Guid id)
        {
            MethodInfo method = GetMethodInfo("EditComputer");
            if (method == null)
                return;

            try
            {

                selmcrmi.ComputersSettings.ComputerInfo computerInfo = ComputersManagerWrapper.GetComputerById(id);
                if (computerInfo == null)
                    return;

                PropertyPageBase.SaveDataDelegate saveData = new PropertyPageBase.SaveDataDelegate((bool isNewGroup, PropertyPageBase pageBase) =>
                {
                    selmcrmi.ComputersSettings.ComputerInfo pageBaseComputerInfo = pageBase.DataObject as selmcrmi.ComputersSettings.ComputerInfo;

                    TreeNode node = this.treeView.SelectedNode;
                    node.Text = pageBaseComputerInfo.Name;
                    node.ToolTipText = pageBaseComputerInfo.Description;
                    CheckFoldersTreeView.CheckFoldersTreeData data = node.Tag as CheckFoldersTreeView.CheckFoldersTreeData;
                    data.Name = pageBaseComputerInfo.Name;
                    data.Description = pageBaseComputerInfo.Description;

                    treeView.RefreshAll();
                });
                method.Invoke(null, new object[] { MonitoringMainPageNew.FrameworkApp, computerInfo, saveData });
            }
            catch (Exception ex)
            {
                NSMLog.LogException(ex);
            }
        }

        /// <summary>
        /// Deletes only a group that ComputersManagerWrapper still finds, passing its id as a
        /// one-element array to DeleteComputerGroup.
        /// </summary>
        private void DeleteGroup(Guid id)
        {
            MethodInfo method = GetMethodInfo("DeleteComputerGroup");
            if (method == null)
                return;

            selmcrmi.ComputersSettings.ComputerGroupInfo groupInfo = ComputersManagerWrapper.GetGroupById(id);

            if (groupInfo == null)
                return;

            method.Invoke(null, new object[] { MonitoringMainPageNew.FrameworkApp, new Guid[] { id } });
        }

        /// <summary>
        /// Deletes only a computer that ComputersManagerWrapper still finds, passing its id as a
        /// one-element array.
        /// </summary>
        private void DeleteComputer(Guid id)
        {
            MethodInfo method = GetMethodInfo("DeleteComputer");
            if (method == null)
                return;

            selmcrmi.ComputersSettings.ComputerInfo computerInfo = ComputersManagerWrapper.GetComputerById(id);

            if (computerInfo == null)
                return;

            method.Invoke(null, new object[] { MonitoringMainPageNew.FrameworkApp, new Guid[] { id } });
        }

        /// <summary>
        /// Relies on _groupIds holding only group ids.
        /// </summary>
        private bool isGroup(TreeNode node)
        {
            // A node whose id is not in _groupIds counts as a computer.
            Guid id = treeView.GetId(node);
            return _groupIds.ContainsKey(id);
        }

        /// <summary>
        /// Looks for plcomputers.dll in the directory of this control's assembly, loads it with
        /// Assembly.LoadFile and returns the public static method with the given name on
        /// Computers.ComputersUtils. It returns null when the file is absent or no such method
        /// exists. If the directory is null, path stays null and File.Exists returns false, so null
        /// is returned.
        /// </summary>
        private MethodInfo GetMethodInfo(string methodName)
        {
            string path = this.GetType().Assembly.Location;
            path = Path.GetDirectoryName(path);
            if (path != null)
            {
                path = Path.Combine(path, "plcomputers.dll");
            }

            if (!File.Exists(path))
                return null;

            Assembly assembly = Assembly.LoadFile(path);
            Type utilsType = assembly.GetType("Computers.ComputersUtils");
            return utilsType.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static);
        }

        /// <summary>
        /// Disposes the designer's components container, which owns the image list and the context
        /// menu, then lets the base class dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TargetComputersUI));
            this.clickHereToLoadSample = new System.Windows.Forms.LinkLabel();
            this.treeView = new CommonUtils.CheckFoldersTreeView();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.createGroupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createComputerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkNowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.separatorToolStripMenuItem = new System.Windows.Forms.ToolStripSeparator();
            this.propertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.inheritCheckBox = new System.Windows.Forms.CheckBox();
            this.treePanel = new System.Windows.Forms.Panel();
            this.inheritPanel = new System.Windows.Forms.Panel();
            this.inheritLabel = new System.Windows.Forms.Label();
            this.noComputerLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.ModelErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiBindingSource)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            this.treePanel.SuspendLayout();
            this.inheritPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // clickHereToLoadSample
            // 
            this.clickHereToLoadSample.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.clickHereToLoadSample.AutoSize = true;
            this.clickHereToLoadSample.Location = new System.Drawing.Point(3, 304);
            this.clickHereToLoadSample.Name = "clickHereToLoadSample";
            this.clickHereToLoadSample.Size = new System.Drawing.Size(128, 13);
            this.clickHereToLoadSample.TabIndex = 42;
            this.clickHereToLoadSample.TabStop = true;
            this.clickHereToLoadSample.Text = "click here to load defaults";
            this.clickHereToLoadSample.Visible = false;
            this.clickHereToLoadSample.Click += new System.EventHandler(this.clickHereToLoadSample_Click);
            // 
            // treeView
            // 
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.FullRowSelect = true;
            this.treeView.ImageIndex = 0;
            this.treeView.ImageList = this.imageList;
            this.treeView.Location = new System.Drawing.Point(0, 22);
            this.treeView.Name = "treeView";
            this.treeView.SelectedImageIndex = 0;
            this.treeView.ShowNodeToolTips = true;
            this.treeView.Size = new System.Drawing.Size(219, 112);
            this.treeView.TabIndex = 43;
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "evsComputerGroup.bmp");
            this.imageList.Images.SetKeyName(1, "evsComputer.bmp");
            this.imageList.Images.SetKeyName(2, "evsComputerGroupDisabled.bmp");
            this.imageList.Images.SetKeyName(3, "evsComputerDisabled.bmp");
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createGroupToolStripMenuItem,
            this.createComputerToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.checkNowToolStripMenuItem,
            this.separatorToolStripMenuItem,
            this.propertiesToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(193, 120);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // createGroupToolStripMenuItem
            // 
            this.createGroupToolStripMenuItem.Image = global::landetro.NSM.WinForms.Properties.Resources.computer_group;
            this.createGroupToolStripMenuItem.Name = "createGroupToolStripMenuItem";
            this.createGroupToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Insert)));
            this.createGroupToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.createGroupToolStripMenuItem.Text = "Create group";
            this.createGroupToolStripMenuItem.Click += new System.EventHandler(this.createGroupToolStripMenuItem_Click);
            // 
            // createComputerToolStripMenuItem
            // 
            this.createComputerToolStripMenuItem.Image = global::landetro.NSM.WinForms.Properties.Resources.add_computer;
            this.createComputerToolStripMenuItem.Name = "createComputerToolStripMenuItem";
            this.createComputerToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Insert;
            this.createComputerToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.createComputerToolStripMenuItem.Text = "Create computer";
            this.createComputerToolStripMenuItem.Click += new System.EventHandler(this.createComputerToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Image = global::landetro.NSM.WinForms.Properties.Resources.deleteMS;
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // checkNowToolStripMenuItem
            // 
            this.checkNowToolStripMenuItem.Name = "checkNowToolStripMenuItem";
            this.checkNowToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.checkNowToolStripMenuItem.Text = "Check now";
            this.checkNowToolStripMenuItem.Click += new System.EventHandler(this.checkNowToolStripMenuItem_Click);
            // 
            // separatorToolStripMenuItem
            // 
            this.separatorToolStripMenuItem.Name = "separatorToolStripMenuItem";
            this.separatorToolStripMenuItem.Size = new System.Drawing.Size(189, 6);
            // 
            // propertiesToolStripMenuItem
            // 
            this.propertiesToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.propertiesToolStripMenuItem.Image = global::landetro.NSM.WinForms.Properties.Resources.propertiesMS;
            this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            this.propertiesToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.propertiesToolStripMenuItem.Text = "Properties";
            this.propertiesToolStripMenuItem.Click += new System.EventHandler(this.propertiesToolStripMenuItem_Click);
            // 
            // inheritCheckBox
            // 
            this.inheritCheckBox.AutoSize = true;
            this.inheritCheckBox.Location = new System.Drawing.Point(105, 4);
            this.inheritCheckBox.Name = "inheritCheckBox";
            this.inheritCheckBox.Size = new System.Drawing.Size(15, 14);
            this.inheritCheckBox.TabIndex = 44;
            this.inheritCheckBox.UseVisualStyleBackColor = true;
            // 
            // treePanel
            // 
            this.treePanel.Controls.Add(this.treeView);
            this.treePanel.Controls.Add(this.inheritPanel);
            this.treePanel.Location = new System.Drawing.Point(38, 116);
            this.treePanel.Name = "treePanel";
            this.treePanel.Size = new System.Drawing.Size(219, 134);
            this.treePanel.TabIndex = 45;
            // 
            // inheritPanel
            // 
            this.inheritPanel.Controls.Add(this.inheritLabel);
            this.inheritPanel.Controls.Add(this.inheritCheckBox);
            this.inheritPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.inheritPanel.Location = new System.Drawing.Point(0, 0);
            this.inheritPanel.Name = "inheritPanel";
            this.inheritPanel.Size = new System.Drawing.Size(219, 22);
            this.inheritPanel.TabIndex = 47;
            // 
            // inheritLabel
            // 
            this.inheritLabel.AutoSize = true;
            this.inheritLabel.Location = new System.Drawing.Point(3, 4);
            this.inheritLabel.Name = "inheritLabel";
            this.inheritLabel.Size = new System.Drawing.Size(95, 13);
            this.inheritLabel.TabIndex = 46;
            this.inheritLabel.Text = "Inherit from parent:";
            // 
            // noComputerLabel
            // 
            this.noComputerLabel.Location = new System.Drawing.Point(6, 53);
            this.noComputerLabel.Name = "noComputerLabel";
            this.noComputerLabel.Size = new System.Drawing.Size(358, 60);
            this.noComputerLabel.TabIndex = 46;
            this.noComputerLabel.Text = "This check does not need computers";
            this.noComputerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.noComputerLabel.Visible = false;
            // 
            // TargetComputersUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.noComputerLabel);
            this.Controls.Add(this.treePanel);
            this.Controls.Add(this.clickHereToLoadSample);
            this.Name = "TargetComputersUI";
            this.Controls.SetChildIndex(this.clickHereToLoadSample, 0);
            this.Controls.SetChildIndex(this.treePanel, 0);
            this.Controls.SetChildIndex(this.noComputerLabel, 0);
            ((System.ComponentModel.ISupportInitialize)(this.ModelErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiBindingSource)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            this.treePanel.ResumeLayout(false);
            this.inheritPanel.ResumeLayout(false);
            this.inheritPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
