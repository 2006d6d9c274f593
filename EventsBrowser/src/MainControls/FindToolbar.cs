/*
 * Turns the text typed in the look-for combo and the column picked in the column combo into filter
 * lines, which are kept in a private list that grows with each search, and raises Find, DrillDown
 * or Close for the host to act on. The column combo lists the visible mapped columns first, in
 * their own order, and then the hidden ones sorted by display name. GetOrderedColumns rebuilds
 * that same order so that a combo index can be mapped back to a column. MappedColumns must be set
 * and a column selected before a search, because both restriction builders index the ordered list
 * with the combo's selection. The host reads the accumulated lines through GetFindFilters, which
 * returns clones, and can replace, clear or trim them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using selmcrmi.FilteringConfig;
using selmcrmi;
using EventsBrowser.Data;
using DLibCommon.Meta;

namespace EventsBrowser.MainControls
{
    public partial class FindToolbar : UserControl
    {
        /// <summary>
        /// Raised with null event args by the close button, by Escape, or by Ctrl+F in either
        /// combo.
        /// </summary>
        public event EventHandler Close;
        /// <summary>
        /// Find
        /// </summary>
        public event EventHandler Find;
        /// <summary>
        /// DrillDown
        /// </summary>
        public event EventHandler DrillDown;

        /// <summary>
        /// Setting a non-null list calls RefreshColumns, but RefreshColumns builds the items from
        /// MappedColumns only, so this list is otherwise just stored.
        /// </summary>
        public IList<DColInfo> ColumnsList
        {
            get { return columnsList; }
            set
            {

                columnsList = value;
                if (columnsList != null)
                {
                    RefreshColumns();
                }
            }
        }

        /// <summary>
        /// When this option is checked, each standard find clears the earlier filter lines before
        /// adding the new one.
        /// </summary>
        public bool IsResetFilteringCondition
        {
            get { return mnuResetFilterCondition.Checked; }
        }

        /// <summary>
        /// Setting rebuilds the column combo and keeps the current column selected if its display
        /// name is still in the list.
        /// </summary>
        public List<ColumnInfo> MappedColumns
        {
            get { return mappedColumns; }
            set { mappedColumns = value; RefreshColumns(); }
        }

        /// <summary>
        /// Compared with the selected column's Name in UpdateStandardRestriction; a column with
        /// this name is searched with Contain even when match whole word is checked.
        /// </summary>
        public String AnyColumn = "Any column";

        List<ColumnInfo> mappedColumns;
        IList<DColInfo> columnsList;
        /// <summary>
        /// Null until the first find or SetFilterLines. Each find appends a line, so successive
        /// searches are combined with And.
        /// </summary>
        List<FilterLine> filterLines;

        /// <summary>
        /// Constructor for the FindToolbar
        /// </summary>
        public FindToolbar()
        {
            InitializeComponent();
            toolStripFind.Renderer = new CalvaTro.UI.ToolStrips.FindToolStripRendered();
        }

        private void OnClose()
        {
            if (Close != null)
            {
                Close(this, null);
            }
        }

        /// <summary>
        /// Does nothing when the look-for text is empty. Otherwise the filter line is added first,
        /// then the term moves to the top of the history, and only then is Find raised, so handlers
        /// see the updated lines.
        /// </summary>
        public void OnFind()
        {
            if (cbLookFor.Text.Length > 0)
            {
                // A new condition is built for the typed term. The reset option decides whether
                // the existing filter lines are cleared first.
                UpdateStandardRestriction();
                UpdateLookForItems();
                if (Find != null)
                {
                    Find(this, null);
                }
            }
        }

        /// <summary>
        /// A non-empty column argument replaces only the display name of the new line; the filtered
        /// field still comes from the column combo.
        /// </summary>
        public void OnDrillDown(String column)
        {
            if (cbLookFor.Text.Length > 0)
            {
                UpdateDrillDownRestriction(column);
                if (DrillDown != null)
                {
                    DrillDown(this, null);
                }
            }
        }

        /// <summary>
        /// Example: visible columns A and C plus hidden columns Z and B give the items A, C, B, Z.
        /// If the previously shown text is no longer present, index 0 is selected.
        /// </summary>
        private void RefreshColumns()
        {
            String currentColumn = cbColumn.Text;
            Int32 indexSelected = 0;
            cbColumn.Items.Clear();
            if (mappedColumns == null)
                return;

            List<String> columnsNames = (from vCol in mappedColumns where vCol.Visible select vCol.DisplayName).ToList();
            List<String> unvisibleColumnsNames = (from unVCol in mappedColumns where !unVCol.Visible select unVCol.DisplayName).ToList();
            unvisibleColumnsNames.Sort();
            columnsNames.AddRange(unvisibleColumnsNames);

            foreach (String columnName in columnsNames)
            {
                cbColumn.Items.Add(columnName);
                if (columnName.Equals(currentColumn))
                    indexSelected = cbColumn.Items.Count - 1;
            }
            if (cbColumn.Items.Count > 0)
                cbColumn.SelectedIndex = indexSelected;
        }

        /// <summary>
        /// Keeps a most-recent-first history of at most ten terms. At ten entries the last one is
        /// dropped before the current text is inserted at the top, and a term already in the list
        /// is moved to the top and selected rather than duplicated.
        /// </summary>
        private void UpdateLookForItems()
        {
            String selectedText = cbLookFor.ComboBox.Text;
            if (cbLookFor.ComboBox.Items.Count == 10)
                cbLookFor.Items.RemoveAt(9);
            if (!cbLookFor.ComboBox.Items.Contains(cbLookFor.ComboBox.Text))
                cbLookFor.ComboBox.Items.Insert(0, cbLookFor.ComboBox.Text);
            else
            {
                cbLookFor.ComboBox.Items.Remove(selectedText);
                cbLookFor.ComboBox.Items.Insert(0, selectedText);
                cbLookFor.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Gets or sets the what you are looking for in the find
        /// </summary>
        public String LookFor
        {
            get { return cbLookFor.Text; }
            set { cbLookFor.Text = value; }
        }

        /// <summary>
        /// The field name for the look for search
        /// </summary>
        public String InColumn
        {
            get { return cbColumn.Text; }
            set
            {
                // GetIndexColumn returns the column count when the value matches nothing, which
                // fails this check and leaves the selection unchanged. It returns -1 when there
                // are no mapped columns.
                int index = GetIndexColumn(value);
                if (index < cbColumn.Items.Count)
                    cbColumn.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Matches either the Name or the DisplayName, case-sensitively, and walks the same order
        /// that the combo shows, so the position found equals the combo index.
        /// </summary>
        private Int32 GetIndexColumn(String value)
        {
            int index = 0;
            if (mappedColumns != null)
            {
                foreach (ColumnInfo col in GetOrderedColumns())
                {
                    if (String.Compare(col.Name, value) == 0 ||
                        String.Compare(col.DisplayName, value) == 0)
                        break;
                    index++;
                }
            }
            else
                index = -1;
            return index;
        }

        /// <summary>
        /// Must produce the same order as RefreshColumns; if either one changes, combo indexes will
        /// point at the wrong column.
        /// </summary>
        private List<ColumnInfo> GetOrderedColumns()
        {
            List<ColumnInfo> ordered = mappedColumns.Where(c => c.Visible).ToList();
            ordered.AddRange(mappedColumns.Where(c => !c.Visible).OrderBy(c => c.DisplayName));
            return ordered;
        }

        private void UpdateStandardRestriction()
        {
            if (filterLines == null)
                filterLines = new List<FilterLine>();
            if (mnuResetFilterCondition.Checked)
                filterLines.Clear();

            FilterLine filterLine = new FilterLine();
            // Requires mappedColumns to be set and a column to be selected, because the combo's
            // selected index is used as a position in the column order shown in the combo.
            ColumnInfo col = GetOrderedColumns()[cbColumn.SelectedIndex];
            filterLine.FieldName = col.Name;
            filterLine.DisplayName = col.DisplayName;
            filterLine.FieldType = Data.FiltersUtils.GetFieldType(col);
            // String columns use Contain unless match whole word is checked, and the any-column
            // name also forces Contain; every other case uses Equal. For example, "err" in a
            // string column with whole word off becomes Contain "err".
            if (filterLine.FieldType == FieldType.String && !mnuMatchWholeWord.Checked)
                filterLine.FieldOperator = FieldOperator.Contain;
            else if(col.Name.Equals(AnyColumn))
                filterLine.FieldOperator = FieldOperator.Contain;
            else
                filterLine.FieldOperator = FieldOperator.Equal;
            filterLine.DisplayValue = cbLookFor.Text;
            // Columns that have configured display values store the looked-up value instead of the
            // typed text; an Int column with no match gets "-1".
            if (FilteringConfig.DisplayValues.ContainsKey(col.Name))
            {
                String storedValue = Data.FiltersUtils.GetValueForDefaultField(FilteringConfig.DisplayValues[col.Name], filterLine.DisplayValue, mnuMatchWholeWord.Checked);
                if (filterLine.FieldType == FieldType.Int && storedValue == "")
                    filterLine.StringValue = "-1";
                else
                    filterLine.StringValue = storedValue;
            }
            else
                filterLine.StringValue = Data.FiltersUtils.VerifyFieldValue(cbLookFor.Text, filterLine.FieldType);
            // When the text parses as a date or time, only the display text is reformatted for
            // date, time or date-time columns; the stored value stays as it was built above.
            DateTime value = new DateTime();
            if (DateTime.TryParse(cbLookFor.Text, out value))
            {
                if ((filterLine.FieldType == FieldType.Date))
                {
                    filterLine.DisplayValue = value.ToString(String.Format(FormatUtils.DateFormatShort));
                }
                else if (filterLine.FieldType == FieldType.Time)
                {
                    filterLine.DisplayValue = value.ToString(String.Format(FormatUtils.TimeFormatShort));
                }
                else if (filterLine.FieldType == FieldType.DateTime)
                {
                    filterLine.DisplayValue = value.ToString(String.Format(FormatUtils.DateFormatExtraLong));
                }
            }

            // The previous last line gets an And link so that the new line is joined to it; the
            // new line's own link is left as constructed.
            if (filterLines.Count > 0)
                filterLines[filterLines.Count - 1].LineLinkOperator = LineLinkOperator.And;
            filterLines.Add(filterLine);
        }

        /// <summary>
        /// Unlike a standard find, this never clears the existing lines, whatever the reset option
        /// says.
        /// </summary>
        private void UpdateDrillDownRestriction(String descriptionColumn)
        {
            if (filterLines == null)
                filterLines = new List<FilterLine>();
            FilterLine filterLine = new FilterLine();
            ColumnInfo col = GetOrderedColumns()[cbColumn.SelectedIndex];
            filterLine.FieldName = col.Name;
            filterLine.DisplayName = !descriptionColumn.Equals("") ? descriptionColumn : col.DisplayName;
            filterLine.FieldType = Data.FiltersUtils.GetFieldType(col);
            if (filterLine.FieldType == FieldType.String && !mnuMatchWholeWord.Checked)
                filterLine.FieldOperator = FieldOperator.Equal;
            else
                filterLine.FieldOperator = FieldOperator.Equal;
            filterLine.DisplayValue = cbLookFor.Text;
            if (FilteringConfig.DisplayValues.ContainsKey(col.Name))
            {
                String storedValue = Data.FiltersUtils.GetValueForDefaultField(FilteringConfig.DisplayValues[col.Name], filterLine.DisplayValue, mnuMatchWholeWord.Checked);
                switch (filterLine.FieldType)
                {
                    case FieldType.Int:
                        // For Int columns an unmatched value ("N/A" or empty) becomes "-1", except
                        // in the "severity" column, where non-empty typed text is used as it is.
                        if (storedValue == "N/A" || storedValue == "")
                        {
                            if (!filterLine.DisplayValue.Equals("") && col.Name.Equals("severity"))
                                filterLine.StringValue = filterLine.DisplayValue;
                            else
                                filterLine.StringValue = "-1";
                        }
                        else
                            filterLine.StringValue = storedValue;
                        break;
                    default:
                        filterLine.StringValue = storedValue;
                        if (storedValue == "")
                            filterLine.StringValue = "-1";
                        else
                            filterLine.StringValue = storedValue;
                        break;
                }
            }
            else
                if (filterLine.FieldType == FieldType.DateTime)
                {
                    filterLine.StringValue = cbLookFor.Text;
                }
                else
                    filterLine.StringValue = Data.FiltersUtils.VerifyFieldValue(cbLookFor.Text, filterLine.FieldType);

            // Unlike a standard find, date and time columns here also get their stored value
            // reformatted, while date-time columns change only the display text.
            DateTime value = new DateTime();
            if (DateTime.TryParse(cbLookFor.Text, out value))
            {
                if ((filterLine.FieldType == FieldType.Date))
                {
                    filterLine.DisplayValue = value.ToString(String.Format(FormatUtils.DateFormatShort));
                    filterLine.StringValue = value.ToString(String.Format(FormatUtils.DateFormatShort));
                }
                else if (filterLine.FieldType == FieldType.Time)
                {
                    filterLine.DisplayValue = value.ToString(String.Format(FormatUtils.TimeFormatShort));
                    filterLine.StringValue = value.ToString(FormatUtils.TimeFormatShort);
                }
                else if (filterLine.FieldType == FieldType.DateTime)
                {
                    filterLine.DisplayValue = value.ToString(String.Format(FormatUtils.DateFormatExtraLong));
                }
            }
            // String columns end up as a Start match with a trailing "*", which overrides the
            // Equal chosen earlier; for example, "disk" becomes Start "disk*".
            switch (filterLine.FieldType)
            {
                case FieldType.String:
                    {
                        filterLine.StringValue = filterLine.StringValue + "*";
                        filterLine.FieldOperator = FieldOperator.Start;
                    }
                    break;
            }
            if (filterLines.Count > 0)
                filterLines[filterLines.Count - 1].LineLinkOperator = LineLinkOperator.And;
            filterLines.Add(filterLine);
        }

        public void ClearFilterLines()
        {
            if (filterLines != null)
            {
                filterLines.Clear();
            }
        }

        /// <summary>
        /// Returns clones so that callers cannot change the internal lines, or a new empty list
        /// before any find.
        /// </summary>
        public List<FilterLine> GetFindFilters()
        {
            if (filterLines != null)
                return Filter.CloneLines(filterLines);
            else
                return new List<FilterLine>();

        }

        /// <summary>
        /// Stores the caller's list itself rather than a copy, so later finds append to that list.
        /// </summary>
        public void SetFilterLines(List<FilterLine> list)
        {
            filterLines = list;
        }

        private List<FilterLine> CreateFilterLine()
        {
            return new List<FilterLine>();
        }

        /// <summary>
        /// Skipped in the designer. At run time it selects the first column and puts focus in the
        /// look-for box.
        /// </summary>
        private void FindToolbar_Load(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;
            if (cbColumn.Items.Count > 0)
            {
                cbColumn.SelectedIndex = 0;
            }
            cbLookFor.Focus();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            OnClose();
        }

        private void btnFind_Click(object sender, EventArgs e)
        {
            OnFind();
        }

        /// <summary>
        /// Shared by both combos; each handled key also suppresses the key press so that it doesn't
        /// reach the combo.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode.Equals(Keys.F) && e.Control)
            {
                OnClose();
                e.SuppressKeyPress = true;
            }
            else if (e.KeyCode.Equals(Keys.Return))
            {
                OnFind();
                e.SuppressKeyPress = true;
            }
            else if (e.KeyCode.Equals(Keys.Escape))
            {
                OnClose();
                e.SuppressKeyPress = true;
            }
        }

        private void cbLookFor_TextChanged(object sender, EventArgs e)
        {
            // Only toggles the button. Return still calls OnFind, which ignores empty text on its
            // own.
            btnFind.Enabled = cbLookFor.Text.Length > 0;
        }

        private void cbColumn_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void FindToolbar_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                cbLookFor.Focus();
            }
        }

        /// <summary>
        /// Requires the list to exist, so call this only after a find or after SetFilterLines.
        /// </summary>
        internal void RemoveFilter(FilterLine target)
        {
            filterLines.Remove(target);
        }

        /// <summary>
        /// Returns null when no lines exist yet.
        /// </summary>
        internal FilterLine GetLastFilter()
        {
            if (filterLines != null && filterLines.Count > 0)
                return filterLines[filterLines.Count - 1];
            return null;
        }
    }
}
