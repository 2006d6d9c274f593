/*
 * Shows one page of event rows in a details list beside or below a tabbed description pane.
 * SetColumns fixes which columns appear and in what order. RefreshData or RefreshList then fills
 * the rows from Data through the shared dataManager, coloured row by row from ColorCache, which
 * must be set first. Header clicks track the sort column and direction and report them through
 * ColumnSort, and the owner sends back new rows. Selection and tab changes raise SelectionChanged,
 * which the owner answers through SetDescription and SetXMLDescription.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DLibCommon.Row;
using EventsBrowser.Data;
using selmcrmi.FilteringConfig;

namespace EventsBrowser.MainControls
{
    /// <summary>
    /// The events grid of the browser: one page of rows (Data) in the visible columns of
    /// CurrentColumnMap, each row in its colour of ColorCache (same order), and beside or below it
    /// (DescriptionPosition) the description of the selected row, as text (General), its fields
    /// (Fields) or XML (Xml). A click on a column header asks for the rows sorted by it
    /// (ColumnSort), ascending first and then each way in turn; a change of selection or of
    /// description tab asks for the description (SelectionChanged).
    /// </summary>
    public class EventsMainView : UserControl
    {
        public delegate void ColumnSortDelegate(ColumnInfo item, bool asc);
        public delegate void SelectionChangedDelegate(DRow row, DescriptionType descriptionType);

        public event ColumnSortDelegate ColumnSort;
        public event SelectionChangedDelegate SelectionChanged;
        public event EventHandler AddColumn;
        public event EventHandler CreateQueryClicked;
        public event EventHandler RefreshListData;
        public event EventHandler FindEventsClicked;
        public event EventHandler FindRule;
        public event EventHandler CreateRule;

        private readonly SplitContainer split = new SplitContainer();
        private readonly ListView lvEvents = new ListView();
        private readonly Label lblTitle = new Label();
        private readonly TabControl tabDescription = new TabControl();
        /// <summary>
        /// One text box per tab, indexed like DescriptionType: 0 General, 1 Fields, 2 XML.
        /// </summary>
        private readonly TextBox[] descriptions = new TextBox[3];
        /// <summary>
        /// Kept so ShowDescriptionTabs can remove the XML tab and add it back.
        /// </summary>
        private readonly TabPage xmlPage;
        /// <summary>
        /// The visible columns in Index order; list column c always shows shownColumns[c], which
        /// header clicks and hit tests depend on.
        /// </summary>
        private List<ColumnInfo> shownColumns = new List<ColumnInfo>();
        private DescriptionPositions descriptionPosition = DescriptionPositions.Right;
        /// <summary>
        /// Direction of the last header click, meaningful only for ColumnSortSelected.
        /// </summary>
        private bool sortAscending;

        public EventsMainView()
        {
            lvEvents.Dock = DockStyle.Fill;
            lvEvents.View = View.Details;
            lvEvents.FullRowSelect = true;
            lvEvents.HideSelection = false;
            lvEvents.MultiSelect = false;
            lvEvents.Name = "lvEvents";
            lvEvents.ColumnClick += lvEvents_ColumnClick;
            lvEvents.SelectedIndexChanged += delegate { OnSelectionChanged(); };
            lvEvents.MouseUp += lvEvents_MouseUp;
            lvEvents.ContextMenuStrip = new ContextMenuStrip();
            lvEvents.ContextMenuStrip.Items.Add("Find...", null, delegate { Raise(FindEventsClicked); });
            lvEvents.ContextMenuStrip.Items.Add("Refresh", null, delegate { Raise(RefreshListData); });

            string[] tabs = { "General", "Fields", "XML" };
            for (int i = 0; i < tabs.Length; i++)
            {
                descriptions[i] = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, BackColor = SystemColors.Window, Name = "txt" + tabs[i] };
                TabPage page = new TabPage(tabs[i]);
                page.Controls.Add(descriptions[i]);
                tabDescription.TabPages.Add(page);
            }
            xmlPage = tabDescription.TabPages[2];
            tabDescription.Dock = DockStyle.Fill;
            tabDescription.Name = "tabDescription";
            // Changing tab asks for the description again, so the new tab's box gets filled.
            tabDescription.SelectedIndexChanged += delegate { OnSelectionChanged(); };
            lblTitle.Dock = DockStyle.Top;
            lblTitle.Height = 22;
            lblTitle.TextAlign = ContentAlignment.MiddleLeft;
            lblTitle.Name = "lblTitle";

            split.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(lvEvents);
            split.Panel2.Controls.Add(tabDescription);
            split.Panel2.Controls.Add(lblTitle);
            Controls.Add(split);
        }

        private List<DRow> data = new List<DRow>();

        /// <summary>
        /// The rows shown; null shows none.
        /// </summary>
        public List<DRow> Data
        {
            get { return data; }
            set { data = value ?? new List<DRow>(); }
        }

        public List<Color> ColorCache { get; set; }
        public ColumnsMap CurrentColumnMap { get; set; }
        public ColumnInfo ColumnSortSelected { get; set; }
        public ColumnInfo SelectedColumn { get; set; }
        public IListUtils ListUtils { get; set; }
        public bool ColumnChanged { get; set; }
        public bool DescriptionFieldClicked { get; set; }
        public bool DescriptionValueClicked { get; set; }
        public string SelectedDescColumn { get; set; }
        public string SelectedDescValue { get; set; }

        public DRow SelectedRow
        {
            // List items are built in Data order, so the selected index is also the row's index in
            // Data.
            get { return lvEvents.SelectedIndices.Count > 0 ? Data[lvEvents.SelectedIndices[0]] : null; }
        }

        public DescriptionType DescriptionType
        {
            // The tab index read as a DescriptionType; -1 (no tab selected) gives the first.
            get { return (DescriptionType)Math.Max(0, tabDescription.SelectedIndex); }
            // Clamped to the tabs present: with the XML tab removed there are two, so asking for
            // index 2 selects the Fields tab.
            set { tabDescription.SelectedIndex = Math.Min((int)value, tabDescription.TabCount - 1); }
        }

        public DescriptionPositions DescriptionPosition
        {
            get { return descriptionPosition; }
            set
            {
                descriptionPosition = value;
                // Any position other than Right or Bottom hides the description pane.
                split.Panel2Collapsed = value != DescriptionPositions.Right && value != DescriptionPositions.Bottom;
                split.Orientation = value == DescriptionPositions.Bottom ? Orientation.Horizontal : Orientation.Vertical;
                // The splitter goes to three fifths of the split's length along its orientation,
                // e.g. 480 of 800 pixels; at 100 or less it keeps its distance.
                int size = value == DescriptionPositions.Bottom ? split.Height : split.Width;
                if (size > 100)
                    split.SplitterDistance = size * 3 / 5;
            }
        }

        /// <summary>
        /// The XML tab shows for Windows events only.
        /// </summary>
        public void ShowDescriptionTabs(bool isWindowsEvent)
        {
            // Add appends, so the XML tab comes back last at index 2, matching descriptions[2].
            if (isWindowsEvent && !tabDescription.TabPages.Contains(xmlPage))
                tabDescription.TabPages.Add(xmlPage);
            else if (!isWindowsEvent && tabDescription.TabPages.Contains(xmlPage))
                tabDescription.TabPages.Remove(xmlPage);
        }

        public void SetColumns(ColumnsMap map)
        {
            CurrentColumnMap = map;
            // Hidden columns are dropped and the rest are ordered by Index.
            shownColumns = map.Columns.FindAll(c => c.Visible);
            shownColumns.Sort((x, y) => x.Index.CompareTo(y.Index));
            lvEvents.Columns.Clear();
            foreach (ColumnInfo column in shownColumns)
                lvEvents.Columns.Add(column.DisplayName, column.Width > 0 ? column.Width : 110);
            ColumnSortSelected = null;
            // The current rows are drawn again in the new columns, and any sort marker is
            // forgotten.
            RefreshList();
        }

        public void RefreshData(List<DRow> data)
        {
            Data = data;
            RefreshList();
            // New rows mean no row is selected, so the title and the current box are emptied.
            SetDescription("", 0, "", Color.Empty, "");
        }

        /// <summary>
        /// Shows Data again, in its colours.
        /// </summary>
        public void RefreshList()
        {
            // BeginUpdate and EndUpdate hold painting until all items are added.
            lvEvents.BeginUpdate();
            lvEvents.Items.Clear();
            for (int i = 0; i < Data.Count; i++)
            {
                ListViewItem item = new ListViewItem();
                for (int c = 0; c < shownColumns.Count; c++)
                {
                    // Cells are read through the shared EventsBrowserMain.dataManager, not through
                    // ListUtils.
                    string text = EventsBrowserMain.dataManager.GetSelectedValueFromRow(shownColumns[c].Name, Data[i]);
                    // The first column is the item's own text, so sub-item index equals column
                    // index.
                    if (c == 0)
                        item.Text = text;
                    else
                        item.SubItems.Add(text);
                }
                // Rows without a colour entry, or with an empty colour, keep the list's default
                // text colour.
                if (ColorCache != null && i < ColorCache.Count && !ColorCache[i].IsEmpty)
                    item.ForeColor = ColorCache[i];
                lvEvents.Items.Add(item);
            }
            lvEvents.EndUpdate();
        }

        public void SetDescription(string description, int importance, string title, Color color, string log)
        {
            lblTitle.Text = title;
            lblTitle.ForeColor = color.IsEmpty ? SystemColors.ControlText : color;
            // Text goes to the Fields box when that tab is current, and to the General box
            // otherwise, including when XML is current.
            descriptions[DescriptionType == DescriptionType.Fields ? 1 : 0].Text = description;
        }

        public void SetXMLDescription(string xmlDescription)
        {
            descriptions[2].Text = xmlDescription;
        }

        public void ClearSortColumn()
        {
            ColumnSortSelected = null;
            // Restores each header's plain name, removing the direction sign.
            for (int c = 0; c < shownColumns.Count; c++)
                lvEvents.Columns[c].Text = shownColumns[c].DisplayName;
        }

        private void lvEvents_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            ColumnInfo column = shownColumns[e.Column];
            // Clicking the sorted column again flips the direction, and any other column starts
            // ascending. For example, A gives ascending, A again gives descending, then B gives
            // ascending.
            sortAscending = column == ColumnSortSelected ? !sortAscending : true;
            ClearSortColumn();
            ColumnSortSelected = column;
            // Only the clicked header carries a direction sign.
            lvEvents.Columns[e.Column].Text = column.DisplayName + (sortAscending ? " \u25b2" : " \u25bc");
            if (ColumnSort != null)
                ColumnSort(column, sortAscending);
        }

        private void lvEvents_MouseUp(object sender, MouseEventArgs e)
        {
            ListViewHitTestInfo hit = lvEvents.HitTest(e.Location);
            // Sub-item 0 is the item text, so the sub-item's index is the column's index in
            // shownColumns.
            if (hit.Item != null && hit.SubItem != null)
                SelectedColumn = shownColumns[hit.Item.SubItems.IndexOf(hit.SubItem)];
        }

        private void OnSelectionChanged()
        {
            // SelectedRow is null when nothing is selected, and handlers get that null.
            if (SelectionChanged != null)
                SelectionChanged(SelectedRow, DescriptionType);
        }

        private void Raise(EventHandler handler)
        {
            // Raised with this control as sender and null event args.
            if (handler != null)
                handler(this, null);
        }
    }
}
