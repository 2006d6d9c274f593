/*
 * Exercises the Configurations tab pages by opening each page's modal dialog on a UI thread and
 * driving it from a polling step. Dialogs.Drive runs the page request that shows the dialog.
 * Meanwhile a step callback finds the open forms, fills controls, clicks buttons and returns true
 * once it has closed the dialog; anything the step throws is rethrown on the test thread. Each
 * test then reads back what the dialog saved: the authentication settings file, the updater
 * configuration, the database structure info, the file storage folder, and the audit events in the
 * main database. Dialogs.Framework's shared rights policy decides whether a dialog opens writable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using CommonUtils;
using ConfigAutoDiscoveryCredentials;
using ConfigCustomLogs;
using ConfigDatabase;
using ConfigUpdater;
using Configurations;
using DLibCommon;
using DLibCommon.Interfaces;
using DLibCommon.Query;
using DLibConnector;
using Filtering;
using selmcrmi;
using selmcrmi.Authentication;
using selmcrmi.DbConnections;
using selmcrmi.DbStructure;
using UpdaterLib;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// Drives the modal dialogs a page opens.
    /// </summary>
    static class Dialogs
    {
        /// <summary>
        /// Runs open (which shows a modal dialog) on the UI thread while step handles the open
        /// windows every 100 ms until it returns true; step must close the dialog by then (within
        /// the minutes given).
        /// </summary>
        public static void Drive(Action open, Func<bool> step, int minutes = 1)
        {
            // Set only by the error callback, so it stays null when every step ran without
            // throwing.
            Exception failure = null;
            UiThread.Run(() =>
            {
                // The step is scheduled before open because a modal dialog does not return until
                // it closes; from then on the step can only run inside that dialog's message loop.
                UiThread.Every(step, ex => failure = ex, minutes);
                open();
            });
            // ExceptionDispatchInfo keeps the original stack trace, so an assertion or failed
            // lookup inside the step reports where it happened rather than here.
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        /// <summary>
        /// The standard message box is matched by its runtime type name and must be visible;
        /// returns null while no such box is open.
        /// </summary>
        public static Form MessageBox()
        {
            return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm");
        }

        public static string MessageText(Form box)
        {
            // Reads the box's text from a non-public instance field by reflection; if the field is
            // absent, GetField returns null and this call throws.
            return (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
        }

        /// <summary>
        /// Clicks after the current tick, for a click that opens another modal window.
        /// </summary>
        public static void ClickLater(Form form, string button)
        {
            // A direct PerformClick on a button that opens a modal window would block this step
            // until that window closed. Posting the click with BeginInvoke lets the step return,
            // so later ticks can handle the new window.
            form.BeginInvoke(new Action(() => UiThread.Find<Button>(form, button).PerformClick()));
        }

        /// <summary>
        /// The policy is stored under "loginUserRightsPolicy", the same key the console test reads
        /// back from a real page's framework; Rights.Read alone is what the read-only test uses.
        /// </summary>
        public static RecordingFramework Framework(Rights rights)
        {
            UserRightsPolicy policy = new UserRightsPolicy();
            policy.CreateUserRightsPolicy(rights, Guid.Empty);
            RecordingFramework framework = new RecordingFramework();
            framework.SetSharedObject("loginUserRightsPolicy", policy);
            return framework;
        }
    }

    /// <summary>
    /// The configuration page parts 040-043 in the Configurations tab, with the event database
    /// server the audit events go to.
    /// </summary>
    [Collection("DLib server")]
    public class ConfigPagesTests
    {
        /// <summary>
        /// The fixture parameter is unused, but asking for it makes xUnit start the shared DLib
        /// server of the collection before these tests run.
        /// </summary>
        public ConfigPagesTests(DLibServerFixture server)
        {
        }

        /// <summary>
        /// The messages of the audit events in the main database, stored unclassified (importance 0).
        /// </summary>
        internal static List<string> AuditEvents()
        {
            // Queries the "events" table for rows whose "log format" equals "audit" and keeps
            // those with importance 0.
            IDTable table = DLibAPI.MainDBaseGetTable("events");
            int errorCode;
            string errorMessage;
            FilterLine line = new FilterLine { FieldName = "log format", FieldOperator = FieldOperator.EQUAL, FieldType = FieldType.STRING, StringValue = "audit" };
            string queryId = DLibAPI.TableAddQuery(table, new List<FilterLine> { line }, null, out errorCode, out errorMessage, EvaluationPolicy.Default);
            // Only the result range starting at row 0 with 1000 as its bound is fetched; each
            // message is decoded from its stored bytes with ByteConverter.ToString.
            return DLibAPI.TableGetRows(table, 0, 1000, queryId).Where(r => (int)r.ToDataRow().GetValue("importance") == 0)
                .Select(r => ByteConverter.ToString(r.GetValue("message"))).ToList();
        }

        /// <summary>
        /// Opens the custom logs dialog from its page and hands it to act, which must close it.
        /// </summary>
        static void EditCustomLogs(RecordingFramework framework, Func<DCustomLogsProperties, bool> act)
        {
            // Drive ends only when act returns true, so act is called on every tick while the
            // dialog is open and must keep its own stage between calls.
            CustomLogsConfigPage page = new CustomLogsConfigPage();
            page.Framework = framework;
            Dialogs.Drive(() => page.OnRequest("test", "select", "properties"), () =>
            {
                DCustomLogsProperties dialog = UiThread.Form<DCustomLogsProperties>();
                return dialog != null && act(dialog);
            });
        }

        /// <summary>
        /// The list view of custom logs in the dialog; items are matched by their text, which is
        /// the log name.
        /// </summary>
        static ListView Logs(Form dialog)
        {
            return UiThread.Find<ListView>(dialog, "lvLogs");
        }
        [Fact]
        public void TheConsoleOpensTheSectionsWithTheLoginsRights()
        {
            // The main window is recognised by its title, which equals the short product name from
            // Branding.
            string shortName = new Branding().GetProperty("ProductNameShort");
            string[] parts = null;
            Rights rights = Rights.None;
            Exception failure = null;
            UiThread.Run(() =>
            {
                UiThread.Every(() =>
                {
                    Form main = UiThread.Form<Form>(f => f.Text == shortName);
                    Nagware.NWDialog reminder = UiThread.Form<Nagware.NWDialog>();
                    // The reminder is dismissed first, and the tick returns false while it was
                    // present so the next tick sees the windows that follow it.
                    if (reminder != null)
                        UiThread.Find<Button>(reminder, "btnOK").PerformClick();
                    if (main == null || reminder != null)
                        return false;
                    // The event sources page's quick setup opens after the reminder.
                    Form quickSetup = UiThread.Form<Form>(f => f.Name == "DQuickStartDialog");
                    // The quick setup is closed and the tick ends, waiting for the main window to
                    // settle before its page is used.
                    if (quickSetup != null)
                    {
                        quickSetup.Close();
                        return false;
                    }
                    ConfigurationsPage page = UiThread.Find<ConfigurationsPage>(main);
                    // Each id is selected in turn, and the class of the active page part is
                    // recorded, so parts lists which class each id opens, in the same order.
                    parts = new[] { "idConfigCustomLogs", "idConfigDatabase", "idConfigADiscovery", "idConfigUpdater" }.Select(id =>
                    {
                        page.SelectPagePart(id);
                        return page.ActivePagePart.GetType().Name;
                    }).ToArray();
                    // The rights come from the policy the console itself stored under the shared
                    // key, for the "Options.Audit" entry.
                    rights = ((UserRightsPolicy)page.Framework.GetSharedObject("loginUserRightsPolicy")).GetRightPolicy("Options.Audit");
                    ((ToolStripMenuItem)main.MainMenuStrip.Items[0]).DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "E&xit").PerformClick();
                    // Exit in the first menu closes the console, which lets the entry point
                    // invoked below return and UiThread.Run finish.
                    return true;
                }, ex => failure = ex);
                // The console's entry point runs on this UI thread; the step scheduled above is
                // what drives and finally closes it.
                typeof(esmui.ProductInformation).Assembly.EntryPoint.Invoke(null, null);
            });

            Assert.Null(failure);
            Assert.Equal(new[] { "CustomLogsConfigPage", "DatabaseConfigPage", "ConfigADiscoveryCredentialsPage", "UpdaterConfigPage" }, parts);
            // Only the Writable flag is checked; any other bits in rights do not affect the
            // result.
            Assert.Equal(PolicyStatus.Writable, rights & PolicyStatus.Writable);
        }

        [Fact]
        public void AutoDiscoveryCredentialsRefuseAnEmptyUserAndKeepTheUserAndTheEncryptedPassword()
        {
            // The first Drive runs in stages. Stage 0 enters a blank user and clicks OK later.
            // Stage 1 reads and closes the refusal box. Stage 2 checks the dialog is still open,
            // then saves a valid user and password.
            ConfigADiscoveryCredentialsPage page = new ConfigADiscoveryCredentialsPage();
            page.Framework = Dialogs.Framework(Rights.Read | Rights.Write);
            string refusal = null;
            bool stayedOpen = false;
            int stage = 0;
            Dialogs.Drive(() => page.OnRequest("test", "select", "properties"), () =>
            {
                DADiscoveryCredentials dialog = UiThread.Form<DADiscoveryCredentials>();
                Form box = Dialogs.MessageBox();
                if (stage == 0 && dialog != null)
                {
                    // Only spaces count as empty.
                    UiThread.Find<TextBox>(dialog, "txtBoxUsername").Text = "  ";
                    // OK is posted because the refusal is a modal message box that would otherwise
                    // block this step.
                    Dialogs.ClickLater(dialog, "btnOK");
                    stage = 1;
                }
                else if (stage == 1 && box != null)
                {
                    refusal = Dialogs.MessageText(box);
                    box.Close();
                    stage = 2;
                }
                else if (stage == 2 && box == null)
                {
                    // If the dialog had closed, dialog is null and the Find below throws; Drive
                    // rethrows that as the test failure.
                    stayedOpen = dialog != null;
                    UiThread.Find<TextBox>(dialog, "txtBoxUsername").Text = "CORP\\scanner";
                    UiThread.Find<TextBox>(dialog, "txtBoxPass").Text = "s3cret";
                    UiThread.Find<Button>(dialog, "btnOK").PerformClick();
                    return true;
                }
                return false;
            });

            // Changing only the user keeps the password.
            Dialogs.Drive(() => page.OnRequest("test", "select", "properties"), () =>
            {
                DADiscoveryCredentials dialog = UiThread.Form<DADiscoveryCredentials>();
                if (dialog == null)
                    return false;
                // The password box is left as the dialog loads it; the assertions below expect the
                // first password to survive this save.
                UiThread.Find<TextBox>(dialog, "txtBoxUsername").Text = "CORP\\collector";
                UiThread.Find<Button>(dialog, "btnOK").PerformClick();
                return true;
            });

            Assert.Equal("The username can not be empty!", refusal);
            Assert.True(stayedOpen);
            // The settings are loaded from the authentication file itself, so they reflect what
            // the dialog wrote, not a cached copy.
            DObj stored = ConfigMgr.LoadObjects(AuthenticationSettings.FileName)["Authentication"];
            Assert.Equal("CORP\\collector", stored.Get("AutoDiscoveryUser", ""));
            // The stored password must differ from the typed text, yet decrypt back to it through
            // EncryptionModule.
            Assert.NotEqual("s3cret", stored.Get("AutoDiscoveryPass", ""));
            Assert.Equal("s3cret", EncryptionModule.Encrypter.Decrypt(stored.Get("AutoDiscoveryPass", "")));
        }

        [Fact]
        public void AutoUpdateOptionsAreLoadedFromAndSavedToTheUpdaterConfiguration()
        {
            // Writing the freshly initialised updater configuration resets the file, so the dialog
            // should open showing period index 0 with notify unchecked.
            Configuration cfg = new Configuration();
            Operations ops = new Operations();
            ops.SaveAutoUpdateConfiguration(cfg.UpdateConfigFilePath, ops.InitializeUpdateConfigClass());
            UpdaterConfigPage page = new UpdaterConfigPage();
            page.Framework = Dialogs.Framework(Rights.Read | Rights.Write);
            bool loaded = false;
            Dialogs.Drive(() => page.OnRequest("test", "select", "properties"), () =>
            {
                DConfig dialog = UiThread.Form<DConfig>();
                if (dialog == null)
                    return false;
                ComboBox period = UiThread.Find<ComboBox>(dialog, "cbUpdatePeriod");
                RadioButton notify = UiThread.Find<RadioButton>(dialog, "rbUpdNotify");
                // loaded records whether the dialog showed those reset values before anything is
                // changed.
                loaded = period.SelectedIndex == 0 && !notify.Checked;
                // Index 1 of the period list is what the assertion below expects to be saved as
                // Weekly.
                period.SelectedIndex = 1;
                notify.Checked = true;
                UiThread.Find<Button>(dialog, "btnOK").PerformClick();
                return true;
            });

            // A new Operations instance reads the file back from the same path, so the values come
            // from disk.
            ESMAutoUpdateConfiguration saved = new Operations().LoadAutoUpdateConfiguration(cfg.UpdateConfigFilePath);
            Assert.True(loaded);
            Assert.Equal(ESMAutoUpdateConfiguration.UpdateInterval.Weekly, saved.Interval);
            Assert.True(saved.OnlyNotify);
            // Choosing notify-only must also leave automatic installation off in the saved file.
            Assert.False(saved.InstallUpdatesAutomatically);
        }

        [Fact]
        public void CustomLogsAreAddedRenamedAndRemovedWithAnAuditEntryEach()
        {
            RecordingFramework framework = Dialogs.Framework(Rights.Read | Rights.Write);
            // A GUID in the name keeps it unique across runs, so logs left by earlier runs cannot
            // match.
            string name = "App " + Guid.NewGuid().ToString("N"), newName = name + " renamed";
            // The new log is expected to take the index one past the larger of the highest indexes
            // already used by the two log types.
            int nextIndex = Math.Max(DbStructureInfo.GetMaxIndexForType(LogType.ltCustom), DbStructureInfo.GetMaxIndexForType((LogType)8)) + 1;
            int stage = 0;
            EditCustomLogs(framework, dialog =>
            {
                DNewCustomLog newLog = UiThread.Form<DNewCustomLog>();
                if (stage == 0)
                {
                    // Add opens the new-log window modally, hence the posted click and the wait
                    // for that window in stage 1.
                    Dialogs.ClickLater(dialog, "btnAdd");
                    stage = 1;
                }
                else if (stage == 1 && newLog != null)
                {
                    UiThread.Find<TextBox>(newLog, "txtLogName").Text = name;
                    UiThread.Find<Button>(newLog, "btnOK").PerformClick();
                    stage = 2;
                }
                else if (stage == 2 && newLog == null)
                {
                    UiThread.Find<Button>(dialog, "btnOK").PerformClick();
                    return true;
                }
                return false;
            });

            // Kept: listed again once the settings are read anew, as after a restart.
            ConfigMgr.RefreshSettings();
            // Single throws if the name is missing or listed twice; the added log must land in the
            // shared CUSTOM_LOGS table.
            LogTableInfo added = DbStructureInfo.GetLogTablesInfo(LogType.ltCustom).Single(l => l.LogName == name);
            Assert.Equal("CUSTOM_LOGS", added.TableName);
            Assert.Equal(nextIndex, added.Index);
            stage = 0;
            bool listed = false;
            EditCustomLogs(framework, dialog =>
            {
                DNewCustomLog rename = UiThread.Form<DNewCustomLog>();
                if (stage == 0)
                {
                    ListViewItem item = Logs(dialog).Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == name);
                    listed = item != null;
                    // If the log is not listed, item is null and this line throws, which Drive
                    // rethrows before listed is asserted.
                    item.Selected = true;
                    Dialogs.ClickLater(dialog, "btnEdit");
                    stage = 1;
                }
                else if (stage == 1 && rename != null)
                {
                    UiThread.Find<TextBox>(rename, "txtLogName").Text = newName;
                    UiThread.Find<Button>(rename, "btnOK").PerformClick();
                    stage = 2;
                }
                else if (stage == 2 && rename == null)
                {
                    UiThread.Find<Button>(dialog, "btnOK").PerformClick();
                    return true;
                }
                return false;
            });
            Assert.True(listed);
            Assert.Equal(newName, DbStructureInfo.GetLogTableInfoById(added.Id).LogName);

            stage = 0;
            EditCustomLogs(framework, dialog =>
            {
                Form question = Dialogs.MessageBox();
                if (stage == 0)
                {
                    Logs(dialog).Items.Cast<ListViewItem>().First(i => i.Text == newName).Selected = true;
                    // Remove asks for confirmation in a modal message box, so the click is posted
                    // and the box is answered on a later tick.
                    Dialogs.ClickLater(dialog, "btnRemove");
                    stage = 1;
                }
                else if (stage == 1 && question != null)
                {
                    // Setting DialogResult on a form shown modally closes it, and Yes confirms the
                    // removal.
                    question.DialogResult = DialogResult.Yes;
                    stage = 2;
                }
                else if (stage == 2 && question == null)
                {
                    UiThread.Find<Button>(dialog, "btnOK").PerformClick();
                    return true;
                }
                return false;
            });
            // The removed log keeps its id in the structure info but no longer has a name.
            Assert.Null(DbStructureInfo.GetLogTableInfoById(added.Id).LogName);

            // Each change is expected as its own audit message; the removal must also reach
            // audit.csv in the debug folder.
            List<string> audit = AuditEvents();
            Assert.Contains("Custom event logs added: " + name, audit);
            Assert.Contains("Custom event logs updated: " + newName, audit);
            Assert.Contains("Custom event logs removed: " + newName, audit);
            Assert.Contains("Custom event logs removed: " + newName, File.ReadAllText(Path.Combine(Config.DebugFolder, "audit.csv")));
            // framework.Requests records the requests the page sent; removing logs must ask the
            // browser to refresh its custom logs.
            Assert.Contains("idWinBrowser refreshCustomLogs ", framework.Requests);
        }

        [Fact]
        public void TheFileStorageFolderIsShownChangedAndKept()
        {
            // The current main file storage is saved so the finally block can restore it for the
            // tests that follow.
            DbConnInfo before = DBaseConnections.MainFileStorage;
            // A unique folder under the fixture's data folder, so the new path always differs from
            // the current one.
            string folder = Path.Combine(DLibServerFixture.Folder, "Data", "Storage-" + Guid.NewGuid().ToString("N"));
            RecordingFramework framework = Dialogs.Framework(Rights.Read | Rights.Write);
            DatabaseConfigPage page = new DatabaseConfigPage();
            page.Framework = framework;
            string shown = null;
            try
            {
                // For the database page, "config_file_storage" opens the archive folder dialog
                // rather than the properties dialog.
                Dialogs.Drive(() => page.OnRequest("test", "select", "config_file_storage"), () =>
                {
                    DArchiveFolder dialog = UiThread.Form<DArchiveFolder>();
                    if (dialog == null)
                        return false;
                    TextBox path = UiThread.Find<TextBox>(dialog, "txtPath");
                    // The path the dialog shows is taken before it is overwritten, so it can be
                    // compared with the original afterwards.
                    shown = path.Text;
                    path.Text = folder;
                    UiThread.Find<Button>(dialog, "btnOK").PerformClick();
                    return true;
                });
                // Settings are re-read so the check below sees the persisted folder, not only the
                // value held in memory.
                ConfigMgr.RefreshSettings();
                Assert.Equal(DbConnsMgr.MainFileStorage.Path, folder);
            }
            finally
            {
                // Restored even when an assertion fails, so the changed folder does not leak into
                // other tests.
                DbConnsMgr.MainFileStorage = before;
            }
            Assert.Equal(before.Path, shown);
            Assert.Contains("idWinBrowser refresh ", framework.Requests);
        }

        [Fact]
        public void TheFaqLinkOpensNothingWithoutAHelpTopicsFile()
        {
            // The repository holds no Data\toolcfg_helpTopics.xml, so no page has a FAQ link.
            const BindingFlags handler = BindingFlags.Instance | BindingFlags.NonPublic;
            // The handlers are private, so they are invoked by reflection with a null sender and
            // arguments; the test passes when neither throws.
            typeof(DatabaseConfigPage).GetMethod("actionLinkFAQ_LinkClicked", handler).Invoke(new DatabaseConfigPage(), new object[] { null, null });
            typeof(ConfigADiscoveryCredentialsPage).GetMethod("actionLink_FAQ_LinkClicked", handler).Invoke(new ConfigADiscoveryCredentialsPage(), new object[] { null, null });
        }

        [Fact]
        public void AUserWithoutWriteRightsSeesTheDialogsReadOnly()
        {
            // Every page gets read-only rights and must open its dialog with nothing editable.
            CalvaTro.UI.PageControl[] pages = { new CustomLogsConfigPage(), new DatabaseConfigPage(), new ConfigADiscoveryCredentialsPage(), new UpdaterConfigPage() };
            foreach (CalvaTro.UI.PageControl page in pages)
            {
                page.Framework = Dialogs.Framework(Rights.Read);
                bool readOnly = false;
                // The database page has no properties dialog in this path, so its storage dialog
                // is opened instead.
                string what = page is DatabaseConfigPage ? "config_file_storage" : "properties";
                Dialogs.Drive(() => page.OnRequest("test", "select", what), () =>
                {
                    // All four dialogs share the PropertyPageBase form type, so one lookup finds
                    // whichever is open.
                    Form dialog = UiThread.Form<CommonUtils.PropertyPage.PropertyPageBase>();
                    if (dialog == null)
                        return false;
                    TabPage tab = UiThread.Find<TabControl>(dialog).TabPages[0];
                    // Read-only means OK is disabled and every control on the first tab is
                    // disabled; Cancel then closes the dialog.
                    readOnly = !UiThread.Find<Button>(dialog, "btnOK").Enabled && tab.Controls.Cast<Control>().All(c => !c.Enabled);
                    UiThread.Find<Button>(dialog, "btnCancel").PerformClick();
                    return true;
                });
                // The page's type name is the assertion message, so a failure names the page that
                // stayed writable.
                Assert.True(readOnly, page.GetType().Name);
            }
        }
    }
}
