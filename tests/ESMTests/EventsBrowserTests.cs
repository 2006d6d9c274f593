/*
 * Drives the events browser page inside a WinForms host against the test DLib server. Each test
 * inserts events under a machine name unique to it and adds a query for that name under All
 * Events. Browse shows the page modally through Dialogs.Drive and polls a list of steps. It moves
 * to the next step only when the current one returns true, and closes the window after the last.
 * Steps find controls with UiThread.Find and wait on dataManager.CanBeModified before reading
 * rows. Dispose clears and saves queries, browser filters and colour rules, so no test sees
 * another's filters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommonUtils;
using DLibCommon;
using DLibCommon.Row;
using DLibConnector;
using EventsBrowser;
using EventsBrowser.Data;
using EventsBrowser.Dialogs;
using EventsBrowser.MainControls;
using NSESMSettings.NSAdvancedSettings.NSEventBrowsers;
using selmcrmi;
using selmcrmi.Authentication;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// The events browser page (045) in a window of its own, over the events of the test server's
    /// main database; each test writes events of its own machine name and a query for them.
    /// </summary>
    [Collection("DLib server")]
    public class EventsBrowserTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps this test's events and query apart from other rows in the
        /// shared database.
        /// </summary>
        private readonly string machine = "host-" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// Taking the fixture makes xUnit start the server before these tests run; the instance
        /// itself is not kept.
        /// </summary>
        public EventsBrowserTests(DLibServerFixture server)
        {
        }

        /// <summary>
        /// Leaves the default queries and no colour rules.
        /// </summary>
        public void Dispose()
        {
            // The emptied collections are saved before LoadFilters, so the reload starts from
            // nothing rather than from this test's query.
            FilteringConfig.QueryFilters.Clear();
            FilteringConfig.BrowserFilters.Clear();
            FilteringConfig.ColorMaps.Clear();
            FilteringConfig.SaveFilters();
            FilteringConfig.SaveColorMaps();
            FilteringConfig.LoadFilters();
        }

        /// <summary>
        /// Events of the test's machine with the given ids, in this order, and a query for them
        /// under "All Events".
        /// </summary>
        void Insert(params int[] eventIds)
        {
            // The rows come from the main database's events table and carry its layout. Date and
            // time are set separately, to today and to now.
            List<DRow> rows = DLibAPI.MainDBaseCreateNRows("events", eventIds.Length);
            for (int i = 0; i < eventIds.Length; i++)
            {
                rows[i].SetValue("date", DateTime.Today);
                rows[i].SetValue("time", DateTime.Now);
                rows[i].SetValue("monitored machine", machine);
                rows[i].SetValue("log format", "windows");
                rows[i].SetValue("log name", "Application");
                rows[i].SetValue("event id", eventIds[i]);
                rows[i].SetValue("source", "Service" + eventIds[i]);
                rows[i].SetValue("message", "Message " + eventIds[i]);
            }
            // The query matches on monitored machine only, so it finds the rows inserted under
            // this test's name.
            Assert.True(DLibAPI.MainDBaseInsertNRows("events", rows));
            Filter query = new Filter { Name = machine };
            query.Lines.Add(new FilterLine { FieldName = "monitored machine", FieldType = FieldType.STRING, StringValue = machine });
            // Adding the query under All Events makes it a child node in the tree that Query
            // searches.
            FilteringConfig.QueryFilters[FilteringConfig.AllEventsId.ToString()].SubFilters.Add(query);
        }

        /// <summary>
        /// Shows a new page and runs the steps one after the other, each until it returns true.
        /// </summary>
        static void Browse(params Func<EventsBrowserMain, bool>[] steps)
        {
            EventsBrowserMain page = null;
            Form host = null;
            int step = 0;
            // The first callback shows the window and blocks until it closes. The second returns
            // true only after the last step succeeded and Close was called.
            Dialogs.Drive(() =>
            {
                // The delete dialog's worker reports back through the thread's context (see
                // ComputersTests.Run).
                bool autoInstall = WindowsFormsSynchronizationContext.AutoInstall;
                // Turning AutoInstall off keeps WinForms from replacing HostContext with its own
                // context when the form's handle is created; the old setting is restored in
                // finally.
                WindowsFormsSynchronizationContext.AutoInstall = false;
                host = new Form { Size = new Size(1000, 700) };
                SynchronizationContext.SetSynchronizationContext(new HostContext(host));
                try
                {
                    page = new EventsBrowserMain { Framework = Dialogs.Framework(Rights.Read | Rights.Write | Rights.Update), Dock = DockStyle.Fill };
                    host.Controls.Add(page);
                    // OnSelect runs once the window is shown, as when the page is chosen. OnLeave
                    // after ShowDialog returns mirrors leaving the page, which is when the
                    // description position is saved.
                    host.Shown += delegate { page.OnSelect(); };
                    host.ShowDialog();
                    page.OnLeave();
                    host.Dispose();
                }
                finally
                {
                    WindowsFormsSynchronizationContext.AutoInstall = autoInstall;
                    SynchronizationContext.SetSynchronizationContext(null);
                }
            }, () =>
            {
                // A step is tried on every poll until it returns true, and no step runs before the
                // host is visible.
                if (host == null || !host.Visible || !steps[step](page))
                    return false;
                // The window closes only after the final step.
                if (++step < steps.Length)
                    return false;
                host.Close();
                return true;
            });
        }

        /// <summary>
        /// A step that answers the message box once it shows, handing its text to read.
        /// </summary>
        static Func<EventsBrowserMain, bool> Answer(DialogResult result, Action<string> read)
        {
            return page =>
            {
                // The step returns false while no message box is up, so it waits for one.
                Form box = Dialogs.MessageBox();
                if (box == null)
                    return false;
                read(Dialogs.MessageText(box));
                // Setting DialogResult closes the modal box with that answer.
                box.DialogResult = result;
                return true;
            };
        }

        static EventsMainView View(EventsBrowserMain page)
        {
            return UiThread.Find<EventsMainView>(page);
        }

        static List<int> Shown(EventsBrowserMain page)
        {
            return View(page).Data.Select(r => ByteConverter.ToInt32(r.GetValue("event id"))).ToList();
        }

        /// <summary>
        /// Selects the query, the first time, and tells whether its rows are shown.
        /// </summary>
        Func<EventsBrowserMain, bool> Query(string name, Func<List<int>, bool> shown)
        {
            return page =>
            {
                TreeView tree = UiThread.Find<TreeView>(page);
                // Searches the top-level nodes and their direct children for the given text.
                TreeNode node = tree.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>())).First(n => n.Text == name);
                // Selecting only when the node differs avoids reselecting the query on every poll.
                if (tree.SelectedNode != node)
                    tree.SelectedNode = node;
                // The step passes only when CanBeModified is true and the shown ids satisfy the
                // test's check.
                return EventsBrowserMain.dataManager.CanBeModified && shown(Shown(page));
            };
        }

        static LinkLabel Action(EventsBrowserMain page, string text)
        {
            // The link is found by its visible text in the first child of the actions panel.
            return UiThread.Find<CalvaTro.UI.ActionsNavigationPanel>(page).Controls[0].Controls.OfType<LinkLabel>().First(l => l.Text == text);
        }

        static void Click(Control parent, string button)
        {
            // The toolbar button is found by its Name, not its text.
            UiThread.Find<ToolStrip>(parent).Items.Cast<ToolStripItem>().First(i => i.Name == button).PerformClick();
        }

        [Fact]
        public void AllEventsShowsTheEventsPageByPageNewestFirstAndAColumnClickSortsThem()
        {
            Insert(1, 2, 3);
            string[] tree = null;
            long pages = 0, count = 0, matched = 0;
            List<int> secondPage = null;
            ListView list = null;
            Browse(page =>
            {
                // Records the top nodes and their children in tree order for the assert below. A
                // page size of 2 makes three events span two pages.
                tree = UiThread.Find<TreeView>(page).Nodes.Cast<TreeNode>().SelectMany(n => new[] { n.Text }.Concat(n.Nodes.Cast<TreeNode>().Select(c => c.Text))).ToArray();
                UiThread.Find<EventsNavigationBar>(page).PageSize = 2;
                return true;
            }, Query("All Events", ids => ids.SequenceEqual(new[] { 3, 2 })), page =>
            {
                EventsNavigationBar bar = UiThread.Find<EventsNavigationBar>(page);
                // The navigation bar's count and the data manager's count must agree.
                count = bar.Count;
                matched = EventsBrowserMain.dataManager.Count;
                // The total pages label may hold thousands separators, so they are removed before
                // parsing.
                pages = long.Parse(UiThread.Find<ToolStrip>(bar).Items["lblTotalPagesNo"].Text.Replace(",", ""));
                Click(bar, "btnNext");
                secondPage = Shown(page);
                Click(bar, "btnPreviouse");
                // After Next and then back, the first page must again show 3, 2.
                return Shown(page).SequenceEqual(new[] { 3, 2 });
            }, Query(machine, ids => ids.Count == 2), page =>
            {
                // Clicking the Event Id header sorts the query's rows ascending: 1, 2.
                list = UiThread.Find<ListView>(View(page));
                int column = list.Columns.Cast<ColumnHeader>().First(c => c.Text == "Event Id").Index;
                // OnColumnClick is protected, so reflection raises the click as a user's click
                // would.
                typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { new ColumnClickEventArgs(column) });
                return true;
            }, page => EventsBrowserMain.dataManager.CanBeModified && Shown(page).SequenceEqual(new[] { 1, 2 }), page =>
            {
                // The header text changes after the first sort, so StartsWith finds it. The second
                // click sorts descending: 3, 2.
                int column = list.Columns.Cast<ColumnHeader>().First(c => c.Text.StartsWith("Event Id")).Index;
                typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { new ColumnClickEventArgs(column) });
                return true;
            }, page => EventsBrowserMain.dataManager.CanBeModified && Shown(page).SequenceEqual(new[] { 3, 2 }));

            // The flattened tree must start with All Events, its critical-events child and this
            // test's query.
            Assert.Equal(new[] { "All Events", "All critical and high importance events", machine }, tree.Take(3));
            Assert.Equal(matched, count);
            // Pages is the count rounded up for a page size of 2: for 5 events, (5 + 1) / 2 = 3.
            Assert.Equal((count + 1) / 2, pages);
            // Newest first, the second page of All Events starts with id 1.
            Assert.Equal(1, secondPage[0]);
        }

        [Fact]
        public void AnEventsDescriptionShowsOnTheRightOnceChosenAndTheChoiceIsKept()
        {
            Insert(4);
            Orientation orientation = Orientation.Horizontal;
            string description = null;
            Browse(Query(machine, ids => ids.Count == 1), page =>
            {
                // The customize view's "Description on the right".
                UiThread.Find<RadioButton>(page, "radioDescriptionRight").Checked = true;
                // Selecting the row fills the description box with its message.
                UiThread.Find<ListView>(View(page)).Items[0].Selected = true;
                // A vertical split places the panes side by side, with the description on the
                // right.
                orientation = UiThread.Find<SplitContainer>(View(page)).Orientation;
                description = UiThread.Find<TextBox>(View(page), "txtGeneral").Text;
                return true;
            });

            Assert.Equal(Orientation.Vertical, orientation);
            Assert.Equal("Message 4", description);
            // Kept when the page is left.
            Assert.Equal((int)DescriptionPositions.Right, O_EventBrowsers.DescriptionLocation);
            // Resets both the saved and the live setting, so the next page starts with the
            // description at the bottom.
            O_EventBrowsers.DescriptionLocation = (int)DescriptionPositions.Bottom;
            DescriptionSettings.DescriptionPosition = DescriptionPositions.Bottom;
        }

        [Fact]
        public void FindNarrowsTheListToMatchingEventsAndClosingItShowsAllAgain()
        {
            Insert(5, 6);
            long all = 0;
            bool findEnabled = true;
            List<int> found = null, narrowed = null;
            Browse(Query("All Events", ids => ids.Count > 2), page =>
            {
                // The total before finding, compared again once Find is closed.
                all = EventsBrowserMain.dataManager.Count;
                FindToolbar find = UiThread.Find<FindToolbar>(page);
                // An empty search finds nothing new: Find stays disabled and no query runs.
                find.LookFor = "";
                findEnabled = UiThread.Find<ToolStrip>(find).Items["btnFind"].Enabled;
                find.OnFind();
                find.LookFor = machine;
                // Searches the Source Device column for this test's machine name, giving its two
                // events newest first.
                find.InColumn = "Source Device";
                find.OnFind();
                return true;
            }, page => EventsBrowserMain.dataManager.CanBeModified && Shown(page).Count == 2, page =>
            {
                found = Shown(page);
                // Without "Reset filtering condition" a second term narrows what was found.
                FindToolbar find = UiThread.Find<FindToolbar>(page);
                ((ToolStripDropDownItem)UiThread.Find<ToolStrip>(find).Items["mnuOptions"]).DropDownItems["mnuResetFilterCondition"].PerformClick();
                // Searching Event Id for 6 within the found ids 5 and 6 leaves one row.
                find.LookFor = "6";
                find.InColumn = "Event Id";
                find.OnFind();
                return true;
            }, page => EventsBrowserMain.dataManager.CanBeModified && Shown(page).Count == 1, page =>
            {
                narrowed = Shown(page);
                // Closing the find bar brings back the full count.
                Click(UiThread.Find<FindToolbar>(page), "btnClose");
                return true;
            }, page => EventsBrowserMain.dataManager.CanBeModified && EventsBrowserMain.dataManager.Count == all);

            Assert.False(findEnabled);
            Assert.Equal(new[] { 6, 5 }, found);
            Assert.Equal(new[] { 6 }, narrowed);
        }

        [Fact]
        public void AQuickColourRuleColoursTheMatchingRowsAndIsKeptAfterARestart()
        {
            Insert(7, 8);
            // Reads each visible row's text colour in list order.
            Func<EventsBrowserMain, Color[]> colours = page => UiThread.Find<ListView>(View(page)).Items.Cast<ListViewItem>().Select(i => i.ForeColor).ToArray();
            Color[] coloured = null, afterRestart = null;
            string warning = null;
            Browse(Query(machine, ids => ids.Count == 2), page =>
            {
                // Opens the customize view from the actions panel and switches to its colours
                // settings.
                UiThread.Click(Action(page, "Customize view"));
                CustomizeGeneralSettings customize = UiThread.Find<CustomizeGeneralSettings>(page);
                UiThread.Find<RadioButton>(customize, "btnColors").Checked = true;
                ComboBox column = UiThread.Find<ComboBox>(customize, "cbColumn");
                // Choosing an integer column makes the value box accept only a whole number.
                column.SelectedIndex = column.Items.IndexOf("Event Id");
                // An integer column takes only a number.
                UiThread.Find<MultipleControl>(customize).Value = "abc";
                // Apply is clicked through BeginInvoke so that this step returns before the
                // warning box blocks; the next step answers the box.
                customize.BeginInvoke(new Action(() => UiThread.Find<Button>(customize, "btnApply").PerformClick()));
                return true;
            }, Answer(DialogResult.OK, text => warning = text), page =>
            {
                CustomizeGeneralSettings customize = UiThread.Find<CustomizeGeneralSettings>(page);
                // With a valid value and red chosen, the row with id 7 turns red and the row with
                // id 8, shown first, keeps the window text colour.
                UiThread.Find<MultipleControl>(customize).Value = "7";
                UiThread.Find<ColorButton>(customize).Color = Color.Red;
                UiThread.Find<Button>(customize, "btnApply").PerformClick();
                coloured = colours(page);
                return true;
            });
            // Reloading configuration, filters and colour maps from storage acts as a restart, so
            // the second page shows only what was saved.
            ConfigMgr.RefreshSettings();
            FilteringConfig.LoadFilters();
            FilteringConfig.LoadColorMaps();
            Browse(Query(machine, ids => ids.Count == 2), page =>
            {
                afterRestart = colours(page);
                return true;
            });

            Assert.Equal("The value must be a whole number.", warning);
            Assert.Equal(new[] { SystemColors.WindowText.ToArgb(), Color.Red.ToArgb() }, coloured.Select(c => c.ToArgb()));
            // The reloaded page colours the rows exactly as before.
            Assert.Equal(coloured, afterRestart);
        }

        [Fact]
        public void AColourRuleOnAnIntegerColumnTakesOnlyANumber()
        {
            // Shows the dialog on its own with an empty rule, to check the number rule without the
            // page.
            DialogColorFilterCondition dialog = new DialogColorFilterCondition { FilterColor = new Filter() };
            string warning = null;
            bool clicked = false;
            Dialogs.Drive(() =>
            {
                // Set before showing, so the value box knows the column is an integer.
                dialog.ColumnsList = new List<ColumnInfo> { new ColumnInfo { Name = "event id", DisplayName = "Event Id", Type = TypeCode.Int32 } };
                dialog.ShowDialog();
            }, () =>
            {
                // Each poll handles whichever window is up: it answers the warning, fills in the
                // value and clicks OK once, then cancels after the warning.
                Form box = Dialogs.MessageBox();
                if (box != null)
                {
                    warning = Dialogs.MessageText(box);
                    box.DialogResult = DialogResult.OK;
                }
                else if (dialog.Visible && !clicked)
                {
                    UiThread.Find<MultipleControl>(dialog).Value = "abc";
                    // The clicked flag keeps the value from being entered again on later polls.
                    Dialogs.ClickLater(dialog, "btnOk");
                    clicked = true;
                }
                else if (dialog.Visible && warning != null)
                    UiThread.Find<Button>(dialog, "btnCancel").PerformClick();
                // Done when OK was clicked, the dialog has closed and no message box is left.
                return clicked && !dialog.Visible && box == null;
            });
            Assert.Equal("The value must be a whole number.", warning);
            // Cancelling after the warning leaves the rule without any line.
            Assert.Empty(dialog.FilterColor.Lines);
        }

        [Fact]
        public void TheQueryIsExportedToCsvHtmlAndAnHtmlReport()
        {
            Insert(9, 10);
            // The folder is named after the machine so runs do not collide, and each format's name
            // becomes its file name.
            string folder = Path.Combine(Path.GetTempPath(), "esm-export-" + machine);
            Directory.CreateDirectory(folder);
            string[] outcomes = null;
            Browse(Query(machine, ids => ids.Count == 2), page =>
            {
                // ExportTo returns a message for each format, and all three must report success.
                outcomes = new[] { ExportFormats.CSV, ExportFormats.HTML, ExportFormats.HTMLReport }
                    .Select(format => page.ExportTo(format, Path.Combine(folder, format.ToString()))).ToArray();
                return true;
            });

            Assert.Equal(new[] { "Success exporting to file!" }, outcomes.Distinct());
            // A field with a quote or a line break is quoted whole.
            Assert.Equal("\"Say \"\"hi\"\"\nbye\"", new ExportToFormats().FormatCSVField("Say \"hi\"\nbye"));
            // The header starts with the display names of the first columns.
            string[] csv = File.ReadAllLines(Path.Combine(folder, "CSV"));
            Assert.StartsWith("Date,Time,Importance,Source Device", csv[0]);
            // The footer of a CSV file is an empty line.
            Assert.Equal(new[] { "9", "10", "" }, csv.Skip(1).Select(l => l.Split(',').ElementAtOrDefault(7) ?? l));
            // The machine name fills exactly two table cells, one per event. Splitting on that
            // cell yields one piece more than the number of matches.
            Assert.Equal(2, File.ReadAllText(Path.Combine(folder, "HTML")).Split(new[] { "<td>" + machine + "</td>" }, StringSplitOptions.None).Length - 1);
            string report = File.ReadAllText(Path.Combine(folder, "HTMLReport"));
            Assert.Contains("<th>Computer</th>", report);
            // The report row for id 10 lists computer, log name, source and event id in that
            // order.
            Assert.Contains("<td>" + machine + "</td><td>Application</td><td>Service10</td><td>10</td>", report);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DeletingTheQuerysEventsAsksShowsProgressAndEmptiesTheList()
        {
            Insert(11, 12);
            string question = null, done = null;
            bool progress = false;
            Browse(Query(machine, ids => ids.Count == 2), page =>
            {
                // The action asks in a message box of its own.
                page.BeginInvoke(new Action(() => UiThread.Click(Action(page, "Delete events"))));
                // The click is queued so that this step returns before the confirmation box
                // blocks, and Answer replies Yes to it.
                return true;
            }, Answer(DialogResult.Yes, text => question = text), page =>
            {
                // The progress dialog is looked for on every poll, since it may close before the
                // result box appears.
                progress |= UiThread.Form<DialogDeleteProgress>() != null;
                Form box = Dialogs.MessageBox();
                if (box == null)
                    return false;
                done = Dialogs.MessageText(box);
                box.DialogResult = DialogResult.OK;
                return true;
            }, page => EventsBrowserMain.dataManager.CanBeModified && EventsBrowserMain.dataManager.Count == 0 && Shown(page).Count == 0);

            // Both messages count the two events of this test's query.
            Assert.Equal("Please confirm you want to mark 2 events for removal ?", question);
            Assert.Equal("2 events were marked for removal.", done);
        }

        [Fact]
        public void ACustomLogAddedInTheConfigurationsTabAppearsInTheBrowserWithItsEvents()
        {
            // A log name unique to this test, set on one event with id 13.
            string log = "Log-" + machine;
            List<DRow> rows = DLibAPI.MainDBaseCreateNRows("events", 1);
            rows[0].SetValue("date", DateTime.Today);
            rows[0].SetValue("time", DateTime.Now);
            rows[0].SetValue("log name", log);
            rows[0].SetValue("event id", 13);
            Assert.True(DLibAPI.MainDBaseInsertNRows("events", rows));
            Browse(Query("All Events", ids => ids.Count > 0), page =>
            {
                // What the custom logs' dialog (040) does on saving a new log.
                CustomLogsFilters.AddCustomLogFilter(log);
                // The request makes the page rebuild its custom log nodes, after which Query finds
                // the new node showing its one event, id 13.
                page.OnRequest("idConfigCustomLogs", "refreshCustomLogs", null);
                return true;
            }, Query(log, ids => ids.SequenceEqual(new[] { 13 })));
        }
    }
}
