/*
 * Runs a Windows Forms page that shows monitored computers and database servers as a group tree
 * beside list views. The cbGroupType combo decides which tree LoadGroupsTree builds. Index 0
 * builds computer groups from crmiComputersManager, and index 1 builds SQL Server and Oracle
 * groups from settings loaded through SQLServerAuditSettingsMgr. A computer list is fetched and
 * sorted on backgroundWorkerFillComputers, and its completion handler sizes lvComputers,
 * re-enables navigation and writes the status bar, while a database server list is filled directly
 * on the calling thread. ComputersPage_Load must call InitializeDataObjects before any tree, list
 * or group dialog is used, because all of them read crmiComputersManager.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using CalvaTro;
using CalvaTro.UI;
using CalvaTro.UI.ToolStrips;
using selmcrmi;
using selmcrmi.Import;
using PLUtils;
using CommonUtils;
using CommonUtils.Timing;
using CommonUtils.Panels;

using UpdaterLib;
using System.Threading;
using System.ComponentModel;
using System.Timers;
using CmdLineUtils = CommonUtils.CmdLineUtils;
using DGroupProperties = Computers.DGroupProperties;
using DDatabaseServerGroupProperties = Computers.DDatabaseServerGroupProperties;
using DComputerProperties = Computers.DComputerProperties;
using DSQLServerProperties=Computers.DSQLServerProperties;
using DEditSyncProperties = Computers.PropertyPages.DEditSyncProperties;
using LANDETROUtils = CommonUtils.LANDETROUtils;
using IPAddress = CommonUtils.IPAddress;

namespace Computers
{
    [PageAttribute]
    public partial class ComputersPage : PageControl
	{
        #region Local Constants

        // computer operating systems descriptions
        protected const int UNKNOWN_OS = 0;
        /// <summary>
        /// Each non-zero value is a separate bit (1, 2, 4, 8), so they can be OR-ed together and
        /// tested without overlapping; zero has no bit set.
        /// </summary>
        protected const int WIN_OS_SERVER = 1;
        protected const int WIN_OS_WORKSTATION = 2;
        protected const int NON_WIN_OS = 4;
        protected const int DEFAULT_SERVER = 8;


        #endregion

        #region local members

        private string qGuideConfigSourcesPath="";
        private string qGuidePostInstallPath="";
        /// <summary>
        /// Both indexes start at -1. LoadGroupsTree sets selectedIndex back to -1 on every rebuild,
        /// and ComputersPage_Load does the same for selectedNodeIndex.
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
        /// All dialog fields start null and are only filled by the lazy properties below, so code
        /// should go through those properties rather than read the fields.
        /// </summary>
        private DDatabaseServerGroupProperties dlgDatabaseServerGroupProperties = null;
        private NewComputerWizard	dlgNewComputerWizard= null;
        private NewSQLServerWizard dlgNewSQLServerWizard = null;
        private DComputerProperties dlgComputerProperties = null;
        private DSQLServerProperties dlgSQLServerProperties = null;
        private Computers.Wizards.NewNetworkScan dlgNewNetworkScan = null;
        private Computers.PropertyPages.DEditSyncProperties dlgEditSync = null;

        //sorting members
        int sortColumnIndexComputers;
        bool sortAscendingComputers;
        /// <summary>
        /// The group flags decide whether AddComputerGroupToTree and AddDatabaseServerGroupToTree
        /// insert each new node in name order or simply append it.
        /// </summary>
        bool sortGroupsComputers;

        /// <summary>
        /// The all-computers view starts on column 1, unlike the other two views, which start on
        /// column 0; ComputersPage_Load assigns all of these defaults.
        /// </summary>
        int sortColumnIndexAllComputers;
        bool sortAscendingAllComputers;

        int sortColumnIndexDatabaseServers;
        bool sortAscendingDatabaseServers;
        bool sortGroupsDatabaseServers;

        System.Threading.EventWaitHandle synchronizationEvt = null ;

        /// <summary>
        /// cbSelection is a one-shot flag. When it is set, the computer fill completion handler
        /// focuses cbGroupType instead of navGroups and then clears it.
        /// </summary>
        private bool cbSelection = false;

        // user rights
        UserRightsPolicy userRights;

        //ESM autoupdate configuration
        ESMAutoUpdateConfiguration updateConfiguration;
        Operations commonOp;
        Configuration config;
        

        /// <summary>
        /// pluginSelected is true from OnSelect until OnLeave; while it is false, a finished
        /// computer fill leaves the status bar untouched.
        /// </summary>
        bool pluginSelected = false;


        public static bool IsQuickStartOpened = false;

        //Quick Start dialog
        QSDDialogs.DQuickStartDialog quickDiag = null;

        //link for FAQ
        private string faqLink;

        //membres for selected list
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

        #region controls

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

        #region constructors

        public ComputersPage()
        {
            // InitializeComponent must come first, because every later line uses controls it
            // creates.
            InitializeComponent();

            InitEvent();

            contextMenuComputers.Renderer = new ContextMenuStripRenderer();
            contextMenuGroups.Renderer = new ContextMenuStripRenderer();

            // initialize the imagelist that represents 
            // computer states in "Computers" list 
            CommonUtils.ListViewUtils.Initialize(  lvComputers, imageList );
            // Both list views share one image list for their state icons.
            CommonUtils.ListViewUtils.Initialize(  lvDatabaseServers, imageList );

            // The sync watch is started from the constructor, so it runs once for every page
            // instance created.
            selmcrmi.ComputersSettings.ComputerSync.StartWatch();

            commonOp = new Operations();
            config = new Configuration();
            updateConfiguration = new ESMAutoUpdateConfiguration();

            // load settings from XML configuration file
            updateConfiguration = commonOp.LoadAutoUpdateConfiguration(config.UpdateConfigFilePath);

            // The update-check timer starts during construction, before the page is loaded or
            // selected.
            timerCheckForUpdates.Start();
        }

        #endregion

        #region local helpers

        // dialog properties (shared instance for various computer/computer group pages)
        private DGroupProperties GroupProperties
        {
            get
            {
                // The dialog is built on first read and reused afterwards. Framework and
                // crmiComputersManager are copied in only at that moment, so the first read must
                // come after InitializeDataObjects, or the dialog keeps a null manager.
                if ( dlgGroupProperties == null )
                {
                    dlgGroupProperties = new DGroupProperties();
                    dlgGroupProperties.Framework = Framework;
                    // The save handler is attached only when the dialog is created, so it is
                    // subscribed once however many times the dialog is shown.
                    dlgGroupProperties.SaveData += new CommonUtils.PropertyPage.PropertyPageBase.SaveDataDelegate( dlgGroupProperties_OnSaveData );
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
                // Unlike GroupProperties, this dialog gets Framework and the save handler but no
                // computers manager.
                if (dlgDatabaseServerGroupProperties == null)
                {
                    dlgDatabaseServerGroupProperties = new DDatabaseServerGroupProperties();
                    dlgDatabaseServerGroupProperties.Framework = Framework;
                    dlgDatabaseServerGroupProperties.SaveData += new CommonUtils.PropertyPage.PropertyPageBase.SaveDataDelegate(dlgDatabaseServerGroupProperties_OnSaveData);
                }
                return dlgDatabaseServerGroupProperties;
            }
        }

        // dialog properties (shared instance for various computer pages)
        private DComputerProperties DlgComputerProperties
        {
            get
            {
                if ( dlgComputerProperties == null )
                {
                    dlgComputerProperties = new DComputerProperties();
                    dlgComputerProperties.Framework = Framework;
                    dlgComputerProperties.SaveData += new CommonUtils.PropertyPage.PropertyPageBase.SaveDataDelegate( dlgComputerProperties_OnSaveData );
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
                    dlgSQLServerProperties.SaveData += new CommonUtils.PropertyPage.PropertyPageBase.SaveDataDelegate(dlgSQLServerProperties_OnSaveData);
                }
                return dlgSQLServerProperties;
            }
        }

        private NewComputerWizard DlgNewComputerWizard
        {
            get
            {
                // The wizards are created bare, with no Framework or save handler attached, and
                // the same instance is returned on every later read.
                if ( dlgNewComputerWizard == null )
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
				if ( dlgNewNetworkScan == null )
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
                if ( dlgEditSync == null )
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

        #region event handlers

        private void ComputersPage_Load(object sender, EventArgs e)
        {
            LANDETROLog.LogInfo("Loading computers page...");

            // Rights come from the framework's shared objects under the key loginUserRightsPolicy.
            // OnSelect reads them again each time the page is shown.
            userRights = (UserRightsPolicy)Framework.GetSharedObject( "loginUserRightsPolicy" );

            // The computers and database server views default to ascending order on column 0.
            sortColumnIndexComputers = 0;
            sortAscendingComputers = true;

            sortColumnIndexDatabaseServers = 0;

            ///New list view for All Computers
            sortAscendingAllComputers = true;

            sortAscendingDatabaseServers = true;
            sortColumnIndexAllComputers = 1;
            // The sort-groups menu item is checked only when the stored SortGroup setting is
            // exactly the string "1"; any other value, including an empty one, leaves it
            // unchecked.
            sortByNameToolStripMenuItem.Checked = NSESMSettings.NSAdvancedSettings.NSComputers.O_Computers.SortGroup == "1";
            // This creates crmiComputersManager, which the tree builders and GroupProperties read,
            // so it has to run before them.
            InitializeDataObjects();

            // creates the actions navigation panel
            this.actActions.RefreshList();

            // creates the common tasks navigation panel
            this.actCommonTasks.RefreshList();

            // SQL settings load on a worker thread while the rest of Load carries on, so the lines
            // below must not depend on that load having finished.
            this.backgroundWorkerLoadSQLSettings.RunWorkerAsync();

            // Index 0 selects the computer groups view.
            cbGroupType.SelectedIndex = 0;
            selectedNodeIndex = -1;


            LoadHelpTopics();


            //Sort Computers and Groups
            switch (cbGroupType.SelectedIndex)
            {
                case 0:
                    // Group sorting runs only when the menu item is checked. Branch 0 sorts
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
            GlobalConfig gc = new GlobalConfig();
            // The path is built by plain concatenation under GlobalConfig.DataFolder, and its
            // existence is not checked here.
            string fName = gc.DataFolder + "\\Templates\\esm-qrg-configuring-event-sources.html";

            return fName;
        }

        private void backgroundWorkerFillComputers_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Runs on the worker thread. e.Argument is unboxed as a Guid, so RunWorkerAsync must
            // be given a group Id, as BuildComputersList does. Anything thrown here, including a
            // bad cast, reaches the completion handler as e.Error.
            LANDETROLog.LogInfo(">>");

            // get the list of computers for current group
            computersList = crmiComputersManager.GetComputers((Guid)e.Argument);

            LANDETROLog.LogInfo("Sorting...");

            // The list is sorted here, off the UI thread, so the list view gets rows already
            // ordered by CompareComputers.
            computersList.Sort(CompareComputers);
            LANDETROLog.LogInfo("<<");
        }


        private void backgroundWorkerFillComputers_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			// BackgroundWorker raises this on the thread that started the worker, here the UI
			// thread, so controls can be changed directly.
			LANDETROLog.LogInfo("The worker thread completed.");

            // On failure the list is shown empty rather than stale or missing.
            if (e.Error != null)
            {
                LANDETROLog.LogError("Failed to load the computers list. " + e.Error.Message);
                computersList = new List<selmcrmi.ComputersSettings.ComputerInfo>();
            }

            // The row count follows computersList. For example, a group with 12 computers gives
            // VirtualListSize 12, and a failed load gives 0.
            this.lvComputers.VirtualListSize = computersList.Count;

            ShowEmptyList();

            //Re-enable controls
            navigationControl.Enabled = true;
            // This undoes the wait cursor and disabled navigation that BuildComputersList set. It
            // runs on both the success and the failure path.
            this.UseWaitCursor = false;



            // Focus goes back to whichever control started the reload.
            if (cbSelection)
            {
                cbGroupType.Focus();
                cbSelection = false;
            }
            else
            {
                navGroups.Focus();
            }

            // Status text is written only while the page is selected. It always holds the computer
            // count, and GroupSync text with the domain name is added only when a domain-linked
            // group is selected.
            if (pluginSelected)
            {
                string strMsg = string.Format(Properties.Resources.ComputersCount, computersList.Count);
                // The root node has no Tag, and the Nodes[0] test excludes it. Group nodes carry
                // the ComputerGroupInfo set by AddComputerGroupToTree.
                if (navGroups.SelectedNode != null && navGroups.SelectedNode != navGroups.Nodes[0] && navGroups.SelectedNode.Tag != null)
                {
                    selmcrmi.ComputersSettings.ComputerGroupInfo selectedGroup = (selmcrmi.ComputersSettings.ComputerGroupInfo)navGroups.SelectedNode.Tag;
                    // A group counts as domain-linked only when DomainSyncFlags is non-zero and
                    // DomainName is non-empty; either condition alone is not enough.
                    if (selectedGroup.DomainSyncFlags != 0 && string.IsNullOrEmpty(selectedGroup.DomainName) == false)
                    {
                        strMsg += string.Format(Properties.Resources.GroupSync, selectedGroup.DomainName);
                    }
                }
                Framework.SetStatusBar(strMsg, -1, false);
            }           

        }

		#endregion

        #region page overrides

        public override void OnSelect()
        {
            // update user rights
            userRights = (UserRightsPolicy)Framework.GetSharedObject( "loginUserRightsPolicy" );

            // While this flag is set, backgroundWorkerFillComputers_RunWorkerCompleted writes its
            // count to the status bar.
            pluginSelected = true;
            UpdateActionsList();
            // computersList stays null until the first fill completes, so no count is shown before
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
            
            // The status text is cleared and the page marked inactive, so a fill that finishes
            // after leaving does not write the status bar.
            Framework.SetStatusBar("", -1, false);
			EventsManagerAudit.AuditOperation.LogInfo("Computer Page : Module unselected");
            pluginSelected = false;
        }

        #endregion

        #region local methods

        private void InitializeDataObjects()
        {
            // A failure is logged and swallowed, leaving crmiComputersManager null. Later calls
            // through it then throw, and the tree builders catch and log that.
            try
            {
                crmiComputersManager = new selmcrmi.ComputersSettings.ComputersManager();
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Failed to create the computers data object (CRMI). " + ex.Message);
            }
        }

        private void LoadGroupsTree()
        {
            // The list selection index is reset before each rebuild. Index 0 builds computer
            // groups, index 1 database server groups, and any other index leaves the tree as it
            // is.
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

            // The tree is cleared before the groups are fetched, so if GetComputersGroups throws,
            // the catch leaves navGroups empty.
            try
            {
                // reset the navigation control
                this.navGroups.Nodes.Clear();

                // create primary branch for all computer groups
                TreeNode node = new TreeNode( "All event sources" );
                List<selmcrmi.ComputersSettings.ComputerGroupInfo> groups = crmiComputersManager.GetComputersGroups();

                // loop through all computers groups
                foreach (selmcrmi.ComputersSettings.ComputerGroupInfo g in groups)
                {
                    LANDETROLog.LogInfo("Adding group " + g.Name);
                    // Each group costs one extra GetComputers call inside AddComputerGroupToTree
                    // to get the count shown in its label.
                    AddComputerGroupToTree( g, node );
                }

                // All groups are added and the root expanded before the root joins the tree.
                node.Expand();

                // append the node to the navigation control
                this.navGroups.Nodes.Add(node);


                navGroups.AutoResize(GetTreeMinSize(), GetTreeMaxSize());

                if ( this.navGroups.Nodes.Count > 0 )
                {
                    // After every rebuild the root becomes the selected node.
                    this.navGroups.SelectedNode = this.navGroups.Nodes[0];
                }

                LANDETROLog.LogInfo("Building complete.");
            }
            catch( Exception ex )
            {
                LANDETROLog.LogError("Failed to load computer groups tree. " + ex.Message  );
            }
        }

        
        //BUild db servers groups tree
        private void BuildDatabaseServersGroupsTree()
        {
            LANDETROLog.LogInfo("Building database servers groups tree...");

            try
            {
                // reset the navigation control
                this.navGroups.Nodes.Clear();

                
                //create primary branches SqlServer
                TreeNode node = new TreeNode("Microsoft SQL Servers");
                // The root order is fixed: index 0 holds Microsoft SQL Server groups and index 1
                // holds Oracle groups. The loop and the Expand calls below rely on that order.
                node.ImageIndex = (int)PageImages.MsSqlGroupEnabled;
                node.SelectedImageIndex = (int)PageImages.MsSqlGroupEnabled;
                this.navGroups.Nodes.Add(node);


                //create primary branches Oracle
                TreeNode nodeOracle = new TreeNode("Oracle Servers");
                nodeOracle.ImageIndex = (int)PageImages.OracleGroupEnabled;
                nodeOracle.SelectedImageIndex = (int)PageImages.OracleGroupEnabled;
                this.navGroups.Nodes.Add(nodeOracle);
                
                // get the list of Sql servers 
                sqlServerSettings = selmcrmi.SQLServerAudit.SQLServerAuditSettingsMgr.LoadSettings();

                // loop through all computers groups
                foreach (selmcrmi.SQLServerAudit.SQLGroupInfo g in sqlServerSettings.Groups)
                {
                    LANDETROLog.LogInfo("Adding group " + g.Name);
                    // Only groups typed SqlServer go under root 0; every other type goes under
                    // root 1.
                    if (g.SqlServerType == selmcrmi.SQLType.SqlServer)
                    {
                        AddDatabaseServerGroupToTree(g, this.navGroups.Nodes[0]);
                    }
                    else
                    {
                        AddDatabaseServerGroupToTree(g, this.navGroups.Nodes[1]);
                    }
                }

              

                navGroups.AutoResize(GetTreeMinSize(), GetTreeMaxSize());

                if (this.navGroups.Nodes.Count > 0)
                {
                    // Both roots are expanded and the SQL Server root is selected, whether or not
                    // any groups were loaded.
                    this.navGroups.Nodes[0].Expand();
                    this.navGroups.Nodes[1].Expand();

                    this.navGroups.SelectedNode = this.navGroups.Nodes[0];
                }


                LANDETROLog.LogInfo("Building complete.");
            }
            catch(Exception ex)
            {
                // If LoadSettings throws, the tree keeps the two empty roots added above.
                LANDETROLog.LogError("Failed to load database servers groups tree. " + ex.Message);
            }
        }
        

        //add computer group to tree
        private TreeNode AddComputerGroupToTree(selmcrmi.ComputersSettings.ComputerGroupInfo group, TreeNode nodeParent)
        {
            // create group node
            TreeNode nodeGroup = new TreeNode( group.Name );

            // check if sync is enabled
            if ( group.Enabled == false )
            {
                // A disabled group gets the disabled image even when linked to a domain. An
                // enabled, domain-linked group gets the domain image, and any other group the
                // plain enabled image.
                nodeGroup.ImageIndex = (int)PageImages.ComputersGroupDisabled;
            }
            // set x-domain background for groups linked to domain
            else if ( group.DomainSyncFlags != 0 && string.IsNullOrEmpty(group.DomainName) == false )
            {
				nodeGroup.ImageIndex = (int)PageImages.ImageComputersGroupXDomain;
            }
            else
            {
                nodeGroup.ImageIndex = (int)PageImages.ComputersGroupEnabled;
            }

            nodeGroup.SelectedImageIndex = nodeGroup.ImageIndex;
            nodeGroup.Tag = group;
            // The label adds the live computer count, so "Servers" with 4 computers shows as
            // "Servers (4)". Tag keeps the group object for lookups from the selected node.
            nodeGroup.Text = group.Name + " (" + crmiComputersManager.GetComputers( group.Id ).Count + ")";

            bool added;
            //if computers sorting option is 'sort all groups computers' place node los to alphabetical order
            if (sortGroupsComputers == true)
            {
                if (nodeParent.Nodes.Count > 0)
                {
                    // Inserts before the first sibling whose label sorts after the group name,
                    // ignoring case. With siblings "Alpha (2)" and "Delta (5)", "Charlie" goes at
                    // index 1. Labels carry a count suffix, so "Web (2)" sorts after a new "Web",
                    // and the new node goes first. With no later sibling, the node is appended.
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
                // With sorting off, groups keep the order in which the caller passes them.
                nodeParent.Nodes.Add(nodeGroup);
            }


            return nodeGroup;
        }

        
        //add database group to tree
        private TreeNode AddDatabaseServerGroupToTree(selmcrmi.SQLServerAudit.SQLGroupInfo group, TreeNode parentNode)
        {
            // create group node
            TreeNode nodeGroup = new TreeNode( group.Name );
            // SqlServer groups get the MS SQL image and every other type gets the Oracle image,
            // each in an enabled or disabled form.
            if ( group.SqlServerType == selmcrmi.SQLType.SqlServer )
            {
                nodeGroup.ImageIndex = group.Enabled ? (int)PageImages.MsSqlGroupEnabled : (int)PageImages.MsSqlGroupDisabled;
            }
            else
            {
                nodeGroup.ImageIndex = group.Enabled ? (int)PageImages.OracleGroupEnabled : (int)PageImages.OracleGroupDisabled;
            }
            nodeGroup.SelectedImageIndex = nodeGroup.ImageIndex;
            // The count comes from group.Servers, with no space before the bracket, so three
            // servers in "Prod" show as "Prod(3)".
            nodeGroup.Text = group.Name + "(" + group.Servers.Count + ")";
            nodeGroup.Tag = group;

            bool added;
            //if computers sorting option is 'sort all groups computers' place node los to alphabetical order
            if (sortGroupsDatabaseServers == true)
            {
                if (parentNode.Nodes.Count > 0)
                {
                    // This is the same case-insensitive ordered insert as in
                    // AddComputerGroupToTree, switched by sortGroupsDatabaseServers.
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
            // A request made while the worker is busy is dropped with a warning, not queued, so
            // the list keeps the previous group's rows.
            if ( backgroundWorkerFillComputers.IsBusy != true )
            {
                // Start the asynchronous operation.
                LANDETROLog.LogInfo("The worker thread is starting...");

                // The wait cursor and disabled navigation stay until the completion handler clears
                // them. Emptying the list first keeps old rows from showing during the load.
                this.UseWaitCursor = true;
                navigationControl.Enabled = false;
                this.lvComputers.VirtualListSize = 0;
                // Start the asynchronous operation.
                backgroundWorkerFillComputers.RunWorkerAsync( group.Id );
            }
            else
            {
                LANDETROLog.LogWarning( "The worker thread is busy" );
            }
        }

        //build sql servers listview
        private void BuildSQLServersList(selmcrmi.SQLServerAudit.SQLGroupInfo group)
        {
            LANDETROLog.LogInfo(">>");

            // empty the list

            lvDatabaseServers.Items.Clear();
            // This runs on the calling thread. sqlServersList refers to the group's own Servers
            // list, so the sort below reorders that list in place.
            lvDatabaseServers.VirtualListSize = 0;

            sqlServersList = group.Servers;
            this.sqlServersList.Sort(CompareSQLServers);
            lvDatabaseServers.VirtualListSize = this.sqlServersList.Count;
            ShowEmptyList();


            // The status count matches the new row count; an empty group shows 0.
            Framework.SetStatusBar(string.Format(Computers.Properties.Resources.SQLServerCount, this.sqlServersList.Count), -1, false);
            LANDETROLog.LogInfo("<<");
        }


        private void BuildAllSqlServerList(int type)
        {
            // Same busy guard as BuildComputersList. The type is handed to the worker as its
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
            // Flattens every group of the given type into one entry per server, each labelled with
            // its group's name and type. With no matching group, the result is empty. This reads
            // sqlServerSettings, which BuildDatabaseServersGroupsTree assigns, so that must have
            // run first.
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
                        // State copies the server's own Enabled flag, not the group's.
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
