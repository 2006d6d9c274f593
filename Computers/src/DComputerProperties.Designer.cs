using Computers.UserControls;

namespace Computers
{
	partial class DComputerProperties
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DComputerProperties));
			this.tabPageProfiles = new System.Windows.Forms.TabPage();
			this.chkWriteExtTags = new System.Windows.Forms.CheckBox();
			this.chkDeleteWin = new System.Windows.Forms.CheckBox();
			this.lblWindowsVistaSettings = new System.Windows.Forms.LinkLabel();
			this.label2 = new System.Windows.Forms.Label();
			this.lblWinPostProcessing = new System.Windows.Forms.Label();
			this.btnRemoveEvtLog = new System.Windows.Forms.Button();
			this.btnAddEvtLog = new System.Windows.Forms.Button();
			this.rbProcessWin = new System.Windows.Forms.RadioButton();
			this.rbArchiveAllWin = new System.Windows.Forms.RadioButton();
			this.profilesTreeWin = new Computers.UserControls.ProfilesTree();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.imageListStates = new System.Windows.Forms.ImageList(this.components);
			this.lvEventLogs = new System.Windows.Forms.ListView();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.lblSelectLogs = new System.Windows.Forms.Label();
			this.chkInheritEventLogs = new System.Windows.Forms.CheckBox();
			this.propertyPageHeader1 = new CommonUtils.PropertyPage.PropertyPageHeader();
			this.tabPageCredentials = new System.Windows.Forms.TabPage();
			this.edLogonPassword = new System.Windows.Forms.TextBox();
			this.edLogonUserName = new System.Windows.Forms.TextBox();
			this.lblLogonPassword = new System.Windows.Forms.Label();
			this.lblLogonUserName = new System.Windows.Forms.Label();
			this.chkLogonCredentials = new System.Windows.Forms.CheckBox();
			this.lblLogonTopDescr = new System.Windows.Forms.Label();
			this.chkInheritCredentials = new System.Windows.Forms.CheckBox();
			this.propertyPageHeader2 = new CommonUtils.PropertyPage.PropertyPageHeader();
			this.tabPageFolders = new System.Windows.Forms.TabPage();
			this.panelW3C = new System.Windows.Forms.Panel();
			this.llTelMeMoreTxt = new System.Windows.Forms.LinkLabel();
			this.w3cParsingSchema = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.chkProcessSubDirs = new System.Windows.Forms.CheckBox();
			this.chkInheritW3CLogs = new System.Windows.Forms.CheckBox();
			this.lblSelectW3CFolders = new System.Windows.Forms.Label();
			this.lvFolders = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.contextMenuStripW3C = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.chkDeleteW3C = new System.Windows.Forms.CheckBox();
			this.rbArchiveW3C = new System.Windows.Forms.RadioButton();
			this.rbProcessW3C = new System.Windows.Forms.RadioButton();
			this.profilesTreeW3C = new Computers.UserControls.ProfilesTree();
			this.lblW3CPostProcessing = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.featureDisabledW3C = new CommonUtils.PropertyPage.FeatureDisabled();
			this.propertyPageHeader3 = new CommonUtils.PropertyPage.PropertyPageHeader();
			this.tabPageSyslog = new System.Windows.Forms.TabPage();
			this.panelSyslog = new System.Windows.Forms.Panel();
			this.llTellMeMoreSys = new System.Windows.Forms.LinkLabel();
			this.syslogParsingSchema = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.btnAdvanced = new System.Windows.Forms.Button();
			this.chkInheritSyslog = new System.Windows.Forms.CheckBox();
			this.profilesTreeSyslog = new Computers.UserControls.ProfilesTree();
			this.lblSyslogEnable = new System.Windows.Forms.Label();
			this.chkEnableSyslog = new System.Windows.Forms.CheckBox();
			this.rbArchiveSyslog = new System.Windows.Forms.RadioButton();
			this.rbProcessSyslog = new System.Windows.Forms.RadioButton();
			this.lblSyslogPostProcessing = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.featureDisabledSyslog = new CommonUtils.PropertyPage.FeatureDisabled();
			this.propertyPageHeader4 = new CommonUtils.PropertyPage.PropertyPageHeader();
			this.tabPageSNMPTraps = new System.Windows.Forms.TabPage();
			this.panelSNMPTraps = new System.Windows.Forms.Panel();
			this.lblSnmpPassword = new System.Windows.Forms.Label();
			this.chkDecryptSnmpMessages = new System.Windows.Forms.CheckBox();
			this.edSnmpPassword = new System.Windows.Forms.TextBox();
			this.chkInheritSNMPTraps = new System.Windows.Forms.CheckBox();
			this.profilesTreeSNMPTraps = new Computers.UserControls.ProfilesTree();
			this.lblSNMPTrapsEnable = new System.Windows.Forms.Label();
			this.chkEnableSNMPTraps = new System.Windows.Forms.CheckBox();
			this.rbArchiveSNMPTraps = new System.Windows.Forms.RadioButton();
			this.rbProcessSNMPTraps = new System.Windows.Forms.RadioButton();
			this.lblSNMPTrapsPostProcessing = new System.Windows.Forms.Label();
			this.label19 = new System.Windows.Forms.Label();
			this.propertyPageHeader8 = new CommonUtils.PropertyPage.PropertyPageHeader();
			this.backgroundWorkerCheckOS = new System.ComponentModel.BackgroundWorker();
			this.tabPageLicType = new System.Windows.Forms.TabPage();
			this.label4 = new System.Windows.Forms.Label();
			this.edDescription = new System.Windows.Forms.TextBox();
			this.noteControl1 = new CommonUtils.PropertyPage.NoteControl();
			this.pnlSourceType = new System.Windows.Forms.Panel();
			this.lblSvrLic = new System.Windows.Forms.Label();
			this.lblWksLic = new System.Windows.Forms.Label();
			this.rbWks = new System.Windows.Forms.RadioButton();
			this.chkInheritEvSourceType = new System.Windows.Forms.CheckBox();
			this.rbServer = new System.Windows.Forms.RadioButton();
			this.propertyPageHeader5 = new CommonUtils.PropertyPage.PropertyPageHeader();
			this.tabPageESMAudit = new System.Windows.Forms.TabPage();
			this.label3 = new System.Windows.Forms.Label();
			this.lblAuditDescr = new System.Windows.Forms.Label();
			this.chkAuditThresholdEnabled = new System.Windows.Forms.CheckBox();
			this.numericUpDownAuditThreshold = new System.Windows.Forms.NumericUpDown();
			this.cbBoxAuditThreshold = new System.Windows.Forms.ComboBox();
			this.label22 = new System.Windows.Forms.Label();
			this.label23 = new System.Windows.Forms.Label();
			this.textBoxDescription = new System.Windows.Forms.TextBox();
			this.lnklabelHelpAudit = new System.Windows.Forms.LinkLabel();
			this.chkInheritESMAudit = new System.Windows.Forms.CheckBox();
			this.lblAuditListInfo = new System.Windows.Forms.Label();
			this.lvChecks = new System.Windows.Forms.ListView();
			this.columnHeaderCheckName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderCheckDescr = new System.Windows.Forms.ColumnHeader();
			this.chkBoxESMAudit = new System.Windows.Forms.CheckBox();
			this.propertyPageHeader6 = new CommonUtils.PropertyPage.PropertyPageHeader();
			this.contextMenuStripAudit = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.changeResultsLocationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.localAuditToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.remoteMachineLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tabProperties.SuspendLayout();
			this.tabPageProfiles.SuspendLayout();
			this.tabPageCredentials.SuspendLayout();
			this.tabPageFolders.SuspendLayout();
			this.panelW3C.SuspendLayout();
			this.contextMenuStripW3C.SuspendLayout();
			this.tabPageSyslog.SuspendLayout();
			this.panelSyslog.SuspendLayout();
			this.tabPageSNMPTraps.SuspendLayout();
			this.panelSNMPTraps.SuspendLayout();
			this.tabPageLicType.SuspendLayout();
			this.pnlSourceType.SuspendLayout();
			this.tabPageESMAudit.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownAuditThreshold)).BeginInit();
			this.contextMenuStripAudit.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabProperties
			// 
			resources.ApplyResources(this.tabProperties, "tabProperties");
			this.tabProperties.Controls.Add(this.tabPageCredentials);
			this.tabProperties.Controls.Add(this.tabPageLicType);
			this.tabProperties.Controls.Add(this.tabPageProfiles);
			this.tabProperties.Controls.Add(this.tabPageFolders);
			this.tabProperties.Controls.Add(this.tabPageSyslog);
			this.tabProperties.Controls.Add(this.tabPageSNMPTraps);
			this.tabProperties.Controls.Add(this.tabPageESMAudit);
			this.tabProperties.Multiline = true;
			this.tabProperties.SizeMode = System.Windows.Forms.TabSizeMode.FillToRight;
			// 
			// btnApply
			// 
			resources.ApplyResources(this.btnApply, "btnApply");
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			// 
			// tabPageProfiles
			// 
			this.tabPageProfiles.Controls.Add(this.chkWriteExtTags);
			this.tabPageProfiles.Controls.Add(this.chkDeleteWin);
			this.tabPageProfiles.Controls.Add(this.lblWindowsVistaSettings);
			this.tabPageProfiles.Controls.Add(this.label2);
			this.tabPageProfiles.Controls.Add(this.lblWinPostProcessing);
			this.tabPageProfiles.Controls.Add(this.btnRemoveEvtLog);
			this.tabPageProfiles.Controls.Add(this.btnAddEvtLog);
			this.tabPageProfiles.Controls.Add(this.rbProcessWin);
			this.tabPageProfiles.Controls.Add(this.rbArchiveAllWin);
			this.tabPageProfiles.Controls.Add(this.profilesTreeWin);
			this.tabPageProfiles.Controls.Add(this.lvEventLogs);
			this.tabPageProfiles.Controls.Add(this.lblSelectLogs);
			this.tabPageProfiles.Controls.Add(this.chkInheritEventLogs);
			this.tabPageProfiles.Controls.Add(this.propertyPageHeader1);
			resources.ApplyResources(this.tabPageProfiles, "tabPageProfiles");
			this.tabPageProfiles.Name = "tabPageProfiles";
			this.tabPageProfiles.UseVisualStyleBackColor = true;
			// 
			// chkWriteExtTags
			// 
			resources.ApplyResources(this.chkWriteExtTags, "chkWriteExtTags");
			this.chkWriteExtTags.Name = "chkWriteExtTags";
			this.chkWriteExtTags.UseVisualStyleBackColor = true;
			this.chkWriteExtTags.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// chkDeleteWin
			// 
			resources.ApplyResources(this.chkDeleteWin, "chkDeleteWin");
			this.chkDeleteWin.Name = "chkDeleteWin";
			this.chkDeleteWin.UseVisualStyleBackColor = true;
			this.chkDeleteWin.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// lblWindowsVistaSettings
			// 
			resources.ApplyResources(this.lblWindowsVistaSettings, "lblWindowsVistaSettings");
			this.lblWindowsVistaSettings.LinkColor = System.Drawing.Color.RoyalBlue;
			this.lblWindowsVistaSettings.Name = "lblWindowsVistaSettings";
			this.lblWindowsVistaSettings.TabStop = true;
			this.lblWindowsVistaSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblWindowsVistaSettings_LinkClicked);
			// 
			// label2
			// 
			this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// lblWinPostProcessing
			// 
			resources.ApplyResources(this.lblWinPostProcessing, "lblWinPostProcessing");
			this.lblWinPostProcessing.Name = "lblWinPostProcessing";
			// 
			// btnRemoveEvtLog
			// 
			resources.ApplyResources(this.btnRemoveEvtLog, "btnRemoveEvtLog");
			this.btnRemoveEvtLog.Name = "btnRemoveEvtLog";
			this.btnRemoveEvtLog.UseVisualStyleBackColor = true;
			this.btnRemoveEvtLog.Click += new System.EventHandler(this.btnRemoveEvtLog_Click);
			// 
			// btnAddEvtLog
			// 
			resources.ApplyResources(this.btnAddEvtLog, "btnAddEvtLog");
			this.btnAddEvtLog.Name = "btnAddEvtLog";
			this.btnAddEvtLog.UseVisualStyleBackColor = true;
			this.btnAddEvtLog.Click += new System.EventHandler(this.btnAddEvtLog_Click);
			// 
			// rbProcessWin
			// 
			resources.ApplyResources(this.rbProcessWin, "rbProcessWin");
			this.rbProcessWin.Name = "rbProcessWin";
			this.rbProcessWin.UseVisualStyleBackColor = true;
			this.rbProcessWin.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// rbArchiveAllWin
			// 
			resources.ApplyResources(this.rbArchiveAllWin, "rbArchiveAllWin");
			this.rbArchiveAllWin.Checked = true;
			this.rbArchiveAllWin.Name = "rbArchiveAllWin";
			this.rbArchiveAllWin.TabStop = true;
			this.rbArchiveAllWin.UseVisualStyleBackColor = true;
			this.rbArchiveAllWin.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// profilesTreeWin
			// 
			resources.ApplyResources(this.profilesTreeWin, "profilesTreeWin");
			this.profilesTreeWin.ImageList = this.imageList;
			this.profilesTreeWin.Name = "profilesTreeWin";
			this.profilesTreeWin.ProfilesList = null;
			this.profilesTreeWin.ShowNodeToolTips = true;
			this.profilesTreeWin.StateImageList = this.imageListStates;
			this.profilesTreeWin.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.profilesTree_AfterCheck);
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "");
			this.imageList.Images.SetKeyName(1, "");
			this.imageList.Images.SetKeyName(2, "");
			this.imageList.Images.SetKeyName(3, "");
			this.imageList.Images.SetKeyName(4, "EventLog16.ico");
			this.imageList.Images.SetKeyName(5, "");
			// 
			// imageListStates
			// 
			this.imageListStates.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListStates.ImageStream")));
			this.imageListStates.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListStates.Images.SetKeyName(0, "stateUnchecked.ico");
			this.imageListStates.Images.SetKeyName(1, "stateChecked.ico");
			this.imageListStates.Images.SetKeyName(2, "stateIntermediar.ico");
			// 
			// lvEventLogs
			// 
			this.lvEventLogs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2});
			this.lvEventLogs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			resources.ApplyResources(this.lvEventLogs, "lvEventLogs");
			this.lvEventLogs.Name = "lvEventLogs";
			this.lvEventLogs.SmallImageList = this.imageList;
			this.lvEventLogs.UseCompatibleStateImageBehavior = false;
			this.lvEventLogs.View = System.Windows.Forms.View.Details;
			this.lvEventLogs.SelectedIndexChanged += new System.EventHandler(this.lvEventLogs_SelectedIndexChanged);
			this.lvEventLogs.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvEventLogs_KeyDown);
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// lblSelectLogs
			// 
			resources.ApplyResources(this.lblSelectLogs, "lblSelectLogs");
			this.lblSelectLogs.Name = "lblSelectLogs";
			// 
			// chkInheritEventLogs
			// 
			resources.ApplyResources(this.chkInheritEventLogs, "chkInheritEventLogs");
			this.chkInheritEventLogs.Checked = true;
			this.chkInheritEventLogs.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkInheritEventLogs.Name = "chkInheritEventLogs";
			this.chkInheritEventLogs.UseVisualStyleBackColor = true;
			this.chkInheritEventLogs.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// propertyPageHeader1
			// 
			resources.ApplyResources(this.propertyPageHeader1, "propertyPageHeader1");
			this.propertyPageHeader1.Image = global::Computers.Properties.Resources.EventLog32;
			this.propertyPageHeader1.Name = "propertyPageHeader1";
			this.propertyPageHeader1.TabStop = false;
			// 
			// tabPageCredentials
			// 
			this.tabPageCredentials.Controls.Add(this.edLogonPassword);
			this.tabPageCredentials.Controls.Add(this.edLogonUserName);
			this.tabPageCredentials.Controls.Add(this.lblLogonPassword);
			this.tabPageCredentials.Controls.Add(this.lblLogonUserName);
			this.tabPageCredentials.Controls.Add(this.chkLogonCredentials);
			this.tabPageCredentials.Controls.Add(this.lblLogonTopDescr);
			this.tabPageCredentials.Controls.Add(this.chkInheritCredentials);
			this.tabPageCredentials.Controls.Add(this.propertyPageHeader2);
			resources.ApplyResources(this.tabPageCredentials, "tabPageCredentials");
			this.tabPageCredentials.Name = "tabPageCredentials";
			this.tabPageCredentials.UseVisualStyleBackColor = true;
			// 
			// edLogonPassword
			// 
			resources.ApplyResources(this.edLogonPassword, "edLogonPassword");
			this.edLogonPassword.Name = "edLogonPassword";
			this.edLogonPassword.UseSystemPasswordChar = true;
			this.edLogonPassword.TextChanged += new System.EventHandler(this.edLogonPassword_TextChanged);
			// 
			// edLogonUserName
			// 
			resources.ApplyResources(this.edLogonUserName, "edLogonUserName");
			this.edLogonUserName.Name = "edLogonUserName";
			this.edLogonUserName.TextChanged += new System.EventHandler(this.OnChange);
			// 
			// lblLogonPassword
			// 
			resources.ApplyResources(this.lblLogonPassword, "lblLogonPassword");
			this.lblLogonPassword.Name = "lblLogonPassword";
			// 
			// lblLogonUserName
			// 
			resources.ApplyResources(this.lblLogonUserName, "lblLogonUserName");
			this.lblLogonUserName.Name = "lblLogonUserName";
			// 
			// chkLogonCredentials
			// 
			resources.ApplyResources(this.chkLogonCredentials, "chkLogonCredentials");
			this.chkLogonCredentials.Name = "chkLogonCredentials";
			this.chkLogonCredentials.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// lblLogonTopDescr
			// 
			resources.ApplyResources(this.lblLogonTopDescr, "lblLogonTopDescr");
			this.lblLogonTopDescr.Name = "lblLogonTopDescr";
			// 
			// chkInheritCredentials
			// 
			resources.ApplyResources(this.chkInheritCredentials, "chkInheritCredentials");
			this.chkInheritCredentials.Checked = true;
			this.chkInheritCredentials.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkInheritCredentials.Name = "chkInheritCredentials";
			this.chkInheritCredentials.UseVisualStyleBackColor = true;
			this.chkInheritCredentials.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// propertyPageHeader2
			// 
			resources.ApplyResources(this.propertyPageHeader2, "propertyPageHeader2");
			this.propertyPageHeader2.Image = global::Computers.Properties.Resources.users32;
			this.propertyPageHeader2.Name = "propertyPageHeader2";
			this.propertyPageHeader2.TabStop = false;
			// 
			// tabPageFolders
			// 
			this.tabPageFolders.Controls.Add(this.panelW3C);
			this.tabPageFolders.Controls.Add(this.featureDisabledW3C);
			this.tabPageFolders.Controls.Add(this.propertyPageHeader3);
			resources.ApplyResources(this.tabPageFolders, "tabPageFolders");
			this.tabPageFolders.Name = "tabPageFolders";
			this.tabPageFolders.UseVisualStyleBackColor = true;
			// 
			// panelW3C
			// 
			this.panelW3C.Controls.Add(this.llTelMeMoreTxt);
			this.panelW3C.Controls.Add(this.w3cParsingSchema);
			this.panelW3C.Controls.Add(this.label6);
			this.panelW3C.Controls.Add(this.chkProcessSubDirs);
			this.panelW3C.Controls.Add(this.chkInheritW3CLogs);
			this.panelW3C.Controls.Add(this.lblSelectW3CFolders);
			this.panelW3C.Controls.Add(this.lvFolders);
			this.panelW3C.Controls.Add(this.btnRemove);
			this.panelW3C.Controls.Add(this.btnAdd);
			this.panelW3C.Controls.Add(this.chkDeleteW3C);
			this.panelW3C.Controls.Add(this.rbArchiveW3C);
			this.panelW3C.Controls.Add(this.rbProcessW3C);
			this.panelW3C.Controls.Add(this.profilesTreeW3C);
			this.panelW3C.Controls.Add(this.lblW3CPostProcessing);
			this.panelW3C.Controls.Add(this.label1);
			resources.ApplyResources(this.panelW3C, "panelW3C");
			this.panelW3C.Name = "panelW3C";
			// 
			// llTelMeMoreTxt
			// 
			resources.ApplyResources(this.llTelMeMoreTxt, "llTelMeMoreTxt");
			this.llTelMeMoreTxt.Name = "llTelMeMoreTxt";
			this.llTelMeMoreTxt.TabStop = true;
			this.llTelMeMoreTxt.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llTelMeMoreTxt_LinkClicked);
			// 
			// w3cParsingSchema
			// 
			this.w3cParsingSchema.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.w3cParsingSchema.FormattingEnabled = true;
			resources.ApplyResources(this.w3cParsingSchema, "w3cParsingSchema");
			this.w3cParsingSchema.Name = "w3cParsingSchema";
			this.w3cParsingSchema.SelectedIndexChanged += new System.EventHandler(this.OnChange);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// chkProcessSubDirs
			// 
			resources.ApplyResources(this.chkProcessSubDirs, "chkProcessSubDirs");
			this.chkProcessSubDirs.Name = "chkProcessSubDirs";
			this.chkProcessSubDirs.UseVisualStyleBackColor = true;
			this.chkProcessSubDirs.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// chkInheritW3CLogs
			// 
			resources.ApplyResources(this.chkInheritW3CLogs, "chkInheritW3CLogs");
			this.chkInheritW3CLogs.Checked = true;
			this.chkInheritW3CLogs.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkInheritW3CLogs.Name = "chkInheritW3CLogs";
			this.chkInheritW3CLogs.UseVisualStyleBackColor = true;
			this.chkInheritW3CLogs.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// lblSelectW3CFolders
			// 
			resources.ApplyResources(this.lblSelectW3CFolders, "lblSelectW3CFolders");
			this.lblSelectW3CFolders.Name = "lblSelectW3CFolders";
			// 
			// lvFolders
			// 
			this.lvFolders.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.lvFolders.ContextMenuStrip = this.contextMenuStripW3C;
			this.lvFolders.FullRowSelect = true;
			this.lvFolders.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvFolders.HideSelection = false;
			resources.ApplyResources(this.lvFolders, "lvFolders");
			this.lvFolders.Name = "lvFolders";
			this.lvFolders.ShowItemToolTips = true;
			this.lvFolders.SmallImageList = this.imageList;
			this.lvFolders.UseCompatibleStateImageBehavior = false;
			this.lvFolders.View = System.Windows.Forms.View.Details;
			this.lvFolders.SelectedIndexChanged += new System.EventHandler(this.lvFolders_SelectedIndexChanged);
			this.lvFolders.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lvFolders_MouseDoubleClick);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// contextMenuStripW3C
			// 
			resources.ApplyResources(this.contextMenuStripW3C, "contextMenuStripW3C");
			this.contextMenuStripW3C.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToolStripMenuItem,
            this.editToolStripMenuItem,
            this.removeToolStripMenuItem});
			this.contextMenuStripW3C.Name = "contextMenuStripW3C";
			this.contextMenuStripW3C.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripW3C_Opening);
			// 
			// addToolStripMenuItem
			// 
			this.addToolStripMenuItem.Name = "addToolStripMenuItem";
			resources.ApplyResources(this.addToolStripMenuItem, "addToolStripMenuItem");
			this.addToolStripMenuItem.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			resources.ApplyResources(this.editToolStripMenuItem, "editToolStripMenuItem");
			this.editToolStripMenuItem.Click += new System.EventHandler(this.editToolStripMenuItem_Click);
			// 
			// removeToolStripMenuItem
			// 
			this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
			resources.ApplyResources(this.removeToolStripMenuItem, "removeToolStripMenuItem");
			this.removeToolStripMenuItem.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnRemove
			// 
			resources.ApplyResources(this.btnRemove, "btnRemove");
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.UseVisualStyleBackColor = true;
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnAdd
			// 
			resources.ApplyResources(this.btnAdd, "btnAdd");
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// chkDeleteW3C
			// 
			resources.ApplyResources(this.chkDeleteW3C, "chkDeleteW3C");
			this.chkDeleteW3C.Name = "chkDeleteW3C";
			this.chkDeleteW3C.UseVisualStyleBackColor = true;
			this.chkDeleteW3C.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// rbArchiveW3C
			// 
			resources.ApplyResources(this.rbArchiveW3C, "rbArchiveW3C");
			this.rbArchiveW3C.Checked = true;
			this.rbArchiveW3C.Name = "rbArchiveW3C";
			this.rbArchiveW3C.TabStop = true;
			this.rbArchiveW3C.UseVisualStyleBackColor = true;
			this.rbArchiveW3C.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// rbProcessW3C
			// 
			resources.ApplyResources(this.rbProcessW3C, "rbProcessW3C");
			this.rbProcessW3C.Name = "rbProcessW3C";
			this.rbProcessW3C.UseVisualStyleBackColor = true;
			this.rbProcessW3C.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// profilesTreeW3C
			// 
			resources.ApplyResources(this.profilesTreeW3C, "profilesTreeW3C");
			this.profilesTreeW3C.ImageList = this.imageList;
			this.profilesTreeW3C.Name = "profilesTreeW3C";
			this.profilesTreeW3C.ProfilesList = null;
			this.profilesTreeW3C.ShowNodeToolTips = true;
			this.profilesTreeW3C.StateImageList = this.imageListStates;
			this.profilesTreeW3C.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.profilesTree_AfterCheck);
			// 
			// lblW3CPostProcessing
			// 
			resources.ApplyResources(this.lblW3CPostProcessing, "lblW3CPostProcessing");
			this.lblW3CPostProcessing.Name = "lblW3CPostProcessing";
			// 
			// label1
			// 
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// featureDisabledW3C
			// 
			resources.ApplyResources(this.featureDisabledW3C, "featureDisabledW3C");
			this.featureDisabledW3C.Name = "featureDisabledW3C";
			this.featureDisabledW3C.MoreDetailsLinkClicked += new System.EventHandler(this.featureDisabledW3C_MoreDetailsLinkClicked);
			this.featureDisabledW3C.UpdateLicenseLinkClicked += new System.EventHandler(this.featureDisabledW3C_UpdateLicenseLinkClicked);
			// 
			// propertyPageHeader3
			// 
			resources.ApplyResources(this.propertyPageHeader3, "propertyPageHeader3");
			this.propertyPageHeader3.Image = global::Computers.Properties.Resources.icoFolder;
			this.propertyPageHeader3.Name = "propertyPageHeader3";
			this.propertyPageHeader3.TabStop = false;
			// 
			// tabPageSyslog
			// 
			this.tabPageSyslog.Controls.Add(this.panelSyslog);
			this.tabPageSyslog.Controls.Add(this.featureDisabledSyslog);
			this.tabPageSyslog.Controls.Add(this.propertyPageHeader4);
			resources.ApplyResources(this.tabPageSyslog, "tabPageSyslog");
			this.tabPageSyslog.Name = "tabPageSyslog";
			this.tabPageSyslog.UseVisualStyleBackColor = true;
			// 
			// panelSyslog
			// 
			this.panelSyslog.Controls.Add(this.llTellMeMoreSys);
			this.panelSyslog.Controls.Add(this.syslogParsingSchema);
			this.panelSyslog.Controls.Add(this.label5);
			this.panelSyslog.Controls.Add(this.btnAdvanced);
			this.panelSyslog.Controls.Add(this.chkInheritSyslog);
			this.panelSyslog.Controls.Add(this.profilesTreeSyslog);
			this.panelSyslog.Controls.Add(this.lblSyslogEnable);
			this.panelSyslog.Controls.Add(this.chkEnableSyslog);
			this.panelSyslog.Controls.Add(this.rbArchiveSyslog);
			this.panelSyslog.Controls.Add(this.rbProcessSyslog);
			this.panelSyslog.Controls.Add(this.lblSyslogPostProcessing);
			this.panelSyslog.Controls.Add(this.label10);
			resources.ApplyResources(this.panelSyslog, "panelSyslog");
			this.panelSyslog.Name = "panelSyslog";
			// 
			// llTellMeMoreSys
			// 
			resources.ApplyResources(this.llTellMeMoreSys, "llTellMeMoreSys");
			this.llTellMeMoreSys.Name = "llTellMeMoreSys";
			this.llTellMeMoreSys.TabStop = true;
			this.llTellMeMoreSys.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llTellMeMoreSys_LinkClicked);
			// 
			// syslogParsingSchema
			// 
			this.syslogParsingSchema.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.syslogParsingSchema.FormattingEnabled = true;
			resources.ApplyResources(this.syslogParsingSchema, "syslogParsingSchema");
			this.syslogParsingSchema.Name = "syslogParsingSchema";
			this.syslogParsingSchema.SelectedIndexChanged += new System.EventHandler(this.OnChange);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// btnAdvanced
			// 
			resources.ApplyResources(this.btnAdvanced, "btnAdvanced");
			this.btnAdvanced.Name = "btnAdvanced";
			this.btnAdvanced.UseVisualStyleBackColor = true;
			this.btnAdvanced.Click += new System.EventHandler(this.btnAdvanced_Click);
			// 
			// chkInheritSyslog
			// 
			resources.ApplyResources(this.chkInheritSyslog, "chkInheritSyslog");
			this.chkInheritSyslog.Checked = true;
			this.chkInheritSyslog.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkInheritSyslog.Name = "chkInheritSyslog";
			this.chkInheritSyslog.UseVisualStyleBackColor = true;
			this.chkInheritSyslog.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// profilesTreeSyslog
			// 
			resources.ApplyResources(this.profilesTreeSyslog, "profilesTreeSyslog");
			this.profilesTreeSyslog.ImageList = this.imageList;
			this.profilesTreeSyslog.Name = "profilesTreeSyslog";
			this.profilesTreeSyslog.ProfilesList = null;
			this.profilesTreeSyslog.ShowNodeToolTips = true;
			this.profilesTreeSyslog.StateImageList = this.imageListStates;
			this.profilesTreeSyslog.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.profilesTree_AfterCheck);
			// 
			// lblSyslogEnable
			// 
			this.lblSyslogEnable.AutoEllipsis = true;
			resources.ApplyResources(this.lblSyslogEnable, "lblSyslogEnable");
			this.lblSyslogEnable.Name = "lblSyslogEnable";
			// 
			// chkEnableSyslog
			// 
			resources.ApplyResources(this.chkEnableSyslog, "chkEnableSyslog");
			this.chkEnableSyslog.Name = "chkEnableSyslog";
			this.chkEnableSyslog.UseVisualStyleBackColor = true;
			this.chkEnableSyslog.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// rbArchiveSyslog
			// 
			resources.ApplyResources(this.rbArchiveSyslog, "rbArchiveSyslog");
			this.rbArchiveSyslog.Checked = true;
			this.rbArchiveSyslog.Name = "rbArchiveSyslog";
			this.rbArchiveSyslog.TabStop = true;
			this.rbArchiveSyslog.UseVisualStyleBackColor = true;
			this.rbArchiveSyslog.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// rbProcessSyslog
			// 
			resources.ApplyResources(this.rbProcessSyslog, "rbProcessSyslog");
			this.rbProcessSyslog.Name = "rbProcessSyslog";
			this.rbProcessSyslog.UseVisualStyleBackColor = true;
			this.rbProcessSyslog.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// lblSyslogPostProcessing
			// 
			resources.ApplyResources(this.lblSyslogPostProcessing, "lblSyslogPostProcessing");
			this.lblSyslogPostProcessing.Name = "lblSyslogPostProcessing";
			// 
			// label10
			// 
			this.label10.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// featureDisabledSyslog
			// 
			resources.ApplyResources(this.featureDisabledSyslog, "featureDisabledSyslog");
			this.featureDisabledSyslog.Name = "featureDisabledSyslog";
			this.featureDisabledSyslog.MoreDetailsLinkClicked += new System.EventHandler(this.featureDisabledSyslog_MoreDetailsLinkClicked);
			this.featureDisabledSyslog.UpdateLicenseLinkClicked += new System.EventHandler(this.featureDisabledSyslog_UpdateLicenseLinkClicked);
			// 
			// propertyPageHeader4
			// 
			resources.ApplyResources(this.propertyPageHeader4, "propertyPageHeader4");
			this.propertyPageHeader4.Image = global::Computers.Properties.Resources.syslog32;
			this.propertyPageHeader4.Name = "propertyPageHeader4";
			this.propertyPageHeader4.TabStop = false;
			// 
			// tabPageSNMPTraps
			// 
			this.tabPageSNMPTraps.Controls.Add(this.panelSNMPTraps);
			this.tabPageSNMPTraps.Controls.Add(this.propertyPageHeader8);
			resources.ApplyResources(this.tabPageSNMPTraps, "tabPageSNMPTraps");
			this.tabPageSNMPTraps.Name = "tabPageSNMPTraps";
			this.tabPageSNMPTraps.UseVisualStyleBackColor = true;
			// 
			// panelSNMPTraps
			// 
			this.panelSNMPTraps.Controls.Add(this.lblSnmpPassword);
			this.panelSNMPTraps.Controls.Add(this.chkDecryptSnmpMessages);
			this.panelSNMPTraps.Controls.Add(this.edSnmpPassword);
			this.panelSNMPTraps.Controls.Add(this.chkInheritSNMPTraps);
			this.panelSNMPTraps.Controls.Add(this.profilesTreeSNMPTraps);
			this.panelSNMPTraps.Controls.Add(this.lblSNMPTrapsEnable);
			this.panelSNMPTraps.Controls.Add(this.chkEnableSNMPTraps);
			this.panelSNMPTraps.Controls.Add(this.rbArchiveSNMPTraps);
			this.panelSNMPTraps.Controls.Add(this.rbProcessSNMPTraps);
			this.panelSNMPTraps.Controls.Add(this.lblSNMPTrapsPostProcessing);
			this.panelSNMPTraps.Controls.Add(this.label19);
			resources.ApplyResources(this.panelSNMPTraps, "panelSNMPTraps");
			this.panelSNMPTraps.Name = "panelSNMPTraps";
			// 
			// lblSnmpPassword
			// 
			resources.ApplyResources(this.lblSnmpPassword, "lblSnmpPassword");
			this.lblSnmpPassword.Name = "lblSnmpPassword";
			// 
			// chkDecryptSnmpMessages
			// 
			resources.ApplyResources(this.chkDecryptSnmpMessages, "chkDecryptSnmpMessages");
			this.chkDecryptSnmpMessages.Name = "chkDecryptSnmpMessages";
			this.chkDecryptSnmpMessages.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// edSnmpPassword
			// 
			resources.ApplyResources(this.edSnmpPassword, "edSnmpPassword");
			this.edSnmpPassword.Name = "edSnmpPassword";
			this.edSnmpPassword.UseSystemPasswordChar = true;
			this.edSnmpPassword.TextChanged += new System.EventHandler(this.OnChange);
			// 
			// chkInheritSNMPTraps
			// 
			resources.ApplyResources(this.chkInheritSNMPTraps, "chkInheritSNMPTraps");
			this.chkInheritSNMPTraps.Checked = true;
			this.chkInheritSNMPTraps.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkInheritSNMPTraps.Name = "chkInheritSNMPTraps";
			this.chkInheritSNMPTraps.UseVisualStyleBackColor = true;
			this.chkInheritSNMPTraps.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// profilesTreeSNMPTraps
			// 
			resources.ApplyResources(this.profilesTreeSNMPTraps, "profilesTreeSNMPTraps");
			this.profilesTreeSNMPTraps.ImageList = this.imageList;
			this.profilesTreeSNMPTraps.Name = "profilesTreeSNMPTraps";
			this.profilesTreeSNMPTraps.ProfilesList = null;
			this.profilesTreeSNMPTraps.ShowNodeToolTips = true;
			this.profilesTreeSNMPTraps.StateImageList = this.imageListStates;
			this.profilesTreeSNMPTraps.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.profilesTree_AfterCheck);
			// 
			// lblSNMPTrapsEnable
			// 
			this.lblSNMPTrapsEnable.AutoEllipsis = true;
			resources.ApplyResources(this.lblSNMPTrapsEnable, "lblSNMPTrapsEnable");
			this.lblSNMPTrapsEnable.Name = "lblSNMPTrapsEnable";
			// 
			// chkEnableSNMPTraps
			// 
			resources.ApplyResources(this.chkEnableSNMPTraps, "chkEnableSNMPTraps");
			this.chkEnableSNMPTraps.Name = "chkEnableSNMPTraps";
			this.chkEnableSNMPTraps.UseVisualStyleBackColor = true;
			this.chkEnableSNMPTraps.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// rbArchiveSNMPTraps
			// 
			resources.ApplyResources(this.rbArchiveSNMPTraps, "rbArchiveSNMPTraps");
			this.rbArchiveSNMPTraps.Checked = true;
			this.rbArchiveSNMPTraps.Name = "rbArchiveSNMPTraps";
			this.rbArchiveSNMPTraps.TabStop = true;
			this.rbArchiveSNMPTraps.UseVisualStyleBackColor = true;
			this.rbArchiveSNMPTraps.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// rbProcessSNMPTraps
			// 
			resources.ApplyResources(this.rbProcessSNMPTraps, "rbProcessSNMPTraps");
			this.rbProcessSNMPTraps.Name = "rbProcessSNMPTraps";
			this.rbProcessSNMPTraps.UseVisualStyleBackColor = true;
			this.rbProcessSNMPTraps.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// lblSNMPTrapsPostProcessing
			// 
			resources.ApplyResources(this.lblSNMPTrapsPostProcessing, "lblSNMPTrapsPostProcessing");
			this.lblSNMPTrapsPostProcessing.Name = "lblSNMPTrapsPostProcessing";
			// 
			// label19
			// 
			this.label19.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.label19, "label19");
			this.label19.Name = "label19";
			// 
			// propertyPageHeader8
			// 
			resources.ApplyResources(this.propertyPageHeader8, "propertyPageHeader8");
			this.propertyPageHeader8.Image = global::Computers.Properties.Resources.SNMPTraps;
			this.propertyPageHeader8.Name = "propertyPageHeader8";
			this.propertyPageHeader8.TabStop = false;
			// 
			// backgroundWorkerCheckOS
			// 
			this.backgroundWorkerCheckOS.WorkerSupportsCancellation = true;
			this.backgroundWorkerCheckOS.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerCheckOS_DoWork);
			this.backgroundWorkerCheckOS.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerCheckOS_RunWorkerCompleted);
			// 
			// tabPageLicType
			// 
			this.tabPageLicType.Controls.Add(this.label4);
			this.tabPageLicType.Controls.Add(this.edDescription);
			this.tabPageLicType.Controls.Add(this.noteControl1);
			this.tabPageLicType.Controls.Add(this.pnlSourceType);
			this.tabPageLicType.Controls.Add(this.propertyPageHeader5);
			resources.ApplyResources(this.tabPageLicType, "tabPageLicType");
			this.tabPageLicType.Name = "tabPageLicType";
			this.tabPageLicType.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// edDescription
			// 
			this.edDescription.AcceptsReturn = true;
			resources.ApplyResources(this.edDescription, "edDescription");
			this.edDescription.Name = "edDescription";
			this.edDescription.TextChanged += new System.EventHandler(this.OnChange);
			// 
			// noteControl1
			// 
			this.noteControl1.Image = ((System.Drawing.Image)(resources.GetObject("noteControl1.Image")));
			resources.ApplyResources(this.noteControl1, "noteControl1");
			this.noteControl1.Name = "noteControl1";
			// 
			// pnlSourceType
			// 
			this.pnlSourceType.Controls.Add(this.lblSvrLic);
			this.pnlSourceType.Controls.Add(this.lblWksLic);
			this.pnlSourceType.Controls.Add(this.rbWks);
			this.pnlSourceType.Controls.Add(this.chkInheritEvSourceType);
			this.pnlSourceType.Controls.Add(this.rbServer);
			resources.ApplyResources(this.pnlSourceType, "pnlSourceType");
			this.pnlSourceType.Name = "pnlSourceType";
			// 
			// lblSvrLic
			// 
			resources.ApplyResources(this.lblSvrLic, "lblSvrLic");
			this.lblSvrLic.Name = "lblSvrLic";
			// 
			// lblWksLic
			// 
			resources.ApplyResources(this.lblWksLic, "lblWksLic");
			this.lblWksLic.Name = "lblWksLic";
			// 
			// rbWks
			// 
			resources.ApplyResources(this.rbWks, "rbWks");
			this.rbWks.Name = "rbWks";
			this.rbWks.TabStop = true;
			this.rbWks.UseVisualStyleBackColor = true;
			this.rbWks.CheckedChanged += new System.EventHandler(this.rbServer_CheckedChanged);
			// 
			// chkInheritEvSourceType
			// 
			resources.ApplyResources(this.chkInheritEvSourceType, "chkInheritEvSourceType");
			this.chkInheritEvSourceType.Checked = true;
			this.chkInheritEvSourceType.CheckState = System.Windows.Forms.CheckState.Indeterminate;
			this.chkInheritEvSourceType.Name = "chkInheritEvSourceType";
			this.chkInheritEvSourceType.UseVisualStyleBackColor = true;
			this.chkInheritEvSourceType.CheckedChanged += new System.EventHandler(this.chkInheritEvSourceType_CheckedChanged);
			// 
			// rbServer
			// 
			resources.ApplyResources(this.rbServer, "rbServer");
			this.rbServer.Name = "rbServer";
			this.rbServer.TabStop = true;
			this.rbServer.UseVisualStyleBackColor = true;
			this.rbServer.CheckedChanged += new System.EventHandler(this.rbServer_CheckedChanged);
			// 
			// propertyPageHeader5
			// 
			resources.ApplyResources(this.propertyPageHeader5, "propertyPageHeader5");
			this.propertyPageHeader5.Image = global::Computers.Properties.Resources.keymgr_100;
			this.propertyPageHeader5.Name = "propertyPageHeader5";
			this.propertyPageHeader5.TabStop = false;
			// 
			// tabPageESMAudit
			// 
			this.tabPageESMAudit.Controls.Add(this.label3);
			this.tabPageESMAudit.Controls.Add(this.lblAuditDescr);
			this.tabPageESMAudit.Controls.Add(this.chkAuditThresholdEnabled);
			this.tabPageESMAudit.Controls.Add(this.numericUpDownAuditThreshold);
			this.tabPageESMAudit.Controls.Add(this.cbBoxAuditThreshold);
			this.tabPageESMAudit.Controls.Add(this.label22);
			this.tabPageESMAudit.Controls.Add(this.label23);
			this.tabPageESMAudit.Controls.Add(this.textBoxDescription);
			this.tabPageESMAudit.Controls.Add(this.lnklabelHelpAudit);
			this.tabPageESMAudit.Controls.Add(this.chkInheritESMAudit);
			this.tabPageESMAudit.Controls.Add(this.lblAuditListInfo);
			this.tabPageESMAudit.Controls.Add(this.lvChecks);
			this.tabPageESMAudit.Controls.Add(this.chkBoxESMAudit);
			this.tabPageESMAudit.Controls.Add(this.propertyPageHeader6);
			resources.ApplyResources(this.tabPageESMAudit, "tabPageESMAudit");
			this.tabPageESMAudit.Name = "tabPageESMAudit";
			this.tabPageESMAudit.UseVisualStyleBackColor = true;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// lblAuditDescr
			// 
			resources.ApplyResources(this.lblAuditDescr, "lblAuditDescr");
			this.lblAuditDescr.Name = "lblAuditDescr";
			// 
			// chkAuditThresholdEnabled
			// 
			resources.ApplyResources(this.chkAuditThresholdEnabled, "chkAuditThresholdEnabled");
			this.chkAuditThresholdEnabled.Name = "chkAuditThresholdEnabled";
			this.chkAuditThresholdEnabled.UseVisualStyleBackColor = true;
			this.chkAuditThresholdEnabled.CheckedChanged += new System.EventHandler(this.OnChange);
			// 
			// numericUpDownAuditThreshold
			// 
			resources.ApplyResources(this.numericUpDownAuditThreshold, "numericUpDownAuditThreshold");
			this.numericUpDownAuditThreshold.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownAuditThreshold.Name = "numericUpDownAuditThreshold";
			this.numericUpDownAuditThreshold.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownAuditThreshold.ValueChanged += new System.EventHandler(this.OnChange);
			// 
			// cbBoxAuditThreshold
			// 
			this.cbBoxAuditThreshold.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbBoxAuditThreshold.FormattingEnabled = true;
			this.cbBoxAuditThreshold.Items.AddRange(new object[] {
            resources.GetString("cbBoxAuditThreshold.Items"),
            resources.GetString("cbBoxAuditThreshold.Items1"),
            resources.GetString("cbBoxAuditThreshold.Items2")});
			resources.ApplyResources(this.cbBoxAuditThreshold, "cbBoxAuditThreshold");
			this.cbBoxAuditThreshold.Name = "cbBoxAuditThreshold";
			this.cbBoxAuditThreshold.SelectedIndexChanged += new System.EventHandler(this.OnChange);
			// 
			// label22
			// 
			this.label22.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.label22, "label22");
			this.label22.Name = "label22";
			// 
			// label23
			// 
			resources.ApplyResources(this.label23, "label23");
			this.label23.Name = "label23";
			// 
			// textBoxDescription
			// 
			this.textBoxDescription.BackColor = System.Drawing.SystemColors.Window;
			this.textBoxDescription.Cursor = System.Windows.Forms.Cursors.Arrow;
			resources.ApplyResources(this.textBoxDescription, "textBoxDescription");
			this.textBoxDescription.Name = "textBoxDescription";
			this.textBoxDescription.ReadOnly = true;
			// 
			// lnklabelHelpAudit
			// 
			resources.ApplyResources(this.lnklabelHelpAudit, "lnklabelHelpAudit");
			this.lnklabelHelpAudit.LinkColor = System.Drawing.Color.RoyalBlue;
			this.lnklabelHelpAudit.Name = "lnklabelHelpAudit";
			this.lnklabelHelpAudit.TabStop = true;
			this.lnklabelHelpAudit.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnklabelHelpAudit_LinkClicked);
			// 
			// chkInheritESMAudit
			// 
			resources.ApplyResources(this.chkInheritESMAudit, "chkInheritESMAudit");
			this.chkInheritESMAudit.Name = "chkInheritESMAudit";
			this.chkInheritESMAudit.UseVisualStyleBackColor = true;
			this.chkInheritESMAudit.CheckedChanged += new System.EventHandler(this.chkInheritESMAudit_CheckedChanged);
			// 
			// lblAuditListInfo
			// 
			resources.ApplyResources(this.lblAuditListInfo, "lblAuditListInfo");
			this.lblAuditListInfo.Name = "lblAuditListInfo";
			// 
			// lvChecks
			// 
			this.lvChecks.CheckBoxes = true;
			this.lvChecks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderCheckName,
            this.columnHeaderCheckDescr});
			resources.ApplyResources(this.lvChecks, "lvChecks");
			this.lvChecks.Name = "lvChecks";
			this.lvChecks.UseCompatibleStateImageBehavior = false;
			this.lvChecks.View = System.Windows.Forms.View.Details;
			this.lvChecks.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lvChecks_ItemChecked);
			this.lvChecks.SelectedIndexChanged += new System.EventHandler(this.lvChecks_SelectedIndexChanged);
			this.lvChecks.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lvChecks_MouseDown);
			// 
			// columnHeaderCheckName
			// 
			resources.ApplyResources(this.columnHeaderCheckName, "columnHeaderCheckName");
			// 
			// columnHeaderCheckDescr
			// 
			resources.ApplyResources(this.columnHeaderCheckDescr, "columnHeaderCheckDescr");
			// 
			// chkBoxESMAudit
			// 
			resources.ApplyResources(this.chkBoxESMAudit, "chkBoxESMAudit");
			this.chkBoxESMAudit.Name = "chkBoxESMAudit";
			this.chkBoxESMAudit.UseVisualStyleBackColor = true;
			this.chkBoxESMAudit.CheckedChanged += new System.EventHandler(this.chkBoxESMAudit_CheckedChanged);
			// 
			// propertyPageHeader6
			// 
			resources.ApplyResources(this.propertyPageHeader6, "propertyPageHeader6");
			this.propertyPageHeader6.Image = global::Computers.Properties.Resources.EsmAudit;
			this.propertyPageHeader6.Name = "propertyPageHeader6";
			this.propertyPageHeader6.TabStop = false;
			// 
			// contextMenuStripAudit
			// 
			this.contextMenuStripAudit.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.changeResultsLocationToolStripMenuItem});
			this.contextMenuStripAudit.Name = "contextMenuStripAudit";
			resources.ApplyResources(this.contextMenuStripAudit, "contextMenuStripAudit");
			this.contextMenuStripAudit.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripAudit_Opening);
			// 
			// changeResultsLocationToolStripMenuItem
			// 
			this.changeResultsLocationToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.localAuditToolStripMenuItem,
            this.remoteMachineLogToolStripMenuItem});
			this.changeResultsLocationToolStripMenuItem.Name = "changeResultsLocationToolStripMenuItem";
			resources.ApplyResources(this.changeResultsLocationToolStripMenuItem, "changeResultsLocationToolStripMenuItem");
			// 
			// localAuditToolStripMenuItem
			// 
			this.localAuditToolStripMenuItem.CheckOnClick = true;
			this.localAuditToolStripMenuItem.Name = "localAuditToolStripMenuItem";
			resources.ApplyResources(this.localAuditToolStripMenuItem, "localAuditToolStripMenuItem");
			this.localAuditToolStripMenuItem.Click += new System.EventHandler(this.localAuditToolStripMenuItem_Click);
			// 
			// remoteMachineLogToolStripMenuItem
			// 
			this.remoteMachineLogToolStripMenuItem.CheckOnClick = true;
			this.remoteMachineLogToolStripMenuItem.Name = "remoteMachineLogToolStripMenuItem";
			resources.ApplyResources(this.remoteMachineLogToolStripMenuItem, "remoteMachineLogToolStripMenuItem");
			this.remoteMachineLogToolStripMenuItem.Click += new System.EventHandler(this.remoteMachineLogToolStripMenuItem_Click);
			// 
			// DComputerProperties
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.btnCancel;
			this.Name = "DComputerProperties";
			this.SaveData += new CommonUtils.PropertyPage.PropertyPageBase.SaveDataDelegate(this.DComputerProperties_SaveData);
			this.ValidateData += new CommonUtils.PropertyPage.PropertyPageBase.ValidateDataDelegate(this.DComputerProperties_ValidateData);
			this.Load += new System.EventHandler(this.DComputerProperties_Load);
			this.Shown += new System.EventHandler(this.DComputerProperties_Shown);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnApply, 0);
			this.Controls.SetChildIndex(this.tabProperties, 0);
			this.tabProperties.ResumeLayout(false);
			this.tabPageProfiles.ResumeLayout(false);
			this.tabPageProfiles.PerformLayout();
			this.tabPageCredentials.ResumeLayout(false);
			this.tabPageCredentials.PerformLayout();
			this.tabPageFolders.ResumeLayout(false);
			this.panelW3C.ResumeLayout(false);
			this.panelW3C.PerformLayout();
			this.contextMenuStripW3C.ResumeLayout(false);
			this.tabPageSyslog.ResumeLayout(false);
			this.panelSyslog.ResumeLayout(false);
			this.panelSyslog.PerformLayout();
			this.tabPageSNMPTraps.ResumeLayout(false);
			this.panelSNMPTraps.ResumeLayout(false);
			this.panelSNMPTraps.PerformLayout();
			this.tabPageLicType.ResumeLayout(false);
			this.tabPageLicType.PerformLayout();
			this.pnlSourceType.ResumeLayout(false);
			this.pnlSourceType.PerformLayout();
			this.tabPageESMAudit.ResumeLayout(false);
			this.tabPageESMAudit.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownAuditThreshold)).EndInit();
			this.contextMenuStripAudit.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.TabPage tabPageProfiles;
		private System.Windows.Forms.TabPage tabPageCredentials;
		private System.Windows.Forms.TabPage tabPageFolders;

		private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader1;
        private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader2;
        private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader3;

		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ImageList imageListStates;
		private System.Windows.Forms.CheckBox chkInheritEventLogs;
		private System.Windows.Forms.CheckBox chkInheritCredentials;
		private System.Windows.Forms.TabPage tabPageSyslog;
        private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader4;
		private System.Windows.Forms.TextBox edLogonPassword;
		private System.Windows.Forms.TextBox edLogonUserName;
		private System.Windows.Forms.Label lblLogonPassword;
		private System.Windows.Forms.Label lblLogonUserName;
		private System.Windows.Forms.CheckBox chkLogonCredentials;
		private System.Windows.Forms.Label lblLogonTopDescr;

		private ProfilesTree profilesTreeWin;
		private System.Windows.Forms.RadioButton rbProcessWin;
		private System.Windows.Forms.RadioButton rbArchiveAllWin;
		private System.Windows.Forms.CheckBox chkDeleteWin;
		private System.Windows.Forms.ListView lvEventLogs;
		private System.Windows.Forms.Label lblSelectLogs;

		private System.Windows.Forms.CheckBox chkInheritSyslog;
		private System.Windows.Forms.RadioButton rbProcessSyslog;
		private System.Windows.Forms.RadioButton rbArchiveSyslog;
		private System.Windows.Forms.CheckBox chkEnableSyslog;
		private ProfilesTree profilesTreeSyslog;
		private System.Windows.Forms.Label lblSyslogEnable;
		private System.Windows.Forms.Button btnRemoveEvtLog;
		private System.Windows.Forms.Button btnAddEvtLog;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lblWinPostProcessing;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label lblSyslogPostProcessing;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripW3C;
		private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem removeToolStripMenuItem;
		private System.Windows.Forms.Panel panelW3C;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblW3CPostProcessing;
		private ProfilesTree profilesTreeW3C;
		private System.Windows.Forms.RadioButton rbProcessW3C;
		private System.Windows.Forms.RadioButton rbArchiveW3C;
		private System.Windows.Forms.CheckBox chkDeleteW3C;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.ListView lvFolders;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Label lblSelectW3CFolders;
		private System.Windows.Forms.CheckBox chkInheritW3CLogs;
		private System.Windows.Forms.Panel panelSyslog;
		private CommonUtils.PropertyPage.FeatureDisabled featureDisabledW3C;
		private CommonUtils.PropertyPage.FeatureDisabled featureDisabledSyslog;
		private System.Windows.Forms.TabPage tabPageSNMPTraps;
		private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader8;
		private System.Windows.Forms.Panel panelSNMPTraps;
		private ProfilesTree profilesTreeSNMPTraps;
		private System.Windows.Forms.Label lblSNMPTrapsEnable;
		private System.Windows.Forms.CheckBox chkEnableSNMPTraps;
		private System.Windows.Forms.RadioButton rbArchiveSNMPTraps;
		private System.Windows.Forms.RadioButton rbProcessSNMPTraps;
		private System.Windows.Forms.Label lblSNMPTrapsPostProcessing;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.CheckBox chkInheritSNMPTraps;
		private System.Windows.Forms.LinkLabel lblWindowsVistaSettings;
		private System.Windows.Forms.Label lblSnmpPassword;
		private System.Windows.Forms.CheckBox chkDecryptSnmpMessages;
		private System.Windows.Forms.TextBox edSnmpPassword;
		private System.ComponentModel.BackgroundWorker backgroundWorkerCheckOS;
		private System.Windows.Forms.Button btnAdvanced;
		private System.Windows.Forms.TabPage tabPageLicType;
		private System.Windows.Forms.Panel pnlSourceType;
		private System.Windows.Forms.RadioButton rbWks;
		private System.Windows.Forms.CheckBox chkInheritEvSourceType;
		private System.Windows.Forms.RadioButton rbServer;
		private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader5;
		private System.Windows.Forms.Label lblWksLic;
		private System.Windows.Forms.Label lblSvrLic;
        private CommonUtils.PropertyPage.NoteControl noteControl1;
        private System.Windows.Forms.TabPage tabPageESMAudit;
        private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader6;
        private System.Windows.Forms.CheckBox chkInheritESMAudit;
        private System.Windows.Forms.Label lblAuditListInfo;
        private System.Windows.Forms.ListView lvChecks;
        private System.Windows.Forms.ColumnHeader columnHeaderCheckName;
        private System.Windows.Forms.CheckBox chkBoxESMAudit;
        private System.Windows.Forms.LinkLabel lnklabelHelpAudit;
        private System.Windows.Forms.CheckBox chkProcessSubDirs;
        private System.Windows.Forms.ColumnHeader columnHeaderCheckDescr;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripAudit;
        private System.Windows.Forms.ToolStripMenuItem changeResultsLocationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem localAuditToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem remoteMachineLogToolStripMenuItem;
        private System.Windows.Forms.TextBox textBoxDescription;
        private System.Windows.Forms.Label lblAuditDescr;
        private System.Windows.Forms.CheckBox chkAuditThresholdEnabled;
        private System.Windows.Forms.NumericUpDown numericUpDownAuditThreshold;
        private System.Windows.Forms.ComboBox cbBoxAuditThreshold;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label23;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox edDescription;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox chkWriteExtTags;
		private System.Windows.Forms.ComboBox syslogParsingSchema;
		private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox w3cParsingSchema;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.LinkLabel llTelMeMoreTxt;
        private System.Windows.Forms.LinkLabel llTellMeMoreSys;
	}
}
