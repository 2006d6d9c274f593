/*
 * Provides a view-settings panel with two tabs: one chooses where an event's description is shown,
 * and the other builds a one-condition color rule from a column, an operator and a value. The two
 * tab radio buttons switch overlappedControl between panelColors (index 0) and panelDescription
 * (index 1). MappedColumns must be set before Columns, so that the column combo lists display
 * names and its position can be mapped back through GetSelectedMappedColumn. Picking a column
 * rebuilds the operator list and the value editor, then prefills the value from the last row
 * passed to UpdateColorFilterValue. Applying, clearing or using the advanced dialog edits the
 * shared FilteringConfig filters and color maps, saves and reloads them, and raises ColorsChanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using CommonUtils;
using DLibCommon.Meta;
using DLibCommon.Row;
using EventsBrowser.Data;
using selmcrmi.FilteringConfig;

namespace EventsBrowser.MainControls
{
    public partial class CustomizeGeneralSettings : UserControl
    {

        /// <summary>
        /// Raw column list; RefreshColorColumns fills the combo from it only while mappedColumns is
        /// null.
        /// </summary>
        IList<DColInfo> listColumns;
        /// <summary>
        /// When non-null, this list drives the combo, operator lists and filter creation; the "*"
        /// entries are never shown.
        /// </summary>
        List<selmcrmi.FilteringConfig.ColumnInfo> mappedColumns;

        #region Events
        /// <summary>
        /// Raised after color filters are added, cleared or changed through the advanced dialog;
        /// the sender is this control and the EventArgs is null.
        /// </summary>
        public event EventHandler ColorsChanged;
        /// <summary>
        /// Raised from every CheckedChanged of the three position radio buttons, with null
        /// EventArgs.
        /// </summary>
        public event EventHandler DescriptionChanged;
        /// <summary>
        /// Raised by the close button, passing along the click's EventArgs.
        /// </summary>
        public event EventHandler Close;
        #endregion

        /// <summary>
        /// Last row given to UpdateColorFilterValue, kept so that a later column change can prefill
        /// the value from it.
        /// </summary>
        DRow SelectedRow { get; set; }

        /// <summary>
        /// This list have mapped columns
        /// </summary>
        public List<ColumnInfo> MappedColumns
        {
            get
            {
                // Setting this does not refresh the combo; only the Columns setter does, so assign
                // it first.
                return mappedColumns;
            }
            set
            {
                mappedColumns = value;
            }
        }
       
        /// <summary>
        /// This list isn't supposed to change, but is handy to have it as an IList
        /// </summary>
        public IList<DColInfo> Columns
        {
            get { return listColumns;  }
            set
            {
                // A null assignment is ignored, leaving the previous list and combo contents in
                // place.
                if (value != null)
                {
                    this.listColumns = value;
                    // Rebuilds the combo immediately, which reads mappedColumns, so the order of
                    // the two property assignments matters.
                    RefreshColorColumns();
                }
            }
        }

        private void RefreshColorColumns()
        {
            // Clear resets SelectedIndex to -1, so the assignment at the end always changes the
            // index and fires cbColumn_SelectedIndexChanged.
            this.cbColumn.Items.Clear();
            if (mappedColumns == null)
            {
                foreach (DColInfo colInfo in listColumns)
                {
                    // Raw names are shown here, and UpdateColorFilterValue later uses the combo
                    // text directly as the field name.
                    if (!colInfo.Name.Equals("*"))
                        this.cbColumn.Items.Add(colInfo.Name);
                }
            }
            else
            {
                foreach (selmcrmi.FilteringConfig.ColumnInfo colInfo in mappedColumns)
                {
                    // Display names are shown, so combo position i is the i-th non-"*" entry of
                    // mappedColumns, not mappedColumns[i].
                    if (!colInfo.Name.Equals("*"))
                        this.cbColumn.Items.Add(colInfo.DisplayName);
                }
            }
            // Requires at least one non-"*" column; selecting the first entry triggers the
            // operator and value-editor setup.
            this.cbColumn.SelectedIndex = 0;
        }

        private selmcrmi.FilteringConfig.ColumnInfo GetSelectedMappedColumn()
        {
            // Counts down the combo index while skipping "*" entries. For example, with
            // mappedColumns [*, A, *, B] and index 1: A sees 1 and leaves 0, the second * is
            // skipped, and B sees 0 and is returned.
            int index = this.cbColumn.SelectedIndex;
            foreach (selmcrmi.FilteringConfig.ColumnInfo colInfo in mappedColumns)
            {
                if (colInfo.Name.Equals("*"))
                    continue;
                // Post-decrement: the comparison uses the value before it is reduced.
                if (index-- == 0)
                    return colInfo;
            }
            // Reached for index -1 or an index past the last shown column; callers dereference the
            // result without a check.
            return null;
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public CustomizeGeneralSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Get and set the description position
        /// </summary>
        public DescriptionPositions DescriptionPosition
        {
            get
            {
                // The first checked button wins; if none is checked, Off is returned.
                if (radioDescriptionBottom.Checked)
                    return DescriptionPositions.Bottom;
                if (radioDescriptionRight.Checked)
                    return DescriptionPositions.Right;
                return DescriptionPositions.Off;
            }
            set
            {
                // Radio buttons sharing a panel uncheck each other, so a change here flips two
                // buttons and can raise DescriptionChanged twice; assigning the current value
                // raises nothing.
                radioDescriptionBottom.Checked = (value == DescriptionPositions.Bottom);
                radioDescriptionRight.Checked = (value == DescriptionPositions.Right);
                radioNoDescription.Checked = (value == DescriptionPositions.Off);
            }
        }

        /// <summary>
        /// Descriptions changed?
        /// </summary>
        void OnDescriptionChanged()
        {
            // Copy-free null check; listeners receive null instead of EventArgs.Empty.
            if (DescriptionChanged != null)
                DescriptionChanged(this, null);
        }

        /// <summary>
        /// Colors Changed
        /// </summary>
        void OnColorsChanged()
        {
            if (ColorsChanged != null)
                ColorsChanged(this, null);
        }

        #region Description Settings
        /// <summary>
        /// Part checked changed
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        void PartCheckedChanged(object sender, EventArgs e)
        {
            // Called for both the button being unchecked and the one being checked; index 1 is
            // panelDescription and 0 is panelColors, following the designer's Panels order.
            if (this.btnDescription.Checked)
                this.overlappedControl.PanelIndex = 1;
            else if (this.btnColors.Checked)
                this.overlappedControl.PanelIndex = 0;
            
            // The selected tab gets the window color so it blends with the white panel below it,
            // while the other is shaded.
            btnDescription.BackColor = btnDescription.Checked ? SystemColors.Window : SystemColors.ControlLight;
            btnColors.BackColor = btnColors.Checked ? SystemColors.Window : SystemColors.ControlLight;
        }

        void DescriptionPositionChanged(object sender, EventArgs e)
        {
            // Fires for unchecked buttons as well as checked ones, so listeners should read
            // DescriptionPosition rather than count events.
            OnDescriptionChanged();
        }
        #endregion

        #region Colors Settings

        /// <summary>
        /// Load event handler
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void CustomizeGeneralSettings_Load(object sender, EventArgs e)
        {
            // The designer leaves PanelIndex at -1; this shows the description panel to match
            // btnDescription being checked initially.
            this.overlappedControl.PanelIndex = 1;
        }

        /// <summary>
        /// Column selected has changed
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void cbColumn_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Without mapped columns, the operator combo keeps the fixed items set in the designer
            // and the value editor is not retyped.
            if (mappedColumns == null)
                return;

            if (this.cbColumn.SelectedIndex >= 0)
            {
                // Cleared first so that a value typed for the previous column does not carry over
                // if the row has no value.
                this.multipleControl.Value = null;
                this.cbFieldOperator.Items.Clear();

                // The combo index is mapped to mappedColumns skipping the "*" entries, so the
                // combo items must keep the same order as the other mappedColumns entries.
                selmcrmi.FilteringConfig.ColumnInfo col = GetSelectedMappedColumn();

                // The operator list depends on the column type and on whether display values
                // exist, so it is rebuilt on every column change.
                this.cbFieldOperator.Items.AddRange(GetFieldOperators(col).ToArray());
                SetControlForField(ref this.multipleControl, col);
                // Each operator list has at least NotEqual, so index 0 always exists.
                this.cbFieldOperator.SelectedIndex = 0;
                // Re-reads the stored row so the value editor shows the selected event's value for
                // the newly chosen column.
                UpdateColorFilterValue(this.SelectedRow);
            }
        }

        /// <summary>
        /// Set the field generic control type
        /// </summary>
        /// <param name="multipleControl">control</param>
        /// <param name="column">column</param>
        public void SetControlForField(ref MultipleControl multipleControl, selmcrmi.FilteringConfig.ColumnInfo column)
        {
            // Only DateTime columns get a non-text editor; "time" in the name (case-sensitive)
            // picks a date-time picker, and any other date gets a calendar.
            switch (column.Type)
            {
                case TypeCode.DateTime:
                    if (column.Name.IndexOf("time") >= 0)
                        multipleControl.SelectedControl = ControlType.DateTimePicker;
                    else
                        multipleControl.SelectedControl = ControlType.MonthCalendar;
                    break;
                case TypeCode.String:
                    multipleControl.SelectedControl = ControlType.TextBox;
                    break;
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    multipleControl.SelectedControl = ControlType.TextBox;
                    break;
                default:
                    multipleControl.SelectedControl = ControlType.TextBox;
                    break;
            }
            // Columns with display values override the type choice with a combo of those values,
            // preselecting the first one; this requires at least one value.
            if (FilteringConfig.DisplayValues.ContainsKey(column.Name))
            {
                multipleControl.SelectedControl = ControlType.ComboBox;
                multipleControl.Items.Clear();
                DisplayValues dValues = FilteringConfig.DisplayValues[column.Name];
                foreach (string valueStr in dValues.Values.Values)
                {
                    multipleControl.Items.Add(valueStr);
                }
                multipleControl.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Create the operator list
        /// </summary>
        /// <param name="col">coluna</param>
        /// <returns>operator list</returns>
        public List<string> GetFieldOperators(selmcrmi.FilteringConfig.ColumnInfo col)
        {
            List<string> list = new List<string>();

            // Columns with display values offer only Equal here, and NotEqual is appended below;
            // this is the only path that reaches that append.
            if (FilteringConfig.DisplayValues.ContainsKey(col.Name))
            {
                list.Add(Properties.Resources.Equal);
            }
            else
            {
                switch (col.Type)
                {
                    case TypeCode.DateTime:
                        // "timestamp" is tested before "time" because a name containing
                        // "timestamp" also contains "time".
                        if (col.Name.IndexOf("timestamp") >= 0)
                            return GetFieldOperators(FieldType.TimeStamp);
                        else if (col.Name.IndexOf("time") >= 0)
                            return GetFieldOperators(FieldType.Time);
                        else
                            return GetFieldOperators(FieldType.DateTime);

                    case TypeCode.SByte:
                    case TypeCode.Byte:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                        // The type-based overload adds NotEqual itself, so these returns skip the
                        // append below.
                        return GetFieldOperators(FieldType.Number);

                    case TypeCode.String:
                        return GetFieldOperators(FieldType.String);

                    default:
                        return GetFieldOperators(FieldType.Undefined);
                }
            
            }
            list.Add(Properties.Resources.NotEqual);
            return list;
        }

        /// <summary>
        /// Create the operator list for a specific field type
        /// </summary>
        /// <param name="type">field type</param>
        /// <returns>operator list</returns>
        public List<string> GetFieldOperators(FieldType type)
        {
            List<string> list = new List<string>();
            // Each case starts with Equal and the list always ends with NotEqual; for example,
            // Number yields Equal, LessThan, GreaterThan, NotEqual.
            switch (type)
            {
                case FieldType.Undefined:
                    list.Add(Properties.Resources.Equal);
                    list.Add(Properties.Resources.Like);
                    list.Add(Properties.Resources.Contains);
                    break;
                case FieldType.Number:
                    list.Add(Properties.Resources.Equal);
                    list.Add(Properties.Resources.LessThan);
                    list.Add(Properties.Resources.GreaterThan);
                    break;
                case FieldType.String:
                    list.Add(Properties.Resources.Equal);
                    list.Add(Properties.Resources.Like);
                    list.Add(Properties.Resources.Contains);
                    list.Add(Properties.Resources.ValueInList);
                   break;
                case FieldType.DateTime:
                    list.Add(Properties.Resources.Equal);
                    list.Add(Properties.Resources.LessThan);
                    list.Add(Properties.Resources.GreaterThan);
                    list.Add(Properties.Resources.Occured);
                   break;
                case FieldType.Time:
                    list.Add(Properties.Resources.Equal);
                    list.Add(Properties.Resources.LessThan);
                    list.Add(Properties.Resources.GreaterThan);
                   break;
                case FieldType.TimeStamp:
                    list.Add(Properties.Resources.Equal);
                    list.Add(Properties.Resources.LessThan);
                    list.Add(Properties.Resources.GreaterThan);
                    list.Add(Properties.Resources.Occured);
                   break;
            }
            // An unlisted FieldType still gets NotEqual, so callers never receive an empty list.
            list.Add(Properties.Resources.NotEqual);
            return list;
        }

        /// <summary>
        /// Create a new color filter based on used definitions
        /// </summary>
        /// <returns>ColorFilter object</returns>
        Filter CreateFilter()
        {
            Filter filter = null;
            FilterLine flConditionLine = null;

            // Same index rule as in cbColumn_SelectedIndexChanged: the combo position maps to
            // mappedColumns skipping the "*" entries.
            selmcrmi.FilteringConfig.ColumnInfo col = GetSelectedMappedColumn();

            // The name joins display name, operator text and value with spaces, for example
            // "Code", an operator and "42" give "Code <operator> 42"; it is used to detect an
            // earlier identical rule.
            string filterName = string.Format("{0} {1} {2}", col.DisplayName,
                                              (string)this.cbFieldOperator.SelectedItem, this.multipleControl.Value);

            // On failure the user has already been warned and null is returned, which
            // btnApply_Click treats as nothing to apply.
            if (ValidateFilter(filterName))
            {
                //Check if exists
                foreach (KeyValuePair<string, Filter> pair in FilteringConfig.BrowserFilters)
                {
                    if (pair.Value.Name.Equals(filterName))
                    {
                        // Only the color map keyed by the matching filter's Id is removed here;
                        // the filter entry itself stays in BrowserFilters.
                        FilteringConfig.ColorMaps.Remove(pair.Value.Id.ToString());
                    }
                }
                filter = new Filter();
                flConditionLine = new FilterLine();
                filter.Name = filterName;
                // Priority 1 is given after btnApply_Click has shifted every existing priority up
                // by one.
                filter.Priority = 1;

                flConditionLine.FieldName = col.Name;
                flConditionLine.DisplayName = col.DisplayName;
                flConditionLine.FieldType = FiltersUtils.GetFieldType(col);
                string operatorText = (string) this.cbFieldOperator.SelectedItem;
                flConditionLine.FieldOperator = FormatUtils.FormatFieldOperator(operatorText);
                // NotEqual is compared case-insensitively with the resource text and recorded as a
                // negated result in addition to the formatted operator.
                if (String.Compare(operatorText, Properties.Resources.NotEqual, true)==0)
                {
                    flConditionLine.NegateResult = true;
                }
                flConditionLine.DisplayValue = this.multipleControl.Value;
                // Display-value columns store the underlying key found by GetValueDefault, while
                // the shown text stays in DisplayValue.
                if (FilteringConfig.DisplayValues.ContainsKey(col.Name))
                    flConditionLine.StringValue = this.GetValueDefault(FilteringConfig.DisplayValues[col.Name], flConditionLine.DisplayValue);
                else if (flConditionLine.FieldType == FieldType.Number)
                {
                    // ValidateFilter lets only a text that parses as an int come here.
                    try
                    {
                        // Parsed only as a check; StringValue is set only when the parse succeeds.
                        int.Parse(flConditionLine.DisplayValue);
                        flConditionLine.StringValue = flConditionLine.DisplayValue;
                    }
                    catch { }
                }
                else
                {
                    flConditionLine.StringValue = flConditionLine.DisplayValue;
                }

                if (flConditionLine.FieldOperator == FieldOperator.Within)
                {
                    // Semicolon-separated input becomes the list, for example "a;b;c" gives three
                    // items; the same text also stays in StringValue.
                    flConditionLine.ListValue = new List<string>(flConditionLine.DisplayValue.Split(';'));
                }
                
                filter.Lines.Add(flConditionLine);
            }
            return filter;
        }

        string GetValueDefault(DisplayValues displayValues, string displayValue)
        {
            // Reverse lookup: finds the first entry whose shown text matches case-insensitively
            // and returns its key.
            foreach (StringPair pair in displayValues.ValuesMap)
            {
                if (String.Compare(pair.Value, displayValue, true) == 0)
                    return pair.Key;
            }
            // An unmatched text yields an empty key rather than null.
            return "";
        }

        /// <summary>
        /// Check if it's a valid filter
        /// </summary>
        /// <param name="filterName">Filter Name</param>
        /// <returns>true if it's valid</returns>
        bool ValidateFilter(string filterName)
        {
            // An empty value is rejected before any type check; the editor gets focus so the user
            // can type it.
            if (this.multipleControl.Value.Equals(""))
            {
                MsgBox.Show(Properties.Resources.MissingValue, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.multipleControl.Focus();
                return false;
            }
            // An integer column takes only a number that CreateFilter can store as its value.
            int number;
            selmcrmi.FilteringConfig.ColumnInfo col = GetSelectedMappedColumn();
            // Display-value columns are exempt because their value comes from the combo's fixed
            // list; for other numeric columns "12" passes and "12a" or "1.5" is rejected.
            if (!FilteringConfig.DisplayValues.ContainsKey(col.Name) && FiltersUtils.GetFieldType(col) == FieldType.Number && !int.TryParse(this.multipleControl.Value, out number))
            {
                MsgBox.Show(Properties.Resources.InvalidNumber, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.multipleControl.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Update ColorFilter Priority
        /// </summary>
        void UpdatePriorityColorFilters()
        {
            // Shifts every stored filter up by one, for example priorities 1 and 2 become 2 and 3,
            // leaving 1 for the filter about to be added.
            foreach (string filterKey in FilteringConfig.BrowserFilters.Keys)
            {
                // Assigns through the indexer, so only the filter objects change and the key set
                // is untouched during the loop.
                FilteringConfig.BrowserFilters[filterKey].Priority = FilteringConfig.BrowserFilters[filterKey].Priority + 1;
            }
        }

        /// <summary>
        /// Apply color button action
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void btnApply_Click(object sender, EventArgs e)
        {
            Filter filter = CreateFilter();
            if (filter != null)
            {
                // Runs only after CreateFilter succeeded, so a rejected input leaves the existing
                // priorities unchanged.
                UpdatePriorityColorFilters();

                ColorMap colorMap = new ColorMap();
                // The color is stored as a packed ARGB int, and the map is linked to the filter
                // through the filter's Id string, which is also the key in both dictionaries.
                colorMap.Color = colorBtn.Color.ToArgb();
                colorMap.FilterName = filter.Id.ToString();
                //Save
                FilteringConfig.BrowserFilters.Add(filter.Id.ToString(), filter);
                FilteringConfig.ColorMaps.Add(filter.Id.ToString(), colorMap);

                // Saving and then loading refreshes FilteringConfig from storage before listeners
                // are told to repaint.
                FilteringConfig.SaveFilters();
                FilteringConfig.SaveColorMaps();

                FilteringConfig.LoadFilters();
                FilteringConfig.LoadColorMaps();

                OnColorsChanged();
            }
        }

        /// <summary>
        /// Clear color filters
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void lblClearColorFilters_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Removes every filter and color map, not only the ones made in this panel.
            FilteringConfig.BrowserFilters.Clear();
            FilteringConfig.ColorMaps.Clear();

            FilteringConfig.SaveFilters();
            FilteringConfig.SaveColorMaps();

            FilteringConfig.LoadFilters();
            FilteringConfig.LoadColorMaps();

            OnColorsChanged();
        }

        /// <summary>
        /// Advanced link clicked
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void lblAdvanced_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            EventsBrowser.Dialogs.DialogColorFilter dColorFilter = new EventsBrowser.Dialogs.DialogColorFilter();

            // The dialog gets the same mapped column list this control uses, not a copy.
            dColorFilter.MappedColumnsList = mappedColumns;
            dColorFilter.Apply += new EventsBrowser.Dialogs.DialogColorFilter.ApplyEventHandler(dColorFilter_Apply);
            // Apply already raises ColorsChanged through dColorFilter_Apply, so pressing Apply and
            // then OK notifies listeners twice.
            if (dColorFilter.ShowDialog() == DialogResult.OK)
            {
                OnColorsChanged();
            }
        }

        void dColorFilter_Apply()
        {
            // The dialog edits FilteringConfig directly; this handler only persists, reloads and
            // notifies.
            FilteringConfig.SaveFilters();
            FilteringConfig.SaveColorMaps();

            FilteringConfig.LoadFilters();
            FilteringConfig.LoadColorMaps();

            OnColorsChanged();
        }

        #endregion

        private void btnCloseColorPanel_Click(object sender, EventArgs e)
        {
            // Only raises the event; hiding or disposing the panel is left to the listener.
            if (this.Close != null)
                this.Close(this, e);
        }


        /// <summary>
        /// This method updates the Color Filter Value
        /// </summary>
        /// <param name="row">Selected Row</param>
        internal void UpdateColorFilterValue(DRow row)
        {
            // Stored before the null check so a null row also clears the remembered row for later
            // column changes.
            SelectedRow = row;

            if (row == null)
                return;

            string fieldName = "";
            if (mappedColumns == null)
            {
                // Without mapped columns, the combo shows raw names, so its text is the field
                // name.
                fieldName = cbColumn.Text;
            }
            else
            {
                foreach (ColumnInfo col in mappedColumns)
                {
                    // The first column with a matching display name wins; if none matches,
                    // fieldName stays empty and no value is read.
                    if (col.DisplayName.Equals(cbColumn.Text))
                    {
                        fieldName = col.Name;
                        break;
                    }
                }
            }

            if (this.cbColumn.SelectedIndex != -1)
            {
                string val = "";
                // A row without the field leaves val empty, which clears a text editor or selects
                // the first combo item.
                if (row.HasValue(fieldName))
                    val = EventsBrowserMain.dataManager.GetSelectedValueFromRow(fieldName, row);
                if ((this.multipleControl.SelectedControl == ControlType.ComboBox))
                {
                    // A value not in the display list falls back to the first item, so the combo
                    // is never left unselected.
                    if (!this.multipleControl.Items.Contains(val))
                        this.multipleControl.SelectedIndex = 0;
                    else
                    {
                        int i = 0;
                        // Items are compared case-sensitively, in the same way that Contains
                        // matched them above.
                        foreach (string controlVal in this.multipleControl.Items)
                        {
                            if (controlVal.Equals(val))
                            {
                                this.multipleControl.SelectedIndex = i;
                                break;
                            }
                            i++;
                        }
                    }
                }
                else
                    this.multipleControl.Value = val;
            }
        }

    }
}
