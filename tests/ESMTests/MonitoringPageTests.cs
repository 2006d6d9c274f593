/*
 * Drives the monitoring page in a modal Form of its own and checks what it shows, saves and
 * audits. Each test first writes a checks file through Checks. It then calls Run with a rights
 * mask and a chain of step lambdas. Run gives Dialogs.Drive an action that shows the window and a
 * function that moves on at most one step per call. Steps find forms and controls through
 * UiThread, type into them and click, deferring clicks that open modal dialogs. Captured values
 * are asserted after Run returns, with the file reread through PropertiesRoot's private Read and
 * the audit read through ConfigPagesTests.AuditEvents.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommonUtils;
using CommonUtils.Wizard;
using Computers;
using landetro.NSM.CustomProperties;
using landetro.NSM.Properties;
using landetro.NSM.WinForms.Controls;
using landetro.NSM.WinForms.StandardUI;
using landetro.NSM.WinForms.UIs;
using landetro.NSM.WinForms._MainPage;
using selmcrmi;
using selmcrmi.Authentication;
using selmcrmi.ComputersSettings;
using SqliteCacheRepositories.Data;
using SqliteCacheRepositories.Model;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// The Active Monitoring page (035) in a window of its own as the console shows it, driven as a
    /// user drives it: the checks file, the editors, the 039 dialogs, the dashboard; its audit
    /// events go to the event database server.
    /// </summary>
    [Collection("DLib server")]
    public class MonitoringPageTests : IDisposable
    {
        /// <summary>
        /// Flags for reaching NonPublic instance members by reflection: NSMDashboard's
        /// combo_OnPopupClosed and MonthCalendar's OnDateSelected.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// The fixture is taken only so xunit hands each test the collection's DLibServerFixture.
        /// The constructor does not use it.
        /// </summary>
        public MonitoringPageTests(DLibServerFixture server)
        {
            // CreateDirectory does nothing when the folder is already there, so every test's
            // constructor can call it.
            Directory.CreateDirectory(Config.DataFolder_OperationalDashboard);
        }

        /// <summary>
        /// Leaves no event sources to the other tests.
        /// </summary>
        public void Dispose()
        {
            // The Exists guard is needed because Directory.Delete throws
            // DirectoryNotFoundException on a missing folder. The recursive flag removes
            // everything under the settings folder.
            if (Directory.Exists(ConfigMgr.SettingsFolder))
                Directory.Delete(ConfigMgr.SettingsFolder, true);
            // Runs after the delete, so ConfigMgr's settings are taken again for the next test.
            ConfigMgr.RefreshSettings();
        }

        /// <summary>
        /// The checks file holding these folders (and the default checks), read by the page anew.
        /// </summary>
        static void Checks(params AllProperties[] folders)
        {
            // A fresh root. The first test finds a default folder that none of the arguments
            // supply, so the root comes with default checks of its own.
            PropertiesRoot root = new PropertiesRoot();
            // Folders go in as top-level children, in argument order.
            foreach (AllProperties folder in folders)
                root.AddChildren(folder);
            root.Save();
            // This private static and the next are set to null so that nothing kept from an
            // earlier read or save stays. The page's next access then reads the file just saved.
            typeof(PropertiesRoot).GetField("__root", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(PropertiesRoot).GetField("_lastRead", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// The checks file as a new start of the console reads it.
        /// </summary>
        static PropertiesRoot ReadChecksFile()
        {
            // Invokes the private static Read with no arguments. Tests use it to assert what is on
            // disk, apart from the page's objects in memory.
            return (PropertiesRoot)typeof(PropertiesRoot).GetMethod("Read", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        /// <summary>
        /// The name is set through GeneralPropeties, spelled as the model spells it. Children are
        /// added in order and may be folders themselves, as in the nested "Linux boxes".
        /// </summary>
        static FolderAllProperties Folder(string name, params AllProperties[] children)
        {
            FolderAllProperties folder = new FolderAllProperties();
            folder.GeneralPropeties.Name = name;
            foreach (AllProperties child in children)
                folder.AddChildren(child);
            return folder;
        }

        /// <summary>
        /// Port defaults to 80. Every other custom property keeps the default that
        /// TCPIP_AllProperties gives it.
        /// </summary>
        static TCPIP_AllProperties Tcp(string name, int port = 80)
        {
            TCPIP_AllProperties check = new TCPIP_AllProperties();
            check.GeneralPropeties.Name = name;
            check.CustomProperties.Port = port;
            return check;
        }

        /// <summary>
        /// Shows the page with the login's rights given and runs the steps one after the other,
        /// each until it returns true; the last one closes the window.
        /// </summary>
        static void Run(Rights rights, params Func<MonitoringMainPageNew, Form, bool>[] steps)
        {
            // Dialogs.Framework builds the framework with the rights mask given. The last test
            // shows that a mask of only Read leaves menus and editors disabled.
            RecordingFramework framework = Dialogs.Framework(rights);
            // page and host stay null until the show action runs. The step function tests host
            // before touching either.
            MonitoringMainPageNew page = null;
            Form host = null;
            // Index of the step being tried. A step that returns false is tried again on the next
            // call, so a step can wait for a dialog by returning false until it appears.
            int step = 0;
            Dialogs.Drive(() =>
            {
                // Fixed window size. The page, docked to fill, gets the whole client area.
                host = new Form { Size = new System.Drawing.Size(1280, 900) };
                page = new MonitoringMainPageNew { Framework = framework, Dock = DockStyle.Fill };
                host.Controls.Add(page);
                // ShowDialog blocks this action until a step closes host. Dispose then releases
                // the window and the page with it.
                host.ShowDialog();
                host.Dispose();
            }, () =>
            {
                // Until the window is shown, no step runs.
                if (host == null || !host.Visible)
                    return false;
                // Each call runs only the current step, with the page and its window.
                if (steps[step](page, host))
                    step++;
                // True once the last step has returned true. Each test's last step closes the
                // window, so ShowDialog returns then too.
                return step == steps.Length;
            });
        }

        static void Later(Control control, Action action)
        {
            // BeginInvoke queues the action on the control's thread and returns at once. A click
            // that opens a modal dialog would otherwise block the step until the dialog closed,
            // and no later step could run to fill in or answer that dialog.
            control.BeginInvoke(action);
        }

        static TreeView Tree(MonitoringMainPageNew page)
        {
            // The TreeView is looked up inside TreeControl rather than used as TreeControl itself.
            return UiThread.Find<TreeView>(page.TreeControl);
        }

        static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            // Flattens the tree depth first: each node comes before all its descendants. In the
            // first test, "Servers" comes before the nested "Linux boxes".
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));
        }

        /// <summary>
        /// Selects the folder in the tree, which has the focus then.
        /// </summary>
        static void SelectFolder(MonitoringMainPageNew page, string name)
        {
            // First throws InvalidOperationException when no node has that text. When names
            // repeat, the first one in this flattened order is taken.
            Tree(page).SelectedNode = Nodes(Tree(page).Nodes).First(n => n.Text == name);
            page.FocusedControl = page.TreeControl;
        }

        static string[] Checks(MonitoringMainPageNew page)
        {
            // Each list row becomes "name status" from its first two columns, for example "Web
            // port Enabled". Rows keep the list's order.
            return page.ListViewControl.listView.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text).ToArray();
        }

        static void SelectCheck(MonitoringMainPageNew page, string name)
        {
            ListView list = page.ListViewControl.listView;
            // The list gets real focus and is also marked as the page's focused control before the
            // selection changes.
            list.Focus();
            page.FocusedControl = page.ListViewControl;
            // Every item is set, so only the named check ends up selected and any earlier
            // selection is dropped. An unknown name leaves nothing selected.
            foreach (ListViewItem item in list.Items)
                item.Selected = item.Text == name;
        }

        static ToolStripItem Menu(Control owner, string text)
        {
            // Matches the menu item's text exactly. First throws when no item has that text, so a
            // renamed menu item fails the test here.
            return owner.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == text);
        }

        /// <summary>
        /// The control of the window bound to the model's property.
        /// </summary>
        static T Bound<T>(Control parent, string property) where T : Control
        {
            // Depth-first search that tests each child before descending into it. The first match
            // wins.
            foreach (Control child in parent.Controls)
            {
                // BindingField is the last member of the binding's path, so a control bound to a
                // nested path ending in Port matches "Port".
                if (child is T && child.DataBindings.Cast<Binding>().Any(b => b.BindingMemberInfo.BindingField == property))
                    return (T)child;
                T found = Bound<T>(child, property);
                if (found != null)
                    return found;
            }
            // Null when no control of type T under parent is bound to the property.
            return null;
        }

        static TabControl Tabs(Form dialog)
        {
            // The dialogs' tab control is found by its name, "tabs".
            return UiThread.Find<TabControl>(dialog, "tabs");
        }

        /// <summary>
        /// A step that waits for a message box, hands its text to keep and answers it.
        /// </summary>
        static Func<MonitoringMainPageNew, Form, bool> Answer(Action<string> keep, DialogResult answer)
        {
            return (page, host) =>
            {
                // Null while no message box is open, so the step waits and is tried again.
                Form box = Dialogs.MessageBox();
                if (box == null)
                    return false;
                keep(Dialogs.MessageText(box));
                // Setting DialogResult on a modally shown form closes it. The code that opened the
                // box gets this answer.
                box.DialogResult = answer;
                return true;
            };
        }

        /// <summary>
        /// A step that opens the properties of the check of the folder from the list's menu.
        /// </summary>
        static Func<MonitoringMainPageNew, Form, bool> OpenProperties(string folder, string check)
        {
            return (page, host) =>
            {
                SelectFolder(page, folder);
                SelectCheck(page, check);
                // The menu item is looked up now, but its click is deferred, because Properties
                // opens a modal dialog.
                ToolStripItem properties = Menu(page.ListViewControl.listView, "Properties");
                Later(host, () => properties.PerformClick());
                return true;
            };
        }

        /// <summary>
        /// A step that waits for the properties dialog and shows its tab, whose controls take
        /// what is typed once it has been shown.
        /// </summary>
        static Func<MonitoringMainPageNew, Form, bool> ShowTab(int index)
        {
            return (page, host) =>
            {
                OKCancelForm dialog = UiThread.Form<OKCancelForm>();
                if (dialog == null)
                    return false;
                // Later steps find the dialog again and type into this tab once it has been shown.
                Tabs(dialog).SelectedIndex = index;
                return true;
            };
        }

        [Fact]
        public void TheTabShowsTheFoldersOfTheChecksFile_AFolderListsItsChecks_TheFilterNarrowsTheFolders()
        {
            // One top folder with two checks and a nested folder. Mail port uses port 25; Web port
            // keeps the default of 80.
            Checks(Folder("Servers", Tcp("Web port"), Tcp("Mail port", 25), Folder("Linux boxes")));
            string[] folders = null, servers = null, filtered = null;
            // Read, Write and Update together give the full rights that every test but the last
            // one uses.
            Run(Rights.Read | Rights.Write | Rights.Update,
                (page, host) =>
                {
                    folders = Nodes(Tree(page).Nodes).Select(n => n.Text).ToArray();
                    SelectFolder(page, "Servers");
                    servers = Checks(page);
                    // The tree is read right after setting the filter text, in the same step, so
                    // the filter is applied synchronously. "BOXES" matches "Linux boxes" only
                    // without regard to case.
                    UiThread.Find<TextBox>(page, "filterTextBox").Text = "BOXES";
                    filtered = Nodes(Tree(page).Nodes).Select(n => n.Text).ToArray();
                    host.Close();
                    return true;
                });

            Assert.Contains("Servers", folders);
            Assert.Contains("Linux boxes", folders);
            // This folder comes from the root's defaults, not from the arguments to Checks.
            Assert.Contains("Exchange 2007", folders);
            // The list keeps the order the checks were added in.
            Assert.Equal(new[] { "Web port Enabled", "Mail port Enabled" }, servers);
            // A folder shows while it or a folder below it matches, whatever the case.
            Assert.Equal(new[] { "Servers", "Linux boxes" }, filtered);
        }

        [Fact]
        public void ANewFolderAndANewCheckFromTheWizardAreListedKeptAndAudited()
        {
            Checks(Folder("Servers"));
            string[] listed = null;
            string typeRefused = null;
            Run(Rights.Read | Rights.Write | Rights.Update,
                (page, host) =>
                {
                    SelectFolder(page, "Servers");
                    // The folder menu acts on the selected "Servers" node, so the new folder is
                    // created under it, as the file check after Run expects.
                    ToolStripItem newFolder = Menu(Tree(page), "Create new folder");
                    Later(host, () => newFolder.PerformClick());
                    return true;
                },
                (page, host) =>
                {
                    OKCancelForm dialog = UiThread.Form<OKCancelForm>();
                    if (dialog == null)
                        return false;
                    // OK is clicked directly, because it closes the dialog rather than opening
                    // another one.
                    UiThread.Find<TextBox>(dialog, "txtName").Text = "Web farm";
                    UiThread.Find<Button>(dialog, "btnOK").PerformClick();
                    return true;
                },
                (page, host) =>
                {
                    // Waits until the folder dialog has closed before going on.
                    if (UiThread.Form<OKCancelForm>() != null)
                        return false;
                    SelectFolder(page, "Web farm");
                    ToolStripItem newCheck = Menu(page.ListViewControl.listView, "Create new check");
                    Later(host, () => newCheck.PerformClick());
                    return true;
                },
                (page, host) =>
                {
                    NewCheckWizardUI wizard = UiThread.Form<NewCheckWizardUI>();
                    if (wizard == null)
                        return false;
                    // Next is clicked before any kind is chosen. That click raises the message box
                    // answered by the next step, whose text must be "Nothing selected".
                    Dialogs.ClickLater(wizard, "btnNext");
                    return true;
                },
                Answer(text => typeRefused = text, DialogResult.OK),
                (page, host) =>
                {
                    // Waits for the message box to close. The wizard stays open on its first page.
                    NewCheckWizardUI wizard = UiThread.Form<NewCheckWizardUI>();
                    if (Dialogs.MessageBox() != null)
                        return false;
                    // The filter narrows the kinds tree. Single then throws unless exactly one
                    // "TCP/IP" node remains.
                    UiThread.Find<TextBox>(wizard, "filter").Text = "tcp";
                    TreeView kinds = UiThread.Find<TreeView>(wizard, "tree");
                    kinds.SelectedNode = Nodes(kinds.Nodes).Single(n => n.Text == "TCP/IP");
                    // The wizard moves from kind to name, then to the custom properties, where
                    // Port is typed, and then on.
                    UiThread.Find<Button>(wizard, "btnNext").PerformClick();
                    UiThread.Find<TextBox>(wizard, "txtName").Text = "Web farm port";
                    UiThread.Find<Button>(wizard, "btnNext").PerformClick();
                    Bound<TextBox>(wizard, "Port").Text = "8080";
                    UiThread.Find<Button>(wizard, "btnNext").PerformClick();
                    // The last Next is deferred so this step returns before the wizard finishes.
                    Dialogs.ClickLater(wizard, "btnNext");
                    return true;
                },
                (page, host) =>
                {
                    // Waits until the wizard has closed and the new check is listed.
                    if (UiThread.Form<NewCheckWizardUI>() != null)
                        return false;
                    listed = Checks(page);
                    host.Close();
                    return true;
                });

            Assert.Equal("Nothing selected", typeRefused);
            Assert.Equal(new[] { "Web farm port Enabled" }, listed);
            // A new start reads both from the checks file.
            FolderAllProperties folder = (FolderAllProperties)ReadChecksFile().Children.First(c => c.GeneralPropeties.Name == "Servers").Children.Single();
            Assert.Equal("Web farm", folder.GeneralPropeties.Name);
            TCPIP_AllProperties check = (TCPIP_AllProperties)folder.Children.Single();
            Assert.Equal(8080, check.CustomProperties.Port);
            // The exact message strings below must appear among the audit events.
            List<string> audit = ConfigPagesTests.AuditEvents();
            Assert.Contains("Configuration - Active Monitoring - Created folder: Web farm", audit);
            Assert.Contains("Configuration - Active Monitoring - Created check: Web farm port", audit);
        }

        [Fact]
        public void PropertiesTabsShowAndSaveTheirValues_RefuseWhatTheirRulesRefuse_CancelRestores()
        {
            Checks(Folder("Servers", Tcp("Web port")));
            string[] tabs = null;
            string emptyRefused = null, rangeRefused = null, afterCancel = null;
            Run(Rights.Read | Rights.Write | Rights.Update,
                OpenProperties("Servers", "Web port"),
                (page, host) =>
                {
                    OKCancelForm dialog = UiThread.Form<OKCancelForm>();
                    if (dialog == null)
                        return false;
                    // Tab captions are captured in order. Their indexes are used by the later
                    // steps: 1 is Custom properties, 2 Target computers, 4 Schedule.
                    tabs = Tabs(dialog).TabPages.Cast<TabPage>().Select(t => t.Text).ToArray();
                    // The new name is typed on the General tab before switching to the Custom
                    // properties tab.
                    UiThread.Find<TextBox>(dialog, "txtName").Text = "Web port 8080";
                    Tabs(dialog).SelectedIndex = 1;
                    return true;
                },
                (page, host) =>
                {
                    OKCancelForm dialog = UiThread.Form<OKCancelForm>();
                    Bound<TextBox>(dialog, "Port").Text = "8080";
                    // A TimeoutMs of 5 is below the minimum of 10 asserted later. OK is deferred
                    // because the refusal opens a message box and the dialog stays open.
                    Bound<TextBox>(dialog, "TimeoutMs").Text = "5";
                    Dialogs.ClickLater(dialog, "btnOK");
                    return true;
                },
                Answer(text => rangeRefused = text, DialogResult.OK),
                (page, host) =>
                {
                    OKCancelForm dialog = UiThread.Form<OKCancelForm>();
                    if (Dialogs.MessageBox() != null)
                        return false;
                    // 3000 is within range. The name and Port typed before are still in the
                    // dialog.
                    Bound<TextBox>(dialog, "TimeoutMs").Text = "3000";
                    Tabs(dialog).SelectedIndex = 4;
                    return true;
                },
                (page, host) =>
                {
                    OKCancelForm dialog = UiThread.Form<OKCancelForm>();
                    // The search is kept to the Schedule page because the Target computers page
                    // also has a control bound to InheritFromParent. The first match would be the
                    // wrong one.
                    Bound<CheckBox>(Tabs(dialog).TabPages[4], "InheritFromParent").Checked = false;
                    // The interval property is named SheduleInterval, as the model spells it.
                    Bound<TextBox>(dialog, "SheduleInterval").Text = "15";
                    // This OK passes validation and closes the dialog. That saves the check and
                    // audits the edit.
                    UiThread.Find<Button>(dialog, "btnOK").PerformClick();
                    return true;
                },
                (page, host) =>
                {
                    if (UiThread.Form<OKCancelForm>() != null)
                        return false;
                    // The same check is still selected in the list, now under its new name.
                    ToolStripItem properties = Menu(page.ListViewControl.listView, "Properties");
                    Later(host, () => properties.PerformClick());
                    return true;
                },
                (page, host) =>
                {
                    OKCancelForm dialog = UiThread.Form<OKCancelForm>();
                    if (dialog == null)
                        return false;
                    // A name of one space is refused as empty, as the later assertion shows.
                    UiThread.Find<TextBox>(dialog, "txtName").Text = " ";
                    Tabs(dialog).SelectedIndex = 1;
                    return true;
                },
                (page, host) =>
                {
                    OKCancelForm dialog = UiThread.Form<OKCancelForm>();
                    // 9999 is typed only to prove that Cancel drops it.
                    Bound<TextBox>(dialog, "Port").Text = "9999";
                    Dialogs.ClickLater(dialog, "btnOK");
                    return true;
                },
                Answer(text => emptyRefused = text, DialogResult.OK),
                (page, host) =>
                {
                    OKCancelForm dialog = UiThread.Form<OKCancelForm>();
                    if (Dialogs.MessageBox() != null)
                        return false;
                    // Cancel closes the dialog and discards the blank name and the port typed in
                    // this round.
                    UiThread.Find<Button>(dialog, "btnCancel").PerformClick();
                    return true;
                },
                (page, host) =>
                {
                    if (UiThread.Form<OKCancelForm>() != null)
                        return false;
                    // ListViewSelectedItems gives the model objects of the selected rows. Single
                    // requires exactly one to be selected.
                    TCPIP_AllProperties check = (TCPIP_AllProperties)page.ListViewSelectedItems.Single();
                    afterCancel = check.GeneralPropeties.Name + " " + check.CustomProperties.Port;
                    host.Close();
                    return true;
                });

            Assert.Equal(new[] { "General", "Custom properties", "Target computers", "Action events", "Schedule" }, tabs);
            Assert.Equal("TimeoutMs: The value must be greater than or equal to 10", rangeRefused);
            Assert.Equal("Name: This field cannot be empty", emptyRefused);
            // Name and port are the saved ones, "Web port 8080" and 8080, so nothing from the
            // cancelled round got through.
            Assert.Equal("Web port 8080 8080", afterCancel);
            // On disk, name, port, timeout and interval all come from the first OK.
            TCPIP_AllProperties check = (TCPIP_AllProperties)ReadChecksFile().Children.First(c => c.GeneralPropeties.Name == "Servers").Children.Single();
            Assert.Equal("Web port 8080", check.GeneralPropeties.Name);
            Assert.Equal(8080, check.CustomProperties.Port);
            Assert.Equal(3000, check.CustomProperties.TimeoutMs);
            Assert.Equal(15, check.ScheduleScaning.SheduleInterval);
            Assert.Contains("Configuration - Active Monitoring - Edit check: Web port 8080", ConfigPagesTests.AuditEvents());
        }

        [Fact]
        public void ChecksAreDisabledAndEnabledOneOrAll_DeletedAfterAsking_TheDefaultExchangeChecksCannotBeDeleted()
        {
            Checks(Folder("Servers", Tcp("Web port"), Tcp("Mail port", 25)));
            string[] disabledOne = null, disabledAll = null, enabledAll = null, afterNo = null, afterYes = null;
            string question = null;
            bool exchangeDelete = true;
            Run(Rights.Read | Rights.Write | Rights.Update,
                (page, host) =>
                {
                    SelectFolder(page, "Servers");
                    SelectCheck(page, "Web port");
                    // Disable needs no dialog, so the list is read again in the same step.
                    Menu(page.ListViewControl.listView, "Disable check").PerformClick();
                    disabledOne = Checks(page);
                    // The folder is selected again because SelectCheck moved focus to the list,
                    // and the next menu belongs to the tree.
                    SelectFolder(page, "Servers");
                    Menu(Tree(page), "Disable all checks").PerformClick();
                    disabledAll = Checks(page);
                    Menu(Tree(page), "Enable all checks").PerformClick();
                    enabledAll = Checks(page);
                    SelectCheck(page, "Mail port");
                    ToolStripItem delete = Menu(page.ListViewControl.listView, "Delete");
                    // Delete is deferred because it asks for confirmation in a message box.
                    Later(host, () => delete.PerformClick());
                    return true;
                },
                Answer(text => question = text, DialogResult.No),
                (page, host) =>
                {
                    if (Dialogs.MessageBox() != null)
                        return false;
                    // After "No" both checks remain. Mail port is still selected, so the second
                    // Delete targets it again.
                    afterNo = Checks(page);
                    ToolStripItem delete = Menu(page.ListViewControl.listView, "Delete");
                    Later(host, () => delete.PerformClick());
                    return true;
                },
                Answer(text => { }, DialogResult.Yes),
                (page, host) =>
                {
                    if (Dialogs.MessageBox() != null)
                        return false;
                    afterYes = Checks(page);
                    // A check in the default folder is selected only to read whether its Delete
                    // item is enabled; it is never clicked.
                    SelectFolder(page, "Exchange 2007");
                    SelectCheck(page, "Exchange services");
                    exchangeDelete = Menu(page.ListViewControl.listView, "Delete").Enabled;
                    host.Close();
                    return true;
                });

            Assert.Equal(new[] { "Web port Disabled", "Mail port Enabled" }, disabledOne);
            Assert.Equal(new[] { "Web port Disabled", "Mail port Disabled" }, disabledAll);
            Assert.Equal(new[] { "Web port Enabled", "Mail port Enabled" }, enabledAll);
            Assert.Equal("Are you sure you want to delete the selected check?", question);
            Assert.Equal(new[] { "Web port Enabled", "Mail port Enabled" }, afterNo);
            Assert.Equal(new[] { "Web port Enabled" }, afterYes);
            Assert.False(exchangeDelete);
            // The file keeps only Web port under "Servers", so the deletion was saved.
            Assert.Equal(new[] { "Web port" }, ReadChecksFile().Children.First(c => c.GeneralPropeties.Name == "Servers").Children.Select(c => c.GeneralPropeties.Name));
            List<string> audit = ConfigPagesTests.AuditEvents();
            Assert.Contains("Configuration - Active Monitoring - Disabled check: Web port", audit);
            Assert.Contains("Configuration - Active Monitoring - Deleted check: Mail port", audit);
        }

        [Fact]
        public void TestOfATcpPortCheckConnectsToThisMachineAndShowsTheResultMessages()
        {
            // Port 0 lets the operating system pick a free port, which is read back from
            // LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The check points at the listener's port on this machine.
            Checks(Folder("Servers", Tcp("Local port", port)));
            string[] messages = null;
            try
            {
                Run(Rights.Read | Rights.Write | Rights.Update,
                    OpenProperties("Servers", "Local port"),
                    ShowTab(1),
                    (page, host) =>
                    {
                        OKCancelForm dialog = UiThread.Form<OKCancelForm>();
                        // The test host is the loopback address the listener is bound to. The
                        // connection completes in the listener's backlog, although Accept is never
                        // called.
                        Bound<TextBox>(dialog, "TestHostName").Text = "127.0.0.1";
                        // The test runs with a direct click. Its results show in a separate form
                        // named MessagesDisplay.
                        UiThread.Find<Button>(dialog, "testButton").PerformClick();
                        return true;
                    },
                    (page, host) =>
                    {
                        // The display may not exist yet, or may hold only earlier messages. The
                        // step repeats until a line starting with "Check succeeded" appears.
                        Form display = UiThread.Form<Form>(f => f.Name == "MessagesDisplay");
                        messages = display == null ? null : UiThread.Find<ListBox>(display, "messages").Items.Cast<string>().ToArray();
                        if (messages == null || !messages.Any(m => m.StartsWith("Check succeeded")))
                            return false;
                        // The properties dialog is cancelled, so the check is not changed, and
                        // then the window closes.
                        UiThread.Find<Button>(UiThread.Form<OKCancelForm>(), "btnCancel").PerformClick();
                        host.Close();
                        return true;
                    });
            }
            finally
            {
                // The listener stops even when Run throws.
                listener.Stop();
            }

            Assert.Contains("Check succeeded: connected", messages);
        }

        [Fact]
        public void TargetComputersAddAGroupThroughTheComputersPagesDialogAndItsComputerWizardChecksTheLicence()
        {
            // Groups and computers are kept by ComputersManager, apart from the checks file. The
            // new manager after Run reads what was stored.
            ComputersManager manager = new ComputersManager();
            ComputerGroupInfo servers = new ComputerGroupInfo { Name = "Servers" };
            manager.AddGroup(servers);
            // web01 is the only computer in Servers, so its node reads "Servers (1)".
            manager.AddComputer(new ComputerInfo { Name = "web01", GroupId = servers.Id });
            Checks(Folder("Monitored", Tcp("Web port")));
            string[] groups = null;
            string licenceRefused = null;
            Run(Rights.Read | Rights.Write | Rights.Update,
                OpenProperties("Monitored", "Web port"),
                ShowTab(2),
                (page, host) =>
                {
                    OKCancelForm dialog = UiThread.Form<OKCancelForm>();
                    // Inheritance is turned off on the Target computers page, so the check keeps
                    // its own selection; the file check after Run asserts both.
                    Bound<CheckBox>(Tabs(dialog).TabPages[2], "InheritFromParent").Checked = false;
                    CheckFoldersTreeView computers = UiThread.Find<CheckFoldersTreeView>(dialog);
                    // The first node, Servers, is selected and checked, so the saved SelectedList
                    // holds Servers' id.
                    computers.SelectedNode = computers.Nodes[0];
                    computers.Nodes[0].Checked = true;
                    ToolStripItem createGroup = Menu(computers, "Create group");
                    // Deferred on the dialog, because Create group opens a modal group dialog.
                    Later(dialog, () => createGroup.PerformClick());
                    return true;
                },
                (page, host) =>
                {
                    DGroupProperties group = UiThread.Form<DGroupProperties>();
                    if (group == null)
                        return false;
                    UiThread.Find<TextBox>(group, "edName").Text = "Web farm";
                    UiThread.Find<Button>(group, "btnOK").PerformClick();
                    return true;
                },
                (page, host) =>
                {
                    // Waits for the group dialog to close. The tree then holds the new group too.
                    if (UiThread.Form<DGroupProperties>() != null)
                        return false;
                    CheckFoldersTreeView computers = UiThread.Find<CheckFoldersTreeView>(UiThread.Form<OKCancelForm>());
                    // Node texts carry a computer count, for example "Web farm (0)".
                    groups = computers.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                    // StartsWith is used because the text ends with the count.
                    computers.SelectedNode = computers.Nodes.Cast<TreeNode>().First(n => n.Text.StartsWith("Servers"));
                    ToolStripItem addComputer = Menu(computers, "Add new event source");
                    // Deferred, because the menu item opens the computer wizard as a modal form.
                    Later(computers, () => addComputer.PerformClick());
                    return true;
                },
                (page, host) =>
                {
                    NewComputerWizard wizard = UiThread.Form<NewComputerWizard>();
                    if (wizard == null)
                        return false;
                    // db01 is put on the wizard's list. Next is deferred because it raises the
                    // licence message box.
                    UiThread.Find<TextBox>(wizard, "edComputer").Text = "db01";
                    UiThread.Find<Button>(wizard, "btnAdd").PerformClick();
                    Dialogs.ClickLater(wizard, "btnNext");
                    return true;
                },
                Answer(text => licenceRefused = text, DialogResult.OK),
                (page, host) =>
                {
                    NewComputerWizard wizard = UiThread.Form<NewComputerWizard>();
                    if (Dialogs.MessageBox() != null)
                        return false;
                    // The wizard may still be open after the box closes. It is cancelled, and the
                    // step returns false so it runs again once the wizard is gone.
                    if (wizard != null)
                    {
                        UiThread.Find<Button>(wizard, "btnCancel").PerformClick();
                        return false;
                    }
                    // OK saves the check's target computers. The group made in the group dialog
                    // stays.
                    UiThread.Find<Button>(UiThread.Form<OKCancelForm>(), "btnOK").PerformClick();
                    host.Close();
                    return true;
                });

            Assert.Equal(new[] { "Servers (1)", "Web farm (0)" }, groups);
            // Only the start of the refusal text is compared.
            Assert.StartsWith("The license allows -1 servers and -1 workstations", licenceRefused);
            // A fresh manager reads the stored data. Servers still has only web01, since db01 was
            // never added.
            manager = new ComputersManager();
            Assert.NotNull(manager.GetGroupByName("Web farm"));
            Assert.Equal(new[] { "web01" }, manager.GetComputers(servers.Id).Select(c => c.Name));
            TargetComputers targets = ReadChecksFile().Children.First(c => c.GeneralPropeties.Name == "Monitored").Children.Single().TargetComputers;
            Assert.False(targets.InheritFromParent);
            Assert.Equal(new[] { servers.Id }, targets.SelectedList);
        }

        [Fact]
        public void TheDashboardListsTheEnginesResultsByItsFourFiltersAnd24Hours7DaysOrADate()
        {
            ComputersManager manager = new ComputersManager();
            ComputerGroupInfo group = new ComputerGroupInfo { Name = "Servers" };
            manager.AddGroup(group);
            foreach (string computer in new[] { "web01", "web02", "lnx01" })
                manager.AddComputer(new ComputerInfo { Name = computer, GroupId = group.Id });
            // Called with tomorrow's date before the four rows below are seeded.
            MonitoringRepository.DeleteExpiredEvents(DateTime.Today.AddDays(1));
            // Noon keeps each row well inside its day. earlier is three days back: outside 24
            // hours but inside 7 days, so the views show 3 and 4 rows.
            DateTime today = DateTime.Today.AddHours(12), earlier = DateTime.Today.AddDays(-3).AddHours(12);
            // Two checks on three computers. web01's Web port appears twice, today and on earlier.
            MonitoringRepository.UpdateOrInsert(new[]
            {
                new MonitoringDashboardItem { CheckId = "1", CheckName = "Web port", CheckType = "TCP/IP", Computer = "web01", Event_Date = today, SucceedCount = 3 },
                new MonitoringDashboardItem { CheckId = "1", CheckName = "Web port", CheckType = "TCP/IP", Computer = "web02", Event_Date = today, FailedCount = 2 },
                new MonitoringDashboardItem { CheckId = "2", CheckName = "Disk", CheckType = "Disk space", Computer = "lnx01", IsLinux = true, Event_Date = today, SucceedCount = 1 },
                new MonitoringDashboardItem { CheckId = "1", CheckName = "Web port", CheckType = "TCP/IP", Computer = "web01", Event_Date = earlier, SucceedCount = 5 },
            });
            Checks(Folder("Servers", Tcp("Web port")));
            Dictionary<string, string[]> shown = new Dictionary<string, string[]>();
            NSMDashboard dashboard = null;
            DataGridView grid = null;
            string dateShown = null;
            int dateRows = -1;
            // Returns false until the grid has the expected row count, so the step repeats while
            // the grid catches up. It then stores the rows as sorted "computer check" strings
            // under the name given.
            Func<string, int, bool> keep = (name, rows) =>
            {
                if (grid.RowCount != rows)
                    return false;
                shown[name] = Enumerable.Range(0, rows).Select(r => grid.Rows[r].Cells["ComputerName"].Value + " " + grid.Rows[r].Cells["CheckName"].Value).OrderBy(t => t).ToArray();
                return true;
            };
            // Ticks a value in the combo, found by its private field name, then invokes the
            // private popup-closed handler so the dashboard applies it as after a user's choice.
            // Values ticked earlier are not unticked here.
            Action<string, string> filter = (combo, value) =>
            {
                PresentationControls.CheckBoxComboBox box = ComputersTests.Field<PresentationControls.CheckBoxComboBox>(dashboard, combo);
                box.CheckBoxItems[value].Checked = true;
                typeof(NSMDashboard).GetMethod("combo_OnPopupClosed", Private).Invoke(dashboard, new object[] { box, EventArgs.Empty });
            };
            Run(Rights.Read | Rights.Write | Rights.Update,
                (page, host) =>
                {
                    dashboard = UiThread.Find<NSMDashboard>(page);
                    grid = ComputersTests.Field<DataGridView>(dashboard, "dataGridView");
                    // The default 24-hour view: the three rows dated today.
                    return keep("24 hours", 3);
                },
                (page, host) =>
                {
                    // Index 1 is the 7-day view, which adds the earlier web01 row for 4 rows.
                    ComputersTests.Field<ComboBox>(dashboard, "cbDate").SelectedIndex = 1;
                    return true;
                },
                (page, host) => keep("7 days", 4),
                (page, host) =>
                {
                    // web01 within 7 days: today's row and the earlier one, 2 rows.
                    filter("cbComputer", "web01");
                    return true;
                },
                (page, host) => keep("computer", 2),
                (page, host) =>
                {
                    // Ticking the combo's "All ..." entry undoes the computer filter before the OS
                    // filter is ticked. Only lnx01 is flagged IsLinux, so 1 row is left.
                    filter("cbComputer", "All computers");
                    filter("osSpecificBoxComboBox", "Linux");
                    return true;
                },
                (page, host) => keep("os", 1),
                (page, host) =>
                {
                    // Name "Web port" over 7 days: web01 twice and web02, 3 rows.
                    filter("osSpecificBoxComboBox", "All OS");
                    filter("checkNamesComboBox", "Web port");
                    return true;
                },
                (page, host) => keep("name", 3),
                (page, host) =>
                {
                    // Type TCP/IP with index 2, the single-date view. The date comes from the
                    // calendar below.
                    filter("checkNamesComboBox", "All names");
                    filter("checkTypesComboBox", "TCP/IP");
                    ComputersTests.Field<ComboBox>(dashboard, "cbDate").SelectedIndex = 2;
                    MonthCalendar picker = ComputersTests.Field<MonthCalendar>(dashboard, "dtPicker");
                    // Picked on a system that writes its dates day first.
                    CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                    // The thread culture is switched only for the pick and the reads that follow.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                    try
                    {
                        // Invokes MonthCalendar's protected OnDateSelected with earlier's date,
                        // raising DateSelected as a user's pick does.
                        typeof(MonthCalendar).GetMethod("OnDateSelected", Private).Invoke(picker, new object[] { new DateRangeEventArgs(earlier.Date, earlier.Date) });
                        // Read while the switched culture is still set. The label must still read
                        // yyyy-MM-dd.
                        dateRows = grid.RowCount;
                        dateShown = ComputersTests.Field<Label>(dashboard, "lbDate").Text;
                    }
                    finally
                    {
                        // The culture is restored even if the invoke throws.
                        Thread.CurrentThread.CurrentCulture = culture;
                    }
                    return true;
                },
                (page, host) =>
                {
                    // TCP/IP on earlier's date leaves only web01's row from that day.
                    if (!keep("type and date", 1))
                        return false;
                    host.Close();
                    return true;
                });

            Assert.Equal(new[] { "lnx01 Disk", "web01 Web port", "web02 Web port" }, shown["24 hours"]);
            Assert.Equal(4, shown["7 days"].Length);
            Assert.Equal(new[] { "web01 Web port", "web01 Web port" }, shown["computer"]);
            Assert.Equal(new[] { "lnx01 Disk" }, shown["os"]);
            Assert.Equal(3, shown["name"].Length);
            // The check type and the date filter together give one row.
            Assert.Equal(new[] { "web01 Web port" }, shown["type and date"]);
            Assert.Equal(1, dateRows);
            // The label shows the picked date as yyyy-MM-dd, not in the day-first culture's form.
            Assert.Equal(earlier.ToString("yyyy-MM-dd"), dateShown);
        }

        [Fact]
        public void ALoginWithoutTheRightSeesTheEditorsAndTheWizardReadOnly()
        {
            Checks(Folder("Servers", Tcp("Web port")));
            // Every flag starts true, so a false after Run can only come from reading a control.
            bool newFolder = true, disable = true, ok = true, name = true, port = true, finish = true;
            // Only the Read right: the page can be viewed but should not take changes.
            Run(Rights.Read,
                (page, host) =>
                {
                    SelectFolder(page, "Servers");
                    // Menu items are only read for Enabled, never clicked.
                    newFolder = Menu(Tree(page), "Create new folder").Enabled;
                    SelectCheck(page, "Web port");
                    disable = Menu(page.ListViewControl.listView, "Disable check").Enabled;
                    ToolStripItem properties = Menu(page.ListViewControl.listView, "Properties");
                    // Properties still opens the dialog so its controls can be read.
                    Later(host, () => properties.PerformClick());
                    return true;
                },
                (page, host) =>
                {
                    OKCancelForm dialog = UiThread.Form<OKCancelForm>();
                    if (dialog == null)
                        return false;
                    ok = UiThread.Find<Button>(dialog, "btnOK").Enabled;
                    name = UiThread.Find<TextBox>(dialog, "txtName").Enabled;
                    // Port is found through its binding, as in the other tests, even though the
                    // Custom properties tab was not shown here.
                    port = Bound<TextBox>(dialog, "Port").Enabled;
                    // Cancel is clicked directly because it only closes the dialog. Create new
                    // check is deferred because the wizard is modal.
                    UiThread.Find<Button>(dialog, "btnCancel").PerformClick();
                    ToolStripItem newCheck = Menu(page.ListViewControl.listView, "Create new check");
                    Later(host, () => newCheck.PerformClick());
                    return true;
                },
                (page, host) =>
                {
                    NewCheckWizardUI wizard = UiThread.Form<NewCheckWizardUI>();
                    if (wizard == null)
                        return false;
                    TreeView kinds = UiThread.Find<TreeView>(wizard, "tree");
                    kinds.SelectedNode = Nodes(kinds.Nodes).First(n => n.Text == "TCP/IP");
                    // The Wizard control inside the form exposes its Next and Cancel buttons as
                    // fields.
                    Wizard steps = UiThread.Find<Wizard>(wizard);
                    // Three Next clicks move past kind, name and custom properties. Direct clicks
                    // are used because paging opens no dialog.
                    steps.btnNext.PerformClick();
                    steps.btnNext.PerformClick();
                    steps.btnNext.PerformClick();
                    // On the last page Next, the finish, must be disabled.
                    finish = steps.btnNext.Enabled;
                    // The wizard is cancelled before the window closes.
                    steps.btnCancel.PerformClick();
                    host.Close();
                    return true;
                });

            Assert.False(newFolder);
            Assert.False(disable);
            Assert.False(ok);
            Assert.False(name);
            Assert.False(port);
            Assert.False(finish);
        }
    }
}
