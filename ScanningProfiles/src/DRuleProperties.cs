/*
 * Edits one rule's log formats, log names and filter conditions inside a base property dialog that
 * also supplies the general, action and threshold tabs. On Load it orders the tabs and fills the
 * conditions editor from Rule.Filter, while the logs page is filled only when the logs tree raises
 * AfterLoading. The ValidateData and SaveData handlers copy the text boxes and the conditions list
 * back into Rule. When the format text is exactly "windows", the logs tree and the add-custom
 * button are shown and log names follow the checked tree nodes; otherwise the names box is
 * editable. Help settings are read lazily from an XML file in the data folder.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CommonUtils.PropertyPage;
using CommonUtils.Reporter;
using selmcrmi;
using selmcrmi.DbStructure;
using selmcrmi.FilteringConfig;
using CommonUtils;
using ConfigCustomLogs;
using ScanningProfiles.PropertyPages;
#endregion

namespace ScanningProfiles
{
    /// <summary>
    /// Dialog to configure a windows rule
    /// </summary>
    public class DRuleProperties : DRulePropertiesBase
    {
        private System.Windows.Forms.TabPage tabPageConditions;
        private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader5;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.TabPage tabPageLogs;
        private CommonUtils.LogsCheckTreeView logsCheckTreeView;
        private System.Windows.Forms.Button btnAddCustom;
        private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader4;
        private System.Windows.Forms.Label label3;
        private CommonUtils.Reporter.QueryRestrictionsEditor queryRestrictionsEditor;
        private Button bntSelectLogFormats;
        private Label label4;
        private TextBox txtLogFormats;
        private Label label6;
        private TextBox txtLogNames;
        /// <summary>
        /// Cast to LogType in btnAddCustom_Click, so a new custom log's index is placed above the
        /// highest index of this type as well as of LogType.Custom.
        /// </summary>
        private const int extendedLogsType = 8;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Filled by LoadHelpTopics; passed to LaunchHelp when help is opened.
        /// </summary>
        private string topicId = "";
        /// <summary>
        /// Stays empty until LoadHelpTopics succeeds, and OpenHelp uses that emptiness to decide
        /// whether to load.
        /// </summary>
        private string helpFile = "";
        private bool customLogAdded = false;
        public DRuleProperties(): base()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets a value indicating whether has mandatory format.
        /// </summary>
        public bool HasMandatoryFormat { get; set; }

        /// <summary>
        /// Sets the mandatory log format.
        /// </summary>
        /// <param name="format">The format.</param>
        public void SetMandatoryFormat(string format)
        {
            // The flag stops LoadLogsPage from overwriting this format with Rule.LogFormats, and
            // disabling the button stops the user from changing it.
            HasMandatoryFormat = true;
            this.txtLogFormats.Text = format;
            this.bntSelectLogFormats.Enabled = false;
        }

        /// <summary>
        /// Resets the status of the Mandatory log format.
        /// </summary>
        public void ResetMandatoryFormat()
        {
            // The format text is left as it is; it is replaced from Rule only on the next
            // LoadLogsPage.
            HasMandatoryFormat = false;
            this.bntSelectLogFormats.Enabled = true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether custom log has been added.
        /// </summary>
        /// <value>
        /// <c>true</c> if added; otherwise, <c>false</c>.
        /// </value>
        public bool CustomLogAdded
        {
            get { return customLogAdded; }
            set { customLogAdded = value; }
        }    


        #region Event Handlers
        private void DWindowsRuleProperties_Load(object sender, EventArgs e)
        {		                    
            // The logs page is not loaded here but in logsCheckTreeView_AfterLoading, once the
            // tree reports it has loaded.
            LoadTabPages();
            LoadConditionsPage();
            
            // Filling the controls can fire ValueChanged, which sets IsDirty, so an existing rule
            // is reset to clean while a new rule keeps its dirty state.
            if (!IsNew)
                IsDirty = false;

            CustomLogAdded = false;
            
        }

        private void LoadLogsPage()
        {
            // Skipped when SetMandatoryFormat was called, so the mandatory format is kept.
            if (!HasMandatoryFormat)
                this.txtLogFormats.Text = Utils.StringArrayToString(Rule.LogFormats);

            this.txtLogNames.Text = Utils.StringArrayToString(Rule.LogNames);

            // Every IsWindows call below reads the format text set above, so that text must be
            // assigned first.
            this.logsCheckTreeView.Enabled = IsWindows();
            this.logsCheckTreeView.Visible = IsWindows();
            this.btnAddCustom.Enabled = IsWindows();
            this.btnAddCustom.Visible = IsWindows();
            // For windows the names come from the tree, so the box is read-only; for other formats
            // the user types them.
            this.txtLogNames.ReadOnly = IsWindows();

            if (IsWindows())
            {
                logsCheckTreeView.CheckedLogs = Rule.LogNames;
            }
        }

        private void LoadConditionsPage()
        {
            // Cleared first so that reloading replaces the conditions instead of appending
            // duplicates.
            queryRestrictionsEditor.ConditionsList.Clear();
            queryRestrictionsEditor.ConditionsList.AddRange(Rule.Filter.Lines);
            queryRestrictionsEditor.RefreshConditions();
        }

        private void LoadTabPages()
        {
            // Clear
            tabProperties.TabPages.Clear();						
            // 1. General                         
            tabProperties.TabPages.Add(this.tabPageGeneral);
            // 2. Logs
            tabProperties.TabPages.Add(this.tabPageLogs);
            // 3. Conditions
            tabProperties.TabPages.Add(this.tabPageConditions);
            // 4. Actions and notifications
            tabProperties.TabPages.Add(this.tabPageAction);
            // 5. Threshold
            tabProperties.TabPages.Add(this.tabPageThreshold);
        }

        private bool DWindowsRuleProperties_ValidateData()
        {
            // The operands short-circuit, so the no-filters prompt in ValidateConditionsPage
            // appears only when isValid from the base and the logs page both pass.
            if (isValid == true && ValidateLogsPage() == true && ValidateConditionsPage() == true)
            {                
                return true;
            }

            return false;
        }

        private void DWindowsRuleProperties_SaveData(bool isNew, PropertyPageBase sender)
        {
            SaveLogsPage();
            SaveConditionsPage();            
        }

        private bool ValidateLogsPage()
        {
            // Accepts every state of the logs page, including one with no log checked.
            return true;
        }

        /// <summary>
        /// Validates the conditions page.
        /// </summary>
        public bool ValidateConditionsPage()
        {
            // An empty list does not fail by itself; the user is asked, OK accepts a rule with no
            // filters and Cancel fails validation.
            if (queryRestrictionsEditor.ConditionsList.Count == 0)
            {
                if (MessageBox.Show(Properties.Resources.NoFiltersConfigured, Properties.Resources.RuleDefinition, MessageBoxButtons.OKCancel) != DialogResult.OK)
                    return false;
            }

            return true;
        }

        private void SaveLogsPage()
        {

            // Rule gets whatever the boxes show, so for windows the names are those written by
            // logsCheckTreeView_AfterCheck.
            Rule.LogFormats = Utils.StringToStringArray(this.txtLogFormats.Text);

            Rule.LogNames = Utils.StringToStringArray(this.txtLogNames.Text);          
            
        }

        private void SaveConditionsPage()
        {
            // Mirror of LoadConditionsPage: the rule's lines are replaced by the editor's list,
            // not merged with it.
            Rule.Filter.Lines.Clear();
            Rule.Filter.Lines.AddRange(queryRestrictionsEditor.ConditionsList);
        }

        #endregion

        private bool IsWindows()
        {
            // Compared against the whole text and case-sensitively, so "Windows" or a list of
            // several formats counts as not windows.
            return this.txtLogFormats.Text == "windows";
        }

        private bool NoLogIsSelected()
        {
            if (!IsWindows()) return false;
            // Returns false for non-windows formats, because there the tree is hidden and its
            // checks do not apply.
            return logsCheckTreeView.CheckedLogsIds.Count == 0;
        }

        private int GetSelectedCount()
        {
            return logsCheckTreeView.CheckedLogsIds.Count;
        }

        /// <summary>
        /// Keeps the names box in step with the tree, so SaveLogsPage stores the checked logs.
        /// </summary>
        private void logsCheckTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Set this to true to force a refresh
            ((System.Windows.Forms.Control)this.logsCheckTreeView).Tag = (true);

            this.txtLogNames.Text = Utils.StringArrayToString(logsCheckTreeView.CheckedLogs);

            // PropertiesChange comes from the base dialog and reports the edit there.
            PropertiesChange(sender, null);
        }

        #region Event Handlers

        private void logsCheckTreeView_AfterLoading(object sender, EventArgs e)
        {
            LoadLogsPage();
        }

        /// <summary>
        /// Shared by both text boxes and the conditions editor; since the format text may have
        /// changed, the tree and the button are shown or hidden again.
        /// </summary>
        private void ValueChanged(object sender, EventArgs e)
        {
            IsDirty = true;
            this.logsCheckTreeView.Enabled = IsWindows();
            this.logsCheckTreeView.Visible = IsWindows();
            this.btnAddCustom.Enabled = IsWindows();
            this.btnAddCustom.Visible = IsWindows();
        }

        private void lvEventTypes_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            ValueChanged(sender, null);
        }


        #endregion

        
        /// <summary>
        /// Registers a new custom log so it appears in the tree and can be checked for this rule.
        /// </summary>
        private void btnAddCustom_Click(object sender, EventArgs e)
        {            
            DNewCustomLog dlg = new DNewCustomLog();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Create the new type
                LogTableInfo logTableInfo = new LogTableInfo();
                logTableInfo.DisplayString = "";
                logTableInfo.LogName = dlg.LogName;
                logTableInfo.Type = LogType.Custom;                
                logTableInfo.TableName = "CUSTOM_LOGS";
                // New index is one above the larger of the two types' highest indexes, e.g. custom
                // max 3 and type 8 max 5 give index 6.
                logTableInfo.Index = Math.Max(DbStructureInfo.GetMaxIndexForType(logTableInfo.Type), DbStructureInfo.GetMaxIndexForType(((LogType)extendedLogsType))) + 1;
                // Both registrations happen before RefreshTree, so the refreshed tree can show the
                // new log.
                DbStructureInfo.AddLogTableInfo(logTableInfo);
                CustomLogsFilters.AddCustomLogFilter(logTableInfo.LogName);

                logsCheckTreeView.RefreshTree();
                // Lets the caller see that a custom log was created; Load clears it on each
                // opening.
                CustomLogAdded = true;
                EventsManagerAudit.Audit.LogInfoDB(EventsManagerAudit.AuditObject.OBJECT, string.Format(Properties.Resources.AuditCreateCustomLog, logTableInfo.LogName));
            }
        }


        private void LoadHelpTopics()
        {
            GlobalConfig config = new GlobalConfig();
            // Read from the data folder, while the help file path in it is appended to HomeFolder.
            string helpTopicsConfigFile = config.DataFolder + "\\toolcfg_helpTopics.xml";
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();

            try
            {
                xmlDoc.Load(helpTopicsConfigFile);
                helpFile = config.HomeFolder + GetHelpTopicValue(xmlDoc, "HelpFile");
                topicId = GetHelpTopicValue(xmlDoc, "EventsRefersAdminId");
                               
            }
            catch (Exception ex)
            {
                // If the file cannot be loaded, helpFile stays empty, so the next OpenHelp tries
                // again.
                LANDETROLog.LogError(ex.Message);
            }
        }

        private string GetHelpTopicValue(System.Xml.XmlDocument xmlDoc, string name)
        {
            System.Xml.XmlNode docNode;
            // A missing element yields an empty string rather than an error.
            docNode = xmlDoc.SelectSingleNode("/HelpTopics/" + name);
            if (docNode != null)
            {
                return docNode.InnerText;
            }
            return "";
        }

        private void LaunchHelp(string topicId)
        {
            // A topic id that parses as Int32 opens by TopicId; any other text is passed to
            // ShowHelp as a keyword.
            Int32 topicNumber = 0;
            bool isInt32 = true;
            try
            {
                topicNumber = Convert.ToInt32(topicId);
            }
            catch
            {
                isInt32 = false;
            }
            if (isInt32)
            {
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
                // Settings are loaded only once, on the first request, and every exception from
                // loading or showing help is ignored.
                if (string.IsNullOrEmpty(helpFile))
                    LoadHelpTopics();
                LaunchHelp(topicId);
            }
            catch { }
        }

        private void cbBoxEvRefAdmin_SelectedIndexChanged(object sender, EventArgs e)
        {
            IsDirty = true;
        }

        private void lnkTellMeMore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OpenHelp();
        }

        #region Component Designer generated code
        /// <summary>
        /// Called from the constructor to initialize the component
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DRuleProperties));
            this.label3 = new System.Windows.Forms.Label();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.tabPageConditions = new System.Windows.Forms.TabPage();
            this.queryRestrictionsEditor = new CommonUtils.Reporter.QueryRestrictionsEditor();
            this.propertyPageHeader5 = new CommonUtils.PropertyPage.PropertyPageHeader();
            this.propertyPageHeader4 = new CommonUtils.PropertyPage.PropertyPageHeader();
            this.btnAddCustom = new System.Windows.Forms.Button();
            this.logsCheckTreeView = new CommonUtils.LogsCheckTreeView();
            this.tabPageLogs = new System.Windows.Forms.TabPage();
            this.label6 = new System.Windows.Forms.Label();
            this.txtLogNames = new System.Windows.Forms.TextBox();
            this.bntSelectLogFormats = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.txtLogFormats = new System.Windows.Forms.TextBox();
            this.tabProperties.SuspendLayout();
            this.tabPageConditions.SuspendLayout();
            this.tabPageLogs.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabProperties
            // 
            this.tabProperties.Controls.Add(this.tabPageLogs);
            this.tabProperties.Controls.Add(this.tabPageConditions);
            this.tabProperties.Controls.SetChildIndex(this.tabPageConditions, 0);
            this.tabProperties.Controls.SetChildIndex(this.tabPageLogs, 0);
            this.tabProperties.Controls.SetChildIndex(this.tabPageThreshold, 0);
            this.tabProperties.Controls.SetChildIndex(this.tabPageAction, 0);
            this.tabProperties.Controls.SetChildIndex(this.tabPageGeneral, 0);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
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
            // tabPageConditions
            // 
            this.tabPageConditions.Controls.Add(this.queryRestrictionsEditor);
            this.tabPageConditions.Controls.Add(this.propertyPageHeader5);
            resources.ApplyResources(this.tabPageConditions, "tabPageConditions");
            this.tabPageConditions.Name = "tabPageConditions";
            this.tabPageConditions.UseVisualStyleBackColor = true;
            // 
            // queryRestrictionsEditor
            // 
            this.queryRestrictionsEditor.ConditionsList = null;
            this.queryRestrictionsEditor.IsChanged = false;
            resources.ApplyResources(this.queryRestrictionsEditor, "queryRestrictionsEditor");
            this.queryRestrictionsEditor.Name = "queryRestrictionsEditor";
            this.queryRestrictionsEditor.DataChanged += new System.EventHandler(this.ValueChanged);
            // 
            // propertyPageHeader5
            // 
            resources.ApplyResources(this.propertyPageHeader5, "propertyPageHeader5");
            this.propertyPageHeader5.Image = global::ScanningProfiles.Properties.Resources.profile32;
            this.propertyPageHeader5.Name = "propertyPageHeader5";
            this.propertyPageHeader5.TabStop = false;
            // 
            // propertyPageHeader4
            // 
            resources.ApplyResources(this.propertyPageHeader4, "propertyPageHeader4");
            this.propertyPageHeader4.Image = global::ScanningProfiles.Properties.Resources.profile32;
            this.propertyPageHeader4.Name = "propertyPageHeader4";
            this.propertyPageHeader4.TabStop = false;
            // 
            // btnAddCustom
            // 
            resources.ApplyResources(this.btnAddCustom, "btnAddCustom");
            this.btnAddCustom.Name = "btnAddCustom";
            this.btnAddCustom.UseVisualStyleBackColor = true;
            this.btnAddCustom.Click += new System.EventHandler(this.btnAddCustom_Click);
            // 
            // logsCheckTreeView
            // 
            this.logsCheckTreeView.CheckedLogs = ((System.Collections.Generic.List<string>)(resources.GetObject("logsCheckTreeView.CheckedLogs")));
            this.logsCheckTreeView.CheckedLogsIds = ((System.Collections.Generic.List<System.Guid>)(resources.GetObject("logsCheckTreeView.CheckedLogsIds")));
            this.logsCheckTreeView.IsVirtualLogChecked = false;
            resources.ApplyResources(this.logsCheckTreeView, "logsCheckTreeView");
            this.logsCheckTreeView.Name = "logsCheckTreeView";
            this.logsCheckTreeView.ShowContextMenu = false;
            this.logsCheckTreeView.ShowVirtualLogs = false;
            this.logsCheckTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.logsCheckTreeView_AfterCheck);
            this.logsCheckTreeView.AfterLoading += new System.EventHandler(this.logsCheckTreeView_AfterLoading);
            // 
            // tabPageLogs
            // 
            this.tabPageLogs.Controls.Add(this.label6);
            this.tabPageLogs.Controls.Add(this.txtLogNames);
            this.tabPageLogs.Controls.Add(this.bntSelectLogFormats);
            this.tabPageLogs.Controls.Add(this.label4);
            this.tabPageLogs.Controls.Add(this.txtLogFormats);
            this.tabPageLogs.Controls.Add(this.logsCheckTreeView);
            this.tabPageLogs.Controls.Add(this.btnAddCustom);
            this.tabPageLogs.Controls.Add(this.propertyPageHeader4);
            resources.ApplyResources(this.tabPageLogs, "tabPageLogs");
            this.tabPageLogs.Name = "tabPageLogs";
            this.tabPageLogs.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // txtLogNames
            // 
            resources.ApplyResources(this.txtLogNames, "txtLogNames");
            this.txtLogNames.Name = "txtLogNames";
            this.txtLogNames.ReadOnly = true;
            this.txtLogNames.TextChanged += new System.EventHandler(this.ValueChanged);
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
            this.txtLogFormats.TextChanged += new System.EventHandler(this.ValueChanged);
            // 
            // DWindowsRuleProperties
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "DWindowsRuleProperties";
            this.SaveData += new CommonUtils.PropertyPage.PropertyPageBase.SaveDataDelegate(this.DWindowsRuleProperties_SaveData);
            this.ValidateData += new CommonUtils.PropertyPage.PropertyPageBase.ValidateDataDelegate(this.DWindowsRuleProperties_ValidateData);
            this.Load += new System.EventHandler(this.DWindowsRuleProperties_Load);
            this.tabProperties.ResumeLayout(false);
            this.tabPageConditions.ResumeLayout(false);
            this.tabPageLogs.ResumeLayout(false);
            this.tabPageLogs.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The dialog starts from the current formats; on OK the new text also fires ValueChanged,
        /// which updates the tree and button visibility.
        /// </summary>
        private void bntSelectLogFormats_Click(object sender, EventArgs e)
        {
            DlgSelectLogFormat dlg = new DlgSelectLogFormat();
            dlg.Formats = Utils.StringToStringArray(this.txtLogFormats.Text);            

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                this.txtLogFormats.Text = Utils.StringArrayToString(dlg.Formats);
                IsDirty = true;
            }
        }

        /// <summary>
        /// Releases the unmanaged resources used by the control and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">Release managed and unmanaged resources. false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds the ImageList created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
