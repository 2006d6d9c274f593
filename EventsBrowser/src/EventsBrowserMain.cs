/*
 * Hosts the events browser page, where a tree of queries drives what the grid shows. Selecting a
 * node resolves its Filter, sets the grid's columns and starts a query in the shared dataManager.
 * A 100 ms timer then polls its progress, and at 100 the navigation bar gets the row count. Pages
 * are then fetched one range at a time, each with its colours. The find toolbar, a header click
 * and deletion all run the selected query again, while moving pages or changing colours only
 * fetches rows again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security;
using System.Text;
using System.Windows.Forms;
using CalvaTro;
using CalvaTro.UI;
using CommonUtils;
using DLibCommon;
using DLibCommon.Row;
using EventsBrowser.Data;
using EventsBrowser.Dialogs;
using EventsBrowser.MainControls;
using selmcrmi;
using selmcrmi.FilteringConfig;

namespace EventsBrowser
{
    /// <summary>
    /// The events browser page (idWinBrowser): the queries of FilteringConfig, "All Events" with
    /// its sub-queries and the custom logs' filters, in a tree ordered by priority; the events the
    /// selected query (and the find toolbar's conditions) match in the main database, a page at a
    /// time, newest first until a column is clicked, coloured by the colour rules; the navigation
    /// bar, the description of the selected event and the actions (find, customize view, export,
    /// delete). Requests: "refreshCustomLogs" shows the custom logs' filters again, "refresh" (the
    /// main database moved) runs the selected query again.
    /// </summary>
    [Page]
    public class EventsBrowserMain : PageControl
    {
        /// <summary>
        /// Shared by every instance and read directly by the grid when it fills its cells, so it
        /// holds the one current query and its results; RunQuery, ExportTo and DeleteEvents all
        /// replace or act on that state.
        /// </summary>
        public static DLibOperations dataManager = new DLibOperations();

        /// <summary>
        /// Static so the static FindFilter can search it; replaced on each BuildQueriesTree, which
        /// also hangs these filters under the All Events node.
        /// </summary>
        private static List<Filter> customLogsFilters = new List<Filter>();

        private readonly TreeNavigationPanel navQueries = new TreeNavigationPanel();
        private readonly ActionsNavigationPanel navActions = new ActionsNavigationPanel();
        private readonly FindToolbar findToolbar = new FindToolbar();
        private readonly MainView mainView = new MainView();
        private readonly EventsNavigationBar navigationBar = new EventsNavigationBar();
        /// <summary>
        /// A Windows Forms timer, so FollowQuery runs on the UI thread every 100 ms while a query
        /// is followed; RunQuery starts it and FollowQuery stops it.
        /// </summary>
        private readonly Timer queryTimer = new Timer { Interval = 100 };
        /// <summary>
        /// Set only by SelectQuery and null until a node has been chosen; RunQuery, Export and the
        /// refresh request do nothing while it is null.
        /// </summary>
        private Filter selectedFilter;
        /// <summary>
        /// True while the tree is rebuilt, so the AfterSelect events raised by clearing and
        /// reselecting nodes do not run the query again.
        /// </summary>
        private bool buildingTree;
        /// <summary>
        /// The rows of the page on screen and their colours, index for index; ShowDescription looks
        /// a row up here to colour its title.
        /// </summary>
        private List<DRow> pageRows = new List<DRow>();
        private List<Color> pageColors = new List<Color>();
        /// <summary>
        /// Null means the query's default order; set together with sortDirection by a header click
        /// and reset by SelectQuery.
        /// </summary>
        private string sortColumn;
        private ComparerDirection sortDirection;

        public EventsBrowserMain()
        {
            ID = "idWinBrowser";
            Caption = "Events Browser";
            navQueries.Title = "Queries";
            navQueries.Name = "navQueries";
            navQueries.Height = 260;
            navQueries.NodeSorter = new NodeSorter();
            // Each selection by the user runs the new query from scratch, with the find lines and
            // the sort cleared.
            navQueries.AfterSelect += delegate
            {
                if (!buildingTree)
                    SelectQuery();
            };
            navActions.Title = "Actions";
            AddAction("Find events", delegate { findToolbar.Visible = true; });
            AddAction("Customize view", delegate { mainView.ShowCustomizeView = !mainView.ShowCustomizeView; });
            AddAction("Export to CSV...", delegate { Export(ExportFormats.CSV, "CSV files|*.csv"); });
            AddAction("Export to HTML...", delegate { Export(ExportFormats.HTML, "HTML files|*.html"); });
            AddAction("Export to HTML report...", delegate { Export(ExportFormats.HTMLReport, "HTML files|*.html"); });
            AddAction(Properties.Resources.ActionLabelDelete + " events", delegate { DeleteEvents(); });
            // The last added shows at the top.
            panelPlaceHolder.Dock = DockStyle.Top;
            navActions.Dock = DockStyle.Top;
            navQueries.Dock = DockStyle.Top;
            navigationControl.Controls.Add(navActions);
            navigationControl.Controls.Add(navQueries);

            findToolbar.Dock = DockStyle.Top;
            findToolbar.Visible = false;
            // Find and drill-down both run the selected query again with the toolbar's current
            // lines ANDed in.
            findToolbar.Find += delegate { RunQuery(); };
            findToolbar.DrillDown += delegate { RunQuery(); };
            // Closing drops the toolbar's conditions before hiding it, so the rerun shows the
            // plain query again.
            findToolbar.Close += delegate
            {
                findToolbar.ClearFilterLines();
                findToolbar.Visible = false;
                RunQuery();
            };
            mainView.Dock = DockStyle.Fill;
            mainView.ListUtils = dataManager;
            mainView.LoadDescriptionPosition();
            // The sort applies to the whole result, not just the page, so the query runs again
            // with the new column and direction.
            mainView.ColumnSort += (column, ascending) =>
            {
                sortColumn = column.Name;
                sortDirection = ascending ? ComparerDirection.Ascending : ComparerDirection.Descending;
                RunQuery();
            };
            mainView.SelectionChanged += (row, type) =>
            {
                ShowDescription(row, type);
                mainView.UpdateColorFilterValue(row);
            };
            // A colour rule change fetches the current page again for its new colours, without
            // running the query.
            mainView.ColorsChanged += delegate { ShowPage(navigationBar.Position); };
            mainView.RefreshListData += delegate { RunQuery(); };
            mainView.FindEventsClicked += delegate { findToolbar.Visible = true; };
            navigationBar.Dock = DockStyle.Bottom;
            navigationBar.ListUtils = dataManager;
            navigationBar.SetProgressState(false);
            navigationBar.PositionChanged += delegate { ShowPage(navigationBar.Position); };
            navigationBar.StopQueryClicked += delegate { dataManager.StopQuery(); };
            queryTimer.Tick += delegate { FollowQuery(); };
            panelPageContent.Controls.Add(mainView);
            panelPageContent.Controls.Add(findToolbar);
            panelPageContent.Controls.Add(navigationBar);
            BuildQueriesTree();
        }

        private void AddAction(string text, LinkLabelLinkClickedEventHandler handler)
        {
            ActionLinkLabel link = new ActionLinkLabel { Text = text, AutoSize = true };
            link.LinkClicked += handler;
            navActions.ActionsList.Add(link);
        }

        /// <summary>
        /// The query or custom log filter with the given id; null when there is none.
        /// </summary>
        public static Filter FindFilter(Guid id)
        {
            // Breadth-first search: the list starts with the top-level queries and the custom log
            // filters, and each visited filter appends its sub-filters to the end, which the loop
            // reaches because Count is read on every pass. For example, All Events adds its
            // sub-queries after the last top-level entry.
            List<Filter> filters = new List<Filter>(FilteringConfig.QueryFilters.Values);
            filters.AddRange(customLogsFilters);
            for (int i = 0; i < filters.Count; i++)
            {
                if (filters[i].Id == id)
                    return filters[i];
                filters.AddRange(filters[i].SubFilters);
            }
            return null;
        }

        /// <summary>
        /// Keeps the selected query selected, without running it again.
        /// </summary>
        private void BuildQueriesTree()
        {
            buildingTree = true;
            // Custom logs are read again on every rebuild, so a refreshCustomLogs request picks up
            // logs added or removed since.
            customLogsFilters = CustomLogsFilters.GetCustomLogsFilters();
            navQueries.Nodes.Clear();
            foreach (Filter filter in FilteringConfig.QueryFilters.Values)
                AddNode(navQueries.Nodes, filter);
            // Nodes are keyed by their filter's Id text; with no All Events node the custom log
            // filters go at the top level instead.
            TreeNode[] allEvents = navQueries.Nodes.Find(FilteringConfig.AllEventsId.ToString(), false);
            foreach (Filter filter in customLogsFilters)
                AddNode(allEvents.Length > 0 ? allEvents[0].Nodes : navQueries.Nodes, filter);
            navQueries.Sort();
            navQueries.ExpandAll();
            // Searches all levels for the previously selected filter; if it is no longer in the
            // tree nothing is selected and selectedFilter keeps its old value.
            TreeNode[] nodes = selectedFilter != null ? navQueries.Nodes.Find(selectedFilter.Id.ToString(), true) : new TreeNode[0];
            if (nodes.Length > 0)
                navQueries.SelectedNode = nodes[0];
            buildingTree = false;
        }

        private static void AddNode(TreeNodeCollection nodes, Filter filter)
        {
            TreeNode node = nodes.Add(filter.Id.ToString(), filter.Name);
            node.Tag = filter.Id;
            foreach (Filter subFilter in filter.SubFilters)
                AddNode(node.Nodes, subFilter);
        }

        public override void OnSelect()
        {
            base.OnSelect();
            // On the first visit this selects the first node, whose AfterSelect runs that query;
            // later visits keep the current selection.
            if (selectedFilter == null && navQueries.Nodes.Count > 0)
                navQueries.SelectedNode = navQueries.Nodes[0];
        }

        public override void OnLeave()
        {
            mainView.SaveDescriptionPosition();
            ConfigMgr.FlushSettings();
            base.OnLeave();
        }

        public override object OnRequest(string senderId, string method, params object[] list)
        {
            // Returns null for every request, and unknown methods are ignored.
            if (method == "refreshCustomLogs")
                BuildQueriesTree();
            else if (method == "refresh" && selectedFilter != null)
                SelectQuery();
            return null;
        }

        /// <summary>
        /// Shows the selected query's columns and runs it, newest first, without the find toolbar's
        /// conditions.
        /// </summary>
        private void SelectQuery()
        {
            if (navQueries.SelectedNode == null)
                return;
            // Each node's Tag holds its filter's Guid, set in AddNode.
            selectedFilter = FindFilter((Guid)navQueries.SelectedNode.Tag);
            findToolbar.ClearFilterLines();
            // Back to the query's default order, newest first.
            sortColumn = null;
            try
            {
                ColumnsManager columns = new ColumnsManager();
                mainView.SetColumns(columns.GetColumnsHeaderForQueryId(selectedFilter.Id.ToString(), dataManager.EvtTableInfo));
                mainView.SetCustomizeData(dataManager.Columns);
                findToolbar.MappedColumns = columns.GetMappedColumns(mainView.CurrentColumnMap.Columns, dataManager.Columns);
                findToolbar.ColumnsList = dataManager.Columns;
            }
            catch (Exception ex)
            {
                // Without the columns the query is not run; the list is emptied and the status bar
                // shows the failure.
                Failed(ex);
                return;
            }
            RunQuery();
        }

        /// <summary>
        /// The selected query's lines, and the find toolbar's ANDed to them, each in brackets.
        /// </summary>
        private List<FilterLine> CurrentLines()
        {
            // Works on the lines CloneLines returns; the query's lines and the find lines are each
            // wrapped in one pair of brackets and joined by AND. For example, query lines A OR B
            // with find line C become (A OR B) AND (C). If either side is empty the lines are
            // simply put together, with no brackets.
            List<FilterLine> lines = Filter.CloneLines(selectedFilter.Lines);
            List<FilterLine> found = findToolbar.GetFindFilters();
            if (lines.Count > 0 && found.Count > 0)
            {
                foreach (List<FilterLine> group in new[] { lines, found })
                {
                    group[0].OpenedBracketsCount++;
                    group[group.Count - 1].ClosedBracketsCount++;
                }
                // The last query line's operator is what links it to the first find line.
                lines[lines.Count - 1].LineLinkOperator = LineLinkOperator.AND;
            }
            lines.AddRange(found);
            return lines;
        }

        private void RunQuery()
        {
            if (selectedFilter == null)
                return;
            try
            {
                // Polling stops first and starts again only if the new query is accepted.
                queryTimer.Stop();
                string error = dataManager.RunQuery(CurrentLines(), sortColumn, sortDirection);
                // A non-null result is shown as a warning and the query is not followed; the list
                // keeps what it showed.
                if (error != null)
                {
                    MsgBox.Show(error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                navigationBar.SetProgressState(true);
                navigationBar.SetStateControls(true);
                queryTimer.Start();
            }
            catch (Exception ex)
            {
                Failed(ex);
            }
        }

        private void FollowQuery()
        {
            try
            {
                int progress = dataManager.QueryProgress();
                // Below 100 only the progress bar moves; at 100 polling stops and the results are
                // counted.
                if (progress < 100)
                {
                    navigationBar.SetProgress(progress);
                    return;
                }
                queryTimer.Stop();
                navigationBar.SetProgressState(false);
                navigationBar.SetStateControls(false);
                navigationBar.Count = dataManager.Count;
                // With rows, the bar's position goes to the first page; with none, the position is
                // set to 0 and ShowPage(1) is called here to fetch and show the empty page.
                if (navigationBar.Count > 0)
                    navigationBar.Position = 1;
                else
                {
                    navigationBar.SetPosition(0);
                    ShowPage(1);
                }
            }
            catch (Exception ex)
            {
                queryTimer.Stop();
                Failed(ex);
            }
        }

        private void ShowPage(long position)
        {
            // Position counts pages from 1, and 0 is treated as 1. With a page size of 100,
            // position 3 fetches rows 200 to 299 inclusive.
            long first = (Math.Max(position, 1) - 1) * navigationBar.PageSize;
            pageRows = dataManager.GetRows(first, first + navigationBar.PageSize - 1);
            // Colours are worked out for exactly these rows, in their order, and handed to the
            // grid before the rows.
            pageColors = dataManager.GetRowColors(pageRows);
            mainView.RefreshColorsCache(pageColors);
            mainView.RefreshData(pageRows);
            if (Framework != null)
                Framework.SetStatusBar(string.Format(Properties.Resources.StatusBarNOQuery, pageRows.Count, navigationBar.Count), 0, false);
        }

        /// <summary>
        /// Without the event database the list stays empty and the status bar says why.
        /// </summary>
        private void Failed(Exception ex)
        {
            LANDETROLog.LogException(ex);
            pageRows = new List<DRow>();
            mainView.RefreshData(pageRows);
            if (Framework != null)
                Framework.SetStatusBar(Properties.Resources.MsgFailedToConnectDB, 0, false);
        }

        private void ShowDescription(DRow row, DescriptionType type)
        {
            // The XML tab only appears when the row's log format is windows.
            mainView.ShowDescriptionTabs(dataManager.GetSelectedValueFromRow("log format", row) == "windows");
            // -1 when the row is not on the current page, and the title then gets no colour.
            int index = pageRows.IndexOf(row);
            string title = string.Format("{0} {1}, {2}", dataManager.GetSelectedValueFromRow("log name", row),
                dataManager.GetSelectedValueFromRow("event id", row), dataManager.GetSelectedValueFromRow("monitored machine", row));
            StringBuilder fields = new StringBuilder();
            StringBuilder xml = new StringBuilder("<Event>\r\n");
            foreach (ColumnInfo column in mainView.CurrentColumnMap.Columns)
            {
                string value = dataManager.GetSelectedValueFromRow(column.Name, row);
                // Empty values are left out of both the field list and the XML.
                if (value.Length == 0)
                    continue;
                fields.AppendFormat("{0}: {1}\r\n", column.DisplayName, value);
                // SecurityElement.Escape turns the XML special characters in the name and the
                // value into entities, so they keep the XML well formed.
                xml.AppendFormat("  <Data Name=\"{0}\">{1}</Data>\r\n", SecurityElement.Escape(column.Name), SecurityElement.Escape(value));
            }
            // The Fields tab gets the name and value list; any other tab gets the event's message
            // text.
            mainView.SetDescription(type == DescriptionType.Fields ? fields.ToString() : dataManager.GetSelectedValueFromRow("message", row),
                ByteConverter.ToInt32(row.GetValue("importance")), title, index >= 0 && index < pageColors.Count ? pageColors[index] : Color.Empty,
                dataManager.GetSelectedValueFromRow("log name", row));
            mainView.SetXmlDescription(xml.Append("</Event>").ToString());
        }

        private void Export(ExportFormats format, string fileFilter)
        {
            if (selectedFilter == null)
                return;
            // The query's name is offered as the file name.
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = fileFilter, FileName = selectedFilter.Name })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    MsgBox.Show(ExportTo(format, dialog.FileName), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Writes what the current query matches to the file; returns the outcome's text.
        /// </summary>
        public string ExportTo(ExportFormats format, string path)
        {
            // Needs a selected query, since selectedFilter is read here without a null check.
            ExportToFormats export = new ExportToFormats();
            export.dataManager = dataManager;
            export.DataManager = dataManager;
            export.QueryId = selectedFilter.Id.ToString();
            export.FilterName = selectedFilter.Name;
            export.EsmProductName = new Branding().GetProperty("ProductNameShort");
            export.DefaultValues = FilteringConfig.DisplayValues;
            export.ReportType = format;
            export.PathFilename = path;
            string outcome = "";
            // Keeps the last non-null main message from the export's status notices; if none
            // arrives, the result is empty.
            export.StatusNotificationReceived = status =>
            {
                if (status.MainMessage != null)
                    outcome = status.MainMessage;
            };
            Cursor = Cursors.WaitCursor;
            try
            {
                // Passes the current lines and sort, find conditions included, to dataManager
                // before the export runs.
                dataManager.AddRunQueryDB(CurrentLines(), sortColumn, sortDirection);
                export.DoWork();
            }
            finally
            {
                // The wait cursor is reset even if the export throws, and the exception still
                // leaves this method.
                Cursor = Cursors.Default;
            }
            return outcome;
        }

        /// <summary>
        /// Marks what the current query matches as deleted, after asking, and runs it again.
        /// </summary>
        private void DeleteEvents()
        {
            if (navigationBar.Count == 0)
            {
                MsgBox.Show(Properties.Resources.NothingToDelete, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The question shows how many events the query matched.
            if (MsgBox.Show(string.Format(Properties.Resources.QstDelEvents, navigationBar.Count), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            using (DialogDeleteProgress progress = new DialogDeleteProgress())
            {
                progress.DLibOp = dataManager;
                progress.FormTitle = Properties.Resources.DialogDeleteTitle;
                progress.RestoreDeleteLabelText = Properties.Resources.DialogDeleteProgressLabel;
                progress.ShowDialog(this);
            }
            // Runs the query again so the list and the count show the result after the deletion.
            RunQuery();
        }
    }
}
