/*
 * Keeps the list view in step with the condition list by rebuilding every row after each change.
 * Each row's Tag holds the FilterLine object itself, so Update and Remove act on that object
 * inside the list. Selecting a row copies its values into the edit boxes, and Add and Update read
 * them back through one shared fill routine. The link combo's index and the static link texts are
 * both cast to and from LineLinkOperator, so their order must follow that enum's values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using selmcrmi;
using selmcrmi.FilteringConfig;

namespace CommonUtils.Reporter
{
    /// <summary>
    /// Edits a list of filter conditions (ConditionsList, changed in place): the list shows them,
    /// a selected one is loaded into the field, operator, value and link boxes below, "Add" adds
    /// the boxes' condition, "Update" writes them into the selected one, "Remove" removes it.
    /// Every change sets IsChanged and raises DataChanged.
    /// </summary>
    public class QueryRestrictionsEditor : UserControl
    {
        /// <summary>
        /// Indexed by (int)LineLinkOperator for the Link column, so entry i must be the text for
        /// enum value i; a value beyond 3 would throw in RefreshConditions.
        /// </summary>
        private static readonly string[] LinkTexts = { "AND", "OR", "AND NOT", "OR NOT" };

        private List<FilterLine> conditions = new List<FilterLine>();
        private ListView lvConditions;
        private ComboBox cbField;
        private ComboBox cbOperator;
        private TextBox txtValue;
        private ComboBox cbLink;
        private Button btnAdd;
        private Button btnUpdate;
        private Button btnRemove;

        public QueryRestrictionsEditor()
        {
            // The size the children's anchors start from.
            Size = new Size(360, 210);
            // With MultiSelect off, SelectedItems[0] is the one row acted on; with HideSelection
            // off, that row stays highlighted while the user types in the boxes below.
            lvConditions = new ListView { Name = "lvConditions", View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false,
                Location = new Point(0, 0), Size = new Size(360, 150), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom };
            lvConditions.Columns.Add("Field", 110);
            lvConditions.Columns.Add("Operator", 80);
            lvConditions.Columns.Add("Value", 110);
            lvConditions.Columns.Add("Link", 50);
            // Also fires when the selection is cleared; LoadSelected then leaves the boxes as they
            // were, so their values stay ready for Add.
            lvConditions.SelectedIndexChanged += delegate { LoadSelected(); };
            // Editable, so a field name outside the list can be typed; Add and Update ignore it
            // when it trims to empty.
            cbField = new ComboBox { Name = "cbField", Location = new Point(0, 158), Size = new Size(110, 21), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            cbField.Items.AddRange(new object[] { "event id", "source", "category", "user", "computer", "log name", "type", "description" });
            cbOperator = new ComboBox { Name = "cbOperator", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(114, 158), Size = new Size(96, 21), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            // The items are the formatted operator texts; FillLine maps the selected text back to
            // a FieldOperator and LoadSelected selects by the same text, so both directions must
            // go through FormatFieldOperator.
            foreach (FieldOperator op in new[] { FieldOperator.EQUAL, FieldOperator.LESS_THAN, FieldOperator.GREATER_THAN, FieldOperator.CONTAINS, FieldOperator.LIKE })
                cbOperator.Items.Add(FormatUtils.FormatFieldOperator(op));
            cbOperator.SelectedIndex = 0;
            txtValue = new TextBox { Name = "txtValue", Location = new Point(214, 158), Size = new Size(90, 20), Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
            cbLink = new ComboBox { Name = "cbLink", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(308, 158), Size = new Size(52, 21), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            cbLink.Items.AddRange(LinkTexts);
            cbLink.SelectedIndex = 0;
            btnAdd = new Button { Name = "btnAdd", Text = "Add", Location = new Point(124, 186), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            btnUpdate = new Button { Name = "btnUpdate", Text = "Update", Location = new Point(204, 186), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            btnRemove = new Button { Name = "btnRemove", Text = "Remove", Location = new Point(284, 186), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            btnAdd.Click += delegate { AddCondition(); };
            btnUpdate.Click += delegate { UpdateCondition(); };
            btnRemove.Click += delegate { RemoveCondition(); };
            Controls.AddRange(new Control[] { lvConditions, cbField, cbOperator, txtValue, cbLink, btnAdd, btnUpdate, btnRemove });
        }

        public event EventHandler DataChanged;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<FilterLine> ConditionsList
        {
            get { return conditions; }
            // Rebuilds the view at once but neither sets IsChanged nor raises DataChanged, so
            // loading a list does not count as an edit.
            set { conditions = value ?? new List<FilterLine>(); RefreshConditions(); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsChanged { get; set; }

        /// <summary>
        /// Shows ConditionsList as it is now.
        /// </summary>
        public void RefreshConditions()
        {
            lvConditions.Items.Clear();
            foreach (FilterLine line in conditions)
            {
                // Example: DisplayName empty, FieldName "source", NegateResult true, DisplayValue
                // empty, StringValue "app" and link value 1 give the row "source", "not " plus the
                // operator text, "app", "OR".
                ListViewItem item = new ListViewItem(new[] {
                    string.IsNullOrEmpty(line.DisplayName) ? line.FieldName : line.DisplayName,
                    (line.NegateResult ? "not " : "") + FormatUtils.FormatFieldOperator(line.FieldOperator),
                    string.IsNullOrEmpty(line.DisplayValue) ? line.StringValue : line.DisplayValue,
                    LinkTexts[(int)line.LineLinkOperator] });
                item.Tag = line;
                lvConditions.Items.Add(item);
            }
        }

        private void LoadSelected()
        {
            if (lvConditions.SelectedItems.Count == 0)
                return;
            FilterLine line = (FilterLine)lvConditions.SelectedItems[0].Tag;
            // The negate flag is not loaded here, and FillLine does not write it, so Update keeps
            // whatever flag the line had.
            cbField.Text = line.FieldName;
            cbOperator.SelectedItem = FormatUtils.FormatFieldOperator(line.FieldOperator);
            txtValue.Text = line.StringValue;
            cbLink.SelectedIndex = (int)line.LineLinkOperator;
        }

        private void FillLine(FilterLine line)
        {
            // The display texts are set equal to the raw field and value, so any different
            // DisplayName or DisplayValue the line had is replaced.
            line.FieldName = cbField.Text.Trim();
            line.DisplayName = line.FieldName;
            line.FieldOperator = FormatUtils.FormatFieldOperator((string)cbOperator.SelectedItem);
            line.StringValue = txtValue.Text;
            line.DisplayValue = txtValue.Text;
            line.LineLinkOperator = (LineLinkOperator)cbLink.SelectedIndex;
        }

        private void AddCondition()
        {
            if (cbField.Text.Trim().Length == 0)
                return;
            int number;
            // The type is chosen only here: "42" parses, giving INT, while "42a" or an empty value
            // gives STRING. Update keeps this type even when the value changes.
            FilterLine line = new FilterLine { FieldType = int.TryParse(txtValue.Text, out number) ? FieldType.INT : FieldType.STRING };
            FillLine(line);
            conditions.Add(line);
            Changed();
        }

        private void UpdateCondition()
        {
            if (lvConditions.SelectedItems.Count == 0 || cbField.Text.Trim().Length == 0)
                return;
            FillLine((FilterLine)lvConditions.SelectedItems[0].Tag);
            Changed();
        }

        private void RemoveCondition()
        {
            if (lvConditions.SelectedItems.Count == 0)
                return;
            conditions.Remove((FilterLine)lvConditions.SelectedItems[0].Tag);
            Changed();
        }

        private void Changed()
        {
            // The flag is set first, then the view is rebuilt, then the event is raised, so
            // handlers see the list and view already updated. The rebuild empties the list view,
            // leaving no row selected.
            IsChanged = true;
            RefreshConditions();
            if (DataChanged != null)
                DataChanged(this, EventArgs.Empty);
        }
    }
}
