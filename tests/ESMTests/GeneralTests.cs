/*
 * Drives the general licence page (GeneralPage) through a RecordingFramework, both inside the
 * running console and hosted on its own form, and checks what it shows and sends. The console test
 * starts the product's entry point on a UI thread, answers the reminder, then reads the page and
 * its bottom note. The other tests open the key dialog through OnRequest, save a hacked-key flag
 * in the licence file, or fill in computer and SQL Server settings and read the details list.
 * Tests that write the licence file or the settings folder delete it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CalvaTro;
using CommonUtils;
using General;
using selmcrmi;
using selmcrmi.Authentication;
using selmcrmi.ComputersSettings;
using selmcrmi.SQLServerAudit;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// The licence page idGeneral (018) in the console and on its own, with the stand-in licence
    /// validator that accepts no key.
    /// </summary>
    public class GeneralTests
    {
        /// <summary>
        /// Also stores the login rights policy object under backup_loginUserRightsPolicy. The
        /// hacked-key test checks that this same object is back in loginUserRightsPolicy once the
        /// flag is cleared.
        /// </summary>
        static RecordingFramework Framework(Rights rights)
        {
            RecordingFramework framework = Dialogs.Framework(rights);
            framework.SetSharedObject("backup_loginUserRightsPolicy", framework.Shared["loginUserRightsPolicy"]);
            return framework;
        }

        /// <summary>
        /// Reads the text of the named child control; a control that isn't found gives a null
        /// reference here.
        /// </summary>
        static string Text(Control page, string label)
        {
            return UiThread.Find<Control>(page, label).Text;
        }

        [Fact]
        public void TheReminderAndTheInitializerOpenTheLicencePageWithTheProductKeyAndVerdict()
        {
            string shortName = new Branding().GetProperty("ProductNameShort");
            string product = null, key = null, verdict = null, note = null;
            bool pageShown = false;
            Exception failure = null;
            // The Every callback returns false while the main form or page is missing and true
            // once it has read the page and chosen Exit. Any exception it throws is kept in
            // failure and checked after the run.
            UiThread.Run(() =>
            {
                UiThread.Every(() =>
                {
                    Form main = UiThread.Form<Form>(f => f.Text == shortName);
                    Nagware.NWDialog reminder = UiThread.Form<Nagware.NWDialog>();
                    // The main form is recognised by the short product name as its title.
                    if (main == null)
                        return false;
                    // The reminder has to be dealt with first; the callback returns false and
                    // looks again on its next call.
                    if (reminder != null)
                    {
                        // "Enter a license key" closes the reminder and asks for the licence page.
                        UiThread.Click(UiThread.Find<LinkLabel>(reminder, "lnkUpdateKey"));
                        return false;
                    }
                    GeneralPage page = UiThread.Find<GeneralPage>(main);
                    if (page == null)
                        return false;
                    // The values are read here, on the UI thread, and only asserted after Run
                    // returns.
                    pageShown = page.Visible;
                    product = Text(page, "lblProduct");
                    key = Text(page, "lblLicenseKeyInvalidValue");
                    verdict = Text(page, "lblLicenseTypeInvalidValue");
                    bool visible;
                    BottomNoteType type;
                    // The note text comes from the console's own framework; a RecordingFramework
                    // would always report an empty text.
                    page.Framework.GetBottomNoteBarInfo(out visible, out note, out type);
                    ((ToolStripMenuItem)main.MainMenuStrip.Items[0]).DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "E&xit").PerformClick();
                    // Choosing Exit closes the console, so the entry point and then Run can
                    // return.
                    return true;
                }, ex => failure = ex);
                // Invoke gets no arguments, so the console starts as if run with none.
                typeof(esmui.ProductInformation).Assembly.EntryPoint.Invoke(null, null);
            });

            Assert.Null(failure);
            Assert.True(pageShown);
            Assert.Equal(new Branding().GetProperty("ProductNameLong"), product);
            // The key shown is whatever the licence file holds, read again through a new Licensing
            // object.
            Assert.Equal(new Licensing().LicenseKey, key);
            Assert.Equal("Invalid license key", verdict);
            // The initializer's warning (operation 7: invalid key) is the band at the bottom.
            Assert.Equal("The license key is not valid and events are not processed. Click here to enter a valid license key.", note);
        }

        [Fact]
        public void AKeyEnteredIsStoredAuditedAndJudgedAnEmptyOneToo()
        {
            // Each licence key change is audited as a line appended to this CSV; the last line is
            // checked after each change.
            string audit = Path.Combine(Config.DebugFolder, "auditoperations.csv");
            RecordingFramework framework = Framework(Rights.Read | Rights.Write);
            GeneralPage page = new GeneralPage();
            page.Framework = framework;
            try
            {
                // The empty key follows a non-empty one, showing that an empty key is also stored,
                // audited and judged invalid.
                foreach (string key in new[] { "AAAA-BBBB-CCCC", "" })
                {
                    // The audit line names the previous key, so it is read before the dialog
                    // replaces it.
                    string before = new Licensing().LicenseKey;
                    // Drive makes the request and answers the dialog it opens: the callback waits
                    // for DEditLicenseKey, types the key and presses OK.
                    Dialogs.Drive(() => page.OnRequest("plnware", "select", "updateLic"), () =>
                    {
                        DEditLicenseKey dialog = UiThread.Form<DEditLicenseKey>();
                        if (dialog == null)
                            return false;
                        UiThread.Find<TextBox>(dialog, "txtLicenseKey").Text = key;
                        UiThread.Find<Button>(dialog, "btnOK").PerformClick();
                        return true;
                    });
                    Assert.Equal(key, new Licensing().LicenseKey);
                    // Trim removes the blank left by an empty previous key. Before = "" expects
                    // the tail 'Licensing : Change license key"', while before = AAAA-BBBB-CCCC
                    // expects 'Licensing : Change license key AAAA-BBBB-CCCC"'.
                    Assert.EndsWith(("Licensing : Change license key " + before).Trim() + "\"", File.ReadAllLines(audit).Last());
                    // The page refreshed and shows the key and the validator's verdict.
                    Assert.Equal(key, Text(page, "lblLicenseKeyInvalidValue"));
                    Assert.Equal("Invalid license key", Text(page, "lblLicenseTypeInvalidValue"));
                }
                // The request carries an empty argument list, which leaves the trailing blank in
                // the recorded text.
                Assert.Contains("idComputers refreshRightview ", framework.Requests);

                // A login without write rights sees the key but can't change it.
                page.Framework = Framework(Rights.Read);
                // Starts as true so the assertion fails if the dialog never reports its button.
                bool okEnabled = true;
                Dialogs.Drive(() => page.OnRequest("plnware", "select", "updateLic"), () =>
                {
                    DEditLicenseKey dialog = UiThread.Form<DEditLicenseKey>();
                    if (dialog == null)
                        return false;
                    okEnabled = UiThread.Find<Button>(dialog, "btnOK").Enabled;
                    UiThread.Find<Button>(dialog, "btnCancel").PerformClick();
                    return true;
                });
                Assert.False(okEnabled);
            }
            finally
            {
                // Removing the licence file keeps the keys entered here out of the other tests.
                File.Delete(Licensing.FileName);
            }
        }

        [Fact]
        public void AHackedKeyCutsTheLoginsRightsUntilTheFlagGoes()
        {
            RecordingFramework framework = Framework(Rights.Read | Rights.Write);
            object loginRights = framework.Shared["loginUserRightsPolicy"];
            GeneralPage page = new GeneralPage();
            page.Framework = framework;
            Licensing licensing = new Licensing();
            // The flag is saved to the licence file, where the licensing part reads it on refresh.
            licensing.HackedKey = true;
            licensing.SaveUpdates();
            try
            {
                // OnSelect builds the page's parts, and RefreshData on the licensing part then
                // applies the flag.
                UiThread.Run(() => { page.OnSelect(); UiThread.Find<LicensingPage>(page).RefreshData(); });
                // With the flag set, the General.Licensing right of the login is cut to DBAccess.
                Assert.Equal(Rights.DBAccess, ((UserRightsPolicy)framework.Shared["loginUserRightsPolicy"]).GetRightPolicy("General.Licensing"));
                Assert.Contains("idComputers select showsuspectmsg", framework.Requests);
                // Servers and workstations allowed and still free (none counted here).
                Assert.Equal("-1 servers (0 still free), -1 workstations (0 still free)", Text(page, "lblLicenseTypeValue"));

                // Once the flag is cleared and the page refreshed, the very policy object held
                // before must be back, not a copy.
                licensing.HackedKey = false;
                licensing.SaveUpdates();
                UiThread.Run(() => UiThread.Find<LicensingPage>(page).RefreshData());
                Assert.Same(loginRights, framework.Shared["loginUserRightsPolicy"]);
            }
            finally
            {
                File.Delete(Licensing.FileName);
            }
        }

        [Fact]
        public void ShowDetailsListsEveryComputerAndSqlServerSortable()
        {
            ComputersManager computers = new ComputersManager();
            // PC0 to PC2 join the server group, which has one Windows log; PC3 to PC9 join
            // Desktops.
            ComputerGroupInfo servers = new ComputerGroupInfo { Name = "Servers", IsServer = true, WindowsEventsLogs = new List<Guid> { Guid.NewGuid() } };
            ComputerGroupInfo desktops = new ComputerGroupInfo { Name = "Desktops" };
            computers.AddGroup(servers);
            computers.AddGroup(desktops);
            for (int i = 0; i < 10; i++)
                computers.AddComputer(new ComputerInfo { Name = "PC" + i, GroupId = i < 3 ? servers.Id : desktops.Id });
            // The SQL group holds two servers, one named like the computer PC0.
            SQLServerAuditSettings sql = SQLServerAuditSettingsMgr.LoadSettings();
            SQLGroupInfo databases = new SQLGroupInfo { Name = "Databases" };
            databases.Servers.Add(new SQLServerInfo { Name = "DB1\\SQLEXPRESS" });
            databases.Servers.Add(new SQLServerInfo { Name = "PC0" });
            sql.Groups.Add(databases);
            SQLServerAuditSettingsMgr.SaveSettings(sql);
            GeneralPage page = new GeneralPage();
            page.Framework = Framework(Rights.Read | Rights.Write);
            List<string[]> rows = null, byGroup = null;
            string status = null;
            try
            {
                // The page sits in a modal form; after the dialog the synchronization context is
                // reset so the one set below does not outlive the test.
                Form host = new Form();
                int stage = 0;
                Dialogs.Drive(() =>
                {
                    host.Controls.Add(page);
                    page.OnSelect();
                    try { host.ShowDialog(); }
                    finally { SynchronizationContext.SetSynchronizationContext(null); }
                }, () =>
                {
                    ListView list = UiThread.Find<ListView>(page, "lvComputers");
                    Func<List<string[]>> read = () => Enumerable.Range(0, list.VirtualListSize)
                        .Select(i => list.Items[i].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToList();
                    // The link is clicked only on the first call; later calls just wait for the
                    // list to fill.
                    if (stage++ == 0)
                    {
                        // A HostContext for the host form is installed before the click.
                        SynchronizationContext.SetSynchronizationContext(new HostContext(host));
                        UiThread.Click(UiThread.Find<LinkLabel>(page, "lnkLabelShowDetailsInvalid"));
                    }
                    // The list is virtual, so a non-zero size shows the details have been loaded.
                    if (list.VirtualListSize == 0)
                        return false;
                    rows = read();
                    status = Text(page, "lblStatusNoServ");
                    // OnColumnClick is protected; calling it through reflection sorts by the
                    // second column, the group, as a header click would.
                    typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { new ColumnClickEventArgs(1) });
                    byGroup = read();
                    host.Close();
                    return true;
                });
            }
            finally
            {
                // Removes the settings written above and reloads them, so these computers and SQL
                // groups don't reach other tests.
                Directory.Delete(ConfigMgr.SettingsFolder, true);
                ConfigMgr.RefreshSettings();
            }

            // Eleven rows are expected: PC0 appears once although it is also a SQL server. The
            // names are sorted by length and then text, so that PC0 to PC9 come before
            // DB1\SQLEXPRESS.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => "PC" + i).Concat(new[] { "DB1\\SQLEXPRESS" }), rows.Select(r => r[0]).OrderBy(n => n.Length).ThenBy(n => n));
            Assert.All(rows, r => Assert.Equal(10, r.Length));
            // Four servers are PC0 to PC2 plus DB1\SQLEXPRESS; seven workstations are PC3 to PC9.
            Assert.Equal("4 servers and 7 workstations", status);
            // Name, group, licence, OS, Windows logs, W3C, syslog, SNMP traps, SQL audit, checks.
            Assert.Equal(new[] { "PC0", "Servers", "Server(inherited)", "N/A", "Yes", "No", "Yes", "Yes", "Yes", "No" }, rows.First(r => r[0] == "PC0"));
            Assert.Equal(new[] { "PC9", "Desktops", "Workstation(inherited)", "N/A", "No", "No", "No", "No", "No", "No" }, rows.First(r => r[0] == "PC9"));
            Assert.Equal(new[] { "DB1\\SQLEXPRESS", "Databases", "Server", "Server", "No", "No", "No", "No", "Yes", "N/A" }, rows.First(r => r[0] == "DB1\\SQLEXPRESS"));
            // Distinct keeps the order in which groups first appear, so this checks the rows are
            // sorted by group name after the click.
            Assert.Equal(new[] { "Databases", "Desktops", "Servers" }, byGroup.Select(r => r[1]).Distinct());
        }
    }
}
