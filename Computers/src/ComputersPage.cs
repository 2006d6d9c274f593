/*
 * Manages the page that lists monitored computers and database servers, with a group tree in
 * navGroups and list views beside it. LoadGroupsTree follows cbGroupType: index 0 builds computer
 * groups from crmiComputersManager, and index 1 builds MS SQL and Oracle groups from settings
 * loaded through SQLServerAuditSettingsMgr. A computer list is loaded and sorted on
 * backgroundWorkerFillComputers, and its completion handler sizes lvComputers, restores navigation
 * and updates the status bar, while a database server list is filled in place. Dialogs and wizards
 * are created on first use and reused, and InitializeDataObjects must run before any tree, list or
 * group dialog touches crmiComputersManager.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using CalvaTro;
using CalvaTro.UI;
using CalvaTro.UI.ToolStrips;
using selmcrmi;
using CommonUtils;
using CommonUtils.Panels;

using UpdaterLib;
using System.Threading;
using System.ComponentModel;
using System.Timers;
using DGroupProperties = Computers.DGroupProperties;
using DDatabaseServerGroupProperties = Computers.DDatabaseServerGroupProperties;
using DComputerProperties = Computers.DComputerProperties;
using DSQLServerProperties = Computers.DSQLServerProperties;
using DEditSyncProperties = Computers.PropertyPages.DEditSyncProperties;

namespace Computers
{
    [PageAttribute]
    public partial class ComputersPage : PageControl
	{
        #region Local Constants
        
        /// <summary>
        /// The non-zero values are distinct single bits, so they can be combined with OR and tested
        /// separately; 0 has no bit set.
        /// </summary>
        protected const int UNKNOWN_OS = 0;
        protected const int WIN_OS_SERVER = 1;
        protected const int WIN_OS_WORKSTATION = 2;
        protected const int NON_WIN_OS = 4;
        protected const int DEFAULT_SERVER = 8;

        #endregion

        #region Local Members

        private string qGuideConfigSourcesPath="";
        private string qGuidePostInstallPath="";
        /// <summary>
        /// -1 is the starting value. LoadGroupsTree resets selectedIndex to it on each rebuild, and
        /// ComputersPage_Load resets selectedNodeIndex.
        /// </summary>
        private int selectedNodeIndex = -1;
        private int selectedIndex = -1;
        private string firstPageHelp = "";

        // computers manager
        selmcrmi.ComputersSettings.ComputersManager crmiComputersManager;

        // list of sql servers
        selmcrmi.SQLServerAudit.SQLServerAuditSettings sqlServerSettings;

        // list of computers
        private List<selmcrmi.ComputersSettings.ComputerInfo> computersList;

        // list of sql servers
        private List<selmcrmi.SQLServerAudit.SQLServerInfo> sqlServersList;


        // dialog properties
        private DGroupProperties dlgGroupProperties = null;
        /// <summary>
        /// These fields are filled only by the lazy properties below, so they should be read
        /// through those properties.
        /// </summary>
        private DDatabaseServerGroupProperties dlgDatabaseServerGroupProperties = null;
        private NewComputerWizard	dlgNewComputerWizard = null;
        private NewSQLServerWizard dlgNewSQLServerWizard = null;
        private DComputerProperties dlgComputerProperties = null;
        private DSQLServerProperties dlgSQLServerProperties = null;
        private Computers.Wizards.NewNetworkScan dlgNewNetworkScan = null;
        private Computers.PropertyPages.DEditSyncProperties dlgEditSync = null;

        //sorting members
        int sortColumnIndexComputers;
        bool sortAscendingComputers;
        /// <summary>
        /// These group flags choose between alphabetical insertion and plain appending when
        /// AddComputerGroupToTree and AddDatabaseServerGroupToTree add nodes.
        /// </summary>
        bool sortGroupsComputers;

        /// <summary>
        /// ComputersPage_Load sets this view's starting column to 1, while the other views start at
        /// 0.
        /// </summary>
        int sortColumnIndexAllComputers;
        bool sortAscendingAllComputers;

        int sortColumnIndexDatabaseServers;
        bool sortAscendingDatabaseServers;
        bool sortGroupsDatabaseServers;

        System.Threading.EventWaitHandle synchronizationEvt = null;

        /// <summary>
        /// When set, the computer fill completion handler focuses cbGroupType instead of navGroups
        /// and then clears the flag.
        /// </summary>
        private bool cbSelection = false;

        // user rights
        UserRightsPolicy userRights;

        //ESM autoupdate configuration
        ESMAutoUpdateConfiguration updateConfiguration;
        Operations commonOp;
        Configuration config;

        /// <summary>
        /// True only between OnSelect and OnLeave; a fill completing while it is false leaves the
        /// status bar unchanged.
        /// </summary>
        bool pluginSelected = false;
        public static bool IsQuickStartOpened = false;
        QSDDialogs.DQuickStartDialog quickStartDialog = null;
        private string faqLink;

        private bool isMainNodeSelected = false;
        private bool isMainNodeSqlSelected = false;
        private bool isMSQLNodeSelected = false;

        //this list stores all computers for 'ALL COMPUTERS' list view
        private List<ComputerDataGroup> listAllComputers = new List<ComputerDataGroup>();
        
        private bool AlertingClick = false;

        //this list stores all sql servers for 'ALL MS SQL SERVERS' list view
        private List<SqlServerDataGroup> listAllSqlServers = new List<SqlServerDataGroup>();

        private string helpFile;
        private string helpTopicGeneral;
        private string computerToFind;
        private string sqlServerToFind;
        private TreeNode dragOverNode;
        private DateTime m_lastChange = DateTime.MinValue;
        #endregion

        #region Controls

        private System.ComponentModel.IContainer components;
        private ActionsNavigationPanel actActions;
        private ActionsNavigationPanel actCommonTasks;
        private TreeNavigationPanel navGroups;
        private ListView lvComputers;
        private ColumnHeader columnHeaderComputer;
        private ColumnHeader columnHeaderState;
        private ImageList imageList;
        private Label lblEmptyList;
        private ActionLinkLabel actionNewGroup;
        private ActionLinkLabel actionNewComputer;
        private ActionLinkLabel actionEditGroup;
        private ActionLinkLabel actionDeleteGroup;
        private ActionLinkLabel actionEditComputer;
        private ActionLinkLabel actionDeleteComputer;
        private ContextMenuStrip contextMenuGroups;
        private ToolStripMenuItem menuGroupNewComputer;
        private ToolStripMenuItem menuGroupDelete;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem menuGroupProperties;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem menuGroupEnable;
        private ToolStripMenuItem menuGroupDisable;
        private ColumnHeader columnHeaderEvtLogs;
        private ColumnHeader columnHeaderCredentials;
        private ToolStripMenuItem sortByNameToolStripMenuItem;
        private BackgroundWorker backgroundWorkerFillComputers;
        private BackgroundWorker backgroundWorkerDeleteComputers;
        private ColumnHeader columnHeaderW3C;
        private ColumnHeader columnHeaderSyslog;
        private ContextMenuStrip contextMenuComputers;
        private ToolStripMenuItem menuComputerAddNewComputer;
        private ToolStripMenuItem menuComputerEnable;
        private ToolStripMenuItem menuComputerDisable;
        private ToolStripMenuItem menuComputerDisableAll;
        private ToolStripMenuItem menuComputerEnableAll;
        private ToolStripSeparator menuComputerSeparator1;
        private ToolStripMenuItem menuComputerDelete;
        private ToolStripSeparator menuComputerSeparator;
        private ToolStripMenuItem menuComputerProperties;
        private CalvaTro.UI_Controls.ActionsNavigationPanelEx actHelp;
        private ActionLinkLabel actionHelp;
        private ToolStripMenuItem menuGroupRename;
        private ToolStripMenuItem menuGroupScanningOptions;
        private ToolStripMenuItem menuGroupScanNow;
        private ToolStripMenuItem menuGroupResetAndScan;
        private ToolStripSeparator toolStripMenuItem3;
        private BackgroundWorker backgroundWorkerResetScan;
        private ToolStripMenuItem menuComputerScanOptions;
        private ToolStripMenuItem menuComputerScanNow;
        private ToolStripMenuItem menuComputerResetAndScan;
        private ColumnHeader columnHeaderSNMPTraps;
        private NavigationPanel navGroupType;
        private ComboBox cbGroupType;
        private ListView lvDatabaseServers;
        private ColumnHeader columnHeaderServerName;
        private ColumnHeader columnHeaderDbServerState;
        private ColumnHeader columnHeaderDbServerCredentials;
        private ColumnHeader columnHeaderDatabases;
        private ColumnHeader columnHeaderProcessing;
        private BackgroundWorker backgroundWorkerLoadSQLSettings;
        private PageHeader pageHeader;
        private System.Windows.Forms.Panel panelMain;
        private ColumnHeader columnHeaderAuditSettings;
        private ToolStripMenuItem menuCreateGroup;
        private System.Windows.Forms.Panel panelGuide;
        private CommonUtils.QSDMinimizeButton.QuickGuide quickGuide;
        private ActionLinkLabel actQuickGuide;
        private HeaderPanelBorder headerPanelBorder;
        private ActionLinkLabel actionQuickLaunch;
        private ActionLinkLabel actionLinkFAQ;
        private ToolStripMenuItem menuComputerInheritLicensingType;
        private ColumnHeader columnHeaderLicensingType;
        private System.Windows.Forms.Timer timerRefreshComputers;
        private ActionLinkLabel actionLinkNetworkSearch;
        private ActionLinkLabel actionLinkPostInstall;
        private BackgroundWorker backgroundWorkerSyncComputers;
        private ContextMenuStrip contextMenuStripShowSyncLog;
        private ToolStripMenuItem toolStripSyncLog;
        private ActionLinkLabel actionEditSync;
        private ListView lvAllComputers;
        private ColumnHeader columnHeaderAllCompName;
        private ColumnHeader columnHeaderAllGroupName;
        private ColumnHeader columnHeaderAllLicType;
        private ColumnHeader columnHeaderAllState;
        private BackgroundWorker backgroundWorkerFillAllComputers;
        private ContextMenuStrip contextMenuAllComputers;
        private ToolStripMenuItem toolStripMenuItemEditComp;
        private ToolStripMenuItem menuGroupEditSync;
        private ToolStripMenuItem menuGroupScanLocalDomain;
        private ColumnHeader columnHeaderEsmAudit;
        private ToolStripMenuItem menuComputerExcludeSync;
        private ToolStripMenuItem menuAllCompDeleteEvSources;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem menuAllCompScan;
        private ToolStripMenuItem menuAllCompScanNow;
        private ToolStripMenuItem menuAllCompResetScanNow;
        private ToolTip toolTipGroup;
        private ContextMenuStrip contextMenuStripEditAlerting;
        private ToolStripMenuItem toolStripMenuItemEditAlerting;
        private BackgroundWorker backgroundWorkerFillSqlAllServers;
        private ListView lvAllSqlServers;
        private ColumnHeader columnHeaderSqlServerName;
        private ColumnHeader columnHeaderSqlGroupName;
        private ColumnHeader columnHeaderSqlState;
        private ColumnHeader columnHeaderSqlType;
        private ContextMenuStrip contextMenuAllSql;
        private ToolStripMenuItem toolStripAllSqlDelete;
        private ToolStripSeparator toolStripSeparatorAllSql;
        private ToolStripMenuItem toolStripAllSqlProperties;
        private ColumnHeader columnHeaderCompDescription;
        private ColumnHeader columnHeaderDescr;
        private System.Windows.Forms.Timer timerCheckForUpdates;
        private ToolStripMenuItem menuAllCompReport;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem menuGroupReport;
        private ToolStripSeparator menuReportSeparator;
        private ToolStripMenuItem menuComputerReport;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem toolStripAllSqlReport;
        private BackgroundWorker bwReport;
        private ActionLinkLabel actionLinkReportOnSettings;
        private ActionLinkLabel actionLinkReportOnRules;

        #endregion

        #region Constructors

        public ComputersPage()
        {
            // Must run first, because all the following lines use the controls it creates.
            InitializeComponent();
            InitEvent();
            contextMenuComputers.Renderer = new ContextMenuStripRenderer();
            contextMenuGroups.Renderer = new ContextMenuStripRenderer();
            CommonUtils.ListViewUtils.Initialize(  lvComputers, imageList );
            CommonUtils.ListViewUtils.Initialize(  lvDatabaseServers, imageList );
            // The sync watch starts once per page instance, from the constructor.
            selmcrmi.ComputersSettings.ComputerSync.StartWatch();
            commonOp = new Operations();
            config = new Configuration();
            updateConfiguration = new ESMAutoUpdateConfiguration();
            updateConfiguration = commonOp.LoadAutoUpdateConfiguration(config.UpdateConfigFilePath);
            // The update-check timer runs from construction onward, before the page is loaded or
            // selected.
            timerCheckForUpdates.Start();
        }

        #endregion

        #region Local Helpers

        // dialog properties (shared instance for various computer/computer group pages)
        private DGroupProperties GroupProperties
        {
            get
            {
                // The dialog is created on first access only, and Framework and
                // crmiComputersManager are copied in then. Reading it before InitializeDataObjects
                // would leave the dialog holding a null manager for good.
                if (dlgGroupProperties == null)
                {
                    dlgGroupProperties = new DGroupProperties();
                    dlgGroupProperties.Framework = Framework;
                    // Subscribing only at creation keeps one handler per save, however often the
                    // dialog is reopened.
                    dlgGroupProperties.SaveData += dlgGroupProperties_OnSaveData;
                    dlgGroupProperties.CrmiComputersManger = crmiComputersManager;
                }
                return dlgGroupProperties;
            }
        }

        // dialog properties (shared instance for various SQL database server group pages)
        private DDatabaseServerGroupProperties DatabaseServerGroupProperties
        {
            get
            {
                // This dialog receives Framework and the save handler but no computers manager.
                if (dlgDatabaseServerGroupProperties == null)
                {
                    dlgDatabaseServerGroupProperties = new DDatabaseServerGroupProperties();
                    dlgDatabaseServerGroupProperties.Framework = Framework;
                    dlgDatabaseServerGroupProperties.SaveData += dlgDatabaseServerGroupProperties_OnSaveData;
                }
                return dlgDatabaseServerGroupProperties;
            }
        }

        // dialog properties (shared instance for various computer pages)
        private DComputerProperties DlgComputerProperties
        {
            get
            {
                if (dlgComputerProperties == null)
                {
                    dlgComputerProperties = new DComputerProperties();
                    dlgComputerProperties.Framework = Framework;
                    dlgComputerProperties.SaveData += dlgComputerProperties_OnSaveData;
                }
                return dlgComputerProperties;
            }
        }

        // dialog properties (shared instance for various SQL computer pages)
        private DSQLServerProperties DlgSQLServerProperties
        {
            get
            {
                if (dlgSQLServerProperties == null)
                {
                    dlgSQLServerProperties = new DSQLServerProperties();
                    dlgSQLServerProperties.Framework = Framework;
                    dlgSQLServerProperties.SaveData += dlgSQLServerProperties_OnSaveData;
                }
                return dlgSQLServerProperties;
            }
        }

        private NewComputerWizard DlgNewComputerWizard
        {
            get
            {
                // The wizards are built with no Framework or handlers attached, and the same
                // instance is returned on every later read.
                if (dlgNewComputerWizard == null)
                {
                    dlgNewComputerWizard = new NewComputerWizard();
                }
                return dlgNewComputerWizard;
            }
        }

        private Computers.Wizards.NewNetworkScan DlgNewNetworkScan
        {
            get
            {
                if (dlgNewNetworkScan == null)
                {
                    dlgNewNetworkScan = new Computers.Wizards.NewNetworkScan();
                }
                return dlgNewNetworkScan;
            }
        }

        private Computers.PropertyPages.DEditSyncProperties DlgEditProperties
        {
            get
            {
                if (dlgEditSync == null)
                {
                    dlgEditSync = new Computers.PropertyPages.DEditSyncProperties();                    
                }
                return dlgEditSync;
            }

        }

        private NewSQLServerWizard DlgNewSQLServerWizard
        {
            get
            {
                if (dlgNewSQLServerWizard == null)
                {
                    dlgNewSQLServerWizard = new NewSQLServerWizard();
                }
                return dlgNewSQLServerWizard;
            }
        }

        #endregion

        #region Event Handlers

        private void ComputersPage_Load(object sender, EventArgs e)
        {
            LANDETROLog.LogInfo("Loading computers page...");

            // Rights are taken from the shared object stored under loginUserRightsPolicy and are
            // fetched again on each OnSelect.
            userRights = (UserRightsPolicy)Framework.GetSharedObject("loginUserRightsPolicy");

            // The computers and database server views start ascending on column 0.
            sortColumnIndexComputers = 0;
            sortAscendingComputers = true;

            sortColumnIndexDatabaseServers = 0;

            sortAscendingAllComputers = true;

            sortAscendingDatabaseServers = true;
            sortColumnIndexAllComputers = 1;
            // The menu item is checked only for a stored SortGroup of exactly "1"; any other
            // value, including an empty string, leaves it unchecked.
            sortByNameToolStripMenuItem.Checked = NSESMSettings.NSAdvancedSettings.NSComputers.O_Computers.SortGroup == "1";
            // Creates crmiComputersManager, which later tree building and GroupProperties depend
            // on.
            InitializeDataObjects();

            actActions.RefreshList();
            actCommonTasks.RefreshList();

            // The SQL settings load runs in the background and Load does not wait for it, so
            // nothing below may rely on its result.
            backgroundWorkerLoadSQLSettings.RunWorkerAsync();

            // Index 0 selects the computer groups view.
            cbGroupType.SelectedIndex = 0;
            selectedNodeIndex = -1;

            LoadHelpTopics();

            switch (cbGroupType.SelectedIndex)
            {
                case 0:
                    // Group sorting happens only when the menu item is checked: branch 0 sorts
                    // computer groups and branch 1 sorts database server groups.
                    if (sortByNameToolStripMenuItem.Checked == true)
                    {
                        SortComputerGroups();
                    }
                    break;

                case 1:
                    if (sortByNameToolStripMenuItem.Checked == true)
                    {
                        SortDatabaseServerGroups();
                    }
                    break;
            }

            LANDETROLog.LogInfo("Computers page loaded.");
        }

        private string LoadPagePath()
        {
            GlobalConfig globalConfig = new GlobalConfig();
            // The path is plain string concatenation under GlobalConfig.DataFolder, and the file
            // is not checked for existence.
            return globalConfig.DataFolder + "\\Templates\\esm-qrg-configuring-event-sources.html";
        }

        private void backgroundWorkerFillComputers_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Runs on the worker thread. e.Argument must be a boxed Guid, as BuildComputersList
            // passes it. A failed cast or fetch becomes e.Error in the completion handler.
            LANDETROLog.LogInfo(">>");

            computersList = crmiComputersManager.GetComputers((Guid)e.Argument);
             
            LANDETROLog.LogInfo("Sorting...");

            // Sorting here, off the UI thread, hands the list view rows already ordered by
            // CompareComputers.
            computersList.Sort(CompareComputers);
            LANDETROLog.LogInfo("<<");
        }


        
        private void backgroundWorkerFillComputers_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			// Raised on the thread that started the worker, the UI thread here, so controls can be
			// updated directly.
			LANDETROLog.LogInfo("The worker thread completed.");

            if (e.Error != null)
            {
                LANDETROLog.LogError("Failed to fill the computers list. " + e.Error.Message);
                computersList = new List<selmcrmi.ComputersSettings.ComputerInfo>();
            }

            // The row count follows computersList; for example, 7 computers gives 7 rows, and a
            // failure gives 0.
            lvComputers.VirtualListSize = computersList.Count;

            ShowEmptyList();

            // Both the success and the failure path re-enable navigation and drop the wait cursor
            // set by BuildComputersList.
            navigationControl.Enabled = true;
            this.UseWaitCursor = false;

            // Focus returns to the control that triggered the reload, and the one-shot flag is
            // cleared.
            if (cbSelection)
            {
                cbGroupType.Focus();
                cbSelection = false;
            }
            else
            {
                navGroups.Focus();
            }

            // Status is written only while the page is selected. It holds the count and, for a
            // selected domain-linked group other than the root, GroupSync text with the domain
            // name.
            if (pluginSelected)
            {
                string statusText = string.Format(Properties.Resources.ComputersCount, computersList.Count);
                if (navGroups.SelectedNode != null && navGroups.SelectedNode != navGroups.Nodes[0])
                {
                    // The root has no Tag, and group nodes hold the ComputerGroupInfo set by
                    // AddComputerGroupToTree, which makes the cast valid.
                    if (navGroups.SelectedNode.Tag != null)
                    {
                        selmcrmi.ComputersSettings.ComputerGroupInfo selectedGroup = (selmcrmi.ComputersSettings.ComputerGroupInfo)navGroups.SelectedNode.Tag;

                        // Both a non-zero DomainSyncFlags and a non-empty DomainName are needed;
                        // either one alone adds nothing.
                        if (selectedGroup.DomainSyncFlags != 0 && !String.IsNullOrEmpty(selectedGroup.DomainName))
                        {
                            statusText += string.Format(Properties.Resources.GroupSync, selectedGroup.DomainName);
                        }
                    }
                }
                Framework.SetStatusBar(statusText, -1, false);
            }           
        }

		#endregion

        #region Page overrides

        public override void OnSelect()
        {
            userRights = (UserRightsPolicy)Framework.GetSharedObject("loginUserRightsPolicy");

            // With this set, a later fill completion reports its count in the status bar.
            pluginSelected = true;
            UpdateActionsList();
            // computersList is null until the first fill finishes, so no count appears before
            // then.
            if (computersList != null)
            {
                Framework.SetStatusBar(string.Format(Properties.Resources.ComputersCount, computersList.Count), -1, false);
            }
            EventsManagerAudit.AuditOperation.LogInfo("Computer Page : Module selected");

            base.OnSelect();
        }

        public override void OnLeave()
        {
            // Clearing the status and the flag stops a late fill from writing the status bar after
            // the page is left.
            Framework.SetStatusBar("", -1, false);
            EventsManagerAudit.AuditOperation.LogInfo("Computer Page : Module unselected");
            pluginSelected = false;
        }
       
        #endregion

        #region Local Methods

        private void InitializeDataObjects()
        {
            try
            {
                // Any exception is logged but not rethrown, so crmiComputersManager stays null.
                // Later use then throws, and the tree builders catch and log that.
                crmiComputersManager = new selmcrmi.ComputersSettings.ComputersManager();
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Failed to create the computers data object (CRMI). " + ex.Message);
            }
        }

        private void LoadGroupsTree()
        {
            // The selection index resets on every rebuild. Combo index 0 gives computer groups, 1
            // gives database servers, and any other value keeps the current tree.
            selectedIndex = -1;
            switch (cbGroupType.SelectedIndex)
            {
                case 0:
                    BuildComputerGroupsTree();
                    break;
                case 1:
                    BuildDatabaseServersGroupsTree();
                    break;
            }
        }
        
        //BUild computer groups tree
        private void BuildComputerGroupsTree()
        {
            LANDETROLog.LogInfo("Building computer groups tree...");

            try
            {
                // Clearing first means that if GetComputersGroups throws, the catch leaves
                // navGroups with no nodes.
                this.navGroups.Nodes.Clear();

                TreeNode node = new TreeNode("All event sources");
                List<selmcrmi.ComputersSettings.ComputerGroupInfo> groups = crmiComputersManager.GetComputersGroups();

                foreach (selmcrmi.ComputersSettings.ComputerGroupInfo group in groups)
                {
                    LANDETROLog.LogInfo("Adding group " + group.Name);
                    // Each group triggers one GetComputers call inside AddComputerGroupToTree to
                    // put its count in the label.
                    AddComputerGroupToTree(group, node);
                }

                // The root is filled and expanded before it is added to navGroups.
                node.Expand();

                this.navGroups.Nodes.Add(node);


                navGroups.AutoResize(GetTreeMinSize(), GetTreeMaxSize());

                if (this.navGroups.Nodes.Count > 0)
                {
                    // The root is the default selection after each rebuild.
                    this.navGroups.SelectedNode = this.navGroups.Nodes[0];
                }

                LANDETROLog.LogInfo("Building complete.");
            }
            catch(Exception ex)
            {
                LANDETROLog.LogError("Failed to load computer groups tree. " + ex.Message);
            }
        }

        
        //BUild db servers groups tree
        private void BuildDatabaseServersGroupsTree()
        {
            LANDETROLog.LogInfo("Building database servers groups tree...");

            try
            {
                this.navGroups.Nodes.Clear();

                
                TreeNode node = new TreeNode("Microsoft SQL Servers");
                // Root 0 is always the SQL Server branch and root 1 the Oracle branch; the routing
                // loop and the Expand calls rely on this order.
                node.ImageIndex = (int)PageImages.MsSqlGroupEnabled;
                node.SelectedImageIndex = (int)PageImages.MsSqlGroupEnabled;
                this.navGroups.Nodes.Add(node);


                TreeNode nodeOracle = new TreeNode("Oracle Servers");
                nodeOracle.ImageIndex = (int)PageImages.OracleGroupEnabled;
                nodeOracle.SelectedImageIndex = (int)PageImages.OracleGroupEnabled;
                this.navGroups.Nodes.Add(nodeOracle);
                
                // Settings are reloaded on every rebuild, and sqlServerSettings keeps them for
                // GetSqlServersByType.
                sqlServerSettings = selmcrmi.SQLServerAudit.SQLServerAuditSettingsMgr.LoadSettings();
                foreach (selmcrmi.SQLServerAudit.SQLGroupInfo group in sqlServerSettings.Groups)
                {
                    LANDETROLog.LogInfo("Adding group " + group.Name);
                    // Only SqlServer-typed groups go under root 0; all other types go under root
                    // 1.
                    if (group.SqlServerType == selmcrmi.SQLType.SqlServer)
                    {
                        AddDatabaseServerGroupToTree(group, this.navGroups.Nodes[0]);
                    }
                    else
                    {
                        AddDatabaseServerGroupToTree(group, this.navGroups.Nodes[1]);
                    }
                }

                navGroups.AutoResize(GetTreeMinSize(), GetTreeMaxSize());

                if (this.navGroups.Nodes.Count > 0)
                {
                    // Both roots are expanded and the SQL Server root is selected, even when no
                    // groups were loaded.
                    this.navGroups.Nodes[0].Expand();
                    this.navGroups.Nodes[1].Expand();

                    this.navGroups.SelectedNode = this.navGroups.Nodes[0];
                }

                LANDETROLog.LogInfo("Building complete.");
            }
            catch(Exception ex)
            {
                // If the settings load throws, the two roots stay in place with no groups under
                // them.
                LANDETROLog.LogError("Failed to load database servers groups tree. " + ex.Message);
            }
        }
        

        //add computer group to tree
        private TreeNode AddComputerGroupToTree(selmcrmi.ComputersSettings.ComputerGroupInfo group, TreeNode nodeParent)
        {
            //create group node
            TreeNode nodeGroup = new TreeNode(group.Name);

            // check if sync is enabled
            if (!group.Enabled)
            {
                // Disabled wins over domain-linked. An enabled group with non-zero DomainSyncFlags
                // and a DomainName shows the domain image, and any other group the enabled image.
                nodeGroup.ImageIndex = (int)PageImages.ComputersGroupDisabled;
            }
            else if (group.DomainSyncFlags != 0 && !String.IsNullOrEmpty(group.DomainName))
            {
                nodeGroup.ImageIndex = (int)PageImages.ImageComputersGroupXDomain;
            }
            else
            {
                nodeGroup.ImageIndex = (int)PageImages.ComputersGroupEnabled;
            }

            nodeGroup.SelectedImageIndex = nodeGroup.ImageIndex;
            nodeGroup.Tag = group;
            // The label includes the current computer count, so "Lab" with 2 computers reads "Lab
            // (2)". Tag stores the group for later lookups.
            nodeGroup.Text = group.Name + " (" + crmiComputersManager.GetComputers(group.Id).Count + ")";

            bool added;
            //if computers sorting option is 'sort all groups computers' place node los to alphabetical order
            if (sortGroupsComputers == true)
            {
                if (nodeParent.Nodes.Count > 0)
                {
                    // Inserts before the first sibling whose label compares greater than the group
                    // name, ignoring case. With "Alpha (2)" and "Delta (5)" present, "Charlie"
                    // lands at index 1. Because labels carry counts, "Web (2)" sorts after a new
                    // "Web", so the new node goes first. If no sibling sorts later, the node is
                    // appended.
                    added = false;
                    foreach (TreeNode node in nodeParent.Nodes)
                    {
                        if (String.Compare(node.Text, group.Name, true) > 0)
                        {
                            nodeParent.Nodes.Insert(node.Index, nodeGroup);
                            added = true;
                            break;
                        }
                    }

                    if (!added)
                    {
                        nodeParent.Nodes.Add(nodeGroup);
                    }
                }
                else
                {
                    nodeParent.Nodes.Add(nodeGroup);
                }
            }
            else
            {
                // Without sorting, nodes appear in the order the caller supplies the groups.
                nodeParent.Nodes.Add(nodeGroup);
            }

            return nodeGroup;
        }

        
        //add database group to tree
        private TreeNode AddDatabaseServerGroupToTree(selmcrmi.SQLServerAudit.SQLGroupInfo group, TreeNode parentNode)
        {
            //create group node
            TreeNode nodeGroup = new TreeNode(group.Name);
            // SqlServer groups use the MS SQL images and every other type the Oracle images,
            // chosen by the group's Enabled flag.
            if (group.SqlServerType == selmcrmi.SQLType.SqlServer)
            {
                nodeGroup.ImageIndex = group.Enabled ? (int)PageImages.MsSqlGroupEnabled : (int)PageImages.MsSqlGroupDisabled;
            }
            else
            {
                nodeGroup.ImageIndex = group.Enabled ? (int)PageImages.OracleGroupEnabled : (int)PageImages.OracleGroupDisabled;
            }
            nodeGroup.SelectedImageIndex = nodeGroup.ImageIndex;
            // The count is taken from group.Servers, and the label has no space before the
            // bracket, so "Prod" with 3 servers shows as "Prod(3)".
            nodeGroup.Text = group.Name + "(" + group.Servers.Count + ")";
            nodeGroup.Tag = group;

            bool added;
            //if computers sorting option is 'sort all groups computers' place node los to alphabetical order
            if (sortGroupsDatabaseServers == true)
            {
                if (parentNode.Nodes.Count > 0)
                {
                    // Same case-insensitive ordered insert as for computer groups, governed here
                    // by sortGroupsDatabaseServers.
                    added = false;
                    foreach (TreeNode node in parentNode.Nodes)
                    {
                        if (String.Compare(node.Text, group.Name, true) > 0)
                        {
                            parentNode.Nodes.Insert(node.Index, nodeGroup);
                            added = true;
                            break;
                        }
                    }

                    if (!added)
                    {
                        parentNode.Nodes.Add(nodeGroup);
                    }
                }
                else
                {
                    parentNode.Nodes.Add(nodeGroup);
                }
            }

            else
            {

                parentNode.Nodes.Add(nodeGroup);
            }

            return nodeGroup;
        }
        
        private void BuildComputersList(selmcrmi.ComputersSettings.ComputerGroupInfo group)
        {
            // A call made while the worker is running is logged and ignored rather than queued, so
            // the earlier group's rows stay.
            if (backgroundWorkerFillComputers.IsBusy != true)
            {
                // Start the asynchronous operation.
                LANDETROLog.LogInfo("The worker thread is starting...");

                // The wait cursor and disabled navigation last until the completion handler resets
                // them. Zeroing the row count hides old rows while the load runs.
                this.UseWaitCursor = true;
                navigationControl.Enabled = false;
                this.lvComputers.VirtualListSize = 0;
                // Start the asynchronous operation.
                backgroundWorkerFillComputers.RunWorkerAsync(group.Id);
            }
            else
            {
                LANDETROLog.LogWarning("The worker thread is busy");
            }
        }

        //build sql servers listview
        private void BuildSQLServersList(selmcrmi.SQLServerAudit.SQLGroupInfo group)
        {
            LANDETROLog.LogInfo(">>");
           
            // Runs on the calling thread. sqlServersList is the group's own Servers list, so
            // sorting it reorders that list in place.
            lvDatabaseServers.VirtualListSize = 0;
            sqlServersList = group.Servers;
            this.sqlServersList.Sort(CompareSQLServers);
            lvDatabaseServers.VirtualListSize = this.sqlServersList.Count;
            ShowEmptyList();

            // The status count equals the row count just set; an empty group reports 0.
            Framework.SetStatusBar(string.Format(Computers.Properties.Resources.SQLServerCount, this.sqlServersList.Count), -1, false);
            LANDETROLog.LogInfo("<<");
        }


        private void BuildAllSqlServerList(int type)
        {
            // Same busy guard as BuildComputersList; the type travels to the worker as its
            // argument.
            if (backgroundWorkerFillSqlAllServers.IsBusy != true)
            {
                // Start the asynchronous operation.
                LANDETROLog.LogInfo("The worker thread is starting...");

                this.UseWaitCursor = true;
                navigationControl.Enabled = false;
                this.lvAllSqlServers.VirtualListSize = 0;
                // Start the asynchronous operation.
                backgroundWorkerFillSqlAllServers.RunWorkerAsync(type);
            }
            else
            {
                LANDETROLog.LogWarning("The worker thread is busy");
            }
        }


        private List<SqlServerDataGroup> GetSqlServersByType(int type)
        {
            // Builds one flat entry per server for every group of the given type, tagging each
            // with the group's name and type. No matching group yields an empty list. This relies
            // on sqlServerSettings having been loaded by BuildDatabaseServersGroupsTree.
            List<SqlServerDataGroup> newListServers = new List<SqlServerDataGroup>();
            foreach (selmcrmi.SQLServerAudit.SQLGroupInfo info in sqlServerSettings.Groups)
            {
                if (info.SqlServerType == type)
                {                    
                    foreach (selmcrmi.SQLServerAudit.SQLServerInfo instance in info.Servers)
                    {
                        SqlServerDataGroup computer = new SqlServerDataGroup();
                        computer.ComputerId = instance.Id;
                        computer.GroupName = info.Name;
                        computer.ServerName = instance.Name;
                        computer.Type = info.SqlServerType;
                        // State reflects the server's own Enabled flag, not the group's.
                        computer.State = instance.Enabled;

                        newListServers.Add(computer);
                    }
                }
            }

            return newListServers;
        }

        #endregion
    }
}
