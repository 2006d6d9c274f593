/*
 * Lets the user edit one colour filter condition (a column, an operator, a value, a name and a
 * colour) and writes it back into a single-line Filter. Setting ColumnsList fills the column box,
 * and selecting a column rebuilds the operator list and switches the value control; columns listed
 * in FilteringConfig.DisplayValues get a list of display texts. On Load, Initialize copies an
 * existing filter's first line into the controls. OK runs ValidateFilter and, only if it passes,
 * UpdateFilter replaces the filter's lines; the canClose flag, read in FormClosing, keeps the
 * dialog open after a failed check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using selmcrmi.FilteringConfig;
using EventsBrowser.Data;
using EventsBrowser.Properties;
using CommonUtils;

namespace EventsBrowser.Dialogs
{
    public partial class DialogColorFilterCondition : Form
    {
        /// <summary>
        /// Read and flipped by FormClosing. It is false after a failed OK, so that one close is
        /// cancelled; Initialize resets it to true on each Load.
        /// </summary>
        private bool canClose;
        private List<ColumnInfo> columnsList;
        public bool IsEdit;
        /// <summary>
        /// Name the filter had when the dialog was loaded; set only in Initialize, and only for a
        /// filter that already has lines.
        /// </summary>
        private string oldFilterName;
        /// <summary>
        /// ARGB value of the chosen colour, filled by UpdateFilter only when OK passes validation;
        /// opaque blue, 0xFF0000FF, reads as -16776961.
        /// </summary>
        public int ColorToInt;
        /// <summary>
        /// The filter being edited. It must be set before the dialog loads, since Initialize reads
        /// its Lines; the dialog changes it only in UpdateFilter.
        /// </summary>
        private Filter filterColor;

        public string OldFilterName
        {
            get { return oldFilterName; }
            set { oldFilterName = value; }
        }
        
        public Filter FilterColor
        {
	        get { return filterColor; }
	        set { filterColor = value; }
        }
        
        /// <summary>
        /// Must be set before the dialog is shown, so that Initialize can select the filter's
        /// column by its display name.
        /// </summary>
        public List<ColumnInfo> ColumnsList
        {
        	get { return columnsList; }
        	set {
                // A null value is ignored and keeps the previous list; any other list refills the
                // column box at once.
                if (value != null)
                {
                    columnsList = value;
                    RefreshColumnsList();
                }
        	}
        }

        public DialogColorFilterCondition()
        {
            InitializeComponent();
        }

        private void DialogColorFilterCondition_Load(object sender, EventArgs e)
        {
            // By now ColumnsList has already filled the column box and picked its first entry;
            // Initialize then overrides column, operator and value for an existing filter.
            Initialize();
            this.AcceptButton = btnOk;
            this.CancelButton = btnCancel;
            this.ActiveControl = edName;
        }

        private void RefreshColumnsList()
        {
            if (ColumnsList == null)
            {
                return;
            }

            cbColumn.Items.Clear();
            // Entries named '*' are skipped, so combo positions and list positions differ;
            // GetSelectedColumn undoes this by skipping them the same way.
            for (int i = 0; i < columnsList.Count; i++)
            {
                if (!columnsList[i].Name.Equals("*"))
                {
                    cbColumn.Items.Add(columnsList[i].DisplayName);
                }
            }
            // Needs at least one column other than '*'. Selecting index 0 fires
            // cbColumn_SelectedIndexChanged, which builds the operator list and value control for
            // that first column.
            cbColumn.SelectedIndex = 0;
        }

        private void Initialize()
        {
            canClose = true;
            
            // A filter without lines is treated as new: the controls keep their defaults, blue
            // from the designer and the first column.
            if (filterColor.Lines.Count > 0)
            {
                edName.Text = filterColor.Name;
                oldFilterName = filterColor.Name;
                // The colour is kept in FilteringConfig.ColorMaps, keyed by the filter's Id as
                // text, not in the filter itself; without an entry the button keeps its current
                // colour.
                if (FilteringConfig.ColorMaps.ContainsKey(filterColor.Id.ToString()))
                {
                    colorBtn.Color = System.Drawing.Color.FromArgb(FilteringConfig.ColorMaps[filterColor.Id.ToString()].Color);
                }
                // Only the first line is shown, and UpdateFilter writes exactly one. The column
                // must be selected first, because its change handler clears the value and rebuilds
                // the operator list that the next two lines fill in.
                FilterLine filterLine  = filterColor.Lines[0];
                this.cbColumn.SelectedItem = filterLine.DisplayName;
                // A negated line is shown as NotEqual whatever its stored operator.
                cbFieldOperator.SelectedItem = (filterLine.NegateResult ? Resources.NotEqual : FormatUtils.FormatFieldOperator(filterLine.FieldOperator));
                multipleControl.Value = filterLine.DisplayValue;
            }
        }
        
        /// <summary>
        /// Chooses the value editor for a column. Among the types, the switch only tells DateTime
        /// apart: a name containing the lower-case 'time', as in 'timestamp', gets a time box,
        /// other DateTime columns a date box, and every other type a text box.
        /// </summary>
        public void SetControlForField(ref MultipleControl multipleControl, ColumnInfo column)
        {
            switch (column.Type)
            {
                case TypeCode.DateTime:
                    if (column.Name.IndexOf("time") >= 0)
                    {
                        multipleControl.SelectedControl = ControlType.cmbTime;
                    }
                    else
                    {
                        multipleControl.SelectedControl = ControlType.cmbDate;
                    }
                    break;
                case TypeCode.String:
                    multipleControl.SelectedControl = ControlType.txtControl;
                    break;
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    multipleControl.SelectedControl = ControlType.txtControl;
                    break;
                default:
                    multipleControl.SelectedControl = ControlType.txtControl;
                    break;
            }

            // keep this after the switch, because it is the more restrictive one
            if (FilteringConfig.DisplayValues.ContainsKey(column.Name))
            {
                // The combo lists the display texts of the column's DisplayValues and starts on
                // the first one.
                multipleControl.SelectedControl = ControlType.cmbCustomControl;
                multipleControl.Items.Clear();
                DisplayValues displayValues = FilteringConfig.DisplayValues[column.Name];
                foreach (string displayValue in displayValues.Values.Values)
                {
                    multipleControl.Items.Add(displayValue);
                }
                multipleControl.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Builds the operator texts for a column; the first entry becomes the default, as
        /// cbColumn_SelectedIndexChanged selects index 0. Columns with DisplayValues get only Equal
        /// and NotEqual; other columns are mapped to a FieldType and passed on.
        /// </summary>
        public List<string> GetFieldOperators(ColumnInfo col) 
        {
            List<string> operators = new List<string>();
            
            if (FilteringConfig.DisplayValues.ContainsKey(col.Name))
            {
                operators.Add(Resources.Equal);
            }
            else
            {
                FieldType type;
                switch (col.Type)
                {
                    case TypeCode.DateTime:
                        // Name tests are case-sensitive and ordered, with 'timestamp' tested
                        // before 'time': 'eventtimestamp' gives Timestamp, 'starttime' gives Date
                        // and 'created' gives Custom.
                        if (col.Name.IndexOf("timestamp") >= 0)
                            type = FieldType.Timestamp;
                        else if (col.Name.IndexOf("time") >= 0)
                            type = FieldType.Date;
                        else
                            type = FieldType.Custom;
                        return GetFieldOperators(type);
                        
                    case TypeCode.SByte:
                    case TypeCode.Byte:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                        type = FieldType.Int;
                        return GetFieldOperators(type);
                        
                    case TypeCode.String:
                        type = FieldType.String;
                        return GetFieldOperators(type);
                        
                    default:
                        type = FieldType.Undefined;
                        return GetFieldOperators(type);
                }
            }
            
            // Reached only for DisplayValues columns; every switch branch returns the other
            // overload's list, which appends NotEqual itself.
            operators.Add(Resources.NotEqual);
            return operators;
        }

        /// <summary>
        /// NotEqual is appended to every list, so it is always last. For example, Int gives Equal,
        /// LessThan, GreaterThan, NotEqual, while a FieldType not named in the switch gets NotEqual
        /// alone.
        /// </summary>
        public List<string> GetFieldOperators(FieldType type)
        {
            List<string> fields = new List<string>();
            
            switch (type)
            {
                case FieldType.Undefined:
                    fields.Add(Resources.Equal);
                    fields.Add(Resources.Like);
                    fields.Add(Resources.Contains);
                    break;
                    
                case FieldType.Int:
                    fields.Add(Resources.Equal);
                    fields.Add(Resources.LessThan);
                    fields.Add(Resources.GreaterThan);
                    break;
                    
                case FieldType.String:
                    fields.Add(Resources.Equal);
                    fields.Add(Resources.Like);
                    fields.Add(Resources.Contains);
                    fields.Add(Resources.ValueInList);
                    break;
                    
                case FieldType.Custom:
                    fields.Add(Resources.Equal);
                    fields.Add(Resources.LessThan);
                    fields.Add(Resources.GreaterThan);
                    fields.Add(Resources.Occured);
                    break;
                    
                case FieldType.Date:
                    fields.Add(Resources.Equal);
                    fields.Add(Resources.LessThan);
                    fields.Add(Resources.GreaterThan);
                    break;
                    
                case FieldType.Timestamp:
                    fields.Add(Resources.Equal);
                    fields.Add(Resources.LessThan);
                    fields.Add(Resources.GreaterThan);
                    fields.Add(Resources.Occured);
                    break;
            }
            
            fields.Add(Resources.NotEqual);
            return fields;
        }

        /// <summary>
        /// Maps the column box index back to columnsList by counting only entries not named '*', as
        /// RefreshColumnsList added them. With columns *, A, B and index 1, '*' is passed without a
        /// decrement, A takes index from 1 to 0, and B matches. Returns null for index -1 or an
        /// index past the end.
        /// </summary>
        private ColumnInfo GetSelectedColumn()
        {
            int index = cbColumn.SelectedIndex;
            foreach (ColumnInfo column in columnsList)
            {
                if (!column.Name.Equals("*") && index-- == 0)
                {
                    return column;
                }
            }
            return null;
        }

        private FilterLine GetStdExtRestriction()
        {
            return null;
        }

        private FilterLine GetStandardRestriction()
        {
            return null;
        }

        /// <summary>
        /// Rewrites filterColor as a single line built from the controls. It is called only after
        /// ValidateFilter has passed, and that check has already written a generated name into
        /// edName when it was blank.
        /// </summary>
        private void UpdateFilter()
        {
            this.ColorToInt = colorBtn.Color.ToArgb();
            ColumnInfo columnInfo = GetSelectedColumn();
            if (edName.Text.Equals(""))
            {
                // The generated name is the column display name, operator text and value joined by
                // single spaces.
                filterColor.Name = string.Format("{0} {1} {2}", columnInfo.DisplayName, (string) cbFieldOperator.SelectedItem, multipleControl.Value);
            }
            else
            {
                filterColor.Name = edName.Text;
            }
            // Earlier lines are dropped, so the filter always ends with exactly one line.
            filterColor.Lines.Clear();
            
            FilterLine filterLine = new FilterLine();
            filterLine.FieldName = columnInfo.Name;
            filterLine.DisplayName = columnInfo.DisplayName;
            filterLine.FieldType = FiltersUtils.GetFieldType(columnInfo);
            string fieldOperatorDisplay = (string)cbFieldOperator.SelectedItem;
            filterLine.FieldOperator = FormatUtils.FormatFieldOperator(fieldOperatorDisplay);
            // The NotEqual choice, matched ignoring case, is stored as a negated line; Initialize
            // turns NegateResult back into NotEqual.
            if (String.Compare(fieldOperatorDisplay, Resources.NotEqual, true) == 0)
            {
                filterLine.NegateResult = true;
            }
            filterLine.DisplayValue = multipleControl.Value;
            
            // Columns with DisplayValues store the key of the chosen display text, found by
            // GetValueDefault, or an empty string if no text matches.
            if (FilteringConfig.DisplayValues.ContainsKey(columnInfo.Name))
            {
                filterLine.StringValue = GetValueDefault(FilteringConfig.DisplayValues[columnInfo.Name], filterLine.DisplayValue);
            }
            else
            {
                switch (filterLine.FieldType)
                {
                    // An Int value is stored only if it parses. ValidateFilter has already
                    // rejected text that int.TryParse refuses for such columns, so on the OK path
                    // the value parses here.
                    case FieldType.Int:
                        try
                        {
                            int.Parse(filterLine.DisplayValue);
                            filterLine.StringValue = filterLine.DisplayValue;
                        }
                        catch { }
                        break;
                    default:
                        filterLine.StringValue = filterLine.DisplayValue;
                        break;
                }
            }
            
            // A list operator splits the shown text on ';' and keeps empty parts: 'a;b;;c' gives
            // four entries, the third one empty.
            if (filterLine.FieldOperator == FieldOperator.IsInList)
            {
                filterLine.ListValue = new List<string>(filterLine.DisplayValue.Split(';'));
            }
            
            filterColor.Lines.Add(filterLine);
        }

        /// <summary>
        /// Scans every filter in FilteringConfig.BrowserFilters for an exact, case-sensitive name
        /// match.
        /// </summary>
        private bool ExistsColorFilterName(string filterName)
        {
            foreach (KeyValuePair<string, Filter> item in FilteringConfig.BrowserFilters)
            {
                if (item.Value.Name.Equals(filterName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reverse lookup in ValuesMap: returns the key of the first pair whose value equals the
        /// display text ignoring case, or an empty string when none does.
        /// </summary>
        private string GetValueDefault(DisplayValues displayValues, string displayValue)
        {
            foreach(StringPair item in displayValues.ValuesMap)
                if (string.Compare(item.Value, displayValue, true) == 0)
                {
                    return item.Key;
                }
            return string.Empty;
        }

        /// <summary>
        /// The name check always runs, so a duplicate name together with an empty or non-numeric
        /// value shows two warnings before returning false.
        /// </summary>
        private bool ValidateFilter()
        {
            bool isValid = true;
            // The name is trimmed, so a blank or whitespace-only name counts as empty; it is
            // replaced by the generated name, which is also written back into edName.
            string filterName = edName.Text.Trim();
            ColumnInfo columnInfo = GetSelectedColumn();
            if (filterName.Equals(""))
            {
                filterName = string.Format("{0} {1} {2}", columnInfo.DisplayName, (string)cbFieldOperator.SelectedItem, multipleControl.Value);
                edName.Text = filterName;
            }
            // The uniqueness check is skipped while the name equals the filter's current name
            // ignoring case, so an edited filter may keep its own name.
            if (String.Compare(filterColor.Name, filterName, true) != 0 && ExistsColorFilterName(filterName))
            {
                MsgBox.Show(this, Resources.NameMustBeUnique, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                edName.Focus();
                edName.SelectAll();
                edName.SelectedText = edName.Text;
                isValid = false;
            }
            // An empty value stops the check at once, before the number test.
            if (multipleControl.Value.Equals(""))
            {
                MsgBox.Show(this, Resources.MissingValue, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                multipleControl.Focus();
                return false;
            }
            // An integer column takes only a number that UpdateFilter can store as its value.
            int number;
            if (!FilteringConfig.DisplayValues.ContainsKey(columnInfo.Name) && FiltersUtils.GetFieldType(columnInfo) == FieldType.Int && !int.TryParse(multipleControl.Value, out number))
            {
                MsgBox.Show(this, Resources.InvalidNumber, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                multipleControl.Focus();
                return false;
            }
            return isValid;
        }

        /* ////////////////////////////////////////////////////////////////////
         * EVENTS 
         * //////////////////////////////////////////////////////////////////*/
         
        private void DialogColorFilterCondition_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Each close attempt flips canClose. After a failed OK it is false, so this close is
            // cancelled and the flag becomes true, which lets the next attempt, such as the
            // title-bar close, go through.
            e.Cancel = !canClose;
            canClose = !canClose;
        }
        
        private void cbColumn_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs whenever the column changes, including from RefreshColumnsList and Initialize.
            // The index is -1 when nothing is selected, and then there is no column to set up.
            if (cbColumn.SelectedIndex >= 0)
            {
				// Clearing the value and the operator list here is why Initialize has to select
				// the column before it sets the operator and value.
				multipleControl.Value = null;
                cbFieldOperator.Items.Clear();
                
                ColumnInfo colInfo = GetSelectedColumn();
                cbFieldOperator.Items.AddRange(GetFieldOperators(colInfo).ToArray());
                
                SetControlForField(ref multipleControl, colInfo);
                // Selects the first operator, which is Equal for every column, since
                // GetFieldOperators only maps columns to types whose list starts with it.
                cbFieldOperator.SelectedIndex = 0;
			}
        }

        private void cbFieldOperator_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // The result decides whether FormClosing, raised when the OK button's DialogResult
            // closes the modal dialog, cancels the close. FilterColor is changed only when
            // validation passed, so a cancelled dialog leaves it as it was.
            canClose = ValidateFilter();
            if (canClose)
            {
                UpdateFilter();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Lets the close go through whatever an earlier OK left in the flag.
            canClose = true;
        }
    }
}
