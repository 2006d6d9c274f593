/*
 * Builds a tabbed dialog that edits a Rule in place. The constructor creates the three tabs, wires
 * every control to PropertiesChange, and registers ValidateGeneralPage and SaveRulePages with the
 * base page's ValidateData and SaveData events. OnLoad copies the rule into the controls and then
 * forces the handles of every tab. SaveRulePages writes the controls back into the rule, and
 * OnFormClosed stores it. Derived dialogs add their tabs to tabProperties and reach the same rule
 * through DataObject.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonUtils;
using CommonUtils.PropertyPage;
using selmcrmi.RulesConfig;

namespace ScanningProfiles.PropertyPages
{
    /// <summary>
    /// The properties dialog of an event processing rule (Rule): the General (name, description,
    /// importance, work hours), Actions (keep, run a command, alerts) and Threshold tabs; a
    /// derived dialog adds the tabs of the events the rule takes. OK writes the tabs into Rule and
    /// stores it (RulesConfig.SaveRule).
    /// </summary>
    public class DRulePropertiesBase : PropertyPageBase
    {
        protected TabPage tabPageGeneral;
        protected TabPage tabPageAction;
        protected TabPage tabPageThreshold;

        /// <summary>
        /// Whether the General tab holds a rule that can be saved (it has a name).
        /// </summary>
        protected bool isValid = true;

        private TextBox txtName;
        private TextBox txtDescription;
        private ComboBox cbClassification;
        private ComboBox cbWorkHours;
        private CheckBox chkEnabled;
        private CheckBox chkArchive;
        private CheckBox chkRunFile;
        private TextBox txtRunFile;
        private CheckBox chkEmail;
        private CheckBox chkThreshold;
        private ComboBox cbThresholdMode;
        private NumericUpDown numOccurences;
        private NumericUpDown numInterval;

        public DRulePropertiesBase()
        {
            tabPageGeneral = new TabPage { Name = "tabPageGeneral", Text = "General" };
            tabPageAction = new TabPage { Name = "tabPageAction", Text = "Actions" };
            tabPageThreshold = new TabPage { Name = "tabPageThreshold", Text = "Threshold" };

            // Each helper places its row at the given top, 30 pixels apart here. The label sits 3
            // pixels lower so it lines up with its box.
            txtName = AddText(tabPageGeneral, "Name:", 20, "txtName");
            txtDescription = AddText(tabPageGeneral, "Description:", 50, "txtDescription");
            cbClassification = AddCombo(tabPageGeneral, "Importance:", 80, "cbClassification", RuleTexts.Classifications);
            cbWorkHours = AddCombo(tabPageGeneral, "Events:", 110, "cbWorkHours", RuleTexts.WorkHours);
            chkEnabled = AddCheck(tabPageGeneral, "The rule is enabled", 140, "chkEnabled");

            chkArchive = AddCheck(tabPageAction, "Keep the events in the database", 20, "chkArchive");
            chkRunFile = AddCheck(tabPageAction, "Run this command (%field% stands for a field's value):", 50, "chkRunFile");
            // Created directly because it has no label; it is wired to PropertiesChange like the
            // controls the helpers make.
            txtRunFile = new TextBox { Name = "txtRunFile", Location = new Point(30, 75), Size = new Size(330, 20) };
            txtRunFile.TextChanged += PropertiesChange;
            tabPageAction.Controls.Add(txtRunFile);
            chkEmail = AddCheck(tabPageAction, "Send an e-mail alert", 105, "chkEmail");

            chkThreshold = AddCheck(tabPageThreshold, "Classify only from a number of events on", 20, "chkThreshold");
            cbThresholdMode = AddCombo(tabPageThreshold, "Count:", 50, "cbThresholdMode", RuleTexts.ThresholdModes);
            numOccurences = AddNumber(tabPageThreshold, "Events:", 80, "numOccurences");
            numInterval = AddNumber(tabPageThreshold, "Seconds:", 110, "numInterval");

            tabProperties.Controls.Add(tabPageGeneral);
            tabProperties.Controls.Add(tabPageAction);
            tabProperties.Controls.Add(tabPageThreshold);
            // ValidateGeneralPage also sets isValid, which derived dialogs can read.
            ValidateData += new ValidateDataDelegate(ValidateGeneralPage);
            SaveData += new SaveDataDelegate(SaveRulePages);
        }

        /// <summary>
        /// The rule the dialog shows and changes.
        /// </summary>
        public Rule Rule
        {
            // The rule is held as the base's DataObject, so a derived dialog and the base work on
            // the same object.
            get { return (Rule)DataObject; }
            set { DataObject = value; }
        }

        /// <summary>
        /// The rule is not stored yet.
        /// </summary>
        public bool IsNew { get; set; }

        /// <summary>
        /// A control of the dialog changed: OK saves.
        /// </summary>
        protected void PropertiesChange(object sender, EventArgs e)
        {
            IsDirty = true;
        }

        protected override void OnLoad(EventArgs e)
        {
            txtName.Text = Rule.Name;
            txtDescription.Text = Rule.Description;
            // Enum values are used directly as list indices, which relies on the order of
            // RuleTexts.
            cbClassification.SelectedIndex = (int)Rule.Classification;
            cbWorkHours.SelectedIndex = (int)Rule.NOTTypeMatch;
            chkEnabled.Checked = Rule.Enabled;
            chkArchive.Checked = Rule.ActionProfile.Archive;
            chkRunFile.Checked = Rule.ActionProfile.RunFile;
            txtRunFile.Text = Rule.ActionProfile.RunFilePath;
            chkEmail.Checked = Rule.ActionProfile.SendEmailNotification;
            chkThreshold.Checked = Rule.ThresholdEnabled;
            cbThresholdMode.SelectedIndex = (int)Rule.ThresholdMode;
            // Stored values below the boxes' range are raised: 0 occurrences shows as 1, and a
            // negative interval shows as 0.
            numOccurences.Value = Math.Max(1, Rule.ThresholdOccurences);
            numInterval.Value = Math.Max(0, Rule.ThresholdInterval);
            // Filling the controls above fired PropertiesChange. Resetting IsDirty here leaves an
            // unchanged stored rule clean, while a new rule stays dirty so OK saves it.
            IsDirty = IsNew;
            base.OnLoad(e);
            // The controls of the tabs not shown yet are made now, so that those that fill
            // themselves when made (the logs tree) hold the rule's values before OK.
            foreach (TabPage page in tabProperties.TabPages)
                CreateHandles(page);
        }

        /// <summary>
        /// Reading Handle creates the control's window if it has none; the recursion does the same
        /// for every child.
        /// </summary>
        private static void CreateHandles(Control control)
        {
            IntPtr handle = control.Handle;
            foreach (Control child in control.Controls)
                CreateHandles(child);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The rule is stored only when the dialog ended with OK and the page is not read-only.
            if (DialogResult == DialogResult.OK && !IsReadOnly)
                RulesConfig.SaveRule(Rule);
            base.OnFormClosed(e);
        }

        private bool ValidateGeneralPage()
        {
            // A name made only of spaces counts as empty.
            isValid = txtName.Text.Trim().Length > 0;
            if (!isValid)
            {
                // Switches to the General tab first so the warning refers to a field that is
                // visible.
                tabProperties.SelectedTab = tabPageGeneral;
                MsgBox.Show(Properties.Resources.EmptyRuleName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return isValid;
        }

        private void SaveRulePages(bool isNew, PropertyPageBase sender)
        {
            // The name is saved trimmed, which is the same text the validation tested.
            Rule.Name = txtName.Text.Trim();
            Rule.Description = txtDescription.Text;
            // These casts are the reverse of OnLoad's; the index order of RuleTexts decides the
            // enum value.
            Rule.Classification = (Rule.Classifications)cbClassification.SelectedIndex;
            Rule.NOTTypeMatch = (Rule.NOTTypes)cbWorkHours.SelectedIndex;
            Rule.Enabled = chkEnabled.Checked;
            Rule.ActionProfile.Archive = chkArchive.Checked;
            Rule.ActionProfile.RunFile = chkRunFile.Checked;
            Rule.ActionProfile.RunFilePath = txtRunFile.Text;
            Rule.ActionProfile.SendEmailNotification = chkEmail.Checked;
            Rule.ThresholdEnabled = chkThreshold.Checked;
            Rule.ThresholdMode = (Rule.ThresoldModes)cbThresholdMode.SelectedIndex;
            // The boxes' decimal values are cast to int; their maximum of 1000000 fits.
            Rule.ThresholdOccurences = (int)numOccurences.Value;
            Rule.ThresholdInterval = (int)numInterval.Value;
        }

        private TextBox AddText(TabPage page, string caption, int top, string name)
        {
            page.Controls.Add(new Label { Text = caption, Location = new Point(10, top + 3), Size = new Size(90, 16) });
            TextBox box = new TextBox { Name = name, Location = new Point(105, top), Size = new Size(255, 20) };
            box.TextChanged += PropertiesChange;
            page.Controls.Add(box);
            return box;
        }

        private ComboBox AddCombo(TabPage page, string caption, int top, string name, string[] items)
        {
            page.Controls.Add(new Label { Text = caption, Location = new Point(10, top + 3), Size = new Size(90, 16) });
            ComboBox box = new ComboBox { Name = name, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(105, top), Size = new Size(255, 21) };
            box.Items.AddRange(items);
            box.SelectedIndexChanged += PropertiesChange;
            page.Controls.Add(box);
            return box;
        }

        private CheckBox AddCheck(TabPage page, string caption, int top, string name)
        {
            CheckBox box = new CheckBox { Name = name, Text = caption, Location = new Point(10, top), Size = new Size(350, 20) };
            box.CheckedChanged += PropertiesChange;
            page.Controls.Add(box);
            return box;
        }

        private NumericUpDown AddNumber(TabPage page, string caption, int top, string name)
        {
            page.Controls.Add(new Label { Text = caption, Location = new Point(10, top + 3), Size = new Size(90, 16) });
            // Minimum is left at the control's default of 0; OnLoad raises the occurrences to at
            // least 1.
            NumericUpDown box = new NumericUpDown { Name = name, Location = new Point(105, top), Size = new Size(80, 20), Maximum = 1000000 };
            box.ValueChanged += PropertiesChange;
            page.Controls.Add(box);
            return box;
        }
    }

    /// <summary>
    /// The texts the rule dialogs show for the values of Rule's enums, in their order.
    /// </summary>
    internal static class RuleTexts
    {
        /// <summary>
        /// OnLoad, SaveRulePages and the new rule wizard cast between these indices and Rule's
        /// enums, so each array's order must follow its enum's values.
        /// </summary>
        public static readonly string[] Classifications = { "Unclassified", "Critical", "High", "Medium", "Low", "Noise" };
        public static readonly string[] WorkHours = { "In and out of work hours", "In work hours", "Out of work hours" };
        public static readonly string[] ThresholdModes = { "Within the seconds", "Or after the seconds" };
    }
}
