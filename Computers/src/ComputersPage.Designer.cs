namespace Computers
{
    partial class ComputersPage
    {
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComputersPage));
            this.actActions = new CalvaTro.UI.ActionsNavigationPanel();
            this.actionEditSync = new CalvaTro.UI.ActionLinkLabel();
            this.actionEditGroup = new CalvaTro.UI.ActionLinkLabel();
            this.actionDeleteGroup = new CalvaTro.UI.ActionLinkLabel();
            this.actionEditComputer = new CalvaTro.UI.ActionLinkLabel();
            this.actionDeleteComputer = new CalvaTro.UI.ActionLinkLabel();
            this.actCommonTasks = new CalvaTro.UI.ActionsNavigationPanel();
            this.actionLinkReportOnSettings = new CalvaTro.UI.ActionLinkLabel();
            this.actionLinkReportOnRules = new CalvaTro.UI.ActionLinkLabel();
            this.actionNewGroup = new CalvaTro.UI.ActionLinkLabel();
            this.actionNewComputer = new CalvaTro.UI.ActionLinkLabel();
            this.actionLinkNetworkSearch = new CalvaTro.UI.ActionLinkLabel();
            this.actionQuickLaunch = new CalvaTro.UI.ActionLinkLabel();
            this.navGroups = new CalvaTro.UI.TreeNavigationPanel();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.contextMenuGroups = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuGroupNewComputer = new System.Windows.Forms.ToolStripMenuItem();
            this.menuCreateGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.menuGroupScanLocalDomain = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuGroupEnable = new System.Windows.Forms.ToolStripMenuItem();
            this.menuGroupDisable = new System.Windows.Forms.ToolStripMenuItem();
            this.menuGroupRename = new System.Windows.Forms.ToolStripMenuItem();
            this.menuGroupDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuGroupScanningOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.menuGroupScanNow = new System.Windows.Forms.ToolStripMenuItem();
            this.menuGroupResetAndScan = new System.Windows.Forms.ToolStripMenuItem();
            this.sortByNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.menuGroupReport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuGroupEditSync = new System.Windows.Forms.ToolStripMenuItem();
            this.menuGroupProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.lvComputers = new System.Windows.Forms.ListView();
            this.columnHeaderComputer = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderState = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderCredentials = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderLicensingType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderEvtLogs = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderW3C = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderSyslog = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderSNMPTraps = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderEsmAudit = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderCompDescription = new System.Windows.Forms.ColumnHeader();
            this.contextMenuComputers = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuComputerEnable = new System.Windows.Forms.ToolStripMenuItem();
            this.menuComputerDisable = new System.Windows.Forms.ToolStripMenuItem();
            this.menuComputerDisableAll = new System.Windows.Forms.ToolStripMenuItem();
            this.menuComputerEnableAll = new System.Windows.Forms.ToolStripMenuItem();
            this.menuComputerInheritLicensingType = new System.Windows.Forms.ToolStripMenuItem();
            this.menuComputerExcludeSync = new System.Windows.Forms.ToolStripMenuItem();
            this.menuComputerSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuComputerDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.menuComputerScanOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.menuComputerScanNow = new System.Windows.Forms.ToolStripMenuItem();
            this.menuComputerResetAndScan = new System.Windows.Forms.ToolStripMenuItem();
            this.menuReportSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.menuComputerReport = new System.Windows.Forms.ToolStripMenuItem();
            this.menuComputerSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.menuComputerProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.menuComputerAddNewComputer = new System.Windows.Forms.ToolStripMenuItem();
            this.lblEmptyList = new System.Windows.Forms.Label();
            this.backgroundWorkerFillComputers = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerDeleteComputers = new System.ComponentModel.BackgroundWorker();
            this.actHelp = new CalvaTro.UI_Controls.ActionsNavigationPanelEx();
            this.actionHelp = new CalvaTro.UI.ActionLinkLabel();
            this.actQuickGuide = new CalvaTro.UI.ActionLinkLabel();
            this.actionLinkPostInstall = new CalvaTro.UI.ActionLinkLabel();
            this.actionLinkFAQ = new CalvaTro.UI.ActionLinkLabel();
            this.backgroundWorkerResetScan = new System.ComponentModel.BackgroundWorker();
            this.navGroupType = new CalvaTro.UI.NavigationPanel();
            this.cbGroupType = new System.Windows.Forms.ComboBox();
            this.lvDatabaseServers = new System.Windows.Forms.ListView();
            this.columnHeaderServerName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDbServerState = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDbServerCredentials = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderAuditSettings = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDatabases = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderProcessing = new System.Windows.Forms.ColumnHeader();
            this.backgroundWorkerLoadSQLSettings = new System.ComponentModel.BackgroundWorker();
            this.pageHeader = new CalvaTro.UI.PageHeader();
            this.panelMain = new System.Windows.Forms.Panel();
            this.lvAllComputers = new System.Windows.Forms.ListView();
            this.columnHeaderAllCompName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderAllGroupName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderAllLicType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderAllState = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDescr = new System.Windows.Forms.ColumnHeader();
            this.contextMenuAllComputers = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuAllCompScan = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAllCompScanNow = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAllCompResetScanNow = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAllCompDeleteEvSources = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuAllCompReport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemEditComp = new System.Windows.Forms.ToolStripMenuItem();
            this.lvAllSqlServers = new System.Windows.Forms.ListView();
            this.columnHeaderSqlServerName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderSqlGroupName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderSqlType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderSqlState = new System.Windows.Forms.ColumnHeader();
            this.contextMenuAllSql = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripAllSqlDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripAllSqlReport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorAllSql = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripAllSqlProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.panelGuide = new System.Windows.Forms.Panel();
            this.quickGuide = new CommonUtils.QSDMinimizeButton.QuickGuide();
            this.timerRefreshComputers = new System.Windows.Forms.Timer(this.components);
            this.headerPanelBorder = new CommonUtils.Panels.HeaderPanelBorder();
            this.backgroundWorkerSyncComputers = new System.ComponentModel.BackgroundWorker();
            this.contextMenuStripShowSyncLog = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripSyncLog = new System.Windows.Forms.ToolStripMenuItem();
            this.backgroundWorkerFillAllComputers = new System.ComponentModel.BackgroundWorker();
            this.toolTipGroup = new System.Windows.Forms.ToolTip(this.components);
            this.contextMenuStripEditAlerting = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemEditAlerting = new System.Windows.Forms.ToolStripMenuItem();
            this.backgroundWorkerFillSqlAllServers = new System.ComponentModel.BackgroundWorker();
            this.timerCheckForUpdates = new System.Windows.Forms.Timer(this.components);
            this.bwReport = new System.ComponentModel.BackgroundWorker();
            this.navigationControl.SuspendLayout();
            this.panelPageContent.SuspendLayout();
            this.contextMenuGroups.SuspendLayout();
            this.contextMenuComputers.SuspendLayout();
            this.navGroupType.SuspendLayout();
            this.panelMain.SuspendLayout();
            this.contextMenuAllComputers.SuspendLayout();
            this.contextMenuAllSql.SuspendLayout();
            this.panelGuide.SuspendLayout();
            this.contextMenuStripShowSyncLog.SuspendLayout();
            this.contextMenuStripEditAlerting.SuspendLayout();
            this.SuspendLayout();
            // 
            // navigationControl
            // 
            resources.ApplyResources(this.navigationControl, "navigationControl");
            this.navigationControl.Controls.Add(this.actHelp);
            this.navigationControl.Controls.Add(this.actActions);
            this.navigationControl.Controls.Add(this.actCommonTasks);
            this.navigationControl.Controls.Add(this.navGroups);
            this.navigationControl.Controls.Add(this.navGroupType);
            this.navigationControl.MinimumSize = new System.Drawing.Size(280, 0);
            this.navigationControl.Controls.SetChildIndex(this.panelPlaceHolder, 0);
            this.navigationControl.Controls.SetChildIndex(this.navGroupType, 0);
            this.navigationControl.Controls.SetChildIndex(this.navGroups, 0);
            this.navigationControl.Controls.SetChildIndex(this.actCommonTasks, 0);
            this.navigationControl.Controls.SetChildIndex(this.actActions, 0);
            this.navigationControl.Controls.SetChildIndex(this.actHelp, 0);
            // 
            // panelPlaceHolder
            // 
            resources.ApplyResources(this.panelPlaceHolder, "panelPlaceHolder");
            // 
            // splitter
            // 
            resources.ApplyResources(this.splitter, "splitter");
            // 
            // panelPageContent
            // 
            this.panelPageContent.Controls.Add(this.panelMain);
            this.panelPageContent.Controls.Add(this.pageHeader);
            this.panelPageContent.Controls.Add(this.headerPanelBorder);
            resources.ApplyResources(this.panelPageContent, "panelPageContent");
            // 
            // actActions
            // 
            this.actActions.ActionsList.Add(this.actionEditSync);
            this.actActions.ActionsList.Add(this.actionEditGroup);
            this.actActions.ActionsList.Add(this.actionDeleteGroup);
            this.actActions.ActionsList.Add(this.actionEditComputer);
            this.actActions.ActionsList.Add(this.actionDeleteComputer);
            this.actActions.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.actActions, "actActions");
            this.actActions.Name = "actActions";
            this.actActions.TabStop = false;
            // 
            // actionEditSync
            // 
            resources.ApplyResources(this.actionEditSync, "actionEditSync");
            this.actionEditSync.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionEditSync.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionEditSync.Name = "actionEditSync";
            this.actionEditSync.StartsGroup = true;
            this.actionEditSync.TabStop = true;
            this.actionEditSync.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionEditSync.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionEditSync_LinkClicked);
            // 
            // actionEditGroup
            // 
            resources.ApplyResources(this.actionEditGroup, "actionEditGroup");
            this.actionEditGroup.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionEditGroup.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionEditGroup.Name = "actionEditGroup";
            this.actionEditGroup.StartsGroup = true;
            this.actionEditGroup.TabStop = true;
            this.actionEditGroup.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionEditGroup.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionEditGroup_LinkClicked);
            // 
            // actionDeleteGroup
            // 
            resources.ApplyResources(this.actionDeleteGroup, "actionDeleteGroup");
            this.actionDeleteGroup.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionDeleteGroup.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionDeleteGroup.Name = "actionDeleteGroup";
            this.actionDeleteGroup.StartsGroup = false;
            this.actionDeleteGroup.TabStop = true;
            this.actionDeleteGroup.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionDeleteGroup.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionDeleteGroup_LinkClicked);
            // 
            // actionEditComputer
            // 
            resources.ApplyResources(this.actionEditComputer, "actionEditComputer");
            this.actionEditComputer.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionEditComputer.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionEditComputer.Name = "actionEditComputer";
            this.actionEditComputer.StartsGroup = true;
            this.actionEditComputer.TabStop = true;
            this.actionEditComputer.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionEditComputer.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionEditComputer_LinkClicked);
            // 
            // actionDeleteComputer
            // 
            resources.ApplyResources(this.actionDeleteComputer, "actionDeleteComputer");
            this.actionDeleteComputer.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionDeleteComputer.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionDeleteComputer.Name = "actionDeleteComputer";
            this.actionDeleteComputer.StartsGroup = false;
            this.actionDeleteComputer.TabStop = true;
            this.actionDeleteComputer.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionDeleteComputer.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionDeleteComputer_LinkClicked);
            // 
            // actCommonTasks
            // 
            this.actCommonTasks.ActionsList.Add(this.actionLinkReportOnSettings);
            this.actCommonTasks.ActionsList.Add(this.actionLinkReportOnRules);
            this.actCommonTasks.ActionsList.Add(this.actionNewGroup);
            this.actCommonTasks.ActionsList.Add(this.actionNewComputer);
            this.actCommonTasks.ActionsList.Add(this.actionLinkNetworkSearch);
            this.actCommonTasks.ActionsList.Add(this.actionQuickLaunch);
            this.actCommonTasks.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.actCommonTasks, "actCommonTasks");
            this.actCommonTasks.Name = "actCommonTasks";
            this.actCommonTasks.TabStop = false;
            // 
            // actionLinkReportOnSettings
            // 
            resources.ApplyResources(this.actionLinkReportOnSettings, "actionLinkReportOnSettings");
            this.actionLinkReportOnSettings.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionLinkReportOnSettings.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkReportOnSettings.Name = "actionLinkReportOnSettings";
            this.actionLinkReportOnSettings.StartsGroup = false;
            this.actionLinkReportOnSettings.TabStop = true;
            this.actionLinkReportOnSettings.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkReportOnSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionReportOnSettings_LinkClicked);
            // 
            // actionLinkReportOnRules
            // 
            resources.ApplyResources(this.actionLinkReportOnRules, "actionLinkReportOnRules");
            this.actionLinkReportOnRules.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionLinkReportOnRules.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkReportOnRules.Name = "actionLinkReportOnRules";
            this.actionLinkReportOnRules.StartsGroup = false;
            this.actionLinkReportOnRules.TabStop = true;
            this.actionLinkReportOnRules.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkReportOnRules.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionLinkReportOnRules_LinkClicked);
            // 
            // actionNewGroup
            // 
            resources.ApplyResources(this.actionNewGroup, "actionNewGroup");
            this.actionNewGroup.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionNewGroup.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionNewGroup.Name = "actionNewGroup";
            this.actionNewGroup.StartsGroup = false;
            this.actionNewGroup.TabStop = true;
            this.actionNewGroup.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionNewGroup.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionNewGroup_LinkClicked);
            // 
            // actionNewComputer
            // 
            resources.ApplyResources(this.actionNewComputer, "actionNewComputer");
            this.actionNewComputer.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionNewComputer.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionNewComputer.Name = "actionNewComputer";
            this.actionNewComputer.StartsGroup = false;
            this.actionNewComputer.TabStop = true;
            this.actionNewComputer.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionNewComputer.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionNewComputer_LinkClicked);
            // 
            // actionLinkNetworkSearch
            // 
            resources.ApplyResources(this.actionLinkNetworkSearch, "actionLinkNetworkSearch");
            this.actionLinkNetworkSearch.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionLinkNetworkSearch.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkNetworkSearch.Name = "actionLinkNetworkSearch";
            this.actionLinkNetworkSearch.StartsGroup = false;
            this.actionLinkNetworkSearch.TabStop = true;
            this.actionLinkNetworkSearch.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkNetworkSearch.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionLinkNetworkSearch_LinkClicked);
            // 
            // actionQuickLaunch
            // 
            resources.ApplyResources(this.actionQuickLaunch, "actionQuickLaunch");
            this.actionQuickLaunch.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionQuickLaunch.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionQuickLaunch.Name = "actionQuickLaunch";
            this.actionQuickLaunch.StartsGroup = true;
            this.actionQuickLaunch.TabStop = true;
            this.actionQuickLaunch.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionQuickLaunch.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionQuickLaunch_LinkClicked);
            // 
            // navGroups
            // 
            this.navGroups.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.navGroups, "navGroups");
            this.navGroups.HotTracking = true;
            this.navGroups.Images = this.imageList;
            this.navGroups.LabelEdit = true;
            this.navGroups.Name = "navGroups";
            this.navGroups.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {(System.Windows.Forms.TreeNode)resources.GetObject("navGroups.Nodes")});
            this.navGroups.NodeSorter = null;
            this.navGroups.SelectedNode = null;
            this.navGroups.ShowLines = true;
            this.navGroups.ShowRootLines = true;
            this.navGroups.TreeContextMenu = this.contextMenuGroups;
            this.navGroups.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.navGroups_AfterSelect);
            this.navGroups.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.navGroups_BeforeSelect);
            this.navGroups.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.navGroups_BeforeLabelEdit);
            this.navGroups.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.navGroups_AfterLabelEdit);
            this.navGroups.TreeKeyDown += new System.Windows.Forms.KeyEventHandler(this.navGroups_TreeKeyDown);
            this.navGroups.TreeDragOver += new System.Windows.Forms.DragEventHandler(this.navGroups_TreeDragOver);
            this.navGroups.TreeDragDrop += new System.Windows.Forms.DragEventHandler(this.navGroups_TreeDragDrop);
            this.navGroups.TreeDragEnter += new System.Windows.Forms.DragEventHandler(this.navGroups_TreeDragEnter);
            this.navGroups.TreeDragLeave += new System.EventHandler(this.navGroups_TreeDragLeave);
            this.navGroups.MouseMove += new System.Windows.Forms.MouseEventHandler(this.navGroups_MouseMove);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "ComputerGroup16.ico");
            this.imageList.Images.SetKeyName(1, "Computer16.ico");
            this.imageList.Images.SetKeyName(2, "ComputerGroupDisabled16.ico");
            this.imageList.Images.SetKeyName(3, "ComputerDisabled16.ico");
            this.imageList.Images.SetKeyName(4, "");
            this.imageList.Images.SetKeyName(5, "");
            this.imageList.Images.SetKeyName(6, "");
            this.imageList.Images.SetKeyName(7, "DbServer16Incactive1.ico");
            this.imageList.Images.SetKeyName(8, "db16.ico");
            this.imageList.Images.SetKeyName(9, "DbServerInactive16.ico");
            this.imageList.Images.SetKeyName(10, "compsync16.ico");
            this.imageList.Images.SetKeyName(11, "oracle16.ico");
            this.imageList.Images.SetKeyName(12, "oracle16_disabled.ico");
            // 
            // contextMenuGroups
            // 
            this.contextMenuGroups.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuGroupNewComputer,
            this.menuCreateGroup,
            this.menuGroupScanLocalDomain,
            this.toolStripMenuItem2,
            this.menuGroupEnable,
            this.menuGroupDisable,
            this.menuGroupRename,
            this.menuGroupDelete,
            this.toolStripMenuItem1,
            this.menuGroupScanningOptions,
            this.sortByNameToolStripMenuItem,
            this.toolStripMenuItem4,
            this.menuGroupReport,
            this.toolStripMenuItem3,
            this.menuGroupEditSync,
            this.menuGroupProperties});
            this.contextMenuGroups.Name = "contextMenu";
            resources.ApplyResources(this.contextMenuGroups, "contextMenuGroups");
            this.contextMenuGroups.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuGroups_Opening);
            // 
            // menuGroupNewComputer
            // 
            this.menuGroupNewComputer.Name = "menuGroupNewComputer";
            resources.ApplyResources(this.menuGroupNewComputer, "menuGroupNewComputer");
            this.menuGroupNewComputer.Click += new System.EventHandler(this.menuGroupNewComputer_Click);
            // 
            // menuCreateGroup
            // 
            this.menuCreateGroup.Name = "menuCreateGroup";
            resources.ApplyResources(this.menuCreateGroup, "menuCreateGroup");
            this.menuCreateGroup.Click += new System.EventHandler(this.menuCreateGroup_Click);
            // 
            // menuGroupScanLocalDomain
            // 
            this.menuGroupScanLocalDomain.Name = "menuGroupScanLocalDomain";
            resources.ApplyResources(this.menuGroupScanLocalDomain, "menuGroupScanLocalDomain");
            this.menuGroupScanLocalDomain.Click += new System.EventHandler(this.menuScanLocalDomain_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // menuGroupEnable
            // 
            this.menuGroupEnable.Name = "menuGroupEnable";
            resources.ApplyResources(this.menuGroupEnable, "menuGroupEnable");
            this.menuGroupEnable.Click += new System.EventHandler(this.menuGroupEnable_Click);
            // 
            // menuGroupDisable
            // 
            this.menuGroupDisable.Name = "menuGroupDisable";
            resources.ApplyResources(this.menuGroupDisable, "menuGroupDisable");
            this.menuGroupDisable.Click += new System.EventHandler(this.menuGroupEnable_Click);
            // 
            // menuGroupRename
            // 
            this.menuGroupRename.Name = "menuGroupRename";
            resources.ApplyResources(this.menuGroupRename, "menuGroupRename");
            this.menuGroupRename.Click += new System.EventHandler(this.menuGroupRename_Click);
            // 
            // menuGroupDelete
            // 
            this.menuGroupDelete.Name = "menuGroupDelete";
            resources.ApplyResources(this.menuGroupDelete, "menuGroupDelete");
            this.menuGroupDelete.Click += new System.EventHandler(this.menuGroupDelete_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // menuGroupScanningOptions
            // 
            this.menuGroupScanningOptions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuGroupScanNow,
            this.menuGroupResetAndScan});
            this.menuGroupScanningOptions.Name = "menuGroupScanningOptions";
            resources.ApplyResources(this.menuGroupScanningOptions, "menuGroupScanningOptions");
            // 
            // menuGroupScanNow
            // 
            this.menuGroupScanNow.Name = "menuGroupScanNow";
            resources.ApplyResources(this.menuGroupScanNow, "menuGroupScanNow");
            this.menuGroupScanNow.Click += new System.EventHandler(this.menuGroupScanNow_Click);
            // 
            // menuGroupResetAndScan
            // 
            this.menuGroupResetAndScan.Name = "menuGroupResetAndScan";
            resources.ApplyResources(this.menuGroupResetAndScan, "menuGroupResetAndScan");
            this.menuGroupResetAndScan.Click += new System.EventHandler(this.menuGroupResetAndScan_Click);
            // 
            // sortByNameToolStripMenuItem
            // 
            this.sortByNameToolStripMenuItem.Name = "sortByNameToolStripMenuItem";
            resources.ApplyResources(this.sortByNameToolStripMenuItem, "sortByNameToolStripMenuItem");
            this.sortByNameToolStripMenuItem.Click += new System.EventHandler(this.sortByNameToolStripMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
            // 
            // menuGroupReport
            // 
            this.menuGroupReport.Name = "menuGroupReport";
            resources.ApplyResources(this.menuGroupReport, "menuGroupReport");
            this.menuGroupReport.Click += new System.EventHandler(this.menuGroupReport_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            // 
            // menuGroupEditSync
            // 
            resources.ApplyResources(this.menuGroupEditSync, "menuGroupEditSync");
            this.menuGroupEditSync.Name = "menuGroupEditSync";
            this.menuGroupEditSync.Click += new System.EventHandler(this.menuGroupEditSync_Click);
            // 
            // menuGroupProperties
            // 
            resources.ApplyResources(this.menuGroupProperties, "menuGroupProperties");
            this.menuGroupProperties.Name = "menuGroupProperties";
            this.menuGroupProperties.Click += new System.EventHandler(this.menuGroupProperties_Click);
            // 
            // lvComputers
            // 
            this.lvComputers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lvComputers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderComputer,
            this.columnHeaderState,
            this.columnHeaderCredentials,
            this.columnHeaderLicensingType,
            this.columnHeaderEvtLogs,
            this.columnHeaderW3C,
            this.columnHeaderSyslog,
            this.columnHeaderSNMPTraps,
            this.columnHeaderEsmAudit,
            this.columnHeaderCompDescription});
            this.lvComputers.ContextMenuStrip = this.contextMenuComputers;
            resources.ApplyResources(this.lvComputers, "lvComputers");
            this.lvComputers.FullRowSelect = true;
            this.lvComputers.HideSelection = false;
            this.lvComputers.Name = "lvComputers";
            this.lvComputers.SmallImageList = this.imageList;
            this.lvComputers.UseCompatibleStateImageBehavior = false;
            this.lvComputers.View = System.Windows.Forms.View.Details;
            this.lvComputers.VirtualMode = true;
            this.lvComputers.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvComputers_ColumnClick);
            this.lvComputers.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lvComputers_ItemDrag);
            this.lvComputers.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.lvComputers_RetrieveVirtualItem);
            this.lvComputers.SearchForVirtualItem += new System.Windows.Forms.SearchForVirtualItemEventHandler(this.lvComputers_SearchForVirtualItem);
            this.lvComputers.SelectedIndexChanged += new System.EventHandler(this.lvComputers_SelectedIndexChanged);
            this.lvComputers.DoubleClick += new System.EventHandler(this.lvComputers_DoubleClick);
            this.lvComputers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvComputers_KeyDown);
            this.lvComputers.Leave += new System.EventHandler(this.lvComputers_Leave);
            // 
            // columnHeaderComputer
            // 
            resources.ApplyResources(this.columnHeaderComputer, "columnHeaderComputer");
            // 
            // columnHeaderState
            // 
            resources.ApplyResources(this.columnHeaderState, "columnHeaderState");
            // 
            // columnHeaderCredentials
            // 
            resources.ApplyResources(this.columnHeaderCredentials, "columnHeaderCredentials");
            // 
            // columnHeaderLicensingType
            // 
            resources.ApplyResources(this.columnHeaderLicensingType, "columnHeaderLicensingType");
            // 
            // columnHeaderEvtLogs
            // 
            resources.ApplyResources(this.columnHeaderEvtLogs, "columnHeaderEvtLogs");
            // 
            // columnHeaderW3C
            // 
            resources.ApplyResources(this.columnHeaderW3C, "columnHeaderW3C");
            // 
            // columnHeaderSyslog
            // 
            resources.ApplyResources(this.columnHeaderSyslog, "columnHeaderSyslog");
            // 
            // columnHeaderSNMPTraps
            // 
            resources.ApplyResources(this.columnHeaderSNMPTraps, "columnHeaderSNMPTraps");
            // 
            // columnHeaderEsmAudit
            // 
            resources.ApplyResources(this.columnHeaderEsmAudit, "columnHeaderEsmAudit");
            // 
            // columnHeaderCompDescription
            // 
            resources.ApplyResources(this.columnHeaderCompDescription, "columnHeaderCompDescription");
            // 
            // contextMenuComputers
            // 
            this.contextMenuComputers.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuComputerEnable,
            this.menuComputerDisable,
            this.menuComputerDisableAll,
            this.menuComputerEnableAll,
            this.menuComputerInheritLicensingType,
            this.menuComputerExcludeSync,
            this.menuComputerSeparator1,
            this.menuComputerDelete,
            this.menuComputerScanOptions,
            this.menuReportSeparator,
            this.menuComputerReport,
            this.menuComputerSeparator,
            this.menuComputerProperties,
            this.menuComputerAddNewComputer});
            this.contextMenuComputers.Name = "contextMenu";
            resources.ApplyResources(this.contextMenuComputers, "contextMenuComputers");
            this.contextMenuComputers.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuComputers_Opening);
            // 
            // menuComputerEnable
            // 
            this.menuComputerEnable.Name = "menuComputerEnable";
            resources.ApplyResources(this.menuComputerEnable, "menuComputerEnable");
            this.menuComputerEnable.Click += new System.EventHandler(this.menuComputerEnable_Click);
            // 
            // menuComputerDisable
            // 
            this.menuComputerDisable.Name = "menuComputerDisable";
            resources.ApplyResources(this.menuComputerDisable, "menuComputerDisable");
            this.menuComputerDisable.Click += new System.EventHandler(this.menuComputerDisable_Click);
            // 
            // menuComputerDisableAll
            // 
            this.menuComputerDisableAll.Name = "menuComputerDisableAll";
            resources.ApplyResources(this.menuComputerDisableAll, "menuComputerDisableAll");
            this.menuComputerDisableAll.Click += new System.EventHandler(this.menuComputerDisable_Click);
            // 
            // menuComputerEnableAll
            // 
            this.menuComputerEnableAll.Name = "menuComputerEnableAll";
            resources.ApplyResources(this.menuComputerEnableAll, "menuComputerEnableAll");
            this.menuComputerEnableAll.Click += new System.EventHandler(this.menuComputerEnable_Click);
            // 
            // menuComputerInheritLicensingType
            // 
            this.menuComputerInheritLicensingType.Name = "menuComputerInheritLicensingType";
            resources.ApplyResources(this.menuComputerInheritLicensingType, "menuComputerInheritLicensingType");
            this.menuComputerInheritLicensingType.Click += new System.EventHandler(this.menuComputerInheritLicensingType_Click);
            // 
            // menuComputerExcludeSync
            // 
            this.menuComputerExcludeSync.Name = "menuComputerExcludeSync";
            resources.ApplyResources(this.menuComputerExcludeSync, "menuComputerExcludeSync");
            this.menuComputerExcludeSync.Click += new System.EventHandler(this.menuComputerExcludeSync_Click);
            // 
            // menuComputerSeparator1
            // 
            this.menuComputerSeparator1.Name = "menuComputerSeparator1";
            resources.ApplyResources(this.menuComputerSeparator1, "menuComputerSeparator1");
            // 
            // menuComputerDelete
            // 
            this.menuComputerDelete.Name = "menuComputerDelete";
            resources.ApplyResources(this.menuComputerDelete, "menuComputerDelete");
            this.menuComputerDelete.Click += new System.EventHandler(this.menuComputerDelete_Click);
            // 
            // menuComputerScanOptions
            // 
            this.menuComputerScanOptions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuComputerScanNow,
            this.menuComputerResetAndScan});
            this.menuComputerScanOptions.Name = "menuComputerScanOptions";
            resources.ApplyResources(this.menuComputerScanOptions, "menuComputerScanOptions");
            // 
            // menuComputerScanNow
            // 
            this.menuComputerScanNow.Name = "menuComputerScanNow";
            resources.ApplyResources(this.menuComputerScanNow, "menuComputerScanNow");
            this.menuComputerScanNow.Click += new System.EventHandler(this.menuComputerScanNow_Click);
            // 
            // menuComputerResetAndScan
            // 
            this.menuComputerResetAndScan.Name = "menuComputerResetAndScan";
            resources.ApplyResources(this.menuComputerResetAndScan, "menuComputerResetAndScan");
            this.menuComputerResetAndScan.Click += new System.EventHandler(this.menuComputerResetAndScan_Click);
            // 
            // menuReportSeparator
            // 
            this.menuReportSeparator.Name = "menuReportSeparator";
            resources.ApplyResources(this.menuReportSeparator, "menuReportSeparator");
            // 
            // menuComputerReport
            // 
            this.menuComputerReport.Name = "menuComputerReport";
            resources.ApplyResources(this.menuComputerReport, "menuComputerReport");
            this.menuComputerReport.Click += new System.EventHandler(this.menuComputerReport_Click);
            // 
            // menuComputerSeparator
            // 
            this.menuComputerSeparator.Name = "menuComputerSeparator";
            resources.ApplyResources(this.menuComputerSeparator, "menuComputerSeparator");
            // 
            // menuComputerProperties
            // 
            resources.ApplyResources(this.menuComputerProperties, "menuComputerProperties");
            this.menuComputerProperties.Name = "menuComputerProperties";
            this.menuComputerProperties.Click += new System.EventHandler(this.menuComputerProperties_Click);
            // 
            // menuComputerAddNewComputer
            // 
            this.menuComputerAddNewComputer.Name = "menuComputerAddNewComputer";
            resources.ApplyResources(this.menuComputerAddNewComputer, "menuComputerAddNewComputer");
            this.menuComputerAddNewComputer.Click += new System.EventHandler(this.menuGroupNewComputer_Click);
            // 
            // lblEmptyList
            // 
            resources.ApplyResources(this.lblEmptyList, "lblEmptyList");
            this.lblEmptyList.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblEmptyList.Name = "lblEmptyList";
            // 
            // backgroundWorkerFillComputers
            // 
            this.backgroundWorkerFillComputers.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerFillComputers_DoWork);
            this.backgroundWorkerFillComputers.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerFillComputers_RunWorkerCompleted);
            // 
            // backgroundWorkerDeleteComputers
            // 
            this.backgroundWorkerDeleteComputers.WorkerReportsProgress = true;
            this.backgroundWorkerDeleteComputers.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerDeleteComputers_DoWork);
            this.backgroundWorkerDeleteComputers.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerDeleteComputers_ProgressChanged);
            this.backgroundWorkerDeleteComputers.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerDeleteComputers_RunWorkerCompleted);
            // 
            // actHelp
            // 
            this.actHelp.ActionsList.Add(this.actionHelp);
            this.actHelp.ActionsList.Add(this.actQuickGuide);
            this.actHelp.ActionsList.Add(this.actionLinkPostInstall);
            this.actHelp.ActionsList.Add(this.actionLinkFAQ);
            this.actHelp.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.actHelp, "actHelp");
            this.actHelp.Image = ((System.Drawing.Image)(resources.GetObject("actHelp.Image")));
            this.actHelp.Name = "actHelp";
            this.actHelp.TabStop = false;
            // 
            // actionHelp
            // 
            resources.ApplyResources(this.actionHelp, "actionHelp");
            this.actionHelp.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionHelp.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionHelp.Name = "actionHelp";
            this.actionHelp.StartsGroup = false;
            this.actionHelp.TabStop = true;
            this.actionHelp.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionHelp_LinkClicked);
            // 
            // actQuickGuide
            // 
            resources.ApplyResources(this.actQuickGuide, "actQuickGuide");
            this.actQuickGuide.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actQuickGuide.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actQuickGuide.Name = "actQuickGuide";
            this.actQuickGuide.StartsGroup = false;
            this.actQuickGuide.TabStop = true;
            this.actQuickGuide.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actQuickGuide.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actQuickGuide_LinkClicked);
            // 
            // actionLinkPostInstall
            // 
            resources.ApplyResources(this.actionLinkPostInstall, "actionLinkPostInstall");
            this.actionLinkPostInstall.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionLinkPostInstall.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkPostInstall.Name = "actionLinkPostInstall";
            this.actionLinkPostInstall.StartsGroup = false;
            this.actionLinkPostInstall.TabStop = true;
            this.actionLinkPostInstall.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkPostInstall.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionLinkPostInstall_LinkClicked);
            // 
            // actionLinkFAQ
            // 
            resources.ApplyResources(this.actionLinkFAQ, "actionLinkFAQ");
            this.actionLinkFAQ.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionLinkFAQ.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkFAQ.Name = "actionLinkFAQ";
            this.actionLinkFAQ.StartsGroup = false;
            this.actionLinkFAQ.TabStop = true;
            this.actionLinkFAQ.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkFAQ.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionLinkFAQ_LinkClicked);
            // 
            // backgroundWorkerResetScan
            // 
            this.backgroundWorkerResetScan.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerResetScan_DoWork);
            this.backgroundWorkerResetScan.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerResetScan_RunWorkerCompleted);
            // 
            // navGroupType
            // 
            this.navGroupType.BackColor = System.Drawing.SystemColors.Window;
            this.navGroupType.Controls.Add(this.cbGroupType);
            resources.ApplyResources(this.navGroupType, "navGroupType");
            this.navGroupType.Name = "navGroupType";
            // 
            // cbGroupType
            // 
            resources.ApplyResources(this.cbGroupType, "cbGroupType");
            this.cbGroupType.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbGroupType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbGroupType.FormattingEnabled = true;
            this.cbGroupType.Items.AddRange(new object[] {
            resources.GetString("cbGroupType.Items"),
            resources.GetString("cbGroupType.Items1")});
            this.cbGroupType.Name = "cbGroupType";
            this.cbGroupType.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cbGroupType_DrawItem);
            this.cbGroupType.SelectedIndexChanged += new System.EventHandler(this.cbGroupType_SelectedIndexChanged);
            // 
            // lvDatabaseServers
            // 
            this.lvDatabaseServers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lvDatabaseServers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderServerName,
            this.columnHeaderDbServerState,
            this.columnHeaderDbServerCredentials,
            this.columnHeaderAuditSettings,
            this.columnHeaderDatabases,
            this.columnHeaderProcessing});
            this.lvDatabaseServers.ContextMenuStrip = this.contextMenuComputers;
            resources.ApplyResources(this.lvDatabaseServers, "lvDatabaseServers");
            this.lvDatabaseServers.FullRowSelect = true;
            this.lvDatabaseServers.HideSelection = false;
            this.lvDatabaseServers.Name = "lvDatabaseServers";
            this.lvDatabaseServers.SmallImageList = this.imageList;
            this.lvDatabaseServers.UseCompatibleStateImageBehavior = false;
            this.lvDatabaseServers.View = System.Windows.Forms.View.Details;
            this.lvDatabaseServers.VirtualMode = true;
            this.lvDatabaseServers.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvDatabaseServers_ColumnClick);
            this.lvDatabaseServers.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lvDatabaseServers_ItemDrag);
            this.lvDatabaseServers.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.lvDatabaseServers_RetrieveVirtualItem);
            this.lvDatabaseServers.SearchForVirtualItem += new System.Windows.Forms.SearchForVirtualItemEventHandler(this.lvDatabaseServers_SearchForVirtualItem);
            this.lvDatabaseServers.SelectedIndexChanged += new System.EventHandler(this.lvDatabaseServers_SelectedIndexChanged);
            this.lvDatabaseServers.DoubleClick += new System.EventHandler(this.lvDatabaseServers_DoubleClick);
            this.lvDatabaseServers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvDatabaseServers_KeyDown);
            this.lvDatabaseServers.Leave += new System.EventHandler(this.lvDatabaseServers_Leave);
            // 
            // columnHeaderServerName
            // 
            resources.ApplyResources(this.columnHeaderServerName, "columnHeaderServerName");
            // 
            // columnHeaderDbServerState
            // 
            resources.ApplyResources(this.columnHeaderDbServerState, "columnHeaderDbServerState");
            // 
            // columnHeaderDbServerCredentials
            // 
            resources.ApplyResources(this.columnHeaderDbServerCredentials, "columnHeaderDbServerCredentials");
            // 
            // columnHeaderAuditSettings
            // 
            resources.ApplyResources(this.columnHeaderAuditSettings, "columnHeaderAuditSettings");
            // 
            // columnHeaderDatabases
            // 
            resources.ApplyResources(this.columnHeaderDatabases, "columnHeaderDatabases");
            // 
            // columnHeaderProcessing
            // 
            resources.ApplyResources(this.columnHeaderProcessing, "columnHeaderProcessing");
            // 
            // backgroundWorkerLoadSQLSettings
            // 
            this.backgroundWorkerLoadSQLSettings.WorkerSupportsCancellation = true;
            this.backgroundWorkerLoadSQLSettings.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerLoadSQLSettings_DoWork);
            // 
            // pageHeader
            // 
            this.pageHeader.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.pageHeader, "pageHeader");
            this.pageHeader.DescriptionFont = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.pageHeader.ImageMain = global::Computers.Properties.Resources.ComputerGroup32;
            this.pageHeader.MinimumSize = new System.Drawing.Size(100, 50);
            this.pageHeader.Name = "pageHeader";
            this.pageHeader.TitleColor = System.Drawing.SystemColors.ControlText;
            this.pageHeader.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.lvAllComputers);
            this.panelMain.Controls.Add(this.lblEmptyList);
            this.panelMain.Controls.Add(this.lvComputers);
            this.panelMain.Controls.Add(this.lvDatabaseServers);
            this.panelMain.Controls.Add(this.lvAllSqlServers);
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Name = "panelMain";
            // 
            // lvAllComputers
            // 
            this.lvAllComputers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lvAllComputers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderAllCompName,
            this.columnHeaderAllGroupName,
            this.columnHeaderAllLicType,
            this.columnHeaderAllState,
            this.columnHeaderDescr});
            this.lvAllComputers.ContextMenuStrip = this.contextMenuAllComputers;
            resources.ApplyResources(this.lvAllComputers, "lvAllComputers");
            this.lvAllComputers.FullRowSelect = true;
            this.lvAllComputers.Name = "lvAllComputers";
            this.lvAllComputers.SmallImageList = this.imageList;
            this.lvAllComputers.UseCompatibleStateImageBehavior = false;
            this.lvAllComputers.View = System.Windows.Forms.View.Details;
            this.lvAllComputers.VirtualMode = true;
            this.lvAllComputers.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvAllComputers_ColumnClick);
            this.lvAllComputers.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.lvAllComputers_RetrieveVirtualItem);
            this.lvAllComputers.SelectedIndexChanged += new System.EventHandler(this.lvAllComputers_SelectedIndexChanged);
            this.lvAllComputers.DoubleClick += new System.EventHandler(this.lvAllComputers_DoubleClick);
            this.lvAllComputers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvAllComputers_KeyDown);
            // 
            // columnHeaderAllCompName
            // 
            resources.ApplyResources(this.columnHeaderAllCompName, "columnHeaderAllCompName");
            // 
            // columnHeaderAllGroupName
            // 
            resources.ApplyResources(this.columnHeaderAllGroupName, "columnHeaderAllGroupName");
            // 
            // columnHeaderAllLicType
            // 
            resources.ApplyResources(this.columnHeaderAllLicType, "columnHeaderAllLicType");
            // 
            // columnHeaderAllState
            // 
            resources.ApplyResources(this.columnHeaderAllState, "columnHeaderAllState");
            // 
            // columnHeaderDescr
            // 
            resources.ApplyResources(this.columnHeaderDescr, "columnHeaderDescr");
            // 
            // contextMenuAllComputers
            // 
            this.contextMenuAllComputers.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuAllCompScan,
            this.menuAllCompDeleteEvSources,
            this.toolStripSeparator1,
            this.menuAllCompReport,
            this.toolStripSeparator2,
            this.toolStripMenuItemEditComp});
            this.contextMenuAllComputers.Name = "contextMenuAllComputers";
            resources.ApplyResources(this.contextMenuAllComputers, "contextMenuAllComputers");
            this.contextMenuAllComputers.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuAllComputers_Opening);
            // 
            // menuAllCompScan
            // 
            this.menuAllCompScan.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuAllCompScanNow,
            this.menuAllCompResetScanNow});
            this.menuAllCompScan.Name = "menuAllCompScan";
            resources.ApplyResources(this.menuAllCompScan, "menuAllCompScan");
            // 
            // menuAllCompScanNow
            // 
            this.menuAllCompScanNow.Name = "menuAllCompScanNow";
            resources.ApplyResources(this.menuAllCompScanNow, "menuAllCompScanNow");
            this.menuAllCompScanNow.Click += new System.EventHandler(this.menuAllCompScanNow_Click);
            // 
            // menuAllCompResetScanNow
            // 
            this.menuAllCompResetScanNow.Name = "menuAllCompResetScanNow";
            resources.ApplyResources(this.menuAllCompResetScanNow, "menuAllCompResetScanNow");
            this.menuAllCompResetScanNow.Click += new System.EventHandler(this.menuAllCompResetScanNow_Click);
            // 
            // menuAllCompDeleteEvSources
            // 
            this.menuAllCompDeleteEvSources.Name = "menuAllCompDeleteEvSources";
            resources.ApplyResources(this.menuAllCompDeleteEvSources, "menuAllCompDeleteEvSources");
            this.menuAllCompDeleteEvSources.Click += new System.EventHandler(this.menuAllCompDeleteEvSources_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // menuAllCompReport
            // 
            this.menuAllCompReport.Name = "menuAllCompReport";
            resources.ApplyResources(this.menuAllCompReport, "menuAllCompReport");
            this.menuAllCompReport.Click += new System.EventHandler(this.menuAllCompReport_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripMenuItemEditComp
            // 
            resources.ApplyResources(this.toolStripMenuItemEditComp, "toolStripMenuItemEditComp");
            this.toolStripMenuItemEditComp.Name = "toolStripMenuItemEditComp";
            this.toolStripMenuItemEditComp.Click += new System.EventHandler(this.toolStripMenuItemEditComp_Click);
            // 
            // lvAllSqlServers
            // 
            this.lvAllSqlServers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderSqlServerName,
            this.columnHeaderSqlGroupName,
            this.columnHeaderSqlType,
            this.columnHeaderSqlState});
            this.lvAllSqlServers.ContextMenuStrip = this.contextMenuAllSql;
            resources.ApplyResources(this.lvAllSqlServers, "lvAllSqlServers");
            this.lvAllSqlServers.FullRowSelect = true;
            this.lvAllSqlServers.Name = "lvAllSqlServers";
            this.lvAllSqlServers.SmallImageList = this.imageList;
            this.lvAllSqlServers.UseCompatibleStateImageBehavior = false;
            this.lvAllSqlServers.View = System.Windows.Forms.View.Details;
            this.lvAllSqlServers.VirtualMode = true;
            this.lvAllSqlServers.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.lvAllSqlServers_RetrieveVirtualItem);
            this.lvAllSqlServers.SelectedIndexChanged += new System.EventHandler(this.lvAllSqlServers_SelectedIndexChanged);
            this.lvAllSqlServers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvAllSqlServers_KeyDown);
            // 
            // columnHeaderSqlServerName
            // 
            resources.ApplyResources(this.columnHeaderSqlServerName, "columnHeaderSqlServerName");
            // 
            // columnHeaderSqlGroupName
            // 
            resources.ApplyResources(this.columnHeaderSqlGroupName, "columnHeaderSqlGroupName");
            // 
            // columnHeaderSqlType
            // 
            resources.ApplyResources(this.columnHeaderSqlType, "columnHeaderSqlType");
            // 
            // columnHeaderSqlState
            // 
            resources.ApplyResources(this.columnHeaderSqlState, "columnHeaderSqlState");
            // 
            // contextMenuAllSql
            // 
            this.contextMenuAllSql.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripAllSqlDelete,
            this.toolStripSeparator5,
            this.toolStripAllSqlReport,
            this.toolStripSeparatorAllSql,
            this.toolStripAllSqlProperties});
            this.contextMenuAllSql.Name = "contextMenuAllSql";
            resources.ApplyResources(this.contextMenuAllSql, "contextMenuAllSql");
            this.contextMenuAllSql.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuAllSql_Opening);
            // 
            // toolStripAllSqlDelete
            // 
            this.toolStripAllSqlDelete.Name = "toolStripAllSqlDelete";
            resources.ApplyResources(this.toolStripAllSqlDelete, "toolStripAllSqlDelete");
            this.toolStripAllSqlDelete.Click += new System.EventHandler(this.toolStripAllSqlDelete_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // toolStripAllSqlReport
            // 
            this.toolStripAllSqlReport.Name = "toolStripAllSqlReport";
            resources.ApplyResources(this.toolStripAllSqlReport, "toolStripAllSqlReport");
            this.toolStripAllSqlReport.Click += new System.EventHandler(this.toolStripAllSqlReport_Click);
            // 
            // toolStripSeparatorAllSql
            // 
            this.toolStripSeparatorAllSql.Name = "toolStripSeparatorAllSql";
            resources.ApplyResources(this.toolStripSeparatorAllSql, "toolStripSeparatorAllSql");
            // 
            // toolStripAllSqlProperties
            // 
            resources.ApplyResources(this.toolStripAllSqlProperties, "toolStripAllSqlProperties");
            this.toolStripAllSqlProperties.Name = "toolStripAllSqlProperties";
            this.toolStripAllSqlProperties.Click += new System.EventHandler(this.toolStripAllSqlProperties_Click);
            // 
            // panelGuide
            // 
            this.panelGuide.BackColor = System.Drawing.Color.White;
            this.panelGuide.Controls.Add(this.quickGuide);
            resources.ApplyResources(this.panelGuide, "panelGuide");
            this.panelGuide.Name = "panelGuide";
            // 
            // quickGuide
            // 
            this.quickGuide.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.quickGuide, "quickGuide");
            this.quickGuide.Name = "quickGuide";
            this.quickGuide.closeControl += new System.EventHandler(this.quickGuide_closeControl);
            // 
            // timerRefreshComputers
            // 
            this.timerRefreshComputers.Enabled = true;
            this.timerRefreshComputers.Interval = 5000;
            this.timerRefreshComputers.Tick += new System.EventHandler(this.timerRefreshComputers_Tick);
            // 
            // headerPanelBorder
            // 
            this.headerPanelBorder.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.headerPanelBorder, "headerPanelBorder");
            this.headerPanelBorder.Name = "headerPanelBorder";
            this.headerPanelBorder.ShowQLConsoleClick += new System.EventHandler(this.headerPanelBorder_ShowQLConsoleClick);
            this.headerPanelBorder.ShowHelpClick += new System.EventHandler(this.headerPanelBorder_ShowHelpClick);
            // 
            // backgroundWorkerSyncComputers
            // 
            this.backgroundWorkerSyncComputers.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerSyncComputers_DoWork);
            this.backgroundWorkerSyncComputers.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerSyncComputers_RunWorkerCompleted);
            // 
            // contextMenuStripShowSyncLog
            // 
            this.contextMenuStripShowSyncLog.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSyncLog});
            this.contextMenuStripShowSyncLog.Name = "contextMenuStripShowSyncLog";
            resources.ApplyResources(this.contextMenuStripShowSyncLog, "contextMenuStripShowSyncLog");
            this.contextMenuStripShowSyncLog.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripShowSyncLog_Opening);
            this.contextMenuStripShowSyncLog.Click += new System.EventHandler(this.toolStripMenuItemShow_Click);
            // 
            // toolStripSyncLog
            // 
            this.toolStripSyncLog.Name = "toolStripSyncLog";
            resources.ApplyResources(this.toolStripSyncLog, "toolStripSyncLog");
            this.toolStripSyncLog.Click += new System.EventHandler(this.toolStripSyncLog_Click);
            // 
            // backgroundWorkerFillAllComputers
            // 
            this.backgroundWorkerFillAllComputers.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerFillAllComputers_DoWork);
            this.backgroundWorkerFillAllComputers.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerFillAllComputers_RunWorkerCompleted);
            // 
            // toolTipGroup
            // 
            this.toolTipGroup.AutoPopDelay = 5000;
            this.toolTipGroup.InitialDelay = 0;
            this.toolTipGroup.ReshowDelay = 100;
            // 
            // contextMenuStripEditAlerting
            // 
            this.contextMenuStripEditAlerting.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemEditAlerting});
            this.contextMenuStripEditAlerting.Name = "contextMenuStripEditAlerting";
            resources.ApplyResources(this.contextMenuStripEditAlerting, "contextMenuStripEditAlerting");
            // 
            // toolStripMenuItemEditAlerting
            // 
            this.toolStripMenuItemEditAlerting.Name = "toolStripMenuItemEditAlerting";
            resources.ApplyResources(this.toolStripMenuItemEditAlerting, "toolStripMenuItemEditAlerting");
            this.toolStripMenuItemEditAlerting.Click += new System.EventHandler(this.toolStripMenuItemEditAlerting_Click);
            // 
            // backgroundWorkerFillSqlAllServers
            // 
            this.backgroundWorkerFillSqlAllServers.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerFillSqlAllServers_DoWork);
            this.backgroundWorkerFillSqlAllServers.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerFillSqlAllServers_RunWorkerCompleted);
            // 
            // timerCheckForUpdates
            // 
            this.timerCheckForUpdates.Enabled = true;
            this.timerCheckForUpdates.Interval = 6000;
            this.timerCheckForUpdates.Tick += new System.EventHandler(this.timerCheckForUpdates_Tick);
            // 
            // bwReport
            // 
            this.bwReport.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwReport_DoWork);
            this.bwReport.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwReport_RunWorkerCompleted);
            // 
            // Caption
            // 
            this.Caption = "&Computers Groups";
            this.Controls.Add(this.panelGuide);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ID = "idComputers";
            this.Name = "ComputersPage";
            resources.ApplyResources(this, "$this");
            this.SplitterPosition = 300;
            this.Load += new System.EventHandler(this.ComputersPage_Load);
            this.Resize += new System.EventHandler(this.ComputersPage_Resize);
            this.Controls.SetChildIndex(this.panelGuide, 0);
            this.Controls.SetChildIndex(this.navigationControl, 0);
            this.Controls.SetChildIndex(this.splitter, 0);
            this.Controls.SetChildIndex(this.panelPageContent, 0);
            this.navigationControl.ResumeLayout(false);
            this.panelPageContent.ResumeLayout(false);
            this.contextMenuGroups.ResumeLayout(false);
            this.contextMenuComputers.ResumeLayout(false);
            this.navGroupType.ResumeLayout(false);
            this.navGroupType.PerformLayout();
            this.panelMain.ResumeLayout(false);
            this.contextMenuAllComputers.ResumeLayout(false);
            this.contextMenuAllSql.ResumeLayout(false);
            this.panelGuide.ResumeLayout(false);
            this.contextMenuStripShowSyncLog.ResumeLayout(false);
            this.contextMenuStripEditAlerting.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }

}
