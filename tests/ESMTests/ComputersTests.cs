/*
 * Drives the event sources page through its user interface in xunit facts. Each fact first resets
 * the settings folder and seeds groups, computers or database servers, then hands Run an ordered
 * list of steps. Run hosts the page in a form of its own, with a HostContext so that the page's
 * background workers report back to that form's thread, and polls the steps in order, moving on
 * only when a step returns true. Steps reach private controls and handlers by reflection through
 * Field and Call, queue handlers that open modal dialogs with Later, and answer message boxes with
 * MessageStep. After the window closes, each fact checks what was kept by reloading settings or
 * reading the files the page wrote, and Dispose empties the settings again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CmdLineCommon;
using CommonUtils;
using CommonUtils.Computers;
using Computers;
using selmcrmi;
using selmcrmi.Authentication;
using selmcrmi.ComputersSettings;
using selmcrmi.DbStructure;
using selmcrmi.SQLServerAudit;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// Runs what is posted to it on the thread of its window. Mono's WinForms context posts to the
    /// thread that made the process's first control, which in a test run need not be UiThread's.
    /// </summary>
    class HostContext : System.Threading.SynchronizationContext
    {
        /// <summary>
        /// The control whose thread runs every posted callback; Post and Send both marshal through
        /// it.
        /// </summary>
        private readonly Control m_host;

        /// <summary>
        /// Reading Handle forces the window handle to be created at once, because BeginInvoke and
        /// Invoke on a control need a handle. Without this, a post that arrives before the form is
        /// shown would fail.
        /// </summary>
        public HostContext(Control host)
        {
            m_host = host;
            IntPtr handle = host.Handle;
        }

        /// <summary>
        /// Queues the callback on the host's thread and returns without waiting, which is the
        /// asynchronous half of the context.
        /// </summary>
        public override void Post(System.Threading.SendOrPostCallback d, object state)
        {
            m_host.BeginInvoke(d, state);
        }

        /// <summary>
        /// Runs the callback on the host's thread and blocks the caller until it finishes, as Send
        /// requires.
        /// </summary>
        public override void Send(System.Threading.SendOrPostCallback d, object state)
        {
            m_host.Invoke(d, state);
        }
    }

    /// <summary>
    /// The event sources page (039) in a window of its own, driven as a user drives it.
    /// </summary>
    public class ComputersTests : IDisposable
    {
        /// <summary>
        /// These flags find private and protected instance members, which is where the page keeps
        /// its controls, workers and event handlers.
        /// </summary>
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// Leaves no event sources to the other tests.
        /// </summary>
        public void Dispose()
        {
            // Called with no groups, Settings deletes the settings folder and reset.dat and
            // reloads, so no group or computer outlives the fact.
            Settings();
        }

        static string ResetFile
        {
            // The scan actions write their requests to this file, one line per computer. The scan
            // fact reads it back and deletes it after each action.
            get { return Path.Combine(Config.DataFolder, "reset.dat"); }
        }

        /// <summary>
        /// Empty settings, and the groups and computers given as "group:computer,computer".
        /// </summary>
        internal static ComputersManager Settings(params string[] groups)
        {
            // Deleting the folder and then calling RefreshSettings makes the configuration drop
            // whatever it still holds in memory, so every fact starts from empty settings.
            if (Directory.Exists(ConfigMgr.SettingsFolder))
                Directory.Delete(ConfigMgr.SettingsFolder, true);
            ConfigMgr.RefreshSettings();
            // An old reset.dat would add its lines to the scan requests that a later fact reads
            // back.
            File.Delete(ResetFile);
            ComputersManager manager = new ComputersManager();
            foreach (string text in groups)
            {
                // Each text must contain a colon. For "Lab:PC01,PC02" this makes the group Lab,
                // and the loop below adds PC01 and PC02 to it. A text without a colon throws when
                // index 1 is read.
                ComputerGroupInfo group = new ComputerGroupInfo { Name = text.Split(':')[0] };
                manager.AddGroup(group);
                // The computers take group.Id as it stands after AddGroup, so the group has to be
                // added before its computers.
                foreach (string name in text.Split(':')[1].Split(','))
                    manager.AddComputer(new ComputerInfo { Name = name, GroupId = group.Id });
            }
            return manager;
        }

        internal static T Field<T>(object owner, string name)
        {
            // GetField with NonPublic does not return private fields declared on a base class, so
            // the loop walks up the type chain until some level declares the field.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, Private);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            // Reached only when no level of the type chain declares the name, which makes a
            // renamed control fail loudly rather than return null.
            throw new MissingFieldException(name);
        }

        static void Call(object owner, string method, params object[] args)
        {
            // Only the runtime type's lookup is used. Protected methods it inherits, such as
            // TreeView.OnMouseDown, are still found, but a method that is private to a base class
            // is not, and the call then throws on null.
            owner.GetType().GetMethod(method, Private).Invoke(owner, args);
        }

        /// <summary>
        /// Shows the page with full rights and runs the steps one after the other, each until it
        /// returns true; the last one closes the window.
        /// </summary>
        static void Run(Func<ComputersPage, Form, bool>[] steps)
        {
            // Read, Write and Update rights for an empty Guid, so that every menu and action on
            // the page is enabled.
            UserRightsPolicy rights = new UserRightsPolicy();
            rights.CreateUserRightsPolicy(Rights.Read | Rights.Write | Rights.Update, Guid.Empty);
            RecordingFramework framework = new RecordingFramework();
            // The page reads the logged-in user's rights and the syslog and W3C licence flags from
            // these shared objects of the recording framework.
            framework.SetSharedObject("loginUserRightsPolicy", rights);
            framework.SetSharedObject("licHasSyslog", true);
            framework.SetSharedObject("licHasW3C", true);
            ComputersPage page = null;
            Form host = null;
            int step = 0;
            // The first delegate builds the window and shows it modally. The second is the poll
            // that the summary describes: it is called again until it returns true.
            Dialogs.Drive(() =>
            {
                // The page's workers report back through the thread's context. Mono's own posts
                // to the thread that first used it, which may be another test's; here the window
                // of the page takes the posts.
                bool autoInstall = WindowsFormsSynchronizationContext.AutoInstall;
                // With AutoInstall left on, creating the Form would install a WinForms context in
                // place of the HostContext set just below.
                WindowsFormsSynchronizationContext.AutoInstall = false;
                host = new Form { Size = new System.Drawing.Size(1000, 700) };
                // Set before the page is created, so the page's workers capture this context and
                // post their completions to the host's thread.
                System.Threading.SynchronizationContext.SetSynchronizationContext(new HostContext(host));
                try
                {
                    page = new ComputersPage { Framework = framework, Dock = DockStyle.Fill };
                    host.Controls.Add(page);
                    // ShowDialog blocks until the last step closes the host, and only then is the
                    // form disposed.
                    host.ShowDialog();
                    host.Dispose();
                }
                finally
                {
                    // Restored in finally so that a failing step does not leave AutoInstall off,
                    // or this context installed, for the next fact on the thread.
                    WindowsFormsSynchronizationContext.AutoInstall = autoInstall;
                    System.Threading.SynchronizationContext.SetSynchronizationContext(null);
                }
            }, () =>
            {
                // No step runs until the host is visible and the page has finished loading its SQL
                // settings, so the first step never sees a half-filled page.
                if (host == null || !host.Visible || Field<BackgroundWorker>(page, "backgroundWorkerLoadSQLSettings").IsBusy)
                    return false;
                // A step that returns false is simply called again on the next poll, so steps are
                // written as checks of the form "wait for X, then act".
                if (steps[step](page, host))
                    step++;
                // Polling ends once the last step has returned true. The last step of every fact
                // closes the host, which ends ShowDialog.
                return step == steps.Length;
            });
        }

        static void Later(Form host, Action action)
        {
            // The handler runs later on the host's message loop, so a handler that opens a modal
            // dialog does not block the step that started it, and polling carries on while the
            // dialog is open.
            host.BeginInvoke(action);
        }

        static void Answer(Form box, DialogResult answer)
        {
            // Setting DialogResult on a modally shown form closes it with that result, which is
            // what clicking the matching button would do.
            box.DialogResult = answer;
        }

        /// <summary>
        /// A step that waits for a message box, hands its text to keep and answers it; Cancel
        /// closes it.
        /// </summary>
        static Func<ComputersPage, Form, bool> MessageStep(Action<string> keep, DialogResult answer = DialogResult.Cancel)
        {
            return (page, host) =>
            {
                // A step made here keeps returning false until a message box is open. It then
                // records the box's text once and answers it.
                Form box = Dialogs.MessageBox();
                if (box == null)
                    return false;
                keep(Dialogs.MessageText(box));
                Answer(box, answer);
                return true;
            };
        }

        static TreeNode GroupNode(ComputersPage page)
        {
            // The first root node of the navigation tree holds the groups. Its first child is the
            // first group, and null means there are no groups.
            TreeNode root = Field<CalvaTro.UI.TreeNavigationPanel>(page, "navGroups").Nodes[0];
            return root.Nodes.Count > 0 ? root.Nodes[0] : null;
        }

        /// <summary>
        /// Selects the first group and waits for its list to hold count computers.
        /// </summary>
        static bool SelectGroup(ComputersPage page, int count)
        {
            CalvaTro.UI.TreeNavigationPanel tree = Field<CalvaTro.UI.TreeNavigationPanel>(page, "navGroups");
            // The node is assigned only when it is not already selected. Reassigning it on every
            // poll could start the fill worker again and keep the wait from ending.
            if (tree.SelectedNode != GroupNode(page))
                tree.SelectedNode = GroupNode(page);
            // True only once the fill worker is idle and the virtual list reports count rows. A
            // count of 0 therefore waits for an empty list, not merely for a selection.
            return !Field<BackgroundWorker>(page, "backgroundWorkerFillComputers").IsBusy
                && Field<ListView>(page, "lvComputers").VirtualListSize == count;
        }

        static string[] Texts(ListView list)
        {
            // A virtual list creates its items on demand, so each row is read by index up to
            // VirtualListSize.
            return Enumerable.Range(0, list.VirtualListSize).Select(i => list.Items[i].Text).ToArray();
        }

        [Fact]
        public void AGroupIsCreatedAndTheWizardListsTypedAndImportedComputersThatTheLicenceCheckRefuses()
        {
            // The names file holds PC02 twice and one line of blanks. The wizard is expected to
            // list PC02 only once and to skip the blank line, so the import adds exactly one name.
            Settings();
            string namesFile = Path.Combine(Path.GetTempPath(), "esm-computers-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(namesFile, new[] { "PC02", "PC02", "   " });
            string groupRefused = null, emptyRefused = null, licenceRefused = null, nodeText = null;
            int typed = 0, listed = 0;
            Run(new Func<ComputersPage, Form, bool>[] {
                (page, host) => { Later(host, () => Call(page, "menuCreateGroup_Click", null, EventArgs.Empty)); return true; },
                (page, host) =>
                {
                    DGroupProperties dialog = UiThread.Form<DGroupProperties>();
                    if (dialog == null)
                        return false;
                    // A name of spaces only is refused with a message while the dialog stays open;
                    // the next two steps check both.
                    UiThread.Find<TextBox>(dialog, "edName").Text = "  ";
                    Dialogs.ClickLater(dialog, "btnOK");
                    return true;
                },
                MessageStep(text => groupRefused = text),
                (page, host) =>
                {
                    DGroupProperties dialog = UiThread.Form<DGroupProperties>();
                    // Waits until the refusal box has closed and the dialog is still there, so the
                    // step types the real name into the same dialog.
                    if (Dialogs.MessageBox() != null || dialog == null)
                        return false;
                    UiThread.Find<TextBox>(dialog, "edName").Text = "Office";
                    Dialogs.ClickLater(dialog, "btnOK");
                    return true;
                },
                (page, host) =>
                {
                    // Waits until the properties dialog is gone and the new group is selected with
                    // an empty list before it opens the new computer wizard.
                    if (UiThread.Form<DGroupProperties>() != null || !SelectGroup(page, 0))
                        return false;
                    Later(host, () => Call(page, "menuGroupNewComputer_Click", null, EventArgs.Empty));
                    return true;
                },
                (page, host) =>
                {
                    NewComputerWizard wizard = UiThread.Form<NewComputerWizard>();
                    if (wizard == null)
                        return false;
                    // Next is pressed with an empty list, so the wizard refuses with a message,
                    // which the following step records.
                    Dialogs.ClickLater(wizard, "btnNext");
                    return true;
                },
                MessageStep(text => emptyRefused = text),
                (page, host) =>
                {
                    NewComputerWizard wizard = UiThread.Form<NewComputerWizard>();
                    // The wizard remains open after the refusal box closes. Only the blank second
                    // name is refused, so typed ends at 1.
                    if (Dialogs.MessageBox() != null)
                        return false;
                    TextBox name = UiThread.Find<TextBox>(wizard, "edComputer");
                    name.Text = "PC01";
                    UiThread.Find<Button>(wizard, "btnAdd").PerformClick();
                    name.Text = "   ";
                    UiThread.Find<Button>(wizard, "btnAdd").PerformClick();
                    typed = UiThread.Find<ListView>(wizard, "lvComputers").VirtualListSize;
                    // Mono's dialog otherwise opens its last folder or the desktop, and tells in a
                    // message box of its own when that folder does not exist.
                    Field<OpenFileDialog>(wizard, "openFileDialog").InitialDirectory = Path.GetDirectoryName(namesFile);
                    // The import button opens a modal file dialog, so it is clicked later from the
                    // message loop.
                    Dialogs.ClickLater(wizard, "btnImport");
                    return true;
                },
                (page, host) =>
                {
                    // Reaches into the file dialog's own name box and open button, and waits until
                    // the box is visible, which means the dialog is showing.
                    OpenFileDialog files = Field<OpenFileDialog>(UiThread.Form<NewComputerWizard>(), "openFileDialog");
                    ComboBox fileName = Field<ComboBox>(files, "fileNameComboBox");
                    if (fileName == null || !fileName.Visible)
                        return false;
                    fileName.Text = namesFile;
                    Field<Button>(files, "openSaveButton").PerformClick();
                    return true;
                },
                (page, host) =>
                {
                    NewComputerWizard wizard = UiThread.Form<NewComputerWizard>();
                    listed = UiThread.Find<ListView>(wizard, "lvComputers").VirtualListSize;
                    // Waits until the typed PC01 and the one imported PC02 are both in the list,
                    // since the import may land after this poll.
                    if (listed < 2)
                        return false;
                    Dialogs.ClickLater(wizard, "btnNext");
                    return true;
                },
                MessageStep(text => licenceRefused = text),
                (page, host) =>
                {
                    // The licence check keeps the wizard open; Cancel closes it (the first
                    // close request after a refused page is dropped, as the wizard does).
                    NewComputerWizard wizard = UiThread.Form<NewComputerWizard>();
                    // Cancel is clicked on every poll while the wizard still exists, because the
                    // first close request is dropped. The step goes on only once the wizard has
                    // gone and the group still lists no computers.
                    if (wizard != null)
                        UiThread.Find<Button>(wizard, "btnCancel").PerformClick();
                    if (UiThread.Form<NewComputerWizard>() != null || !SelectGroup(page, 0))
                        return false;
                    // The group's node text carries its count of computers, so "Office (0)"
                    // confirms that the refused wizard added nothing.
                    nodeText = GroupNode(page).Text;
                    host.Close();
                    return true;
                } });

            File.Delete(namesFile);
            Assert.Equal("Enter a name for the group.", groupRefused);
            Assert.Equal("Add at least one computer to the list.", emptyRefused);
            Assert.Equal(1, typed);
            Assert.Equal(2, listed);
            Assert.Equal("The license allows -1 servers and -1 workstations: 4 licenses are missing.", licenceRefused);
            // With no valid key nothing is added to the group.
            ComputersManager manager = new ComputersManager();
            // A new ComputersManager reads the stored settings, so this checks what was saved and
            // not what the page held in memory.
            Assert.Empty(manager.GetComputers(manager.GetGroupByName("Office").Id));
            Assert.Equal("Office (0)", nodeText);
        }

        [Fact]
        public void AComputersCredentialsAndLogsAreKeptAndALicenceTypeBeyondTheLicenceIsRefused()
        {
            ComputersManager manager = Settings("Lab:PC01");
            // Rule folders of Windows events: Mid, with Leaf and Leaf2, under "Windows Events".
            Guid root = Guid.NewGuid(), windows = Guid.NewGuid(), mid = Guid.NewGuid(), leaf = Guid.NewGuid(), leaf2 = Guid.NewGuid();
            // Folders are stored as child objects keyed by Guid, each with a Name and a ParentId.
            // An empty ParentId makes "All rules" the root, and Flush writes them before the page
            // loads.
            DObj folders = ConfigMgr.GetObject("ESM Settings.Rule Folders");
            foreach (Tuple<Guid, string, Guid> folder in new[] { Tuple.Create(root, "All rules", Guid.Empty), Tuple.Create(windows, "Windows Events", root),
                Tuple.Create(mid, "Mid", windows), Tuple.Create(leaf, "Leaf", mid), Tuple.Create(leaf2, "Leaf2", mid) })
            {
                folders.GetObj(folder.Item1.ToString()).Set("Name", folder.Item2);
                folders.GetObj(folder.Item1.ToString()).Set("ParentId", folder.Item3);
            }
            ConfigMgr.FlushSettings();
            string licenceRefused = null;
            Run(new Func<ComputersPage, Form, bool>[] {
                (page, host) =>
                {
                    // PC01 is the only computer in Lab, so row 0 is selected and its properties
                    // dialog is opened from the message loop.
                    if (!SelectGroup(page, 1))
                        return false;
                    Field<ListView>(page, "lvComputers").SelectedIndices.Add(0);
                    Later(host, () => Call(page, "actionEditComputer_LinkClicked", null, null));
                    return true;
                },
                (page, host) =>
                {
                    DComputerProperties dialog = UiThread.Form<DComputerProperties>();
                    if (dialog == null)
                        return false;
                    // Setting the computer's own type to Server, while the group's type is
                    // inherited elsewhere, is refused by the licence check and leaves the dialog
                    // open.
                    UiThread.Find<CheckBox>(dialog, "chkInheritEvSourceType").Checked = false;
                    UiThread.Find<RadioButton>(dialog, "rbServer").Checked = true;
                    Dialogs.ClickLater(dialog, "btnOK");
                    return true;
                },
                MessageStep(text => licenceRefused = text),
                (page, host) =>
                {
                    DComputerProperties dialog = UiThread.Form<DComputerProperties>();
                    if (Dialogs.MessageBox() != null)
                        return false;
                    // Goes back to the inherited type, then sets the computer's own logon
                    // credentials and its own event logs. The Profiles tab is selected before Add
                    // is clicked.
                    UiThread.Find<CheckBox>(dialog, "chkInheritEvSourceType").Checked = true;
                    UiThread.Find<CheckBox>(dialog, "chkInheritCredentials").Checked = false;
                    UiThread.Find<CheckBox>(dialog, "chkLogonCredentials").Checked = true;
                    UiThread.Find<TextBox>(dialog, "edLogonUserName").Text = "CORP\\admin";
                    UiThread.Find<TextBox>(dialog, "edLogonPassword").Text = "s3cret-pw";
                    UiThread.Find<CheckBox>(dialog, "chkInheritEventLogs").Checked = false;
                    Field<TabControl>(dialog, "tabProperties").SelectedTab = Field<TabPage>(dialog, "tabPageProfiles");
                    Dialogs.ClickLater(dialog, "btnAddEvtLog");
                    return true;
                },
                (page, host) =>
                {
                    DSelectEvtLog logs = UiThread.Form<DSelectEvtLog>();
                    if (logs == null)
                        return false;
                    // Types a log name, adds it to the list, and confirms with OK, which closes
                    // the log dialog.
                    UiThread.Find<TextBox>(logs, "edNewLog").Text = "Application";
                    UiThread.Find<Button>(logs, "btnAddLog").PerformClick();
                    UiThread.Find<Button>(logs, "btnOK").PerformClick();
                    return true;
                },
                (page, host) =>
                {
                    // Waits for the log dialog to close before it works on the properties dialog
                    // again.
                    if (UiThread.Form<DSelectEvtLog>() != null)
                        return false;
                    DComputerProperties dialog = UiThread.Form<DComputerProperties>();
                    UiThread.Find<RadioButton>(dialog, "rbProcessWin").Checked = true;
                    // A click on the check of "Windows Events" checks it all, one on Leaf, two
                    // levels below, unchecks Leaf alone.
                    TreeView tree = Field<TreeView>(dialog, "profilesTreeWin");
                    tree.ExpandAll();
                    // tree.Nodes[0] is "Windows Events", and its first child is Mid, whose
                    // children hold Leaf. After both clicks Leaf2 is the only checked leaf, which
                    // the assertion on Profiles expects.
                    foreach (TreeNode node in new[] { tree.Nodes[0], tree.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "Leaf") })
                    {
                        // Mouse coordinates are computed at the node's vertical middle.
                        int y = node.Bounds.Top + node.Bounds.Height / 2;
                        // Scans from the tree's left edge toward the node's text for the first x
                        // where the hit test reports the state image, that is the check box. First
                        // throws if there is none.
                        int x = Enumerable.Range(0, node.Bounds.Left).First(i => tree.HitTest(i, y).Location == TreeViewHitTestLocations.StateImage);
                        // Raises the tree's protected OnMouseDown directly, the same path a real
                        // click on the check box takes.
                        Call(tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
                    }
                    Dialogs.ClickLater(dialog, "btnOK");
                    return true;
                },
                (page, host) =>
                {
                    // Waits until OK has closed the dialog, so its values have been saved.
                    if (UiThread.Form<DComputerProperties>() != null)
                        return false;
                    host.Close();
                    return true;
                } });

            Assert.Equal("The license allows -1 servers, and all of them are in use.", licenceRefused);
            // Read again from the files, as after a restart.
            ConfigMgr.RefreshSettings();
            ComputerInfo computer = manager.GetComputerByName("PC01");
            Assert.False(computer.InheritCredentials);
            Assert.Equal("CORP\\admin", computer.UserName);
            Assert.Equal("s3cret-pw", computer.Password);
            // The password comes back through the manager, yet the settings file never contains it
            // as plain text.
            Assert.DoesNotContain("s3cret-pw", File.ReadAllText(Path.Combine(ConfigMgr.SettingsFolder, "ESM Settings.Computers.xml")));
            Assert.False(computer.WindowsEventsInheritSettings);
            // The saved logs are ids; each one is turned back into its log name through the
            // structure info to compare with "Application".
            Assert.Equal(new[] { "Application" }, computer.WindowsEventsLogs.Select(id => DbStructureInfo.GetLogTableInfoById(id).LogName));
            Assert.True(computer.InheritIsServer);
            // Only the leaf that remains checked is stored. "Windows Events" and Mid are not
            // listed, even though Windows Events was clicked.
            Assert.Equal(new[] { leaf2 }, computer.Profiles);
        }

        [Fact]
        public void ComputersAndGroupsAreDisabledEnabledAndDeletedAfterAsking()
        {
            ComputersManager manager = Settings("Lab:PC01,PC02");
            List<bool> states = new List<bool>();
            List<string> questions = new List<string>();
            int afterNo = 0;
            Run(new Func<ComputersPage, Form, bool>[] {
                (page, host) =>
                {
                    // Waits for both computers of Lab, then selects PC01 (row 0).
                    if (!SelectGroup(page, 2))
                        return false;
                    Field<ListView>(page, "lvComputers").SelectedIndices.Add(0);
                    // Disable and Enable do not ask first, so they are called directly and PC01's
                    // Enabled flag is read after each: false, then true.
                    Call(page, "menuComputerDisable_Click", Field<ToolStripMenuItem>(page, "menuComputerDisable"), EventArgs.Empty);
                    states.Add(manager.GetComputerByName("PC01").Enabled);
                    Call(page, "menuComputerEnable_Click", Field<ToolStripMenuItem>(page, "menuComputerEnable"), EventArgs.Empty);
                    states.Add(manager.GetComputerByName("PC01").Enabled);
                    // Delete asks a question first, so it is queued, and the answer No comes from
                    // the next step.
                    Later(host, () => Call(page, "menuComputerDelete_Click", null, EventArgs.Empty));
                    return true;
                },
                MessageStep(text => questions.Add(text), DialogResult.No),
                (page, host) =>
                {
                    if (Dialogs.MessageBox() != null)
                        return false;
                    // After the answer No, both computers must still exist, which afterNo records.
                    afterNo = manager.GetAllComputers().Count;
                    Later(host, () => Call(page, "menuComputerDelete_Click", null, EventArgs.Empty));
                    return true;
                },
                MessageStep(text => { }, DialogResult.Yes),
                (page, host) =>
                {
                    // After the answer Yes, waits for the delete worker to finish and for Lab to
                    // list only PC02.
                    if (Dialogs.MessageBox() != null || Field<BackgroundWorker>(page, "backgroundWorkerDeleteComputers").IsBusy || !SelectGroup(page, 1))
                        return false;
                    // The handler is given the Disable menu item as its sender, and the group is
                    // expected to end disabled, which is the third state, false.
                    Call(page, "menuGroupEnable_Click", Field<ToolStripMenuItem>(page, "menuGroupDisable"), EventArgs.Empty);
                    states.Add(manager.GetGroupByName("Lab").Enabled);
                    Later(host, () => Call(page, "menuGroupDelete_Click", null, EventArgs.Empty));
                    return true;
                },
                MessageStep(text => questions.Add(text), DialogResult.Yes),
                (page, host) =>
                {
                    // Done once the confirmation is closed and the tree holds no group node.
                    if (Dialogs.MessageBox() != null || GroupNode(page) != null)
                        return false;
                    host.Close();
                    return true;
                } });

            Assert.Equal(new[] { false, true, false }, states);
            Assert.Equal(new[] { "Delete the selected computers?", "Delete the selected group and everything in it?" }, questions);
            Assert.Equal(2, afterNo);
            ConfigMgr.RefreshSettings();
            // After the reload, deleting the group also removed its remaining computer, so both
            // lists are empty.
            Assert.Empty(ComputersManager.GetGroups());
            Assert.Empty(manager.GetAllComputers());
        }

        [Fact]
        public void TheListsOfAllComputersAndAllServersSortByTheClickedColumn()
        {
            // Two groups whose names sort in the opposite order to their computers, so a sort by
            // the group column puts a-pc first.
            Settings("B-group:b-pc,c-pc", "A-group:a-pc");
            SQLServerAuditSettings sql = SQLServerAuditSettingsMgr.LoadSettings();
            SQLGroupInfo databases = new SQLGroupInfo { Name = "Databases" };
            databases.Servers.Add(new SQLServerInfo { Name = "SQL2" });
            databases.Servers.Add(new SQLServerInfo { Name = "SQL1" });
            sql.Groups.Add(databases);
            // This group is of type Oracle. The list of all database servers shown below is
            // expected to hold only SQL1 and SQL2 (size 2).
            SQLGroupInfo oracles = new SQLGroupInfo { Name = "Oracles", SqlServerType = SQLType.Oracle };
            oracles.Servers.Add(new SQLServerInfo { Name = "ORA1" });
            sql.Groups.Add(oracles);
            SQLServerAuditSettingsMgr.SaveSettings(sql);
            List<string[]> orders = new List<string[]>();
            Run(new Func<ComputersPage, Form, bool>[] {
                (page, host) =>
                {
                    ListView all = Field<ListView>(page, "lvAllComputers");
                    // Waits until the fill worker is idle and all three computers are listed.
                    if (Field<BackgroundWorker>(page, "backgroundWorkerFillAllComputers").IsBusy || all.VirtualListSize != 3)
                        return false;
                    // Clicking column 0 sorts ascending (a, b, c), clicking the same column again
                    // reverses it (c, b, a), and clicking column 1 sorts by group, so A-group's
                    // a-pc comes first.
                    foreach (int column in new[] { 0, 0, 1 })
                    {
                        Call(page, "lvAllComputers_ColumnClick", all, new ColumnClickEventArgs(column));
                        orders.Add(Texts(all));
                    }
                    // Index 1 switches the page to database servers, which starts the fill worker
                    // that the next step waits for.
                    Field<ComboBox>(page, "cbGroupType").SelectedIndex = 1;
                    return true;
                },
                (page, host) =>
                {
                    ListView all = Field<ListView>(page, "lvAllSqlServers");
                    if (Field<BackgroundWorker>(page, "backgroundWorkerFillSqlAllServers").IsBusy || all.VirtualListSize != 2)
                        return false;
                    // Two clicks on the name column: SQL1 before SQL2, then the reverse.
                    foreach (int column in new[] { 0, 0 })
                    {
                        Call(page, "lvAllSqlServers_ColumnClick", all, new ColumnClickEventArgs(column));
                        orders.Add(Texts(all));
                    }
                    host.Close();
                    return true;
                } });

            Assert.Equal(new[] { "a-pc", "b-pc", "c-pc" }, orders[0]);
            Assert.Equal(new[] { "c-pc", "b-pc", "a-pc" }, orders[1]);
            Assert.Equal("a-pc", orders[2][0]);
            Assert.Equal(new[] { "SQL1", "SQL2" }, orders[3]);
            Assert.Equal(new[] { "SQL2", "SQL1" }, orders[4]);
        }

        [Fact]
        public void ScanNowWritesTheScanRequestsAndTheReportStartsTheViewerWithEsmreport()
        {
            ComputersManager manager = Settings("Lab:PC01,PC02");
            string home = Path.GetDirectoryName(typeof(ComputersPage).Assembly.Location);
            string report = Path.Combine(home, "esmreport.exe");
            string argsFile = Path.Combine(Path.GetTempPath(), "esm-report-args-" + Guid.NewGuid().ToString("N") + ".txt");
            // A report program that keeps its arguments, one a line, run by the viewer in place
            // of esmreport.exe, which is put back afterwards.
            File.Move(report, report + ".real");
            // The script writes each of its arguments on a line of its own into argsFile, so the
            // test can read the command line the viewer used.
            File.WriteAllText(report, "#!/bin/sh\nprintf '%s\\n' \"$@\" > " + argsFile + "\n");
            // A script written this way cannot be run until its execute bit is set; WaitForExit
            // makes sure that happens before the page starts it.
            System.Diagnostics.Process.Start("chmod", "+x " + report).WaitForExit();
            List<string[]> requests = new List<string[]>();
            string[] computerReport = null;
            try
            {
                Run(new Func<ComputersPage, Form, bool>[] {
                    (page, host) =>
                    {
                        if (!SelectGroup(page, 2))
                            return false;
                        // Row 1 is PC02, so both computer scans and the computer report target
                        // PC02.
                        Field<ListView>(page, "lvComputers").SelectedIndices.Add(1);
                        // Each action writes reset.dat synchronously. Reading and deleting it
                        // between actions keeps every action's lines apart.
                        foreach (string action in new[] { "menuComputerScanNow_Click", "menuComputerResetAndScan_Click", "menuGroupScanNow_Click" })
                        {
                            Call(page, action, null, EventArgs.Empty);
                            requests.Add(File.ReadAllLines(ResetFile));
                            File.Delete(ResetFile);
                        }
                        Call(page, "menuComputerReport_Click", null, EventArgs.Empty);
                        return true;
                    },
                    (page, host) =>
                    {
                        // The report runs on bwReport. Once it is idle, the script has written its
                        // arguments.
                        if (Field<BackgroundWorker>(page, "bwReport").IsBusy)
                            return false;
                        computerReport = File.ReadAllLines(argsFile);
                        File.Delete(argsFile);
                        // Switching to database servers makes the next report a group report on
                        // their root.
                        Field<ComboBox>(page, "cbGroupType").SelectedIndex = 1;
                        return true;
                    },
                    (page, host) =>
                    {
                        // The group report of the root of the database servers covers everything.
                        if (Field<BackgroundWorker>(page, "backgroundWorkerFillSqlAllServers").IsBusy || !Field<ListView>(page, "lvAllSqlServers").Visible)
                            return false;
                        Call(page, "menuGroupReport_Click", null, EventArgs.Empty);
                        return true;
                    },
                    (page, host) =>
                    {
                        // Waits for the second report before closing, so argsFile holds its
                        // arguments when asserted below.
                        if (Field<BackgroundWorker>(page, "bwReport").IsBusy)
                            return false;
                        host.Close();
                        return true;
                    } });
            }
            finally
            {
                // Runs even when a step fails, so the real program is always put back in place of
                // the script.
                File.Delete(report);
                File.Move(report + ".real", report);
            }

            string pc02 = manager.GetComputerByName("PC02").Id.ToString();
            // Each line is the computer id and a flag. A plain scan writes 0, and reset and scan
            // writes 1.
            Assert.Equal(new[] { pc02 + ";0" }, requests[0]);
            Assert.Equal(new[] { pc02 + ";1" }, requests[1]);
            // The group scan writes one line per computer in an order the test does not fix, so
            // both sides are sorted before comparing.
            Assert.Equal(manager.GetAllComputers().Select(c => c.Id + ";0").OrderBy(l => l), requests[2].OrderBy(l => l));
            Assert.Equal(new[] { "/type:configuration", "/format:HTML", "/source:PC02", "/DisplayProgress" }, computerReport);
            // The group report names no /source, unlike the computer report, whose /source is
            // PC02.
            Assert.Equal(new[] { "/type:configuration", "/format:HTML", "/DisplayProgress" }, File.ReadAllLines(argsFile));
            File.Delete(argsFile);
        }

        [Fact]
        public void TheFaqLinkOpensNothingWithoutAHelpTopicsFile()
        {
            Settings();
            Run(new Func<ComputersPage, Form, bool>[] {
                (page, host) =>
                {
                    // The fact passes when the handler returns without throwing and the window
                    // then closes.
                    Call(page, "actionLinkFAQ_LinkClicked", null, null);
                    host.Close();
                    return true;
                } });
        }

        [Fact]
        public void RemoteWindowsCallsFailAsTheCodeHandlesThem()
        {
            // The helper is looked up by name in the page's assembly and its static methods are
            // called through reflection.
            Type helper = typeof(ComputersPage).Assembly.GetType("Computers.Data.GetOSHelper");
            // No share of another computer can be reached: the OS version and the machine type
            // are unknown (-1).
            Assert.Equal(-1, helper.GetMethod("GetOsVersion").Invoke(null, new object[] { "winhost", null, null }));
            // Both calls return -1 rather than throwing when the other computer cannot be reached.
            Assert.Equal(-1, helper.GetMethod("GetMachineType").Invoke(null, new object[] { "winhost", "user", "pass", false }));
            // The network lists no machines; the search tells why.
            Win32Exception browse = Assert.Throws<Win32Exception>(() => new Domains().BrowseDomain("WORKGROUP"));
            Assert.Equal(6118, browse.NativeErrorCode);
            // The remote registry is not reached; the exception reaches the caller, as the code says.
            Assert.ThrowsAny<Exception>(() => helper.GetMethod("IsISAServer").Invoke(null, new object[] { "winhost" }));
        }

        [Fact]
        public void LicenceCountsTakeTheGroupsTypeAScanAndEachDatabaseServersHostOnce()
        {
            ComputersManager manager = Settings("Desks:PC01,PC02", "Servers:SRV1");
            ComputerGroupInfo servers = manager.GetGroupByName("Servers");
            // Marking the group as servers makes SRV1 count as a server.
            servers.IsServer = true;
            manager.UpdateGroup(servers);
            ComputerInfo detected = manager.GetComputerByName("PC02");
            // The scanned type includes the IsServer flag, so PC02 counts as a server although its
            // group does not. That gives SRV1 and PC02 as servers (2), with PC01 the only
            // workstation (1).
            detected.MachineFunctionalType = 0x20000 + ComputerTypes.IsServer;
            manager.UpdateComputer(detected);
            Assert.Equal(2, ComputerTypes.ServersCount);
            Assert.Equal(1, ComputerTypes.WorkstationsCount);

            // A SQL Server on a monitored workstation makes it a server; a named instance on a
            // host with another instance takes no second licence.
            SQLServerAuditSettings sql = SQLServerAuditSettingsMgr.LoadSettings();
            SQLGroupInfo group = new SQLGroupInfo { Name = "Databases" };
            // pc01\SALES matches the monitored PC01 even though the case differs, so PC01 becomes
            // a server. DB1 and DB1\HR share one host and take one licence between them.
            group.Servers.Add(new SQLServerInfo { Name = "pc01\\SALES" });
            group.Servers.Add(new SQLServerInfo { Name = "DB1" });
            group.Servers.Add(new SQLServerInfo { Name = "DB1\\HR" });
            sql.Groups.Add(group);
            SQLServerAuditSettingsMgr.SaveSettings(sql);
            // Servers are SRV1, PC02, PC01 and DB1, which gives 4; no workstations remain, so the
            // total is 4.
            Assert.Equal(4, ComputerTypes.ServersCount);
            Assert.Equal(0, ComputerTypes.WorkstationsCount);
            Assert.Equal(4, ComputerTypes.ComputersCount);
        }
    }
}
