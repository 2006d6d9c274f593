/*
 * Opens the rule properties dialog and the new rule wizard modally through Dialogs.Drive, and
 * steps through them from a second delegate. That delegate returns false while it should be called
 * again and true once it is done. Rules are saved under a folder Id that is new for each run, and
 * Stored reads them back from that folder for the windows format. The constructor makes sure
 * DbStructureInfo knows the Security and Application event logs, so the logs tree can show them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CommonUtils;
using CommonUtils.Reporter;
using ConfigCustomLogs;
using ScanningProfiles;
using ScanningProfiles.Wizards;
using selmcrmi.DbStructure;
using selmcrmi.RulesConfig;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// The rule dialogs of 012 as a page of the console would open them, on rules stored in the
    /// settings.
    /// </summary>
    [Collection("DLib server")]
    public class RuleDialogsTests
    {
        /// <summary>
        /// A new Id on each run keeps rules from earlier runs from matching by name.
        /// </summary>
        private static readonly Guid Folder = Guid.NewGuid();

        public RuleDialogsTests()
        {
            // Both logs are added only when Security is missing, so building the class again adds
            // no duplicates.
            if (!DbStructureInfo.GetLogTablesInfo(LogType.EventLog).Exists(l => l.LogName == "Security"))
            {
                DbStructureInfo.AddLogTableInfo(new LogTableInfo { LogName = "Security", TableName = "EVENTS", Type = LogType.EventLog, Index = 1 });
                DbStructureInfo.AddLogTableInfo(new LogTableInfo { LogName = "Application", TableName = "EVENTS", Type = LogType.EventLog, Index = 2 });
            }
        }

        private static Rule Stored(string name)
        {
            // Reading back through RulesConfig shows what was saved, not the object the dialog
            // edited.
            return RulesConfig.GetRulesForLogFormat(new List<Guid> { Folder }, "windows", true, false).Find(r => r.Name == name);
        }

        private static TreeNode LogNode(LogsCheckTreeView tree, string name)
        {
            // The tree holds log kinds at its top level with logs beneath them. This flattens the
            // second level and matches on the node's text, returning null when no log has that
            // name.
            return tree.Nodes.Cast<TreeNode>().SelectMany(kind => kind.Nodes.Cast<TreeNode>()).FirstOrDefault(n => n.Text == name);
        }

        [Fact]
        public void ThePropertiesOfAStoredRuleShowItsLogsAndConditionsAndOkSavesAChangedCondition()
        {
            // The rule is for windows Security with one condition: event id equal to 4625.
            Rule rule = new Rule { Name = "Failed logons", FolderId = Folder };
            rule.LogFormats.Add("windows");
            rule.LogNames.Add("Security");
            rule.Filter.Lines.Add(new FilterLine { FieldName = "event id", FieldType = FieldType.INT, StringValue = "4625" });
            RulesConfig.SaveRule(rule);

            string formats = null, names = null, condition = null;
            bool securityChecked = false;
            Dialogs.Drive(() =>
            {
                DRuleProperties dialog = new DRuleProperties { Rule = Stored("Failed logons") };
                dialog.ShowDialog();
                dialog.Dispose();
            }, () =>
            {
                DRuleProperties dialog = UiThread.Form<DRuleProperties>();
                if (dialog == null)
                    return false;
                TabControl tabs = UiThread.Find<TabControl>(dialog, "tabProperties");
                // A null formats means the Logs tab has not been read yet. That is the first pass;
                // every later pass works on the Conditions tab.
                if (formats == null)
                {
                    tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().First(p => p.Text == "Logs");
                    LogsCheckTreeView tree = UiThread.Find<LogsCheckTreeView>(dialog);
                    // The tree is filled only after its handle exists, so this pass returns false
                    // and runs again until Security shows up.
                    if (!tree.IsHandleCreated || LogNode(tree, "Security") == null)
                        return false;
                    formats = UiThread.Find<TextBox>(dialog, "txtLogFormats").Text;
                    names = UiThread.Find<TextBox>(dialog, "txtLogNames").Text;
                    securityChecked = LogNode(tree, "Security").Checked;
                    // Switching tabs and then returning false gives the Conditions tab time to
                    // build before the next pass reads it.
                    tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().First(p => p.Text == "Conditions");
                    return false;
                }
                ListView conditions = UiThread.Find<ListView>(UiThread.Find<QueryRestrictionsEditor>(dialog), "lvConditions");
                // The row's subitems joined with spaces: field, operator, value and connector,
                // giving "event id Equal to 4625 AND".
                condition = string.Join(" ", conditions.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));

                // The row is selected before Update, and the saved rule still has exactly one
                // condition, now 4740.
                conditions.Items[0].Selected = true;
                UiThread.Find<TextBox>(dialog, "txtValue").Text = "4740";
                UiThread.Find<Button>(dialog, "btnUpdate").PerformClick();
                // OK saves the rule with its logs unchanged, so LogNames is still only Security.
                UiThread.Find<Button>(dialog, "btnOK").PerformClick();
                return true;
            });

            Assert.Equal("windows", formats);
            Assert.Equal("Security", names);
            Assert.True(securityChecked);
            Assert.Equal("event id Equal to 4625 AND", condition);
            Rule saved = Stored("Failed logons");
            Assert.Equal("4740", saved.Filter.Lines.Single().StringValue);
            Assert.Equal(new[] { "Security" }, saved.LogNames);
        }

        [Fact]
        public void TheNewRuleWizardSavesANewRuleAndAddCustomAddsACustomLog()
        {
            // A unique name makes the custom log new on every run.
            string customLog = "RuleLog" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // step counts completed actions. Each case acts once and then increments it, while a
            // return false before the increment repeats the same case on the next call.
            int step = 0;
            Dialogs.Drive(() =>
            {
                NewRuleWizard wizard = new NewRuleWizard();
                wizard.Rule.FolderId = Folder;
                wizard.SetMandatoryFormat("windows");
                wizard.ShowDialog();
                wizard.Dispose();
            }, () =>
            {
                NewRuleWizard wizard = UiThread.Form<NewRuleWizard>();
                DNewCustomLog newLog = UiThread.Form<DNewCustomLog>();
                switch (step)
                {
                    case 0:
                        if (wizard == null)
                            return false;
                        UiThread.Find<TextBox>(wizard, "txtName").Text = "Logon failures";
                        UiThread.Find<Button>(wizard, "btnNext").PerformClick();
                        break;
                    case 1:
                        // Add Custom opens the DNewCustomLog dialog that case 2 waits for. The
                        // click goes through Dialogs.ClickLater rather than PerformClick.
                        Dialogs.ClickLater(wizard, "btnAddCustom");
                        break;
                    case 2:
                        if (newLog == null)
                            return false;
                        UiThread.Find<TextBox>(newLog).Text = customLog;
                        UiThread.Find<Button>(newLog, "btnOK").PerformClick();
                        break;
                    case 3:
                        LogsCheckTreeView tree = UiThread.Find<LogsCheckTreeView>(wizard);
                        // Waits until the new-log dialog has closed and the tree shows the custom
                        // log.
                        if (newLog != null || LogNode(tree, customLog) == null)
                            return false;
                        // Only Security is checked, so the custom log exists but is not part of
                        // the rule, as the LogNames assert expects.
                        LogNode(tree, "Security").Checked = true;
                        UiThread.Find<Button>(wizard, "btnNext").PerformClick();
                        break;
                    case 4:
                        // Only the field name is set; the saved condition's INT type is then
                        // asserted below.
                        UiThread.Find<ComboBox>(wizard, "cbField").Text = "event id";
                        UiThread.Find<TextBox>(wizard, "txtValue").Text = "4625";
                        UiThread.Find<Button>(wizard, "btnAdd").PerformClick();
                        UiThread.Find<Button>(wizard, "btnNext").PerformClick();
                        break;
                    default:
                        // The occurrence and actions pages as they are, then Finish.
                        if (wizard == null)
                            return true;
                        UiThread.Find<Button>(wizard, "btnNext").PerformClick();
                        break;
                }
                step++;
                return false;
            });

            Rule saved = Stored("Logon failures");
            // The only format is the one that SetMandatoryFormat gave the wizard.
            Assert.Equal(new[] { "windows" }, saved.LogFormats);
            Assert.Equal(new[] { "Security" }, saved.LogNames);
            Assert.Equal("4625", saved.Filter.Lines.Single().StringValue);
            Assert.Equal(FieldType.INT, saved.Filter.Lines.Single().FieldType);
            // As the custom logs section does: the log, its browser filter, the audit event.
            Assert.Contains(DbStructureInfo.GetLogTablesInfo(LogType.ltCustom), l => l.LogName == customLog && l.TableName == "CUSTOM_LOGS");
            Assert.Contains(selmcrmi.ConfigMgr.GetObject("ESM Settings.Filters.Custom Logs").Objs.Values, f => f.Get("LogName", "") == customLog);
            Assert.Contains("Custom event logs added: " + customLog, ConfigPagesTests.AuditEvents());

            // The custom logs section's test counts the custom logs.
            DbStructureInfo.DeleteLogTableInfo(DbStructureInfo.GetLogTablesInfo(LogType.ltCustom).Find(l => l.LogName == customLog));
        }
    }
}
