/*
 * Drives the WinForms console inside the test process. UiThread queues each test's body onto one
 * STA background thread. There, timer ticks from Every poll the open windows while the body blocks
 * in the program's message loop. The ticks click through the splash, the licence reminder and the
 * quick setup, then read the tabs, menus and configuration tree. Values read on the UI thread go
 * into captured locals and are asserted on the test's thread after Run returns. A second test
 * starts FormApplication with a product whose configuration has no pages, then checks the
 * exception and the logged error.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using CalvaTro;
using CalvaTro.Exceptions;
using Configurations;
using GarreNo;
using selmcrmi;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// The tests' WinForms work runs on this one thread: the console lets one copy run per
    /// process, and that copy belongs to the thread that started it.
    /// </summary>
    static class UiThread
    {
        /// <summary>
        /// Actions queued by Run; the single consuming loop started in the static constructor takes
        /// them in order.
        /// </summary>
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        /// <summary>
        /// Timers created by Every during the current action. Run disposes and clears them when the
        /// action ends, so none ticks into the next test.
        /// </summary>
        static readonly List<System.Windows.Forms.Timer> timers = new List<System.Windows.Forms.Timer>();
        /// <summary>
        /// Set once an action overran its wait. From then on Run refuses all work, because the
        /// thread may still be inside the old action.
        /// </summary>
        static bool stuck;

        static UiThread()
        {
            // GetConsumingEnumerable blocks while the queue is empty, so this thread lives as long
            // as the process and runs the actions one after another.
            Thread thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); });
            // As a background thread it does not keep the process alive once the test runner ends.
            thread.IsBackground = true;
            // WinForms windows and their message loop need a single-threaded apartment, and that
            // state must be set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Runs action on the thread; its timers end with it. An action that does not come back
        /// within five minutes fails its test and every later one, so that none waits for ever.
        /// </summary>
        public static void Run(Action action)
        {
            if (stuck)
                throw new TimeoutException("An earlier test left the UI thread busy.");
            Exception error = null;
            // Signalled on the UI thread after the action and the timer cleanup, whatever their
            // outcome.
            ManualResetEventSlim done = new ManualResetEventSlim();
            work.Add(() =>
            {
                try { action(); }
                catch (Exception ex) { error = ex; }
                finally
                {
                    // A disposal error is kept only when the action itself did not fail, so the
                    // first error is the one that gets rethrown.
                    try { timers.ForEach(t => t.Dispose()); }
                    catch (Exception ex) { error = error ?? ex; }
                    timers.Clear();
                    done.Set();
                }
            });
            // On timeout the action may still be running on the UI thread, so stuck is set instead
            // of waiting again.
            if (!done.Wait(TimeSpan.FromMinutes(5)))
            {
                stuck = true;
                throw new TimeoutException("The UI thread did not come back.");
            }
            // ExceptionDispatchInfo rethrows the UI thread's exception with its original stack
            // trace, so an assertion raised there fails the test in the usual way.
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Calls step every 100 ms from the thread's message loop until it returns true; after the
        /// minutes given, or when step throws, closes every window at each tick so the test ends.
        /// </summary>
        public static void Every(Func<bool> step, Action<Exception> failed, int minutes = 1)
        {
            // A Forms timer ticks on the thread that pumps messages, so step may touch controls
            // directly. It ticks only while that thread runs a message loop.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timers.Add(timer);
            // The deadline is fixed when Every is called, so time spent before the loop starts
            // also counts.
            DateTime deadline = DateTime.Now.AddMinutes(minutes);
            // Once this is set, step is never called again and each later tick only closes
            // windows.
            bool failing = false;
            timer.Tick += delegate
            {
                if (!failing)
                {
                    try
                    {
                        if (DateTime.Now > deadline)
                            throw new TimeoutException();
                        // Returning true stops the timer but leaves the windows open, so step must
                        // itself end the program, as the console test does with Exit.
                        if (step())
                            timer.Stop();
                        return;
                    }
                    catch (Exception ex)
                    {
                        failing = true;
                        // failed runs on the UI thread inside the tick; here it only records the
                        // exception for the test thread.
                        failed(ex);
                    }
                }
                // The last opened first, so that no window is closed under a modal one; a window
                // that closing opens goes at the next tick.
                foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToArray())
                    form.Close();
            };
            timer.Start();
        }

        public static T Form<T>(Func<T, bool> match = null) where T : Form
        {
            // Only visible forms count, so a dialog that is not yet shown, or is already hidden,
            // is not matched; the result is null when nothing matches.
            return Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (match == null || match(f)));
        }

        /// <summary>
        /// Depth-first search that returns the first control of type T, optionally with the given
        /// Name, in Controls order, or null.
        /// </summary>
        public static T Find<T>(Control parent, string name = null) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T && (name == null || child.Name == name))
                    return (T)child;
                // A child that does not match may still contain a match, so its subtree is
                // searched before the next sibling.
                T found = Find<T>(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static void Click(LinkLabel link)
        {
            // OnLinkClicked is protected, so it is called through reflection on the first link to
            // raise LinkClicked the way a user's click would.
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
        }
    }

    /// <summary>
    /// A product whose data folder holds a framework configuration without pages.
    /// </summary>
    public class ProductWithoutPages : IProductInformation
    {
        /// <summary>
        /// Static, so the folder name is fixed for the whole process; the test that writes into it
        /// deletes it at the end.
        /// </summary>
        public static string Folder = Path.Combine(Path.GetTempPath(), "esm-no-pages-" + Guid.NewGuid().ToString("N"));
        public string ShortName { get { return "No pages"; } }
        public string AutocheckId { get { return "ESM11"; } }
        /// <summary>
        /// The home path is the tests' real home folder; only the data path is the temporary one.
        /// </summary>
        public string HomePath { get { return Config.HomeFolder; } }
        public string DataPath { get { return Folder; } }
        public int BuildNumber { get { return 1; } }
        public string DownloadLocation { get { return ""; } }
        public string LanguageId { get { return "1033"; } }
        public bool IsEvaluation { get { return true; } }
    }

    /// <summary>
    /// The console as esmui.exe starts it, under the tests' display.
    /// </summary>
    public class ConsoleTests
    {
        [Fact]
        public void StartsBehindItsSplashShowsTheReminderThenTabsMenusAndConfigurationsAndExitCloses()
        {
            // The main window is recognised by its caption, which is the branding's short product
            // name.
            string shortName = new Branding().GetProperty("ProductNameShort");
            bool splashFirst = false;
            string reminderStatus = null;
            bool quickSetupShown = false;
            string[] tabs = null, menus = null, fileMenu = null;
            int sections = 0;
            // emptyPane and toBrowser start as strings because their expected value is null, so a
            // step that never ran cannot pass as a null result.
            object emptyPane = "not selected", toConfigurations = null, toMissingPage = null, toBrowser = "not sent", licIsExpired = null;
            Exception failure = null;
            // The body blocks in the console's entry point until Exit closes it; in the meantime
            // the Every loop set up first drives the windows from timer ticks.
            UiThread.Run(() =>
            {
                UiThread.Every(() =>
                {
                    // Each tick resumes a small state machine: it returns false while the next
                    // expected window is not there yet, and the next tick tries again.
                    Form main = UiThread.Form<Form>(f => f.Text == shortName);
                    if (main == null)
                    {
                        // While the main window is not up, any borderless form counts as the
                        // splash; seeing it once is enough.
                        splashFirst |= UiThread.Form<Form>(f => f.FormBorderStyle == FormBorderStyle.None) != null;
                        return false;
                    }
                    Nagware.NWDialog reminder = UiThread.Form<Nagware.NWDialog>();
                    // reminderStatus stays null until the reminder has been read, so its being set
                    // marks that stage as done.
                    if (reminderStatus == null)
                    {
                        if (reminder == null)
                            return false;
                        reminderStatus = UiThread.Find<Label>(reminder, "labelStatus").Text;
                        UiThread.Find<Button>(reminder, "btnOK").PerformClick();
                        return false;
                    }
                    // The quick setup is looked for only once the reminder has closed after OK.
                    if (reminder != null)
                        return false;
                    // Then the event sources page opens its quick setup (ShowAtStartup is "1").
                    Form quickSetup = UiThread.Form<Form>(f => f.Name == "DQuickStartDialog");
                    if (!quickSetupShown)
                    {
                        if (quickSetup == null)
                            return false;
                        quickSetupShown = true;
                        UiThread.Find<Button>(quickSetup, "btnClose").PerformClick();
                        return false;
                    }
                    // Captions keep their & mnemonic markers, so the asserts compare them with the
                    // ampersands.
                    tabs = UiThread.Find<ToolStrip>(main, "toolStrip").Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
                    menus = main.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
                    ToolStripMenuItem file = (ToolStripMenuItem)main.MainMenuStrip.Items[0];
                    fileMenu = file.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray();

                    ConfigurationsPage page = UiThread.Find<ConfigurationsPage>(main);
                    TreeView tree = UiThread.Find<TreeView>(page);
                    // GetNodeCount(true) counts the nodes at every depth, not only the roots.
                    sections = tree.GetNodeCount(true);
                    // Setting SelectedNode runs the tree's selection handling at once, so
                    // ActivePagePart can be read right after it.
                    tree.SelectedNode = tree.Nodes.Cast<TreeNode>().First(n => (string)n.Tag == "idConfigAlerts");
                    emptyPane = page.ActivePagePart;
                    // Each SendRequest result is kept as returned; the assert on toMissingPage
                    // shows that a failure comes back as an exception object and is not thrown.
                    toConfigurations = page.Framework.SendRequest("test", "idConfigurations", "refresh", false);
                    toMissingPage = page.Framework.SendRequest("test", "idMonitor", "select", false);
                    toBrowser = page.Framework.SendRequest("idConfigCustomLogs", "idWinBrowser", "refreshCustomLogs", false, null);
                    licIsExpired = page.Framework.GetSharedObject("licIsExpired");

                    // Clicking Exit ends the console's message loop, which lets the entry point
                    // and then the body of Run return.
                    file.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "E&xit").PerformClick();
                    return true;
                }, ex => failure = ex);
                // Invoking the entry point on this thread runs the console in the test process, so
                // its forms appear in Application.OpenForms here.
                typeof(esmui.ProductInformation).Assembly.EntryPoint.Invoke(null, null);
            });

            Assert.Null(failure);
            Assert.True(splashFirst);
            Assert.Equal("The license key is not valid.", reminderStatus);
            Assert.True(quickSetupShown);
            Assert.Equal(new[] { "C&onfigurations", "&Computers Groups", "&Events Browser", "Active &Monitoring", "&General" }, tabs);
            Assert.Equal(new[] { "&File", "&View" }, menus);
            Assert.Equal(new[] { "E&xit" }, fileMenu);
            // 17 counts the configuration tree's nodes at all depths.
            Assert.Equal(17, sections);
            // No page part of the build answers to the alerting section: the pane stays empty.
            Assert.Null(emptyPane);
            Assert.Null(toConfigurations);
            Assert.IsAssignableFrom<Exception>(toMissingPage);
            // The custom logs' request reaches the events browser (loaded for it).
            Assert.Null(toBrowser);
            // Assert.Equal with true compares against the boxed shared object, so a value that is
            // not a bool also fails.
            Assert.Equal(true, licIsExpired);
        }

        [Fact]
        public void AConfigurationWithoutPagesIsRefusedWithTheLoggedError()
        {
            Directory.CreateDirectory(ProductWithoutPages.Folder);
            // The expected path is built with a backslash, the way the error message names it,
            // while the file itself is written through Path.Combine.
            string file = ProductWithoutPages.Folder + "\\toolcfg_frameworkConfig.xml";
            File.WriteAllText(Path.Combine(ProductWithoutPages.Folder, "toolcfg_frameworkConfig.xml"),
                "<Settings><Configuration><MenuItems><MenuItem id=\"idMenuFile\" caption=\"File\" /></MenuItems></Configuration></Settings>");
            Exception error = null;
            UiThread.Run(() =>
            {
                FormApplication<ProductWithoutPages> application = new FormApplication<ProductWithoutPages>(false);
                try
                {
                    // Run fails during initialisation because the configuration has menu items but
                    // no pages.
                    application.Run();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                // MainForm is disposed after the failure too, so the form does not stay on the
                // shared UI thread.
                application.MainForm.Dispose();
            });

            Assert.IsType<FailedToInitializeException>(error);
            // The log is opened with FileShare.ReadWrite so that it can be read while its writer
            // may still hold it open.
            using (FileStream log = new FileStream(LANDETROLog.LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                Assert.Contains("The configuration file " + file + " is invalid.", new StreamReader(log).ReadToEnd());
            Directory.Delete(ProductWithoutPages.Folder, true);
        }
    }
}
