/*
 * Main page for monitoring checks. The left side holds a folder tree with a filter box, task
 * panels and help. The right side holds a list of the selected folder's items, with a dashboard
 * below it. The page keeps the shared state that the tree, list and commands read: the focused
 * control, the tree's selected folder and the list selection. Each of those setters calls
 * SelectedItemsChanged, which rebuilds the header and pushes texts and states to the commands.
 * Action links run commands on the current selection, and static members expose the framework and
 * the login's rights without a page reference.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Aga.Controls.Tree;
using CommonUtils;
using CommonUtils.Panels;
using CalvaTro;
using Ex = landetro.NSM.Ex;
using landetro.NSM.WinForms;
using CalvaTro.UI;
using CalvaTro.UI_Controls;
using landetro.NSM.WinForms.Commands;
using landetro.NSM.CheckScheduler_DashboardCollector;
using Images = landetro.NSM.WinForms.Images;
using WFEx = landetro.NSM.WFEx;
using selmcrmi.Authentication;
using Aga.Controls;
using Aga.Controls.Tree.NodeControls;
using System.Data.SqlServerCe;
using System.Data.Common;

namespace landetro.NSM.WinForms._MainPage
{
    /// <summary>
    /// ToolboxItem(false) keeps the page out of the designer toolbox.
    /// </summary>
    [CalvaTro.Page]
    [ToolboxItem(false)]
    public class MonitoringMainPageNew : PageControl
    {
        /// <summary>
        /// Both are created once in the constructor and never replaced.
        /// </summary>
        public MonitoringTree TreeControl { get; private set; }
        public MonitoringListView ListViewControl { get; private set; }
        private IContainer components;
        /// <summary>
        /// Public and static: OnLoad sets it, Dispose clears it, and UserRight reads it. The
        /// new-check wizard reaches the rights through UserRight.
        /// </summary>
        public static UserRightsPolicy __userRightsPolicy;

        /// <summary>
        /// Items that are not folders go to the list view; folders go to the tree under
        /// parentFolder. parentFolder is null when parent is not a folder. Other operation values
        /// are ignored.
        /// </summary>
        public void RaiseNodesNotification(landetro.NSM.Properties.AllProperties parent, landetro.NSM.Properties.AllProperties item, NodeOperationTypes operation)
        {
            // Both casts use as, so a non-folder item or parent becomes null instead of throwing.
            var parentFolder = parent as landetro.NSM.Properties.FolderAllProperties;
            var node = item as landetro.NSM.Properties.FolderAllProperties;

            switch (operation)
            {
                case NodeOperationTypes.Added:

                    if (node == null) //add to listviev
                        ListViewControl.AddItem(item, select: true);
                    else //add to tree 
                        TreeControl.AddItem(parentFolder, node);

                    break;
                case NodeOperationTypes.Removed:

                    if (node == null) //removeFromList
                        ListViewControl.RemoveItem(item);
                    else //removefromTree
                        TreeControl.RemoveItem(node);

                    break;
            }
        }

        /// <summary>
        /// Created during field initialization, before the constructor body runs.
        /// GetBindCommandToActionLink looks commands up here by Guid.
        /// </summary>
        public readonly NewCommands Commands = new NewCommands();

        /// <summary>
        /// Order matters here. Commands must exist before FocusedControl is set, because that
        /// setter calls SelectedItemsChanged, which uses Commands.
        /// </summary>
        public MonitoringMainPageNew()
        {
            InitializeComponent();

            Commands.CreateCommands(this);

            TreeControl = new MonitoringTree(this);
            TreeControl.Dock = DockStyle.Fill;
            treePaceHolder.Controls.Add(TreeControl);

            //default 
            FocusedControl = TreeControl;

            // The list is created after the focus is set, so that first SelectedItemsChanged
            // compares TreeControl with a null ListViewControl and takes the tree branch.
            // GlobalAllSelectedItem is then { null }, and the commands get a null single item.
            ListViewControl = new MonitoringListView(this);
            ListViewControl.Dock = DockStyle.Fill;
            listViewPlaceHolder.Controls.Add(ListViewControl);

            // The dashboard of the checks' results, under the list.
            panelPageContent.Controls.Add(new Splitter { Dock = DockStyle.Bottom });
            // Both controls dock Bottom. WinForms docks the later-added dashboard first, so it
            // sits on the bottom edge with the splitter just above it.
            panelPageContent.Controls.Add(new UIs.NSMDashboard { Dock = DockStyle.Bottom, Height = 260 });

            // SelectedItemsChanged later resets the header to this same resized image whenever the
            // list is not the focused control with a selection.
            pageHeader.ImageMain = WFEx.ResizeBitmap(Images.large_folder2, 32, 32);
        }

        /// <summary>
        /// Set by OnLoad from the page's Framework; it stays null until a page has loaded.
        /// </summary>
        public static IFramework FrameworkApp { get; private set; }
        /// <summary>
        /// Returns default(Rights) until OnLoad has fetched the policy, and again after Dispose
        /// clears it.
        /// </summary>
        public static Rights UserRight
        {
            get
            {
                // With no policy the result is the zero value of Rights.
                var userRight = default(Rights);

                if (__userRightsPolicy != null)
                    userRight = __userRightsPolicy.GetRightPolicy("Configuration.ActiveMonitoring");

                return userRight;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The policy field is static and shared, so disposing any instance clears it for
                // every page until the next OnLoad.
                __userRightsPolicy = null;

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Folder

        /// <summary>
        /// A folder passes the filter if its own name contains the filter text, ignoring case, or
        /// if any descendant folder does. An empty filter matches every folder. Non-folder children
        /// are never tested. Example: with filter "db", folder "Servers" containing folder "DB01"
        /// passes.
        /// </summary>
        public bool CanAddFolder(landetro.NSM.Properties.FolderAllProperties folder)
        {
            if (folder == null)
                return false;

            // get folder name 
            var folderName = folder.GeneralPropeties.Name ?? string.Empty;
            // The text box is read on every call, so each recursive call tests against the same
            // current text. Both sides are lowered with the current culture.
            var filterString = filterTextBox.Text;

            // filter by folder name
            if (folderName.ToLower().Contains(filterString.ToLower()))
                return true;

            foreach (var child in folder.Children)
            {
                var childFolder = child as landetro.NSM.Properties.FolderAllProperties;

                if (childFolder == null) continue;

                // The search is depth-first and stops at the first matching descendant.
                if (CanAddFolder(childFolder) == true)
                    return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Compared by reference with ListViewControl to decide whether the list selection or the
        /// tree folder counts.
        /// </summary>
        private Control _focusedControl;

        /// <summary>
        /// Every assignment, even of the same control, rebuilds the header and the commands.
        /// </summary>
        public Control FocusedControl
        {
            get { return _focusedControl; }
            set
            {
                _focusedControl = value;
                SelectedItemsChanged();
            }
        }

        public landetro.NSM.Properties.FolderAllProperties TreeSelectedFolder
        {
            get { return _treeSelectedFolder; }
            set
            {
                // The list is repopulated before the header refresh, so the refresh sees the new
                // folder's contents.
                _treeSelectedFolder = value;
                // PopulateList runs on every assignment, even when the same folder is assigned
                // again.
                ListViewControl.PopulateList();
                SelectedItemsChanged();
            }
        }

        /// <summary>
        /// Rebuilds the header and the command texts and states from the current focus and
        /// selection. It runs whenever the focus, the tree folder or the list selection changes.
        /// </summary>
        public void SelectedItemsChanged()
        {
            var singleTitle = Ex.Translate("Nothing selected");
            var singleDesc = string.Empty;

            var icon = WFEx.ResizeBitmap(Images.large_folder2, 32, 32);

            // By default the header shows the selected tree folder. List-view details replace it
            // only when the list has focus and something is selected.
            if (TreeSelectedFolder != null)
            {
                var treeProperties = TreeSelectedFolder.GeneralPropeties;
                singleTitle = treeProperties.Name;
                singleDesc = treeProperties.Description;
            }
            
            // Example: with the tree focused on folder F, the header shows F's name, F's
            // description and the folder icon. With the list focused and two items selected, it
            // keeps F's name, shows "Multiple selections" and uses the checks icon.
            if (FocusedControl == ListViewControl && ListViewSelectedItems.Length > 0)
            {
                icon = Images._32_Monitoring_checks;

                if (ListViewSelectedItems.Length == 1)
                {
                    var selectedItem = ListViewSelectedItems[0];

                    // A null entry in the list selection keeps the folder's title and description,
                    // while the icon still changes.
                    if (selectedItem != null)
                    {
                        singleTitle = selectedItem.GeneralPropeties.Name;
                        singleDesc = selectedItem.GeneralPropeties.Description;
                    }
                }
                else
                {
                    singleDesc = Ex.Translate("Multiple selections");
                }
            }

            pageHeader.Title = singleTitle;
            pageHeader.Description = singleDesc;
            pageHeader.ImageMain = icon;

            landetro.NSM.Properties.AllProperties singleSelectedItem = null;
            // A single item is passed for command texts only when exactly one item is selected.
            // With tree focus, that item can be null when no folder is selected.
            if (GlobalAllSelectedItem.Length == 1)
                singleSelectedItem = GlobalAllSelectedItem[0];

            // SetTexts gets the single item or null. SetVisibleOrEnable gets the whole selection,
            // which under tree focus may be { null }.
            Commands.SetTexts(FocusedControl, singleSelectedItem);
            Commands.SetVisibleOrEnable(FocusedControl, GlobalAllSelectedItem);
        }

        private landetro.NSM.Properties.AllProperties[] _listViewSelectedItems;
        /// <summary>
        /// Assigned only through TreeSelectedFolder, so the list and the header always follow a
        /// change.
        /// </summary>
        private landetro.NSM.Properties.FolderAllProperties _treeSelectedFolder = null;
        private Splitter splitter1;
        private NavigationPanel treeNavigationPanel;
        /// <summary>
        /// Hosts the MonitoringTree added in the constructor.
        /// </summary>
        private Panel treePaceHolder;
        private TreeColumn nameTreeColumn;
        private TreeColumn descriptionTreeColumn;
        private NavigationPanel navFilter;
        private TextBox filterTextBox;
        private LinkLabel resetSearch;
        private HeaderPanelBorder headerPanelBorder;
        /// <summary>
        /// Hosts the MonitoringListView, docked Fill below the page header.
        /// </summary>
        private Panel listViewPlaceHolder;
        private PageHeader pageHeader;
        private ActionsNavigationPanelEx helpPanel;
        private Splitter splitter4;
        private ActionsNavigationPanel actionsPanel;
        private Splitter splitter3;
        private ActionsNavigationPanel commonTaksPanel;
        private Splitter splitter2;
        private Splitter splitter5;
        private Panel panel1;
        /// <summary>
        /// Its click starts ActiveMonitorSheduler.Instance directly from the page.
        /// </summary>
        private Button startButton;

        public landetro.NSM.Properties.AllProperties[] ListViewSelectedItems
        {
            // Never returns null; if nothing has been assigned, it returns an empty array.
            get { return _listViewSelectedItems ?? new landetro.NSM.Properties.AllProperties[0]; }
            // Assigning runs SelectedItemsChanged, so the header and the commands follow the list.
            set
            {
                _listViewSelectedItems = value;
                SelectedItemsChanged();
            }
        }

        /// <summary>
        /// Get all selected item independently if nodes are selected in treeview or listview
        /// </summary>
        public landetro.NSM.Properties.AllProperties[] GlobalAllSelectedItem
        {
            get
            {
                var list = new System.Collections.Generic.List<landetro.NSM.Properties.AllProperties>();

                // With tree focus the result always has exactly one element, which is null when no
                // folder is selected.
                if (FocusedControl == ListViewControl) // get what is selected in listview
                    list.AddRange(ListViewSelectedItems);
                else list.Add(TreeSelectedFolder);

                // A new array is built on each read, so callers can keep or change it without
                // affecting the page.
                return list.ToArray();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The framework and the rights policy are stored in static members so that other code
            // can read them without a page reference. The last page loaded wins.
            FrameworkApp = Framework;
            // Becomes null if the shared object is missing or of another type; UserRight then
            // falls back to the default.
            __userRightsPolicy = FrameworkApp.GetSharedObject("loginUserRightsPolicy") as UserRightsPolicy;

            // This is the same minimum size InitializeComponent sets, applied again at load.
            pageHeader.MinimumSize = new Size(100, 70);

            // The Start button stays visible only when the machine name matches this value,
            // compared case-insensitively; on every other machine it is hidden at load.
            if (string.Compare(Environment.MachineName, "DEVBOX01", ignoreCase: true) != 0)
                startButton.Visible = false;

            // The placeholders' design-time back color is replaced by the system Window color.
            treePaceHolder.BackColor = Color.FromKnownColor(KnownColor.Window);
            listViewPlaceHolder.BackColor = Color.FromKnownColor(KnownColor.Window);

            //hack for duplicating the link in the help section (sorry)
            commonTaksPanel.ActionsList.Insert(0, GetBindCommandToActionLink(NewCommands.NEW_ROOT_FOLDER_CMD));
            // Each Insert at index 0 pushes the earlier links down. From the top the panel
            // therefore reads: show QL console, new folder, new root folder, then whatever the
            // list already held.
            commonTaksPanel.ActionsList.Insert(0, GetBindCommandToActionLink(NewCommands.NEW_FOLDER_CMD));
            commonTaksPanel.ActionsList.Insert(0, GetBindCommandToActionLink(NewCommands.SHOW_QL_CONSOLE));

            // Inserted at index 0 like the rest, so the final order from the top is: blank,
            // Delete, Properties, blank, Disable check, Enable check, blank, Disable all, Enable
            // all, blank, New check. Reorder these calls with that reversal in mind.
            actionsPanel.ActionsList.Insert(0, GetBindCommandToActionLink(NewCommands.NEW_CHECK_CMD));

            actionsPanel.ActionsList.Insert(0, GetBlankLink());
            actionsPanel.ActionsList.Insert(0, GetBindCommandToActionLink(NewCommands.ENABLE_ALL_CMD));
            actionsPanel.ActionsList.Insert(0, GetBindCommandToActionLink(NewCommands.DISABLE_ALL_CMD));

            actionsPanel.ActionsList.Insert(0, GetBlankLink());
            actionsPanel.ActionsList.Insert(0, GetBindCommandToActionLink(NewCommands.ENABLE_CHECK_CMD));
            actionsPanel.ActionsList.Insert(0, GetBindCommandToActionLink(NewCommands.DISABLE_CHECK_CMD));

            actionsPanel.ActionsList.Insert(0, GetBlankLink());
            actionsPanel.ActionsList.Insert(0, GetBindCommandToActionLink(NewCommands.PROPERTIES_ITEM_CMD));

            actionsPanel.ActionsList.Insert(0, GetBindCommandToActionLink(NewCommands.DELETE_ITEM_CMD));
            actionsPanel.ActionsList.Insert(0, GetBlankLink());

            // GetSimpleLink wraps ShowMonitoringHelp, so exceptions from it are logged instead of
            // escaping the click.
            helpPanel.ActionsList.Insert(0, GetSimpleLink("Configuring and using monitoring checks", this.ShowMonitoringHelp)); // monitorings checks help
        }

        private void headerPanelBorder_ShowQLConsoleClick(object sender, EventArgs e)
        {
            Framework.SendRequest("idConfigAlerts", "idComputers", "select", false, "initWizard");
        }

        private void headerPanelBorder_ShowHelpClick(object sender, EventArgs e)
        {
            // Shows the same help as the help panel link, but through WFEx.ShowMonitoringHelp with
            // this page passed in.
            WFEx.ShowMonitoringHelp(this);
        }

        private void startSchedulerButton_Click(object sender, EventArgs e)
        {
            ActiveMonitorSheduler.Instance.Start();
        }

        private void filterTextBox_TextChanged(object sender, EventArgs e)
        {
            // Every keystroke refilters the whole tree through CanAddFolder.
            TreeControl.RefreshTree();
        }

        private void resetSearch_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Clearing the text fires TextChanged, which refreshes the tree.
            filterTextBox.Clear();
        }

        private ActionLinkLabel GetBindCommandToActionLink(Guid id)
        {
            ActionLinkLabel link = new ActionLinkLabel();
            // Any failure while binding is logged, and the link is still returned, possibly
            // without a command or bindings. Its click handler then returns early because Tag is
            // not a command.
            try
            {
                link.Click += (sender, e) =>
                {
                    // The wait cursor is reset in the finally block, so it is restored even if the
                    // command throws.
                    Cursor = Cursors.WaitCursor;
                    var clickedLink = sender as ActionLinkLabel;
                    try
                    {
                        // Tag is read at click time, so the command stored in Tag after the
                        // handler is attached is the one that runs.
                        var cmd = clickedLink.Tag as BindableCommand;
                        if (cmd == null)
                            return;

                        // New Check always targets the tree's selected folder, whatever has focus.
                        // Every other command receives the current global selection.
                        if (cmd.ID == NewCommands.NEW_CHECK_CMD)
                            cmd.Execute(new MainPageCommandArgs(new landetro.NSM.Properties.AllProperties[] { TreeSelectedFolder }));
                        else
                            cmd.Execute(new MainPageCommandArgs(GlobalAllSelectedItem));
                    }
                    finally
                    {
                        Cursor = Cursors.Default;
                    }
                };
                // A fixed 22-pixel height and a 12-pixel left indent, the same as GetSimpleLink
                // uses.
                link.AutoSize = false;
                link.Dock = DockStyle.Top;
                link.Height = 22;
                link.TextAlign = ContentAlignment.MiddleLeft;
                link.Padding = new Padding(12, 0, 0, 0);

                var command = Commands[id];
                link.Tag = command;

                // Enabled and Text follow the command's IsEnable and Caption through its binding
                // source, so changing the command updates the link.
                // The link only shows the command's state (Mono's modal dialogs switch the
                // window's links off and on, which must not reach the command).
                link.DataBindings.Add("Enabled", command.CommandBindingSource, Ex.N(() => command.IsEnable), false, DataSourceUpdateMode.Never);
                link.DataBindings.Add("Text", command.CommandBindingSource, Ex.N(() => command.Caption), false, DataSourceUpdateMode.OnPropertyChanged);

            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("[GetBindCommandToActionLink]: {0}",ex.ToString());
            }

            return link;
        }
        private ActionLinkLabel GetBlankLink()
        {
            // Blank links are 11 pixels high, half a command row, with no handler or text; they
            // act as spacers between groups.
            return new ActionLinkLabel { Height = 11, AutoSize = false, Dock = DockStyle.Top };
        }
        private ActionLinkLabel GetSimpleLink(string caption, Action action)
        {
            EventHandler eventHandler =
                (sender, e) =>
                {
                    // A null action gives a link that does nothing when clicked.
                    if (action == null)
                        return;

                    // Exceptions from the help action are logged rather than thrown out of the
                    // click handler.
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        LANDETROLog.LogException(ex);
                    }
                };

            var link = new ActionLinkLabel();
            link.Click += eventHandler;
            link.Text = caption;
            link.Visible = true;
            link.AutoSize = false;
            link.Dock = DockStyle.Top;
            link.Height = 22;
            link.TextAlign = ContentAlignment.MiddleLeft;
            link.Padding = new Padding(12, 0, 0, 0);

            return link;
        }


        /// <summary>
        /// Designer layout. The left navigation column stacks, from the top: an 8-pixel spacer, the
        /// tree panel, the filter, common tasks, actions and help, with 3-pixel splitters between
        /// them. Each SetChildIndex(…, 0) call moves its control to the front, which produces that
        /// top-to-bottom docking. The right side holds the header border, the page header, the list
        /// placeholder and the Start button.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MonitoringMainPageNew));
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.treeNavigationPanel = new CalvaTro.UI.NavigationPanel();
            this.treePaceHolder = new System.Windows.Forms.Panel();
            this.nameTreeColumn = new Aga.Controls.Tree.TreeColumn();
            this.descriptionTreeColumn = new Aga.Controls.Tree.TreeColumn();
            this.navFilter = new CalvaTro.UI.NavigationPanel();
            this.filterTextBox = new System.Windows.Forms.TextBox();
            this.resetSearch = new System.Windows.Forms.LinkLabel();
            this.headerPanelBorder = new CommonUtils.Panels.HeaderPanelBorder();
            this.pageHeader = new CalvaTro.UI.PageHeader();
            this.listViewPlaceHolder = new System.Windows.Forms.Panel();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.commonTaksPanel = new CalvaTro.UI.ActionsNavigationPanel();
            this.splitter3 = new System.Windows.Forms.Splitter();
            this.actionsPanel = new CalvaTro.UI.ActionsNavigationPanel();
            this.splitter4 = new System.Windows.Forms.Splitter();
            this.helpPanel = new CalvaTro.UI_Controls.ActionsNavigationPanelEx();
            this.splitter5 = new System.Windows.Forms.Splitter();
            this.panel1 = new System.Windows.Forms.Panel();
            this.startButton = new System.Windows.Forms.Button();
            this.navigationControl.SuspendLayout();
            this.panelPlaceHolder.SuspendLayout();
            this.panelPageContent.SuspendLayout();
            this.treeNavigationPanel.SuspendLayout();
            this.navFilter.SuspendLayout();
            this.SuspendLayout();
            // 
            // navigationControl
            // 
            this.navigationControl.Controls.Add(this.splitter5);
            this.navigationControl.Controls.Add(this.helpPanel);
            this.navigationControl.Controls.Add(this.splitter4);
            this.navigationControl.Controls.Add(this.actionsPanel);
            this.navigationControl.Controls.Add(this.splitter3);
            this.navigationControl.Controls.Add(this.commonTaksPanel);
            this.navigationControl.Controls.Add(this.splitter2);
            this.navigationControl.Controls.Add(this.navFilter);
            this.navigationControl.Controls.Add(this.splitter1);
            this.navigationControl.Controls.Add(this.panel1);
            this.navigationControl.Size = new System.Drawing.Size(232, 721);
            this.navigationControl.Controls.SetChildIndex(this.panel1, 0);
            this.navigationControl.Controls.SetChildIndex(this.panelPlaceHolder, 0);
            this.navigationControl.Controls.SetChildIndex(this.splitter1, 0);
            this.navigationControl.Controls.SetChildIndex(this.navFilter, 0);
            this.navigationControl.Controls.SetChildIndex(this.splitter2, 0);
            this.navigationControl.Controls.SetChildIndex(this.commonTaksPanel, 0);
            this.navigationControl.Controls.SetChildIndex(this.splitter3, 0);
            this.navigationControl.Controls.SetChildIndex(this.actionsPanel, 0);
            this.navigationControl.Controls.SetChildIndex(this.splitter4, 0);
            this.navigationControl.Controls.SetChildIndex(this.helpPanel, 0);
            this.navigationControl.Controls.SetChildIndex(this.splitter5, 0);
            // 
            // panelPlaceHolder
            // 
            this.panelPlaceHolder.Controls.Add(this.treeNavigationPanel);
            this.panelPlaceHolder.Location = new System.Drawing.Point(0, 8);
            this.panelPlaceHolder.Size = new System.Drawing.Size(232, 214);
            // 
            // splitter
            // 
            this.splitter.Size = new System.Drawing.Size(3, 721);
            // 
            // panelPageContent
            // 
            this.panelPageContent.Controls.Add(this.startButton);
            this.panelPageContent.Controls.Add(this.listViewPlaceHolder);
            this.panelPageContent.Controls.Add(this.pageHeader);
            this.panelPageContent.Controls.Add(this.headerPanelBorder);
            this.panelPageContent.Size = new System.Drawing.Size(441, 721);
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter1.Location = new System.Drawing.Point(0, 222);
            this.splitter1.MaximumSize = new System.Drawing.Size(0, 3);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(232, 3);
            this.splitter1.TabIndex = 9;
            this.splitter1.TabStop = false;
            // 
            // treeNavigationPanel
            // 
            this.treeNavigationPanel.BackColor = System.Drawing.SystemColors.Window;
            this.treeNavigationPanel.Controls.Add(this.treePaceHolder);
            this.treeNavigationPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeNavigationPanel.Location = new System.Drawing.Point(0, 0);
            this.treeNavigationPanel.Name = "treeNavigationPanel";
            this.treeNavigationPanel.Size = new System.Drawing.Size(232, 214);
            this.treeNavigationPanel.TabIndex = 5;
            this.treeNavigationPanel.Title = "Monitoring checks";
            // 
            // treePaceHolder
            // 
            this.treePaceHolder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treePaceHolder.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.treePaceHolder.Location = new System.Drawing.Point(12, 26);
            this.treePaceHolder.Name = "treePaceHolder";
            this.treePaceHolder.Size = new System.Drawing.Size(218, 183);
            this.treePaceHolder.TabIndex = 5;
            // 
            // nameTreeColumn
            // 
            this.nameTreeColumn.Header = "Name";
            this.nameTreeColumn.SortOrder = System.Windows.Forms.SortOrder.None;
            this.nameTreeColumn.TooltipText = null;
            this.nameTreeColumn.Width = 130;
            // 
            // descriptionTreeColumn
            // 
            this.descriptionTreeColumn.Header = "Description";
            this.descriptionTreeColumn.SortOrder = System.Windows.Forms.SortOrder.None;
            this.descriptionTreeColumn.TooltipText = null;
            this.descriptionTreeColumn.Width = 300;
            // 
            // navFilter
            // 
            this.navFilter.BackColor = System.Drawing.SystemColors.Window;
            this.navFilter.Controls.Add(this.filterTextBox);
            this.navFilter.Controls.Add(this.resetSearch);
            this.navFilter.Dock = System.Windows.Forms.DockStyle.Top;
            this.navFilter.Location = new System.Drawing.Point(0, 225);
            this.navFilter.Name = "navFilter";
            this.navFilter.Size = new System.Drawing.Size(232, 83);
            this.navFilter.TabIndex = 11;
            this.navFilter.Title = "Filter:";
            // 
            // filterTextBox
            // 
            this.filterTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.filterTextBox.Location = new System.Drawing.Point(26, 32);
            this.filterTextBox.Name = "filterTextBox";
            this.filterTextBox.Size = new System.Drawing.Size(193, 20);
            this.filterTextBox.TabIndex = 5;
            this.filterTextBox.TextChanged += new System.EventHandler(this.filterTextBox_TextChanged);
            // 
            // resetSearch
            // 
            this.resetSearch.AutoSize = true;
            this.resetSearch.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.resetSearch.LinkColor = System.Drawing.Color.RoyalBlue;
            this.resetSearch.Location = new System.Drawing.Point(22, 55);
            this.resetSearch.Name = "resetSearch";
            this.resetSearch.Size = new System.Drawing.Size(57, 13);
            this.resetSearch.TabIndex = 7;
            this.resetSearch.TabStop = true;
            this.resetSearch.Text = "Reset filter";
            this.resetSearch.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.resetSearch_LinkClicked);
            // 
            // headerPanelBorder
            // 
            this.headerPanelBorder.BackColor = System.Drawing.Color.White;
            this.headerPanelBorder.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPanelBorder.Location = new System.Drawing.Point(0, 0);
            this.headerPanelBorder.Name = "headerPanelBorder";
            this.headerPanelBorder.Size = new System.Drawing.Size(441, 29);
            this.headerPanelBorder.TabIndex = 27;
            this.headerPanelBorder.ShowQLConsoleClick += new System.EventHandler(this.headerPanelBorder_ShowQLConsoleClick);
            this.headerPanelBorder.ShowHelpClick += new System.EventHandler(this.headerPanelBorder_ShowHelpClick);
            // 
            // pageHeader
            // 
            this.pageHeader.BackColor = System.Drawing.SystemColors.Window;
            this.pageHeader.Description = "Description...";
            this.pageHeader.DescriptionFont = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.pageHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pageHeader.ImageMain = null;
            this.pageHeader.Location = new System.Drawing.Point(0, 29);
            this.pageHeader.MinimumSize = new System.Drawing.Size(100, 70);
            this.pageHeader.Name = "pageHeader";
            this.pageHeader.Padding = new System.Windows.Forms.Padding(13, 13, 13, 3);
            this.pageHeader.Size = new System.Drawing.Size(441, 70);
            this.pageHeader.TabIndex = 28;
            this.pageHeader.Title = "Details->";
            this.pageHeader.TitleColor = System.Drawing.SystemColors.ControlText;
            this.pageHeader.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            // 
            // listViewPlaceHolder
            // 
            this.listViewPlaceHolder.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.listViewPlaceHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewPlaceHolder.Location = new System.Drawing.Point(0, 99);
            this.listViewPlaceHolder.Name = "listViewPlaceHolder";
            this.listViewPlaceHolder.Size = new System.Drawing.Size(441, 622);
            this.listViewPlaceHolder.TabIndex = 29;
            // 
            // splitter2
            // 
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter2.Location = new System.Drawing.Point(0, 308);
            this.splitter2.MaximumSize = new System.Drawing.Size(0, 3);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(232, 3);
            this.splitter2.TabIndex = 12;
            this.splitter2.TabStop = false;
            // 
            // commonTaksPanel
            // 
            this.commonTaksPanel.AutoScroll = true;
            this.commonTaksPanel.BackColor = System.Drawing.SystemColors.Window;
            this.commonTaksPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.commonTaksPanel.Location = new System.Drawing.Point(0, 311);
            this.commonTaksPanel.Name = "commonTaksPanel";
            this.commonTaksPanel.Size = new System.Drawing.Size(232, 98);
            this.commonTaksPanel.TabIndex = 17;
            this.commonTaksPanel.Title = "Common Tasks:";
            // 
            // splitter3
            // 
            this.splitter3.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter3.Location = new System.Drawing.Point(0, 409);
            this.splitter3.MaximumSize = new System.Drawing.Size(0, 3);
            this.splitter3.Name = "splitter3";
            this.splitter3.Size = new System.Drawing.Size(232, 3);
            this.splitter3.TabIndex = 18;
            this.splitter3.TabStop = false;
            // 
            // actionsPanel
            // 
            this.actionsPanel.BackColor = System.Drawing.SystemColors.Window;
            this.actionsPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.actionsPanel.Location = new System.Drawing.Point(0, 412);
            this.actionsPanel.Name = "actionsPanel";
            this.actionsPanel.Size = new System.Drawing.Size(232, 167);
            this.actionsPanel.TabIndex = 19;
            this.actionsPanel.Title = "Actions:";
            // 
            // splitter4
            // 
            this.splitter4.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter4.Location = new System.Drawing.Point(0, 579);
            this.splitter4.MaximumSize = new System.Drawing.Size(0, 3);
            this.splitter4.Name = "splitter4";
            this.splitter4.Size = new System.Drawing.Size(232, 3);
            this.splitter4.TabIndex = 20;
            this.splitter4.TabStop = false;
            // 
            // helpPanel
            // 
            this.helpPanel.BackColor = System.Drawing.SystemColors.Window;
            this.helpPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.helpPanel.Image = ((System.Drawing.Image)(resources.GetObject("helpPanel.Image")));
            this.helpPanel.Location = new System.Drawing.Point(0, 582);
            this.helpPanel.Name = "helpPanel";
            this.helpPanel.Size = new System.Drawing.Size(232, 92);
            this.helpPanel.TabIndex = 21;
            this.helpPanel.Title = "Help:";
            // 
            // splitter5
            // 
            this.splitter5.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter5.Location = new System.Drawing.Point(0, 674);
            this.splitter5.MaximumSize = new System.Drawing.Size(0, 3);
            this.splitter5.Name = "splitter5";
            this.splitter5.Size = new System.Drawing.Size(232, 3);
            this.splitter5.TabIndex = 22;
            this.splitter5.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(232, 8);
            this.panel1.TabIndex = 6;
            // 
            // startButton
            // 
            this.startButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.startButton.Location = new System.Drawing.Point(352, 64);
            this.startButton.Name = "startButton";
            this.startButton.Size = new System.Drawing.Size(75, 23);
            this.startButton.TabIndex = 30;
            this.startButton.Text = "Start";
            this.startButton.UseVisualStyleBackColor = true;
            this.startButton.Click += new System.EventHandler(this.startSchedulerButton_Click);
            // 
            // MonitoringMainPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "MonitoringMainPage";
            this.Size = new System.Drawing.Size(676, 721);
            this.navigationControl.ResumeLayout(false);
            this.panelPlaceHolder.ResumeLayout(false);
            this.panelPageContent.ResumeLayout(false);
            this.treeNavigationPanel.ResumeLayout(false);
            this.treeNavigationPanel.PerformLayout();
            this.navFilter.ResumeLayout(false);
            this.navFilter.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Nested in the page, so callers name it MonitoringMainPageNew.NodeOperationTypes.
        /// </summary>
        public enum NodeOperationTypes
        {
            Added,
            Removed
        }
    } // class
} // ns
