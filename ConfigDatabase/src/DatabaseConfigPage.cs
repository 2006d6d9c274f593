/*
 * Options page that lets the user change the main file storage through a folder dialog, which can
 * be opened from an action link, a context-menu item, a task pad item or a "select" request naming
 * config_file_storage. Help and FAQ settings are read from an XML file in the data folder the
 * first time either link is used, and are kept in three string fields. Quick-launch actions send a
 * "select" request with "initWizard" to the computers page. The folder dialog reads userRights,
 * which OnSelect or a matching OnRequest sets. Selecting and leaving the page each write an audit
 * entry.
 */
using CommonUtils;
using CommonUtils.Panels;
using CommonUtils.PropertyPage;
using EventsManagerAudit;
using CalvaTro;
using CalvaTro.UI;
using CalvaTro.UI.ToolStrips;
using CalvaTro.UI_Controls;
using selmcrmi;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace ConfigDatabase
{
    /// <summary>
    /// Options page for the folder that holds collected event data, with help, FAQ and quick-launch
    /// actions.
    /// </summary>
    [PagePart]
    public class DatabaseConfigPage : PageControl
    {
        /// <summary>
        /// Rights policy of the logged-in user, taken from the framework's shared objects; it stays
        /// null until OnSelect or a matching OnRequest has run.
        /// </summary>
        private UserRightsPolicy userRights;
        /// <summary>
        /// Null means the topics file has not been read yet. After a successful load it holds the
        /// element text, or an empty string if the element is missing.
        /// </summary>
        private string helpTopicGeneral;
        /// <summary>
        /// Full help file path: the home folder followed by the relative name from the topics file.
        /// </summary>
        private string helpFile;
        /// <summary>
        /// Opened with Process.Start; null or empty skips the FAQ action.
        /// </summary>
        private string faqLink;

        public DatabaseConfigPage()
            : base()
        {
            InitializeComponent();

            // Set after InitializeComponent, because contextMenu does not exist until then.
            contextMenu.Renderer = new ContextMenuStripRenderer();
        }

        private void LaunchHelp(string topicId)
        {
            // Pass the topic id as a topic id only if it can be converted
            // into a 32bit integer; otherwise, pass it as a topic name.
            bool isTopicId = true;

            // Convert.ToInt32 returns 0 for a null string without throwing, so a null topic takes
            // the topic-id branch. An empty string throws FormatException and is passed as a name.
            try
            {
                // Only used to test the format; a topic such as "42" is treated as an id,
                // "general" as a name.
                Convert.ToInt32(topicId);
            }
            catch
            {
                isTopicId = false;
            }

            if (isTopicId)
            {
                Help.ShowHelp(this, helpFile, HelpNavigator.TopicId, topicId);
            }
            else
            {
                Help.ShowHelp(this, helpFile, topicId);
            }
        }

        /// <summary>
        /// Settings stay at their previous values if the file cannot be loaded; the error is logged
        /// and not rethrown.
        /// </summary>
        private void LoadHelpTopics()
        {
            GlobalConfig globalConfig = new GlobalConfig();
            // The topics file has a fixed name and sits directly in the data folder.
            string helpTopicsFile = globalConfig.DataFolder + @"\toolcfg_helpTopics.xml";
            XmlDocument doc = new XmlDocument();
            try
            {
                // If Load throws, none of the three fields is assigned, so they stay null and the
                // next help or FAQ click tries to load again.
                doc.Load(helpTopicsFile);
                // The help file name in the topics file is relative and is appended to the home
                // folder.
                helpFile = globalConfig.HomeFolder + GetHelpTopicValue(doc, "HelpFile");
                helpTopicGeneral = GetHelpTopicValue(doc, "DatabaseConfigTopicId");
                faqLink = GetHelpTopicValue(doc, "FaqLink");
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Gives an empty string, never null, when the element is absent.
        /// </summary>
        private string GetHelpTopicValue(XmlDocument xmlDoc, string name)
        {
            // Reads the first child of the root HelpTopics element with the given name. For
            // example, <HelpTopics><FaqLink>x</FaqLink></HelpTopics> gives "x" for "FaqLink".
            XmlNode node = xmlDoc.SelectSingleNode("/HelpTopics/" + name);
            if (node != null) return node.InnerText;
            return "";
        }

        #region getWizardStartedData

        /// <summary>
        /// Opens the same folder dialog as the storage link.
        /// </summary>
        private void taskPadItem_Clicked()
        {
            actionConfigFileStorage_LinkClicked(null, null);
        }

        #endregion

        /// <summary>
        /// Only the "select" method with a leading string argument has an effect; everything else
        /// returns null.
        /// </summary>
        public override object OnRequest(string senderId, string method, params object[] list)
        {
            // The method name is compared exactly, so "Select" does not match.
            if (method == "select")
            {
                // An empty list or a first argument that is not a string is ignored.
                if (list.Length > 0 && list[0] is string)
                {
                    string param = list[0] as string;
                    // Both sides are lower-cased and the compare ignores case, so any casing of
                    // "config_file_storage" matches.
                    if (string.Compare(param.ToLowerInvariant(), "config_file_storage", true) == 0)
                    {
                        // Rights are read here as well because a "select" request can open the
                        // folder dialog before OnSelect has run.
                        userRights = (UserRightsPolicy)
                            Framework.GetSharedObject("loginUserRightsPolicy");

                        actionConfigFileStorage_LinkClicked(null, null);
                    }
                }
            }

            // Returns null even when the folder dialog was shown.
            return null;
        }

        public override void OnSelect()
        {
            // Rights are fetched before base.OnSelect so they are ready before anything the base
            // class triggers.
            userRights = (UserRightsPolicy)
                Framework.GetSharedObject("loginUserRightsPolicy");

            // Opening and leaving the page are both audited; these pair with the entry in OnLeave.
            AuditOperation.LogInfo("Database backend : module selected", "");

            base.OnSelect();
        }

        public override void OnLeave()
        {
            AuditOperation.LogInfo("Database backend : module unselected", "");

            base.OnLeave();
        }

        private void editMaintenaceOptionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actionConfigFileStorage_LinkClicked(null, null);
        }

        /// <summary>
        /// Sends the same request as the header's quick-launch handler.
        /// </summary>
        private void qsdMinimizedButton_buttonClick(object sender, EventArgs e)
        {
            // Hands over to the computers page with "initWizard" to start the quick-launch wizard.
            Framework.SendRequest(
                    "idConfigDatabase",
                    "idComputers",
                    "select",
                    false,
                    "initWizard");
        }

        #region Actions Pane

        private void headerPanelBorder_ShowQLConsoleClick(object sender, EventArgs e)
        {
            Framework.SendRequest(
                    "idConfigDatabase",
                    "idComputers",
                    "select",
                    false,
                    "initWizard");
        }




        /// <summary>
        /// Reuses the header handler, so both entry points send the same request.
        /// </summary>
        private void actionQuickLaunch_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            headerPanelBorder_ShowQLConsoleClick(sender, new EventArgs());
        }

        private void headerPanelBorder_ShowHelpClick(object sender, EventArgs e)
        {
            try
            {
                // Topics are loaded lazily on first use; a null field means they have not been
                // loaded yet.
                if (helpTopicGeneral == null)
                {
                    // If loading fails, helpTopicGeneral stays null and LaunchHelp receives null.
                    LoadHelpTopics();
                }

                // Failures while loading or showing help are swallowed so a bad help setup cannot
                // break the page.
                LaunchHelp(helpTopicGeneral);
            }
            catch
            {
                // Do nothing.
            }
        }

        private void actionLinkHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Goes through the header handler and so shares its lazy loading and its catch.
            headerPanelBorder_ShowHelpClick(sender, new EventArgs());
        }

        private void actionLinkFAQ_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Loads help settings on first click, the same way as the help link.
            if (faqLink == null)
            {
                LoadHelpTopics();
            }

            // Null after a failed load, empty when the element is missing; the action is skipped
            // in both cases.
            if (!string.IsNullOrEmpty(faqLink))
            {
                // This call is outside any try/catch, so an exception from Process.Start reaches
                // the caller.
                System.Diagnostics.Process.Start(faqLink);
            }
        }

        #endregion

        /// <summary>
        /// Needs userRights to be set first, which happens in OnSelect or in an OnRequest "select"
        /// call.
        /// </summary>
        private void editChangefilesfolderBackend_Click(object sender, EventArgs e)
        {
            DArchiveFolder dialog = new DArchiveFolder();
            // Also shows the rotation page in the folder dialog.
            dialog.ShowRotationPage = true;
            // Runs before the current storage is read, so the dialog is seeded with the adjusted
            // path.
            DLib.Misc.DBaseMgr.AdjustDbPath();
            // The dialog starts from the current main file storage, which is read after
            // AdjustDbPath.
            dialog.FileConnection = selmcrmi.DbConnections.DbConnsMgr.MainFileStorage;
            // Both bits 0 and 1 of the "Options.CustomEventLogs" policy must be set to allow
            // editing; e.g. 3 or 7 gives write access, 1 or 2 leaves the dialog read-only.
            dialog.IsReadOnly = !(
                ((int)userRights.GetRightPolicy("Options.CustomEventLogs") & 3) == 3
                );
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Stored only when the dialog returns OK; a cancel leaves the current file storage
                // unchanged.
                selmcrmi.DbConnections.DbConnsMgr.MainFileStorage = dialog.FileConnection;
                // Asks the browser page to refresh so it picks up the new storage folder.
                Framework.SendRequest(ID, "idWinBrowser", 
                    "refresh", false, "");
            }

            return;
        }

        /// <summary>
        /// The task pad item in the content panel opens the folder dialog.
        /// </summary>
        private void taskPadItem1_Click(object sender, EventArgs e)
        {

            editChangefilesfolderBackend_Click(null, null);
        }

        private void actionConfigFileStorage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

            // The sender and event args are not forwarded; the dialog handler does not read them.
            editChangefilesfolderBackend_Click(null, null);
        }

        #region Visual Studio Generated Code


        /// <summary>
        /// components owns contextMenu, which was created with it, so disposing the container also
        /// disposes the menu and its item.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }

            base.Dispose(disposing);
        }




        /// <summary>
        /// Builds and wires every control while layout is suspended. Each SetChildIndex(…, 0) moves
        /// a control to the front, so the last one set ends up first: navCommonTasks, then navHelp,
        /// then panelPlaceHolder. The page ID set here is the sender ID used for the browser
        /// refresh request.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatabaseConfigPage));
            this.navCommonTasks = new CalvaTro.UI.ActionsNavigationPanel();
            this.actionConfigFileStorage = new CalvaTro.UI.ActionLinkLabel();
            this.actionQuickLaunch = new CalvaTro.UI.ActionLinkLabel();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.editChangefilesfolderBackend = new System.Windows.Forms.ToolStripMenuItem();
            this.navHelp = new CalvaTro.UI_Controls.ActionsNavigationPanelEx();
            this.actionLinkHelp = new CalvaTro.UI.ActionLinkLabel();
            this.actionLinkFAQ = new CalvaTro.UI.ActionLinkLabel();
            this.taskPadItem1 = new CalvaTro.UI.TaskPadItem();
            this.taskPadHeaderNoLine1 = new CommonUtils.TaskPadHeaderNoLine();
            this.headerPanelBorder = new CommonUtils.Panels.HeaderPanelBorder();
            this.navigationControl.SuspendLayout();
            this.panelPageContent.SuspendLayout();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // navigationControl
            // 
            this.navigationControl.Controls.Add(this.navCommonTasks);
            this.navigationControl.Controls.Add(this.navHelp);
            resources.ApplyResources(this.navigationControl, "navigationControl");
            this.navigationControl.Controls.SetChildIndex(this.panelPlaceHolder, 0);
            this.navigationControl.Controls.SetChildIndex(this.navHelp, 0);
            this.navigationControl.Controls.SetChildIndex(this.navCommonTasks, 0);
            // 
            // splitter
            // 
            resources.ApplyResources(this.splitter, "splitter");
            // 
            // panelPageContent
            // 
            this.panelPageContent.Controls.Add(this.taskPadItem1);
            this.panelPageContent.Controls.Add(this.taskPadHeaderNoLine1);
            this.panelPageContent.Controls.Add(this.headerPanelBorder);
            resources.ApplyResources(this.panelPageContent, "panelPageContent");
            // 
            // navCommonTasks
            // 
            this.navCommonTasks.ActionsList.Add(this.actionConfigFileStorage);
            this.navCommonTasks.ActionsList.Add(this.actionQuickLaunch);
            this.navCommonTasks.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.navCommonTasks, "navCommonTasks");
            this.navCommonTasks.Name = "navCommonTasks";
            // 
            // actionConfigFileStorage
            // 
            resources.ApplyResources(this.actionConfigFileStorage, "actionConfigFileStorage");
            this.actionConfigFileStorage.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionConfigFileStorage.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionConfigFileStorage.Name = "actionConfigFileStorage";
            this.actionConfigFileStorage.StartsGroup = false;
            this.actionConfigFileStorage.TabStop = true;
            this.actionConfigFileStorage.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionConfigFileStorage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionConfigFileStorage_LinkClicked);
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
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editChangefilesfolderBackend});
            this.contextMenu.Name = "contextMenu";
            resources.ApplyResources(this.contextMenu, "contextMenu");
            // 
            // editChangefilesfolderBackend
            // 
            this.editChangefilesfolderBackend.Name = "editChangefilesfolderBackend";
            resources.ApplyResources(this.editChangefilesfolderBackend, "editChangefilesfolderBackend");
            this.editChangefilesfolderBackend.Click += new System.EventHandler(this.editChangefilesfolderBackend_Click);
            // 
            // navHelp
            // 
            this.navHelp.ActionsList.Add(this.actionLinkHelp);
            this.navHelp.ActionsList.Add(this.actionLinkFAQ);
            this.navHelp.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.navHelp, "navHelp");
            this.navHelp.Image = ((System.Drawing.Image)(resources.GetObject("navHelp.Image")));
            this.navHelp.Name = "navHelp";
            this.navHelp.TabStop = false;
            // 
            // actionLinkHelp
            // 
            resources.ApplyResources(this.actionLinkHelp, "actionLinkHelp");
            this.actionLinkHelp.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionLinkHelp.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkHelp.Name = "actionLinkHelp";
            this.actionLinkHelp.StartsGroup = false;
            this.actionLinkHelp.TabStop = true;
            this.actionLinkHelp.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionLinkHelp_LinkClicked);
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
            // taskPadItem1
            // 
            this.taskPadItem1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.taskPadItem1, "taskPadItem1");
            this.taskPadItem1.DescriptionColor = System.Drawing.Color.Black;
            this.taskPadItem1.DescriptionFont = new System.Drawing.Font("Verdana", 8F);
            this.taskPadItem1.HotTrack = false;
            this.taskPadItem1.ImageMain = global::ConfigDatabase.Properties.Resources.folder;
            this.taskPadItem1.MaximumDescriptionWidth = 800;
            this.taskPadItem1.MinimumSize = new System.Drawing.Size(100, 50);
            this.taskPadItem1.Name = "taskPadItem1";
            this.taskPadItem1.TitleColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(102)))), ((int)(((byte)(204)))));
            this.taskPadItem1.TitleFont = new System.Drawing.Font("Verdana", 8F, System.Drawing.FontStyle.Bold);
            this.taskPadItem1.Click += new System.EventHandler(this.taskPadItem1_Click);
            // 
            // taskPadHeaderNoLine1
            // 
            this.taskPadHeaderNoLine1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.taskPadHeaderNoLine1, "taskPadHeaderNoLine1");
            this.taskPadHeaderNoLine1.Name = "taskPadHeaderNoLine1";
            this.taskPadHeaderNoLine1.TabStop = false;
            // 
            // headerPanelBorder
            // 
            this.headerPanelBorder.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.headerPanelBorder, "headerPanelBorder");
            this.headerPanelBorder.Name = "headerPanelBorder";
            this.headerPanelBorder.ShowQLConsoleClick += new System.EventHandler(this.headerPanelBorder_ShowQLConsoleClick);
            this.headerPanelBorder.ShowHelpClick += new System.EventHandler(this.headerPanelBorder_ShowHelpClick);
            // 
            // DatabaseConfigPage
            // 
            this.Caption = "Database Options";
            this.ContextMenuStrip = this.contextMenu;
            this.ID = "idDatabase";
            this.Name = "DatabaseConfigPage";
            resources.ApplyResources(this, "$this");
            this.Controls.SetChildIndex(this.navigationControl, 0);
            this.Controls.SetChildIndex(this.splitter, 0);
            this.Controls.SetChildIndex(this.panelPageContent, 0);
            this.navigationControl.ResumeLayout(false);
            this.panelPageContent.ResumeLayout(false);
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Container for non-control components. contextMenu is added to it in InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private ActionsNavigationPanel navCommonTasks;
        /// <summary>
        /// Used as the page's ContextMenuStrip; its renderer is set in the constructor.
        /// </summary>
        private ContextMenuStrip contextMenu;
        private ActionLinkLabel actionQuickLaunch;
        private CommonUtils.TaskPadHeaderNoLine taskPadHeaderNoLine1;
        private HeaderPanelBorder headerPanelBorder;
        private ActionsNavigationPanelEx navHelp;
        private ActionLinkLabel actionLinkHelp;
        private ActionLinkLabel actionLinkFAQ;
        /// <summary>
        /// Clickable folder task in the content panel; a click opens the storage dialog.
        /// </summary>
        private CalvaTro.UI.TaskPadItem taskPadItem1;
        private ToolStripMenuItem editChangefilesfolderBackend;
        /// <summary>
        /// First entry in the common tasks panel; it opens the storage dialog.
        /// </summary>
        private ActionLinkLabel actionConfigFileStorage;
    }
}
