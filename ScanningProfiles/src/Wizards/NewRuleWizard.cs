/*
 * Adds a logs page and a conditions page to the rule wizard from NewRuleWizardBase, and on load
 * moves them to indexes 1 and 2 of the page list. Log formats are picked through a dialog. When
 * the format text is exactly "windows", log names come from a checkable tree that can also
 * register a new custom log; for any other format they are typed by hand. Save runs the base save
 * and then, unless the rule is read-only, writes the format and name text and the editor's
 * conditions into Rule. Help settings are read from an XML file on first use and read again while
 * the help file stays empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using CommonUtils;
using CommonUtils.Reporter;
using EventsManagerAudit;
using selmcrmi;
using selmcrmi.DbStructure;
using selmcrmi.FilteringConfig;
using CommonUtils.Wizard;
using System.Xml;

namespace ScanningProfiles.Wizards
{
    public class NewRuleWizard : NewRuleWizardBase
    {
        /// <summary>
        /// Set to true only after a custom log is registered from this wizard, and reset to false
        /// on every Load.
        /// </summary>
        private bool customLogAdded = false;
		private CommonUtils.Wizard.WizardPage wizardPageLogs;
		private CommonUtils.Wizard.WizardPage wizardPageConditions;
	    private CommonUtils.Wizard.Header header2;
		private ImageList imageList;
		private System.ComponentModel.IContainer components;
		private Header header3;
		private Button btnAddCustom;
		private LogsCheckTreeView logsCheckTreeView;
        private Label label1;
        /// <summary>
        /// SaveLogsPage reads the rule's log names from this text, not from the tree, so the tree
        /// counts at save only through what AfterCheck copied here.
        /// </summary>
        private TextBox txtLogNames;
        private Button bntSelectLogFormats;
        private Label label4;
        private TextBox txtLogFormats;
        /// <summary>
        /// SaveConditionsPage replaces the rule's filter lines with this editor's ConditionsList.
        /// </summary>
        private QueryRestrictionsEditor queryRestrictionsEditor;

        #region some public functions

        public NewRuleWizard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set only by SetMandatoryFormat; no code here clears it.
        /// </summary>
        public bool HasMandatoryFormat { get; set; }

        /// <summary>
        /// Passing exactly "windows" shows the log tree and the custom log button; any other value
        /// hides them and lets names be typed.
        /// </summary>
        public void SetMandatoryFormat(string format)
        {
            HasMandatoryFormat = true;
            txtLogFormats.Text = format;
            // The format button stays disabled so the user cannot replace a mandatory format.
            bntSelectLogFormats.Enabled = false;
            // TextChanged does not fire when the format text is unchanged, so the call makes sure
            // the controls always match the mandatory format.
            LogChanged(null, null);
        }

        /// <summary>
        /// This clears only the log selection; HasMandatoryFormat, the format text and the disabled
        /// format button are left as they are.
        /// </summary>
        public void ResetMandatoryFormat()
        {
            // Names are cleared here as well because they are otherwise refreshed only from
            // AfterCheck while the format is Windows.
            logsCheckTreeView.CheckedLogs = new List<string>();
            txtLogNames.Text = "";
        }
         /// <summary>
         /// Read by callers after the wizard closes; true means DbStructureInfo and
         /// CustomLogsFilters were extended during this session.
         /// </summary>
         public bool CustomLogAdded
        {
            get
            {
                return customLogAdded;
            }
            set
            {
                customLogAdded = value;
            }
        }

        #endregion

        #region overrides for base Save
        protected override void Save()
        {
            base.Save(); 
            // A read-only rule still runs the base save, but the logs and conditions pages are
            // never written back.
            if (!IsReadOnly)
            {
               SaveLogsPage();
               SaveConditionsPage();
            }
        }

        /// <summary>
        /// Both values are taken from the text as shown: for Windows these are the names mirrored
        /// from the tree, otherwise whatever the user typed.
        /// </summary>
        protected void SaveLogsPage()
        {
            Rule.LogFormats = Utils.StringToStringArray(txtLogFormats.Text);
            Rule.LogNames = Utils.StringToStringArray(txtLogNames.Text);
        }

        /// <summary>
        /// Lines are cleared before AddRange, so saving twice yields the editor's conditions once,
        /// not twice.
        /// </summary>
        protected void SaveConditionsPage()
        {
            // A rule with no filter gets a new one here.
            if (Rule.Filter == null)
            {
                Rule.Filter = new Filter();
            }
            Rule.Filter.Lines.Clear();
            Rule.Filter.Lines.AddRange(queryRestrictionsEditor.ConditionsList);
        }
        #region Save + Help

        protected override void SaveGeneral()
        {
            base.SaveGeneral();
        }
        #endregion
        #endregion

        #region initialization
		private void NewWindowsRuleWizard_Load(object sender, System.EventArgs e)
		{
            // first we remove the logs page... we can't retrieve only one page so we have to remove them and put them back all
            wizard.Pages.Remove(wizardPageLogs);
            wizard.Pages.Remove(wizardPageConditions);
            // Inserting at 1 and then 2 places the logs page and then the conditions page directly
            // after the page at index 0, in that order, instead of at the end where the designer's
            // AddRange put them.
            wizard.Pages.Insert(1, wizardPageLogs);
            wizard.Pages.Insert(2, wizardPageConditions);
            wizard.NextTo(wizardPageWelcome);

            // Clearing the flag on each Load means it reflects only logs added since the form was
            // last loaded.
            CustomLogAdded = false;
		}


        #endregion

		
		#region Logs

        private List<Guid> GetSelectedLogs()
        {
            return logsCheckTreeView.CheckedLogsIds;
        }

		private int GetSelectedCount()
		{
			return logsCheckTreeView.CheckedLogsIds.Count;
		}

        /// <summary>
        /// Always true, so the logs page CloseFromNext never keeps the user on the page.
        /// </summary>
        public bool ValidateLogsPage()
        {
            return true;
        }

        #endregion

        #region Conditions

        public bool ValidateConditionsPage()
        {

            // An empty condition list is accepted only if the user confirms with OK; Cancel keeps
            // the wizard on this page.
            if (queryRestrictionsEditor.ConditionsList.Count == 0 &&
                MessageBox.Show(Properties.Resources.NoFiltersConfigured, Properties.Resources.RuleDefinition, MessageBoxButtons.OKCancel)
                != DialogResult.OK)
            {
                return false;
            }
            return true;
        }

		private void wizardPageLogs_ShowFromNext(object sender, EventArgs e)
		{
		}

        private void wizardPageLogs_CloseFromNext(object sender, PageEventArgs e)
		{
			// Pointing e.Page back at this page keeps the user on it instead of advancing.
			if (!ValidateLogsPage())
				e.Page = wizardPageLogs;
		}

		/// <summary>
		/// Runs each time the actions page is reached with Next, so it is rebuilt from the earlier
		/// pages' current state.
		/// </summary>
		private void wizardPageActions_ShowFromNext(object sender, EventArgs e)
		{
			UpdateActionsPage();
		}

	    private void wizardPageConditions_CloseFromNext(object sender, PageEventArgs e)
        {
            if (!ValidateConditionsPage())
				e.Page = wizardPageConditions;
        }

	    private void wizardPageConditions_ShowFromNext(object sender, EventArgs e)
	    {
	    }
#endregion

        /// <summary>
        /// Nothing is registered or audited unless the dialog returns OK.
        /// </summary>
        private void btnAddCustom_Click(object sender, EventArgs e)
        {
            ConfigCustomLogs.DNewCustomLog dlg = new ConfigCustomLogs.DNewCustomLog();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                LogTableInfo log = new LogTableInfo();
                log.DisplayString = "";
                log.LogName = dlg.LogName;
                log.Type = LogType.CustomLog;
                log.TableName = "CUSTOM_LOGS";	// all custom logs are in the custom_logs table
                // Custom logs and custom app logs share one index sequence: if the highest custom
                // log index is 4 and the highest custom app log index is 7, the new log gets 8.
                log.Index = Math.Max(DbStructureInfo.GetMaxIndexForType(log.Type), DbStructureInfo.GetMaxIndexForType(LogType.CustomAppLog)) + 1;
                // Registration comes before the filter is added and before the tree is rebuilt, so
                // the rebuilt tree can list the new log.
                DbStructureInfo.AddLogTableInfo(log);
                CustomLogsFilters.AddCustomLogFilter(log.LogName);
                Guid id = log.Id;

				logsCheckTreeView.RefreshTree();
                CustomLogAdded = true;
                // The audit entry is written only after the log is registered and the tree
                // refreshed, and only when the dialog returns OK.
                Audit.LogInfoDB(AuditCategories.CUSTOM_LOG_ADD,
                                  string.Format(Properties.Resources.AuditCreateCustomLog, log.LogName));
            }
        }

        private void lnkTellMeMore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
           OpenHelp();
        }
        #region help things
        /// <summary>
        /// Reads HelpFile and EventsRefersAdminId from toolcfg_helpTopics.xml in DataFolder; if
        /// Load throws, both fields keep their previous values.
        /// </summary>
        private void LoadHelpTopics()
        {
            GlobalConfig gcfg = new GlobalConfig();
            string toolPath = gcfg.DataFolder + @"\toolcfg_helpTopics.xml";
            XmlDocument helpTopicsXml = new XmlDocument();

            try
            {
                helpTopicsXml.Load(toolPath);
                // HomeFolder and the configured value are joined with no separator, so the value
                // must carry its own leading one.
                helpFile = gcfg.HomeFolder + GetHelpTopicValue(helpTopicsXml, "HelpFile");
                topicId = GetHelpTopicValue(helpTopicsXml, "EventsRefersAdminId");
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError(ex.Message);
            }
        }

        /// <summary>
        /// A missing element gives "". A missing HelpFile still sets helpFile to HomeFolder alone,
        /// which is not empty, so OpenHelp will not load the file again.
        /// </summary>
        private string GetHelpTopicValue(XmlDocument xmlDoc, string name)
        {
            XmlNode node = xmlDoc.SelectSingleNode("/HelpTopics/" + name);
            if (node != null)
            {
                return node.InnerText;
            }
            return "";
        }

        private string topicId = "";
        private string helpFile = "";

        /// <summary>
        /// The parameter hides the topicId field. Convert.ToInt32 throws on "" and on values out of
        /// Int32 range, such as "99999999999", so those are passed to ShowHelp as topic strings.
        /// </summary>
        private void LaunchHelp(string topicId)
        {
            bool isId = true;

            try
            {
                // A numeric topic such as "1234" opens by topic id; anything else is passed to
                // ShowHelp as a topic string.
                Convert.ToInt32(topicId);
            }
            catch
            {
                isId = false;
            }

            if (isId)
            { 
                // A numeric topic is passed to the TopicId overload as the original string.
                Help.ShowHelp(this, helpFile, HelpNavigator.TopicId, topicId);
            }
            else
            {
                Help.ShowHelp(this, helpFile, topicId);
            }
        }

        private void OpenHelp()
        {
            try
            {
                // LoadHelpTopics logs its own errors and can leave helpFile unset, so a failed
                // load is tried again on the next click.
                if (string.IsNullOrEmpty(helpFile))
                {
                    LoadHelpTopics();
                }
                  
                     // This runs even when loading failed, and any exception from loading or
                     // showing help is dropped here.
                     LaunchHelp(topicId);
            }
            catch
            {
            }
        }
        #endregion

        /// <summary>
        /// Names are copied only for Windows; for other formats the typed names are left untouched.
        /// </summary>
        private void logsCheckTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
             // is it windows ?
            if (IsWindows())
            {
               txtLogNames.Text = Utils.StringArrayToString(logsCheckTreeView.CheckedLogs);
            }
        }
        
        private bool IsWindows()
        {
            // This is an exact, case-sensitive match, so a list holding windows together with
            // other formats counts as not Windows.
            return txtLogFormats.Text == "windows";
        }

        /// <summary>
        /// Wired to txtLogFormats.TextChanged and also called directly from SetMandatoryFormat.
        /// Each control state is recomputed from the current format text, so calling it again has
        /// no further effect.
        /// </summary>
        private void LogChanged(object sender, EventArgs e)
        {
            // For Windows the names come from the tree and cannot be typed; for other formats they
            // are typed freely.
            txtLogNames.ReadOnly = IsWindows();
            logsCheckTreeView.Enabled = IsWindows();
            logsCheckTreeView.Visible = IsWindows();

            // the custom log panel
            btnAddCustom.Enabled = IsWindows();
            btnAddCustom.Visible = IsWindows();
        }

        /// <summary>
        /// The dialog opens with the current formats. On Cancel the text is kept; on OK a changed
        /// text fires TextChanged and so LogChanged.
        /// </summary>
        private void bntSelectLogFormats_Click(object sender, EventArgs e)
        {
            DlgSelectLogFormat formater = new DlgSelectLogFormat();
            formater.Formats = Utils.StringToStringArray(txtLogFormats.Text);
            if (formater.ShowDialog() == DialogResult.OK)
            {
                txtLogFormats.Text = Utils.StringArrayToString(formater.Formats);
            }
        }

        #region component designer generated code
		/// <summary>
		/// imageList was created with components as its container, so it is disposed through
		/// components here.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The designer adds the conditions page and then the logs page to the end of wizard.Pages;
		/// NewWindowsRuleWizard_Load reorders them. txtLogNames starts read-only and
		/// queryRestrictionsEditor.ConditionsList starts as null.
		/// </summary>
		private void InitializeComponent()
		{
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewRuleWizard));
            this.wizardPageLogs = new CommonUtils.Wizard.WizardPage();
            this.label1 = new System.Windows.Forms.Label();
            this.txtLogNames = new System.Windows.Forms.TextBox();
            this.bntSelectLogFormats = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.txtLogFormats = new System.Windows.Forms.TextBox();
            this.logsCheckTreeView = new CommonUtils.LogsCheckTreeView();
            this.btnAddCustom = new System.Windows.Forms.Button();
            this.header2 = new CommonUtils.Wizard.Header();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.wizardPageConditions = new CommonUtils.Wizard.WizardPage();
            this.queryRestrictionsEditor = new CommonUtils.Reporter.QueryRestrictionsEditor();
            this.header3 = new CommonUtils.Wizard.Header();
            this.wizard.SuspendLayout();
            this.wizardPageWelcome.SuspendLayout();
            this.wizardPageLogs.SuspendLayout();
            this.wizardPageConditions.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizard
            // 
            this.wizard.Controls.Add(this.wizardPageConditions);
            this.wizard.Controls.Add(this.wizardPageLogs);
            this.wizard.Pages.AddRange(new CommonUtils.Wizard.WizardPage[] {
            this.wizardPageConditions,
            this.wizardPageLogs});
            this.wizard.Controls.SetChildIndex(this.wizardPageWelcome, 0);
            this.wizard.Controls.SetChildIndex(this.wizardPageEventOccurance, 0);
            this.wizard.Controls.SetChildIndex(this.wizardPageActions, 0);
            this.wizard.Controls.SetChildIndex(this.wizardPageFinish, 0);
            this.wizard.Controls.SetChildIndex(this.wizardPageLogs, 0);
            this.wizard.Controls.SetChildIndex(this.wizardPageConditions, 0);
            // 
            // wizardPageActions
            // 
            this.wizardPageActions.ShowFromNext += new System.EventHandler(this.wizardPageActions_ShowFromNext);
            // 
            // wizardPageLogs
            // 
            this.wizardPageLogs.Controls.Add(this.label1);
            this.wizardPageLogs.Controls.Add(this.txtLogNames);
            this.wizardPageLogs.Controls.Add(this.bntSelectLogFormats);
            this.wizardPageLogs.Controls.Add(this.label4);
            this.wizardPageLogs.Controls.Add(this.txtLogFormats);
            this.wizardPageLogs.Controls.Add(this.logsCheckTreeView);
            this.wizardPageLogs.Controls.Add(this.btnAddCustom);
            this.wizardPageLogs.Controls.Add(this.header2);
            resources.ApplyResources(this.wizardPageLogs, "wizardPageLogs");
            this.wizardPageLogs.IsFinishPage = false;
            this.wizardPageLogs.Name = "wizardPageLogs";
            this.wizardPageLogs.CloseFromNext += new CommonUtils.Wizard.PageEventHandler(this.wizardPageLogs_CloseFromNext);
            this.wizardPageLogs.ShowFromNext += new System.EventHandler(this.wizardPageLogs_ShowFromNext);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // txtLogNames
            // 
            resources.ApplyResources(this.txtLogNames, "txtLogNames");
            this.txtLogNames.Name = "txtLogNames";
            this.txtLogNames.ReadOnly = true;
            // 
            // bntSelectLogFormats
            // 
            resources.ApplyResources(this.bntSelectLogFormats, "bntSelectLogFormats");
            this.bntSelectLogFormats.Name = "bntSelectLogFormats";
            this.bntSelectLogFormats.UseVisualStyleBackColor = true;
            this.bntSelectLogFormats.Click += new System.EventHandler(this.bntSelectLogFormats_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // txtLogFormats
            // 
            resources.ApplyResources(this.txtLogFormats, "txtLogFormats");
            this.txtLogFormats.Name = "txtLogFormats";
            this.txtLogFormats.ReadOnly = true;
            this.txtLogFormats.TextChanged += new System.EventHandler(this.LogChanged);
            // 
            // logsCheckTreeView
            // 
            this.logsCheckTreeView.CheckedLogs = ((System.Collections.Generic.List<string>)(resources.GetObject("logsCheckTreeView.CheckedLogs")));
            this.logsCheckTreeView.CheckedLogsIds = ((System.Collections.Generic.List<System.Guid>)(resources.GetObject("logsCheckTreeView.CheckedLogsIds")));
            this.logsCheckTreeView.IsVirtualLogChecked = false;
            resources.ApplyResources(this.logsCheckTreeView, "logsCheckTreeView");
            this.logsCheckTreeView.Name = "logsCheckTreeView";
            this.logsCheckTreeView.ShowContextMenu = true;
            this.logsCheckTreeView.ShowVirtualLogs = false;
            this.logsCheckTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.logsCheckTreeView_AfterCheck);
            // 
            // btnAddCustom
            // 
            resources.ApplyResources(this.btnAddCustom, "btnAddCustom");
            this.btnAddCustom.Name = "btnAddCustom";
            this.btnAddCustom.UseVisualStyleBackColor = true;
            this.btnAddCustom.Click += new System.EventHandler(this.btnAddCustom_Click);
            // 
            // header2
            // 
            this.header2.BackColor = System.Drawing.SystemColors.Control;
            this.header2.CausesValidation = false;
            resources.ApplyResources(this.header2, "header2");
            this.header2.Image = global::ScanningProfiles.Properties.Resources.ieframe48;
            this.header2.Name = "header2";
            this.header2.TabStop = false;
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "EventLog16.ico");
            this.imageList.Images.SetKeyName(1, "Error.ico");
            this.imageList.Images.SetKeyName(2, "Warning.ico");
            this.imageList.Images.SetKeyName(3, "Information.ico");
            this.imageList.Images.SetKeyName(4, "SuccessAudit.ico");
            this.imageList.Images.SetKeyName(5, "FailureAudit.ico");
            // 
            // wizardPageConditions
            // 
            this.wizardPageConditions.Controls.Add(this.queryRestrictionsEditor);
            this.wizardPageConditions.Controls.Add(this.header3);
            resources.ApplyResources(this.wizardPageConditions, "wizardPageConditions");
            this.wizardPageConditions.IsFinishPage = false;
            this.wizardPageConditions.Name = "wizardPageConditions";
            this.wizardPageConditions.CloseFromNext += new CommonUtils.Wizard.PageEventHandler(this.wizardPageConditions_CloseFromNext);
            this.wizardPageConditions.ShowFromNext += new System.EventHandler(this.wizardPageConditions_ShowFromNext);
            // 
            // queryRestrictionsEditor
            // 
            this.queryRestrictionsEditor.ConditionsList = null;
            this.queryRestrictionsEditor.IsChanged = false;
            resources.ApplyResources(this.queryRestrictionsEditor, "queryRestrictionsEditor");
            this.queryRestrictionsEditor.Name = "queryRestrictionsEditor";
            // 
            // header3
            // 
            this.header3.BackColor = System.Drawing.SystemColors.Control;
            this.header3.CausesValidation = false;
            resources.ApplyResources(this.header3, "header3");
            this.header3.Image = global::ScanningProfiles.Properties.Resources.ieframe48;
            this.header3.Name = "header3";
            this.header3.TabStop = false;
            // 
            // NewRuleWizard
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "NewRuleWizard";
            this.Load += new System.EventHandler(this.NewWindowsRuleWizard_Load);
            this.wizard.ResumeLayout(false);
            this.wizardPageWelcome.ResumeLayout(false);
            this.wizardPageWelcome.PerformLayout();
            this.wizardPageLogs.ResumeLayout(false);
            this.wizardPageLogs.PerformLayout();
            this.wizardPageConditions.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
	}
}
