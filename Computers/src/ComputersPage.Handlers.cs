/*
 * Handles the groups tree, the four virtual lists, the actions and context menus, drag and drop,
 * help and scan requests of the computers page. cbGroupType index 1 switches the page from
 * computer groups to database server groups. The tree holds root nodes with groups as their
 * children. The selected node decides through UpdateRightView which list is built and shown,
 * VisibleList names that list, and UpdateActionsList enables the actions from the selection and
 * CanWrite. Computer groups and computers are read and saved through crmiComputersManager.
 * Database servers live in sqlServerSettings, which is saved whole after each change. Changes are
 * audited, and scans and synchronizations are asked of the service by writing request files in the
 * data folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using CalvaTro;
using CalvaTro.UI;
using CommonUtils;
using Computers.Properties;
using selmcrmi;
using selmcrmi.ComputersSettings;
using selmcrmi.DbStructure;
using selmcrmi.SQLServerAudit;

namespace Computers
{
    /// <summary>
    /// Indexes of the page's imageList.
    /// </summary>
    internal enum PageImages
    {
        /// <summary>
        /// Each value is an index into the page's imageList, so that list's order must match.
        /// Indexes 4 and 5 have no name here.
        /// </summary>
        ComputersGroupEnabled = 0,
        Computer = 1,
        ComputersGroupDisabled = 2,
        ComputerDisabled = 3,
        MsSqlGroupEnabled = 6,
        MsSqlGroupDisabled = 7,
        MsSqlServer = 8,
        MsSqlServerDisabled = 9,
        /// <summary>
        /// Used for an enabled computer group whose domain sync flags are non-zero and whose domain
        /// name is set, as chosen in menuGroupEnable_Click and EditSyncProperties.
        /// </summary>
        ImageComputersGroupXDomain = 10,
        OracleGroupEnabled = 11,
        OracleGroupDisabled = 12
    }

    /// <summary>
    /// Images of the group type combo box (indexes of imageList).
    /// </summary>
    internal enum IconIndexes
    {
        /// <summary>
        /// Aliases of PageImages values, so the combo box and the tree draw from the same images.
        /// </summary>
        ComputerGeneric = PageImages.Computer,
        DatabaseServerGeneric = PageImages.MsSqlServer
    }

    /// <summary>
    /// The page's handlers of the tree, the lists and the actions, and the helpers they share.
    /// </summary>
    public partial class ComputersPage : PageControl
    {
        // The column texts of the all-computers list, before a sort mark is added to one.
        private string[] allComputersHeaders;

        // The sort of the all-servers list, which the designer leaves without a column click.
        private int sortColumnIndexAllSqlServers = -1;
        /// <summary>
        /// The sort index starts at -1, so the first click on any column sorts ascending whatever
        /// this flag holds.
        /// </summary>
        private bool sortAscendingAllSqlServers = true;

        #region Requests and layout

        /// <summary>
        /// "select" "initWizard" (the console's start, other pages' quick launch links) opens the
        /// quick setup dialog; "select" "showsuspectmsg" tells that the licence key is suspect;
        /// "refreshRightview" fills the list again after a licence change.
        /// </summary>
        public override object OnRequest(string senderId, string method, params object[] list)
        {
            // Only a string first argument is read. A missing list or a non-string argument leaves
            // it null, and such a request matches nothing.
            string argument = list != null && list.Length > 0 ? list[0] as string : null;
            if (method == "select" && argument == "initWizard")
            {
                // The dialog's steps work on the page, which is shown first.
                Framework.SendRequest(ID, ID, "select", true);
                ShowInitializationDialog();
            }
            else if (method == "select" && argument == "showsuspectmsg")
                MsgBox.Show(Resources.MsgSuspectKey, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            else if (method == "refreshRightview" && crmiComputersManager != null)
                UpdateRightView(navGroups.SelectedNode);
            // No request has a result, so the answer is null for every method.
            return null;
        }

        /// <summary>
        /// Wires what the designer does not: the groups tree's label editing follows the rights.
        /// </summary>
        private void InitEvent()
        {
            lvAllSqlServers.ColumnClick += new ColumnClickEventHandler(lvAllSqlServers_ColumnClick);
            // Keeps the designer's column texts before any sort mark is added, so
            // ClearListHeaderAllComputers can restore them. The array's length is the column count
            // the header helpers expect.
            allComputersHeaders = new string[lvAllComputers.Columns.Count];
            for (int i = 0; i < allComputersHeaders.Length; i++)
                allComputersHeaders[i] = lvAllComputers.Columns[i].Text;
            // The page starts with only the group computers list shown, and UpdateRightView
            // switches lists as the selection changes.
            lvComputers.Visible = true;
            lvAllComputers.Visible = false;
            lvDatabaseServers.Visible = false;
            lvAllSqlServers.Visible = false;
            panelGuide.Visible = false;
        }

        /// <summary>
        /// The quick guide covers the page's content.
        /// </summary>
        private void ComputersPage_Resize(object sender, EventArgs e)
        {
            panelGuide.Bounds = panelPageContent.Bounds;
        }

        private int GetTreeMinSize()
        {
            // A fixed minimum height for the tree, in pixels.
            return 150;
        }

        /// <summary>
        /// What the navigation column leaves to the tree beside the other panels.
        /// </summary>
        private int GetTreeMaxSize()
        {
            // For example, a navigation column of 800 with panels of 30, 200, 150 and 100 leaves
            // 800 - 480 - 20 = 300 for the tree, with a fixed 20 always taken off.
            return navigationControl.Height - navGroupType.Height - actActions.Height - actCommonTasks.Height - actHelp.Height - 20;
        }

        private void UpdateIcon()
        {
            // Index 1 of cbGroupType means database servers here and across the page. Any other
            // index, -1 included, counts as computers.
            pageHeader.ImageMain = cbGroupType.SelectedIndex == 1 ? Resources.db32 : Resources.ComputerGroup32;
        }

        private void UpdateGroupName(TreeNode node)
        {
            // Group node texts carry a count such as "Web (12)", so groups show their Name
            // instead. Roots show their node text, and no selection shows the kind of groups.
            if (node == null)
                pageHeader.Title = cbGroupType.SelectedIndex == 1 ? Resources.DatabaseServersGroups : Resources.ComputersGroups;
            else if (node.Tag is ComputerGroupInfo)
                pageHeader.Title = ((ComputerGroupInfo)node.Tag).Name;
            else if (node.Tag is SQLGroupInfo)
                pageHeader.Title = ((SQLGroupInfo)node.Tag).Name;
            else
                pageHeader.Title = node.Text;
        }

        private void UpdateDescription(string description)
        {
            pageHeader.Description = description;
        }

        /// <summary>
        /// After the group type changed: the actions name computers or database servers.
        /// </summary>
        private void UpdateLeftView()
        {
            // Network search and synchronization exist only for computers. Both action panels are
            // laid out again after the visibility change, before UpdateActionsList enables the
            // actions.
            bool computers = cbGroupType.SelectedIndex != 1;
            actionLinkNetworkSearch.Visible = computers;
            actionEditSync.Visible = computers;
            actActions.RefreshList();
            actCommonTasks.RefreshList();
            UpdateActionsList();
        }

        /// <summary>
        /// Shows the list of the selected tree node: a group's computers or servers, or every
        /// computer, SQL Server or Oracle server for a root node.
        /// </summary>
        private void UpdateRightView(TreeNode node)
        {
            bool computers = cbGroupType.SelectedIndex != 1;
            // A root node stands for every item of its kind. In computer mode it selects the
            // all-computers list. In database mode it selects the all-servers list, the first root
            // for SQL Server and the second for Oracle, so the second database root gives
            // lvAllSqlServers filled by BuildAllSqlServerList(SQLType.Oracle).
            isMainNodeSelected = computers && node != null && node.Parent == null;
            isMainNodeSqlSelected = !computers && node != null && node.Parent == null;
            isMSQLNodeSelected = isMainNodeSqlSelected && node.Index == 0;
            // Exactly one of the four lists is visible after these lines for every mode and
            // selection, and VisibleList must give the same answer.
            lvComputers.Visible = computers && !isMainNodeSelected;
            lvAllComputers.Visible = isMainNodeSelected;
            lvDatabaseServers.Visible = !computers && !isMainNodeSqlSelected;
            lvAllSqlServers.Visible = isMainNodeSqlSelected;

            if (node == null)
            {
                // With nothing selected, both group lists are emptied and the empty text is shown
                // instead of building a list.
                lvComputers.VirtualListSize = 0;
                lvDatabaseServers.VirtualListSize = 0;
                ShowEmptyList();
            }
            else if (isMainNodeSelected)
                BuildAllComputersList();
            else if (computers)
                BuildComputersList(node.Tag as ComputerGroupInfo);
            else if (isMainNodeSqlSelected)
                BuildAllSqlServerList(isMSQLNodeSelected ? SQLType.SqlServer : SQLType.Oracle);
            else
                BuildSQLServersList(node.Tag as SQLGroupInfo);
            // The actions follow the new list. The all-computers list fills in the background, so
            // its rows arrive after this.
            UpdateActionsList();
        }

        private ListView VisibleList
        {
            get
            {
                // Mirrors the visibility set by UpdateRightView, so the selection flags must be
                // current before this is read.
                if (cbGroupType.SelectedIndex == 1)
                    return isMainNodeSqlSelected ? lvAllSqlServers : lvDatabaseServers;
                return isMainNodeSelected ? lvAllComputers : lvComputers;
            }
        }

        /// <summary>
        /// An empty list says so.
        /// </summary>
        private void ShowEmptyList()
        {
            ListView list = VisibleList;
            // The label shows only while the list on show has no rows.
            lblEmptyList.Visible = list.VirtualListSize == 0;
            if (cbGroupType.SelectedIndex != 1)
                lblEmptyList.Text = Resources.ComputersEmptyList;
            else if (isMainNodeSqlSelected ? isMSQLNodeSelected : (navGroups.SelectedNode != null && navGroups.SelectedNode.Parent != null && navGroups.SelectedNode.Parent.Index == 0))
                lblEmptyList.Text = Resources.DbSQLServersEmptyList;
            else
                lblEmptyList.Text = Resources.DbOracleServersEmptyList;
            // Brought to the front so it is drawn over the list it describes.
            lblEmptyList.BringToFront();
        }

        private bool CanWrite
        {
            // Writing needs both of the two lowest bits of the EventSources.Computers policy: a
            // value of 3 or 7 passes, while 1 or 2 does not. Without a loaded rights policy,
            // nothing can be written.
            get { return userRights != null && ((int)userRights.GetRightPolicy("EventSources.Computers") & 3) == 3; }
        }

        /// <summary>
        /// Enables the actions the selection and the user's rights allow; editing stays open to a
        /// read-only user, whose dialogs are read-only.
        /// </summary>
        private void UpdateActionsList()
        {
            bool computers = cbGroupType.SelectedIndex != 1;
            TreeNode node = navGroups.SelectedNode;
            // A group is a node with a parent. Roots and no selection are not groups.
            bool groupSelected = node != null && node.Parent != null;
            int selected = VisibleList.SelectedIndices.Count;
            // Oracle means that the selected node, or the root above it, is the second root of the
            // database tree.
            bool oracle = !computers && node != null && (node.Parent == null ? node.Index == 1 : node.Parent.Index == 1);

            // The three item actions name computers, Oracle servers or SQL Servers from the same
            // two flags.
            actionNewComputer.Text = computers ? Resources.ActionNewComputer : oracle ? Resources.ActionNewOracleServer : Resources.ActionNewSQLServer;
            actionEditComputer.Text = computers ? Resources.ActionEditComputer : oracle ? Resources.ActionEditOracleServer : Resources.ActionEditSQLServer;
            actionDeleteComputer.Text = computers ? Resources.ActionDeleteComputer : oracle ? Resources.ActionDeleteOracleServer : Resources.ActionDeleteSQLServer;

            actionNewGroup.Enabled = CanWrite;
            actionEditGroup.Enabled = groupSelected;
            actionDeleteGroup.Enabled = CanWrite && groupSelected;
            actionEditSync.Enabled = computers && groupSelected;
            actionNewComputer.Enabled = CanWrite && groupSelected;
            // Editing takes exactly one selected row, and deleting takes any number above zero.
            // The settings report only needs a selected node, and the rules report needs one row.
            actionEditComputer.Enabled = selected == 1;
            actionDeleteComputer.Enabled = CanWrite && selected > 0;
            actionLinkNetworkSearch.Enabled = CanWrite;
            actionLinkReportOnSettings.Enabled = node != null;
            actionLinkReportOnRules.Enabled = selected == 1;
            actActions.RefreshList();
            actCommonTasks.RefreshList();
        }

        #endregion

        #region Help

        /// <summary>
        /// Reads the help file, the page's topic, the FAQ link and the quick guides' documents
        /// (Data\toolcfg_helpTopics.xml, Templates).
        /// </summary>
        private void LoadHelpTopics()
        {
            GlobalConfig globalConfig = new GlobalConfig();
            qGuideConfigSourcesPath = LoadPagePath();
            qGuidePostInstallPath = globalConfig.DataFolder + "\\Templates\\esm-qrg-post-installation.html";
            // The FAQ link is cleared before reading, so a failed read leaves it empty. helpFile
            // stays null after a first failure, so actionHelp_LinkClicked tries the load again on
            // the next click.
            faqLink = "";
            try
            {
                XmlDocument helpTopics = new XmlDocument();
                // Without a resolver, the document loads no external DTDs or entities.
                helpTopics.XmlResolver = null;
                helpTopics.Load(globalConfig.DataFolder + "\\toolcfg_helpTopics.xml");
                // A missing HelpFile element gives an empty value, so helpFile becomes the home
                // folder path alone.
                helpFile = globalConfig.HomeFolder + GetHelpTopicValue(helpTopics, "HelpFile");
                helpTopicGeneral = GetHelpTopicValue(helpTopics, "ComputersTopicId");
                firstPageHelp = GetHelpTopicValue(helpTopics, "ComputersFirstPageTopicId");
                faqLink = GetHelpTopicValue(helpTopics, "FaqLink");
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError(ex.Message);
            }
        }

        private static string GetHelpTopicValue(XmlDocument xmlDoc, string name)
        {
            // The name is a direct child of the HelpTopics root, so "FaqLink" selects
            // /HelpTopics/FaqLink. A missing element gives an empty string, never null.
            XmlNode node = xmlDoc.SelectSingleNode("/HelpTopics/" + name);
            return node != null ? node.InnerText : "";
        }

        /// <summary>
        /// A numeric topic opens by its help id, other text as a keyword.
        /// </summary>
        private void LaunchHelp(string topicId)
        {
            int id;
            // For example, "1200" opens topic id 1200 and "setup" is passed as a keyword. The
            // parsed number only chooses the call, and the text itself is what is passed.
            if (int.TryParse(topicId, out id))
                Help.ShowHelp(this, helpFile, HelpNavigator.TopicId, topicId);
            else
                Help.ShowHelp(this, helpFile, topicId);
        }

        private void actionHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The topics are loaded at the first click, since helpFile stays null until then.
                if (helpFile == null)
                    LoadHelpTopics();
                LaunchHelp(helpTopicGeneral);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the page named by the key in Data\toolcfg_helpTopics.xml (licence updates, the
        /// features a licence lacks).
        /// </summary>
        public static void OpenExtraInfoHtml(string key)
        {
            try
            {
                XmlDocument helpTopics = new XmlDocument();
                helpTopics.XmlResolver = null;
                // Static, so it reads the file on every call and shares nothing with the topics
                // the page has loaded.
                helpTopics.Load(new GlobalConfig().DataFolder + "\\toolcfg_helpTopics.xml");
                string link = GetHelpTopicValue(helpTopics, key);
                if (link.Length > 0)
                    System.Diagnostics.Process.Start(link);
                else
                    LANDETROLog.LogWarning("No help topic {0}", key);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Cannot open {0}: {1}", key, ex.Message);
            }
        }

        /// <summary>
        /// The quick setup dialog; what the user picks there is done here. Once open, a second
        /// request does nothing.
        /// </summary>
        private void ShowInitializationDialog()
        {
            // The finally block below clears the flag on every way out, a cancelled dialog and an
            // exception included, so a later request can open the dialog again.
            if (IsQuickStartOpened)
                return;
            IsQuickStartOpened = true;
            try
            {
                // The request can arrive before the page has loaded its data, so the data objects
                // and the rights are loaded here when still missing. A shared object that is
                // absent or of another type leaves userRights null and CanWrite false.
                if (crmiComputersManager == null)
                    InitializeDataObjects();
                if (userRights == null)
                    userRights = Framework.GetSharedObject("loginUserRightsPolicy") as UserRightsPolicy;
                quickStartDialog = new QSDDialogs.DQuickStartDialog();
                if (quickStartDialog.ShowDialog(this) != DialogResult.OK)
                    return;
                // The chosen action is audited before it runs.
                EventsManagerAudit.AuditOperation.LogInfo("Computer Page : Quick start", quickStartDialog.SelectedAction.ToString());
                switch (quickStartDialog.SelectedAction)
                {
                    case QSDDialogs.QuickStartAction.NewComputerGroup:
                        // Each case first sets the group type: 0 for computers, 1 for database
                        // servers.
                        cbGroupType.SelectedIndex = 0;
                        AddNewComputerGroup();
                        break;
                    case QSDDialogs.QuickStartAction.NewComputers:
                        cbGroupType.SelectedIndex = 0;
                        // Without a selected computer group, the first group under the first root
                        // is selected. If there is none, the new group dialog is shown, and the
                        // new computer wizard opens only if a computer group is selected once that
                        // dialog closes.
                        if (!(navGroups.SelectedNode != null && navGroups.SelectedNode.Tag is ComputerGroupInfo) && navGroups.Nodes.Count > 0 && navGroups.Nodes[0].Nodes.Count > 0)
                            navGroups.SelectedNode = navGroups.Nodes[0].Nodes[0];
                        if (!(navGroups.SelectedNode != null && navGroups.SelectedNode.Tag is ComputerGroupInfo))
                            AddNewComputerGroup();
                        if (navGroups.SelectedNode != null && navGroups.SelectedNode.Tag is ComputerGroupInfo)
                            menuGroupNewComputer_Click(this, EventArgs.Empty);
                        break;
                    case QSDDialogs.QuickStartAction.NetworkSearch:
                        cbGroupType.SelectedIndex = 0;
                        StartNetworkSearch();
                        break;
                    case QSDDialogs.QuickStartAction.NewDatabaseServers:
                        cbGroupType.SelectedIndex = 1;
                        AddNewDatabaseServerGroup();
                        break;
                }
            }
            finally
            {
                IsQuickStartOpened = false;
            }
        }

        #endregion

        #region Groups

        private void navGroups_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The list is rebuilt before the header, whose title and description then follow the
            // node's group or root.
            UpdateRightView(e.Node);
            UpdateGroupName(e.Node);
            if (e.Node != null && e.Node.Tag is ComputerGroupInfo)
                UpdateDescription(((ComputerGroupInfo)e.Node.Tag).Description);
            else if (e.Node != null && e.Node.Tag is SQLGroupInfo)
                UpdateDescription(((SQLGroupInfo)e.Node.Tag).Description);
            else
                UpdateDescription("");
        }

        private TreeNode FindGroupNode(ComputerGroupInfo group)
        {
            // Computer group nodes hold copies that are replaced whenever a group is read again,
            // so they are matched by Id.
            return FindGroupNode(n => n.Tag is ComputerGroupInfo && ((ComputerGroupInfo)n.Tag).Id == group.Id);
        }

        private TreeNode FindGroupNode(SQLGroupInfo group)
        {
            // Database server group nodes hold the very objects of sqlServerSettings.Groups, so
            // they are matched by reference.
            return FindGroupNode(n => n.Tag == group);
        }

        private TreeNode FindGroupNode(Predicate<TreeNode> match)
        {
            // Only the groups under each root are searched. The first match is returned, and null
            // means that no group node matches.
            foreach (TreeNode root in navGroups.Nodes)
                foreach (TreeNode node in root.Nodes)
                    if (match(node))
                        return node;
            return null;
        }

        private void SortComputerGroups()
        {
            // Both kinds of groups take their sort from the same menu item's check mark, and the
            // tree is rebuilt to apply it.
            sortGroupsComputers = sortByNameToolStripMenuItem.Checked;
            BuildComputerGroupsTree();
        }

        private void SortDatabaseServerGroups()
        {
            sortGroupsDatabaseServers = sortByNameToolStripMenuItem.Checked;
            BuildDatabaseServersGroupsTree();
        }

        private void actionNewGroup_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            menuCreateGroup_Click(sender, e);
        }

        private void AddNewComputerGroup()
        {
            ComputerGroupInfo group = new ComputerGroupInfo();
            group.Name = Resources.NewGroup;
            // Counts up from 2 until no group has the name. With the plain name and the name plus
            // " 2" both taken, the new group gets the name plus " 3".
            for (int i = 2; crmiComputersManager.GetGroupByName(group.Name) != null; i++)
                group.Name = Resources.NewGroup + " " + i;
            // The dialog opens for a new group, read-only for a user who cannot write.
            GroupProperties.Initialize(true, !CanWrite, group);
            GroupProperties.ShowDialog(this);
        }

        /// <summary>
        /// A new SQL Server group, or an Oracle one while the Oracle servers are selected.
        /// </summary>
        private void AddNewDatabaseServerGroup()
        {
            TreeNode node = navGroups.SelectedNode;
            SQLGroupInfo group = new SQLGroupInfo();
            group.Name = Resources.NewSqlGroup;
            // Oracle when the selected node is the second root or a group under it, and SQL Server
            // otherwise, including when nothing is selected. Unlike a computer group, the name is
            // not made unique here.
            group.SqlServerType = node != null && (node.Parent == null ? node.Index : node.Parent.Index) == 1 ? SQLType.Oracle : SQLType.SqlServer;
            DatabaseServerGroupProperties.Initialize(true, !CanWrite, group);
            DatabaseServerGroupProperties.ShowDialog(this);
        }

        private void actionEditGroup_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            menuGroupProperties_Click(sender, e);
        }

        private void menuGroupProperties_Click(object sender, EventArgs e)
        {
            TreeNode node = navGroups.SelectedNode;
            if (node == null || node.Parent == null)
                return;
            if (node.Tag is ComputerGroupInfo)
            {
                // A computer group's dialog gets a fresh copy from the manager. A database server
                // group's dialog gets the node's own settings object.
                GroupProperties.Initialize(false, !CanWrite, crmiComputersManager.GetGroup(((ComputerGroupInfo)node.Tag).Id));
                GroupProperties.ShowDialog(this);
            }
            else
            {
                DatabaseServerGroupProperties.Initialize(false, !CanWrite, node.Tag);
                DatabaseServerGroupProperties.ShowDialog(this);
            }
        }

        private void actionDeleteGroup_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            menuGroupDelete_Click(sender, e);
        }

        /// <summary>
        /// Deletes the selected group with its computers or servers, after asking.
        /// </summary>
        private void menuGroupDelete_Click(object sender, EventArgs e)
        {
            TreeNode node = navGroups.SelectedNode;
            // Roots, no selection and a user who cannot write are ignored without a message.
            if (node == null || node.Parent == null || !CanWrite)
                return;
            if (MsgBox.Show(Resources.DeleteGroupQuestion, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            if (node.Tag is ComputerGroupInfo)
            {
                ComputerGroupInfo group = (ComputerGroupInfo)node.Tag;
                // A computer group is deleted through the manager, and the counts are redrawn. A
                // database server group is taken out of the settings, which are then saved whole.
                // Both deletions are audited to the log and the database.
                crmiComputersManager.DeleteGroup(group.Id);
                NotifyComputerListChange();
                EventsManagerAudit.Audit.LogInfo(Resources.AuditDeleteComputerGroup, group.Name);
                EventsManagerAudit.Audit.LogInfoDB((int)EventsManagerAudit.EventType.Delete, string.Format(Resources.AuditDeleteComputerGroup, group.Name));
            }
            else
            {
                SQLGroupInfo group = (SQLGroupInfo)node.Tag;
                sqlServerSettings.Groups.Remove(group);
                SQLServerAuditSettingsMgr.SaveSettings(sqlServerSettings);
                EventsManagerAudit.Audit.LogInfo(Resources.AuditDeleteDbServerGroup, group.Name);
                EventsManagerAudit.Audit.LogInfoDB((int)EventsManagerAudit.EventType.Delete, string.Format(Resources.AuditDeleteDbServerGroup, group.Name));
            }
            // The parent is kept before Remove detaches the node. Selecting the parent then shows
            // that root's list through navGroups_AfterSelect.
            TreeNode parent = node.Parent;
            node.Remove();
            navGroups.SelectedNode = parent;
        }

        /// <summary>
        /// Enable and Disable of the groups' menu.
        /// </summary>
        private void menuGroupEnable_Click(object sender, EventArgs e)
        {
            TreeNode node = navGroups.SelectedNode;
            if (node == null || node.Parent == null || !CanWrite)
                return;
            // The same handler serves Enable and Disable, and the sender tells which was chosen.
            bool enable = sender == menuGroupEnable;
            if (node.Tag is ComputerGroupInfo)
            {
                // The group is read again, changed and saved. The saved copy replaces the node's
                // tag so that later handlers see its new state.
                ComputerGroupInfo group = crmiComputersManager.GetGroup(((ComputerGroupInfo)node.Tag).Id);
                group.Enabled = enable;
                crmiComputersManager.UpdateGroup(group);
                node.Tag = group;
                // A disabled group gets the disabled image. An enabled group gets
                // ImageComputersGroupXDomain when its sync flags are non-zero and its domain name
                // is set, and the enabled image otherwise.
                node.ImageIndex = node.SelectedImageIndex = (int)(!enable ? PageImages.ComputersGroupDisabled
                    : group.DomainSyncFlags != 0 && !string.IsNullOrEmpty(group.DomainName) ? PageImages.ImageComputersGroupXDomain : PageImages.ComputersGroupEnabled);
                NotifyComputerListChange();
                EventsManagerAudit.Audit.LogInfo(Resources.AuditComputerGroupStateChanged, group.Name);
            }
            else
            {
                SQLGroupInfo group = (SQLGroupInfo)node.Tag;
                group.Enabled = enable;
                SQLServerAuditSettingsMgr.SaveSettings(sqlServerSettings);
                // A database server group changes in place and is saved with all the settings. Its
                // image follows both its type and its new state.
                node.ImageIndex = node.SelectedImageIndex = (int)(group.SqlServerType == SQLType.SqlServer
                    ? (enable ? PageImages.MsSqlGroupEnabled : PageImages.MsSqlGroupDisabled)
                    : (enable ? PageImages.OracleGroupEnabled : PageImages.OracleGroupDisabled));
                EventsManagerAudit.Audit.LogInfo(Resources.AuditDbServerGroupStateChanged, group.Name);
            }
        }

        /// <summary>
        /// A renamed group keeps its count in the node's text; an empty or taken name is refused.
        /// </summary>
        private void navGroups_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // A null label means the edit was cancelled or left unchanged, and root nodes keep
            // their text.
            if (e.Label == null || e.Node.Parent == null)
                return;
            // The tree never takes the typed text; the node text is set below together with the
            // count. So " Web " becomes "Web (12)" for a computer group and "Web(3)" for a
            // database server group.
            e.CancelEdit = true;
            string name = e.Label.Trim();
            // An empty name and a user who cannot write both get the invalid name message.
            if (name.Length == 0 || !CanWrite)
            {
                MsgBox.Show(Resources.InvalidGroupName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (e.Node.Tag is ComputerGroupInfo)
            {
                ComputerGroupInfo group = crmiComputersManager.GetGroup(((ComputerGroupInfo)e.Node.Tag).Id);
                ComputerGroupInfo other = crmiComputersManager.GetGroupByName(name);
                // Another computer group with the same name refuses the rename, while the group's
                // own name is accepted. Database server group names are not checked.
                if (other != null && other.Id != group.Id)
                {
                    MsgBox.Show(Resources.GroupAlreadyExist, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                // Audited before the name changes, so the entry reads old name -> new name.
                EventsManagerAudit.Audit.LogInfo(Resources.AuditRenameComputerGroup, group.Name + " -> " + name);
                group.Name = name;
                crmiComputersManager.UpdateGroup(group);
                e.Node.Tag = group;
                e.Node.Text = name + " (" + crmiComputersManager.GetComputers(group.Id).Count + ")";
            }
            else
            {
                SQLGroupInfo group = (SQLGroupInfo)e.Node.Tag;
                EventsManagerAudit.Audit.LogInfo(Resources.AuditRenameDbServerGroup, group.Name + " -> " + name);
                group.Name = name;
                SQLServerAuditSettingsMgr.SaveSettings(sqlServerSettings);
                e.Node.Text = name + "(" + group.Servers.Count + ")";
            }
            UpdateGroupName(e.Node);
        }

        private void navGroups_TreeKeyDown(object sender, KeyEventArgs e)
        {
            // Delete, F2 and Enter act as the group menu's Delete, Rename and Properties.
            if (e.KeyCode == Keys.Delete)
                menuGroupDelete_Click(sender, e);
            else if (e.KeyCode == Keys.F2)
                menuGroupRename_Click(sender, e);
            else if (e.KeyCode == Keys.Enter)
                menuGroupProperties_Click(sender, e);
        }

        private void contextMenuGroups_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            TreeNode node = navGroups.SelectedNode;
            if (node == null)
            {
                // With nothing selected, the menu does not open.
                e.Cancel = true;
                return;
            }
            bool computers = cbGroupType.SelectedIndex != 1;
            bool group = node.Parent != null;
            // The cast follows the group type and only runs for group nodes, because a false group
            // skips it.
            bool enabled = computers ? group && ((ComputerGroupInfo)node.Tag).Enabled : group && ((SQLGroupInfo)node.Tag).Enabled;
            menuGroupNewComputer.Enabled = CanWrite && group;
            menuCreateGroup.Enabled = CanWrite;
            menuGroupScanLocalDomain.Visible = computers;
            menuGroupScanLocalDomain.Enabled = CanWrite;
            // Only the one of Enable and Disable that changes the group's state is shown, and a
            // root hides both.
            menuGroupEnable.Visible = group && !enabled;
            menuGroupDisable.Visible = group && enabled;
            menuGroupEnable.Enabled = menuGroupDisable.Enabled = CanWrite;
            menuGroupRename.Enabled = CanWrite && group;
            menuGroupDelete.Enabled = CanWrite && group;
            menuGroupScanningOptions.Visible = computers;
            menuGroupEditSync.Visible = computers;
            menuGroupEditSync.Enabled = group;
            menuGroupProperties.Enabled = group;
        }

        private void actionEditSync_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            EditSyncProperties();
        }

        /// <summary>
        /// The domain synchronization of the selected group and the synchronization options; a
        /// group that syncs asks the service for a synchronization at once.
        /// </summary>
        private void EditSyncProperties()
        {
            TreeNode node = navGroups.SelectedNode;
            // Only computer groups have domain synchronization.
            if (node == null || !(node.Tag is ComputerGroupInfo))
                return;
            // The dialog edits a fresh copy, so a cancel or a read-only user leaves the stored
            // group as it was.
            ComputerGroupInfo group = crmiComputersManager.GetGroup(((ComputerGroupInfo)node.Tag).Id);
            DlgEditProperties.Group = group;
            DlgEditProperties.IsReadOnly = !CanWrite;
            if (DlgEditProperties.ShowDialog(this) != DialogResult.OK || !CanWrite)
                return;
            crmiComputersManager.UpdateGroup(group);
            node.Tag = group;
            node.ImageIndex = node.SelectedImageIndex = (int)(!group.Enabled ? PageImages.ComputersGroupDisabled
                : group.DomainSyncFlags != 0 && !string.IsNullOrEmpty(group.DomainName) ? PageImages.ImageComputersGroupXDomain : PageImages.ComputersGroupEnabled);
            EventsManagerAudit.Audit.LogInfo(Resources.AuditSyncChanged, group.Name);
            // For a group set to sync, the request file is written on a new thread, so the message
            // box does not wait on the file.
            if (group.SyncType != (int)EventSourcesSyncType.None)
            {
                new System.Threading.Thread(SetSyncronizationEvtThread).Start();
                MsgBox.Show(Resources.MsgSyncStarted, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Asks the service's domain synchronization to run now: it runs once for each
        /// Data\sync.dat it finds and deletes.
        /// </summary>
        private void SetSyncronizationEvtThread()
        {
            try
            {
                // WriteAllText replaces the file, so several requests before the service takes it
                // make a single synchronization. The content is the local time in the round-trip
                // "o" format.
                File.WriteAllText(Config.DataFolder + "\\sync.dat", DateTime.Now.ToString("o"));
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Cannot ask for a synchronization: {0}", ex.Message);
            }
        }

        #endregion

        #region Computers and servers

        /// <summary>
        /// Tells the other programs that the event sources changed; the groups show their new
        /// counts.
        /// </summary>
        private void NotifyComputerListChange()
        {
            // The change is stamped first, whatever the mode, so it is announced even when no
            // counts are redrawn below.
            ConfigMgr.LastEventSourcesChange = DateTime.Now;
            m_lastChange = ConfigMgr.LastEventSourcesChange;
            // In database mode, or with an empty tree, no counts are redrawn. The computer groups
            // are the first root's children.
            if (cbGroupType.SelectedIndex == 1 || navGroups.Nodes.Count == 0)
                return;
            foreach (TreeNode node in navGroups.Nodes[0].Nodes)
            {
                ComputerGroupInfo group = node.Tag as ComputerGroupInfo;
                if (group != null)
                    node.Text = group.Name + " (" + crmiComputersManager.GetComputers(group.Id).Count + ")";
            }
        }

        private void BuildAllComputersList()
        {
            // A second request while a fill is running is dropped with a warning, not queued.
            if (backgroundWorkerFillAllComputers.IsBusy)
            {
                LANDETROLog.LogWarning("The worker thread is busy");
                return;
            }
            UseWaitCursor = true;
            navigationControl.Enabled = false;
            // The list is emptied before the worker starts, so no row of the old list is asked for
            // while the new one is built. The navigation is disabled for the time of the fill.
            lvAllComputers.VirtualListSize = 0;
            backgroundWorkerFillAllComputers.RunWorkerAsync();
        }

        private bool IsEventSourceUnderServerProfile(ComputerInfo computer)
        {
            // A computer whose group is not found counts as not under a server profile.
            ComputerGroupInfo group = crmiComputersManager.GetGroup(computer.GroupId);
            return group != null && group.IsServer;
        }

        private bool HasSqlServerSettings(ComputerInfo computer)
        {
            // Loads the stored settings on every call instead of using sqlServerSettings. A
            // computer "DB1" matches a server "DB1" or a named instance such as "DB1\SALES".
            SQLServerAuditSettings settings = SQLServerAuditSettingsMgr.LoadSettings();
            return settings.LookupServerByName(computer.Name) != null || settings.LookupServerStartingWith(computer.Name + "\\") != null;
        }

        /// <summary>
        /// The text of a column of the computers list.
        /// </summary>
        private string GetComputerColumnText(ComputerInfo computer, int column)
        {
            // The cases must follow lvComputers' column order. Column 9 and any above it show the
            // description.
            switch (column)
            {
                case 0: return computer.Name;
                case 1: return computer.Enabled ? Resources.Enabled : Resources.Disabled;
                case 2: return computer.InheritCredentials ? Resources.InheritedFromParentGroup : computer.UserName;
                case 3: return GetLicenseType(computer);
                case 4:
                    // The computer's own Windows event logs are shown by name, looked up from
                    // their ids and joined with ", ".
                    if (computer.WindowsEventsInheritSettings)
                        return Resources.InheritedFromParentGroup;
                    List<string> logs = new List<string>();
                    foreach (Guid id in computer.WindowsEventsLogs)
                        logs.Add(DbStructureInfo.GetLogTableInfoById(id).LogName);
                    return string.Join(", ", logs.ToArray());
                // W3C folders, Syslog, SNMP traps and checks show the inherited text when
                // inherited, and their own folders or state otherwise.
                case 5: return computer.W3CInheritSettings ? Resources.InheritedFromParentGroup : string.Join(", ", computer.W3CFolders.ToArray());
                case 6: return computer.SyslogInheritSettings ? Resources.InheritedFromParentGroup : computer.SyslogProcessEvents ? Resources.Enabled : Resources.Disabled;
                case 7: return computer.SNMPTrapsInheritSettings ? Resources.InheritedFromParentGroup : computer.SNMPTrapsProcessEvents ? Resources.Enabled : Resources.Disabled;
                case 8: return computer.InheritChecks ? Resources.InheritedFromParentGroup : computer.ChecksEnabled ? Resources.Enabled : Resources.Disabled;
                default: return computer.Description;
            }
        }

        private void lvComputers_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            // The item is set before anything can fail, so the list always gets a row, an empty
            // one for an index out of range or an error.
            e.Item = new ListViewItem();
            try
            {
                if (e.ItemIndex >= 0 && e.ItemIndex < computersList.Count)
                {
                    ComputerInfo computer = computersList[e.ItemIndex];
                    e.Item.Text = computer.Name;
                    e.Item.ImageIndex = (int)(computer.Enabled ? PageImages.Computer : PageImages.ComputerDisabled);
                    // Column 0 is the item's own text, so the sub-items start at column 1.
                    for (int column = 1; column < lvComputers.Columns.Count; column++)
                        e.Item.SubItems.Add(GetComputerColumnText(computer, column));
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError(ex.Message);
            }
        }

        /// <summary>
        /// A second click on the sorted column turns the order round.
        /// </summary>
        private void lvComputers_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // For example, with column 2 sorted ascending, a click on 2 gives descending, and a
            // later click on 3 gives ascending.
            sortAscendingComputers = sortColumnIndexComputers != e.Column || !sortAscendingComputers;
            sortColumnIndexComputers = e.Column;
            // The sort choice is kept even when there is no list yet.
            if (computersList == null)
                return;
            computersList.Sort(CompareComputers);
            // A virtual list reads its rows as it redraws, so Refresh shows the new order.
            lvComputers.Refresh();
        }

        private int CompareComputers(ComputerInfo x, ComputerInfo y)
        {
            // Rows compare by their shown text, culture-aware and ignoring case. The state column
            // therefore sorts by its words, not by the flag.
            int result = string.Compare(GetComputerColumnText(x, sortColumnIndexComputers), GetComputerColumnText(y, sortColumnIndexComputers), StringComparison.CurrentCultureIgnoreCase);
            return sortAscendingComputers ? result : -result;
        }

        private bool FindComputer(ComputerInfo computer)
        {
            // Matches names that start with computerToFind, ignoring case, so "web" finds "WEB01".
            return computer.Name.StartsWith(computerToFind, StringComparison.CurrentCultureIgnoreCase);
        }

        private string GetAllComputersColumnText(ComputerDataGroup computer, int column)
        {
            // Column order of lvAllComputers: name, group, licence type and state, with the
            // description for any other index.
            switch (column)
            {
                case 0: return computer.ComputerName;
                case 1: return computer.GroupName;
                case 2: return computer.LicType;
                case 3: return computer.State ? Resources.Enabled : Resources.Disabled;
                default: return computer.Description;
            }
        }

        private int CompareDataGroup(ComputerDataGroup x, ComputerDataGroup y)
        {
            // Sorts the all-computers rows by shown text, in the same way as CompareComputers.
            int result = string.Compare(GetAllComputersColumnText(x, sortColumnIndexAllComputers), GetAllComputersColumnText(y, sortColumnIndexAllComputers), StringComparison.CurrentCultureIgnoreCase);
            return sortAscendingAllComputers ? result : -result;
        }

        private void ClearListHeaderAllComputers()
        {
            // Needs the texts saved by InitEvent, one per column.
            for (int i = 0; i < lvAllComputers.Columns.Count; i++)
                lvAllComputers.Columns[i].Text = allComputersHeaders[i];
        }

        /// <summary>
        /// The sorted column's text ends with an arrow for the order.
        /// </summary>
        private void UpdateListHeaderAllComputers()
        {
            ClearListHeaderAllComputers();
            // The sort index must be a real column, not the starting -1. The mark is a space
            // followed by one symbol for ascending or another for descending.
            lvAllComputers.Columns[sortColumnIndexAllComputers].Text = allComputersHeaders[sortColumnIndexAllComputers] + (sortAscendingAllComputers ? " \u25B2" : " \u25BC");
        }

        /// <summary>
        /// The selected computers of the list on show.
        /// </summary>
        private List<ComputerInfo> GetSelectedComputers()
        {
            List<ComputerInfo> computers = new List<ComputerInfo>();
            if (isMainNodeSelected)
            {
                // All-computers rows hold ids, so each computer is read from the manager. The
                // group list gives its own cached objects.
                foreach (int i in lvAllComputers.SelectedIndices)
                    computers.Add(crmiComputersManager.GetComputerById(listAllComputers[i].ComputerId));
            }
            else
            {
                foreach (int i in lvComputers.SelectedIndices)
                    computers.Add(computersList[i]);
            }
            return computers;
        }

        private void lvComputers_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateActionsList();
        }

        private void lvComputers_Leave(object sender, EventArgs e)
        {
            UpdateActionsList();
        }

        private void lvComputers_DoubleClick(object sender, EventArgs e)
        {
            // A double click edits only when exactly one row is selected, as the action's Enabled
            // state says.
            if (actionEditComputer.Enabled)
                actionEditComputer_LinkClicked(sender, null);
        }

        private void lvComputers_KeyDown(object sender, KeyEventArgs e)
        {
            // The keys call the action handlers without event arguments. Ctrl+A selects every row
            // of lvComputers one by one, from 0 to VirtualListSize - 1.
            if (e.KeyCode == Keys.Delete)
                actionDeleteComputer_LinkClicked(sender, null);
            else if (e.KeyCode == Keys.Enter)
                actionEditComputer_LinkClicked(sender, null);
            else if (e.KeyCode == Keys.A && e.Control)
            {
                for (int i = 0; i < lvComputers.VirtualListSize; i++)
                    lvComputers.SelectedIndices.Add(i);
            }
        }

        private void actionNewComputer_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            menuGroupNewComputer_Click(sender, e);
        }

        /// <summary>
        /// The new computer wizard for the selected group, or the new server wizard for the
        /// selected database server group. The added computers are scanned at once.
        /// </summary>
        private void menuGroupNewComputer_Click(object sender, EventArgs e)
        {
            TreeNode node = navGroups.SelectedNode;
            // Roots hold no items, so only a group node opens a wizard.
            if (node == null || node.Parent == null)
                return;
            if (node.Tag is ComputerGroupInfo)
            {
                ComputerGroupInfo group = (ComputerGroupInfo)node.Tag;
                DlgNewComputerWizard.CrmiComputersManager = crmiComputersManager;
                DlgNewComputerWizard.GroupId = group.Id;
                DlgNewComputerWizard.IsReadOnly = !CanWrite;
                // A read-only user still gets the wizard, in read-only form, and IsLimited is
                // always false from here.
                DlgNewComputerWizard.IsLimited = false;
                if (DlgNewComputerWizard.ShowDialog(this) != DialogResult.OK)
                    return;
                NotifyComputerListChange();
                // The new ids are written as reset requests so that the service scans them at
                // once. If the file cannot be written, a warning is logged and the computers wait
                // for the service's next round. The list is rebuilt either way.
                if (DlgNewComputerWizard.ComputersIds.Count > 0 && !WriteResetFile(DlgNewComputerWizard.ComputersIds, true))
                    LANDETROLog.LogWarning("The new computers are scanned on the service's next round");
                BuildComputersList(group);
            }
            else
            {
                SQLGroupInfo group = (SQLGroupInfo)node.Tag;
                // The wizard gets the settings and the group. The page then saves the settings,
                // audits the added names to the log and the database, and updates the group's
                // count.
                DlgNewSQLServerWizard.Settings = sqlServerSettings;
                DlgNewSQLServerWizard.Group = group;
                DlgNewSQLServerWizard.IsReadOnly = !CanWrite;
                if (DlgNewSQLServerWizard.ShowDialog(this) != DialogResult.OK)
                    return;
                SQLServerAuditSettingsMgr.SaveSettings(sqlServerSettings);
                string names = string.Join(", ", DlgNewSQLServerWizard.Servers.ToArray());
                EventsManagerAudit.Audit.LogInfo(Resources.AuditAddSqlServer, names);
                EventsManagerAudit.Audit.LogInfoDB((int)EventsManagerAudit.EventType.Add, string.Format(Resources.AuditAddSqlServer, names));
                node.Text = group.Name + "(" + group.Servers.Count + ")";
                BuildSQLServersList(group);
            }
        }

        private void actionEditComputer_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // In database mode, the all-servers view edits through EditSqlAllView. A group view
            // edits its single selected server, with the group passed along.
            if (cbGroupType.SelectedIndex == 1)
            {
                if (isMainNodeSqlSelected)
                    EditSqlAllView();
                else if (lvDatabaseServers.SelectedIndices.Count == 1)
                {
                    DlgSQLServerProperties.Group = navGroups.SelectedNode.Tag as SQLGroupInfo;
                    DlgSQLServerProperties.Initialize(false, !CanWrite, sqlServersList[lvDatabaseServers.SelectedIndices[0]]);
                    DlgSQLServerProperties.ShowDialog(this);
                }
            }
            else if (isMainNodeSelected)
                EditComputerAllView();
            else if (lvComputers.SelectedIndices.Count == 1)
            {
                int index = lvComputers.SelectedIndices[0];
                // The dialog gets a fresh copy. The two licence flags are unboxed from shared
                // objects, so they must have been published as booleans before an edit.
                ComputerInfo computer = crmiComputersManager.GetComputerById(computersList[index].Id);
                DlgComputerProperties.Initialize(false, !CanWrite, computer);
                DlgComputerProperties.IsSyslogsEnable = (bool)Framework.GetSharedObject("licHasSyslog");
                DlgComputerProperties.IsW3CEnabled = (bool)Framework.GetSharedObject("licHasW3C");
                DlgComputerProperties.IsUnderServerProfile = IsEventSourceUnderServerProfile(computer);
                DlgComputerProperties.ShowDialog(this);
                // The row is read again after the dialog, and the old copy is kept when the
                // computer is no longer found.
                computersList[index] = crmiComputersManager.GetComputerById(computer.Id) ?? computer;
                lvComputers.Refresh();
                if (DlgComputerProperties.CustomLogAdded)
                    Framework.SendRequest(ID, "idWinBrowser", "refreshCustomLogs", false, null);
            }
        }

        private void menuComputerProperties_Click(object sender, EventArgs e)
        {
            actionEditComputer_LinkClicked(sender, null);
        }

        private void EditSqlAllView()
        {
            if (lvAllSqlServers.SelectedIndices.Count != 1)
                return;
            // The row holds only the server's id, so its group is searched for across all groups,
            // and the first group holding it is used.
            SqlServerDataGroup row = listAllSqlServers[lvAllSqlServers.SelectedIndices[0]];
            foreach (SQLGroupInfo group in sqlServerSettings.Groups)
            {
                SQLServerInfo server = group.Servers.Find(s => s.Id == row.ComputerId);
                if (server == null)
                    continue;
                DlgSQLServerProperties.Group = group;
                DlgSQLServerProperties.Initialize(false, !CanWrite, server);
                DlgSQLServerProperties.ShowDialog(this);
                // Only the row's state is copied back, so an enable or a disable shows without
                // rebuilding the list.
                row.State = server.Enabled;
                lvAllSqlServers.Refresh();
                return;
            }
        }

        private void actionDeleteComputer_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Without write rights, the delete does nothing and says nothing.
            if (!CanWrite)
                return;
            if (cbGroupType.SelectedIndex == 1)
            {
                DeleteSQLServer();
                return;
            }
            List<ComputerInfo> computers = GetSelectedComputers();
            // The delete stops here when nothing is selected or a delete is still running.
            // Otherwise the worker gets the list of computers.
            if (computers.Count == 0 || backgroundWorkerDeleteComputers.IsBusy)
                return;
            if (MsgBox.Show(Resources.DeleteComputersQuestion, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            // The navigation is disabled, the wait cursor shown and the list's layout suspended
            // before the worker starts.
            navigationControl.Enabled = false;
            UseWaitCursor = true;
            (isMainNodeSelected ? lvAllComputers : lvComputers).SuspendLayout();
            Framework.SetStatusBar(Resources.DeletingComputers, 0, false);
            backgroundWorkerDeleteComputers.RunWorkerAsync(computers);
        }

        private void menuComputerDelete_Click(object sender, EventArgs e)
        {
            actionDeleteComputer_LinkClicked(sender, null);
        }

        /// <summary>
        /// Deletes the selected SQL Server or Oracle servers after asking.
        /// </summary>
        private void DeleteSQLServer()
        {
            List<Guid> ids = new List<Guid>();
            // The ids come from the list on show: the all-servers rows or the group's servers.
            if (isMainNodeSqlSelected)
                foreach (int i in lvAllSqlServers.SelectedIndices)
                    ids.Add(listAllSqlServers[i].ComputerId);
            else
                foreach (int i in lvDatabaseServers.SelectedIndices)
                    ids.Add(sqlServersList[i].Id);
            if (ids.Count == 0)
                return;
            TreeNode node = navGroups.SelectedNode;
            // The question names Oracle or SQL Server servers, as the selected node's root
            // decides.
            bool oracle = node != null && (node.Parent == null ? node.Index : node.Parent.Index) == 1;
            if (MsgBox.Show(oracle ? Resources.DeleteOracleServerQuestion : Resources.DeleteSQLServerQuestion, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            List<string> names = new List<string>();
            foreach (SQLGroupInfo group in sqlServerSettings.Groups)
            {
                // The names are gathered before removal for the audit, and the ids are removed
                // from every group.
                foreach (SQLServerInfo server in group.Servers.FindAll(s => ids.Contains(s.Id)))
                    names.Add(server.Name);
                group.Servers.RemoveAll(s => ids.Contains(s.Id));
            }
            SQLServerAuditSettingsMgr.SaveSettings(sqlServerSettings);
            string deleted = string.Join(", ", names.ToArray());
            EventsManagerAudit.Audit.LogInfo(Resources.AuditDeleteSqlServer, deleted);
            EventsManagerAudit.Audit.LogInfoDB((int)EventsManagerAudit.EventType.Delete, string.Format(Resources.AuditDeleteSqlServer, deleted));
            // The tree is rebuilt so that the group counts follow.
            BuildDatabaseServersGroupsTree();
        }

        /// <summary>
        /// Enable and Enable all of the computers' menu: the selected or all computers or servers
        /// of the list.
        /// </summary>
        private void menuComputerEnable_Click(object sender, EventArgs e)
        {
            // The sender tells Enable from Enable all. Disable below works the same way.
            SetSelectedEnabled(true, sender == menuComputerEnableAll);
        }

        private void menuComputerDisable_Click(object sender, EventArgs e)
        {
            SetSelectedEnabled(false, sender == menuComputerDisableAll);
        }

        private void SetSelectedEnabled(bool enable, bool all)
        {
            if (!CanWrite)
                return;
            ListView list = VisibleList;
            List<int> indexes = new List<int>();
            // For example, with 5 rows and rows 1 and 3 selected, the indexes are 1 and 3. With
            // all set, they are 0 to 4.
            for (int i = 0; i < list.VirtualListSize; i++)
                if (all || list.SelectedIndices.Contains(i))
                    indexes.Add(i);
            if (cbGroupType.SelectedIndex == 1)
            {
                foreach (int i in indexes)
                {
                    SQLServerInfo server = sqlServersList[i];
                    server.Enabled = enable;
                    EventsManagerAudit.Audit.LogInfo(Resources.AuditSqlServerStateChanged, server.Name);
                }
                // Database servers change in place, and the settings are saved once. Each computer
                // is saved by itself, and the group counts and change stamp follow.
                SQLServerAuditSettingsMgr.SaveSettings(sqlServerSettings);
            }
            else
            {
                foreach (int i in indexes)
                {
                    ComputerInfo computer = computersList[i];
                    computer.Enabled = enable;
                    crmiComputersManager.UpdateComputer(computer);
                    EventsManagerAudit.Audit.LogInfo(Resources.AuditComputerStateChanged, computer.Name);
                }
                NotifyComputerListChange();
            }
            list.Refresh();
        }

        private void contextMenuComputers_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bool computers = cbGroupType.SelectedIndex != 1;
            ListView list = VisibleList;
            int selected = list.SelectedIndices.Count;
            TreeNode node = navGroups.SelectedNode;
            // The single-item entries need one selected row and the others at least one, and the
            // writing entries also need CanWrite.
            menuComputerEnable.Enabled = menuComputerDisable.Enabled = CanWrite && selected > 0;
            menuComputerEnableAll.Enabled = menuComputerDisableAll.Enabled = CanWrite && list.VirtualListSize > 0;
            menuComputerInheritLicensingType.Visible = computers;
            menuComputerInheritLicensingType.Enabled = CanWrite && selected > 0;
            menuComputerExcludeSync.Visible = computers;
            menuComputerExcludeSync.Enabled = CanWrite && selected > 0;
            menuComputerDelete.Enabled = CanWrite && selected > 0;
            menuComputerScanOptions.Visible = computers;
            menuComputerScanOptions.Enabled = selected > 0;
            menuComputerReport.Enabled = selected == 1;
            menuComputerProperties.Enabled = selected == 1;
            // A new computer needs a group node, not a root.
            menuComputerAddNewComputer.Enabled = CanWrite && node != null && node.Parent != null;
        }

        #endregion

        #region Database servers

        private string GetSQLServerDatabaseNames(SQLServerInfo server)
        {
            List<string> databases = server.Databases;
            // A server that inherits uses the databases of the group found by its name, or its own
            // when no group is found. An empty list shows "*", and databases A and B show "A, B".
            if (server.InheritSettings)
            {
                SQLGroupInfo group = sqlServerSettings.LookupGroupByServerName(server.Name);
                databases = group != null ? group.Databases : databases;
            }
            return databases.Count == 0 ? "*" : string.Join(", ", databases.ToArray());
        }

        /// <summary>
        /// What is done with the server's audit records: archived only or processed.
        /// </summary>
        private string GetSQLServerColumnText(SQLServerInfo server)
        {
            // Inheritance uses the same group lookup as the database names.
            bool archiveAll = server.ArchiveAll;
            if (server.InheritSettings)
            {
                SQLGroupInfo group = sqlServerSettings.LookupGroupByServerName(server.Name);
                archiveAll = group != null ? group.ArchiveAll : archiveAll;
            }
            return archiveAll ? Resources.ArchiveAll : Resources.LogsProcessing;
        }

        private string GetSQLServerText(SQLServerInfo server, int column)
        {
            // Column order of lvDatabaseServers. Column 5 and any above it show the archive mode.
            switch (column)
            {
                case 0: return server.Name;
                case 1: return server.Enabled ? Resources.Enabled : Resources.Disabled;
                case 2: return server.InheritCredentials ? Resources.InheritedFromParentGroup : server.SQLServerAuth ? Resources.SQLServerAuth : Resources.WinAuth;
                case 3: return server.InheritSettings ? Resources.InheritedFromParentGroup : Resources.SpecifiedServer;
                case 4: return GetSQLServerDatabaseNames(server);
                default: return GetSQLServerColumnText(server);
            }
        }

        private void lvDatabaseServers_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Same sort rules as lvComputers_ColumnClick, applied to the group's servers.
            sortAscendingDatabaseServers = sortColumnIndexDatabaseServers != e.Column || !sortAscendingDatabaseServers;
            sortColumnIndexDatabaseServers = e.Column;
            if (sqlServersList == null)
                return;
            sqlServersList.Sort(CompareSQLServers);
            lvDatabaseServers.Refresh();
        }

        private int CompareSQLServers(SQLServerInfo x, SQLServerInfo y)
        {
            int result = string.Compare(GetSQLServerText(x, sortColumnIndexDatabaseServers), GetSQLServerText(y, sortColumnIndexDatabaseServers), StringComparison.CurrentCultureIgnoreCase);
            return sortAscendingDatabaseServers ? result : -result;
        }

        /// <summary>
        /// The servers of all groups of a kind sort by a clicked column as the other lists do.
        /// </summary>
        private void lvAllSqlServers_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            sortAscendingAllSqlServers = sortColumnIndexAllSqlServers != e.Column || !sortAscendingAllSqlServers;
            sortColumnIndexAllSqlServers = e.Column;
            // The rows are sorted in place by the clicked column's shown text, and the list is
            // redrawn.
            listAllSqlServers.Sort(delegate(SqlServerDataGroup x, SqlServerDataGroup y)
            {
                int result = string.Compare(GetAllSqlServersText(x, e.Column), GetAllSqlServersText(y, e.Column), StringComparison.CurrentCultureIgnoreCase);
                return sortAscendingAllSqlServers ? result : -result;
            });
            lvAllSqlServers.Refresh();
        }

        private string GetAllSqlServersText(SqlServerDataGroup server, int column)
        {
            switch (column)
            {
                case 0: return server.ServerName;
                case 1: return server.GroupName;
                // Column 2 names the server type. Column 3 and any above it show the state.
                case 2: return server.Type == SQLType.SqlServer ? Resources.MicrosoftSqlServerString : Resources.OracleServerString;
                default: return server.State ? Resources.Enabled : Resources.Disabled;
            }
        }

        private bool FindSQLServer(SQLServerInfo server)
        {
            // Prefix match on sqlServerToFind, ignoring case.
            return server.Name.StartsWith(sqlServerToFind, StringComparison.CurrentCultureIgnoreCase);
        }

        #endregion

        #region Drag and drop

        private void navGroups_TreeDragEnter(object sender, DragEventArgs e)
        {
            // Computers are dragged as a List<Guid> of ids, and database servers as a List<int> of
            // indexes into sqlServersList. Nothing else can be dropped.
            e.Effect = e.Data.GetDataPresent(typeof(List<Guid>)) || e.Data.GetDataPresent(typeof(List<int>)) ? DragDropEffects.Move : DragDropEffects.None;
        }

        /// <summary>
        /// The group under the mouse, when the dragged computers or servers can go there.
        /// </summary>
        private TreeNode GetDropGroupNode(DragEventArgs e)
        {
            // Drag coordinates are screen points, so they are converted to the tree's coordinates
            // before the hit test.
            TreeViewHitTestInfo hit = navGroups.TreeHitTest(navGroups.TreePointToClient(new Point(e.X, e.Y)));
            TreeNode node = hit.Node;
            // No drop is allowed on a root, on the group being shown, or by a user who cannot
            // write.
            if (node == null || node.Parent == null || node == navGroups.SelectedNode || !CanWrite)
                return null;
            if (e.Data.GetDataPresent(typeof(List<Guid>)) && node.Tag is ComputerGroupInfo)
                return node;
            // Servers only move between groups of one type, SQL Server to SQL Server or Oracle to
            // Oracle, and only from a selected database server group.
            if (e.Data.GetDataPresent(typeof(List<int>)) && node.Tag is SQLGroupInfo && navGroups.SelectedNode.Tag is SQLGroupInfo
                && ((SQLGroupInfo)node.Tag).SqlServerType == ((SQLGroupInfo)navGroups.SelectedNode.Tag).SqlServerType)
                return node;
            return null;
        }

        private void navGroups_TreeDragOver(object sender, DragEventArgs e)
        {
            TreeNode node = GetDropGroupNode(e);
            // The node marked before gets the tree's colour back before the new one is marked.
            if (dragOverNode != null && dragOverNode != node)
                dragOverNode.BackColor = navGroups.BackColor;
            dragOverNode = node;
            if (node != null)
                node.BackColor = SystemColors.Highlight;
            e.Effect = node != null ? DragDropEffects.Move : DragDropEffects.None;
        }

        private void navGroups_TreeDragLeave(object sender, EventArgs e)
        {
            if (dragOverNode != null)
                dragOverNode.BackColor = navGroups.BackColor;
            dragOverNode = null;
        }

        /// <summary>
        /// Moves the dragged computers or servers to the group they are dropped on. Computers that
        /// take their licence type from the group must fit the licence in the new group's type.
        /// </summary>
        private void navGroups_TreeDragDrop(object sender, DragEventArgs e)
        {
            // The mark is cleared first, and the target is checked again, as during drag over.
            navGroups_TreeDragLeave(sender, e);
            TreeNode target = GetDropGroupNode(e);
            if (target == null)
                return;
            if (target.Tag is ComputerGroupInfo)
            {
                ComputerGroupInfo group = crmiComputersManager.GetGroup(((ComputerGroupInfo)target.Tag).Id);
                List<ComputerInfo> computers = new List<ComputerInfo>();
                // Each dragged id is read again from the manager before the licence check.
                foreach (Guid id in (List<Guid>)e.Data.GetData(typeof(List<Guid>)))
                    computers.Add(crmiComputersManager.GetComputerById(id));
                if (!CanMoveComputers(computers, group))
                    return;
                foreach (ComputerInfo computer in computers)
                {
                    computer.GroupId = group.Id;
                    crmiComputersManager.UpdateComputer(computer);
                    EventsManagerAudit.Audit.LogInfo(Resources.AuditMoveComputer, computer.Name + " -> " + group.Name);
                }
                NotifyComputerListChange();
                // The shown group is rebuilt, so the moved computers leave its list.
                BuildComputersList(navGroups.SelectedNode.Tag as ComputerGroupInfo);
            }
            else
            {
                SQLGroupInfo source = (SQLGroupInfo)navGroups.SelectedNode.Tag;
                SQLGroupInfo group = (SQLGroupInfo)target.Tag;
                List<SQLServerInfo> servers = new List<SQLServerInfo>();
                // The indexes refer to sqlServersList as it was when the drag started, so that
                // list must not change in between.
                foreach (int i in (List<int>)e.Data.GetData(typeof(List<int>)))
                    servers.Add(sqlServersList[i]);
                foreach (SQLServerInfo server in servers)
                {
                    // The server objects move from one group to the other in the settings, which
                    // are saved once, and both nodes' counts are updated.
                    source.Servers.Remove(server);
                    group.Servers.Add(server);
                    EventsManagerAudit.Audit.LogInfo(Resources.AuditMoveSqlServer, server.Name + " -> " + group.Name);
                }
                SQLServerAuditSettingsMgr.SaveSettings(sqlServerSettings);
                navGroups.SelectedNode.Text = source.Name + "(" + source.Servers.Count + ")";
                target.Text = group.Name + "(" + group.Servers.Count + ")";
                BuildSQLServersList(source);
            }
        }

        /// <summary>
        /// Computers that inherit their licence type change it with their group: more servers or
        /// workstations must fit the licence, and a SQL Server host stays a server.
        /// </summary>
        private bool CanMoveComputers(List<ComputerInfo> computers, ComputerGroupInfo target)
        {
            int changing = 0;
            foreach (ComputerInfo computer in computers)
            {
                // A computer changes nothing here when it does not inherit its type, when the low
                // 16 bits of its functional type equal ComputerTypes.IsServer, or when its group
                // already matches the target's server flag.
                if (!computer.InheritIsServer || computer.MachineFunctionalType % 0x10000 == ComputerTypes.IsServer
                    || IsEventSourceUnderServerProfile(computer) == target.IsServer)
                    continue;
                // One computer with SQL Server settings going to a workstation group refuses the
                // whole move.
                if (!target.IsServer && HasSqlServerSettings(computer))
                {
                    MsgBox.Show(Resources.LicenseGroupAlreadySql, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
                changing++;
            }
            if (changing == 0)
                return true;
            General.LicenseValidator validator = new General.LicenseValidator(new Licensing().LicenseKey);
            // For example, 8 servers with 3 changing and 10 allowed give 8 + 3 - 10 = 1, so the
            // move is refused with 1 in the message. A result of 0 or less lets the move through.
            int exceed = target.IsServer ? ComputerTypes.ServersCount + changing - validator.ServersAllowed
                : ComputerTypes.WorkstationsCount + changing - validator.WorkstationsAllowed;
            if (exceed > 0)
            {
                MsgBox.Show(string.Format(target.IsServer ? Resources.LicenseGroupSvrExceed : Resources.LicenseGroupWksExceed, exceed), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            return true;
        }

        #endregion

        #region Scanning

        private void ScanNowComputers()
        {
            ScanComputers(GetSelectedComputers(), false);
        }

        private void ResetAndScanNowComputers()
        {
            ScanComputers(GetSelectedComputers(), true);
        }

        private void ScanComputers(List<ComputerInfo> computers, bool reset)
        {
            // No audit is written when there is nothing to scan or the requests could not be
            // written.
            List<Guid> ids = computers.ConvertAll(c => c.Id);
            if (ids.Count == 0 || !WriteResetFile(ids, reset))
                return;
            foreach (ComputerInfo computer in computers)
                EventsManagerAudit.Audit.LogInfo(reset ? Resources.AuditResetAndScanNowComputer : Resources.AuditScanNowComputer, computer.Name);
        }

        /// <summary>
        /// Asks for a scan of the group's computers (all computers for none); reset first forgets
        /// what was read from them.
        /// </summary>
        private void ScanNow(ComputerGroupInfo group, bool reset)
        {
            // A null group scans every computer.
            ScanComputers(group == null ? crmiComputersManager.GetAllComputers() : crmiComputersManager.GetComputers(group.Id), reset);
        }

        /// <summary>
        /// Adds the computers to Data\reset.dat, the scan requests the service takes (and deletes):
        /// one line "computer id;1" (reset the scan state, then scan) or "computer id;0" (scan
        /// now) each. False when the file can't be written now.
        /// </summary>
        private bool WriteResetFile(List<Guid> computerIds, bool reset)
        {
            // For example, two ids with reset false append two lines, each ending in ";0", after
            // any requests the file already holds.
            List<string> lines = computerIds.ConvertAll(id => id + ";" + (reset ? "1" : "0"));
            // The configuration mutex is held while appending and released in finally. Only an
            // IOException becomes false, and other exceptions pass on after the release.
            ConfigMgr.CfgMutex.WaitOne();
            try
            {
                File.AppendAllLines(Config.DataFolder + "\\reset.dat", lines);
                return true;
            }
            catch (IOException ex)
            {
                LANDETROLog.LogWarning("Cannot write the scan requests: {0}", ex.Message);
                return false;
            }
            finally
            {
                ConfigMgr.CfgMutex.Release();
            }
        }

        #endregion

        #region Network search and updates

        /// <summary>
        /// The network search, for the selected group when one is selected.
        /// </summary>
        private void StartNetworkSearch()
        {
            TreeNode node = navGroups.SelectedNode;
            // Without a selected computer group, the dialog gets Guid.Empty as the group id.
            DlgNewNetworkScan.GroupId = node != null && node.Tag is ComputerGroupInfo ? ((ComputerGroupInfo)node.Tag).Id : Guid.Empty;
            actionLinkNetworkSearch_LinkClicked(this, null);
        }

        /// <summary>
        /// Shows in the console's note bar that updates were installed or are missing, as the
        /// auto-update options ask.
        /// </summary>
        private void timerCheckForUpdates_Tick(object sender, EventArgs e)
        {
            // The timer keeps ticking until the page has a framework.
            if (Framework == null)
                return;
            // Stopped at the first tick with a framework, so the check runs once.
            timerCheckForUpdates.Stop();
            updateConfiguration = commonOp.LoadAutoUpdateConfiguration(config.UpdateConfigFilePath);
            if (updateConfiguration == null || !updateConfiguration.ShowMessagesInTheApplication)
                return;
            if (updateConfiguration.UpdatesInstalled)
            {
                Framework.ShowBottomNoteBar(Resources.BottomNoteUpdatesInstalled, BottomNoteType.Information, null);
                // The installed flag is cleared and saved, so that note shows once. Missing
                // updates are reported only when no installed note was shown.
                updateConfiguration.UpdatesInstalled = false;
                commonOp.SaveAutoUpdateConfiguration(config.UpdateConfigFilePath, updateConfiguration);
            }
            else if (File.Exists(config.UpdatesMissingFilePath)
                && commonOp.LoadMissingUpdates(config.UpdatesMissingFilePath, new List<UpdaterLib.ESMUpdatePackage>()).Count > 0)
                Framework.ShowBottomNoteBar(Resources.BottomNoteMissingPatches, BottomNoteType.Warning, null);
        }

        #endregion
    }
}
