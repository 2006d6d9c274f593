/*
 * Builds a four-page wizard around a Rule and writes its choices into that rule when finished. The
 * constructor creates the rule and the pages in a fixed order, then adds hooks: the welcome page
 * refuses an empty name, the run-command check box enables its text box, and the finish page calls
 * Finish. Finish runs the virtual Save, which derived wizards extend for their own pages, then
 * stores the rule and ends the dialog with OK. The controls start from fixed defaults, not from
 * the rule's values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonUtils;
using CommonUtils.Wizard;
using ScanningProfiles.PropertyPages;
using selmcrmi.RulesConfig;

namespace ScanningProfiles.Wizards
{
    /// <summary>
    /// The wizard that makes an event processing rule: a welcome page (name, importance), the
    /// occurrence page (work hours, threshold), the actions page and the finish page; a derived
    /// wizard inserts the pages of the events the rule takes. Finish writes the pages into Rule
    /// (Save) and stores it (RulesConfig.SaveRule); the dialog then ends with OK.
    /// </summary>
    public class NewRuleWizardBase : Form
    {
        protected Wizard wizard;
        protected WizardPage wizardPageWelcome;
        protected WizardPage wizardPageEventOccurance;
        protected WizardPage wizardPageActions;
        protected WizardPage wizardPageFinish;

        private TextBox txtName;
        private ComboBox cbClassification;
        private ComboBox cbWorkHours;
        private CheckBox chkThreshold;
        private NumericUpDown numOccurences;
        private NumericUpDown numInterval;
        private CheckBox chkArchive;
        private CheckBox chkRunFile;
        private TextBox txtRunFile;
        private CheckBox chkEmail;

        public NewRuleWizardBase()
        {
            // Set first, so Rule is not null when a caller shows the wizard without giving one.
            Rule = new Rule();
            wizard = new Wizard { Name = "wizard" };
            wizardPageWelcome = NewPage("wizardPageWelcome", "New event processing rule", "Name the rule and choose the importance it gives the events it takes.");
            wizardPageEventOccurance = NewPage("wizardPageEventOccurance", "Occurrence", "When the rule takes the events.");
            wizardPageActions = NewPage("wizardPageActions", "Actions", "What is done with the events the rule takes.");
            wizardPageFinish = NewPage("wizardPageFinish", "Finish", "Finish stores the rule.");

            txtName = new TextBox { Name = "txtName", Location = new Point(130, 80), Size = new Size(300, 20) };
            // Both combos start at index 0: "Unclassified", and in and out of work hours.
            cbClassification = NewCombo("cbClassification", 110, RuleTexts.Classifications, 0);
            AddRow(wizardPageWelcome, "Name:", txtName);
            AddRow(wizardPageWelcome, "Importance:", cbClassification);

            cbWorkHours = NewCombo("cbWorkHours", 80, RuleTexts.WorkHours, 0);
            chkThreshold = new CheckBox { Name = "chkThreshold", Text = "Only from a number of events within some seconds on", Location = new Point(20, 110), Size = new Size(410, 20) };
            // At least one event is required; the interval may be 0.
            numOccurences = new NumericUpDown { Name = "numOccurences", Location = new Point(130, 140), Size = new Size(80, 20), Minimum = 1, Maximum = 1000000 };
            numInterval = new NumericUpDown { Name = "numInterval", Location = new Point(130, 170), Size = new Size(80, 20), Maximum = 1000000 };
            AddRow(wizardPageEventOccurance, "Events:", cbWorkHours);
            wizardPageEventOccurance.Controls.Add(chkThreshold);
            AddRow(wizardPageEventOccurance, "Events:", numOccurences);
            AddRow(wizardPageEventOccurance, "Seconds:", numInterval);

            // Keeping the events is on by default, unlike the other actions.
            chkArchive = new CheckBox { Name = "chkArchive", Text = "Keep the events in the database", Checked = true, Location = new Point(20, 80), Size = new Size(410, 20) };
            chkRunFile = new CheckBox { Name = "chkRunFile", Text = "Run this command (%field% stands for a field's value):", Location = new Point(20, 110), Size = new Size(410, 20) };
            txtRunFile = new TextBox { Name = "txtRunFile", Location = new Point(40, 135), Size = new Size(390, 20) };
            chkEmail = new CheckBox { Name = "chkEmail", Text = "Send an e-mail alert", Location = new Point(20, 165), Size = new Size(410, 20) };
            // Keeps the command box's enabled state in step with its check box.
            chkRunFile.CheckedChanged += delegate { UpdateActionsPage(); };
            wizardPageActions.Controls.AddRange(new Control[] { chkArchive, chkRunFile, txtRunFile, chkEmail });

            wizardPageFinish.IsFinishPage = true;
            wizardPageFinish.CloseFromNext += delegate { Finish(); };
            // The Pages list sets the page order; the same pages are also added as the wizard's
            // child controls.
            wizard.Pages.AddRange(new WizardPage[] { wizardPageWelcome, wizardPageEventOccurance, wizardPageActions, wizardPageFinish });
            wizard.Controls.AddRange(new Control[] { wizardPageWelcome, wizardPageEventOccurance, wizardPageActions, wizardPageFinish });
            wizardPageWelcome.CloseFromNext += delegate(object sender, PageEventArgs e)
            {
                // A blank or whitespace-only name shows the warning and points e.Page back at the
                // welcome page instead of the next one.
                if (txtName.Text.Trim().Length == 0)
                {
                    MsgBox.Show(Properties.Resources.EmptyRuleName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    e.Page = wizardPageWelcome;
                }
            };
            Controls.Add(wizard);
            ClientSize = new Size(480, 400);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "New Rule";
            // Run once here so the command box starts disabled, matching the unchecked box.
            UpdateActionsPage();
        }

        /// <summary>
        /// The rule the wizard fills; a new one unless the caller gives one.
        /// </summary>
        public Rule Rule { get; set; }

        /// <summary>
        /// The wizard only shows the rule: Finish stores nothing.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Writes the pages into Rule.
        /// </summary>
        protected virtual void Save()
        {
            // A read-only wizard leaves the Rule untouched.
            if (IsReadOnly)
                return;
            // Every field is taken from the controls, so values a given Rule held for these fields
            // are replaced. An override of Save must call this one to keep them.
            SaveGeneral();
            Rule.NOTTypeMatch = (Rule.NOTTypes)cbWorkHours.SelectedIndex;
            Rule.ThresholdEnabled = chkThreshold.Checked;
            // The wizard offers no threshold mode, so every rule it makes uses eCount.
            Rule.ThresholdMode = Rule.ThresoldModes.eCount;
            Rule.ThresholdOccurences = (int)numOccurences.Value;
            Rule.ThresholdInterval = (int)numInterval.Value;
            Rule.ActionProfile.Archive = chkArchive.Checked;
            Rule.ActionProfile.RunFile = chkRunFile.Checked;
            Rule.ActionProfile.RunFilePath = txtRunFile.Text;
            Rule.ActionProfile.SendEmailNotification = chkEmail.Checked;
        }

        /// <summary>
        /// Writes the welcome page (name, importance) into Rule.
        /// </summary>
        protected virtual void SaveGeneral()
        {
            Rule.Name = txtName.Text.Trim();
            Rule.Classification = (Rule.Classifications)cbClassification.SelectedIndex;
        }

        /// <summary>
        /// The command box is used only when the command is to run.
        /// </summary>
        protected void UpdateActionsPage()
        {
            txtRunFile.Enabled = chkRunFile.Checked;
        }

        private void Finish()
        {
            // Save runs first, so the stored rule holds the pages' values.
            Save();
            if (!IsReadOnly)
                RulesConfig.SaveRule(Rule);
            // Set even when read-only; on a modal form this closes the dialog.
            DialogResult = DialogResult.OK;
        }

        private static WizardPage NewPage(string name, string title, string description)
        {
            WizardPage page = new WizardPage { Name = name };
            page.Controls.Add(new Header { Name = "header", Title = title, Description = description, Image = Properties.Resources.ieframe48 });
            return page;
        }

        private static ComboBox NewCombo(string name, int top, string[] items, int selected)
        {
            ComboBox box = new ComboBox { Name = name, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(130, top), Size = new Size(300, 21) };
            box.Items.AddRange(items);
            box.SelectedIndex = selected;
            return box;
        }

        private static void AddRow(WizardPage page, string caption, Control control)
        {
            // The label is placed from control.Top, so the control's Location must be set before
            // it is passed here.
            page.Controls.Add(new Label { Text = caption, Location = new Point(20, control.Top + 3), Size = new Size(105, 16) });
            page.Controls.Add(control);
        }
    }
}
